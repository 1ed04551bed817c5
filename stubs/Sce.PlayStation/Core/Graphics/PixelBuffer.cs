// Stand-in for the PlayStation Mobile SDK: pixel buffers (textures, depth buffers) of
// Sce.PlayStation.Core.Graphics. Texture2D keeps its pixels in memory; nothing is drawn.
using System;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	public abstract class PixelBuffer : IDisposable
	{
		protected bool disposed;

		internal PixelBuffer( int width, int height, PixelFormat format, PixelBufferOption option )
		{
			if ( width < 0 || height < 0 )
			{
				throw new ArgumentOutOfRangeException( width < 0 ? nameof( width ) : nameof( height ) );
			}
			Width = width;
			Height = height;
			Format = format;
			Option = option;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		public PixelFormat Format { get; private set; }
		internal PixelBufferOption Option { get; private set; }

		public virtual void Dispose()
		{
			disposed = true;
		}

		/// <summary>
		/// Bytes per pixel of a format: 4 for Rgba and Depth24Stencil8, 2 for Rgb565.
		/// </summary>
		internal static int BytesPerPixel( PixelFormat format )
		{
			return ( format == PixelFormat.Rgb565 ) ? 2 : 4;
		}
	}

	public abstract class Texture : PixelBuffer
	{
		internal Texture( int width, int height, PixelFormat format, PixelBufferOption option )
			: base( width, height, format, option )
		{
		}
	}

	public class Texture2D : Texture
	{
		private byte[] pixels;

		/// <summary>
		/// Loads an image file (PNG, JPEG, BMP) as an Rgba texture.
		/// </summary>
		public Texture2D( string filename, bool mipmap )
			: this( SandboxFile.ReadAllBytes( filename ), mipmap )
		{
		}

		/// <summary>
		/// Decodes an image file image (PNG, JPEG, BMP) as an Rgba texture.
		/// </summary>
		public Texture2D( byte[] fileImage, bool mipmap )
			: this( Decode( fileImage ), mipmap )
		{
		}

		public Texture2D( int width, int height, bool mipmap, PixelFormat format )
			: this( width, height, mipmap, format, (PixelBufferOption)0 )
		{
		}

		public Texture2D( int width, int height, bool mipmap, PixelFormat format, PixelBufferOption option )
			: base( width, height, format, option )
		{
			Mipmap = mipmap;
			pixels = new byte[width * height * BytesPerPixel( format )];
		}

		private Texture2D( Image decoded, bool mipmap )
			: base( decoded.Size.Width, decoded.Size.Height, PixelFormat.Rgba, (PixelBufferOption)0 )
		{
			Mipmap = mipmap;
			pixels = decoded.Pixels;
		}

		internal bool Mipmap { get; private set; }

		/// <summary>
		/// Replaces the pixels of a mipmap level. Level 0 is kept (copied); other levels are
		/// accepted and ignored.
		/// </summary>
		public void SetPixels( int level, byte[] pixels )
		{
			if ( disposed )
			{
				throw new ObjectDisposedException( nameof( Texture2D ) );
			}
			if ( pixels == null )
			{
				throw new ArgumentNullException( nameof( pixels ) );
			}
			if ( level != 0 )
			{
				return;
			}
			int length = Math.Min( pixels.Length, this.pixels.Length );
			Buffer.BlockCopy( pixels, 0, this.pixels, 0, length );
		}

		/// <summary>
		/// The level-0 pixels (not a copy): Rgba is 4 bytes per pixel, rows from the top.
		/// </summary>
		internal byte[] Pixels
		{
			get { return pixels; }
		}

		private static Image Decode( byte[] fileImage )
		{
			var image = new Image( fileImage );
			image.Decode();
			return image;
		}
	}

	public class DepthBuffer : PixelBuffer
	{
		public DepthBuffer( int width, int height, PixelFormat format )
			: base( width, height, format, (PixelBufferOption)0 )
		{
		}
	}

	/// <summary>
	/// A colour target for a frame buffer: a texture and its mipmap level.
	/// </summary>
	public struct RenderTarget
	{
		internal Texture2D Texture;
		internal int Level;

		public RenderTarget( Texture2D texture, int level )
		{
			Texture = texture;
			Level = level;
		}
	}
}
