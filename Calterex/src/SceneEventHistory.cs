/*
 * Fetches an event history over the network and shows it as a scrollable list with one row per
 * event: its name, rank and start and end times, plus a back button. Update dispatches on m_State,
 * and m_Cnt is the step within the current state. UpdateInit starts the request, polls the network
 * scene, builds the rows from the returned ArgEventHistory, then moves to MAIN, or to MESSAGE when
 * the history is empty. A failed request moves to ERROR, which shows the connection-error dialog.
 * Initialize must run before Update, because it creates the sprites and sets the starting state.
 */
using DaldaDor.Plugins;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using System.Collections.Generic;
using System.Text;

namespace Calterex
{
	public class SceneEventHistory : SceneBase
	{
		SpriteBatch	m_SprBatch;
		SpriteObjEX[]	m_SprLogo;
		SpriteButton[]	m_SprButton;
		ContainerWidget		m_UIScene;
		ScrollPanel		m_UIScrlPanel;
		ContainerWidget		m_UIScrlInner;
		/// <summary>
		/// One row of widgets per history record, using the same index as the arrays in
		/// m_EventHistory.
		/// </summary>
		HistoryView[]		m_UIHistory;
		/// <summary>
		/// Stays null until the request succeeds, and is set back to null on error.
		/// </summary>
		ArgEventHistory		m_EventHistory;
		int			m_State;
		/// <summary>
		/// Step counter within m_State. It is set back to 0 whenever m_State changes, so each
		/// Update method starts at its first step.
		/// </summary>
		int			m_Cnt;
		/// <summary>
		/// Never assigned, so every helper that receives g gets null.
		/// </summary>
		object		g = null;

		public SceneEventHistory(GameBase game) : base(game)
		{
		}

		public override void Initialize()
		{
			this.InstanceBackGround(g);
			this.InstanceLabo(g);

			///////////////////////////////////////////////////////////////////////////
			//BACK GROUND
			m_SprBatch = new SpriteBatch();
			m_SprLogo = new SpriteObjEX[4];
			m_SprButton = new SpriteButton[1];


			m_SprLogo[0] = new SpriteObjEX();
			m_SprLogo[0].Reset(Data().SpdLabel[1]);
			m_SprLogo[0].Position = new Vector2(320.0f, 50.0f);

			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset(Data().SpdFont[43]);
			// Copies the label's position so the font sprite is drawn on top of the label at the
			// same point. Logo 3 does the same with logo 2.
			m_SprLogo[1].Position = m_SprLogo[0].Position;

			m_SprLogo[2] = new SpriteObjEX();
			m_SprLogo[2].Reset(Data().SpdLabel[2]);
			m_SprLogo[2].Position = new Vector2(320.0f, 150.0f);

			m_SprLogo[3] = new SpriteObjEX();
			m_SprLogo[3].Reset(Data().SpdFont[83]);
			m_SprLogo[3].Position = m_SprLogo[2].Position;

			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset( Data().SpdButton[1] );
			m_SprButton[0].Position( new Vector2( 70.0f, 80.0f ) );
			m_SprButton[0].Reserve( new Vector2( 20.0f, 20.0f ) );

			AddChild( m_SprBatch );

			m_SprBatch.Add( m_SprLogo );
			m_SprBatch.Add( m_SprButton );


			//set scene.
			m_EventHistory = null;
			m_State = (int)eState.INIT;
			m_Cnt = 0;

			//play sound.
			Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_menu, true);
		}

		public override void Destroy()
		{
			RemoveChild( m_SprBatch, true );

			m_SprBatch.Clear();
			m_SprBatch= null;
			m_SprLogo = null;
			m_SprButton = null;

			// m_UIScene is only built at step 2 of UpdateInit, so it is still null if the scene
			// ends during the request or after an error.
			if( m_UIScene != null ){
				Main().GetLayout().RemoveChild(m_UIScene);
				m_UIScene.Dispose();
			}
			m_UIScene = null;
			m_UIScrlPanel = null;
			m_UIScrlInner = null;
			m_UIHistory = null;
		}

