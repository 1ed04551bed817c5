/*
 * Tracks per-frame game pad input as a small state machine per button, plus the current and
 * previous readings of both analog sticks. Initialize must run first: it builds the button tables
 * keyed by position in the GamePadButtons declaration order, and resets the sticks. Update is
 * meant to be called once per frame; it reads pad 0, advances each button's state, and shifts the
 * stick values into their previous slots. Util turns those readings into edge-style checks, where
 * a stick counts only on the frame it crosses AnalogTriggerBoundary and a button counts only in
 * its Down state.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;

namespace Hound.Input
{
	public static class GamePad
	{
		// Buttons
		private class ButtonInfo : IButtonInfo
		{
			/// <summary>
			/// The GamePadButtons bit for this button, masked against GamePadData.Buttons in
			/// Update.
			/// </summary>
			public uint flag;
			public State state;

	        public uint Flag { get { return flag; } }
	        public State State { get { return state; } }
		}
		/// <summary>
		/// Holds the writable entries that Update changes; iInfo holds the same objects behind the
		/// read-only interface exposed through Info.
		/// </summary>
		static Dictionary<Buttons, ButtonInfo> info;
		static Dictionary<Buttons, IButtonInfo> iInfo;
		// Analog
		static Vector2 analogL;
		/// <summary>
		/// The previous frame's stick values, compared with the current ones to detect the frame on
		/// which a boundary is crossed.
		/// </summary>
		static Vector2 oldanalogL;
        static Vector2 analogR;
		static Vector2 oldanalogR;

		/// <summary>
		/// ボタン情報
		/// </summary>
        public static Dictionary<Buttons, IButtonInfo> Info { get { return iInfo; } }
        public static Vector2 AnalogLeft { get {return analogL;} }
        public static Vector2 AnalogRight { get {return analogR;} }

		/// <summary>
		/// ユーティリティクラス
		/// </summary>
		public static class Util
		{
            /// <summary>
            /// アナログゲームスティック沸点i
            /// </summary>
            public static float AnalogTriggerBoundary = 0.5f;
            /// <summary>
            /// 左アナログスティック入力トリガー
            /// </summary>
			public static Vector2 AnalogLeftTrigger() {
                var result = Vector2.Zero;
                float analogBoundary = AnalogTriggerBoundary;
                // Fires only on the crossing frame: with a boundary of 0.5, an old X of 0.3 and a
                // new X of 0.7 give 1, while a second frame at 0.8 gives 0.
                if (analogL.X >= analogBoundary && oldanalogL.X < analogBoundary) {
                    result.X = 1;
                }
                if (analogL.X <= -analogBoundary && oldanalogL.X > -analogBoundary) {
                    result.X = -1;
                }
                if (analogL.Y >= analogBoundary && oldanalogL.Y < analogBoundary) {
                    result.Y = 1;
                }
                if (analogL.Y <= -analogBoundary && oldanalogL.Y > -analogBoundary) {
                    result.Y = -1;
                }
                return result;
			}
            /// <summary>
            /// 右アナログスティック入力トリガー
            /// </summary>
			public static Vector2 AnalogRightTrigger() {
                var result = Vector2.Zero;
                float analogBoundary = AnalogTriggerBoundary;
                if (analogR.X >= analogBoundary && oldanalogR.X < analogBoundary) {
                    result.X = 1;
                }
                if (analogR.X <= -analogBoundary && oldanalogR.X > -analogBoundary) {
                    result.X = -1;
                }
                if (analogR.Y >= analogBoundary && oldanalogR.Y < analogBoundary) {
                    result.Y = 1;
                }
                if (analogR.Y <= -analogBoundary && oldanalogR.Y > -analogBoundary) {
                    result.Y = -1;
                }
                return result;
			}

			public static bool IsPushEnter() {
                // The system setting decides whether Circle or Cross acts as confirm; only the
                // single Down frame counts, not Hold.
                if (SystemParameters.GamePadButtonMeaning == GamePadButtonMeaning.CircleIsEnter) {
                    return iInfo[Buttons.Circle].State == State.Down;
                }
                else {
                    return iInfo[Buttons.Cross].State == State.Down;
				}
			}

			public static bool IsPushArrowUp() {
				// A negative Y crossing on the left stick counts as up here, and a positive one
				// counts as down in IsPushArrowDown.
				if(iInfo[Buttons.Up].State == State.Down || AnalogLeftTrigger().Y <= -1) {
					return true;
				}
				return false;
			}

			public static bool IsPushArrowDown() {
                if (iInfo[Buttons.Down].State == State.Down || AnalogLeftTrigger().Y >= 1) {
                    return true;
				}
				return false;
			}
			
			public static bool IsPushArrowLeft() {
                if (iInfo[Buttons.Left].State == State.Down || AnalogLeftTrigger().X <= -1) {
					return true;
				}
				return false;
			}

			public static bool IsPushArrowRight() {
                if (iInfo[Buttons.Right].State == State.Down || AnalogLeftTrigger().X >= 1) {
					return true;
				}
				return false;
			}
		}

        /// <summary>
        /// インターフェーストを外部に渡す
        /// </summary>
        public interface IButtonInfo
        {
            uint Flag { get; }
            State State { get; }
        }

		public static void Initialize() {
			// Only sizes the dictionaries; the entries themselves are added in the loop below.
			int count = Enum.GetNames(typeof(GamePadButtons)).Length;
            info = new Dictionary<Buttons, ButtonInfo>(count);
            iInfo = new Dictionary<Buttons, IButtonInfo>(count);
			int i = 0;
			foreach(GamePadButtons button in Enum.GetValues(typeof(GamePadButtons))) {
				var b = new ButtonInfo();
				b.flag = (uint)button;
				// The key is the loop index cast to Buttons, so Buttons is assumed to follow the
				// same order as GamePadButtons.
				info.Add((Buttons)i, b);
                iInfo.Add((Buttons)i, b);
				i++;
			}
            oldanalogL = Vector2.Zero;
            oldanalogR = Vector2.Zero;
			analogL = Vector2.Zero;
            analogR = Vector2.Zero;
		}

		public static void Update() {
			// Reads pad 0 only.
			GamePadData data = Sce.PlayStation.Core.Input.GamePad.GetData(0);
			int i = 0;
			foreach(GamePadButtons button in Enum.GetValues(typeof(GamePadButtons))) {
				var b = info[(Buttons)i];
				// Free becomes Down when pressed, Down always becomes Hold on the next Update,
				// Hold becomes Up when released, and Up always becomes Free; so Down and Up each
				// last exactly one Update, even for a press released at once.
				switch(b.state) {
				case State.Free:
					if((data.Buttons & button) != 0) {
						b.state = State.Down;
					}
					break;
				case State.Down:
					b.state = State.Hold;
					break;
				case State.Hold:
					if((data.Buttons & button) == 0) {
						b.state = State.Up;
					}
					break;
				case State.Up:
					b.state = State.Free;
					break;
				}
				i++;
			}

			// The old values are saved before the new read, which the Util trigger checks depend
			// on.
			oldanalogL = analogL;
            oldanalogR = analogR;
            analogL = new Vector2(data.AnalogLeftX, data.AnalogLeftY);
			analogR = new Vector2(data.AnalogRightX, data.AnalogRightY);
		}
	}
}
