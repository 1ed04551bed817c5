/*
 * Shows a connection-failure notice with a single OK image button, built through the SceneBase UI
 * helpers under the game layout. Update polls the button each frame; on its first event it records
 * RESULT_OK and plays the confirm sound, which callers then see through GetResult.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	//--------------------------------
    // DialogConnectError             
    //--------------------------------
	public class DialogConnectError : SceneBase
	{
		public const int RESULT_UNKNOWN = 0;
		public const int RESULT_OK = 1;
		
		private int m_result;

		private SceneBase m_this;
		private ContainerWidget m_scene;
		private ImageButtonView m_btnOK;

		public DialogConnectError(GameBase game) : base(game) {}

		public override void Initialize() {
			base.Initialize();
			// Kept so the button's Reset receives this scene.
			m_this = this;
			m_result = RESULT_UNKNOWN;

			m_scene = PSMUIView(Game().GetLayout());
			ContainerWidget dlg = PSMUIView(m_scene, LocalScreen.Rect(this, 128.0f, 384.0f, 384.0f, 192.0f));

			ImageBox bg = PSMUIImageView(dlg, LocalScreen.Rect(this, 0.0f, 0.0f, 384.0f, 192.0f));
			bg.Image = Data().BmpBoard1;
			bg.ImageScaleType = ImageScaleType.Stretch;
			
			Label text = PSMUITextView(dlg, LocalScreen.Rect(this, 4.0f, 32.0f, 384.0f, 40.0f));
			text.Text = StringTable.GetString("CONNECTFAILED");
			text.TextColor = new UIColor(0, 0, 0, 1);
			text.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
			text.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
			text.Font.Size = LocalScreen.FontSize(this, 25);

			m_btnOK = new ImageButtonView();
			// The button rectangle is in the dialog's local units: 136 by 51 at (124, 112). It is
			// horizontally centred on the 384-wide board, since 124 + 136/2 = 192.
			m_btnOK.Reset(m_this, dlg, Data().BmpButton[0], Data().BmpButtonMask, new Rectangle(124, 112, 136, 51));
			m_btnOK.TouchActive(true);
		}
		
		public override void Destroy() {
			m_this = null;
			Main().GetLayout().RemoveChild(m_scene);
			m_scene.Dispose();
			m_scene = null;
			m_btnOK = null;
		}

		public override void Update(int elapsedtime) {
			// Once a result exists the button is no longer polled, so the sound plays only once.
			if (m_result != RESULT_UNKNOWN) return;
			if (m_btnOK != null) {
				if (m_btnOK.OnEvented()) {
					HandleBtnOkButtonAction(null, null);
				}
			}
		}

		public int GetResult() {
			return m_result;
		}

		private void HandleBtnOkButtonAction(System.Object sender, TouchEventArgs e) {
			m_result = RESULT_OK;
			Sound().PlaySe(CalterexTypes.Se.se_button_ok);
		}
	}
}
