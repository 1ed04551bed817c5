using System;
using Sce.PlayStation.Core.Imaging;

namespace Calterex
{
	public static class Support
	{
		/// <summary>
		/// A new w x h image holding a copy of the pixels of image from (x, y); the source is
		/// left as it is.
		/// </summary>
		public static Image CreateImageClip( Image image, int x, int y, int w, int h )
		{
			byte[] src = image.ToBuffer();
			byte[] dst = new byte[w * h * 4];
			int width = image.Size.Width;
			
			for( int row = 0; row < h; row++ )
			{
				Buffer.BlockCopy( src, ( ( y + row ) * width + x ) * 4, dst, row * w * 4, w * 4 );
			}
			return new Image( ImageMode.Rgba, new ImageSize( w, h ), dst );
		}
	}
}
