/*
 * Logical pad buttons and the four states a button can be in.
 */
namespace Hound.Input
{

public enum Buttons
{
    Left,
    Up,
    Right,
    Down,
    Square,
    Triangle,
    Circle,
    Cross,
    Start,
    Select,
    L,
    R,
    Enter,
    Back,
}

public enum State
{
    Free,
    Down,
    Hold,
    Up,
}
}
