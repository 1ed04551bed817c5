/*
 * Runs a menu scene that places a logo, ten buttons, a three-digit present counter with a blinking
 * mask and two level digits into one sprite batch, then advances a state machine once per Update.
 * m_State selects the current state and m_Count is the step within it; every transition sets
 * m_Count back to 0 so the next state's first-frame setup runs. The title state sends button
 * releases either to other scenes or into the play and battle paths. Those paths may first show a
 * one-time help subscene, then poll a network scene and copy its results into save data or match
 * data before changing scene. A login-limit check forces a relogin dialog, and a failed request
 * opens a connection-error dialog.
 */
using System;
using System.Linq;
using System.Text;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Calterex
{
	public class SceneMode : SceneBase
	{
		/// <summary>
		/// Compile-time switches: while they are false, DebugLevel and DebugClear return
		/// immediately.
		/// </summary>
		const bool				DEBUG_LEVEL = false;
		const bool				DEBUG_CLEAR = false;

		/// <summary>
		/// Values for m_State that Update dispatches on; a value with no case does nothing.
		/// </summary>
		const int				STATE_TITLE  = 0;
		const int				STATE_PLAY   = 1;
		const int				STATE_BATTLE = 2;
		const int				STATE_PLAYNET = 3;
		const int				STATE_BATTLENET = 4;
		const int				STATE_RELOGIN = 5;
		const int				STATE_ERROR  = 6;

		/// <summary>
		/// True while a touch is held, so that DebugLevel records the press position only once per
		/// touch.
		/// </summary>
		bool					m_DebugTrig;
		Vector2					m_TouchPos;
		/// <summary>
		/// Created by DebugStart rather than in Initialize's allocation block, so DebugStart has to
		/// run before this array is added to the batch.
		/// </summary>
		SpriteObjEX[]			m_SprLevel;

		SpriteBatch				m_SprBatch;
		SpriteObjEX				m_SprLogo1;
		SpriteObjEX				m_SprLogo2;
		/// <summary>
		/// The index of each button is its action id in UpdateTitle: 0 title, 1 play, 2 battle, 3
		/// to 8 other scenes, 9 presents.
		/// </summary>
		SpriteButton[]			m_SprButton;
		SpriteObjEX[]			m_SprPresentNum;
		SpriteObjEX				m_SprPresentMask;
		SpriteFill				m_SprHelpMask;
		SpriteButton			m_SprHelpButton;


		int						m_State;
		/// <summary>
		/// Step within the current state; 0 means that state's setup has not run yet.
		/// </summary>
		int						m_Count;
		/// <summary>
		/// Counts frames while the present mask is visible, to time its blinking.
		/// </summary>
		int						m_AnimTimer;
		/// <summary>
		/// Set by Resume or by the title setup; UpdateTitle checks it every frame and, when it is
		/// set, moves to the relogin state.
		/// </summary>
		bool					m_Relogin;
		/// <summary>
		/// Level handed to GameLevel when play starts; only DebugLevel changes it, keeping it
		/// within 0 to 249.
		/// </summary>
		float					m_Level;
		int						m_Clean;

		/// <summary>
		/// Never assigned in this class, so every helper that takes g receives null.
		/// </summary>
		GL10 g = null;
		

		public SceneMode( GameBase game ) : base( game )
		{

		}

		public override void Initialize()
		{
			InstanceBackGround ( g );
			InstanceLabo ( g );

			m_SprBatch	= new SpriteBatch();
			m_SprLogo1	= new SpriteObjEX();	
			m_SprLogo2	= new SpriteObjEX();	
			// Ten slots, one per button index used by UpdateTitle.
			m_SprButton	= new SpriteButton[ 10 ];
			m_SprPresentNum = new SpriteObjEX[3];
			m_SprPresentMask = new SpriteObjEX();
			m_SprHelpMask = new SpriteFill();
			m_SprHelpButton = new SpriteButton();

			m_SprLogo1.Reset( Data().SpdLabel[ 1 ] );
			m_SprLogo1.Position = new Vector2( 320.0f, 50.0f );
			m_SprLogo2.Reset( Data().SpdFont[ 7 ] );
			m_SprLogo2.Position = m_SprLogo1.Position;

			m_SprButton[ 0 ]	= new SpriteButton();
			m_SprButton[ 0 ].Reset( Data().SpdButton[ 1 ] );
			m_SprButton[ 0 ].Position( new Vector2( 70.0f, 80.0f ) );
			m_SprButton[ 0 ].Reserve( new Vector2( 20.0f, 20.0f ) );

			// Buttons 1 to 8 are ModeButton instances built with Data(); buttons 0 and 9 are plain
			// SpriteButton instances.
			m_SprButton[ 1 ]	= new ModeButton( Data() );
			m_SprButton[ 1 ].Reset( Data().SpdButton[ 7 ] );
			m_SprButton[ 1 ].Position( new Vector2( 200.0f, 250.0f ) );
			m_SprButton[ 2 ]	= new ModeButton( Data() );
			m_SprButton[ 2 ].Reset( Data().SpdButton[ 8 ] );
			m_SprButton[ 2 ].Position( new Vector2( 440.0f, 250.0f ) );

			m_SprButton[ 3 ]	= new ModeButton( Data() );
			m_SprButton[ 3 ].Reset( Data().SpdButton[ 0 ], Data().SpdFont[ 2 ] );
			m_SprButton[ 3 ].Position( new Vector2( 100.0f, 430.0f ) );
			m_SprButton[ 4 ]	= new ModeButton( Data() );
			m_SprButton[ 4 ].Reset( Data().SpdButton[ 0 ], Data().SpdFont[ 3 ] );
			m_SprButton[ 4 ].Position( new Vector2( 320.0f, 430.0f ) );
			m_SprButton[ 5 ]	= new ModeButton( Data() );
			m_SprButton[ 5 ].Reset( Data().SpdButton[ 0 ], Data().SpdFont[ 4 ] );
			m_SprButton[ 5 ].Position( new Vector2( 540.0f, 430.0f ) );

			m_SprButton[ 6 ]	= new ModeButton( Data() );
			m_SprButton[ 6 ].Reset( Data().SpdButton[ 0 ], Data().SpdFont[ 5 ] );
			m_SprButton[ 6 ].Position( new Vector2( 100.0f, 610.0f ) );
			m_SprButton[ 7 ]	= new ModeButton( Data() );
			m_SprButton[ 7 ].Reset( Data().SpdButton[ 0 ], Data().SpdFont[ 6 ] );
			m_SprButton[ 7 ].Position( new Vector2( 320.0f, 610.0f ) );
			m_SprButton[ 8 ]	= new ModeButton( Data() );
			m_SprButton[ 8 ].Reset( Data().SpdButton[ 0 ], Data().SpdFont[ 34 ] );
			m_SprButton[ 8 ].Position( new Vector2( 540.0f, 610.0f ) );

			m_SprButton[ 9 ]	= new SpriteButton();
			m_SprButton[ 9 ].Reset( Data().SpdButton[ 6 ] );
			m_SprButton[ 9 ].Position( new Vector2( 560.0f, 100.0f ) );
			// The presents button starts hidden; UpdateTitle shows it only when the present count
			// is above zero.
			m_SprButton[ 9 ].Visible( false );

			// The digit sprites start empty and are filled only when there are presents to show.
			for( int pj = 0 ; pj < 3 ; pj++ ){
				m_SprPresentNum[pj] = new SpriteObjEX();
			}

			// A new instance replaces the one allocated above. It uses the presents button image
			// at the same position, starting hidden with alpha 0; Update then flips its alpha to
			// make it blink.
			m_SprPresentMask = new SpriteObjEX();
			m_SprPresentMask.Reset( Data().SpdButton[ 6 ] );
			m_SprPresentMask.Position = m_SprButton[ 9 ].Position();
			m_SprPresentMask.Color.A( 0 );
			m_SprPresentMask.Blend = 1;
			m_SprPresentMask.Visible = false;

			// Must run before the batch adds m_SprLevel, because it is what creates that array.
			DebugStart();

			// All sprites hang from this single batch, so Destroy can detach everything with one
			// RemoveChild.
			AddChild( m_SprBatch );
			m_SprBatch.Add( m_SprLogo1 );
			m_SprBatch.Add( m_SprLogo2 );
			m_SprBatch.Add( m_SprButton );
			m_SprBatch.Add( m_SprPresentNum );
			m_SprBatch.Add( m_SprPresentMask );
			m_SprBatch.Add( m_SprHelpMask );
			m_SprBatch.Add( m_SprHelpButton );
			m_SprBatch.Add( m_SprLevel );

			// Starting at step 0 makes the first UpdateTitle call run its setup block.
			m_State = STATE_TITLE;
			m_Count = 0;
			m_AnimTimer = 0;
			m_Relogin = false;

			Sound().PlayBGM( (int)CalterexTypes.Bgm.bgm_menu, true );
		}

		public override void Destroy()
		{
			// The batch is detached and cleared before the references are dropped; the level
			// sprites are nulled one by one before their array.
			RemoveChild( m_SprBatch, true );

			m_SprBatch.Clear();
			m_SprBatch		= null;
			m_SprLogo1		= null;
			m_SprLogo2		= null;
			m_SprButton		= null;
			m_SprPresentNum = null;
			m_SprPresentMask = null;
			m_SprHelpMask   = null;
			m_SprHelpButton = null;
			m_SprLevel[0]	= null;
			m_SprLevel[1]	= null;
			m_SprLevel	    = null;
		}

		public override void Update(int elapsedtime)
		{
			switch( m_State )
			{
			case STATE_TITLE:	UpdateTitle( g );	break;
			case STATE_PLAY:	UpdatePlay( g );	break;
			case STATE_BATTLE:	UpdateBattle( g );	break;
			case STATE_PLAYNET:	UpdatePlayNet( g );	break;
			case STATE_BATTLENET:	UpdateBattleNet( g );	break;
			case STATE_RELOGIN:	UpdateRelogin( g ); break;
			case STATE_ERROR:	UpdateError( g );	break;
			}

			// Blink: the timer rises by one per frame and resets once it exceeds 20, flipping
			// alpha between 0 and 255, so each phase lasts 21 frames.
			if(m_SprPresentMask.Visible)
			{
				m_AnimTimer++;

				if(m_AnimTimer > 20)
				{
					m_AnimTimer = 0;
					int side = (m_SprPresentMask.Color.A() == 0) ? 255 : 0;

					m_SprPresentMask.Color.A(side);
				}
			}

			// This runs every frame whatever the state: the present digits turn grey while button
			// 9 is held down and are white otherwise.
			for( int pi = 0 ; pi < 3 ; pi++ )
			{
				if(m_SprButton[9].StateDown())
				{
					m_SprPresentNum[pi].Color.ARGB( 255, 128, 128, 128 );
				}
				else
				{
					m_SprPresentNum[pi].Color.ARGB( 255, 255, 255, 255 );
				}
			}
		}

		/// <summary>
		/// Only raises the flag; the switch to the relogin state happens on the next UpdateTitle
		/// frame.
		/// </summary>
		public void Resume()
		{
			if( CheckLoginLimit() == true )
			{
				m_Relogin = true;
			}
		}

		void UpdateTitle( GL10 g )
		{
			int pi;

			// Title setup runs once per entry. The present count is capped at 999 to fit three
			// digits, so 1500 shows as 999, while 0 hides both the button and the mask.
			if( m_Count == 0 )
			{
				SceneLabo pLabo;

				pLabo = InstanceLabo ( g );
				pLabo.Refresh ( g );

				int present_num = Math.Min(SaveData().GetPresent(), 999);
				bool present_enable = (present_num > 0);

				m_SprButton[9].Visible(present_enable);
				m_SprPresentMask.Visible = present_enable;

				//テクスチャ設定
				if(present_enable)
				{
					// Writes the capped count into the three digit sprites using the SpdNums4
					// digit set.
					BuildScoreSpriteCENTER(535, 112, m_SprPresentNum, 3, present_num, Data().SpdNums4, 0, 0.75f);
				}
				

				if( CheckLoginLimit() == true ) m_Relogin = true;

				m_Count = 1;
			}

			// Relogin takes priority over the buttons and skips them for this frame.
			if( m_Relogin == true )
			{
				m_State = STATE_RELOGIN;
				m_Count = 0;
				return;
			}

			// Every button is updated, but only a release on a visible button acts, so the hidden
			// presents button never fires.
			for( pi = 0 ; pi < m_SprButton.Length ; pi++ )
			{
				if( m_SprButton[ pi ] == null  ) continue;

				m_SprButton[ pi ].Update( this );

				if( m_SprButton[ pi ].EvtRelease() != true || m_SprButton[ pi ].Visible() != true ) continue;

				if( pi == 0 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					SceneManager().NextScene( CalterexTypes.SCENE_TITLE );
					
					continue;
				}

				if( pi == 1 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					// Play and battle stay in this scene and change state, resetting the step so
					// their setup runs.
					m_State = STATE_PLAY;
					m_Count = 0;
					continue;
				}

				if( pi == 2 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					m_State = STATE_BATTLE;
					m_Count = 0;
					continue;
				}

				if( pi == 3 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					SceneManager().NextScene( CalterexTypes.SCENE_RANKING );
					
					continue;
				}

				if( pi == 4 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					SceneManager().NextScene( CalterexTypes.SCENE_SHOP );
					
					continue;
				}

				if( pi == 5 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					SceneManager().NextScene( CalterexTypes.SCENE_MYROOM );
					
					continue;
				}

				if( pi == 6 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					SceneManager().NextScene( CalterexTypes.SCENE_EVENT );
					
					continue;
				}

				if( pi == 7 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					SceneManager().NextScene( CalterexTypes.SCENE_NEWS );
					
					continue;
				}

				if( pi == 8 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					SceneManager().NextScene( CalterexTypes.SCENE_HELP );
					
					continue;
				}

				if( pi == 9 )
				{
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					SceneManager().NextScene( CalterexTypes.SCENE_PRESENT );
					
					continue;
				}
			}

			// The debug hooks run after the buttons on every title frame and do nothing while
			// their switches are false.
			DebugLevel();
			DebugClear();
		}

		void UpdatePlay( GL10 g )
		{
			// The help screen is shown only on the first play: the flag is saved before the help
			// opens. On later plays the code goes straight to the network step.
			if( m_Count == 0 )
			{
				if( SaveData().GetFirstPlay() != true )
				{
					SaveData().SetFirstPlay( true );
					SaveData().Save();
				}
				else
				{
					m_State = STATE_PLAYNET;
					m_Count = 0;
					return;
				}

				// Dims the whole 640x960 area with black at alpha 192 behind the help subscene.
				m_SprHelpMask.Reset( Data().TexBlack );
				m_SprHelpMask.Dest = new Rectangle( 0.0f, 0.0f, 640.0f, 960.0f );
				m_SprHelpMask.Color.ARGB( 192, 0, 0, 0 );
				
				m_SprHelpButton.Reset( Data().SpdButton[ 2 ], Data().SpdFont[ 17 ] );
				m_SprHelpButton.Position( new Vector2( 550.0f, 840.0f ) );
				m_SprHelpButton.Visible( false );

				// Opens the help subscene and loads its content; the close button stays hidden
				// until the subscene reports page 4 or higher.
				SceneManager().CallScene( g, CalterexTypes.SCENE_HELPSUB );
				SceneHelpSub pHelp = (SceneHelpSub) SceneManager().SubScene( CalterexTypes.SCENE_HELPSUB );
				pHelp.LoadHitoride();
				m_Count = 1;
			}

			if( m_SprHelpButton.Visible() != true )
			{
				SceneHelpSub pHelp = (SceneHelpSub) SceneManager().SubScene( CalterexTypes.SCENE_HELPSUB );
				if( pHelp.Page() >= 4 ) m_SprHelpButton.Visible( true );
			}

			m_SprHelpButton.Update( this );
			// Closing exits the subscene and resets the button, then the network request starts.
			if( m_SprHelpButton.EvtRelease() == true && m_SprHelpButton.Visible() == true )
			{
				SceneManager().ExitScene( g, CalterexTypes.SCENE_HELPSUB );
				m_SprHelpButton.Reset();

				m_State = STATE_PLAYNET;
				m_Count = 0;
			}
		}

		/// <summary>
		/// Mirrors UpdatePlay, but with the first-battle flag and LoadTaisen. The close-button
		/// threshold is page 0, so the button appears on the first poll that reports a page of 0 or
		/// more.
		/// </summary>
		void UpdateBattle( GL10 g )
		{
			if( m_Count == 0 )
			{
				if( SaveData().GetFirstBattle() != true )
				{
					SaveData().SetFirstBattle( true );
					SaveData().Save();
				}
				else
				{
					m_State = STATE_BATTLENET;
					m_Count = 0;
					return;
				}

				m_SprHelpMask.Reset( Data().TexBlack );
				m_SprHelpMask.Dest = new Rectangle( 0.0f, 0.0f, 640.0f, 960.0f );
				m_SprHelpMask.Color.ARGB( 192, 0, 0, 0 );
				
				m_SprHelpButton.Reset( Data().SpdButton[ 2 ], Data().SpdFont[ 17 ] );
				m_SprHelpButton.Position( new Vector2( 550.0f, 840.0f ) );
				m_SprHelpButton.Visible( false );

				SceneManager().CallScene( g, CalterexTypes.SCENE_HELPSUB );
				SceneHelpSub pHelp = (SceneHelpSub) SceneManager().SubScene( CalterexTypes.SCENE_HELPSUB );
				pHelp.LoadTaisen();
				m_Count = 1;
			}

			if( m_SprHelpButton.Visible() != true )
			{
				SceneHelpSub pHelp = (SceneHelpSub) SceneManager().SubScene( CalterexTypes.SCENE_HELPSUB );
				if( pHelp.Page() >= 0 ) m_SprHelpButton.Visible( true );
			}

			m_SprHelpButton.Update( this );
			if( m_SprHelpButton.EvtRelease() == true && m_SprHelpButton.Visible() == true )
			{
				SceneManager().ExitScene( g, CalterexTypes.SCENE_HELPSUB );
				m_SprHelpButton.Reset();

				m_State = STATE_BATTLENET;
				m_Count = 0;
			}
		}

		void UpdatePlayNet( GL10 g )
		{
			SceneNetworkConnect pNet = null;

			switch( m_Count )
			{
			// Step 0 starts the request once; step 1 fetches the network scene again each frame
			// and polls it.
			case 0:
				pNet = InstanceNetworkScene( g );
				pNet.StartPlay();

				m_Count = 1;
				break;

			case 1:
				pNet = InstanceNetworkScene( g );

				// CONNECTRESULT_UNKNOWN means the request is still pending. Any other result ends the
				// poll, and the network scene is closed for both success and failure.
				if( pNet.GetResult() != SceneNetworkConnect.CONNECTRESULT_UNKNOWN )
				{
					if( pNet.GetResult() == SceneNetworkConnect.CONNECTRESULT_SUCCEEDED )
					{
						// On success the server values replace the local save data and are saved;
						// the average is divided by 100 before it is stored.
						ArgPlay	ap = pNet.GetPlay();

						SaveData().SetCoin          ( ap.coin );
						SaveData().SetHiScore       ( ap.hiscore );
						SaveData().SetAverageScore  ( ap.average / 100 );
						SaveData().SetHighScoreRank ( ap.rank );
						SaveData().SetContinueKabu  ( ap.midorikabu );
						SaveData().SetBattleEiyou   ( ap.eiyouvalue );
						SaveData().SetBattleStock   ( ap.eiyoustock );
						SaveData().SetItem1         ( ap.item1 );
						SaveData().SetItem2         ( ap.item2 );
						SaveData().SetItem3         ( ap.item3 );
						SaveData().SetIcon          ( ap.avatarI );
						SaveData().SetAvatar1       ( ap.avatar1 );
						SaveData().SetAvatar2       ( ap.avatar2 );
						SaveData().SetAvatar3       ( ap.avatar3 );
						SaveData().Save();

						// Sets up a single-player game at the truncated m_Level with the server's
						// score correction, then switches to the main scene.
						GameMode ( CalterexTypes.GAMEMODE_ONE );
						GameLevel( (int)m_Level );
						GameHosei( ap.scorehosei );

						SceneManager().NextScene( CalterexTypes.SCENE_MAIN );
					}
					else
					{
						m_State = STATE_ERROR;
						m_Count = 0;
					}

					CloseNetworkScene( g );
				}
				break;
			}
		}

		void UpdateBattleNet( GL10 g )
		{
			SceneNetworkConnect pNet = null;

			// Step 0 decides whether a request is needed. A saved match id of 0 clears the match
			// data, and an id equal to the one already held in Match() means the results were
			// already fetched; both cases skip to step 2. Any other id requests its results at
			// step 1.
			if(m_Count == 0)
			{
				int MatchID = SaveData().GetMatchID();

				if(MatchID == 0)
				{
					//対戦情報リセット
					Match().Reset();
					m_Count = 2;
				}
				else if(MatchID == Match().matchid)
				{
					//すでに対戦結果を取得済み
					m_Count = 2;
				}
				else
				{
					pNet = InstanceNetworkScene( g );
					pNet.StartMatchingResult( MatchID );

					m_Count = 1;
				}
			}
			else if(m_Count == 1)
			{
				pNet = InstanceNetworkScene( g );

				if( pNet.GetResult() != SceneNetworkConnect.CONNECTRESULT_UNKNOWN )
				{
					if( pNet.GetResult() == SceneNetworkConnect.CONNECTRESULT_SUCCEEDED )
					{
						// Match() is reset before it is filled, so when ismatch is false it stays
						// in its reset state.
						ArgMatching am = pNet.GetMatching();

						//対戦情報リセット
						Match().Reset();

						if(am.ismatch == true)
						{
							Match().matchid        = am.matchid;
							Match().own.point      = am.ownpoint;
							Match().own.rank       = am.ownrank;
							Match().own.win        = am.ownwin;
							Match().own.avtSt      = am.ownavtSt;

							Match().opponent.name  = am.oppname;
							Match().opponent.point = am.opppoint;
							Match().opponent.rank  = am.opprank;
							Match().opponent.win   = am.oppwin;
							Match().opponent.avtIc = am.oppavtIc;
							
							Match().opponent.avt1  = am.oppavt1;
							Match().opponent.avt2  = am.oppavt2;
							Match().opponent.avt3  = am.oppavt3;
							Match().opponent.avtSt = am.oppavtSt;
						}

						m_Count = 2;
					}
					else
					{
						m_State = STATE_ERROR;
						m_Count = 0;
					}
					
					CloseNetworkScene( g );
				}
			}
			else if(m_Count == 2)
			{
				// Step 2 calls NextScene on every frame while the scene remains in this state.
				SceneManager().NextScene(CalterexTypes.SCENE_MATCHING);
			}
		}

		void UpdateRelogin( GL10 g )
		{
			DialogMessage pDialog = null;
			int action = 0;

			// Step 0 sets the message text and OK mode, opens the dialog and clears the fade;
			// later frames only poll the dialog.
			if( m_Count == 0 )
			{
				Message().text = StringTable.GetString( "NEEDLOGIN" );
				Message().mode = CalterexMessage.MSGID_OK;

				SceneManager().CallScene( g, CalterexTypes.DIALOG_MESSAGE );
				InstanceFade( g ).Clear();

				m_Count = 1;
			}

			pDialog = (DialogMessage) SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
			
			// Any action other than MSGID_NONE closes the dialog, clears the one-time password to
			// null and returns to the title scene.
			action = pDialog.EvtAction();
			if( action != CalterexMessage.MSGID_NONE )
			{
				SceneManager().ExitScene ( g, CalterexTypes.DIALOG_MESSAGE );

				SaveData().SetOneTimePassword( null );

				SceneManager().NextScene(CalterexTypes.SCENE_TITLE);
			}
		}

		void UpdateError( GL10 g )
		{
			DialogConnectError pDialog = null;

			switch( m_Count )
			{
			// Step 0 opens the error dialog once; step 1 polls it each frame.
			case 0:
				SceneManager().CallScene( g, CalterexTypes.DIALOG_CONNECTERROR );
				m_Count = 1;
				break;

			case 1:
				pDialog = (DialogConnectError) SceneManager().SubScene( CalterexTypes.DIALOG_CONNECTERROR );

				// Only RESULT_OK is handled here, and it hands recovery to SceneConnectError. Any
				// other dialog result keeps the error dialog open.
				if( pDialog.GetResult() == DialogConnectError.RESULT_OK )
				{
					SceneManager().ExitScene( g, CalterexTypes.DIALOG_CONNECTERROR );
					SceneConnectError( g );
				}
				break;
			}
		}

		/// <summary>
		/// Always runs from Initialize whatever DEBUG_LEVEL is, so m_SprLevel always exists and
		/// shows level 0.
		/// </summary>
		void DebugStart()
		{
			m_DebugTrig = false;
			m_TouchPos = new Vector2();

			m_SprLevel = new SpriteObjEX[ 2 ];
			for( int pi = 0 ; pi < 2 ; pi++ )
			{
				m_SprLevel[ pi ] = new SpriteObjEX();
			}

			//ステージ１にあわせて開始
			ChangeLevel( 0.0f );
			m_Level = 0.0f;
			m_Clean = 0;
		}

		/// <summary>
		/// On release, the horizontal drag since the press, divided by 10, becomes a whole-number
		/// step of at least 1 in either direction. A drag of +35 px gives 3.5, which becomes 3; +4
		/// gives 0.4, which becomes 1; a tap with no movement gives 0, which becomes -1. The result
		/// is clamped to 0..249.
		/// </summary>
		void DebugLevel()
		{
			if( DEBUG_LEVEL != true ) return;

			float	mag;
			float	diff;
			float	fsave;
			bool	trig;

			mag = 10.0f;
			fsave = m_Level;

			trig = !IsTouchFree();

			if( trig != true )
			{
				//あれば離したとき

				if( m_DebugTrig == true )
				{
					Vector2 pos = TouchPos();
					diff = pos.X - m_TouchPos.X;
					diff = diff / mag;
					if( diff > 0.0f )
					{
						if( diff < 1.0f ) diff = 1.0f;
					}
					else
					{
						if( diff > -1.0f ) diff = -1.0f;
					}
					diff = (float)Math.Truncate( diff );

					fsave += diff;
					if( fsave < 0.0f   ) fsave = 0.0f;
					if( fsave > 249.0f ) fsave = 249.0f;

					ChangeLevel( fsave );
					m_Level = fsave;
				}

				m_DebugTrig = false;
			}
			else
			{
				//押されていたとき

				if( m_DebugTrig != true )
				{
					m_TouchPos = TouchPos();
					m_DebugTrig = true;
				}
			}
		}

		/// <summary>
		/// Splits the level into tens and ones, so 47 gives 4 and 7. The two calls differ by 32 in
		/// x and in their final argument, then both sprites are drawn at quarter scale.
		/// </summary>
		void ChangeLevel( float level )
		{
			int ix;

			int lv1 = (int)Math.Truncate( level );
			int lv10 = lv1 / 10;
			lv1 %= 10;

			BuildScoreSpriteCENTER( CalterexTypes.VIRTUAL_SCREEN_WIDTH / 2 + 83, 8,     m_SprLevel, 2, lv10, Data().SpdNums1, 0 );
			BuildScoreSpriteCENTER( CalterexTypes.VIRTUAL_SCREEN_WIDTH / 2 + 83+32, 8, m_SprLevel, 2, lv1,  Data().SpdNums1, 1 );

			for( ix = 0 ; ix < 2 ; ix++ )
			{
				m_SprLevel[ ix ].Scale = new Vector2( 0.25f, 0.25f );
			}
		}

		/// <summary>
		/// Shows a UI dialog that fades in over 250 ms. The timer fires once after 1000 ms, because
		/// its period is Infinite, and fades the dialog out from the timer callback.
		/// </summary>
		void DebugClear()
		{
			if( DEBUG_CLEAR != true ) return;

			Sce.PlayStation.HighLevel.UI.Label pLabel = new Sce.PlayStation.HighLevel.UI.Label();
			pLabel.TextColor	= new Sce.PlayStation.HighLevel.UI.UIColor( 1.0f, 1.0f, 1.0f, 1.0f );
			pLabel.SetSize( 480.0f, 80.0f );
			pLabel.SetPosition( 0.0f, 80.0f );
			pLabel.Text			= StringTable.GetString( "MODE_DEBUG_CLEAN" );
			pLabel.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;

			Sce.PlayStation.HighLevel.UI.Dialog pDialog = new Sce.PlayStation.HighLevel.UI.Dialog();
			pDialog.AddChildLast( pLabel );

			Sce.PlayStation.HighLevel.UI.FadeInEffect pEffect = new Sce.PlayStation.HighLevel.UI.FadeInEffect();
			pEffect.Time = 250.0f;
			pDialog.Show( pEffect );

			System.Threading.Timer pTimer = new System.Threading.Timer(
				delegate( object callback )
				{
					Sce.PlayStation.HighLevel.UI.FadeOutEffect pOutEffect = new Sce.PlayStation.HighLevel.UI.FadeOutEffect();
					pOutEffect.Time = 250.0f;
					pDialog.Hide( pOutEffect );
				}, null, 1000, System.Threading.Timeout.Infinite );

			m_Clean = 2;
		}
	}
}
