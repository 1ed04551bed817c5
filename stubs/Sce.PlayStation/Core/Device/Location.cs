// Stand-in for the PlayStation Mobile SDK: location service (Sce.PlayStation.Core.Device.Location).
// One GPS device that starts and stops but never has a fix.
namespace Sce.PlayStation.Core.Device
{
	[System.Flags]
	public enum LocationDeviceType
	{
		None = 0,
		Gps = 1,
	}

	public struct LocationData
	{
		public bool HasLatitude;
		public bool HasLongitude;
		public bool HasAltitude;
		public bool HasAccuracy;
		public bool HasBearing;
		public double Latitude;
		public double Longitude;
		public float Altitude;
		public float Accuracy;
		public float Bearing;
	}

	public static class Location
	{
		private static bool started;

		public static LocationDeviceType GetEnableDevices()
		{
			return LocationDeviceType.Gps;
		}

		public static bool Start()
		{
			started = true;
			return true;
		}

		public static bool Stop()
		{
			started = false;
			return true;
		}

		/// <summary>
		/// No fix: every Has* flag is false and every value 0.
		/// </summary>
		public static LocationData GetData()
		{
			return new LocationData();
		}
	}
}
