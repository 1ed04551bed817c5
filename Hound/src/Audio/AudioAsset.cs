/*
 * Describes one sound file by its name and whether it should play looped.
 */
namespace Hound.Audio
{
	public class AudioAsset
	{
		public string Filename;
		public bool Loop;
	}
}