		public override void Update(int elapsedtime)
		{
			switch( m_State ){
			case (int)eState.INIT:
				UpdateInit( g, elapsedtime );
				break;
			case (int)eState.MAIN:
				UpdateMain( g, elapsedtime );
				break;
			case (int)eState.ERROR:
				UpdateError( g, elapsedtime );
				break;
			case (int)eState.MESSAGE:
				UpdateMessage( g, elapsedtime );
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// Step 0 starts the request. Step 1 polls GetResult each frame: 0 means still pending, 1
		/// means success and anything else means error. Step 2 builds the list, and step 4 leaves
		/// INIT.
		/// </summary>
		public void UpdateInit(object g,int elapsedtime)
		{
			SceneNetworkConnect	scn = null;

			if( m_Cnt == 0 ){
				scn = InstanceNetworkScene( g );
				scn.StartEventHistory( EventHistory() );
				m_Cnt = 1;
			}else if( m_Cnt == 1 ){
				scn = InstanceNetworkScene( g );
				if( scn.GetResult() != 0 ){
					if( scn.GetResult() == 1 ){
						//success.
						m_EventHistory = scn.GetEventHistory();
						m_Cnt = 2;

					}else{
						//error.
						m_EventHistory = null;
						m_State = (int)eState.ERROR;
						m_Cnt = 0;
					}
					// Runs once the result is non-zero, on both the success path and the error
					// path.
					CloseNetworkScene(g);
				}

			}else if( m_Cnt == 2 ){
				// Step 3 makes the later branch return without progressing. The build below
				// finishes within this same call by setting m_Cnt to 4.
				m_Cnt = 3;

				/////////////////////////////////////////////////////////////////////////
				//MESSAGE
				Dictionary< int, string >	all = null;

				// The name table depends on EventHistory(): the weekly event names when it is 0,
				// otherwise the monthly ones. Event ids are looked up in whichever table is loaded.
				if( 0 == this.EventHistory() ){
					all = Data().Mods.LoadString( this.Game(), Server.STRINGS_EVENTWEEK );

				}else{
					all = Data().Mods.LoadString( this.Game(), Server.STRINGS_EVENTMONTH );
				}


				m_UIScene = PSMUIView( Game().GetLayout() );
				// The visible panel is 490 by 600 in local screen units. The inner view below can
				// be taller than that, which is what makes it scroll.
				m_UIScrlPanel = PSMUIScrollView( m_UIScene, LocalScreen.Rect( this, 0 + 75f, 0 + 200f, 490.0f, 600.0f ) );
			
				int	cnt = m_EventHistory.count;
				int	step = 100;
				// Each row is 100 units tall. For example, 7 records give an inner height of 700,
				// which scrolls inside the 600-high panel. With 0 records the height is 0 and no
				// rows are made.
				int	height = step * cnt;
				m_UIScrlInner = PSMUIView( m_UIScrlPanel, LocalScreen.Rect( this, 0, 0, 490.0f, height ) );

				m_UIHistory = new HistoryView[ cnt ];

				for( int i=0; i<cnt; i++ ){
					m_UIHistory[i] = new HistoryView();
					m_UIHistory[i].view = PSMUIView( m_UIScrlInner, LocalScreen.Rect( this, 0, i*step, 490.0f, step ) );
					// The 91-high background inside a 100-high row leaves a gap between rows.
					m_UIHistory[i].back = PSMUIImageView( m_UIHistory[i].view, LocalScreen.Rect( this, 0, 0, 483.0f, 91.0f ) );
					m_UIHistory[i].back.Image = Data().BmpBoard5;
					m_UIHistory[i].back.ImageScaleType = ImageScaleType.Center;


					///name.
					string	name = "";
					// An event id missing from the loaded table leaves the name empty, so the
					// lookup never throws.
					if( all.ContainsKey( m_EventHistory.eventid[i] ) ) name = all[ m_EventHistory.eventid[i] ];
					m_UIHistory[i].name = PSMUITextView( m_UIHistory[i].view, LocalScreen.Rect( this, 10, 10, 300.0f, 40.0f ) );
					m_UIHistory[i].name.Text = name;
					m_UIHistory[i].name.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f );
					m_UIHistory[i].name.Font.Size = LocalScreen.FontSize( this, 24 );
					m_UIHistory[i].name.HorizontalAlignment = HorizontalAlignment.Left;
					m_UIHistory[i].name.VerticalAlignment   = VerticalAlignment.Center;


					///rank
					string rank = StringTable.GetString( "EVENTRANK", m_EventHistory.eventrank[i] );

					m_UIHistory[i].rank = PSMUITextView( m_UIHistory[i].view, LocalScreen.Rect( this, 310, 10, 180.0f, 40.0f ) );
					m_UIHistory[i].rank.Text = rank;
					m_UIHistory[i].rank.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f );
					m_UIHistory[i].rank.Font.Size = LocalScreen.FontSize( this, 24 );
					m_UIHistory[i].rank.HorizontalAlignment = HorizontalAlignment.Left;
					m_UIHistory[i].rank.VerticalAlignment   = VerticalAlignment.Center;


					///time.
					string	btime,etime;
					// Server.ToDate converts both times. They are shown as "start - end" on a
					// smaller font line below the name.
					btime = Server.ToDate( m_EventHistory.starttime[i] );
					etime = Server.ToDate( m_EventHistory.endtime[i] );

					m_UIHistory[i].time = PSMUITextView( m_UIHistory[i].view, LocalScreen.Rect( this, 10, 42, 330.0f, 40.0f ) );
					m_UIHistory[i].time.Text = btime + " - " + etime;
					m_UIHistory[i].time.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f );
					m_UIHistory[i].time.Font.Size = LocalScreen.FontSize( this, 18 );
					m_UIHistory[i].time.HorizontalAlignment = HorizontalAlignment.Left;
					m_UIHistory[i].time.VerticalAlignment   = VerticalAlignment.Center;

				}

				m_UIScrlPanel.PanelWidth = m_UIScrlInner.Width;

				m_Cnt = 4;
			}else{

				if( m_Cnt == 3 ){
					//wait close overlay.
					return;

				}else if( m_Cnt == 4 ){
					m_State = (int)eState.MAIN;

					// A count of 0 or less switches to MESSAGE, which shows the "NOHISTORY" dialog
					// instead of the empty list.
					if( 0 >= m_EventHistory.count ){
						m_State = (int)eState.MESSAGE;
					}

					m_Cnt = 0;
				}
			}
		}



		/// <summary>
		/// Only button 0 exists. Releasing it plays the OK sound and switches to SCENE_EVENT.
		/// </summary>
		public void UpdateMain(object g,int elapsedtime)
		{
			if( m_Cnt == 0 ){
				m_Cnt = 1;

			}
			for( int i=0; i<m_SprButton.Length; i++ ){
				if( m_SprButton[i] == null ) continue;

				m_SprButton[i].Update( this );

				if( m_SprButton[i].EvtRelease() ){
					if( i == 0 ){
						///前の画面に戻るボタン
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						this.SceneManager().NextScene( CalterexTypes.SCENE_EVENT );
					}
				}
			}
		}

		/// <summary>
		/// Step 0 opens the dialog. Step 1 polls it until its result is 1, then closes it and hands
		/// off to SceneConnectError. m_Cnt stays at 1 after that.
		/// </summary>
		void	UpdateError(object g, int elapsedtime)
		{
			DialogConnectError	dialog = null;

			switch(m_Cnt){
			case 0:
				this.SceneManager().CallScene(g, CalterexTypes.DIALOG_CONNECTERROR );
				m_Cnt = 1;
				break;
			case 1:
				dialog = (DialogConnectError)this.SceneManager().SubScene( CalterexTypes.DIALOG_CONNECTERROR );
				if( dialog.GetResult() == 1 ){
					this.SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONNECTERROR );
					this.SceneConnectError(g);
				}
				break;
			}
		}


		void	UpdateMessage(object g, long elapsedtime)
		{
			DialogMessage dialog = null;
			int action=0;

			if( m_Cnt == 0 ){

				Message().text = StringTable.GetString("NOHISTORY");
				// The text and mode are set on the shared Message() object before CallScene, so
				// the dialog can read them when it opens.
				Message().mode = 1;

				this.SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
				m_Cnt = 1;

			}else if( m_Cnt == 1 ){
				dialog = (DialogMessage)this.SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
				action = dialog.EvtAction();

				// Any non-zero action closes the dialog. Setting m_Cnt to 2 stops further polling,
				// and the scene then goes back to SCENE_EVENT.
				if( 0 != action ){
					this.SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
					m_Cnt = 2;

					Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
					this.SceneManager().NextScene( CalterexTypes.SCENE_EVENT );
					return;
				}

			}
		}

		/// <summary>
		/// Holds the widgets of one list row: the container, its background image and three labels.
		/// </summary>
		private class HistoryView
		{
			public ContainerWidget		view;
			public ImageBox				back;
			public Sce.PlayStation.HighLevel.UI.Label				name;
			public Sce.PlayStation.HighLevel.UI.Label				rank;
			public Sce.PlayStation.HighLevel.UI.Label				time;
		}


	}
	
}
