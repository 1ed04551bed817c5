/*
 * Preloads every BGM and SE listed in an AudioData, then plays them by index, converting enum IDs
 * to ints through IConvertible. It keeps one BGM player slot and a fixed pool of seMax SE slots,
 * and a slot whose index is CalterexTypes.STONE_NONE (-1) is empty. Volume comes from each entry's
 * stored level, forced to 0 while the matching flag from SoundFlag is off, so muting silences
 * players rather than stopping them. The constructor fills the arrays and marks all slots empty,
 * which every play call relies on.
 */
using System;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;


namespace Calterex
{
    public class AudioManager<BGM, SE> where BGM : IConvertible where SE : IConvertible
    {
        /// <summary>
        /// Loaded BGM data, plus the volume and loop setting applied whenever a player is made for
        /// it. The constructor sets the volume to 1.0.
        /// </summary>
        struct BgmInfo
        {
            public Bgm Bgm;
            public float Volume;
            public bool Loop;
        };

        struct SeInfo
        {
            public Sound Sound;
            public float Volume;
            public bool Loop;
        };

        /// <summary>
        /// The single active BGM player and the bgm index it plays, or STONE_NONE when nothing is
        /// held.
        /// </summary>
        struct BgmPlayerInfo
        {
            public BgmPlayer Player;
            public int Bgm;
        };

        /// <summary>
        /// A pool slot: Se is the index of the se entry whose player it holds, or STONE_NONE while
        /// the slot is free.
        /// </summary>
        struct SePlayerInfo
        {
            public SoundPlayer Player;
            public int Se;
        };
        BgmInfo[] bgm;
        SeInfo[] se;
        BgmPlayerInfo bgmPlayer;
        SePlayerInfo[] sePlayer;
        /// <summary>
        /// Mute switches: when one is false, new and existing players of that kind get volume 0.
        /// </summary>
        bool bgmFlag;
        bool seFlag;

        public bool PlayedBgm
        {
            get { return bgmPlayer.Bgm != -1; }
        }
        
