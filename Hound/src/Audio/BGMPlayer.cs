/*
 * Plays one music stream on the platform's Bgm API, keeping the loaded data (Bgm) apart from the
 * playback instance (BgmPlayer). Load keeps only the data; each Play disposes any running instance
 * and creates a new one from that data, so playback always starts from the beginning. Loop and
 * Volume are cached in fields so they outlive the instance that Stop disposes, and they are
 * applied to every new one.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

namespace Hound.Audio
{


    class BGMPlayer : IPlayer
    {
        private AudioType _type;

        private bool _loop;
        private float _volume;
        
        private Bgm m_Data;
        private BgmPlayer m_Player;

        public AudioType Type
        {
            // The getter always reports Bgm; the value given to the setter is stored but does not
            // change what is reported.
            get { return AudioType.Bgm; }
            set { _type = value; }
        }
        public bool Loop
        {
            get { return _loop; }
            set
            {
                _loop = value;
                // With no live instance the value is only cached and takes effect at the next
                // Play.
                if( m_Player != null )
                {
                    m_Player.Loop = _loop;
                }
            }
        }
        public float Volume
        {
            get { return _volume; }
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
            Loop   = false;
            Volume = 1.0f;
        }

        public void Load( string filename )
        {
            // 以前のデータを解放
            Unload();

            // データ作成
            m_Data = new Bgm( filename );
        }
        public void Load( byte[] fileimage )
        {
            // 以前のデータを解放
            Unload();

            // データ作成
            m_Data = new Bgm( fileimage );
        }
        public void Unload()
        {
            // 再生を止める。
            Stop();

            // あればデータを解放する
            if( m_Data != null )
            {
                m_Data.Dispose();
                m_Data = null;
            }
        }
        /// <summary>
        /// Needs data from a prior Load, since the new instance is created from m_Data.
        /// </summary>
        public void Play()
        {
            // 再生を止める。
            Stop();

            // プレイヤーを作成する。
            m_Player = m_Data.CreatePlayer();

            // 各種パラメータを設定する
            m_Player.Loop = Loop;
            m_Player.Volume = Volume;

            // 再生を開始する。
            m_Player.Play();
        }
        public void Play( bool loop )
        {
            // 再生を止める。
            Stop();
            // Stored through the property, so a later Play() without an argument keeps this
            // looping choice.
            Loop = loop;

            // プレイヤーを作成する。
            m_Player = m_Data.CreatePlayer();

            // 各種パラメータを設定する
            m_Player.Loop = Loop;
            m_Player.Volume = Volume;

            // 再生を開始する。
            m_Player.Play();
        }
        public void Stop()
        {
            // あればプレイヤーを解放する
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
                // False before any Play, after Stop, and whenever the instance's status is
                // anything other than Playing.
                return m_Player.Status == BgmStatus.Playing;
            }
            else return false;
        }
    }
}
