/*
 * A two-sprite button (image plus text), drawn through a SpriteBatch, that tracks one touch with a
 * five-state machine. Update must be called once per frame: it samples touch edges, advances the
 * state, then recolors the sprites. States 1, 3 and 4 last one frame each, so EvtPush, EvtRelease
 * and EvtCancel are edge events to check right after that frame's Update.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Calterex
{
	public class SpriteButton : SpriteBatch.ITask
	{
		protected SpriteObjEX	button;
		protected SpriteObjEX	font;
		/// <summary>
		/// 0 idle, 1 just pressed, 2 held, 3 released inside the hit area, 4 released outside.
		/// </summary>
		protected int			state;
		private class Info
		{
			/// <summary>
			/// state is 1 while touching and 0 otherwise; prestate is the previous frame's value; x
			/// and y hold the position from the last transition.
			/// </summary>
			public int	state;
			public int	prestate;
			public int	x;
			public int	y;
		}
		private Info			info;


		//	Property
		#region Property
		public bool StateDown()
		{
			return ( state == 1 || state == 2 );
		}
		public bool StateUp()
		{
			return ( state == 0 || state == 3 || state == 4 );
		}
		public bool EvtPush()
		{
			return ( state == 1 );
		}
		public bool EvtRelease()
		{
			return ( state == 3 );
		}
		public bool EvtCancel()
		{
			return ( state == 4 );
		}
		public virtual Vector2 Position()
		{
			return _pos;
		}
		public virtual void Position( Vector2 value )
		{
			_pos = value;
			button.Position = _pos;
			font.Position = _pos;
		}
		public Vector2 Reserve()
		{
			return _res;
		}
		public void Reserve( Vector2 value )
		{
			_res = value;
		}
		public bool Disable()
		{
			return _disable;
		}
		public void Disable( bool value )
		{
			_disable = value;
		}
		public bool Visible()
		{
			return _visible;
		}
		public void Visible( bool value )
		{
			_visible = value;
			button.Visible = _visible;
			font.Visible = _visible;
		}
		protected Vector2		_pos	= new Vector2();
		/// <summary>
		/// Extra width and height added to the hit area, split evenly around the sprite center.
		/// </summary>
		protected Vector2		_res = new Vector2();
		protected bool			_disable = false;
		protected bool			_visible = true;
		#endregion


		//	Constructor
		public SpriteButton()
		{
			button = new SpriteObjEX();
			font = new SpriteObjEX();
			state = 0;
			info = new Info();
		}


		//	Function
		#region Function
		public void Reset()
		{
			internalReset( null, null );
		}
		public void Reset( SpriteData btn )
		{
			internalReset( btn, null );
		}
		public void Reset( SpriteData btn, SpriteData txt )
		{
			internalReset( btn, txt );
		}
		public void Attach( SpriteData btn )
		{
			internalAttach( btn, null );
		}
		public void Attach( SpriteData btn, SpriteData txt )
		{
			internalAttach( btn, txt );
		}
		public void Update( SceneBase touch )
		{
			internalTouchInfo( touch );
			// A disabled button takes no fresh press, so it can never leave idle, though a held
			// press still resolves when the finger is lifted.
			if ( _disable ) {
				info.prestate = info.state;
			}
			switch ( state )
			{
			case 0:
				// Only a fresh touch that starts inside the area arms the button; a finger slid
				// onto it does nothing.
				if ( info.prestate == 0 && info.state == 1 )
				{
					if ( IsInArea( info.x, info.y, button.Position.X, button.Position.Y, button.Source.Width + _res.X, button.Source.Height + _res.Y ) ) {
						state = 1;
					}
				}
				break;
			case 1:
				state = 2;
				break;
			case 2:
				if ( info.state == 0 ) {
					// The release is judged by where the finger left: inside gives 3, outside
					// gives 4.
					state = IsInArea( info.x, info.y, button.Position.X, button.Position.Y, button.Source.Width + _res.X, button.Source.Height + _res.Y ) ? 3 : 4;
				}
				break;
			case 3:
			case 4:
				state = 0;
				break;
			}
			switch ( state )
			{
			case 0:
			case 3:
			case 4:
				button.Color.ARGB( 255, 255, 255, 255 );
				font.Color.ARGB( 255, 255, 255, 255 );
				break;
			case 1:
			case 2:
				button.Color.ARGB( 255, 128, 128, 128 );
				font.Color.ARGB( 255, 128, 128, 128 );
				break;
			}
			if ( _disable ) {
				// The disabled look overrides the state colors with dim grey at alpha 223.
				button.Color.ARGB( 255 - 32, 64, 64, 64 );
				font.Color.ARGB( 255 - 32, 64, 64, 64 );
			}
		}
		public virtual bool OnAdd( SpriteBatch b )
		{
			b.Add( button );
			b.Add( font );
			return true;
		}
		public virtual bool OnRemove( SpriteBatch b )
		{
			return true;
		}
		
		protected virtual void internalReset( SpriteData btn, SpriteData txt )
		{
			button.Reset( btn );
			font.Reset( txt );
			state = 0;
			Position( Vector2.Zero );
			Disable( false );
			Visible( true );
		}
		/// <summary>
		/// Unlike Reset, this leaves state, position, disable and visibility as they are.
		/// </summary>
		protected void internalAttach( SpriteData btn, SpriteData txt )
		{
			button.Attach( btn );
			font.Attach( txt );
		}
		protected void internalTouchInfo( SceneBase touch )
		{
			info.prestate = info.state;
			// Position is recorded only on the press and release edges, not while the finger
			// moves.
			if ( info.state == 0 )
			{
				if ( touch.IsTouchFree() == false )
				{
					info.x = (int)touch.TouchPos().X;
					info.y = (int)touch.TouchPos().Y;
					info.state = 1;
				}
			}
			else
			{
				if ( touch.IsTouchFree() == true )
				{
					info.x = (int)touch.TouchPos().X;
					info.y = (int)touch.TouchPos().Y;
					info.state = 0;
				}
			}
		}
		protected bool IsInArea( int tx, int ty, float posx, float posy, float width, float height )
		{
			// The sprite position is treated as the center, e.g. position 100 with width 50 and
			// reserve 10 accepts x from 70 to 130.
			float w = width / 2.0f;
			float h = height / 2.0f;
			bool rc =
				posx - w <= tx && tx <= posx + w &&
				posy - h <= ty && ty <= posy + h;
			return rc == true ? true : false;
		}
		#endregion
	}
}