        //! 指定サイズで初期化
        public AudioManager(AudioData audioData, int seMax)
        {
            bgmFlag = true;
            seFlag = true;
            string filename = "";

            try
            {
                bgm = new BgmInfo[audioData.Bgm.Count];
                for (int i = 0; i < audioData.Bgm.Count; i++)
                {
                    // filename is assigned before each load so the catch block can print which
                    // file failed before rethrowing.
                    filename = audioData.RootDir + "/" + audioData.Bgm[i].Filename;
                    bgm[i].Bgm = new Bgm(audioData.RootDir + "/" + audioData.Bgm[i].Filename);
                    bgm[i].Volume = 1.0f;
                    bgm[i].Loop = audioData.Bgm[i].Loop;
                }

                se = new SeInfo[audioData.Se.Count];
                for (int i = 0; i < audioData.Se.Count; i++)
                {
                    filename = audioData.RootDir + "/" + audioData.Se[i].Filename;
                    se[i].Sound = new Sound(audioData.RootDir + "/" + audioData.Se[i].Filename);
                    se[i].Volume = 1.0f;
                    se[i].Loop = audioData.Se[i].Loop;
                }

                bgmPlayer.Bgm = CalterexTypes.STONE_NONE;
                sePlayer = new SePlayerInfo[seMax];
                for (int i = 0; i < seMax; i++)
                {
                    sePlayer[i].Se = CalterexTypes.STONE_NONE;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(filename + " : " + ex.ToString());
                throw ex;
            }
        }

        //! 音フラグを更新
        public void SoundFlag(bool bgmflag, bool seflag)
        {
            bgmFlag = bgmflag;
            seFlag = seflag;

            if (bgmPlayer.Player != null)
            {
                // Reapplies volume to live players at once. For example, SoundFlag(false, true)
                // drops the BGM to 0 while occupied SE slots go back to their stored 1.0.
                bgmPlayer.Player.Volume = bgmFlag ? bgm[bgmPlayer.Bgm].Volume : 0;
            }
            for (int i = 0; i < sePlayer.Length; i++)
            {
                if (sePlayer[i].Player != null)
                {
                    sePlayer[i].Player.Volume = seFlag ? se[sePlayer[i].Se].Volume : 0;
                }
            }
        }

        //! BGM再生
        public void PlayBGM(int id, bool flag)
        {
            int bgmid = id;
            // Asking for the BGM already held returns without restarting it. Otherwise the old
            // player is disposed before a new one is made, so only one BGM player exists.
            if (bgmPlayer.Bgm == bgmid)
            {
                return;
            }
            if (bgmPlayer.Player != null)
            {
                bgmPlayer.Player.Dispose();
            }
            bgmPlayer.Bgm = bgmid;
            bgmPlayer.Player = bgm[bgmPlayer.Bgm].Bgm.CreatePlayer();
            bgmPlayer.Player.Volume = bgmFlag ? bgm[bgmPlayer.Bgm].Volume : 0;
            bgmPlayer.Player.Loop = bgm[bgmPlayer.Bgm].Loop;
            bgmPlayer.Player.Play();
        }
        //! BGM再生
        public void PlayBgm(BGM id)
        {
            // An enum ID becomes its integer value. For example, CalterexTypes.Bgm.bgm_game gives
            // 2, which plays the third Bgm entry of AudioData.
            int bgmid = id.ToInt32(null);
            PlayBGM(bgmid, false);
        }

        //! BGM停止
        public void StopBgm()
        {
            // Does nothing when no BGM is held. Otherwise it frees the player and marks the slot
            // empty, so the next PlayBGM starts fresh.
            if (bgmPlayer.Bgm == CalterexTypes.STONE_NONE)
            {
                return;
            }
            bgmPlayer.Bgm = CalterexTypes.STONE_NONE;
            bgmPlayer.Player.Stop();
            bgmPlayer.Player.Dispose();
            bgmPlayer.Player = null;
        }
        //! BGM停止
        public void StopBgm(BGM id)
        {
            int bgmid = id.ToInt32(null);
            // Stops only when the given ID is the one held, so a stop request for an older BGM
            // leaves a newer one playing.
            if (bgmPlayer.Bgm == bgmid)
            {
                bgmPlayer.Bgm = CalterexTypes.STONE_NONE;
                bgmPlayer.Player.Stop();
                bgmPlayer.Player.Dispose();
                bgmPlayer.Player = null;
            }
        }

        //! SE再生
        public void PlaySE(int id)
        {
            int seid = id;

            // The slot search runs in three passes: first restart a stopped player already holding
            // this SE, then fill a free slot, then replace any stopped player. With seMax 3 and
            // all three slots playing, the call plays nothing.
            for (int i = 0; i < sePlayer.Length; i++)
            {
                if (sePlayer[i].Se == seid && sePlayer[i].Player.Status == SoundStatus.Stopped)
                {
                    sePlayer[i].Player.Play();
                    return;
                }
            }

            for (int i = 0; i < sePlayer.Length; i++)
            {
                if (sePlayer[i].Se == CalterexTypes.STONE_NONE)
                {
                    sePlayer[i].Se = seid;
                    sePlayer[i].Player = se[sePlayer[i].Se].Sound.CreatePlayer();
                    sePlayer[i].Player.Volume = seFlag ? se[sePlayer[i].Se].Volume : 0;
                    sePlayer[i].Player.Loop = se[sePlayer[i].Se].Loop;
                    sePlayer[i].Player.Play();
                    return;
                }
            }

            // Reached only when no slot is free. The stopped player is disposed before the slot
            // takes the new SE.
            for (int i = 0; i < sePlayer.Length; i++)
            {
                if (sePlayer[i].Player.Status == SoundStatus.Stopped)
                {
                    sePlayer[i].Player.Dispose();
                    sePlayer[i].Se = seid;
                    sePlayer[i].Player = se[sePlayer[i].Se].Sound.CreatePlayer();
                    sePlayer[i].Player.Volume = seFlag ? se[sePlayer[i].Se].Volume : 0;
                    sePlayer[i].Player.Loop = se[sePlayer[i].Se].Loop;
                    sePlayer[i].Player.Play();
                    return;
                }
            }
        }
        //! SE再生
        public void PlaySe(SE id)
        {
            int seid = id.ToInt32(null);
            PlaySE(seid);
        }

        //! SE停止
        public void StopSe()
        {
            for (int i = 0; i < sePlayer.Length; i++)
            {
                if (sePlayer[i].Se == CalterexTypes.STONE_NONE)
                {
                    continue;
                }
                sePlayer[i].Se = CalterexTypes.STONE_NONE;
                sePlayer[i].Player.Dispose();
                sePlayer[i].Player = null;
            }
        }

        //! SE停止
        public void StopSe(SE id)
        {
            int seid = id.ToInt32(null);
            // Frees every slot holding this SE, since PlaySE puts the same SE into a second slot
            // when the first is still playing.
            for (int i = 0; i < sePlayer.Length; i++)
            {
                if (sePlayer[i].Se == seid)
                {
                    sePlayer[i].Se = CalterexTypes.STONE_NONE;
                    sePlayer[i].Player.Dispose();
                    sePlayer[i].Player = null;
                }
            }
        }

        //! SE再生中チェック
        public bool IsPlaySe(SE id)
        {
            // Returns true if any slot holding this SE is playing. A stopped one counts as false.
            int seid = id.ToInt32(null);
            for (int i = 0; i < sePlayer.Length; i++)
            {
                if (sePlayer[i].Se == seid && sePlayer[i].Player.Status == SoundStatus.Playing)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
