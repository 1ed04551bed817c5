/*
 * Loads ImageAsset objects from raw bytes or from paths under fixed application folders,
 * optionally decoded at a reduced size. With a sampling of 1 the path-based loaders let ImageAsset
 * read the file directly. Any other value opens an Image, sets its decode size to the original
 * dimensions divided by sampling, decodes it and wraps it in an ImageAsset; the Image is disposed
 * when the using block ends. Unload drops an asset from the cache and disposes it, ignoring null.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;

using Hound;
using Hound.Input;
using Sce.PlayStation.HighLevel.UI;
using System.IO;
using Sce.PlayStation.Core.Environment;

namespace Calterex
{
	public  static class ImageLoader
	{
		public static string Locale;

		public static void Unload(ImageAsset image)
		{
			if (image != null)
			{
				image.UnloadFromCache();
				image.Dispose();
			}
		}

		public static ImageAsset Load(GameBase game, byte[] fimage, int sampling)
		{
			using (Image image = new Image(fimage))
			{
				// Uses integer division: a 300x200 image with sampling 2 decodes at 150x100, and
				// with 3 at 100x66. A sampling of 0 throws. This byte overload decodes even when
				// sampling is 1.
				image.DecodeSize = new ImageSize(image.Size.Width/sampling, image.Size.Height/sampling);
				
				image.Decode();
				return new ImageAsset(image);
			}
		}
		
		public static ImageAsset Load(GameBase game, string fpath)
		{
			return ImageLoader.Load(game, fpath, 1);
		}
		
		public static ImageAsset Load(GameBase game, string fpath, int sampling)
		{
			fpath = "/Application/assets/res/" + fpath;
			if (sampling == 1) {
				return new ImageAsset(fpath);
			} else {
				using (Image image = new Image(fpath))
				{
					image.DecodeSize = new ImageSize(image.Size.Width/sampling, image.Size.Height/sampling);
					image.Decode();
					return new ImageAsset(image);
				}
			}
		}
		
		public static ImageAsset LoadLocale(GameBase game, string fpath, int sampling)
		{
			// ローカライズに対応してないものもあるけど，同じ物を放り込んでいるので，問題なし．
			if (ImageLoader.Locale.Contains("ja")) {
				fpath = "/Application/assets/res/" + fpath;
			} else {
				fpath = "/Application/assets/res_en/" + Path.GetFileNameWithoutExtension(fpath) + "_en.png";
			}
			if (sampling == 1) {
				return new ImageAsset(fpath);
			} else {
				using (Image image = new Image(fpath))
				{
					image.DecodeSize = new ImageSize(image.Size.Width/sampling, image.Size.Height/sampling);
					image.Decode();
					return new ImageAsset(image);
				}
			}
		}
		
		public static ImageAsset LoadAsset(GameBase game, string fpath, int sampling)
		{
			fpath = "/Application/assets/mod/" + fpath;
			if (sampling == 1) {
				return new ImageAsset(fpath);
			} else {
				using (Image image = new Image(fpath))
				{
					image.DecodeSize = new ImageSize(image.Size.Width/sampling, image.Size.Height/sampling);
					image.Decode();
					return new ImageAsset(image);
				}
			}
		}
	}
}
