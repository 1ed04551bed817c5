/*
 * Shows a paged help viewer. Its images sit one view width apart and scroll horizontally by drag
 * or by the previous and next buttons. m_Current is the scroll offset in pixels and m_Page is the
 * target page. State 0 eases m_Current toward m_Page times the view width. State 1 follows the
 * finger and, on release, may change m_Page. LoadAll, LoadHitoride and LoadTaisen reload textures
 * into Data().TexHelp and set m_LoadPage, which bounds paging and the sprites that are moved.
 * Destroy unloads all six texture slots.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using DaldaDor.Plugins;

namespace Calterex
{
	public class SceneHelpSub : SceneBase
	{
		SpriteBatch		m_SprBatch;
		SpriteButton[]	m_SprButton;
		SpriteObjEX[]	m_SprHelp;
		int				m_Page;
		/// <summary>
		/// The number of pages in use, from 1 to 6. It is set by the Load methods.
		/// </summary>
		int				m_LoadPage;
		int				m_Current;
		int				m_TouchX;
		int				m_Offset;
		int				m_State;
		int				m_Cnt;


		public int Page()
		{
			return m_Page;
		}

		public SceneHelpSub( GameBase game ) : base( game )
		{
		}

		public override void Initialize()
		{
			base.Initialize();

			m_SprBatch = new SpriteBatch();

			// Slot 0 gets an empty button that is never Reset. Only slots 1 and 2 are previous and
			// next.
			m_SprButton = new SpriteButton[3];
			m_SprHelp = new SpriteObjEX[6];
			for( int i=0; i<6; i++ ){
				m_SprHelp[i] = new SpriteObjEX();
			}
			LoadAll();


			m_SprButton[0] = new SpriteButton();

			m_SprButton[1] = new SpriteButton();
			m_SprButton[1].Reset( Data().SpdButton[3] );
			m_SprButton[1].Position( new Vector2( 40.0f, 560.0f ) );
			m_SprButton[1].Reserve( new Vector2( 50.0f, 50.0f ) );

			m_SprButton[2] = new SpriteButton();
			m_SprButton[2].Reset( Data().SpdButton[4] );
			m_SprButton[2].Position( new Vector2( 600.0f, 560.0f ) );
			m_SprButton[2].Reserve( new Vector2( 50.0f, 50.0f ) );

			AddChild( m_SprBatch ); 

			m_SprBatch.Add( m_SprHelp );
			m_SprBatch.Add( m_SprButton );


			//set
			m_Page = 0;
			m_Current = 0;
			m_State = 0;
			m_Cnt = 0;

		}

		public override void Destroy()
		{
			RemoveChild( m_SprBatch, true );

			m_SprBatch.Clear();
			m_SprBatch = null;

			m_SprButton = null;
			m_SprHelp = null;

			internalUnload();
		}


		public override void Update( int elapsedtime )
		{
			int	xoffset, abs, tblLeft, tblRight, offset;

			///////////////////////////////////////////////////////////////////////
			// state.
			if( m_State == 0 ){
				if( m_Cnt == 0 ){
					m_Cnt = 1;
				}
				xoffset = m_Page * Game().GetViewWidth();

				if( m_Current < xoffset ){
					// Eases by 100 pixels per update and clamps at the target. For example, going
					// from 0 to page 1 at a view width of 640 passes 100 through 600, then clamps
					// 700 to 640.
					m_Current += 100;
					if( m_Current > xoffset ){
						m_Current = xoffset;
					}

				}else if( m_Current > xoffset ){
					m_Current -= 100;
					if( m_Current < xoffset ){
						m_Current = xoffset;
					}
				}

				if( IsTouchFree() == false ){
					m_State = 1;
					m_Cnt = 0;
				}

			}else if( m_State == 1 ){
				if( m_Cnt == 0 ){
					//initialize.
					m_TouchX = (int)TouchPos().X;
					m_Offset = (int)TouchPos().X;
					m_Cnt = 1;
				}

				if( IsTouchFree() == false ){
					tblLeft = 0;
					// Past either edge, 0 or (m_LoadPage − 1) × 640, drag movement is cut to a
					// third to give resistance. For example, a 30-pixel drag moves the pages 10.
					tblRight = ( m_LoadPage - 1 ) * 640;

					abs = (int)( TouchPos().X - m_Offset );
					if( abs > 0   &&   m_Current <  tblLeft  ) abs /= 3;
					if( abs < 0   &&   m_Current > tblRight  ) abs /= 3;
					m_Current -= abs;

					m_Offset = (int)TouchPos().X;

				}else{
					offset = 240;
					// On release, the total drag since touch-down decides the page. More than 240
					// pixels left goes to the next page and more than 240 right goes back, clamped
					// to the loaded range. Shorter drags snap back through state 0.
					abs = (int)( TouchPos().X - m_TouchX );
					if( abs < -offset ){
						m_Page = Clamp( m_Page + 1, 0, m_LoadPage - 1 );

					}else if( abs > offset ){
						m_Page = Clamp( m_Page - 1, 0, m_LoadPage - 1 );
					}

					m_State = 0;
					m_Cnt = 0;
				}
			}


			for( int i=0; i<m_LoadPage; i++ ){
				// Sprite x is 320 + i × width − m_Current. For example, page 2 at width 640 with
				// m_Current at 1280 lands at x = 320.
				float	x = 320.0f + ( (float)i * Game().GetViewWidth() ) - (float)m_Current;
				m_SprHelp[i].Position = new Vector2( x, m_SprHelp[i].Position.Y );
			}

			// The previous button is hidden on the first page and the next button on the last.
			m_SprButton[1].Visible( (m_Page != 0) );
			m_SprButton[2].Visible( (m_Page != m_LoadPage-1) );



			///////////////////////////////////////////////////////////////////////
			// buttons.
			for( int i=0; i<m_SprButton.Length; i++ ){
				if( m_SprButton[i] == null ) continue;

				m_SprButton[i].Update( this );

				if( m_SprButton[i].EvtRelease() ){
					if( m_SprButton[i].Visible() ){
						// Buttons only act in state 0, so a release during a drag does not also
						// turn the page.
						if( m_State == 0 ){
							if( i == 1 ){
								//PREV PAGE.
								Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
								m_Page = Clamp( m_Page - 1, 0, m_LoadPage -1 );

							}else if( i == 2 ){
								//NEXT PAGE.
								Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
								m_Page = Clamp( m_Page + 1, 0, m_LoadPage -1 );
							}
						}
					}
				}
			}
		}


		///////////////////////////////////////////////////////////////////////////
		public void LoadAll()
		{
			m_LoadPage = 6;
			for( int i=0; i<6; i++ ){
				internalLoad(i);
				m_SprHelp[i].Reset(new SpriteData(Data().TexHelp[i]));
				m_SprHelp[i].Position = new Vector2( 320.0f + i*Game().GetViewWidth(), 450.0f );
			}
		}

		public void LoadHitoride()
		{
			m_LoadPage = 5;
			for( int i=0; i<5; i++ ){
				internalLoad(i);
				m_SprHelp[i].Reset(new SpriteData(Data().TexHelp[i]));
				m_SprHelp[i].Position = new Vector2( 320.0f + i*Game().GetViewWidth(), 450.0f );
			}
		}

		/// <summary>
		/// Puts help texture 5 into sprite slot 0 and uses one page. Update only repositions the
		/// first m_LoadPage sprites.
		/// </summary>
		public void LoadTaisen()
		{
			m_LoadPage = 1;
			internalLoad(5);
			m_SprHelp[0].Reset( new SpriteData( Data().TexHelp[5] ) );
			m_SprHelp[0].Position = new Vector2( 320.0f + 0*Game().GetViewWidth(), 450.0f );
		}

		/// <summary>
		/// If the mod loader returns an image, this unloads the old texture in slot i, stores a
		/// clone and releases the asset. Otherwise the existing texture in the slot is kept.
		/// </summary>
		void	internalLoad(int i)
		{
			ImageAsset	image = Data().Mods.LoadHelp( Game(), i );

			if( image != null ){
				TextureLoader.Unload( null, Data().TexHelp[i] );
				Data().TexHelp[i] = image.CloneTexture();

				Data().Mods.Unload( Game(), image );
			}
		}

		void	internalUnload()
		{
			// Unloads all six slots whatever m_LoadPage is.
			for( int i=0; i<6; i++ ){
				TextureLoader.Unload(null,Data().TexHelp[i]);
				Data().TexHelp[i] = null;
			}
		}
	}
}
