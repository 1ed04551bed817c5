/*
 * Runs a menu screen with a title logo and a row of buttons, and sends each released button either
 * to another scene or into an account-link check. Update is a small state machine on m_State and
 * m_Cnt. State 0 polls the buttons, state 1 drives the network link check and the link sub-scene,
 * and state 2 shows the connection-error dialog until it is acknowledged. Initialize must run
 * before Update, because it builds the sprite batch and the button array that Update reads;
 * Destroy drops them again.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using SG = Sce.PlayStation.HighLevel.GameEngine2D;

namespace Calterex
{
	public class SceneNews : SceneBase
	{
		/// <summary>
		/// The one node this scene adds as a child; the logo sprites and all buttons are added to
		/// it.
		/// </summary>
		private SpriteBatch  m_SprBatch;
		private SpriteObjEX  m_SprLogo1;
		private SpriteObjEX  m_SprLogo2;
		/// <summary>
		/// The array index is the button id: Update maps the index of a released button to its
		/// action and skips null slots.
		/// </summary>
		private SpriteButton[] m_SprButton;
		/// <summary>
		/// 0 polls buttons, 1 runs the account-link check, 2 shows the connection-error dialog.
		/// m_Cnt is the step inside the current state and is reset to 0 on every state change.
		/// </summary>
		private int m_State;
		private int m_Cnt;

		/// <summary>
		/// Never assigned in this class; it is passed unchanged to the scene helpers and to
		/// SceneManager calls.
		/// </summary>
		private GL10 g = null;

		public SceneNews(GameBase game) : base(game)
		{
		}

		public override void Initialize()
		{
			InstanceBackGround(g);
			InstanceLabo(g);

			m_SprBatch = new SpriteBatch();
			m_SprLogo1 = new SpriteObjEX();
			m_SprLogo2 = new SpriteObjEX();
			m_SprButton = new SpriteButton[6];

			m_SprLogo1.Reset(Data().SpdLabel[1]);
			m_SprLogo1.Position = new Vector2(320.0f,  50.0f);

			m_SprLogo2.Reset(Data().SpdFont[44]);
			// The text sprite takes the label's position so the two line up at (320, 50).
			m_SprLogo2.Position = m_SprLogo1.Position;

			// back
			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset(Data().SpdButton[1]);
			m_SprButton[0].Position(new Vector2( 70.0f,  80.0f));
			m_SprButton[0].Reserve(new Vector2( 20.0f,  20.0f));

			m_SprButton[1] = new ModeButton(Data());
			m_SprButton[1].Reset(Data().SpdButton[0], Data().SpdFont[31]);
			m_SprButton[1].Position(new Vector2(170.0f, 320.0f));

			m_SprButton[2] = new ModeButton(Data());
			m_SprButton[2].Reset(Data().SpdButton[0], Data().SpdFont[32]);
			m_SprButton[2].Position(new Vector2(470.0f, 320.0f));

			m_SprButton[3] = new ModeButton(Data());
			m_SprButton[3].Reset(Data().SpdButton[0], Data().SpdFont[33]);
			m_SprButton[3].Position(new Vector2(470.0f, 560.0f));

			m_SprButton[5] = new ModeButton(Data());
			// Slot 5 starts the link check of state 1. Its caption is one of two regions of the
			// link texture, picked by language.
			if (Main().IsLangJapanese()) {
				m_SprButton[5].Reset(Data().SpdButton[0], new SpriteData(Data().TexLink,340,  0,510,110));
			} else {
				m_SprButton[5].Reset(Data().SpdButton[0], new SpriteData(Data().TexLink,340,111,510,221));
			}
			m_SprButton[5].Position(new Vector2(170.0f, 560.0f));

			AddChild(m_SprBatch);
			m_SprBatch.Add(m_SprLogo1);
			m_SprBatch.Add(m_SprLogo2);
			m_SprBatch.Add(m_SprButton);

			m_State = 0;
			m_Cnt = 0;

			Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_menu, true);
		}
		
		public override void Destroy()
		{
			RemoveChild(m_SprBatch, true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprLogo1 = null;
			m_SprLogo2 = null;
			m_SprButton = null;
		}
		
		public override void Update(int elapsedtime)
		{
			if (m_State == 0) {
				// m_Cnt only moves from 0 to 1 here; it does not gate the button loop below.
				if (m_Cnt == 0) {
					m_Cnt = 1;
				}
				
				// ボタンチェック
				for (int i = 0; i < m_SprButton.Length; i++) {
					if (m_SprButton[i] == null) {
						continue;
					}
					m_SprButton[i].Update(this);
					
					// 解放
					if (m_SprButton[i].EvtRelease()) {
						// Buttons 0 to 4 play the OK sound and switch scene. Button 5 plays
						// nothing and moves to state 1, where the check starts on the next Update.
						if (i == 0) {
							Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
							SceneManager().NextScene(CalterexTypes.SCENE_MODE);
						} else if (i == 1) {
							Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
							SceneManager().NextScene(CalterexTypes.SCENE_INFOMATION);
						} else if (i == 2) {
							Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
							SceneManager().NextScene(CalterexTypes.SCENE_OPTION);
						} else if (i == 3) {
							Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
							SceneManager().NextScene(CalterexTypes.SCENE_CREDIT);
						} else if (i == 4) {
							Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
							SceneManager().NextScene(CalterexTypes.SCENE_COPYLIGHT);
						} else if (i == 5) {
							m_State = 1;
							m_Cnt = 0;
						}
					}
				}
			} else if (m_State == 1) {
				// アカウントリンク確認
				SceneNetworkConnect     scenenc = null;
				SceneLink               scenelink = null;
				// Step 0 starts the check, step 1 polls it, and step 2 waits for the link
				// sub-scene to end.
				if (m_Cnt == 0) {
					scenenc = InstanceNetworkScene(g);
					scenenc.StartLinkCheck();
					m_Cnt = 1;
				} else if (m_Cnt == 1) {
					scenenc = InstanceNetworkScene(g);
					// A result of 0 means the check is still running and this step repeats next
					// frame. A result of 1 opens the link screen, and any other nonzero value
					// leads to the error dialog of state 2.
					if (scenenc.GetResult() != 0) {
						if (scenenc.GetResult() == 1) {
							ArgLinkCheck  arg = scenenc.GetLinkCheck();
							// アカウントリンク画面に移行
							SceneManager().CallScene(g, CalterexTypes.SCENE_LINK);
							// The sub-scene is fetched after CallScene so it can be filled with
							// the attention text, user id and password from the check result.
							scenelink = (SceneLink)SceneManager().SubScene(CalterexTypes.SCENE_LINK);
							scenelink.IsLinkCheck(true);
							scenelink.Attention(arg.text);
							scenelink.UserID(arg.userid);
							scenelink.Password(arg.password);
							m_Cnt = 2;
						} else {
							m_State = 2;
							m_Cnt = 0;
						}
						// The network scene is closed as soon as any result arrives, on the link
						// path and on the error path alike.
						CloseNetworkScene(g);
					}
				} else if (m_Cnt == 2) {
					scenelink = (SceneLink)SceneManager().SubScene(CalterexTypes.SCENE_LINK);
					// When the link screen reports its end, it is exited and the menu goes back to
					// button polling.
					if (scenelink.IsEnd()) {
						SceneManager().ExitScene(g, CalterexTypes.SCENE_LINK);
						m_State = 0;
						m_Cnt = 0;
					}
				}
			} else if (m_State == 2) {
				// 通信エラー
				DialogConnectError  dialogerror = null;
				switch (m_Cnt) {
					case 0:
						SceneManager().CallScene(g, CalterexTypes.DIALOG_CONNECTERROR);
						m_Cnt = 1;
						break;
					case 1:
						dialogerror = (DialogConnectError)SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);
						// Only a result of 1 closes the dialog and passes on to SceneConnectError;
						// until then this step is polled again each frame.
						if (dialogerror.GetResult() == 1) {
							SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONNECTERROR);
							SceneConnectError(g);
						}
						break;
				}
			}
		}
	}
}
