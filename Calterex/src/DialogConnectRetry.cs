/*
 * Shows a modal retry prompt with OK and CANCEL image buttons over a board image and a
 * string-table message. Initialize builds it into the game layout and Destroy removes it. Update
 * polls both buttons each frame and keeps the first press, which the caller reads through
 * GetResult.
 */
using System.Text;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.HighLevel.UI;


namespace Calterex{
	public class DialogConnectRetry : SceneBase{
		public const int RESULT_UNKNOWN = 0;
		public const int RESULT_OK = 1;
		public const int RESULT_CANCEL = 2;
		/// <summary>
		/// Holds RESULT_UNKNOWN until a button is pressed, then RESULT_OK or RESULT_CANCEL.
		/// Initialize resets it.
		/// </summary>
		private int m_result;
		private SceneBase m_this;
		private ContainerWidget m_scene;
		private ImageButtonView m_btnOK;
		private ImageButtonView m_btnCANCEL;
		public DialogConnectRetry( GameBase game ) : base( game ){
		}

		public override void Initialize(){
			base.Initialize();
			m_this = this;
			m_result = RESULT_UNKNOWN;
			m_scene = PSMUIView( Game().GetLayout() );
			// The panel is 384 by 192 at (128, 384) in local screen units. The board, text and
			// buttons below are placed relative to this view.
			ContainerWidget view = PSMUIView( m_scene, LocalScreen.Rect( this, 128, 384, 384, 192 ) );
			ImageBox board = PSMUIImageView( view, LocalScreen.Rect( this, 0, 0, 384, 192 ) );
			board.Image = Data().BmpBoard1;
			board.ImageScaleType = ImageScaleType.Stretch;
			Sce.PlayStation.HighLevel.UI.Label m_text = PSMUITextView( view, LocalScreen.Rect( this, 4, 24, 384, 80 ) );
			m_text.Text = StringTable.GetString( "CONNECTRETRY" );
			m_text.TextColor = new UIColor( 0, 0, 0, 1 );
			m_text.HorizontalAlignment = HorizontalAlignment.Center;
			m_text.VerticalAlignment = VerticalAlignment.Middle;
			m_text.Font.Size = LocalScreen.FontSize( this, 25 );
			m_btnOK = new ImageButtonView();
			m_btnOK.Reset( m_this, view, Data().BmpButton[1], Data().BmpButtonMask, new Sce.PlayStation.Core.Rectangle( 34, 118, 136, 51 ) );
			m_btnOK.TouchActive( true );
			m_btnCANCEL = new ImageButtonView();
			m_btnCANCEL.Reset( m_this, view, Data().BmpButton[3], Data().BmpButtonMask, new Sce.PlayStation.Core.Rectangle( 214, 118, 136, 51 ) );
			m_btnCANCEL.TouchActive( true );
		}
		public override void Destroy(){
			m_this = null;
			// PSM-UI «8¢DìüÔÈ
			Main().GetLayout().RemoveChild( m_scene );
			m_scene.Dispose();
			m_scene = null;
			m_btnOK = null;
			m_btnCANCEL = null;
		}
		public override void Update( int elapsedtime ){
			// After a result is set, later presses are ignored, so the first button pressed
			// decides and its sound plays once.
			if( RESULT_UNKNOWN != m_result ){
				return;
			}
			if( m_btnOK != null ){
				if( m_btnOK.OnEvented() )
				{
					// The handlers are called directly from polling rather than from a touch
					// event, so sender and arguments are null.
					HandleBtnOkButtonAction(null, null);
				}
			}
			if( m_btnCANCEL != null ){
				if( m_btnCANCEL.OnEvented() )
				{
					HandleBtnCancelButtonAction(null, null);
				}
			}
		}
		/// <summary>
		/// Callers that poll this get 0 (RESULT_UNKNOWN) until a button has been pressed.
		/// </summary>
		public int GetResult(){
			// SÖ·BúµÇÈ¢¸WOK¶£CANCELÌ µFÔ·
			return m_result;
		}
		private void HandleBtnOkButtonAction(object sender, TouchEventArgs e)
		{
			m_result = RESULT_OK;
			// L^
			Sound().PlaySe(CalterexTypes.Se.se_button_ok);
		}

		private void HandleBtnCancelButtonAction(object sender, TouchEventArgs e)
		{
			// Cancel plays the same confirm sound as OK.
			m_result = RESULT_CANCEL;
			// L^
			Sound().PlaySe(CalterexTypes.Se.se_button_ok);
		}
	}
}
