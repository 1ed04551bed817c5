/*
 * Runs a screen where the user types a user ID and password, hands them to a network sub-scene for
 * data linking, and then shows a success, credentials-rejected or connection-error dialog. Update
 * dispatches on m_State (0 build UI, 1 input, 2 linking, 3 OK, 4 NG, 5 error), and m_Cnt holds the
 * step within the current state; every change of m_State also resets m_Cnt to 0. The owner polls
 * IsEnd and IsLinked to learn when the screen is finished and whether linking succeeded. UserID,
 * Password and Attention must be called after Initialize, which resets them to empty strings, and
 * before the first Update, which copies them into the labels. The interface, enums and R constants
 * that follow are shared declarations for the rest of the program.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	public class SceneLink : SceneBase
	{
		/// <summary>
		/// Holds the logo and button sprites; it is added as a child in Initialize and removed in
		/// Destroy before it is cleared.
		/// </summary>
		private SpriteBatch m_SprBatch;
		private SpriteObjEX[] m_SprLogo;
		private SpriteButton[] m_SprButton;

		private ContainerWidget m_UIScene;
		private ScrollPanel m_UIScrlPanel;
		private ContainerWidget m_UIScrlInner;
		private Sce.PlayStation.HighLevel.UI.Label m_UIUserID;
		private Sce.PlayStation.HighLevel.UI.Label m_UIPassword;
		private Sce.PlayStation.HighLevel.UI.Label m_UIAttention;

		private TextInputDialog m_Input;

		private bool m_End;
		private bool m_Linked;

		/// <summary>
		/// 0 shows the two-button input layout, 1 shows a single button and hides the link button;
		/// see Flush.
		/// </summary>
		private int m_Mode;
		private string m_UserID;
		private string m_Password;
		/// <summary>
		/// These three values are read only once, when UpdateInit builds the labels; later changes
		/// do not reach the screen.
		/// </summary>
		private string m_Attention;

		/// <summary>
		/// Current phase, 0 to 5, as dispatched by Update.
		/// </summary>
		private int m_State;
		/// <summary>
		/// Sub-step inside the current phase; each phase starts at 0.
		/// </summary>
		private int m_Cnt;

		public bool IsEnd()
		{
			return (m_End);
		}

		public bool IsLinked()
		{
			return (m_Linked);
		}

		/// <summary>
		/// True selects mode 0 and false selects mode 1, the opposite mapping to IsLinkCheck. Flush
		/// touches m_SprLogo and m_SprButton, so this needs Initialize to have run.
		/// </summary>
		public void IsDataLink(bool flag)
		{
			m_Mode = (flag == true) ? 0 : 1;
			this.Flush();
		}

		public void IsLinkCheck(bool flag)
		{
			// True selects mode 1 and false selects mode 0; like IsDataLink it relies on the
			// sprites built by Initialize.
			m_Mode = (flag == true) ? 1 : 0;
			this.Flush();
		}

		/// <summary>
		/// Takes effect only if called before the first Update, because UpdateInit copies the value
		/// into the label once; a call before Initialize is overwritten there.
		/// </summary>
		public void UserID(string value)
		{
			m_UserID = value;
		}

		public void Password(string value)
		{
			m_Password = value;
		}

		public void Attention(string value)
		{
			m_Attention = value;
		}

		/// <summary>
		/// All setup happens in Initialize, not here.
		/// </summary>
		public SceneLink(GameBase game) : base(game)
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			m_SprBatch = new SpriteBatch();
			// Logo 2 is placed at logo 1's position; which region of TexLink it shows depends on
			// language and, later, on m_Mode.
			m_SprLogo = new SpriteObjEX[3];
			m_SprButton = new SpriteButton[2];

			m_SprLogo[0] = new SpriteObjEX();
			m_SprLogo[0].Reset(this.Data().TexBoard[6]);
			m_SprLogo[0].Position = new Vector2(320.0f, 480.0f);

			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset(this.Data().SpdLabel[3]);
			m_SprLogo[1].Position = new Vector2(320.0f, 245.0f);

			m_SprLogo[2] = new SpriteObjEX();
			// Same texture choice as the mode 0 branch of Flush, matching the m_Mode of 0 set
			// below.
			if (this.Main().IsLangJapanese() == true)
				{
				m_SprLogo[2].Reset(new SpriteData(this.Data().TexLink, 170, 0, 339, 110));
				}
			else
				{
				m_SprLogo[2].Reset(new SpriteData(this.Data().TexLink, 0, 111, 169, 221));
				}
			m_SprLogo[2].Position = m_SprLogo[1].Position;

			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset(this.Data().SpdButton[2], this.Data().SpdFont[14]);
			m_SprButton[0].Position(new Vector2(510.0f, 726.0f));
			m_SprButton[0].Visible(true);

			m_SprButton[1] = new SpriteButton();
			m_SprButton[1].Reset(this.Data().SpdButton[2], this.Data().SpdFont[15]);
			m_SprButton[1].Position(new Vector2(130.0f, 726.0f));
			m_SprButton[1].Visible(true);

			this.AddChild(m_SprBatch);
			m_SprBatch.Add(m_SprLogo);
			m_SprBatch.Add(m_SprButton);

			// Resets the outcome flags and text so a reused scene starts from the input phase.
			m_End = false;
			m_Linked = false;
			m_Mode = 0;
			m_UserID = "";
			m_Password = "";
			m_Attention = "";

			m_State = 0;
			m_Cnt = 0;
		}

		/// <summary>
		/// Destroy dereferences m_UIScene without a null check, so at least one Update must have
		/// run after Initialize to create it.
		/// </summary>
		public override void Destroy()
		{
			this.RemoveChild(m_SprBatch, true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprLogo = null;
			m_SprButton = null;

			// The UI view is detached from the layout before it is disposed.
			Main().GetLayout().RemoveChild(m_UIScene);
			m_UIScene.Dispose();
			m_UIScene = null;
			m_UIScrlPanel = null;
			m_UIScrlInner = null;

			m_UIUserID = null;
			m_UIPassword = null;
			m_UIAttention = null;

			// The dialog is guarded because it is created only in UpdateInit.
			if (m_Input != null)
				{
				m_Input.Dispose();
				}
			m_Input = null;
		}

		public override void Update(int elapsedtime)
		{
			// Every phase method receives this null object and passes it on to the scene manager
			// and network scene calls.
			object g = null;

			// A state outside 0 to 5 falls through the switch, so nothing updates.
			switch (m_State)
				{
				case 0:
					this.UpdateInit(g, elapsedtime);
					break;
				case 1:
					this.UpdateMain(g, elapsedtime);
					break;
				case 2:
					this.UpdateLink(g, elapsedtime);
					break;
				case 3:
					this.UpdateLinkOK(g, elapsedtime);
					break;
				case 4:
					this.UpdateLinkNG(g, elapsedtime);
					break;
				case 5:
					this.UpdateError(g, elapsedtime);
					break;
				}
		}

		/// <summary>
		/// Rebuilds the logo texture region and button layout for the current m_Mode. In both modes
		/// logo 2 is moved back onto logo 1's position after the reset. Mode 1 gives button 0 a
		/// different image and position and hides button 1, which UpdateMain then ignores because
		/// it checks visibility before acting on a release.
		/// </summary>
		private void Flush()
		{
			if (m_Mode == 0)
				{
				if (this.Main().IsLangJapanese() == true)
					{
					m_SprLogo[2].Reset(new SpriteData(this.Data().TexLink, 170, 0, 339, 110));
					}
				else
					{
					m_SprLogo[2].Reset(new SpriteData(this.Data().TexLink, 0, 111, 169, 221));
					}
				m_SprLogo[2].Position = m_SprLogo[1].Position;

				m_SprButton[0].Reset(this.Data().SpdButton[2], this.Data().SpdFont[14]);
				m_SprButton[0].Position(new Vector2(510.0f, 726.0f));
				m_SprButton[0].Visible(true);
				m_SprButton[1].Visible(true);
				}
			else
				{
				if (this.Main().IsLangJapanese() == true)
					{
					m_SprLogo[2].Reset(new SpriteData(this.Data().TexLink, 0, 0, 169, 110));
					}
				else
					{
					m_SprLogo[2].Reset(new SpriteData(this.Data().TexLink, 170, 111, 339, 221));
					}
				m_SprLogo[2].Position = m_SprLogo[1].Position;

				m_SprButton[0].Reset(this.Data().SpdButton[1]);
				m_SprButton[0].Position(new Vector2(70.0f, 80.0f));
				m_SprButton[0].Reserve(new Vector2(20.0f, 20.0f));
				m_SprButton[0].Visible(true);
				m_SprButton[1].Visible(false);
				}
		}

		private void UpdateInit(object g, int elapsedtime)
		{
			// On the first call the UI is built and m_Cnt ends at 4, so the next Update moves to
			// phase 1.
			if (m_Cnt == 0)
				{
				// Create UI
				{
				m_Cnt = 3;
				m_UIScene = PSMUIView(Game().GetLayout());
				// UserID
				m_UIUserID = PSMUITextView(m_UIScene, LocalScreen.Rect(this, 90.0f, 349.0f, 460.0f, 50.0f));
				m_UIUserID.HorizontalAlignment = HorizontalAlignment.Center;
				m_UIUserID.VerticalAlignment = VerticalAlignment.Middle;
				m_UIUserID.Font.Size = LocalScreen.FontSize(this, 32);
				m_UIUserID.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
				m_UIUserID.Text = m_UserID;
				// Password
				m_UIPassword = PSMUITextView(m_UIScene, LocalScreen.Rect(this, 90.0f, 457.0f, 460.0f, 50.0f));
				m_UIPassword.HorizontalAlignment = HorizontalAlignment.Center;
				m_UIPassword.VerticalAlignment = VerticalAlignment.Middle;
				m_UIPassword.Font.Size = LocalScreen.FontSize(this, 32);
				m_UIPassword.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
				m_UIPassword.Text = m_Password;
				// Scroll panel
				m_UIScrlPanel = PSMUIScrollView(m_UIScene, LocalScreen.Rect(this, 50.0f, 532.0f, 540.0f, 160.0f));
				float size = LocalScreen.FontSize(this, 21);
				// Inner panel
				m_UIScrlInner = PSMUIView(m_UIScrlPanel);
				// Attention
				m_UIAttention = PSMUITextView(m_UIScrlInner);
				m_UIAttention.Text = m_Attention;
				m_UIAttention.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
				m_UIAttention.Font.Size = (int)size;
				m_UIAttention.HorizontalAlignment = HorizontalAlignment.Left;
				m_UIAttention.VerticalAlignment = VerticalAlignment.Top;
				// The attention label sits inside a scroll panel so that long text can be scrolled
				// in the 540 by 160 area.
				m_UIScrlInner.Width = m_UIAttention.Height = m_UIAttention.TextHeight;
				m_UIScrlPanel.PanelWidth = m_UIScrlInner.Width;

				m_Input = new TextInputDialog();
				}
				
				// Update link button
				{
				// The link button starts disabled when either field is empty; with the default
				// empty strings it is disabled until both are filled in.
				bool disab = string.IsNullOrEmpty(m_UIUserID.Text) || string.IsNullOrEmpty(m_UIPassword.Text);
				m_SprButton[1].Disable(disab);
				m_SprButton[1].Update(this);
				}

				m_Cnt = 4;
				}
			else if (m_Cnt == 3)
				{
				// Do nothing..
				}
			else if (m_Cnt == 4)
				{
				m_State = 1;
				m_Cnt = 0;
				}
		}

		private void UpdateMain(object g, int elapsedtime)
		{
			// Step 0 only marks entry; step 1 waits for a touch, step 2 waits on the user ID
			// dialog, step 3 waits on the password dialog.
			if (m_Cnt == 0)
				{
				m_Cnt = 1;
				}

			// Push UI
			if (m_Mode == 0)
				{
				if (m_Cnt == 1)
					{
					if (this.IsTouchTrg())
						{
						Vector2 pos = this.TouchPos();
						// The hit test includes all four edges. A touch at (300, 400) hits neither
						// field, since rect0 ends at y 397 and rect1 starts at y 454; a touch at
						// (90, 347) opens the user ID dialog.
						Rectangle rect0 = new Rectangle(90.0f, 347.0f, 460.0f, 50.0f);
						Rectangle rect1 = new Rectangle(90.0f, 454.0f, 460.0f, 50.0f);
						if ((rect0.X <= pos.X && pos.X <= (rect0.X + rect0.Width)) && (rect0.Y <= pos.Y && pos.Y <= (rect0.Y + rect0.Height)))
							{
							// The dialog is seeded with the current text so that editing starts
							// from what is already shown.
							m_Input.Text = m_UIUserID.Text;
							m_Input.Open();
							m_Cnt = 2;
							}
						else if ((rect1.X <= pos.X && pos.X <= (rect1.X + rect1.Width)) && (rect1.Y <= pos.Y && pos.Y <= (rect1.Y + rect1.Height)))
							{
							m_Input.Text = m_UIPassword.Text;
							m_Input.Open();
							m_Cnt = 3;
							}
						}
					}
				else if (m_Cnt == 2)
					{
					// When the dialog is cancelled the label keeps its old text; either way input
					// returns to step 1.
					if (m_Input.State == CommonDialogState.Finished)
						{
						if (m_Input.Result == CommonDialogResult.OK)
							{
							m_UIUserID.Text = m_Input.Text;
							m_Cnt = 1;
							}
						else
							{
							m_Cnt = 1;
							}
						}
					}
				else if (m_Cnt == 3)
					{
					if (m_Input.State == CommonDialogState.Finished)
						{
						if (m_Input.Result == CommonDialogResult.OK)
							{
							m_UIPassword.Text = m_Input.Text;
							m_Cnt = 1;
							}
						else
							{
							m_Cnt = 1;
							}
						}
					}
				}

			// Click sprite
			for (int i = 0; i < m_SprButton.Length; i++)
				{
				if (m_SprButton[i] == null) continue;

				// The link button's enabled state is recomputed each frame, so filling in both
				// fields enables it without leaving the phase.
				if (i == 1)
					{
					bool disab = string.IsNullOrEmpty(m_UIUserID.Text) || string.IsNullOrEmpty(m_UIPassword.Text);
					m_SprButton[i].Disable(disab);
					}

				m_SprButton[i].Update(this);
				// A release counts only on a visible button, so the hidden link button in mode 1
				// never starts linking.
				if (m_SprButton[i].EvtRelease() && m_SprButton[i].Visible() == true)
					{
					if (i == 0)
						{
						this.Sound().PlaySE(R.raw.se_button_ok);
						// Back ends the screen with m_Linked still false; m_State stays 1.
						m_End = true;
						}
					else if (i == 1)
						{
						this.Sound().PlaySE(R.raw.se_button_ok);
						// Linking starts on the next Update with the current label texts.
						m_State = 2;
						m_Cnt = 0;
						}
					}
				}
		}

		/// <summary>
		/// Step 0 creates the network scene and starts linking with the label texts. Step 1 polls
		/// each frame until the result is nonzero: 1 goes to the OK phase, any other value is split
		/// by typomiss into the NG phase or the error phase.
		/// </summary>
		private void UpdateLink(object g, int elapsedtime)
		{
			SceneNetworkConnect sub = null;

			if (m_Cnt == 0)
				{
				// Create network connect scene
				sub = this.InstanceNetworkScene(g);
				sub.StartDataLinking(m_UIUserID.Text, m_UIPassword.Text);

				m_Cnt = 1;
				}
			else if (m_Cnt == 1)
				{
				// Wait for network connection
				sub = this.InstanceNetworkScene(g);
				// A result of 0 means linking has not finished, so the scene stays open and
				// polling continues.
				if (sub.GetResult() != 0)
					{
					if (sub.GetResult() == 1)
						{
						m_State = 3;
						m_Cnt = 0;
						}
					else
						{
						ArgDatalinking arg = sub.GetDataLinking();
						if (arg.typomiss == true)
							{
							m_State = 4;
							m_Cnt = 0;
							}
						else
							{
							m_State = 5;
							m_Cnt = 0;
							}
						}
					// Close scene
					this.CloseNetworkScene(g);
					}
				}
		}

		private void UpdateLinkOK(object g, int elapsedtime)
		{
			DialogMessage sub = null;

			switch(m_Cnt)
				{
				// Message text and mode are written before CallScene so the dialog shows this
				// string.
				case 0:
					// Set data
					this.Message().text = StringTable.GetString("DATALINK_OK");
					this.Message().mode = 1;
					// Create sub-scene
					this.SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
					m_Cnt = 1;
					break;
				case 1:
					// Wait for sub-screen
					sub = (DialogMessage )this.SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
					// The dialog stays open until it reports a nonzero action.
					if (sub.EvtAction() != 0)
						{
						// Close scene
						this.SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
						// This is the only place m_Linked becomes true, and it is set together
						// with m_End.
						m_End = true;
						m_Linked = true;
						}
					break;
				}
		}

		private void UpdateLinkNG(object g, int elapsedtime)
		{
			DialogMessage sub = null;

			switch(m_Cnt)
				{
				case 0:
					// Set data
					this.Message().text = StringTable.GetString("DATALINK_NG");
					this.Message().mode = 1;
					// Create sub-scene
					this.SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
					m_Cnt = 1;
					break;
				case 1:
					// Wait for sub-screen
					sub = (DialogMessage )this.SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
					if (sub.EvtAction() != 0)
						{
						// Close scene
						this.SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
						// Going back to phase 1 with m_Cnt 0 keeps the typed user ID and password,
						// so the user can correct them and retry.
						m_State = 1;
						m_Cnt = 0;
						}
					break;
				}
		}

		/// <summary>
		/// Waits until the error dialog reports 1, then ends the screen with m_Linked still false;
		/// any other result keeps the dialog open.
		/// </summary>
		private void UpdateError(object g, int elapsedtime)
		{
			DialogConnectError sub = null;

			switch(m_Cnt)
				{
				case 0:
					// Create sub-scene
					this.SceneManager().CallScene(g, CalterexTypes.DIALOG_CONNECTERROR);
					m_Cnt = 1;
					break;
				case 1:
					// Wait for sub-screen
					sub = (DialogConnectError )this.SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);
					if (sub.GetResult() == 1)
						{
						// Close scene
						this.SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONNECTERROR);
						m_End = true;
						}
					break;
				}
		}
	}


	/// <summary>
	/// Playback contract for a loadable sound; Play(bool) takes a looping flag alongside the Loop
	/// property.
	/// </summary>
	internal interface IPlayer
	{
		bool Loop { get; set; }
		float Volume { get; set; }

		void Load(string filename);
		void Unload();

		void Play();
		void Play(bool loop);
		void Stop();
		bool IsPlay();
	}

	/// <summary>
	/// Outcome of a load, with NotExist kept apart from a general failure.
	/// </summary>
	public enum LoadResult
	{
		Success,
		Failed,
		NotExist,
	}

	public enum SaveResult
	{
		Success,
		Failed,
	}

	public static class R
	{

		/// <summary>
		/// The same number appears under different names (bgm_title and jgl_alldelete are both 0,
		/// bgm_result and se_alert are both 3), so a value only has meaning together with the call
		/// it is passed to, such as PlaySE with se_button_ok.
		/// </summary>
		public static class raw
		{
			public const int bgm_title = 0;
			public const int bgm_menu = 1;
			public const int bgm_game = 2;
			public const int bgm_result = 3;
			public const int jgl_alldelete = 0;
			public const int jgl_levelup = 1;
			public const int jgl_start = 2;
			public const int se_alert = 3;
			public const int se_button_ok = 4;
			public const int se_countup = 5;
			public const int se_gauge = 6;
			public const int se_lock = 7;
			public const int se_match1 = 8;
			public const int se_match2 = 9;
			public const int se_match3 = 10;
			public const int se_match4 = 11;
			public const int se_match5 = 12;
			public const int se_match6 = 13;
			public const int se_match7 = 14;
			public const int se_slash = 15;
			public const int se_wk_scream1 = 16;
			public const int se_wk_scream2 = 17;
			public const int se_wk_scream3 = 18;
			public const int se_wk_scream4 = 19;
			public const int se_wk_scream5 = 20;
			public const int se_wk_scream6 = 21;
			public const int se_wk_scream7 = 22;
			public const int se_wk_scream8 = 23;
			public const int se_wk_scream9 = 24;
		}

		/// <summary>
		/// Image file names kept as constants so callers refer to assets by name instead of
		/// repeating string literals.
		/// </summary>
		public static class drawable
		{
			public const string connect01 = "connect01.png";
			public const string connect02 = "connect02.png";
			public const string ball01 = "ball01.png";
			public const string ball02 = "ball02.png";
			public const string ballmask = "ballmask.png";
			public const string bg0001 = "bg0001.png";
			public const string bg0010 = "bg0010.png";
			public const string bg0011 = "bg0011.png";
			public const string blackmat = "blackmat.png";
			public const string block01 = "block01.png";
			public const string block02 = "block02.png";
			public const string block03 = "block03.png";
			public const string block04 = "block04.png";
			public const string block05 = "block05.png";
			public const string block06 = "block06.png";
			public const string block07 = "block07.png";
			public const string block08 = "block08.png";
			public const string block09 = "block09.png";
			public const string board01 = "board01.png";
			public const string board02 = "board02.png";
			public const string board03 = "board03.png";
			public const string board04 = "board04.png";
			public const string board05 = "board05.png";
			public const string board06 = "board06.png";
			public const string board07 = "board07.png";
			public const string board08 = "board08.png";
			public const string board09 = "board09.png";
			public const string board09mask = "board09mask.png";
			public const string board10 = "board10.png";
			public const string board11 = "board11.png";
			public const string board12 = "board12.png";
			public const string board13 = "board13.png";
			public const string board14 = "board14.png";
			public const string brownmat = "brownmat.png";
			public const string effects01 = "effects01.png";
			public const string floor_rogo = "floor_rogo.png";
			public const string hikitugi = "hikitugi.png";
			public const string hzbg0001 = "hzbg0001.png";
			public const string hzbg0002 = "hzbg0002.png";
			public const string hzft1001 = "hzft1001.png";
			public const string hzft1002 = "hzft1002.png";
			public const string hzft1003 = "hzft1003.png";
			public const string hzft1004 = "hzft1004.png";
			public const string hzft1005 = "hzft1005.png";
			public const string hzft1006 = "hzft1006.png";
			public const string hzft1007 = "hzft1007.png";
			public const string hzft1008 = "hzft1008.png";
			public const string hzft1009 = "hzft1009.png";
			public const string hzft1010 = "hzft1010.png";
			public const string hzft1011 = "hzft1011.png";
			public const string hzft1012 = "hzft1012.png";
			public const string hzft1013 = "hzft1013.png";
			public const string hzft2091 = "hzft2091.png";
			public const string hzft2092 = "hzft2092.png";
			public const string hzlo0000 = "hzlo0000.png";
			public const string hzob0001 = "hzob0001.png";
			public const string hzob0002 = "hzob0002.png";
			public const string hzob0003 = "hzob0003.png";
			public const string hzob0017 = "hzob0017.png";
			public const string hzob0032 = "hzob0032.png";
			public const string hzob0032mask = "hzob0032mask.png";
			public const string hzob0034 = "hzob0034.png";
			public const string hzob0035 = "hzob0035.png";
			public const string hzob0036 = "hzob0036.png";
			public const string hzob0037 = "hzob0037.png";
			public const string hzob0038 = "hzob0038.png";
			public const string hzob0034mask = "hzob0034mask.png";
			public const string hzob0041 = "hzob0041.png";
			public const string hzob0041mask = "hzob0041mask.png";
			public const string hzob0091 = "hzob0091.png";
			public const string hzob0092 = "hzob0092.png";
			public const string hzob3001 = "hzob3001.png";
			public const string hzob3002 = "hzob3002.png";
			public const string hzob3031 = "hzob3031.png";
			public const string hzob3032 = "hzob3032.png";
			public const string hzob3033 = "hzob3033.png";
			public const string hzob3034 = "hzob3034.png";
			public const string hzob3050mask = "hzob3050mask.png";
			public const string hzob3051 = "hzob3051.png";
			public const string hzob3052 = "hzob3052.png";
			public const string hzob3053 = "hzob3053.png";
			public const string hzob3054 = "hzob3054.png";
			public const string hzob3055 = "hzob3055.png";
			public const string hzob3071 = "hzob3071.png";
			public const string hzob3072 = "hzob3072.png";
			public const string hzob3073 = "hzob3073.png";
			public const string hzob3035 = "hzob3035.png";
			public const string hzob3036 = "hzob3036.png";
			public const string hzob3037 = "hzob3037.png";
			public const string hzob3093 = "hzob3093.png";
			public const string hzob3093mask = "hzob3093mask.png";
			public const string hzob0045 = "hzob0045.png";
			public const string hzst0000mask = "hzst0000mask.png";
			public const string icon = "icon.png";
			public const string lock00 = "lock00.png";
			public const string osusume = "osusume.png";
			public const string user_input_window = "user_input_window.png";
			public const string wallpaper = "wallpaper.png";
		}
	}
}
