using System;
using Sce.PlayStation.Core.Graphics;

namespace Hound.Content
{
	/// <summary>
	/// テクスチャを読み込む
	/// </summary>
	/// <remarks>
	/// 独自の形式は作らないことにする。
	/// PNGである。
	/// </remarks>
	public class Texture2DReader : ContentReader
	{
		#region function
		/// <summary>
		/// 読み込み
		/// </summary>
		/// <param name="content"></param>
		/// <param name="file"></param>
		/// <returns></returns>
		/// <remarks>
		/// Disposeは行わない。
		/// </remarks>
		public override Object Read(ContentManager content, File file)
		{
			// The whole file is read into memory at once.
			var size = (int)file.Length;

			var buffer = new byte[size];
			// Any short read ends the load with an exception.
			if (file.Read(buffer, size) != size) { throw new Exception(); }

			// Passing true asks Texture2D to build mipmaps.
			return new Texture2D(buffer, true);
		}

		/// <summary>
		/// 名称
		/// </summary>
		/// <returns></returns>
		public override string GetName()
		{
			// Must equal typeof(Texture2D).FullName, which ContentManager.Load uses as its lookup
			// key.
			return typeof(Texture2D).FullName;
		}
		#endregion
	}
}
