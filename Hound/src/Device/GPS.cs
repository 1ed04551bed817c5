using System;
using System.Runtime;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Device;

namespace Hound.Device
{
	/**************************************************************
		GPSクラス
		
		GPS.Initialize();		    // ライブラリ起動時に初期化
		GPS.Update();		        // 毎フレーム更新
		
		GPS.Start();		        // GPSセンサー値取得開始
		GPS.Stop();                 // GPSセンサー値取得停止
		
		if( GPS.Enable )            // デバイスが有効かどうかの確認
		{
			{
				double x = GPS.Longitude;       // 経度
				double y = GPS.Latitude;        // 緯度
				double z = GPS.Altitude;        // 高度
				double acc = GPS.Accuracy;      // 精度
				double hrz = GPS.Bearing;       // 水平方向
			}
		}
	 *************************************************************/
	public class GPS
	{
		//--------------------------------------------------------------
		/// <summary>
		/// 緯度
		/// </summary>
		public static double Latitude
		{
			get; private set;
		}

		/// <summary>
		/// 経度
		/// </summary>
		public static double Longitude
		{
			get; private set;
		}

		/// <summary>
		/// 標高
		/// </summary>
		public static double Altitude
		{
			get; private set;
		}

		/// <summary>
		/// 精度
		/// </summary>
		public static double Accuracy
		{
			get; private set;
		}

		/// <summary>
		/// 方位角
		/// </summary>
		public static double Bearing
		{
			get; private set;
		}

		/// <summary>
		/// デバイスの取得間隔を指定する(数値が大きいほど収集頻度が落ちる
		/// </summary>
		public static int Frequency
		{
			get; set;
		}

		/// <summary>
		/// デバイスが有効かどうか
		/// </summary>
		public static bool Enable
		{
			// Reports whether a location device is enabled, whether or not Start has been called.
			get { return (LocationDeviceType.None != Sce.PlayStation.Core.Device.Location.GetEnableDevices()); }
		}

		//--------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		public static void Initialize()
		{
			m_loopCnt = 0;
			m_isStarted = false;

			// 取得頻度を上げると負荷が増えます。
			Frequency = 30;
	        // GPSを起動すると未送信等のメッセージが出るので、ここでは起動しません。
		}

		/// <summary>
		/// 更新
		/// </summary>
		public static void Update()
		{
			// デバイスが有効かどうか
			if( Enable )
			{
		        // センサーの起動中は、毎フレーム保持 (重いので取得頻度を下げます)
		        if( m_isStarted )
		        {
		        	// With Frequency 30, data is read on frames 0, 30, 60 and so on after Start.
		        	if(( m_loopCnt++ % Frequency ) == 0)
		        	{
						GetLocationData();
		        	}
		        }
			}
		}

		/// <summary>
		/// 起動
		/// </summary>
		/// <returns>起動の成否(成功/失敗)</returns>
		public static bool Start()
		{
	        // センサーの再開
			m_isStarted = Sce.PlayStation.Core.Device.Location.Start();
			if(!m_isStarted)
			{
				System.Console.WriteLine( "failed : GPS Sensor Start" );
			}

			return m_isStarted;
		}

		/// <summary>
		/// 停止
		/// </summary>
		/// <returns>停止の成否(成功/失敗)</returns>
		public static bool Stop()
		{
			// Update stops polling even if the device stop call fails.
			m_isStarted = false;

	        // センサーの停止
			return Sce.PlayStation.Core.Device.Location.Stop();
		}

		//--------------------------------------------------------------
		/// GPSのセンサー値取得
		static void GetLocationData()
		{
	        // GPSのセンサー値取得
			LocationData locdata = Sce.PlayStation.Core.Device.Location.GetData();

	        // 情報量が条件を満たさない場合に、0に初期化
			Latitude	= locdata.HasLatitude	? locdata.Latitude	: 0.0;	// 緯度
			Longitude	= locdata.HasLongitude	? locdata.Longitude	: 0.0;	// 経度
			Altitude	= locdata.HasAltitude	? locdata.Altitude	: 0.0;	// 高度
			Accuracy	= locdata.HasAccuracy	? locdata.Accuracy	: 0.0;	// 精度
			Bearing		= locdata.HasBearing	? locdata.Bearing	: 0.0;	// 水平方向
		}
		//--------------------------------------------------------------

		static int m_loopCnt = 0;
		static bool m_isStarted = false; 
	}
}
