/*
 * Wraps one of two inner players behind the shared IPlayer interface and chooses which to build:
 * BGMPlayer for music, SEPlayer for sound effects. Each Load unloads the previous inner player and
 * creates a fresh one, which starts with no loop and volume 1.0, so Loop and Volume must be set
 * after Load to reach it. The remaining calls forward to the inner player when one exists.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

namespace Hound.Audio
{


	public class AudioPlayer : IPlayer
	{
        /// <summary>
        /// Prefix added to every name passed to Load(string); the byte-array overload does not use
        /// it.
        /// </summary>
        public static string Root = "";
        
        private AudioType m_Type;

		private IPlayer m_Player;
        
        /// <summary>
        /// The setter only records the kind to build at the next Load; the getter reports the kind
        /// of the inner player actually built.
        /// </summary>
        public AudioType Type
        {
            get { return m_Player.Type; }
            set { m_Type = value; }
        }
        public bool Loop
        {
            set { m_Player.Loop   = value; }
            get { return m_Player.Loop; }
        }
        public float Volume
        {
            set { m_Player.Volume = value; }
            get { return m_Player.Volume; }
        }
        
        public AudioPlayer()
        {
            m_Type   = AudioType.Unknown;
            m_Player = null;
        }

        public void Load( string filename )
        {
            if( m_Player != null )
            {
                m_Player.Unload();
                m_Player = null;
            }
            // With no kind set, the extension decides, compared case-sensitively: "title.mp3"
            // gives a BGMPlayer, while "hit.wav" or "TITLE.MP3" gives an SEPlayer. The check looks
            // at filename before Root is prepended.
            AudioType type = m_Type;
            if( type == AudioType.Unknown )
            {
                if( System.IO.Path.GetExtension( filename ) == ".mp3" )
                {
                    type = AudioType.Bgm;
                }
                else
                {
                    type = AudioType.Se;
                }
            }
            if( type == AudioType.Bgm )
            {
                m_Player = new Audio.BGMPlayer();
                m_Player.Load( Root + filename );
            }
            else
            {
                m_Player = new Audio.SEPlayer();
                m_Player.Load( Root + filename );
            }
        }
        public void Load( byte[] fileimage )
        {
            if( m_Player != null )
            {
                m_Player.Unload();
                m_Player = null;
            }
            // A byte image has no extension to infer from, so Type must be set beforehand;
            // otherwise no player exists afterward, because the old one was already unloaded
            // above.
            if( m_Type == AudioType.Unknown )
            {
                Console.WriteLine( "error : audio type unknown" );
                return;
            }
            if( m_Type == AudioType.Bgm )
            {
                m_Player = new Audio.BGMPlayer();
                m_Player.Load( fileimage );
            }
            else
            {
                m_Player = new Audio.SEPlayer();
                m_Player.Load( fileimage );
            }
        }
        /// <summary>
        /// Releases the inner player's data but keeps that player, whose IsPlay then reports false;
        /// the next Load replaces it.
        /// </summary>
        public void Unload()
        {
            if( m_Player != null )
            {
                m_Player.Unload();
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
            else return false;
        }
	}
}
