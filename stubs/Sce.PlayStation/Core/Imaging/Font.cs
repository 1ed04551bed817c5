// Stand-in for the PlayStation Mobile SDK: system font metrics (Sce.PlayStation.Core.Imaging.Font).
// There is no rasteriser: widths come from a fixed advance per character.
namespace Sce.PlayStation.Core.Imaging
{
	public enum FontAlias
	{
		System = 0,
	}

	public enum FontStyle
	{
		Regular = 0,
	}

	public struct FontMetrics
	{
		public int Height { get; internal set; }
	}

	public class Font
	{
		public int Size { get; private set; }

		public FontMetrics Metrics
		{
			get { return new FontMetrics { Height = Size }; }
		}

		public Font( FontAlias alias, int size, FontStyle style )
		{
			Size = size;
		}

		/// <summary>
		/// Width in pixels of text[offset .. offset+len): size/2 per ASCII character, size for any
		/// other character.
		/// </summary>
		public int GetTextWidth( string text, int offset, int len )
		{
			int width = 0;
			for ( int i = offset; i < offset + len; i++ )
			{
				width += ( text[i] < 0x80 ) ? Size / 2 : Size;
			}
			return width;
		}
	}
}
