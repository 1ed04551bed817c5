using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Hound.SceneGraph
{
	/// <summary>
	/// ノードが描画される際に一緒に渡される
	/// </summary>
	public abstract class DrawEvent : IDisposable
	{
		#region DRAWSTATE

		/// <summary>
		/// 描画する際にテクスチャを使用するか
		/// </summary>
		public abstract bool TextureEnabled { get; set; }

		/// <summary>
		/// TextureEnabledがtrueの際に描画に使用するテクスチャを指定する
		/// </summary>
		public abstract Texture2D Texture { get; set; }

		/// <summary>
		/// ボーンでスキニングするかどうか
		/// </summary>
		public abstract bool SkinningEnabled { get; set; }

		/// <summary>
		/// 有効すると裏から見ても描画されます。
		/// </summary>
		public abstract bool TwoSided { get; set; }

		/// <summary>
		/// ディフューズカラー
		/// </summary>
		public abstract Color Diffuse { get; set; }

		/// <summary>
		/// ワールド行列
		/// </summary>
		public abstract Matrix4 World { get; set; }

		/// <summary>
		/// 透明度が必要なり透過描画が発生するかどうか
		/// </summary>
		public abstract bool Transparent { get; }
		#endregion

		#region FUNCTIONS
		/// <summary>
		/// 描画に使うシェーダの設定を元に戻す
		/// </summary>
		public abstract void Dispose();

		/// <summary>
		/// ボーンを適用されたときにコールする
		/// </summary>
		/// <param name="bones"></param>
		/// <param name="count"></param>
		public abstract void SetBonePallet(Matrix4[] bones, int count);

		/// <summary>
		/// 状態と行列の変更
		/// </summary>
		public abstract void CommitChanges();

		/// <summary>
		/// 描画準備
		/// </summary>
		public abstract void Prepare(GameTime gameTime);

		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="sceneGraph"></param>
		/// <remarks>
		/// 継承する際はSMD系で using (new ScopeUniform(drawData.Texture))
		/// 継承する際はDRM系で using (new ScopeUniform(riggingMeshes[i].MaterialDiffuse))のように
		/// ScopeUniformを記述しなければ、描画してくれないので注意。
		/// </remarks>
		public abstract void Draw(SceneGraphManager sceneGraph, GameTime gameTime);
		#endregion
	}
}
