/*
 * Holds the music and sound effect lists loaded from one folder, in order.
 */
using System.Collections.Generic;

namespace Hound.Audio
{
	public class AudioData
	{
		public string RootDir;
		public List<AudioAsset> Bgm = new List<AudioAsset>();
		public List<AudioAsset> Se = new List<AudioAsset>();
	}
}
