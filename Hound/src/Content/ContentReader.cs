using System;

namespace Hound.Content
{
	/// <summary>
	/// コンテンツのリーダー
	/// </summary>
	public abstract class ContentReader
	{
		/// <summary>
		/// 読み込み
		/// </summary>
		/// <param name="content"></param>
		/// <param name="file"></param>
		/// <returns></returns>
		/// <remarks>
		/// Disposeは行わない。
		/// </remarks>
		public abstract Object Read(ContentManager content, File file);

		/// <summary>
		/// 名称
		/// </summary>
		/// <returns></returns>
		public abstract string GetName();
	}
}
