using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Hound
{
	/// <summary>
	/// エフェクトの1コマ
	/// </summary>
	public class EffectElement
	{
		/// <summary>
		/// エフェクトの位置
		/// </summary>
		public Vector3 Position { get; set; }
		/// <summary>
		/// エフェクトのテクスチャー
		/// </summary>
		public Texture2D Texture { get; set; }
		/// <summary>
		/// エフェクトのテクスチャーのハッシュ
		/// </summary>
		public int TextureHash { get; set; }
		/// <summary>
		/// テクスチャーの部分座標 (0.0~1.0)
		/// </summary>
		public Vector4 Cut { get; set; }
		/// <summary>
		/// 生存時間(ミリ秒)
		/// </summary>
		public int Life { get; set; }
		/// <summary>
		/// エフェクトの時間
		/// </summary>
		private int time = 0;
		/// <summary>
		/// エフェクトの更新
		/// </summary>
		/// <param name="gameTime">ゲーム時間</param>
		/// <returns>継続中=trueを返却します</returns>
		public bool Update(GameTime gameTime)
		{
			// Elapsed is truncated to whole units per frame, so sub-unit remainders are lost each
			// update.
			time += (int)gameTime.Elapsed;
			// A Life of zero or less expires on the first update.
			if (time >= Life)
			{
				return false;
			}
			return true;
		}
	}
}
