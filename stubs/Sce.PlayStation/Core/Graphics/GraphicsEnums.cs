// Stand-in for the PlayStation Mobile SDK: enumerations of Sce.PlayStation.Core.Graphics.
using System;

namespace Sce.PlayStation.Core.Graphics
{
	public enum PixelFormat
	{
		None = 0,
		Rgba = 1,
		Rgb565 = 5,
		Depth24Stencil8 = 19,
	}

	[Flags]
	public enum PixelBufferOption
	{
		Renderable = 1,
	}

	public enum VertexFormat
	{
		Float2 = 2,
		Float3 = 3,
		Float4 = 4,
		UByte4N = 32,
	}

	public enum DrawMode
	{
		Points = 0,
		Lines = 1,
		LineStrip = 2,
		Triangles = 3,
		TriangleStrip = 4,
		TriangleFan = 5,
	}

	[Flags]
	public enum EnableMode
	{
		CullFace = 2,
		Blend = 4,
		DepthTest = 8,
	}

	[Flags]
	public enum ClearMask
	{
		Color = 1,
		Depth = 2,
	}

	public enum BlendFuncMode
	{
		Add = 0,
	}

	public enum BlendFuncFactor
	{
		Zero = 0,
		One = 1,
		SrcAlpha = 4,
		OneMinusSrcAlpha = 5,
	}

	/// <summary>
	/// Numeric order as the SDK (Hound casts it to byte and indexes a table with it). LessEqual and
	/// GreaterEqual are other names for LEqual and GEqual.
	/// </summary>
	public enum DepthFuncMode : byte
	{
		Always = 0,
		Never = 1,
		Equal = 2,
		NotEqual = 3,
		Less = 4,
		Greater = 5,
		LEqual = 6,
		GEqual = 7,
		LessEqual = LEqual,
		GreaterEqual = GEqual,
	}

	public enum CullFaceMode
	{
		None = 0,
		Back = 2,
	}

	public enum CullFaceDirection
	{
		CW = 0,
		CCW = 1,
	}
}
