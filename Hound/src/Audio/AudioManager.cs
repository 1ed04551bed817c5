/*
 * Loads every listed music track and sound effect up front and plays them by id. Each generic id
 * becomes an integer index into the lists, in the order AudioData gave them. Only one music player
 * exists at a time, and it is replaced when a different track is requested. Sound effects share a
 * fixed pool of seMax player slots, and each slot remembers which sound it holds, with -1 marking
 * an empty slot. The constructor must run before any play or stop call, and ids must lie within
 * the list ranges.
 */
using System;
using Sce.PlayStation.Core.Audio;

namespace Hound.Audio
{
	public class AudioManager<BGM, SE> where BGM : IConvertible where SE : IConvertible
	{
		private struct BgmInfo
		{
			public Bgm Bgm;
			public bool Loop;
		};

		private struct BgmPlayerInfo
		{
			public BgmPlayer Player;
			public int Bgm;
		};

		private struct SeInfo
		{
			public Sound Sound;
			public bool Loop;
		};

		private struct SePlayerInfo
		{
			public SoundPlayer Player;
			public int Se;
		}

		private BgmInfo[] bgm;
		private SeInfo[] se;
		private BgmPlayerInfo bgmPlayer;
		private SePlayerInfo[] sePlayer;

		/// <summary>
		/// True while a track is assigned. It stays true after a non-looping track ends, until
		/// StopBgm clears it.
		/// </summary>
		public bool PlayedBgm {
			get { return (this.bgmPlayer.Bgm != -1); }
		}

		public AudioManager(AudioData audioData, int seMax) {
			this.bgm = new BgmInfo[audioData.Bgm.Count];
			for (int i = 0; i < audioData.Bgm.Count; i++) {
				bgm[i].Bgm = new Sce.PlayStation.Core.Audio.Bgm(audioData.RootDir + "/" + audioData.Bgm[i].Filename);
				bgm[i].Loop = audioData.Bgm[i].Loop;
			}
			this.se = new SeInfo[audioData.Se.Count];
			for (int i = 0; i < audioData.Se.Count; i++) {
				se[i].Sound = new Sound(audioData.RootDir + "/" + audioData.Se[i].Filename);
				se[i].Loop = audioData.Se[i].Loop;
			}

			this.bgmPlayer.Bgm = -1;
			this.sePlayer = new SePlayerInfo[seMax];
			for (int i = 0; i < seMax; i++) {
				sePlayer[i].Se = -1;
			}
		}

		public void PlayBgm(BGM id) {
			// A request for the track already assigned does nothing, so it neither restarts that
			// track nor replays one that has finished.
			if (this.bgmPlayer.Bgm != id.ToInt32(null)) {
				if (this.bgmPlayer.Player != null) {
					this.bgmPlayer.Player.Dispose();
				}

				this.bgmPlayer.Bgm = id.ToInt32(null);
				this.bgmPlayer.Player = bgm[this.bgmPlayer.Bgm].Bgm.CreatePlayer();
				this.bgmPlayer.Player.Loop = bgm[this.bgmPlayer.Bgm].Loop;
				this.bgmPlayer.Player.Play();
			}
		}

		public void StopBgm() {
			if (this.bgmPlayer.Bgm != -1) {
				this.bgmPlayer.Bgm = -1;
				this.bgmPlayer.Player.Stop();
				this.bgmPlayer.Player.Dispose();
				this.bgmPlayer.Player = null;
			}
		}

		public void StopBgm(BGM id) {
			int bgmid = id.ToInt32 (null);
			if (this.bgmPlayer.Bgm == bgmid) {
				this.bgmPlayer.Bgm = -1;
				this.bgmPlayer.Player.Stop();
				this.bgmPlayer.Player.Dispose();
				this.bgmPlayer.Player = null;
			}
		}

		public void PlaySe(SE id) {
			int sid = id.ToInt32 (null);
			
			// Three passes, and the first match wins. First reuse a stopped slot already holding
			// this sound, then take an empty slot, then evict any stopped slot. With all seMax
			// slots playing the call is dropped, e.g. seMax 2 with two sounds playing plays
			// nothing.
			for (int i = 0; i < sePlayer.Length; i++) {
				if (sePlayer[i].Se == sid && sePlayer[i].Player.Status == SoundStatus.Stopped) {
					sePlayer[i].Player.Play();
					return;
				}
			}
			for (int i = 0; i < sePlayer.Length; i++) {
				if (sePlayer[i].Se == -1) {
					sePlayer[i].Se = id.ToInt32(null);
					sePlayer[i].Player = se[sePlayer[i].Se].Sound.CreatePlayer();
					sePlayer[i].Player.Loop = se[sePlayer[i].Se].Loop;
					sePlayer[i].Player.Play();
					return;
				}
			}
			for (int i = 0; i < sePlayer.Length; i++) {
				if (sePlayer[i].Player.Status == SoundStatus.Stopped) {
					sePlayer[i].Player.Dispose();
					sePlayer[i].Se = id.ToInt32(null);
					sePlayer[i].Player = se[sePlayer[i].Se].Sound.CreatePlayer();
					sePlayer[i].Player.Loop = se[sePlayer[i].Se].Loop;
					sePlayer[i].Player.Play();
					return;
				}
			}
		}

		public void StopSe() {
			for (int i = 0; i < sePlayer.Length; i++) {
				if (sePlayer[i].Se != -1) {
					sePlayer[i].Se = -1;
					sePlayer[i].Player.Dispose();
					sePlayer[i].Player = null;
				}
			}
		}

		public void StopSe(SE id) {
			int sid = id.ToInt32 (null);
			for (int i = 0; i < sePlayer.Length; i++) {
				if (sePlayer[i].Se == sid) {
					sePlayer[i].Se = -1;
					sePlayer[i].Player.Dispose();
					sePlayer[i].Player = null;
				}
			}
		}
	}
}
