/*
 * Paces a frame loop to a target rate, flags frames to skip drawing when the loop falls behind,
 * and reports the drawn frames per second and the milliseconds between Update calls.
 */
using System.Diagnostics;
using Sce.PlayStation.Core;

namespace Calterex
{
	public	class	GameTime
	{
		private Stopwatch stopwatch = null;

		private long prevTime = 0;
		private long elapsed = 0;

		private long frameCount = 0;
		private long nonSkipFrameCount = 0;
		private long lastMinitues = 0;
		private bool isDrawFrame = false;

		private long realFps = 0;

		public GameTime()
		{
			stopwatch = new Stopwatch();
			stopwatch.Start();

			lastMinitues = stopwatch.ElapsedMilliseconds;
		}

		public void Update( long fps )
		{
			frameCount += 1;
			long nextFrame;

			// The loop counts as behind when the time is past the next frame's slot; at 60 fps
			// with frameCount 3, that slot ends 4*1000/60 ≈ 66.7 ms into the window.
			if ( stopwatch.ElapsedMilliseconds > (frameCount + 1) * 1000.0f / fps + lastMinitues)
			{
				isDrawFrame = false;
			}
			else
			{
				nonSkipFrameCount += 1;

				nextFrame = (long)(frameCount * 1000.0f / fps + lastMinitues);
				// Otherwise it sleeps in 1 ms steps until this frame's slot, which is 50 ms in
				// that example.
				while(stopwatch.ElapsedMilliseconds <= nextFrame)
				{
					System.Threading.Thread.Sleep(1);
				}
				isDrawFrame = true;
			}

			// Each window of at least one second publishes its drawn-frame count as RealFPS and
			// restarts the counts.
			if(stopwatch.ElapsedMilliseconds - lastMinitues >= 1000)
			{
				lastMinitues = stopwatch.ElapsedMilliseconds;
				realFps = nonSkipFrameCount;
 				frameCount = 0;
 				nonSkipFrameCount = 0;
			}

			// The first call measures from construction, because prevTime starts at 0.
			long now = stopwatch.ElapsedMilliseconds;
			elapsed = now - prevTime;
			prevTime = now;
		}

		public long Elapsed
		{
			get { return elapsed; }
			set { elapsed = value; }
		}

		public bool IsDrawFrame
		{
			get { return isDrawFrame; }
		}

		public long RealFPS
		{
			get { return realFps; }
		}
	}
}
