/*
 * A modal message scene. Initialize builds a panel with a board image and centered text taken from
 * the shared Message() data, then adds an OK button, a YES/NO pair or two progress bars according
 * to Message().mode. Update runs each frame: it polls the buttons, plays a sound and latches the
 * first press into m_Push, which the caller reads with EvtAction and resets with EventClear. In
 * wait mode Update also copies Message().progress into a bar. SetImage adds an optional picture
 * with a caption, and Destroy removes the panel from the layout and disposes it.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	using Graph				= Sce.PlayStation.HighLevel.GameEngine2D.Base;

	public class DialogMessage : SceneBase
	{
		private SceneBase				m_UIParent;

		private Panel								m_UIScene;
		private ImageBox						m_UIBack;
		private Label								m_UIText;
		private ImageBox						m_UIImage;
		private Label								m_UIImageSpl;

		private ImageButtonView					m_UIButtonOK;
		private ImageButtonView					m_UIButtonYES;
		private ImageButtonView					m_UIButtonNO;
		private ProgressBar						m_UIProgress;
		private ProgressBar						m_UIZipProgress;

		/// <summary>
		/// Button result latched by Update: 0 while nothing is pressed, otherwise one of the
		/// CalterexMessage BUTTON codes.
		/// </summary>
		int m_Push;

		public DialogMessage( GameBase game ) : base( game ) {
		}
		public override void Initialize()
		{
			base.Initialize();
			m_Push = 0;

			//----------
			m_UIParent		= this;
			// Message().text and mode are read only here, so the caller must fill the shared
			// message before this scene initializes; later text changes are not shown.
			m_UIScene		= PSMUIView( Game().GetLayout(), LocalScreen.Rect( this, 0.0f, 0.0f, 640.0f, 960.0f ) );
			m_UIBack		= PSMUIImageView( m_UIScene, LocalScreen.Rect( this, 39.0f, 355.0f, 562.0f, 251.0f ) );
			m_UIBack.Image	= Data().BmpBoard1;
			m_UIBack.ImageScaleType	= ImageScaleType.Center;
			m_UIText		= PSMUITextView( m_UIScene, LocalScreen.Rect( this, 70.0f, 370.0f, 500.0f, 150.0f ) );
			m_UIText.HorizontalAlignment	= HorizontalAlignment.Center;
			m_UIText.VerticalAlignment		= VerticalAlignment.Middle;
			m_UIText.Font.Size		= LocalScreen.FontSize( this, 25 );
			m_UIText.TextColor		= new UIColor( 0.0f, 0.0f, 0.0f, 1.0f );
			m_UIText.Text			= Message().text;

			// The picture and its caption start with empty rectangles and hidden, and appear only
			// once SetImage sizes them.
			m_UIImage		= PSMUIImageView( m_UIScene, LocalScreen.Rect( this, 0, 0, 0, 0 ) );
			m_UIImage.Visible = false;
			m_UIImageSpl	= PSMUITextView( m_UIScene, LocalScreen.Rect( this, 0, 0, 0, 0 ) );
			m_UIImageSpl.HorizontalAlignment	= HorizontalAlignment.Left;
			m_UIImageSpl.VerticalAlignment		= VerticalAlignment.Bottom;
			m_UIImageSpl.Font.Size		= LocalScreen.FontSize( this, 25 );
			m_UIImageSpl.TextColor		= new UIColor( 0.0f, 0.0f, 0.0f, 1.0f );
			m_UIImageSpl.Visible = false;

			//----------
			if ( Message().mode == CalterexMessage.MSGID_OK ) {
				m_UIButtonOK	= new ImageButtonView();
				m_UIButtonOK.Reset( m_UIParent, m_UIScene, Data().BmpButton[0], Data().BmpButtonMask, new Rectangle( 250, 530, 136, 52 ) );
				m_UIButtonOK.TouchActive( true );
			} else if ( Message().mode == CalterexMessage.MSGID_YESNO ) {
				m_UIButtonYES			= new ImageButtonView();
				m_UIButtonYES.Reset( m_UIParent, m_UIScene, Data().BmpButton[1], Data().BmpButtonMask, new Rectangle( 120, 530, 136, 52 ) );
				m_UIButtonYES.TouchActive( true );
				m_UIButtonNO			= new ImageButtonView();
				m_UIButtonNO.Reset( m_UIParent, m_UIScene, Data().BmpButton[3], Data().BmpButtonMask, new Rectangle( 380, 530, 136, 52 ) );
				m_UIButtonNO.TouchActive( true );
			} else if ( Message().mode == CalterexMessage.MSGID_WAIT ) {
				// Both bars share one rectangle: the first animates while no progress is known,
				// and the second carries the actual fraction once Update sees one.
				m_UIProgress		= PSMUIProgressBar( m_UIScene, LocalScreen.Rect( this, 70.0f, 530.0f, 500.0f, 50.0f ) );
				m_UIProgress.Style	= ProgressBarStyle.Animation;
				m_UIProgress.Progress = 1.0f;

				m_UIZipProgress = PSMUIProgressBar( m_UIScene, LocalScreen.Rect( this, 70.0f, 530.0f, 500.0f, 50.0f ) );
				m_UIZipProgress.Style = ProgressBarStyle.Animation;
				m_UIZipProgress.Progress = 0.0f;
			}
		}
		public override void Destroy()
		{
			Main().GetLayout().RemoveChild( m_UIScene );
			m_UIScene.Dispose();
			m_UIScene = null;
			m_UIBack = null;
			m_UIText = null;
			m_UIImage = null;
			m_UIImageSpl = null;
			m_UIButtonOK = null;
			m_UIButtonYES = null;
			m_UIButtonNO = null;
			m_UIProgress = null;
			m_UIZipProgress = null;
			m_UIParent = null;
		}

		public override void Update( int elapsedtime )
		{
			// Buttons are polled in OK, YES, NO order, and the null checks skip buttons the
			// current mode did not create; once m_Push is set, later presses are ignored until
			// EventClear.
			if ( m_Push == 0 ) {
				if ( m_UIButtonOK != null && m_UIButtonOK.OnEvented() == true ) {
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					m_Push = CalterexMessage.BUTTON_OK;
				} else if ( m_UIButtonYES != null && m_UIButtonYES.OnEvented() == true ) {
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					m_Push = CalterexMessage.BUTTON_YES;
				} else if ( m_UIButtonNO != null && m_UIButtonNO.OnEvented() == true ) {
					Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
					m_Push = CalterexMessage.BUTTON_NO;
				}
			}
			if ( Message().mode == CalterexMessage.MSGID_WAIT )
			{
				//	進捗状況
				if ( Message().progress > 0.0f ) {
					m_UIProgress.Style = ProgressBarStyle.Normal;
					m_UIZipProgress.Progress = Message().progress;
				}
			}
		}

		/// <summary>
		/// The caption sits directly right of the picture with the same size, e.g. x=100, w=80
		/// places it from 180 to 260 in local units.
		/// </summary>
		public void SetImage( ImageAsset image, string supple, int x, int y, int w, int h )
		{
			PSMUIResize( m_UIImage, LocalScreen.Rect( this, x, y, w, h ) );
			m_UIImage.Image			= image;
			m_UIImage.ImageScaleType	= ImageScaleType.Center;
			m_UIImage.Visible		= true;
			PSMUIResize( m_UIImageSpl, LocalScreen.Rect( this, x + w, y, w, h ) );
			m_UIImageSpl.Text		= supple;
			m_UIImageSpl.Visible	= true;
		}
		public void SetTextAnchor( int anchor )
		{
			m_UIText.HorizontalAlignment	= HorizontalAlignment.Center;
			m_UIText.VerticalAlignment	= VerticalAlignment.Top;
		}
		public int EvtAction()
		{
			return m_Push;
		}
		public void EventClear()
		{
			m_Push = 0;
		}
	}
} // Calterex
