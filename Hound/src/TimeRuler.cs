/*
 * Measures named spans of work inside one frame with a Stopwatch and draws them as colored bars
 * over a dark strip near the bottom of the screen. StartFrame clears the markers and restarts the
 * clock, BeginMark and EndMark record the start and end ticks of each span, and Draw scales those
 * ticks against one frame's length so that a full-width bar means one frame. All four methods are
 * Conditional on TIMERULER, so their calls are compiled away unless that symbol is defined.
 */
using System.Diagnostics;
using Sce.PlayStation.Core;

namespace Hound
{
	public class TimeRuler
	{
		/// <summary>
		/// Start and End are Stopwatch ticks since StartFrame, and -1 means not yet recorded.
		/// </summary>
		class Marker
		{
			public string Name;
			public Color Color;
			public long Start;
			public long End;
		}

		Graphics.GraphicsDevice m_Graphics;
		Graphics.FastSpriteBatch m_Batch;
		Sce.PlayStation.Core.Graphics.Texture2D m_Texture;
        
		// ストップウォッチ
		Stopwatch m_Stopwatch;
		/// <summary>
		/// Fixed pool reused each frame; BeginMark fills it from index 0 up to m_MarkID.
		/// </summary>
		Marker[] m_Marker;
		int m_MarkID;
		/// <summary>
		/// Stopwatch ticks in one frame: for example, with a Frequency of 10,000,000 and 60 fps,
		/// the long division gives 166666.
		/// </summary>
		float m_FrameTime;

		public TimeRuler(Game game, int fps) : this(game, fps, 32) {
		}

		public TimeRuler(Game game, int fps, int maxmarkcount) {
			m_Graphics = game.GraphicsDevice;
			// Room for one sprite per marker plus one for the background strip.
			m_Batch = new Graphics.FastSpriteBatch(m_Graphics,
					maxmarkcount + 1, Graphics.FastSpriteBatch.ShaderEffect(m_Graphics));
			m_Texture = new Sce.PlayStation.Core.Graphics.Texture2D(Resource.GetBinary("Hound.assets.white.png"), false);
          
			// ストップウォッチを作成
			m_Stopwatch = new Stopwatch();
			// マーカー配列を作成
			m_Marker = new Marker[maxmarkcount];
			for(int i = 0; i < m_Marker.Length; i++) {
				m_Marker[i] = new Marker();
			}
			m_MarkID = 0;
			m_FrameTime = Stopwatch.Frequency / fps;
		}


		/// <summary>
		/// フレーム開始
		/// </summary>
		[Conditional("TIMERULER")]
		public void StartFrame() {
			lock(this) {
				// 一応全部初期化
				foreach(Marker marker in m_Marker) {
					marker.Name = null;
					// Start and End are reset to -1, so markers left from the last frame are
					// skipped in Draw.
					marker.Start = -1;
					marker.End = -1;
				}

				// IDを初期化
				m_MarkID = 0;

				// カウントを初期化して、計測を開始
				m_Stopwatch.Reset();
				m_Stopwatch.Start();
			}
		}

		/// <summary>
		/// 計測開始点
		/// </summary>
		/// <param name="markerName">マーカー名</param>
		/// <param name="color">色</param>
		[Conditional("TIMERULER")]
		public void BeginMark(string markerName, Color color) {
			lock(this) {
				// Marks past the pool size are dropped, and so is their EndMark, because it finds
				// no matching open marker.
				if(m_MarkID >= m_Marker.Length) {
					return; // マーカー数が最大数を超えていたら、処理終了。
				}

				// マーク情報を作成
				Marker marker = m_Marker[m_MarkID++];
				marker.Name = markerName;
				marker.Color = color;
				marker.Start = m_Stopwatch.ElapsedTicks;
				marker.End = -1;
			}
		}

		/// <summary>
		/// 計測終了点
		/// </summary>
		/// <param name="markerName">マーカー名</param>
		[Conditional("TIMERULER")]
		public void EndMark(string markerName) {
			// Searches from the newest marker backwards for the first open one with this name, so
			// nested marks with the same name close innermost first.
			lock(this) {
				// マークを見つけて終了点を保存
				for(int i = m_MarkID - 1; i >= 0; i--) {
					if(m_Marker[i].Name == markerName && m_Marker[i].End == -1) {
						m_Marker[i].End = m_Stopwatch.ElapsedTicks;
						break;
					}
				}
			}
		}

		/// <summary>
		/// TimeRulerの描画
		/// </summary>
		[Conditional("TIMERULER")]
		public void Draw() {
			m_Batch.Begin();

			// The strip is 80% of the view width, centered, 16 pixels high, and its top sits 30
			// pixels above the bottom of the view.
			int w = (int)(m_Graphics.ViewWidth * 0.8f);
			int h = (16);
			int x = (m_Graphics.ViewWidth - w) / 2;
			int y = m_Graphics.ViewHeight - 30;

			// バーを描画
			m_Batch.Draw(m_Texture, new Rectangle(x, y, w, h), null, new Color(0, 0, 0, 128));

			// 計測したマーカーを描画
			for(int i = 0; i < m_Marker.Length; i++) {
				// Marks that were begun but never ended are not drawn.
				if(m_Marker[i].Start == -1 || m_Marker[i].End == -1) {
					continue;
				}

				// The ticks are divided by the float frame length: with a frame of 166666 ticks, a
				// mark from 0 to 83333 starts at x and covers half of w.
				float px = x + m_Marker[i].Start / m_FrameTime * w;
				float pw = ((m_Marker[i].End - m_Marker[i].Start) / m_FrameTime) * w;

				m_Batch.Draw(m_Texture,
						new Rectangle((int)px, y + 5, (int)pw, h - 5), null,
						m_Marker[i].Color);
			}

			m_Batch.End();
		}
	}
}
