// Stand-in for the PlayStation Mobile SDK: UI image asset (Sce.PlayStation.HighLevel.UI.ImageAsset)
// and the ScreenOrientation enumeration. Images are really decoded (PNG, JPEG, BMP) and kept as
// RGBA pixels; loading is always synchronous.
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum ScreenOrientation
	{
		Landscape = 0,
		Portrait = 1,
		ReverseLandscape = 2,
		ReversePortrait = 3,
	}

	public class ImageAsset : IDisposable
	{
		private byte[] pixels;

		/// <summary>
		/// Loads an image file. A missing file throws FileNotFoundException.
		/// </summary>
		public ImageAsset( string filename )
			: this( filename, false )
		{
		}

		/// <summary>
		/// Loads an image file. The stand-in loads at once even when asynchronous, so Ready is true
		/// on return. A missing file throws FileNotFoundException.
		/// </summary>
		public ImageAsset( string filename, bool asynchronous )
		{
			Filename = filename;
			using ( var image = new Image( filename ) )
			{
				Load( image );
			}
		}

		/// <summary>
		/// An asset holding a copy of the image's pixels (the image is decoded if it was not); the
		/// image may be disposed afterwards.
		/// </summary>
		public ImageAsset( Image image )
		{
			if ( image == null )
			{
				throw new ArgumentNullException( nameof( image ) );
			}
			Load( image );
		}

		/// <summary>
		/// True once the image is loaded (always, for the stand-in), until Dispose.
		/// </summary>
		public bool Ready { get; private set; }

		public int Width { get; private set; }

		public int Height { get; private set; }

		/// <summary>
		/// A new Rgba texture of the image; null once disposed.
		/// </summary>
		public Texture2D CloneTexture()
		{
			if ( pixels == null )
			{
				return null;
			}
			var texture = new Texture2D( Width, Height, false, PixelFormat.Rgba );
			texture.SetPixels( 0, pixels );
			return texture;
		}

		/// <summary>
		/// The stand-in keeps no shared cache, so there is nothing to unload; the asset stays
		/// usable.
		/// </summary>
		public void UnloadFromCache()
		{
		}

		public void Dispose()
		{
			pixels = null;
			Ready = false;
		}

		/// <summary>
		/// The file the asset was loaded from; null for an asset made from an Image.
		/// </summary>
		internal string Filename { get; private set; }

		/// <summary>
		/// The RGBA pixels (not a copy), 4 bytes per pixel, rows from the top; null once disposed.
		/// </summary>
		internal byte[] Pixels
		{
			get { return pixels; }
		}

		private void Load( Image image )
		{
			pixels = image.ToBuffer();
			Width = image.Size.Width;
			Height = image.Size.Height;
			Ready = true;
		}
	}
}
