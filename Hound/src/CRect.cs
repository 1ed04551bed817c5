namespace Hound
{
	/// <summary>
	/// Integer rectangle by its edges. Setting Width or Height moves Right or Bottom.
	/// </summary>
	public struct CRectI32
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public CRectI32(int left, int top, int right, int bottom)
		{
			Left = left; Top = top; Right = right; Bottom = bottom;
		}

		public int Width { get { return Right - Left; } set { Right = Left + value; } }

		public int Height { get { return Bottom - Top; } set { Bottom = Top + value; } }

		public bool IsEmpty()
		{
			return Width <= 0 || Height <= 0;
		}
	}

	/// <summary>
	/// Float rectangle by its edges.
	/// </summary>
	public struct CRectF32
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public CRectF32(float left, float top, float right, float bottom)
		{
			Left = left; Top = top; Right = right; Bottom = bottom;
		}
	}
}
