/*
 * Wraps either a BGMPlayer or an SEPlayer behind the IPlayer members and forwards calls to it,
 * choosing the kind from the file extension at Load. Play and Stop do nothing while no player is
 * loaded, and IsPlay returns false.
 */
using System.IO;

namespace Calterex
{
	public class AudioPlayer : IPlayer
	{
		/// <summary>
		/// Prefix put in front of every file name passed to Load, shared by all instances.
		/// </summary>
		public static string Root = "";
		IPlayer m_Player;

		public bool Loop
		{
			get
			{
				return m_Player.Loop;
			}
			set
			{
				m_Player.Loop = value;
			}
		}

		public float Volume
		{
			get
			{
				return m_Player.Volume;
			}
			set
			{
				m_Player.Volume = value;
			}
		}

		public AudioPlayer()
		{
			m_Player = null;
		}

		public void Load( string filename )
		{
			if( m_Player != null )
			{
				m_Player.Unload();
				m_Player = null;
			}

			string ext = Path.GetExtension( filename );
			// Only the exact extension .mp3 is loaded as Bgm through BGMPlayer. Any other
			// extension, or none, loads as a Sound through SEPlayer.
			if( ext == ".mp3" )
			{
				m_Player = new BGMPlayer();
				m_Player.Load( Root + filename );
			}
			else
			{
				m_Player = new SEPlayer();
				m_Player.Load( Root + filename );
			}
		}

		/// <summary>
		/// Releases m_Player after unloading, so a later Play does nothing until the next
		/// Load.
		/// </summary>
		public void Unload()
		{
			if( m_Player != null )
			{
				m_Player.Unload();
				m_Player = null;
			}
		}

		public void Play()
		{
			if( m_Player != null )
			{
				m_Player.Play();
			}
		}

		public void Play( bool loop )
		{
			if( m_Player != null )
			{
				m_Player.Play( loop );
			}
		}

		public void Stop()
		{
			if( m_Player != null )
			{
				m_Player.Stop();
			}
		}

		public bool IsPlay()
		{
			if( m_Player != null )
			{
				return m_Player.IsPlay();
			}
			return false;
		}
	}
}
