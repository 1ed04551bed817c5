using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace Hound.Device
{
	/**************************************************************
		ジャイロセンサークラス
		
		GyroScope.Initialize();	    // ライブラリ起動時に初期化
		GyroScope.Update();		    // 毎フレーム更新
		
		if( GyroScope.Enable )      // デバイスが有効かどうかの確認
		{
			float x = GyroScope.Velocity.X;		// 角速度(X)
			float y = GyroScope.Velocity.Y;		// 角速度(Y)
			float z = GyroScope.Velocity.Z;		// 角速度(Z)
		}
	 *************************************************************/
	public static class GyroScope
	{
		//--------------------------------------------------------------
		/// <summary>
		/// 角速度
		/// </summary>
		public static Vector3 Velocity
		{
			get; private set;
		}

		/// <summary>
		/// デバイスが有効かどうか
		/// </summary>
		public static bool Enable
		{
			// Enable is false whenever the device is perfectly still, and also before the first
			// Update.
			get { return Velocity != Vector3.Zero; }
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		public static void Initialize()
		{
			// モーションセンサーデータの初期化
			Velocity = Vector3.Zero;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public static void Update()
		{
			// Reads motion device 0 every frame without any filtering.
			Velocity = Sce.PlayStation.Core.Input.Motion.GetData(0).AngularVelocity;
		}
		//--------------------------------------------------------------
	}
}
