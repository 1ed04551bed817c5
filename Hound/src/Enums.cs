/*
 * Shared enumerations for the kind of primitive to draw, the end state of an in-app process, and
 * where text is anchored inside its box.
 */
namespace Hound
{
/// <summary>
/// 描写する図形の種類
/// </summary>
public enum PrimitiveType
{
    PointList,
    LineList,
    LineStrip,
    TriangleList,
    TriangleStrip, 
    TriangleFan,
}

public enum InAppStatus
{
    None,
    Running,
    FinishOK,
    FinishCancel,
    FinishError
}

/// <summary>
/// 文字の配置位置
/// </summary>
public enum Anchor
{
    LeftTop,
    LeftMiddle,
    LeftBottom,
    CenterTop,
    CenterMiddle,
    CenterBottom,
    RightTop,
    RightMiddle,
    RightBottom,
}
}
