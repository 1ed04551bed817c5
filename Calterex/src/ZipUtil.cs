namespace calterex
{
	/// <summary>
	/// Unpack state of the downloaded archives, set by ModifyResource.Setup and SetupFinish and
	/// polled by SceneLogo and SceneInitialize. Progress goes from 0 to 1 while LoadStart is true.
	/// </summary>
	public static class ZipUtil
	{
		public static bool LoadStart = false;
		public static float Progress = 0.0f;
	}
}
