/*
 * Graphics enumerations for clear targets, depth comparison, face culling, index width, sprite
 * blending and flipping, vertex layout and how the view is fitted to the screen.
 */
namespace Hound.Graphics
{
/// <summary>
/// ClearOptions are bit flags, so DepthBuffer | Target (value 3) clears both.
/// </summary>
[System.Flags]
public enum ClearOptions
{
    DepthBuffer = 0x01,
    Target = 0x02,
}

public enum CompFunc
{
    Never,
    Less,
    Equal,
    LessEqual,
    Greater,
    NotEqual,
    GreaterEqual,
    Always
}

public enum CullMode
{
    None,
    CW,
    CCW,
}

public enum IndexBit
{
    Bit16
}

public enum SpriteBlend
{
    AlphaBlend,
    Additive,
    Premultiplied,
}

/// <summary>
/// SpriteEffect flags start at bit 1, so FlipHorizontally is 2 and FlipVertically is 4, and both
/// together are 6.
/// </summary>
[System.Flags]
public enum SpriteEffect
{
    None                = 0,
    FlipHorizontally    = 1<<1,
    FlipVertically      = 1<<2,
}

public enum VertexElementType
{
    Float2,
    Float3,
    Float4,
    UByte4,
}

public enum VertexElementUsage
{
    Position,
    TextureCoordinate,
    Normal,
    Color,
    BlendIndices,
    BlendWeight,
}

public enum ViewType
{
    NoStretch,
    FullScreen,
    AspectInside,
}
}
