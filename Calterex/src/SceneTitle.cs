/*
 * Runs the title screen as a per-frame state machine: Update scrolls the background, then hands
 * control to one Update* handler chosen by m_State. Each handler is stepped through with m_Cnt:
 * one step opens a sub-scene, dialog or network request, and later steps poll it and move to the
 * next state once it reports a result. A normal run goes from initialization, through optional
 * notices, to the title, then login, then a top-data download, and ends by switching scenes.
 * Network failures lead to an error dialog, which returns to the title. Textures live in the
 * shared Data() store from dataload until datarelease.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.GameEngine2D;


namespace Calterex
{
    public class SceneTitle : SceneBase
    {
		/// <summary>
		/// m_State takes one of these values and selects the handler in Update; each handler resets
		/// m_Cnt to 0 whenever it changes m_State.
		/// </summary>
		private const int STATE_INIT	= 0;
		private const int STATE_INFO	= 1;
		private const int STATE_TITLE	= 2;
		private const int STATE_LINK	= 3;
		private const int STATE_LOGIN	= 4;
		private const int STATE_DATA	= 5;
		private const int STATE_MESSAGE	= 6;
		private const int STATE_ERROR	= 7;

		public SceneTitle( GameBase game ) : base( game )
        {
			m_Mods = new ModCache();
        }

		/// <summary>
		/// dataload must run before the sprites are set up, because every Reset below reads a
		/// texture or SpriteData that it puts into Data().
		/// </summary>
		public override void Initialize()
        {
			base.Initialize();

			dataload();

			// 背景の初期化
			CloseBackGround( g );
			// LABO の初期化
			CloseLabo( g );

			m_SprBatch = new SpriteBatch();
			m_SprBack = new SpriteFill();
			m_SprScrl1 = new SpriteObjEX();
			m_SprScrl2 = new SpriteObjEX();
			m_SprLogo = new SpriteObjEX();
			m_SprLogoSub = new SpriteObjEX();
			m_SprTap = new SpriteObjEX();
			m_SprCopylight = new SpriteObjEX();
			m_SprAdCall = new SpriteButton();
			m_SprLink = new SpriteButton();

			// The screen is 640 by 960, and the two scroll strips are stretched by 80 on X and by
			// 2 on Y.
			m_SprBack.Reset( Data().TexTitleback1 );
			m_SprBack.Dest = new Rectangle(   0,   0, 640, 960	);
			m_SprScrl1.Reset( Data().TexTitleback2 );
			m_SprScrl1.Origin = new Vector2( 0, 0 );
			m_SprScrl1.Scale = new Vector2( 80.0f, 2.0f );
			m_SprScrl2.Reset( Data().TexTitleback2 );
			m_SprScrl2.Origin = new Vector2( 0, 0 );
			m_SprScrl2.Scale = new Vector2( 80.0f, 2.0f );
			// The second strip starts 960 below the first, and Update keeps that gap every frame
			// so one strip always follows the other.
			m_SprScrl2.Position = new Vector2( 0, m_SprScrl1.Position.Y + 960.0f );
			m_SprLogo.Reset( Data().SpdTitlefont[ 0 ] );
			m_SprLogo.Position = new Vector2( 310, 250 );
			m_SprLogoSub.Reset( Data().SpdTitlefont[ 3 ] );
			m_SprLogoSub.Position = new Vector2( 320, 400 );
			m_SprTap.Reset( Data().SpdTitlefont[ 2 ] );
			m_SprTap.Position = new Vector2( 320, 600 );
			m_SprTap.Visible = false;
			m_SprCopylight.Reset( Data().SpdTitlefont[ 1 ] );
			m_SprCopylight.Position = new Vector2( 320, 928 );
			m_SprAdCall.Position( new Vector2( 580, 870 ) );
			m_SprAdCall.Reserve( new Vector2( 30, 30 ) );
			// Both variants take rows 222 to 326 of TexLink: Japanese uses columns 0 to 187 and
			// other languages use columns 188 to 375, which gives a 187 by 104 image in each case.
			if ( Main().IsLangJapanese() )
			{
				m_SprLink.Reset( new SpriteData( Data().TexLink,   0, 222, 187, 326			) );
			}
			else
			{
				m_SprLink.Reset( new SpriteData( Data().TexLink, 188, 222, 375, 326			) );
			}
			m_SprLink.Position( new Vector2( 100, 860 ) );

			AddChild( m_SprBatch );
			m_SprBatch.Add( m_SprScrl1    );
			m_SprBatch.Add( m_SprScrl2    );
			m_SprBatch.Add( m_SprBack     );
			m_SprBatch.Add( m_SprLogo     );
			m_SprBatch.Add( m_SprLogoSub  );
			m_SprBatch.Add( m_SprTap      );
			m_SprBatch.Add( m_SprCopylight );
			m_SprBatch.Add( m_SprAdCall );
			m_SprBatch.Add( m_SprLink );

			// With m_State set to STATE_INIT and m_Cnt set to 0, the first Update opens the
			// initialization sub-scene.
			m_Error		= false;
			m_Scroll	= 0;
			m_State		= 0;
			m_Cnt		= 0;
			m_Login		= null;
			m_Mods.Unload( this );

			Sound().PlayBgm( CalterexTypes.Bgm.bgm_title );
		}

		/// <summary>
		/// Detaches and drops the sprites first, and calls datarelease last, so no sprite still
		/// points at a texture while it is being unloaded.
		/// </summary>
		public override void Destroy()
        {
			RemoveChild( m_SprBatch, true );
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprBack  = null;
			m_SprScrl1 = null;
			m_SprScrl2 = null;
			m_SprLogo  = null;
			m_SprTap   = null;
			m_SprCopylight = null;
			m_SprAdCall = null;
			m_SprLink = null;
			m_Mods.Unload( this );

			Main().IsErrorBack( false );
			
			datarelease();
		}

        public override void Update(int elapsedtime)
        {
			// m_Scroll repeats every 30 frames, going 0, 1, through 29, then back to 0.
			m_Scroll = ( m_Scroll + 1 ) % 30;

			// The vertical offset comes from m_Scroll's place in its 30-frame cycle, and ofsx puts
			// the second strip 960 below the first.
			float	ofsy = Lerp( Amount01( m_Scroll, 0,  30.0f ), 0, -960.0f );
			float	ofsx = ofsy + 960.0f;
			m_SprScrl1.Position = new Vector2( m_SprScrl1.Position.X, ofsy );
			m_SprScrl2.Position = new Vector2( m_SprScrl2.Position.X, ofsx );

			// Any m_State value not listed here runs no handler, but the background still scrolls.
			switch ( m_State )
			{
			case STATE_INIT:		UpdateInit		( g );		break;
			case STATE_INFO:		UpdateInfo		( g );		break;
			case STATE_TITLE:		UpdateTitle		( g );		break;
			case STATE_LINK:		UpdateLink		( g );		break;
			case STATE_LOGIN:		UpdateLogin		( g );		break;
			case STATE_DATA:		UpdateData		( g );		break;
			case STATE_MESSAGE:		UpdateMessage	( g );		break;
			case STATE_ERROR:		UpdateError		( g );		break;
			}		
		}

		private void dataload()
		{
			Data().TexTitleback1 = TextureLoader.Load( null, Game(), "hzbg0001.png" );
			Data().TexTitleback2 = TextureLoader.Load( null, Game(), "hzbg0002.png" );
			Data().TexTitlefont  = TextureLoader.LoadLocale( null, Game(), "hzft1007.png" );

			Data().SpdTitlefont     = new SpriteData[ 4 ];
			// Each entry gives left, top, right and bottom; for example, entry 1 becomes a 351 by
			// 31 rectangle with its origin at (175.5, 15.5).
			Data().SpdTitlefont[ 0] = new SpriteData( Data().TexTitlefont, 0 ,   0, 559, 255 );
			Data().SpdTitlefont[ 1] = new SpriteData( Data().TexTitlefont, 560,   0, 911,  31 );
			Data().SpdTitlefont[ 2] = new SpriteData( Data().TexTitlefont, 560,  32, 973,  95 );
			Data().SpdTitlefont[ 3] = new SpriteData( Data().TexTitlefont, 560,  96, 830, 132 );
		}
		
		/// <summary>
		/// Reverses dataload: it unloads each texture and clears the Data() fields that reference
		/// it.
		/// </summary>
		private void datarelease()
		{
			TextureLoader.Unload( null, Data().TexTitleback1 );
			Data().TexTitleback1 = null;
			TextureLoader.Unload( null, Data().TexTitleback2 );
			Data().TexTitleback2 = null;
			TextureLoader.Unload( null, Data().TexTitlefont );
			Data().TexTitlefont = null;
			Data().SpdTitlefont = null;
		}

		/// <summary>
		/// Step 0 opens the initialization sub-scene, and every later frame polls it until IsEnd is
		/// true.
		/// </summary>
		private void UpdateInit( GL10 g )
		{
			SceneInitialize scene = null;

			if ( m_Cnt == 0 )
			{
				SceneManager().CallScene( g, CalterexTypes.SCENE_INITIALIZE );
				m_Cnt = 1;
			}

			scene = (SceneInitialize)SceneManager().SubScene( CalterexTypes.SCENE_INITIALIZE );
			if ( scene.IsEnd() )
			{
				SceneManager().ExitScene( g, CalterexTypes.SCENE_INITIALIZE );
				m_Error = scene.IsError();
				if ( !m_Error )
				{
					// After a clean initialization, the notice download runs only when no one-time
					// password is stored; otherwise the title shows directly.
					m_State = SaveData().IsOneTimePasswordEmpty() ? STATE_INFO : STATE_TITLE;
					m_Cnt = 0;
				}
				else
				{
					// メンテの場合はInfo設定を読みに行く
					m_State = scene.IsMaintenance() ? STATE_INFO : STATE_TITLE;
					// m_Error stays true after this point, so the next title tap goes back to
					// STATE_INIT to retry instead of logging in.
					m_Cnt = 0;
				}
			}
		}

		/// <summary>
		/// Step 0 starts the notice request, step 1 waits for it to finish, and step 2 waits for
		/// the notice dialog to close. In every case the flow ends at the title, or at the error
		/// dialog if the request fails.
		/// </summary>
		private void UpdateInfo( GL10 g )
		{
			SceneNetworkConnect scene = null;
			SceneInfoSub subscene = null;

			if ( m_Cnt == 0 )
			{
				scene = InstanceNetworkScene( g );
				scene.StartInfomation();
				m_Cnt = 1;
			}
			else if ( m_Cnt == 1 )
			{
				scene = InstanceNetworkScene( g );
				// GetResult returns 0 while the request is still running, 1 on success, and any
				// other value on failure; the same check is used in each network state.
				if ( scene.GetResult() != 0 )
				{
					if ( scene.GetResult() == 1 )
					{
						ArgInfomation arg = scene.GetInfomation();
						// If there are no notices, no dialog is opened and the title shows at
						// once.
						if ( arg.count > 0 )
						{
							SceneManager().CallScene( g, CalterexTypes.SCENE_INFOMATIONSUB );
							subscene = (SceneInfoSub)SceneManager().SubScene( CalterexTypes.SCENE_INFOMATIONSUB );
							subscene.UseInfomation( arg );
							subscene.UseCloseButton();
							m_Cnt = 2;
						}
						else
						{
							m_State = STATE_TITLE;
							m_Cnt = 0;
						}
					}
					else
					{
						// A failure during maintenance shows the maintenance text instead of the
						// connection error dialog.
						if ( scene.GetMaintenance() )
						{
							SceneManager().CallScene( g, CalterexTypes.SCENE_INFOMATIONSUB );
							subscene = (SceneInfoSub)SceneManager().SubScene( CalterexTypes.SCENE_INFOMATIONSUB );
							subscene.UseText( StringTable.GetString( "MAINTENANCE" ) );
							subscene.UseCloseButton();
							m_Cnt = 2;
						}
						else
						{
							m_State = STATE_ERROR;
							m_Cnt = 0;
						}
					}
					// The network scene is closed exactly once, on the frame a result arrives,
					// whichever branch was taken.
					CloseNetworkScene( g );
				}
			}
			else if ( m_Cnt == 2 )
			{
				subscene = (SceneInfoSub)SceneManager().SubScene( CalterexTypes.SCENE_INFOMATIONSUB );
				if ( subscene.IsEnd() )
				{
					SceneManager().ExitScene( g, CalterexTypes.SCENE_INFOMATIONSUB );
					m_State = STATE_TITLE;
					m_Cnt = 0;
				}
			}
		}

		/// <summary>
		/// The button checks come first, so a released button takes priority over the tap-to-start
		/// sequence. That sequence waits for a touch in step 0 and for the finger to lift in step
		/// 1.
		/// </summary>
		private void UpdateTitle( GL10 g )
		{
			int timer = m_Timer++;
			// The prompt is hidden for 15 frames and then shown for 15: timer values 0 to 14 hide
			// it and 15 to 29 show it. m_Timer keeps counting even after Initialize runs again.
			int blink = ( timer / 15 ) % 2;
			m_SprTap.Visible = ( blink == 1 );

			m_SprAdCall.Update( this );
			m_SprLink.Update( this );
			if ( m_SprAdCall.EvtRelease() )
			{
				CallAdCrops();
			}
			else
			if ( m_SprLink.EvtRelease() )
			{
				m_State = STATE_LINK;
				m_Cnt = 0;
			}
			else
			if ( m_Cnt == 0 )
			{
				// A press on the link button is that button's, not the tap that starts the login.
				if ( IsTouchTrg() && !m_SprLink.StateDown() )
				{
					m_Cnt = 1;
				}
			}
			else if ( m_Cnt == 1 )
			{
				// The state only changes once the finger lifts, so one tap is not also read as
				// input by the next state.
				if ( IsTouchFree() )
				{
					m_SprTap.Visible = false;
					if ( m_Error )
					{
						m_State = STATE_INIT;
						m_Cnt = 0;
					}
					else
					{
						m_State = STATE_LOGIN;
						m_Cnt = 0;
					}
				}
			}
		}
		
		/// <summary>
		/// Requests the data-link text, shows it in the link sub-scene, and then goes to login if
		/// linking succeeded or back to the title if it did not.
		/// </summary>
		private void UpdateLink( GL10 g )
		{
			SceneNetworkConnect scene	= null;
			SceneLink subscene 	= null;

			if ( m_Cnt == 0 )
			{
				scene = InstanceNetworkScene( g );
				scene.StartDataLink();
				m_Cnt = 1;
			}
			else
			if ( m_Cnt == 1 )
			{
				scene = InstanceNetworkScene( g );
				if ( scene.GetResult() != 0 )
				{
					if ( scene.GetResult() == 1 )
					{
						ArgDatalink arg = scene.GetDataLink();
						SceneManager().CallScene( g, CalterexTypes.SCENE_LINK );
						subscene = (SceneLink)SceneManager().SubScene( CalterexTypes.SCENE_LINK );
						subscene.IsDataLink( true );
						subscene.Attention( arg.text );
						m_Cnt = 2;
					}
					else
					{
						m_State = STATE_ERROR;
						m_Cnt = 0;
					}
					CloseNetworkScene( g );
				}
			}
			else
			if ( m_Cnt == 2 )
			{
				subscene = (SceneLink)SceneManager().SubScene( CalterexTypes.SCENE_LINK );
				if ( subscene.IsEnd() )
				{
					// IsLinked is read before ExitScene closes the sub-scene.
					if ( subscene.IsLinked() )
					{
						m_State = STATE_LOGIN;
						m_Cnt = 0;
					}
					else
					{
						m_State = STATE_TITLE;
						m_Cnt = 0;
					}
					SceneManager().ExitScene( g, CalterexTypes.SCENE_LINK );
				}
			}
		}
		
		/// <summary>
		/// Starts the login request and waits for its result; on success it saves the login reply
		/// in m_Login and moves on to STATE_DATA.
		/// </summary>
		private void UpdateLogin( GL10 g )
		{
			SceneNetworkConnect scene	= null;

			switch ( m_Cnt )
			{
			case 0:
				scene = InstanceNetworkScene( g );
				scene.StartLogin();
				m_Cnt = 1;
				break;
			case 1:
				scene = InstanceNetworkScene( g );
				if ( scene.GetResult() != 0 )
				{
					if ( scene.GetResult() == 1 )
					{
						m_Login = scene.GetLogin().Clone();
						m_State = STATE_DATA;
						m_Cnt = 0;
						RecordLoginTime();
					}
					else
					{
						m_Login = scene.GetLogin().Clone();
						// If the server marks the login as invalid, the stored user ID, password,
						// name and icon are cleared and saved. m_State stays STATE_LOGIN with
						// m_Cnt set to 0, so the next frame sends a new login request.
						if ( m_Login.invalid )
						{
							m_Cnt = 0;
							SaveData().SetUserID( "" );
							SaveData().SetPassword( "" );
							SaveData().SetUsername( "" );
							SaveData().SetIcon( -1 );
							SaveData().Save();
							
							CloseNetworkScene( g );
							// The break skips the CloseNetworkScene call below, since this branch
							// has already closed the scene.
							break;
						}
						else
						{
							m_State = STATE_ERROR;
							m_Cnt = 0;
						}
					}
					CloseNetworkScene( g );
				}
				break;
			}
		}

		/// <summary>
		/// Fetches the player's top data, copies every field into SaveData and saves it, and then
		/// either shows the login-bonus messages or moves to the mode scene.
		/// </summary>
		private void UpdateData( GL10 g )
		{
			SceneNetworkConnect scene = null;

			switch ( m_Cnt )
			{
			case 0:
				scene = InstanceNetworkScene( g );
				scene.StartTopData();
				m_Cnt = 1;
				break;
			case 1:
				scene = InstanceNetworkScene( g );
				if ( scene.GetResult() != 0 )
				{
					if ( scene.GetResult() == 1 )
					{
						ArgTopData arg = scene.GetTopData();
						SaveData().SetCoin( arg.coin );
						SaveData().SetPresent( arg.present );
						SaveData().SetContinueKabu( arg.kabu );
						SaveData().SetBattleStock( arg.eiyou );
						SaveData().SetItem1( arg.ownitem1 );
						SaveData().SetItem2( arg.ownitem2 );
						SaveData().SetItem3( arg.ownitem3 );
						SaveData().SetIcon( arg.ownavtI );
						SaveData().SetAvatar1( arg.ownavt1 );
						SaveData().SetAvatar2( arg.ownavt2 );
						SaveData().SetAvatar3( arg.ownavt3 );
						SaveData().SetRanking( arg.btlrank );
						SaveData().SetWinPoint( arg.btlpoint );
						SaveData().SetSeqWin( arg.btlwin );
						SaveData().Save();
						
						// The bonus messages need all of these: a login reply, a login flag of 1,
						// a present, and a nonzero count for both today's and tomorrow's item.
						// Otherwise the bonus is skipped.
						if ( m_Login != null && m_Login.login == 1 && m_Login.present > 0 && m_Login.todaycnt > 0 && m_Login.tmrrwcnt > 0 )
						{
							m_State = STATE_MESSAGE;
							m_Cnt = 0;
						}
						else
						{
							SceneManager().NextScene( CalterexTypes.SCENE_MODE );
						}
					}
					else
					{
						m_State = STATE_ERROR;
						m_Cnt = 0;
					}
					CloseNetworkScene( g );
				}
				break;
			}
		}

		/// <summary>
		/// Shows two dialogs in turn. Steps 0 and 1 show today's bonus item and wait for it to
		/// close, and steps 2 and 3 do the same for tomorrow's item. After the second dialog, the
		/// event scene is next.
		/// </summary>
		private void UpdateMessage( GL10 g )
		{
			DialogMessage subscene = null;
			int evt = 0;
			string text;
			if ( m_Cnt == 0 )
			{
				// The consecutive and total login counts fill the '@' markers in the text, in that
				// order.
				Message().text = StringTable.GetString( "LOGIN_PRESENT", m_Login.renzoku, m_Login.tusan );
				Message().mode = 1;
				SceneManager().CallScene( g, CalterexTypes.DIALOG_MESSAGE );
				// The count label is an "x" followed by the number, so a todaycnt of 3 gives "x3".
				// It is drawn with the item's icon in a 96 by 96 box at (80, 460).
				text = String.Format( "x{0}", m_Login.todaycnt );
				subscene = (DialogMessage)SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
				subscene.SetImage( 
					m_Mods.LoadIcon( this, m_Login.todaykind, m_Login.todayid ),
					text, 80, 460, 96, 96	);
				m_Cnt = 1;
			}
			else if ( m_Cnt == 1 )
			{
				subscene = (DialogMessage)SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
				evt = subscene.EvtAction();
				if ( evt != 0 )
				{
					SceneManager().ExitScene( g, CalterexTypes.DIALOG_MESSAGE );
					m_Cnt = 2;
				}
			}
			else
			if ( m_Cnt == 2 )
			{
				Message().text = StringTable.GetString( "LOGIN_PRESENT2" );
				Message().mode = 1;
				SceneManager().CallScene( g, CalterexTypes.DIALOG_MESSAGE );
				text = String.Format( "x{0}", m_Login.tmrrwcnt );
				subscene = (DialogMessage)SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
				subscene.SetImage( 
					m_Mods.LoadIcon( this, m_Login.tmrrwkind, m_Login.tmrrwid ), 
					text ,270, 415 ,96 ,96);
				subscene.SetTextAnchor( 1 );
				m_Cnt = 3;
			}
			else if ( m_Cnt == 3 )
			{
				subscene = (DialogMessage)SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
				evt = subscene.EvtAction();
				if ( evt != 0 )
				{
					SceneManager().ExitScene( g, CalterexTypes.DIALOG_MESSAGE );
					SceneManager().NextScene( CalterexTypes.SCENE_EVENT );
				}
			}
		}

		/// <summary>
		/// Opens the connection error dialog once, then waits until its result is 1 and returns to
		/// the title, where the player can tap to try again.
		/// </summary>
		private void UpdateError( GL10 g )
		{
			DialogConnectError subscene = null;
			switch ( m_Cnt )
			{
			case 0:
				SceneManager().CallScene( g, CalterexTypes.DIALOG_CONNECTERROR );
				m_Cnt = 1;
				break;
			case 1:
				subscene = (DialogConnectError)SceneManager().SubScene( CalterexTypes.DIALOG_CONNECTERROR );
				if ( subscene.GetResult() == 1 )
				{
					SceneManager().ExitScene( g, CalterexTypes.DIALOG_CONNECTERROR );
					m_State = STATE_TITLE;
					m_Cnt = 0;
				}
				break;
			}
		}

        // FIELDS

        private ModCache           m_Mods;

        private SpriteBatch        m_SprBatch;
        private SpriteFill		   m_SprBack;
        private SpriteObjEX        m_SprScrl1;
        private SpriteObjEX        m_SprScrl2;
        private SpriteObjEX        m_SprLogo;
		private SpriteObjEX	       m_SprLogoSub;
        private SpriteObjEX        m_SprTap;
        private SpriteObjEX        m_SprCopylight;
        private SpriteButton       m_SprAdCall;
        private SpriteButton       m_SprLink;

		/// <summary>
		/// Set when initialization reports an error; a title tap then leads back to STATE_INIT
		/// instead of login.
		/// </summary>
		private bool			   m_Error;
		private int				   m_Scroll;
		private int				   m_State;
		/// <summary>
		/// The step within the current state. Each handler reads it and resets it to 0 when it
		/// changes m_State.
		/// </summary>
		private int				   m_Cnt;
		private int				   m_Timer;
		/// <summary>
		/// The saved login reply; it is null until a login request returns a result, and UpdateData
		/// and UpdateMessage read it.
		/// </summary>
		private ArgLogin		   m_Login;
		private GL10			   g = null;
    }
}
