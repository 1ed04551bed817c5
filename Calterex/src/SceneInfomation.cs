/*
 * Fetches information entries over the network and passes them to the SceneInfoSub sub scene for
 * display. This scene keeps its own title sprites and a back button to SCENE_NEWS. UpdateInit
 * starts the request, polls the network scene's result, and on success calls the sub scene and
 * passes it the entries before moving to MAIN. On failure it moves to ERROR, which shows the
 * connection-error dialog and then hands off to SceneConnectError. Destroy ends the sub scene
 * along with its own sprites.
 */
using DaldaDor.Plugins;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Calterex
{
	public class SceneInfomation : SceneBase
	{
		SpriteBatch	m_SprBatch;
		SpriteObjEX[]	m_SprLogo;
		SpriteButton[]	m_SprButton;
		int			m_State;
		int			m_Cnt;

		/// <summary>
		/// Never assigned, so every helper that receives g gets null.
		/// </summary>
		object		g = null;


		public SceneInfomation( GameBase game ) : base( game )
		{

		}


		public override void Initialize()
		{
			base.Initialize();

			this.InstanceBackGround(g);
			this.InstanceLabo(g);
			///////////////////////////////////////////////////////////////////////////
			//BACK GROUND
			m_SprBatch = new SpriteBatch();
			m_SprLogo = new SpriteObjEX[5];
			m_SprButton = new SpriteButton[1];


			m_SprLogo[0] = new SpriteObjEX();
			m_SprLogo[0].Reset(Data().SpdLabel[1]);
			m_SprLogo[0].Position = new Vector2(320.0f, 50.0f);

			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset(Data().SpdFont[44]);
			m_SprLogo[1].Position = m_SprLogo[0].Position;

			m_SprLogo[2] = new SpriteObjEX();
			m_SprLogo[2].Reset(Data().SpdBoard[6]);
			m_SprLogo[2].Position = new Vector2(320.0f, 480.0f);

			m_SprLogo[3] = new SpriteObjEX();
			m_SprLogo[3].Reset(Data().SpdLabel[3]);
			m_SprLogo[3].Position = new Vector2(320.0f, 245.0f);

			m_SprLogo[4] = new SpriteObjEX();
			m_SprLogo[4].Reset(Data().SpdFont[87]);
			m_SprLogo[4].Position = m_SprLogo[3].Position;

			// The back button is the only button. UpdateMain watches it.
			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset( Data().SpdButton[1] );
			m_SprButton[0].Position( new Vector2( 70.0f, 80.0f ) );
			m_SprButton[0].Reserve( new Vector2( 20.0f, 20.0f ) );

			AddChild( m_SprBatch );

			m_SprBatch.Add( m_SprLogo );
			m_SprBatch.Add( m_SprButton );


			//set scene.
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

			// Exits the sub scene that UpdateInit calls on a successful request.
			this.SceneManager().ExitScene(g, CalterexTypes.SCENE_INFOMATIONSUB );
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
			default:
				break;
			}
		}

		/// <summary>
		/// Step 0 starts the request. Step 1 polls GetResult: 0 means pending, 1 means success and
		/// anything else means error. Step 2 switches to MAIN on the next call.
		/// </summary>
		public void UpdateInit(object g,int elapsedtime)
		{
			SceneNetworkConnect	scn = null;

			if( m_Cnt == 0 ){
				scn = InstanceNetworkScene( g );
				scn.StartInfomation();
				m_Cnt = 1;
			}else if( m_Cnt == 1 ){
				scn = InstanceNetworkScene( g );
				if( scn.GetResult() != 0 ){
					if( scn.GetResult() == 1 ){
						//success.
						ArgInfomation	inf = scn.GetInfomation();

						m_Cnt = 2;
						// The sub scene must be called before SubScene(CalterexTypes.SCENE_INFOMATIONSUB) can return it for the
						// text to be passed in.
						this.SceneManager().CallScene(g, CalterexTypes.SCENE_INFOMATIONSUB );
						SceneInfoSub	sub = (SceneInfoSub)this.SceneManager().SubScene( CalterexTypes.SCENE_INFOMATIONSUB );
						// Has to come before the sub scene's first Update, which copies the text
						// into its label.
						sub.UseInfomation( inf );

					}else{
						//error.
						m_State = (int)eState.ERROR;
						m_Cnt = 0;
					}
					// Closes the network scene once the result is non-zero, on both the success
					// path and the error path.
					CloseNetworkScene(g);
				}

			}else if( m_Cnt == 2 ){
				m_State = (int)eState.MAIN;
				m_Cnt = 0;
			}
		}



		/// <summary>
		/// Releasing button 0 plays the OK sound and switches to SCENE_NEWS.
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
						this.SceneManager().NextScene( CalterexTypes.SCENE_NEWS );
					}
				}
			}
		}

		/// <summary>
		/// Step 0 opens the dialog. Step 1 polls it until its result is 1, then closes it and calls
		/// SceneConnectError. m_Cnt stays at 1 after that.
		/// </summary>
		private void UpdateError(object g, int elapsedtime)
		{
			DialogConnectError dialog = null;

			switch (m_Cnt)
			{
			case 0:
				this.SceneManager().CallScene(g, CalterexTypes.DIALOG_CONNECTERROR);
				m_Cnt = 1;
				break;
			case 1:
				dialog = (DialogConnectError)this.SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);
				if (dialog.GetResult() == 1)
				{
					this.SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONNECTERROR);
					this.SceneConnectError(g);
				}
				break;
			}
		}
	}
}
