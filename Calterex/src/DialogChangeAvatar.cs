/*
 * Shows a modal overlay where the player picks one of several unlocked avatar parts, and reports
 * OK or Cancel through Result(). The caller fills Argument() with a type, the ids in opens and the
 * index select of the current choice. Initialize resets the state, and the first Update builds the
 * whole panel, laying the ids out as clickable icons three to a row inside a scroll panel.
 * Clicking an icon that is not selected moves select to it and previews it beside the current
 * image, so the choice stays in Argument().select. Destroy detaches the panel and unloads the
 * images cached in the dialog's ModCache.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	public class DialogChangeAvatar : SceneBase
	{
		/// <summary>
		/// Size of one grid cell in the scroll area; three cells of 180 exactly span the 540-wide
		/// inner view.
		/// </summary>
		private const int UISCRL_WIDTH = 180;
		private const int UISCRL_HEIGHT = 190;

		/// <summary>
		/// Input and output of the dialog: type chooses the label and text (0 to 3) and is passed
		/// to every icon, opens holds the ids to show, and select is an index into opens, not an
		/// id.
		/// </summary>
		public class DialogChangeAvatarArgument
		{
			public int	type;
			public int	select;
			public int[]	opens;
		}
		
		/// <summary>
		/// Image cache shared by all icons; it is emptied for this scene in both Initialize and
		/// Destroy.
		/// </summary>
		private ModCache m_Mods;
		/// <summary>
		/// Scene handed to the UI helpers and icons; it is set in Initialize and cleared in
		/// Destroy, after which SetIcon does nothing.
		/// </summary>
		private SceneBase	m_UIParent;

		// UI

		private Panel			m_UIScene;
		private ImageBox		m_UIBack;
		private ImageBox		m_UILabel;
		private Label			m_UIText;
		private ImageButtonView	m_UIButtonOK;
		private ImageButtonView	m_UIButtonCancel;
		private ScrollPanel		m_UIScrlPanel;
		private ContainerWidget	m_UIScrlInner;

		private ChangeIcon[]	m_UIIcons;
		private ImageBox		m_UIIconCurrent;
		private ImageBox		m_UIIconNext;
		private ImageBox		m_UILblArrow;
		private ImageBox		m_UILblCurrent;
		private ImageBox		m_UILblNext;

		private DialogChangeAvatarArgument	m_Argument;
		/// <summary>
		/// 0 while the dialog is open, 1 after OK, 2 after Cancel; pressing never clears it, so it
		/// keeps its value until Initialize.
		/// </summary>
		private int							m_Result;
		/// <summary>
		/// 0 means the panel has not been built yet; 1 means it is built and the buttons are
		/// polled.
		/// </summary>
		private int							m_State;

		// ------------------------------------------------------------
		public DialogChangeAvatarArgument Argument()
		{
			return m_Argument;
		}

		// ------------------------------------------------------------
		public int Result()
		{
			return m_Result;
		}

		// ------------------------------------------------------------
		public DialogChangeAvatar(GameBase game) : base(game)
		{
			// The argument exists from construction, so a caller can fill it before Initialize,
			// which leaves it untouched.
			m_Argument = new DialogChangeAvatarArgument();
			m_Mods = new ModCache();
		}

		
		// ------------------------------------------------------------
		public override void Initialize()
		{
			// Resetting the result and state lets the same instance be shown again: the next
			// Update rebuilds the panel from the current argument.
			m_Result = 0;
			m_State = 0;
			m_UIParent = this;
			m_Mods.Unload(m_UIParent);
		}

		// ------------------------------------------------------------
		public override void Destroy()
		{
			// Expects Update to have run at least once, since m_UIScene is only created there and
			// is disposed here without a check.
			Main().GetLayout().RemoveChild(m_UIScene);
			m_UIScene.Dispose();
			m_UIScene = null;
			m_UIBack = null;
			m_UILabel = null;
			m_UIButtonOK = null;
			m_UIButtonCancel = null;
			m_UIScrlPanel = null;
			m_UIScrlInner = null;
			m_UIIcons = null;
			m_UIIconCurrent = null;
			m_UIIconNext = null;
			m_UILblArrow = null;
			m_UILblCurrent = null;
			m_UILblNext = null;

			m_Mods.Unload(m_UIParent);
			m_UIParent = null;
		}
		
		// ------------------------------------------------------------
		public override void Update(int elapsedtime)
		{
			if(m_State == 0)
			{
				// State moves to 1 first so the build runs once; the state 1 block below still
				// runs in this same frame.
				m_State = 1;
				
				// UI

				// basic
				m_UIScene	= PSMUIView(Game().GetLayout());
				m_UIScene.BackgroundColor = new UIColor(0.0f, 0.0f, 0.0f, 0.75f);

				// board
				m_UIBack = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 39.0f, 179.0f, 562.0f, 602.0f));
				m_UIBack.Image = Data().BmpBoard2;
				m_UIBack.ImageScaleType = ImageScaleType.AspectInside;

				// label
				m_UILabel	= PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 60.0f, 200.0f, 160.0f, 60.0f));
				// Types 0 to 3 use label images 2 to 5; any other type leaves the label without an
				// image.
				if(m_Argument.type == 0)
				{
					m_UILabel.Image = Data().BmpLabel[2];
				}
				else if(m_Argument.type == 1)
				{
					m_UILabel.Image = Data().BmpLabel[3];
				}
				else if(m_Argument.type == 2)
				{
					m_UILabel.Image = Data().BmpLabel[4];
				}
				else if(m_Argument.type == 3)
				{
					m_UILabel.Image = Data().BmpLabel[5];
				}
				m_UILabel.ImageScaleType = ImageScaleType.AspectInside;

				// text
				m_UIText = PSMUITextView(m_UIScene, LocalScreen.Rect(this, 55.0f, 265.0f, 303.0f, 75.0f));
				// Texts follow the same type order; any other type sets no text.
				if(m_Argument.type == 0)
				{
					m_UIText.Text = StringTable.GetString("CHANGE3");
				}
				else if(m_Argument.type == 1)
				{
					m_UIText.Text = StringTable.GetString("CHANGE4");
				}
				else if(m_Argument.type == 2)
				{
					m_UIText.Text = StringTable.GetString("CHANGE5");
				}
				else if(m_Argument.type == 3)
				{
					m_UIText.Text = StringTable.GetString("CHANGE6");
				}
				m_UIText.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
				m_UIText.Font.Size = LocalScreen.FontSize(this, 18);
				m_UIText.HorizontalAlignment = HorizontalAlignment.Left;
				m_UIText.VerticalAlignment = VerticalAlignment.Top;

				m_UIButtonOK = new ImageButtonView();
				m_UIButtonOK.Reset(m_UIParent
					, m_UIScene
					, Data().BmpButton[1]
					, Data().BmpButtonMask
					, new Rectangle(  60.0f, 720.0f, 136.0f, 52.0f));
				m_UIButtonOK.TouchActive(true);

				m_UIButtonCancel = new ImageButtonView();
				m_UIButtonCancel.Reset(m_UIParent
					, m_UIScene
					, Data().BmpButton[3]
					, Data().BmpButtonMask
					, new Rectangle( 440.0f, 720.0f, 136.0f, 52.0f));
				m_UIButtonCancel.TouchActive(true);


				m_UIScrlPanel = PSMUIScrollView(m_UIScene, LocalScreen.Rect(this, 50.0f, 330.0f, 540.0f, 380.0f));
				
				int opens_count = m_Argument.opens.Length;
				// Row count rounded up: 7 ids give 7/3 = 2 full rows plus 1 partial row, so 3 rows
				// and a height of 570.
				int scrl_height = UISCRL_HEIGHT * ((opens_count / 3) + ((opens_count % 3 == 0) ? 0 : 1));
				m_UIScrlInner = PSMUIView(m_UIScrlPanel, LocalScreen.Rect(this, 0.0f, 0.0f, 540.0f, scrl_height));
				m_UIIcons = new ChangeIcon[opens_count];

				for(int loop = 0 ; loop < opens_count ; loop++)
				{
					// Index 4 lands in column 1, row 1, at x 180, y 190.
					float	x = UISCRL_WIDTH * (loop % 3);
					float	y = UISCRL_HEIGHT * (loop / 3);
					m_UIIcons[loop] = new ChangeIcon();
					m_UIIcons[loop].Reset(m_UIParent, m_Mods, m_UIScrlInner, new Vector2(x, y), m_Argument.type, m_Argument.opens[loop]);
					// Only the icon at index select shows its mask, marking the current choice.
					m_UIIcons[loop].MaskVisible(loop == m_Argument.select);
					m_UIIcons[loop].SetOnClickListener((sender, e) => OnItemsClick((Button) sender));
				}
				m_UIScrlPanel.PanelWidth = m_UIScrlInner.Width;

				m_UIIconCurrent = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 280.0f, 220.0f, 96.0f, 96.0f));
				// Reads m_UIIcons[select], so select must be a valid index into opens when the
				// dialog opens; the next preview stays empty until a click.
				m_UIIconCurrent.Image = m_UIIcons[m_Argument.select].GetImage(m_UIParent,m_Mods);
				m_UIIconCurrent.ImageScaleType = ImageScaleType.AspectInside;
				
				m_UIIconNext = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 450.0f, 220.0f, 96.0f, 96.0f));
				m_UIIconNext.ImageScaleType = ImageScaleType.AspectInside;

				m_UILblArrow = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 375.0f, 250.0f, 78.0f, 32.0f));
				m_UILblArrow.Image = Data().BmpLabel[8];
				m_UILblArrow.ImageScaleType = ImageScaleType.AspectInside;

				m_UILblCurrent	= PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 290.0f, 186.0f, 78.0f, 32.0f));
				m_UILblCurrent.Image = Data().BmpLabel[6];
				m_UILblCurrent.ImageScaleType = ImageScaleType.AspectInside;

				m_UILblNext	= PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 460.0f, 186.0f, 78.0f, 32.0f));
				m_UILblNext.Image = Data().BmpLabel[7];
				m_UILblNext.ImageScaleType = ImageScaleType.AspectInside;
			}
			
			if(m_State == 1)
			{
				if(m_UIButtonOK != null)
				{
					if(m_UIButtonOK.OnEvented())
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						m_Result = 1;
					}
				}
				
				if(m_UIButtonCancel != null)
				{
					// Cancel is checked after OK, so if both report an event in the same frame the
					// result ends as 2.
					if(m_UIButtonCancel.OnEvented())
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						m_Result = 2;
					}
				}
			}
		}

		private void SetIcon(int icon)
		{
			// The index is stored before the guard, so it is kept even when no icons exist.
			m_Argument.select = icon;
			if(m_UIIcons != null && m_UIParent != null)
			{
				for(int loop = 0 ; loop < m_UIIcons.Length ; loop++)
				{
					bool select = (loop == m_Argument.select);
					m_UIIcons[loop].MaskVisible(select);

					if(select)
					{
						// The preview shows the newly picked icon, while the current image keeps
						// the choice the dialog opened with.
						m_UIIconNext.Image = m_UIIcons[loop].GetImage(m_UIParent, m_Mods);
					}
				}
			}
		}
		
		private void OnItemsClick(Button button)
		{
			// Finds the icon whose button sent the click; clicking the icon that is already
			// selected changes nothing.
			for(int loop = 0 ; loop < m_UIIcons.Length ; loop++)
			{
				if(m_UIIcons[loop].IsClickListen(button) && loop != m_Argument.select)
				{
					SetIcon(loop);
					return;
				}
			}
		}
		
		/// <summary>
		/// Gives each icon its own 180 by 190 cell at its grid point and places the base icon at
		/// offset 24, 9 inside that cell.
		/// </summary>
		private class ChangeIcon : AvatarIcon
		{
			private ContainerWidget area;
			
			public override void Reset(SceneBase scene, ModCache mods, ContainerWidget parent, Vector2 point, int type, int id)
			{
				area	= scene.PSMUIView(parent, LocalScreen.Rect(scene, point.X, point.Y, 180.0f, 190.0f));
				base.Reset(scene, mods, area, new Vector2(24.0f, 9.0f), type, id);
			}
		}
	}
}
