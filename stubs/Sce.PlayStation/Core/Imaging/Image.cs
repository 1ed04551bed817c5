// Stand-in for the PlayStation Mobile SDK: a CPU-side RGBA image (Sce.PlayStation.Core.Imaging.Image).
// Files and bytes are really decoded (PNG, JPEG, BMP); DrawImage really blends pixels; DrawText
// draws nothing, as there is no font rasteriser.
using System;

namespace Sce.PlayStation.Core.Imaging
{
	public class Image : IDisposable
	{
		private byte[] encoded;
		private byte[] pixels;
		private ImageSize size;
		private ImageSize? decodeSize;
		private bool disposed;

		/// <summary>
		/// Opens an image file; the size is read at once, the pixels at Decode.
		/// </summary>
		public Image( string filename )
			: this( SandboxFile.ReadAllBytes( filename ) )
		{
		}

		/// <summary>
		/// An encoded image (PNG, JPEG or BMP file contents); the pixels are decoded at Decode.
		/// </summary>
		public Image( byte[] fileImage )
		{
			encoded = fileImage ?? throw new ArgumentNullException( nameof( fileImage ) );
			size = ImageDecoder.ReadSize( encoded );
		}

		/// <summary>
		/// An image of the given size filled with one colour.
		/// </summary>
		public Image( ImageMode mode, ImageSize size, ImageColor color )
		{
			CheckSize( size );
			this.size = size;
			pixels = new byte[size.Width * size.Height * 4];
			byte r = Clamp( color.R ), g = Clamp( color.G ), b = Clamp( color.B ), a = Clamp( color.A );
			for ( int i = 0; i < pixels.Length; i += 4 )
			{
				pixels[i] = r;
				pixels[i + 1] = g;
				pixels[i + 2] = b;
				pixels[i + 3] = a;
			}
		}

		/// <summary>
		/// An image made from RGBA pixels (4 bytes per pixel, rows from the top); they are copied.
		/// </summary>
		public Image( ImageMode mode, ImageSize size, byte[] buffer )
		{
			if ( buffer == null )
			{
				throw new ArgumentNullException( nameof( buffer ) );
			}
			CheckSize( size );
			int length = size.Width * size.Height * 4;
			if ( buffer.Length < length )
			{
				throw new ArgumentException( "buffer is smaller than width * height * 4", nameof( buffer ) );
			}
			this.size = size;
			pixels = new byte[length];
			Buffer.BlockCopy( buffer, 0, pixels, 0, length );
		}

		/// <summary>
		/// The size of the image: the file's size until Decode, then the decoded size.
		/// </summary>
		public ImageSize Size
		{
			get
			{
				CheckDisposed();
				return size;
			}
		}

		/// <summary>
		/// The size Decode scales the image to (nearest neighbour); by default the image's size.
		/// </summary>
		public ImageSize DecodeSize
		{
			get
			{
				CheckDisposed();
				return decodeSize ?? size;
			}
			set
			{
				CheckDisposed();
				CheckSize( value );
				decodeSize = value;
			}
		}

		public void Decode()
		{
			CheckDisposed();
			if ( pixels == null )
			{
				int w, h;
				pixels = ImageDecoder.DecodeRgba( encoded, out w, out h );
				size = new ImageSize( w, h );
				encoded = null;
			}
			if ( decodeSize.HasValue && ( decodeSize.Value.Width != size.Width || decodeSize.Value.Height != size.Height ) )
			{
				pixels = ImageDecoder.Resize( pixels, size.Width, size.Height, decodeSize.Value.Width, decodeSize.Value.Height );
				size = decodeSize.Value;
			}
			decodeSize = null;
		}

		/// <summary>
		/// A copy of the pixels, RGBA, 4 bytes per pixel, rows from the top. Decodes first if
		/// needed.
		/// </summary>
		public byte[] ToBuffer()
		{
			return (byte[])Pixels.Clone();
		}

		/// <summary>
		/// Draws source over this image with its top-left corner at position, blending by the
		/// source alpha (source over). Parts outside this image are clipped.
		/// </summary>
		public void DrawImage( Image source, ImagePosition position )
		{
			if ( source == null )
			{
				throw new ArgumentNullException( nameof( source ) );
			}
			byte[] dst = Pixels;
			byte[] src = source.Pixels;
			int dw = size.Width, dh = size.Height;
			int sw = source.size.Width, sh = source.size.Height;
			for ( int sy = 0; sy < sh; sy++ )
			{
				int dy = sy + position.Y;
				if ( dy < 0 || dy >= dh )
				{
					continue;
				}
				for ( int sx = 0; sx < sw; sx++ )
				{
					int dx = sx + position.X;
					if ( dx < 0 || dx >= dw )
					{
						continue;
					}
					int si = ( sy * sw + sx ) * 4;
					int di = ( dy * dw + dx ) * 4;
					BlendOver( src, si, dst, di );
				}
			}
		}

		/// <summary>
		/// Draws nothing: the stand-in has no font rasteriser.
		/// </summary>
		public void DrawText( string text, ImageColor color, Font font, ImagePosition position )
		{
			CheckDisposed();
			if ( text == null )
			{
				throw new ArgumentNullException( nameof( text ) );
			}
			if ( font == null )
			{
				throw new ArgumentNullException( nameof( font ) );
			}
		}

		public void Dispose()
		{
			disposed = true;
			encoded = null;
			pixels = null;
		}

		/// <summary>
		/// The decoded pixels themselves (not a copy), for the stand-in's other types.
		/// </summary>
		internal byte[] Pixels
		{
			get
			{
				CheckDisposed();
				if ( pixels == null )
				{
					Decode();
				}
				return pixels;
			}
		}

		private static void BlendOver( byte[] src, int si, byte[] dst, int di )
		{
			int sa = src[si + 3];
			if ( sa == 255 )
			{
				Buffer.BlockCopy( src, si, dst, di, 4 );
				return;
			}
			if ( sa == 0 )
			{
				return;
			}
			int da = dst[di + 3];
			// Straight (non-premultiplied) alpha: outA = sa + da(1 - sa), outC = (sC sa + dC da (1 - sa)) / outA.
			int dWeight = da * ( 255 - sa ) / 255;
			int oa = sa + dWeight;
			for ( int c = 0; c < 3; c++ )
			{
				dst[di + c] = (byte)( ( src[si + c] * sa + dst[di + c] * dWeight + oa / 2 ) / oa );
			}
			dst[di + 3] = (byte)oa;
		}

		private static byte Clamp( int v )
		{
			return (byte)Math.Clamp( v, 0, 255 );
		}

		private static void CheckSize( ImageSize size )
		{
			if ( size.Width < 0 || size.Height < 0 )
			{
				throw new ArgumentOutOfRangeException( nameof( size ) );
			}
		}

		private void CheckDisposed()
		{
			if ( disposed )
			{
				throw new ObjectDisposedException( nameof( Image ) );
			}
		}
	}
}
