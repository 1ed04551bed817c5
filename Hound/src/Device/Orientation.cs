/*
 * Tracks the display orientation from accelerometer readings. Initialize sets the starting
 * orientation and the orientations that may be detected, and creates the Enable dictionary that
 * Update and EnableOrientation rely on. Update, called each frame, samples the sensor and switches
 * Current only after a differing reading has held for more than 1000 units of accumulated
 * ElapsedInteger. FixedOrientation pins Current so that Update leaves it alone.
 * CurrentToScreenOrientation maps the result to the UI library's ScreenOrientation.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace Hound.Device
{
	public static class Orientation
	{
		/// <summary>
		/// 表示の向きの種類
		/// </summary>
		public enum Type
		{
			Landscape,						// 左回転
			LandscapeReverse,				// 右回転
			Portrait,						// 通常
			PortraitReverse,				// 反転(使用非推奨)
		}

		#region Property

		/// <summary>
		/// 固定フラグ
		/// 固定化すると現在の方向が反映されます。
		/// このフラグが立っている場合、現在の方向は変更されません。
		/// </summary>
		private static bool Fixed = false;

		/// <summary>
		/// 連続判定のタイマ
		/// </summary>
		private static int Timer = 0;

		/// <summary>
		/// 判定の有効化フラグ
		/// </summary>
		private static Dictionary<Type, bool> Enable;

		/// <summary>
		/// 現在の表示方向
		/// </summary>
		public static Type Current { get; private set; }

		/// <summary>
		/// 現在の表示方向のScreenOrientationへの変換
		/// </summary>
		public static ScreenOrientation CurrentToScreenOrientation
		{
			get
			{
				switch( Current )
				{
					case Type.Landscape:			return ScreenOrientation.Landscape;
					case Type.LandscapeReverse:		return ScreenOrientation.ReverseLandscape;
					case Type.Portrait:				return ScreenOrientation.Portrait;
					case Type.PortraitReverse:		return ScreenOrientation.ReversePortrait;

					default:
						return ScreenOrientation.Landscape;
				}
			}
		}

		/// <summary>
		/// 横持ち
		/// </summary>
		public static bool Horizontal
		{
			get
			{
				return ( Current == Type.Landscape || Current == Type.LandscapeReverse );
			}
		}

		/// <summary>
		/// 縦持ち
		/// </summary>
		public static bool Vertical
		{
			get
			{
				return ( Current == Type.Portrait || Current == Type.PortraitReverse );
			}
		}
		#endregion

		/// <summary>
		/// 向きの判定
		/// </summary>
		/// <returns>判定された表示方向</returns>
		private static Type CurrentOrientation()
		{
			try
			{
				// The checks run in a fixed order, so when both axes pass 0.7 in magnitude an
				// enabled landscape type wins over a portrait type; if no enabled direction
				// passes, the current orientation is kept.
				var vec3 = Motion.GetData( 0 ).Acceleration;

				// 左向き
				if( Enable[Type.Landscape] && vec3.Y < -0.7f )
				{
					return Type.Landscape;
				}

				// 右向き
				if( Enable[Type.LandscapeReverse] && vec3.Y > 0.7f )
				{
					return Type.LandscapeReverse;
				}

				// 通常
				if( Enable[Type.Portrait] && vec3.X > 0.7f )
				{
					return Type.Portrait;
				}

				// 反転
				if( Enable[Type.PortraitReverse] && vec3.X < -0.7f )
				{
					return Type.PortraitReverse;
				}

				return Current;
			}
			catch
			{
				// Any failure, including reading motion data or a missing Enable dictionary, falls
				// back to Landscape.
				return Type.Landscape;
			}
		}

		#region PublicFunction

		/// <summary>
		/// 初期化。現在の方向が使用されます。
		/// </summary>
		public static void Initialize()
		{
			// Enables Landscape and Portrait detection, then replaces the provisional Landscape
			// with the sensor reading at once, without the delay Update applies.
			Initialize( Type.Landscape, new Type[] { Type.Landscape, Type.Portrait } );
			Current = CurrentOrientation();
		}

		/// <summary>
		/// 初期化。指定した方向で固定状態になります。
		/// </summary>
		/// <param name="type">表示方向</param>
		public static void Initialize( Type type )
		{
			Initialize( type, null );
			// Because enables is null, only the given type is enabled, and the orientation is then
			// pinned to it.
			FixedOrientation( type, true );
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="type">表示方向</param>
		/// <param name="enables">表示方向の検知を許可する方向群</param>
		public static void Initialize( Type type, Type[] enables )
		{
			// 固定はしない
			Fixed = false;

			// タイマ
			Timer = 0;

			// 判定
			Enable = new Dictionary<Type, bool>( 4 );

			// 現在の方向
			Current = type;

			// すべて停止
			Enable.Add( Type.Landscape,			( type == Type.Landscape ) );
			// At first only the starting type is enabled; entries in enables switch others on, and
			// duplicates are harmless.
			Enable.Add( Type.LandscapeReverse,	( type == Type.LandscapeReverse ) );
			Enable.Add( Type.Portrait,			( type == Type.Portrait ) );
			Enable.Add( Type.PortraitReverse,	( type == Type.PortraitReverse ) );

			if( enables != null )
			{
				// 検知を許可する方向
				foreach( var e in enables )
				{
					Enable[e] = true;
				}
			}
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="gameTime">ゲーム時刻</param>
		public static void Update( GameTime gameTime )
		{
			// 固定?
			if( Fixed )
			{
				// Clearing the timer while fixed means counting starts fresh once the orientation
				// is unfixed.
				Timer = 0;
				return;
			}

			// 判定を行う
			var cur = CurrentOrientation();
			if( cur != Current )
			{
				// 連続でしか判定しない
				Timer += gameTime.ElapsedInteger;
				if( Timer > 1000 )
				{
					Current = cur;
					Timer = 0;
				}
			}
			else
			{
				// One agreeing frame discards the accumulated time.
				Timer = 0;
			}
		}

		/// <summary>
		/// 固定状態を変更する
		/// </summary>
		/// <param name="type">表示方向</param>
		/// <param name="flag">固定状態を切り替える</param>
		public static void FixedOrientation( Type type, bool flag )
		{
			Fixed = flag;

			if( flag )
			{
				// Unfixing leaves Current unchanged.
				Current = type;
			}
		}

		/// <summary>
		/// 指定した表示方向の検知を許可する
		/// </summary>
		/// <param name="type">表示方向</param>
		/// <param name="flag">true なら検知を許可する</param>
		public static void EnableOrientation( Type type, bool flag )
		{
			// Needs Enable from Initialize; the indexer assignment adds the key or overwrites it.
			Enable[type] = flag;
		}
		#endregion
	}
}
