using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace Hound.Device
{
	/**************************************************************
		加速度センサークラス
		
		AcceleroMeter.Initialize();	    // ライブラリ起動時に初期化
		AcceleroMeter.Update();		    // 毎フレーム更新
		
		float x = AcceleroMeter.Accel.X;	// 加速度(X)
		float y = AcceleroMeter.Accel.Y;    // 加速度(Y)
		float z = AcceleroMeter.Accel.Z;    // 加速度(Z)
		
		float gx = AcceleroMeter.Gravity.X;	// 重力(X)
		float gy = AcceleroMeter.Gravity.Y; // 重力(Y)
		float gz = AcceleroMeter.Gravity.Z; // 重力(Z)
	 *************************************************************/
	public static class AcceleroMeter
	{
		//--------------------------------------------------------------

		/// <summary>
		/// 加速度
		/// </summary>
		public static Vector3 Accel
		{
			get; private set;
		}

		/// <summary>
		/// 重力
		/// </summary>
		public static Vector3 Gravity
		{
			get; private set;
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		public static void Initialize()
		{
			// モーションセンサーデータの初期化
			Accel = Gravity = Vector3.Zero;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public static void Update()
		{
			// 外力成分を抜き出す
			Vector3 _Accel = Sce.PlayStation.Core.Input.Motion.GetData(0).Acceleration;

			// Low-pass filter: each frame gravity moves 10% toward the raw reading, so it settles
			// over tens of frames after Initialize sets it to zero.
			float _gx = _Accel.X * 0.1f + Gravity.X * 0.9f;
			float _gy = _Accel.Y * 0.1f + Gravity.Y * 0.9f;
			float _gz = _Accel.Z * 0.1f + Gravity.Z * 0.9f;

			Gravity = new Vector3(_gx, _gy, _gz);	// 重力 ローパスフィルタ

			// 加速度計からローパスフィルタを用いて重力のベクトル成分を除去する
			float x = _Accel.X - _gx;
			float y = _Accel.Y - _gy;
			float z = _Accel.Z - _gz;

			Accel = new Vector3(x, y, z);			// 加速度
		}

		//--------------------------------------------------------------
	}
}
