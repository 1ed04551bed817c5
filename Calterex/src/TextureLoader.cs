/*
 * Loads textures from the application's resource folder, optionally decoded at a scaled size, and
 * picks Japanese or English image variants by Locale.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Input;
using System;
using System.IO;

namespace Calterex
{
	public static class TextureLoader
	{
		public static string Locale;

		public static Texture2D Load( object g, GameBase game, string fpath )
		{
			return Load( g, game, fpath, 1.0f );
		}
		public static Texture2D Load( object g, GameBase game, string fpath, float scaling )
		{
			fpath = "/Application/assets/res/" + fpath;
			if( scaling != 1.0f )
			{
				// A scaled load decodes at the new size, e.g. 200x100 at 0.33 becomes 66x33 since
				// the casts truncate, then keeps only the cloned texture and disposes the
				// temporary asset.
				using( Image image = new Image( fpath ) )
				{
					image.DecodeSize = new ImageSize( (int)( image.Size.Width * scaling ), (int)( image.Size.Height * scaling ) );
					image.Decode();
					ImageAsset tmp = new ImageAsset( image );
					Texture2D texture = tmp.CloneTexture();
					tmp.UnloadFromCache();
					tmp.Dispose();
					return texture;
				}
			}
			return new Texture2D( fpath, false );
		}

		public static Texture2D LoadLocale( object g, GameBase game, string fpath )
		{
			return LoadLocale( g, game, fpath, 1.0f );
		}
		public static Texture2D LoadLocale( object g, GameBase game, string fpath, float scaling )
		{
			// Locale must be set first; null throws here. Non-Japanese loads drop any folder:
			// "ui/title.png" becomes "/Application/assets/res_en/title_en.png".
			if ( Locale.Contains("ja") ) {
				fpath = "/Application/assets/res/" + fpath;
			}
			else {
				fpath = "/Application/assets/res_en/" + Path.GetFileNameWithoutExtension( fpath ) + "_en.png";
			}
			if( scaling != 1.0f )
			{
				using( Image image = new Image( fpath ) )
				{
					image.DecodeSize = new ImageSize( (int)( image.Size.Width * scaling ), (int)( image.Size.Height * scaling ) );
					image.Decode();
					ImageAsset tmp = new ImageAsset( image );
					Texture2D texture = tmp.CloneTexture();
					tmp.UnloadFromCache();
					tmp.Dispose();
					return texture;
				}
			}
			return new Texture2D( fpath, false );
		}

		/// <summary>
		/// The caller owns each returned texture and releases it here; null is ignored.
		/// </summary>
		public static void Unload( object g, Texture2D tex )
		{
			if( tex != null ) {
				tex.Dispose();
			}
		}
	}

} // Calterex
