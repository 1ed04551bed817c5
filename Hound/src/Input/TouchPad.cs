/*
 * Tracks up to a fixed number of touches, each held in a slot that steps through Free, Down, Hold
 * and Up, one step per Update call. Initialize must run first to set the slot count and the
 * optional graphics device used to map positions into view coordinates. Update reads the platform
 * touch list and matches each touch to the slot with its ID, or else to the first Free slot. It
 * then advances every slot that got no data. Down and Up each last exactly one Update, so callers
 * can poll them as press and release edges.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;
using Hound.Graphics;

namespace Hound.Input
{
	public static class TouchPad
	{
		private class TouchInfo : ITouchInfo
		{
			public int id;
			public State state;
			public Vector2 pos;
			public Vector2 old;

			public int ID { get { return this.id; } }
			public State State { get { return this.state; } }
			public Vector2 Pos { get { return this.pos; } }
		}

		private static GraphicsDevice graphics = null;
		private static List<TouchInfo> info;
		private static List<ITouchInfo> iInfo;

		public static List<TouchData> Devices { get; private set; }

		public static List<ITouchInfo> Info { get { return iInfo; } }


		public static void Initialize(GraphicsDevice graphics, int maxtouchcount) {
			TouchPad.graphics = graphics;
			TouchPad.Devices = null;
			TouchPad.info = new List<TouchInfo>(maxtouchcount);
			TouchPad.iInfo = new List<ITouchInfo>(maxtouchcount);
			// Slots are created once here and reused. Info exposes the same objects through
			// ITouchInfo.
			for (int i = 0; i < TouchPad.info.Capacity; i++) {
				TouchInfo t = new TouchInfo();
				TouchPad.info.Add(t);
				TouchPad.iInfo.Add(t);
			}
		}

		public static void Update() {
			Devices = Touch.GetData(0);

			// Marks the slots fed this frame, so the second loop can advance the rest with null
			// and a held touch that vanished moves to Up.
			bool[] visitedFlg = new bool[TouchPad.info.Count];
			foreach (var device in TouchPad.Devices) {
				int index = FindTouchInfo(device.ID);
				if (index != -1) {
					InternalUpdate(TouchPad.info[index], device);
					visitedFlg[index] = true;
				}
			}
			for (int i = 0; i < TouchPad.info.Count; i++) {
				if (visitedFlg[i] == false) {
					InternalUpdate(TouchPad.info[i], null);
				}
			}
		}

		private static void InternalUpdate(TouchInfo info, TouchData? data) {
			info.old = info.pos;

			// A Free slot claims a touch only when its status is Down or Move. A slot leaves Hold
			// when its data is missing or reports None, Up or Canceled.
			switch(info.state) {

			case State.Free:
				if (InputDown(data)) {
					info.id = data.Value.ID;
					info.state = State.Down;
					InputPosition(data, ref info.pos);
				} else {
					info.id = -1;
				}
				break;
			
			case State.Down:
				info.state = State.Hold;
				InputPosition(data, ref info.pos);
				break;
			
			case State.Hold:
				if (data.HasValue) {
					InputPosition(data, ref info.pos);
					if (InputUp(data)) {
						info.state = State.Up;
					}
				} else {
					info.state = State.Up;
				}
				break;
				
			case State.Up:
				info.id = -1;
				info.state = State.Free;
				InputPosition(data, ref info.pos);
				break;

			}
		}

		/// <summary>
		/// タッチ情報を検索する
		/// </summary>
		/// <returns>検索一致情報または空き情報のインデックス / 未検出：-1</returns>
		private static int FindTouchInfo(int id) {
			int freeIndex = -1;
			for (int i = 0; i < TouchPad.info.Count; i++) {
				// Remembers the first Free slot but keeps scanning, since a later slot may already
				// own this ID.
				if (freeIndex == -1 && TouchPad.info[i].State == State.Free) {
					freeIndex = i;
				}
				if (TouchPad.info[i].ID == id) {
					return i;
				}
			}
			return freeIndex;
		}

		private static bool InputDown(TouchData? data) {
			if (!data.HasValue) {
				return false;
			}
			return ((data.Value.Status == TouchStatus.Down) || (data.Value.Status == TouchStatus.Move)) ? true : false;
		}

		private static bool InputUp(TouchData? data) {
			if (!data.HasValue) {
				return true;
			}
			return (((data.Value.Status == TouchStatus.None) || (data.Value.Status == TouchStatus.Up)) || (data.Value.Status == TouchStatus.Canceled)) ? true : false;
		}

		private static void InputPosition(TouchData? data, ref Vector2 pos) {
			if (!data.HasValue) {
				return;
			}

			// Without a graphics device the shifted values are stored as they are. Otherwise they
			// are scaled to display pixels, offset into the viewport, divided by its size, then
			// scaled to ViewWidth and ViewHeight.
			float x = data.Value.X + 0.5f;
			float y = data.Value.Y + 0.5f;

			if (TouchPad.graphics == null) {
				pos = new Vector2(x, y);
				return;
			}
			
			ImageRect viewport = TouchPad.graphics.Context.GetViewport();
			
			// For example, DisplayWidth 960, a full-width viewport at X 0 and ViewWidth 480 map x
			// 0.5 to 240.
			float posx = (x * TouchPad.graphics.DisplayWidth - viewport.X) / viewport.Width;
			// Viewport Y counts from the bottom here, so DisplayHeight minus Y minus Height is the
			// top gap being subtracted. When the viewport fills the display, posy equals y.
			float posy = (y * TouchPad.graphics.DisplayHeight + (viewport.Height - (TouchPad.graphics.DisplayHeight - viewport.Y))) / viewport.Height;
				
			x = posx * TouchPad.graphics.ViewWidth;
			y = posy * TouchPad.graphics.ViewHeight;
			
			pos = new Vector2(x, y);
		}

		public static class Util
		{
			/// <summary>
			/// Gives the position change since the previous Update, and zero unless the slot is in
			/// Hold.
			/// </summary>
			public static Vector2 Move(int index) {
				if (TouchPad.info[index].State == State.Hold) {
					return TouchPad.info[index].pos - TouchPad.info[index].old;
				} else {
					return Vector2.Zero;
				}
			}
		}

		public interface ITouchInfo
		{
			int ID { get; }
			State State { get; }
			Vector2 Pos { get; }
		};
	}
}
