/*
 * Shows a block of text in a scroll panel over a board image, with an optional close button that
 * sets the flag IsEnd reports. The text must be given through UseInfomation or UseText before the
 * first Update, because UpdateInit copies m_InfoText into the label once when it builds the UI.
 * UseCloseButton configures the button Initialize creates, so it must be called after Initialize.
 * The scene never exits itself; callers poll IsEnd.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;
using DaldaDor.Plugins;

namespace Calterex
{
	public class SceneInfoSub : SceneBase
	{
		SpriteBatch		m_SprBatch;
		SpriteObjEX[]	m_SprLogo;
		SpriteButton[]	m_SprButton;
		ContainerWidget		m_UIScene;
		ScrollPanel		m_UIScrlPanel;
		ContainerWidget		m_UIScrlInner;
		Label			m_UIInfomation;
		string			m_InfoText;
		bool			m_End;
		int				m_State;
		int				m_Cnt;

		public bool IsEnd()
		{
			return m_End;
		}

		object		g = null;

		public SceneInfoSub( GameBase game ) : base( game )
		{
		}

		public override void Initialize()
		{
			base.Initialize();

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

			m_SprButton[0] = new SpriteButton();
			// Starts hidden, and UpdateMain ignores releases on a hidden button. Without
			// UseCloseButton, IsEnd stays false.
			m_SprButton[0].Visible( false );

			AddChild( m_SprBatch );

			m_SprBatch.Add( m_SprLogo );
			m_SprBatch.Add( m_SprButton );


			//set
			m_InfoText = "";
			m_End = false;
			m_State = (int)eState.INIT;
			m_Cnt = 0;

		}



		public override void Destroy()
		{
			RemoveChild( m_SprBatch, true );

			m_SprBatch.Clear();
			m_SprBatch= null;
			m_SprLogo = null;
			m_SprButton = null;

			// Disposes the UI that UpdateInit builds on the first Update.
			Main().GetLayout().RemoveChild(m_UIScene);
			m_UIScene.Dispose();
			m_UIScene = null;
			m_UIScrlPanel = null;
			m_UIScrlInner = null;
			m_UIInfomation = null;
		}




		public override void Update(int elapsedtime)
		{
			switch( m_State ){
			case (int)eState.INIT:
				UpdateInit(g, elapsedtime );
				break;
			case (int)eState.MAIN:
				UpdateMain( g, elapsedtime );
				break;
			}
		}


		/// <summary>
		/// Joins the entries into one string: for each entry, its time line, then its text with
		/// literal backslash-n pairs turned into real newlines. For example, the text a\nb becomes
		/// "a", a newline, "b".
		/// </summary>
		public void UseInfomation( ArgInfomation infomation )
		{
			m_InfoText = "";
			for( int i=0; i<infomation.count; i++ ){
				m_InfoText += (infomation.time[i] + "\n");

				string	tmp = infomation.text[i].Replace( "\\n", "\n" );
				m_InfoText += (tmp + "\n");
			}
		}

		public void UseText( string text )
		{
			m_InfoText = text;
		}

		public void UseCloseButton()
		{
			m_SprButton[0].Reset( Data().SpdButton[2], Data().SpdFont[14] );
			// The button is placed at 510, 742.
			m_SprButton[0].Position( new Vector2( 10f + 500f, 768.0f - 26.0f ) );
			m_SprButton[0].Visible( true );
		}


		/// <summary>
		/// Step 0 builds the UI in one call and ends at step 4. The next call moves to MAIN.
		/// </summary>
		void	UpdateInit(object g,int elapsedtime)
		{
			if( m_Cnt == 0 ){

				m_Cnt = 3;

				m_UIScene = PSMUIView( this.Game().GetLayout() );

				m_UIScrlPanel = PSMUIScrollView( m_UIScene, LocalScreen.Rect( this, 50.0f, 375.0f - 45.0f, 540.0f, 380.0f ) );
				float	fontSize = LocalScreen.FontSize( this, 21 );

				m_UIScrlInner = PSMUIView( m_UIScrlPanel );

				m_UIInfomation = PSMUITextView( m_UIScrlInner );
				m_UIInfomation.Text = m_InfoText;
				m_UIInfomation.TextColor = new UIColor( 0.0f, 0.0f, 0.0f, 1.0f );
				m_UIInfomation.Font.Size = (int)fontSize;
				m_UIInfomation.HorizontalAlignment = HorizontalAlignment.Left;
				m_UIInfomation.VerticalAlignment = VerticalAlignment.Top;

				// Sets the label height to its text height. That same value is assigned to the
				// inner view's Width, which PanelWidth then copies.
				m_UIScrlInner.Width = m_UIInfomation.Height = m_UIInfomation.TextHeight;

				m_UIScrlPanel.PanelWidth = m_UIScrlInner.Width;

				m_Cnt = 4;
				
			}else{

				if( m_Cnt == 3 ){
					//wait close overlay.
					return;

				}else if( m_Cnt == 4 ){
					m_State = (int)eState.MAIN;
					m_Cnt = 0;
				}
			}
		}



		void	UpdateMain(object g,int elapsedtime)
		{
			if( m_Cnt == 0 ){
				m_Cnt = 1;
			}

			// Only a visible button 0 counts. Its release plays the OK sound and sets m_End.
			for( int i=0; i<m_SprButton.Length; i++ ){
				if( m_SprButton[i] == null ) continue;

				m_SprButton[i].Update( this );

				if( m_SprButton[i].EvtRelease() ){
					if( m_SprButton[i].Visible() ){
						///閉じるボタン
						if( i == 0 ){
							Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
							m_End = true;
						}
					}
				}
			}
		}
	}
}
