/*
 * Plays one music file through the platform Bgm class. Load opens the data, and each Play builds a
 * fresh BgmPlayer from it after disposing the previous one. Loop and Volume are cached here so
 * they carry over between players and are applied to each new one.
 */
using Sce.PlayStation.Core;		// MonoTouchの場合はMonoTouch.～に置き換える
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;

namespace Calterex
{
	class BGMPlayer : IPlayer
	{
		Bgm m_Data;
		BgmPlayer m_Player;

		bool _loop;
		public bool Loop
		{
			get
			{
				return _loop;
			}
			set
			{
				_loop = value;
				if( m_Player != null )
				{
					m_Player.Loop = _loop;
				}
			}
		}

		float _volume;
		public float Volume
		{
			get
			{
				return _volume;
			}
			set
			{
				_volume = value;
				if( m_Player != null )
				{
					m_Player.Volume = _volume;
				}
			}
		}

		public BGMPlayer()
		{
			Loop = false;
			Volume = 1.0f;
		}

		public void Load( string filename )
		{
			Unload();

			m_Data = new Bgm( filename );
		}

		public void Unload()
		{
			Stop();

			if( m_Data != null )
			{
				m_Data.Dispose();
				m_Data = null;
			}
		}

		public void Play()
		{
			Stop();

            // Load must come before Play, because the player is created from m_Data.
            m_Player = m_Data.CreatePlayer();
            m_Player.Loop = Loop;
            m_Player.Volume = Volume;
            m_Player.Play();

        }

		public void Play( bool loop )
		{
			Stop();

			// The loop choice is stored, so a later Play() without an argument repeats it.
			Loop = loop;
            m_Player = m_Data.CreatePlayer();
            m_Player.Loop = Loop;
            m_Player.Volume = Volume;
            m_Player.Play();
        }

        public void Stop()
		{
			if( m_Player != null )
			{
				m_Player.Dispose();
				m_Player = null;
			}
		}

		public bool IsPlay()
		{
			if( m_Player != null )
			{
				return m_Player.Status == BgmStatus.Playing;
			}
			return false;
		}
	}
}
