/*
 * Per-glyph record of two U and V corner values, horizontal offset, width and advance, and a mask,
 * all as 16-bit fields.
 */
namespace Hound.Graphics
{
public struct GlyphAttribute
{
    public ushort U1;
    public ushort V1;
    public ushort U2;
    public ushort V2;
    public short Offset;
    public short Width;
    public short Advance;
    public ushort Mask;
}
}
