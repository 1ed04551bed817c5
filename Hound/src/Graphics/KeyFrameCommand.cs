/*
 * Key-frame command holding its type plus one field for each kind of value: vector, float,
 * boolean, unsigned integer, image rectangle and color.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace Hound.Graphics
{
public struct KeyFrameCommand
{
    public KeyFrameCommandType Type;
    public Vector2 Vectorvalue;
    public float Floatvalue;
    public bool Booleanvalue;
    public uint Uintvalue;
    public ImageRect Rectvalue;
    public Color Colorvalue;
}
}
