/*
 * Key-frame enumerations for how values change between frames, which property a key-frame command
 * sets, and what a named frame does to playback.
 */
namespace Hound.Graphics
{
public enum Interpolation
{
    None,
    Liner,
    Spline,
}

public enum KeyFrameCommandType
{
	Position,
	Angle,
	Scale,
	Origin,
 
	Alpha,
	Color,
	Visible,
	Enable,
	Priority,
	
	Rectangle,
	Event,
	Parts,
    Effect,
}

public enum NamedFrameType
{
    Play,
    Stop,
    Jump,
    JumpAndPlay,
    JumpAndStop,
}
}
