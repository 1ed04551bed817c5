using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Hound.Graphics;

namespace Hound
{
	/// <summary>
	/// ゲーム
	/// </summary>
	public abstract class Game : IDisposable
	{
		/// <summary>最初のフレームの場合にtrue</summary>
		private bool firstframe = false;

		/// <summary>描画を行わないフレームをスキップする場合にtrue</summary>
		private bool frameskip = true;

		/// <summary> 終了フラグ </summary>
		private bool exited = false;

		/// <summary> グラフィクスデバイス </summary>
		private GraphicsDevice graphicsDevice;

		/// <summary> ゲーム時刻描画 </summary>
		private GameTime gameTime;

		/// <summary>想定フレームレート</summary>
		private long fps = 30;

		/// <summary>
		/// ゲームの初期化を宣言
		/// </summary>
		public abstract void Initialize();

		/// <summary>
		/// ゲーム内で使用したリソースを解放
		/// </summary>
		public abstract void Destroy();

		/// <summary>
		/// ゲームの更新
		/// </summary>
		public abstract void Update(GameTime gameTime);

		/// <summary>
		/// ゲームの描画
		/// </summary>
		public abstract void Draw(GameTime gameTime);

		/// <summary>グラフィクスデバイス</summary>
		public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }

		/// <summary>想定フレームレート</summary>
		public long FPS { get { return fps; } protected set { fps = value; } }

		/// <summary>FrameSkipを行うかどうか</summary>
		public bool FrameSkip { get { return frameskip; } protected set { frameskip = value; } }

		/// <summary>
		/// ゲームの全リソースを解放し、ゲームの終了準備を行う
		/// </summary>
		public void Dispose()
		{
			this.Destroy();
		}

		/// <summary>
		/// ゲームの稼働を開始
		/// </summary>
		public void Run()
		{
			// Forces the first loop pass to draw even if GameTime already reports a skipped frame,
			// so something is always on screen after start.
			this.firstframe = true;

			// Creates the graphics device and GameTime before calling Initialize, so an override
			// of Initialize can already use GraphicsDevice.
			InternalInitialize();
			// ゲーム本体
			while (exited == false) {
				SystemEvents.CheckEvents();

				InternalUpdate();

				// GameTime has already been updated this pass, so IsDrawFrame describes the
				// current frame; with FrameSkip off every pass draws.
				if (this.firstframe || this.frameskip == false || (this.frameskip && this.gameTime.IsDrawFrame)) {
					this.firstframe = false;

					InternalDraw();
				}
			}
		}

		/// <summary>
		/// ゲームを終了する
		/// </summary>
		public void Exit()
		{
			// Only sets a flag; the loop finishes the current update and draw before it stops.
			exited = true;
		}
		
		/// <summary>
		/// ゲームの動作前に毎回やっておきたいこと
		/// </summary>
		private void InternalInitialize()
		{
			// デバイス初期化
			graphicsDevice = new GraphicsDevice();
			// GameTime starts its stopwatch in its constructor, so frame timing is measured from
			// this point.
			gameTime = new GameTime();

			this.Initialize();
		}

		/// <summary>
		/// ゲームの更新前に毎回やっておきたいこと
		/// </summary>
		private void InternalUpdate()
		{
			// Must run before Update: it refreshes Elapsed and IsDrawFrame and may sleep to hold
			// the FPS rate.
			this.gameTime.Update(this.fps);
			this.Update(this.gameTime);
		}

		/// <summary>
		/// ゲームの描画前に毎回やっておきたいこと
		/// </summary>
		private void InternalDraw()
		{
			// デバイスにシーン開始伝える
			graphicsDevice.BeginScene();

			this.Draw(gameTime);
			
			// デバイスにシーン終了を伝える
			graphicsDevice.EndScene();
		}
	}
}
