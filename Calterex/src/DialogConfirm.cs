/*
 * Shows a yes/no confirmation dialog built from PSM UI widgets. A clipped panel holds a background
 * cut from the window atlas, captions for the username and icon, the username itself, an icon, the
 * prompt text, and two buttons, each covered by a caption label. Initialize builds the scene and
 * installs it, SetUsername and SetIcon then fill in the per-user parts, and the caller polls
 * GetResult. GetResult stays RESULT_UNKNOWN until a button handler records a choice. Update is
 * empty because all input arrives through button events.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	//--------------------------------
    // DialogConfirm                  
    //--------------------------------

    public class DialogConfirm : SceneBase {
		/// <summary>
		/// GetResult returns one of these three values; zero means no button has been pressed yet.
		/// </summary>
		public const int RESULT_UNKNOWN = 0;
		public const int RESULT_YES = 1;
		public const int RESULT_NO = 2;
		
		private int m_result;

		private Scene m_scene;
		private Image m_imgWindow;
		private Panel m_pnlConfirm;
		private ImageBox m_imgBg;
		private Label m_lblTxtUname;
		private Label m_lblUname;
		private Label m_lblTxtIcon;
		private ImageBox m_imgIcon;
		private Label m_lblText;
		private Button m_btnYes;
		private Label m_lblYes;
		private Button m_btnNo;
		private Label m_lblNo;
  
		/// <summary>
		/// Screen-space layout values. Each ...ScrnOfs is an offset from the dialog's top edge and
		/// each ...ScrnSize is the on-screen extent; the rotated widgets below swap X and Y when
		/// they are sized.
		/// </summary>
		private Vector2 m_dlgScrnPos;
		private Vector2 m_dlgScrnSize;
		private Vector2 m_txtUnameScrnOfs;
		private Vector2 m_txtUnameScrnSize;
		private Vector2 m_unameScrnOfs;
		private Vector2 m_unameScrnSize;
		private Vector2 m_txtIconScrnOfs;
		private Vector2 m_txtIconScrnSize;
		private Vector2 m_iconScrnOfs;
		private Vector2 m_iconScrnSize;
		private Vector2 m_textScrnOfs;
		private Vector2 m_textScrnSize;
		private Vector2 m_yesScrnOfs;
		private Vector2 m_yesScrnSize;
		private Vector2 m_noScrnOfs;
		private Vector2 m_noScrnSize;
		private float m_fontSize;

		public DialogConfirm(GameBase game) : base(game) {}

		public override void Initialize() {
			base.Initialize();
			// Reset here so an instance that is initialized again starts with no choice recorded.
			m_result = RESULT_UNKNOWN;
			m_imgWindow = new Image("/Application/assets/user_input_window.png");
			// Decoded once; the background and every SetIcon clip are cut from this image.
			m_imgWindow.Decode();
			m_scene = new Scene();
			// Makes this scene the one UISystem uses; Destroy undoes this with SetScene(null).
			UISystem.SetScene(m_scene, null);
			m_pnlConfirm = new Panel();
			m_pnlConfirm.Clip = true;
			// The origin sits at the dialog's bottom edge (Y plus height) and the height is
			// negative, so the panel covers the range back up to m_dlgScrnPos.Y. Clip keeps the
			// rotated children inside it.
			m_pnlConfirm.SetPosition(m_dlgScrnPos.X, m_dlgScrnPos.Y + m_dlgScrnSize.Y);
			m_pnlConfirm.SetSize(m_dlgScrnSize.X, -m_dlgScrnSize.Y);
			m_scene.RootWidget.AddChildLast(m_pnlConfirm);
			m_imgBg = new ImageBox();
			m_imgBg.Image = new ImageAsset(Support.CreateImageClip(m_imgWindow, 8, 514, 537, 332));
			// Width and height are swapped, and the width negated, because the -90 degree rotation
			// below turns the box's width into the screen's vertical extent.
			m_imgBg.SetSize(-m_dlgScrnSize.Y, m_dlgScrnSize.X);
			// Matrices apply right to left: the box is first rotated -90 degrees about its origin,
			// then moved by -m_dlgScrnSize.Y to the panel's top edge. Every rotated child below
			// uses this pattern with its own offset added.
			m_imgBg.Transform3D = Matrix4.Translation(0, -m_dlgScrnSize.Y, 0) * Matrix4.RotationZ(FMath.Radians(-90));
			m_pnlConfirm.AddChildLast(m_imgBg);
			m_lblTxtUname = new Label();
			m_lblTxtUname.SetSize(-m_txtUnameScrnSize.Y, m_txtUnameScrnSize.X);
			m_lblTxtUname.Text = StringTable.GetString("USERNAME");
			m_lblTxtUname.Font.Size = (int)m_fontSize;
			// Offset example: with m_txtUnameScrnOfs = (10, 20), the caption is translated to (10,
			// 20 - m_dlgScrnSize.Y), which is 20 units in from the dialog's top edge.
			m_lblTxtUname.Transform3D = Matrix4.Translation(m_txtUnameScrnOfs.X, -m_dlgScrnSize.Y + m_txtUnameScrnOfs.Y, 0) * Matrix4.RotationZ(FMath.Radians(-90));
			m_lblTxtUname.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Left;
			m_lblTxtUname.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
			m_pnlConfirm.AddChildLast(m_lblTxtUname);
			m_lblUname = new Label();
			m_lblUname.SetSize(-m_unameScrnSize.Y, m_unameScrnSize.X);
			// Left empty until SetUsername supplies the name.
			m_lblUname.Text = "";
			m_lblUname.Font.Size = (int)m_fontSize;
			m_lblUname.Transform3D = Matrix4.Translation(m_unameScrnOfs.X, -m_dlgScrnSize.Y + m_unameScrnOfs.Y, 0) * Matrix4.RotationZ(FMath.Radians(-90));
			m_lblUname.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Left;
			m_lblUname.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
			m_pnlConfirm.AddChildLast(m_lblUname);
			m_lblTxtIcon = new Label();
			m_lblTxtIcon.SetSize(-m_txtIconScrnSize.Y, m_txtIconScrnSize.X);
			m_lblTxtIcon.Text = StringTable.GetString("ICON");
			m_lblTxtIcon.Font.Size = (int)m_fontSize;
			m_lblTxtIcon.Transform3D = Matrix4.Translation(m_txtIconScrnOfs.X, -m_dlgScrnSize.Y + m_txtIconScrnOfs.Y, 0) * Matrix4.RotationZ(FMath.Radians(-90));
			m_lblTxtIcon.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Left;
			m_lblTxtIcon.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
			m_pnlConfirm.AddChildLast(m_lblTxtIcon);
			// No image or size yet; SetIcon assigns both, because the clip depends on which icon
			// is chosen.
			m_imgIcon = new ImageBox();
			m_imgIcon.Transform3D = Matrix4.Translation(m_iconScrnOfs.X, -m_dlgScrnSize.Y + m_iconScrnOfs.Y, 0) * Matrix4.RotationZ(FMath.Radians(-90));
			m_pnlConfirm.AddChildLast(m_imgIcon);
			
			m_lblText = new Label();
			m_lblText.SetSize(-m_textScrnSize.Y, m_textScrnSize.X);
			m_lblText.Text = StringTable.GetString("CONFIRM");
			m_lblText.Font.Size = (int)m_fontSize;
			m_lblText.Transform3D = Matrix4.Translation(m_textScrnOfs.X, -m_dlgScrnSize.Y + m_textScrnOfs.Y, 0) * Matrix4.RotationZ(FMath.Radians(-90));
			m_lblText.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
			m_lblText.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
			m_pnlConfirm.AddChildLast(m_lblText);
			m_btnYes = new Button();
			// Buttons are not rotated. Like the panel, each is anchored at its bottom edge (offset
			// Y plus height) with a negative height, measured from the panel's top edge.
			m_btnYes.SetPosition(m_yesScrnOfs.X, -m_dlgScrnSize.Y + m_yesScrnOfs.Y + m_yesScrnSize.Y);
			m_btnYes.SetSize(m_yesScrnSize.X, -m_yesScrnSize.Y);
			m_btnYes.ButtonAction += HandleBtnYesButtonAction;
			m_pnlConfirm.AddChildLast(m_btnYes);
			// Added after the button at the same offset, so the rotated caption lies over the
			// button's area.
			m_lblYes = new Label();
			m_lblYes.SetSize(-m_yesScrnSize.Y, m_yesScrnSize.X);
			m_lblYes.Text = StringTable.GetString("YES");
			m_lblYes.Font.Size = (int)m_fontSize;
			m_lblYes.Transform3D = Matrix4.Translation(m_yesScrnOfs.X, -m_dlgScrnSize.Y + m_yesScrnOfs.Y, 0) * Matrix4.RotationZ(FMath.Radians(-90));
			m_lblYes.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
			m_lblYes.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
			m_pnlConfirm.AddChildLast(m_lblYes);
			m_btnNo = new Button();
			m_btnNo.SetPosition(m_noScrnOfs.X, -m_dlgScrnSize.Y + m_noScrnOfs.Y + m_noScrnSize.Y);
			m_btnNo.SetSize(m_noScrnSize.X, -m_noScrnSize.Y);
			m_btnNo.ButtonAction += HandleBtnNoButtonAction;
			m_pnlConfirm.AddChildLast(m_btnNo);
			m_lblNo = new Label();
			m_lblNo.SetSize(-m_noScrnSize.Y, m_noScrnSize.X);
			m_lblNo.Text = StringTable.GetString("NO");
			m_lblNo.Font.Size = (int)m_fontSize;
			m_lblNo.Transform3D = Matrix4.Translation(m_noScrnOfs.X, -m_dlgScrnSize.Y + m_noScrnOfs.Y, 0) * Matrix4.RotationZ(FMath.Radians(-90));
			m_lblNo.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
			m_lblNo.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
			m_pnlConfirm.AddChildLast(m_lblNo);
		}

		public override void Destroy() {
			// Detaches the scene from UISystem before its widgets are disposed. m_result is left
			// untouched, so GetResult still reports the choice after Destroy.
			UISystem.SetScene(null, null);
            m_imgWindow.Dispose();
			m_pnlConfirm.Dispose();
			m_imgBg.Dispose();
			m_lblTxtUname.Dispose();
			m_lblUname.Dispose();
			m_lblTxtIcon.Dispose();
			m_imgIcon.Dispose();
			m_lblText.Dispose();
			m_btnYes.Dispose();
			m_lblYes.Dispose();
			m_btnNo.Dispose();
			m_lblNo.Dispose();
            
            m_scene = null;
            m_imgWindow = null;
            m_pnlConfirm = null;
            m_imgBg = null;
			m_lblTxtUname = null;
			m_lblUname = null;
			m_lblTxtIcon = null;
            m_imgIcon = null;
			m_lblText = null;
            m_btnYes = null;
            m_lblYes = null;
            m_btnNo = null;
            m_lblNo = null;
        }
	
	    /// <summary>
	    /// Input is handled by the button events, so there is no per-frame work.
	    /// </summary>
	    public override void Update(int elapsedtime) {}

		public int GetResult() {
			return m_result;
		}

		/// <summary>
		/// Valid only after Initialize, which creates the label.
		/// </summary>
		public void SetUsername(string username) {
			m_lblUname.Text = username;
		}

		public void SetIcon(int icon) {
			// Icons sit in a row in the atlas at a 56-pixel pitch starting at x = 28. For example,
			// icon 3 clips from x = 28 + 168 = 196, y = 868, 49 by 50 pixels. Needs Initialize
			// first for m_imgWindow and m_imgIcon.
			m_imgIcon.Image = new ImageAsset(Support.CreateImageClip(m_imgWindow, (int)(28 + 56*icon), 868, 49, 50));
			// Uses the swapped, negated dimensions of the other rotated widgets.
			m_imgIcon.SetSize(-m_iconScrnSize.Y, m_iconScrnSize.X);
		}

		private void HandleBtnYesButtonAction(object sender, TouchEventArgs e) {
			// Both handlers overwrite m_result without checking it, so the last button pressed
			// decides the result.
			m_result = RESULT_YES;
			Sound().PlaySe(CalterexTypes.Se.se_button_ok);
		}

		private void HandleBtnNoButtonAction(object sender, TouchEventArgs e) {
			m_result = RESULT_NO;
			Sound().PlaySe(CalterexTypes.Se.se_button_ok);
		}
	}
}
