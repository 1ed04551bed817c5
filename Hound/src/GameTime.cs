/*
 * Paces a fixed-rate loop with a stopwatch. Each Update call counts a frame and either sleeps
 * until that frame's scheduled time or, when the loop has fallen more than a frame behind, marks
 * the frame as not to be drawn. Once per window of at least one second it records how many frames
 * were drawn, and it always measures the milliseconds between consecutive Update calls.
 */
using System.Diagnostics;
using Sce.PlayStation.Core;
using System.Threading;

namespace Hound
{
	/// <summary>
	/// ゲーム時刻の管理
	/// 最小単位ms
	/// </summary>
	public class GameTime
	{
		/// <summary>内部ストップウォッチ</summary>
		private Stopwatch stopwatch = null;

		/// <summary>過ぎたミリ秒</summary>
		private long prevTime = 0;

		/// <summary>前回からの経過ミリ秒</summary>
		private long elapsed = 0;

		/// <summary>フレーム数計測</summary>
		private long frameCount = 0;

		/// <summary>FrameSkipをしないフレーム数計測</summary>
		private long nonSkipFrameCount = 0;

		/// <summary>最後に計測した分</summary>
		private long lastMinitues = 0;

		/// <summary>描画を行うフレームの場合にtrue</summary>
		private bool isDrawFrame = false;

		/// <summary>1秒間にフレームの進んだ数</summary>
		private long realFps = 0;

		/// <summary>前回からの経過ミリ秒</summary>
		public long Elapsed { get { return this.elapsed; } set { this.elapsed = value; } }
		/// <summary>前回からの経過ミリ秒</summary>
		public int ElapsedInteger { get { return (int)this.elapsed; } set { this.elapsed = value; } }
		/// <summary>描画を行うフレームの場合にtrue</summary>
		public bool IsDrawFrame { get { return isDrawFrame; } }

		/// <summary>1秒間にフレームの進んだ数</summary>
		public long RealFPS { get { return this.realFps; } }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GameTime()
		{
			this.stopwatch = new Stopwatch();

			// Starting here means lastMinitues and prevTime both count from construction, so the
			// first Elapsed is the time since this point.
			this.stopwatch.Start();

			// 時刻基準初期化
			lastMinitues = stopwatch.ElapsedMilliseconds;
		}

		/// <summary>
		/// 前回からの経過時間を更新する
		/// </summary>
		public void Update(long fps)
		{
			// フレーム数計測
			++frameCount;


			// 1秒間の時刻を調べフレームスキップ
			if (this.stopwatch.ElapsedMilliseconds > ((this.frameCount + 1) * 1000.0f / (float)fps) + lastMinitues)
			{
				// 規定フレーム数以上進んでいたら画面描画をスキップする
				this.isDrawFrame = false;
			}
			else
			{
				++this.nonSkipFrameCount;

				// 普通はWhile分に入らない
				var next =  (long)(frameCount * 1000.0f / (float)fps + lastMinitues);
				// With fps 30 and frameCount 3, next is 100 ms after the window start; drawing is
				// skipped instead once the clock passes 133 ms, a frame later.
				while (!(this.stopwatch.ElapsedMilliseconds > next))
				{
					System.Threading.Thread.Sleep(1);
				}

				this.isDrawFrame = true;
			}
			
			// 1秒がたっているか調べる FPS更新
			if (!((this.stopwatch.ElapsedMilliseconds - lastMinitues) < 1000))
			{
				lastMinitues = this.stopwatch.ElapsedMilliseconds;

				// Only drawn frames are counted, so RealFPS is the number of frames drawn in the
				// last window, not the number of Update calls.
				this.realFps = this.nonSkipFrameCount;
				this.frameCount = 0;
				this.nonSkipFrameCount = 0;
			}
			

			// 前回測定時刻からの差分を求める
			long now = this.stopwatch.ElapsedMilliseconds;

			// 経過時刻取得
			this.elapsed = (now - this.prevTime);

			// 前回の時刻として記録
			this.prevTime = now;
		}
	}
}
