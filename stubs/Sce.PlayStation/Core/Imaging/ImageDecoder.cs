// Stand-in for the PlayStation Mobile SDK: decodes PNG, JPEG and BMP files to RGBA through
// StbImageSharp, for Image, Texture2D and ImageAsset.
using System;
using System.IO;
using StbImageSharp;

namespace Sce.PlayStation.Core.Imaging
{
	internal static class ImageDecoder
	{
		/// <summary>
		/// Width and height from the file header, without decoding the pixels.
		/// </summary>
		public static ImageSize ReadSize( byte[] encoded )
		{
			if ( encoded == null )
			{
				throw new ArgumentNullException( nameof( encoded ) );
			}
			ImageInfo? info;
			using ( var stream = new MemoryStream( encoded, false ) )
			{
				info = ImageInfo.FromStream( stream );
			}
			if ( info == null )
			{
				throw new NotSupportedException( "Unsupported or broken image data" );
			}
			return new ImageSize( info.Value.Width, info.Value.Height );
		}

		/// <summary>
		/// The pixels as RGBA bytes, 4 per pixel, rows from the top.
		/// </summary>
		public static byte[] DecodeRgba( byte[] encoded, out int width, out int height )
		{
			if ( encoded == null )
			{
				throw new ArgumentNullException( nameof( encoded ) );
			}
			ImageResult result;
			try
			{
				result = ImageResult.FromMemory( encoded, ColorComponents.RedGreenBlueAlpha );
			}
			catch ( Exception e )
			{
				throw new NotSupportedException( "Unsupported or broken image data: " + e.Message, e );
			}
			width = result.Width;
			height = result.Height;
			return result.Data;
		}

		/// <summary>
		/// Nearest-neighbour scaling of RGBA pixels.
		/// </summary>
		public static byte[] Resize( byte[] pixels, int width, int height, int newWidth, int newHeight )
		{
			newWidth = Math.Max( newWidth, 0 );
			newHeight = Math.Max( newHeight, 0 );
			var result = new byte[newWidth * newHeight * 4];
			if ( width <= 0 || height <= 0 )
			{
				return result;
			}
			for ( int y = 0; y < newHeight; y++ )
			{
				int sy = (int)( (long)y * height / newHeight );
				for ( int x = 0; x < newWidth; x++ )
				{
					int sx = (int)( (long)x * width / newWidth );
					Buffer.BlockCopy( pixels, ( sy * width + sx ) * 4, result, ( y * newWidth + x ) * 4, 4 );
				}
			}
			return result;
		}
	}
}
