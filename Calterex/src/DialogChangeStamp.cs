/*
 * Shows a modal overlay for choosing one unlocked stamp of a type, or none, and reports OK or
 * Cancel through Result(). The caller fills Argument() before the first Update, which builds the
 * panel and lays the ids out two to a row, each as a ChangeIcon with its own image, selection mask
 * and hit button. Clicking an unselected stamp or the Reject button changes select through
 * SetIcon, where -1 means no stamp and GetSelectImage supplies a default image. OK sets the result
 * to 1 and Cancel to 2, and Destroy detaches the panel and unloads the ModCache.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	public class DialogChangeStamp : SceneBase
	{
		/// <summary>
		/// Grid cell size; two cells of 270 fill the 540-wide inner view and match the 270 by 75
		/// area each ChangeIcon creates.
		/// </summary>
		private const int UISCRL_WIDTH = 270;
		private const int UISCRL_HEIGHT = 75;

		/// <summary>
		/// select is an index into opens, or -1 for no stamp; type 0 or 1 picks the label, text and
		/// default image.
		/// </summary>
		public class DialogChangeStampArgument
		{
			public int	type;
			public int	select;
			public int[]	opens;
		}
		
		/// <summary>
		/// Image cache used by the dialog and every icon; emptied for this scene in Initialize and
		/// Destroy.
		/// </summary>
		private ModCache m_Mods;
		private SceneBase	m_UIParent;

		// UI

		private Panel			m_UIScene;
		private ImageBox		m_UIBack;
		private ImageBox		m_UILabel;
		private Label			m_UIText;
		private ImageButtonView	m_UIButtonOK;
		private ImageButtonView	m_UIButtonCancel;
		private ImageButtonView	m_UIButtonReject;
		private ScrollPanel		m_UIScrlPanel;
		private ContainerWidget	m_UIScrlInner;

		private ChangeIcon[]	m_UIIcons;
		private ImageBox		m_UIIconCurrent;
		private ImageBox		m_UIIconNext;
		private ImageBox		m_UILblArrow;
		private ImageBox		m_UILblCurrent;
		private ImageBox		m_UILblNext;
		private ImageBox		m_UIWakuCurrent;
		private ImageBox		m_UIWakuNext;

		private DialogChangeStampArgument	m_Argument;
		/// <summary>
		/// 0 while the dialog is open, 1 after OK, 2 after Cancel; Reject never changes it, and
		/// only Initialize resets it.
		/// </summary>
		private int							m_Result;
		/// <summary>
		/// 0 until the panel is built on the first Update, then 1 while the buttons are polled.
		/// </summary>
		private int							m_State;

		// ------------------------------------------------------------
		public DialogChangeStampArgument Argument()
		{
			return m_Argument;
		}

		// ------------------------------------------------------------
		public int Result()
		{
			return m_Result;
		}

		// ------------------------------------------------------------
		public DialogChangeStamp(GameBase game) : base(game)
		{
			m_Argument = new DialogChangeStampArgument();
			m_Mods = new ModCache();
		}

		
		// ------------------------------------------------------------
		public override void Initialize()
		{
			// Lets one instance be shown again: the next Update rebuilds everything from the
			// argument, which is not reset here.
			m_Result = 0;
			m_State = 0;
			m_UIParent = this;
			m_Mods.Unload(m_UIParent);
		}

		// ------------------------------------------------------------
		public override void Destroy()
		{
			// Assumes the panel was built, because m_UIScene is created only in Update and is
			// disposed here without a check.
			Main().GetLayout().RemoveChild(m_UIScene);
			m_UIScene.Dispose();
			m_UIScene = null;
			m_UIBack = null;
			m_UILabel = null;
			m_UIText = null;
			m_UIButtonOK = null;
			m_UIButtonCancel = null;
			m_UIButtonReject = null;
			m_UIScrlPanel = null;
			m_UIScrlInner = null;
			m_UIIcons = null;
			m_UIIconCurrent = null;
			m_UIIconNext = null;
			m_UILblArrow = null;
			m_UILblCurrent = null;
			m_UILblNext = null;
			m_UIWakuCurrent = null;
			m_UIWakuNext = null;
			
			m_Mods.Unload(m_UIParent);
			m_UIParent = null;
		}
		
		// ------------------------------------------------------------
		public override void Update(int elapsedtime)
		{
			if(m_State == 0)
			{
				// Set before building so construction happens once; the state 1 block still runs
				// in this same frame.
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
				// Only types 0 and 1 get a label image.
				if(m_Argument.type == 0)
				{
					m_UILabel.Image = Data().BmpLabel[0];
				}
				else if(m_Argument.type == 1)
				{
					m_UILabel.Image = Data().BmpLabel[1];
				}
				m_UILabel.ImageScaleType = ImageScaleType.AspectInside;

				// text
				m_UIText = PSMUITextView(m_UIScene, LocalScreen.Rect(this, 230.0f, 205.0f, 373.0f, 75.0f));
				// Any type other than 0 gets the second text.
				if(m_Argument.type == 0)
				{
					m_UIText.Text = StringTable.GetString("CHANGE1");
				}
				else
				{
					m_UIText.Text = StringTable.GetString("CHANGE2");
				}
				m_UIText.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
				m_UIText.Font.Size = LocalScreen.FontSize(this, 17);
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
				
				// Placed between OK and Cancel; it only clears the selection and does not end the
				// dialog.
				m_UIButtonReject = new ImageButtonView();
				m_UIButtonReject.Reset(m_UIParent
					, m_UIScene
					, Data().BmpButton[2]
					, Data().BmpButtonMask
					, new Rectangle( 250.0f, 720.0f, 136.0f, 52.0f));
				m_UIButtonReject.TouchActive(true);


				m_UIScrlPanel = PSMUIScrollView(m_UIScene, LocalScreen.Rect(this, 50.0f, 330.0f, 540.0f, 380.0f));
				
				int opens_count = m_Argument.opens.Length;
				// Row count rounded up: 5 ids give 5/2 = 2 full rows plus 1 partial row, so 3 rows
				// and a height of 225.
				int scrl_height = UISCRL_HEIGHT * ((opens_count / 2) + ((opens_count % 2 == 0) ? 0 : 1));
				m_UIScrlInner = PSMUIView(m_UIScrlPanel, LocalScreen.Rect(this, 0.0f, 0.0f, 540.0f, scrl_height));
				m_UIIcons = new ChangeIcon[opens_count];

				for(int loop = 0 ; loop < opens_count ; loop++)
				{
					// Index 3 lands in column 1, row 1, at x 270, y 75.
					float	x = UISCRL_WIDTH * (loop % 2);
					float	y = UISCRL_HEIGHT * (loop / 2);
					m_UIIcons[loop] = new ChangeIcon();
					m_UIIcons[loop].Reset(m_UIParent, m_Mods, m_UIScrlInner, new Vector2(x, y), m_Argument.type, m_Argument.opens[loop]);
					// With select at -1, every mask is hidden.
					m_UIIcons[loop].MaskVisible(loop == m_Argument.select);
					m_UIIcons[loop].SetOnClickListener((sender, e) => OnItemsClick((Button) sender));
				}
				m_UIScrlPanel.PanelWidth = m_UIScrlInner.Width;

				// Each Waku frame is 204 by 44 and sits 2 units up and left of its 200 by 40
				// preview, so it extends 2 units past every edge.
				m_UIWakuCurrent = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 83.0f, 273.0f, 204.0f, 44.0f));
				m_UIWakuCurrent.Image = Data().BmpLabel[12];
				m_UIWakuCurrent.ImageScaleType = ImageScaleType.AspectInside;

				m_UIWakuNext = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 353.0f, 273.0f, 204.0f, 44.0f));
				m_UIWakuNext.Image = Data().BmpLabel[12];
				m_UIWakuNext.ImageScaleType = ImageScaleType.AspectInside;

				m_UIIconCurrent = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 85.0f, 275.0f, 200.0f, 40.0f));
				// Built after the icons, so a valid select shows that stamp and -1 shows the
				// default; an index past the end of opens throws.
				m_UIIconCurrent.Image = GetSelectImage(m_UIParent, m_Argument.select);
				m_UIIconCurrent.ImageScaleType = ImageScaleType.AspectInside;
				
				m_UIIconNext = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 355.0f, 275.0f, 200.0f, 40.0f));
				m_UIIconNext.ImageScaleType = ImageScaleType.AspectInside;

				m_UILblArrow = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 280.0f, 280.0f, 78.0f, 32.0f));
				m_UILblArrow.Image = Data().BmpLabel[8];
				m_UILblArrow.ImageScaleType = ImageScaleType.AspectInside;

				m_UILblCurrent	= PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 220.0f, 235.0f, 78.0f, 32.0f));
				m_UILblCurrent.Image = Data().BmpLabel[6];
				m_UILblCurrent.ImageScaleType = ImageScaleType.AspectInside;

				m_UILblNext	= PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 350.0f, 235.0f, 78.0f, 32.0f));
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
					if(m_UIButtonCancel.OnEvented())
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						m_Result = 2;
					}
				}
				
				if(m_UIButtonReject != null)
				{
					// Checked last, so a Reject in the same frame as OK still clears
					// Argument().select before Update returns.
					if(m_UIButtonReject.OnEvented())
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						SetIcon(-1);
					}
				}
			}
		}

		public void Resume()
		{
		}

		public void Pause()
		{
		}

		/// <summary>
		/// Resolves a selection index to an image: any index from 0 up loads that icon's stamp once
		/// the icons exist, and otherwise type 0 loads id 1, type 1 loads id 401, and other types
		/// get null.
		/// </summary>
		private ImageAsset GetSelectImage(SceneBase scene, int select)
		{
			if(m_UIIcons != null && select >= 0)
			{
				return m_UIIcons[select].GetImage(scene, m_Mods);
			}
			else if(m_Argument.type == 0)
			{
				return m_Mods.LoadChanges(scene, 4, 1);
			}
			else if(m_Argument.type == 1)
			{
				return m_Mods.LoadChanges(scene, 4, 401);
			}
			return null;
		}

		private void SetIcon(int icon)
		{
			// Stored before the guard, so the index is kept even when no icons exist.
			m_Argument.select = icon;
			if(m_UIIcons != null && m_UIParent != null)
			{
				for(int loop = 0 ; loop < m_UIIcons.Length ; loop++)
				{
					bool select = (loop == m_Argument.select);
					m_UIIcons[loop].MaskVisible(select);

					if(select)
					{
						m_UIIconNext.Image = GetSelectImage(m_UIParent, loop);
					}
				}
				// For -1 no icon matches in the loop, so the default preview is set after it.
				if(m_Argument.select == -1)
				{
					m_UIIconNext.Image = GetSelectImage(m_UIParent, -1);
				}
			}
		}
		
		private void OnItemsClick(Button button)
		{
			// Matches the sending button to its icon; clicking the stamp that is already selected
			// is ignored.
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
		/// A cell of its own: a 270 by 75 area holding a 200 by 40 view at 35, 17, with the stamp
		/// image, the mask and a custom-styled hit button stacked on the same rectangle.
		/// </summary>
		private class ChangeIcon
		{
			/// <summary>
			/// Stamp id passed in from opens; GetImage and Resume load the image from it.
			/// </summary>
			private int									id;
			private ContainerWidget						area;
			private	ContainerWidget						view;
			private ImageBox							icon;
			private ImageBox							mask;
			private	Button								collide;
			/// <summary>
			/// Set by SetOnClickListener; the button reads it at click time, so it can be set after
			/// Reset, and a click before that is ignored.
			/// </summary>
			private EventHandler<TouchEventArgs>		collideevent;

			public void Reset(SceneBase scene, ModCache mods, ContainerWidget parent, Vector2 point, int type, int id)
			{
				this.id		= id;
				area		= scene.PSMUIView(parent, LocalScreen.Rect(scene, point.X, point.Y, 270.0f, 75.0f));
				view		= scene.PSMUIView(area, LocalScreen.Rect(scene,  35.0f, 17.0f, 200.0f, 40.0f));
				icon = scene.PSMUIImageView(view, LocalScreen.Rect(scene, 0.0f, 0.0f, 200.0f, 40.0f));
				icon.Image = GetImage(scene, mods);
				icon.ImageScaleType = ImageScaleType.AspectInside;
				mask = scene.PSMUIImageView(view, LocalScreen.Rect(scene, 0.0f, 0.0f, 200.0f, 40.0f));
				mask.Image = scene.Data().BmpStampMask;
				mask.ImageScaleType = ImageScaleType.AspectInside;
				// Starts visible; the dialog hides it on every cell except the selected one right
				// after Reset.
				mask.Visible = true;
				collide = scene.PSMUIButtonView(view, LocalScreen.Rect(scene, 0.0f, 0.0f, 200.0f, 40.0f));
				collide.Style = ButtonStyle.Custom;
				collide.ButtonAction += (sender, e) => {
					if(collideevent != null) { collideevent(sender, e); }
				};
			}

			/// <summary>
			/// Reloads the stamp and mask images into the existing widgets without rebuilding them;
			/// Reset must have run first.
			/// </summary>
			public void Resume(SceneBase scene, ModCache mods)
			{
				icon.Image = GetImage(scene, mods);
				icon.ImageScaleType = ImageScaleType.AspectInside;
				mask.Image = scene.Data().BmpStampMask;
				mask.ImageScaleType = ImageScaleType.AspectInside;
			}

			public void Pause(SceneBase scene)
			{
			}

			public Sce.PlayStation.HighLevel.UI.ImageAsset GetImage(SceneBase scene, ModCache mods)
			{
				// Category 4 with the stamp id, the same category the dialog uses for its default
				// image.
				return mods.LoadChanges(scene, 4, id);
			}
			
			public void MaskVisible(bool flag)
			{
				mask.Visible = flag;
			}
			
			public void SetOnClickListener(EventHandler<TouchEventArgs> l)
			{
				collideevent = l;
			}
			
			public bool IsClickListen(Button b)
			{
				// Compares by reference against the button created in Reset.
				return collide == b;
			}
		}
	}
}
