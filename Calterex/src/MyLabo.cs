using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Calterex
{
	/// <summary>
	/// The player's lab: wallpaper, small item, desk, the kabu in its schale and an optional frame,
	/// drawn from a LaboResource around a centre point (the middle of the 640x162 frame).
	/// </summary>
	public class MyLabo : SpriteBatch.ITask
	{
		public const int	ANIME_NONE		= 0;
		public const int	ANIME_IWASA		= 1;	// 勝ちポーズ
		public const int	ANIME_BYEBYE	= 2;	// 負けポーズ

		private SpriteObjEX	kabegami;
		private SpriteObjEX	komono;
		private SpriteObjEX	tukue;
		private SpriteObjEX	schale;
		private SpriteObjEX	kabu;
		private SpriteObjEX	waku;

		private object		g;
		private GameBase	game;
		private CalterexData	data;
		private int			anime;
		private int			time;
		private Vector2		_pos = new Vector2();
		private bool		_flip = false;


		//	Property
		#region Property
		public Vector2 Position()
		{
			return _pos;
		}
		public void Position( Vector2 value )
		{
			_pos = value;
			// Offsets from the frame centre. The small item sits top-left and the desk bottom-right,
			// as the same three parts are laid out at 0.7 scale in SceneEvent (449x113 box); the kabu
			// stands in its schale in the middle, its feet 6 below the schale centre as in SceneGame.
			place( kabegami, 0, 0 );
			place( komono, -191, -7 );
			place( tukue, 99, 44 );
			place( schale, 0, 53 );
			place( kabu, 0, 59 );
			place( waku, 0, 0 );
		}
		public void FlipH( bool value )
		{
			_flip = value;
			Position( _pos );
		}
		public int GetAnime()
		{
			return anime;
		}
		#endregion


		//	Constructor
		public MyLabo()
		{
			kabegami = new SpriteObjEX();
			komono = new SpriteObjEX();
			tukue = new SpriteObjEX();
			schale = new SpriteObjEX();
			kabu = new SpriteObjEX();
			waku = new SpriteObjEX();
			anime = ANIME_NONE;
			time = 0;
		}


		//	Function
		#region Function
		public void Reset()
		{
			kabegami.Reset();
			komono.Reset();
			tukue.Reset();
			schale.Reset();
			kabu.Reset();
			waku.Reset();
			anime = ANIME_NONE;
			time = 0;
			_flip = false;
			Position( Vector2.Zero );
		}
		public void Reset( object g, GameBase game, CalterexData data, LaboResource labo, int icon, int avatar1, int avatar2, int avatar3 )
		{
			Reset( g, game, data, labo, icon, avatar1, avatar2, avatar3, false );
		}
		/// <summary>
		/// Loads the avatar and rebuilds every sprite at the origin, unflipped and without animation.
		/// The frame is drawn only when asked for; screens with their own board leave it out.
		/// </summary>
		public void Reset( object g, GameBase game, CalterexData data, LaboResource labo, int icon, int avatar1, int avatar2, int avatar3, bool frame )
		{
			Reset();
			schale.Reset( data.SpdLbSchale );
			if ( frame ) {
				waku.Reset( data.SpdLbWaku );
			}
			Attach( g, game, data, labo, icon, avatar1, avatar2, avatar3 );
		}
		/// <summary>
		/// Like Reset, but keeps the position, flip and animation, and only changes the avatar.
		/// </summary>
		public void Attach( object g, GameBase game, CalterexData data, LaboResource labo, int icon, int avatar1, int avatar2, int avatar3 )
		{
			this.g = g;
			this.game = game;
			this.data = data;
			labo.SetAvatar( g, game, data.Mods, avatar1, avatar2, avatar3, icon );
			kabegami.Attach( new SpriteData( labo.GetAvatarKabegami() ) );
			komono.Attach( new SpriteData( labo.GetAvatarKomono() ) );
			tukue.Attach( new SpriteData( labo.GetAvatarTukue() ) );
			SetAnime( labo, anime );
			Position( _pos );
		}
		/// <summary>
		/// Shows the kabu (ANIME_NONE) or loops its win or lose pose until another anime is set.
		/// </summary>
		public void SetAnime( LaboResource labo, int anime )
		{
			this.anime = anime;
			time = 0;
			if ( anime == ANIME_NONE ) {
				kabu.Attach( new SpriteData( labo.GetAvatarKabu() ) );
			}
			else {
				labo.SetAvatarAnime( g, game, data.Mods );
				// Frames are 128x128 cells stacked from y 1, as SceneBattle reads them.
				kabu.Attach( new SpriteData( anime == ANIME_IWASA ? labo.GetAvatarAnimeWin() : labo.GetAvatarAnimeLose(), 0, 1, 128, 129 ) );
			}
			// Anchored at the feet.
			kabu.Origin = new Vector2( kabu.Origin.X, 128 );
		}
		public void Update( object g, int elapsedtime )
		{
			if ( anime == ANIME_NONE ) return;
			// 3 frames of 125 ms, looped.
			time = ( time + elapsedtime ) % ( 125 * 3 );
			kabu.Source = new Rectangle( 0, 1 + 128 * ( time / 125 ), 128, 128 );
		}
		public bool OnAdd( SpriteBatch b )
		{
			b.Add( kabegami );
			b.Add( komono );
			b.Add( tukue );
			b.Add( schale );
			b.Add( kabu );
			b.Add( waku );
			return true;
		}
		public bool OnRemove( SpriteBatch b )
		{
			return true;
		}

		private void place( SpriteObjEX spr, float x, float y )
		{
			spr.FlipH = _flip;
			spr.Position = new Vector2( _pos.X + ( _flip ? -x : x ), _pos.Y + y );
		}
		#endregion
	}
}
