// Stand-in for the PlayStation Mobile SDK: small value types of Sce.PlayStation.Core.Imaging.
namespace Sce.PlayStation.Core.Imaging
{
	public enum ImageMode
	{
		Rgba = 0,
	}

	public struct ImageSize
	{
		public int Width;
		public int Height;

		public ImageSize( int width, int height )
		{
			Width = width;
			Height = height;
		}

		public override string ToString()
		{
			return string.Format( "({0},{1})", Width, Height );
		}
	}

	public struct ImagePosition
	{
		public int X;
		public int Y;

		public ImagePosition( int x, int y )
		{
			X = x;
			Y = y;
		}
	}

	public struct ImageRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public ImageRect( int x, int y, int width, int height )
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public override string ToString()
		{
			return string.Format( "({0},{1},{2},{3})", X, Y, Width, Height );
		}
	}

	/// <summary>
	/// An RGBA colour, each channel 0 to 255.
	/// </summary>
	public struct ImageColor
	{
		public int R;
		public int G;
		public int B;
		public int A;

		public ImageColor( int r, int g, int b, int a )
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}
	}
}
