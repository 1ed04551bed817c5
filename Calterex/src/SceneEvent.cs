/*
 * Shows an event screen: the event list comes from the network, and UI widgets and rank digits are
 * built from it. Update runs a state machine on m_State: 0 fetches and builds, 1 handles the
 * buttons, 2 shows a connect-error dialog. m_Cnt counts steps within the current state and is set
 * back to 0 whenever m_State changes, so each state starts at its first step. Initialize creates
 * only sprites; the UI widget tree exists only after the list arrives, so Destroy removes it only
 * when m_UIScene is set. m_Mods supplies icons and images for the widgets and is unloaded with
 * m_UIParent in both Initialize and Destroy.
 */
namespace Calterex
{
	public class SceneEvent : SceneBase
	{
		/// <summary>
		/// Created once in the constructor and kept across Initialize and Destroy; each load and
		/// unload passes m_UIParent.
		/// </summary>
		private ModCache m_Mods;

		private SpriteBatch m_SprBatch;
		private SpriteObjEX[] m_SprLogo;
		private SpriteButton[] m_SprButton;
		private SpriteObjEX[] m_SprWeekRank;
		private SpriteObjEX[] m_SprMonthRank;

		/// <summary>
		/// Set to this in Initialize and cleared in Destroy only after the final m_Mods.Unload,
		/// which still needs it.
		/// </summary>
		private SceneBase m_UIParent;
		/// <summary>
		/// Root of the widget tree, placed under the game layout in UpdateInit step 2; it is null
		/// before then.
		/// </summary>
		private Sce.PlayStation.HighLevel.UI.ContainerWidget m_UIScene;
		private Sce.PlayStation.HighLevel.UI.ContainerWidget m_UIPanel1;
		private Sce.PlayStation.HighLevel.UI.ImageBox m_UIBoard1;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd1Time;
		private Sce.PlayStation.HighLevel.UI.ImageBox m_UIBd1Icon;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd1Nyusyou;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd1Name;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd1Series;
		private Sce.PlayStation.HighLevel.UI.ContainerWidget m_UIScrlPanel;
		private Sce.PlayStation.HighLevel.UI.ContainerWidget m_UIScrlInner;
		private Sce.PlayStation.HighLevel.UI.ImageBox m_UIBoard2;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd2Time;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd2Name1;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd2Name2;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd2Name3;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd2Nyusyou1;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd2Nyusyou2;
		private Sce.PlayStation.HighLevel.UI.Label m_UIBd2Nyusyou3;
		private Sce.PlayStation.HighLevel.UI.ImageBox m_UIBd2Icon1;
		private Sce.PlayStation.HighLevel.UI.ImageBox m_UIBd2Icon2;
		private Sce.PlayStation.HighLevel.UI.ImageBox m_UIBd2Icon3;
		
		/// <summary>
		/// Filled only when the network result is 1; step 2 of UpdateInit reads it and needs it
		/// non-null.
		/// </summary>
		private ArgEventList m_EventList;
	
		/// <summary>
		/// m_State picks the Update handler; m_Cnt is the step within that handler.
		/// </summary>
		private int m_State;
		private int m_Cnt;

		private object g;
		public SceneEvent(GameBase game) : base(game)
		{
			m_Mods = new ModCache();
			g = null;
		}

		public override void Initialize()
		{
			//UI
			InstanceBackGround(g);
			InstanceLabo(g);

			m_SprBatch = new SpriteBatch();
			m_SprLogo = new SpriteObjEX[6];
			m_SprButton = new SpriteButton[3];
			m_SprWeekRank = new SpriteObjEX[7];
			m_SprMonthRank = new SpriteObjEX[7];

			m_SprLogo[0] = new SpriteObjEX();
			m_SprLogo[0].Reset(Data().SpdLabel[1]);
			m_SprLogo[0].Position = new Sce.PlayStation.Core.Vector2(320, 50);
			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset(Data().SpdFont[43]);
			m_SprLogo[1].Position = m_SprLogo[0].Position;
			
			m_SprLogo[2] = new SpriteObjEX();
			m_SprLogo[2].Reset(Data().SpdBoard[1]);
			// Height cut to 200 with a top-left origin, so the board spans Y 200 to 400 under the
			// 200-high weekly widget panel at Y 201.
			m_SprLogo[2].Source = new Sce.PlayStation.Core.Rectangle(m_SprLogo[2].Source.X, m_SprLogo[2].Source.Y, m_SprLogo[2].Source.Width, 200);
			m_SprLogo[2].Origin = new Sce.PlayStation.Core.Vector2(0, 0);
			m_SprLogo[2].Position = new Sce.PlayStation.Core.Vector2(20, 200);
			m_SprLogo[3] = new SpriteObjEX();
			m_SprLogo[3].Reset(Data().SpdBoard[2]);			
			// Header sprite sits 300 right of and 18 above the board corner, at (320, 182).
			m_SprLogo[3].Position = new Sce.PlayStation.Core.Vector2(m_SprLogo[2].Position.X + 300, m_SprLogo[2].Position.Y - 18);
			
			m_SprLogo[4] = new SpriteObjEX();
			m_SprLogo[4].Reset(Data().SpdBoard[1]);
			// Same board image cut to 288 rows, spanning Y 500 to 788 under the 289-high monthly
			// panel at Y 501.
			m_SprLogo[4].Source = new Sce.PlayStation.Core.Rectangle(m_SprLogo[4].Source.X, m_SprLogo[4].Source.Y, m_SprLogo[4].Source.Width, 288);
			m_SprLogo[4].Origin = new Sce.PlayStation.Core.Vector2(0, 0);
			m_SprLogo[4].Position = new Sce.PlayStation.Core.Vector2(20, 500);
			m_SprLogo[5] = new SpriteObjEX();
			m_SprLogo[5].Reset(Data().SpdBoard[3]);			
			m_SprLogo[5].Position = new Sce.PlayStation.Core.Vector2(m_SprLogo[4].Position.X + 300, m_SprLogo[4].Position.Y - 18);

			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset(Data().SpdButton[1]);
			m_SprButton[0].Position(new Sce.PlayStation.Core.Vector2(70, 80));
			m_SprButton[0].Reserve(new Sce.PlayStation.Core.Vector2(20, 20));
			m_SprButton[1] = new SpriteButton();
			// Buttons 1 and 2 use the same images and differ only by position; UpdateMain tells
			// them apart by index.
			m_SprButton[1].Reset(Data().SpdButton[2], Data().SpdFont[47]);
			m_SprButton[1].Position(new Sce.PlayStation.Core.Vector2(560, 130));
			m_SprButton[2] = new SpriteButton();
			m_SprButton[2].Reset(Data().SpdButton[2], Data().SpdFont[47]);
			m_SprButton[2].Position(new Sce.PlayStation.Core.Vector2(560, 430));

			// Rank digit sprites start empty; BuildScoreSpriteLEFT fills them once the event list
			// is known.
			for (int i=0; i < 7; i++)
			{
				m_SprWeekRank[i] = new SpriteObjEX();
				m_SprMonthRank[i] = new SpriteObjEX();
			}

			AddChild(m_SprBatch);
			m_SprBatch.Add(m_SprLogo);
			m_SprBatch.Add(m_SprButton);
			m_SprBatch.Add(m_SprWeekRank);
			m_SprBatch.Add(m_SprMonthRank);

			// Each visit starts a fresh fetch from state 0, step 0.
			m_EventList = null;
			m_State = 0;
			m_Cnt = 0;

			m_UIParent = this;
			// Runs the cache Unload before any load of this visit; Destroy repeats it for what
			// this visit loaded.
			m_Mods.Unload(m_UIParent);

			Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_menu, true);
		}

		public override void Destroy()
		{
			RemoveChild(m_SprBatch, true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprLogo = null;
			m_SprButton = null;
			m_SprWeekRank = null;
			m_SprMonthRank = null;

			//UI
			if (m_UIScene != null)
			{
				// Only the root is detached and disposed; the child fields below are just dropped
				// as references.
				Main().GetLayout().RemoveChild(m_UIScene);
				m_UIScene.Dispose();
			}
			m_UIScene = null;
			m_UIPanel1 = null;
			m_UIBoard1 = null;
			m_UIBd1Time = null;
			m_UIBd1Icon = null;
			m_UIBd1Nyusyou = null;
			m_UIBd1Name = null;
			m_UIBd1Series = null;
			m_UIScrlPanel = null;
			m_UIScrlInner = null;
			m_UIBoard2 = null;
			m_UIBd2Time = null;
			m_UIBd2Name1 = null;
			m_UIBd2Name2 = null;
			m_UIBd2Name3 = null;
			m_UIBd2Nyusyou1 = null;
			m_UIBd2Nyusyou2 = null;
			m_UIBd2Nyusyou3 = null;
			m_UIBd2Icon1 = null;
			m_UIBd2Icon2 = null;
			m_UIBd2Icon3 = null;

			m_Mods.Unload(m_UIParent);
			m_UIParent = null;
		}

		public override void Update(int elapsedtime)
		{
			// Any other m_State value makes Update do nothing.
			switch (m_State)
			{
				case 0:
					UpdateInit(g, elapsedtime);
					break;
				case 1:
					UpdateMain(g, elapsedtime);
					break;
				case 2:
					UpdateError(g, elapsedtime);
					break;
			}
		}
		public void UpdateInit(object g, int elapsedtime)
		{
			// Steps: 0 starts the request, 1 polls it, 2 builds the UI, 3 does nothing, 4 switches
			// to the main state.
			SceneNetworkConnect scene = null;
			if (m_Cnt == 0)
			{
				// The network scene is fetched again at step 1, but StartEventList is called only
				// here, once.
				scene = InstanceNetworkScene(g);
				scene.StartEventList();
				m_Cnt = 1;
			}
			else if (m_Cnt == 1)
			{
				scene = InstanceNetworkScene(g);
				// Result 0 means still waiting, so step 1 repeats each update; 1 keeps the list,
				// and any other value goes to the error state with m_Cnt at 0. Both outcomes close
				// the network scene.
				if (scene.GetResult() != 0)
				{
					if (scene.GetResult() == 1)
					{
						m_EventList = scene.GetEventList();
						m_Cnt = 2;
					}
					else
					{
						m_EventList = null;
						m_State = 2;
						m_Cnt = 0;
					}

					CloseNetworkScene(g);
				}
			}
			else if (m_Cnt == 2)
			{
				// m_Cnt holds 3 while the build runs; if anything below throws, later updates land
				// in step 3, which returns without acting.
				m_Cnt = 3;

				// Each table maps an id to a name and is loaded every time a list arrives.
				System.Collections.Generic.Dictionary<int, string> kabunames = Data().Mods.LoadString(Game(), Server.STRINGS_KABUNAME);
				System.Collections.Generic.Dictionary<int, string> avatarnames = Data().Mods.LoadString(Game(), Server.STRINGS_AVATARNAME);
				System.Collections.Generic.Dictionary<int, string> avatarseries = Data().Mods.LoadString(Game(), Server.STRINGS_AVATARSERIES);
				System.Collections.Generic.Dictionary<int, string> stampnames = Data().Mods.LoadString(Game(), Server.STRINGS_STAMPNAME);
				System.Collections.Generic.Dictionary<int, string> stampseries = Data().Mods.LoadString(Game(), Server.STRINGS_STAMPSERIES);
				System.Collections.Generic.Dictionary<int, string> itemnames = Data().Mods.LoadString(Game(), Server.STRINGS_ITEMNAME);

				// Every rectangle below goes through LocalScreen.Rect with this scene and is
				// relative to its parent widget.
				m_UIScene = PSMUIView(Game().GetLayout());

				m_UIPanel1 = PSMUIView(m_UIScene, LocalScreen.Rect(this, 21, 201, 599, 200));
					m_UIBoard1 = PSMUIImageView(m_UIPanel1, LocalScreen.Rect(this, 0, 0, 599, 200));
					m_UIBoard1.Image = Data().BmpBoard3;
					m_UIBoard1.ImageScaleType = Sce.PlayStation.HighLevel.UI.ImageScaleType.Stretch;
					// Start and end become one label, such as start text + " - " + end text.
					string bdtxt_ws = Server.ToDate(m_EventList.wkstart);
					string bdtxt_we = Server.ToDate(m_EventList.wkend);
					m_UIBd1Time = PSMUITextView(m_UIPanel1, LocalScreen.Rect(this, 114, 24, 350, 40));
					m_UIBd1Time.Text = bdtxt_ws + " - " + bdtxt_we;
					m_UIBd1Time.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd1Time.Font.Size = LocalScreen.FontSize(this, 22);
					m_UIBd1Time.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
					m_UIBd1Time.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					// The icon comes from the item kind and id together.
					Sce.PlayStation.HighLevel.UI.ImageAsset asset_w = m_Mods.LoadIcon(m_UIParent, m_EventList.wkitemkind, m_EventList.wkitemid);
					m_UIBd1Icon = PSMUIImageView(m_UIPanel1, LocalScreen.Rect(this, 20, 89, 96, 96));
					m_UIBd1Icon.Image = asset_w;
					m_UIBd1Icon.ImageScaleType = Sce.PlayStation.HighLevel.UI.ImageScaleType.Stretch;
					// Concatenating with an empty string turns the value into its text form.
					string kamei_w = "" + m_EventList.wktarget;
					m_UIBd1Nyusyou = PSMUITextView(m_UIPanel1, LocalScreen.Rect(this, 214, 58, 100, 40));
					m_UIBd1Nyusyou.Text = kamei_w;
					m_UIBd1Nyusyou.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd1Nyusyou.Font.Size = LocalScreen.FontSize(this, 24);
					m_UIBd1Nyusyou.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
					m_UIBd1Nyusyou.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					int item_kind_w = m_EventList.wkitemkind;
					int item_id_w = m_EventList.wkitemid;
					int item_ser_w = m_EventList.wkitemseries;
					string item_name_w = "";
					// Item kind selects the name table: 1 item, 2 kabu icon, 3 avatar, 4 stamp;
					// any other kind, or a missing id, leaves the name empty.
					if (item_kind_w == 1)
					{
						if (itemnames.ContainsKey(item_id_w))
							item_name_w = itemnames[item_id_w];
					}
					else if (item_kind_w == 2)
					{
						if (kabunames.ContainsKey(item_id_w))
							item_name_w = kabunames[item_id_w];
					}
					else if (item_kind_w == 3)
					{
						if (avatarnames.ContainsKey(item_id_w))
							item_name_w = avatarnames[item_id_w];
					}
					else if (item_kind_w == 4)
					{
						if (stampnames.ContainsKey(item_id_w))
							item_name_w = stampnames[item_id_w];
					}
					m_UIBd1Name = PSMUITextView(m_UIPanel1, LocalScreen.Rect(this, 169, 97, 400, 40));
					m_UIBd1Name.Text = item_name_w;
					m_UIBd1Name.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd1Name.Font.Size = LocalScreen.FontSize(this, 30);
					m_UIBd1Name.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
					m_UIBd1Name.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					// A series label exists only for kinds 3 and 4; for other kinds m_UIBd1Series
					// stays null.
					if (item_kind_w == 3 || item_kind_w == 4)
					{
						string item_series_w = "";
						if (item_kind_w == 3)
						{
							if (avatarseries.ContainsKey(item_ser_w))
								item_series_w = avatarseries[item_ser_w];
						}
						else
						{
							if (stampseries.ContainsKey(item_ser_w))
								item_series_w = stampseries[item_ser_w];
						}
						m_UIBd1Series = PSMUITextView(m_UIPanel1, LocalScreen.Rect(this, 129, 136, 240, 40));
						m_UIBd1Series.Text = item_series_w;
						m_UIBd1Series.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
						m_UIBd1Series.Font.Size = LocalScreen.FontSize(this, 23);
						m_UIBd1Series.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
						m_UIBd1Series.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					}

				m_UIScrlPanel = PSMUIView(m_UIScene, LocalScreen.Rect(this, 21, 501, 599, 289));

				// The monthly board sits in an inner container the same size as its 599×289 outer
				// panel, so all its widgets are children of m_UIScrlInner.
				m_UIScrlInner = PSMUIView(m_UIScrlPanel, LocalScreen.Rect(this, 0, 0, 599, 289));
					m_UIBoard2 = PSMUIImageView(m_UIScrlInner, LocalScreen.Rect(this, 0, 0, 599, 289));
					m_UIBoard2.Image = Data().BmpBoard4;
					m_UIBoard2.ImageScaleType = Sce.PlayStation.HighLevel.UI.ImageScaleType.Stretch;
					string bdtxt_ms = Server.ToDate(m_EventList.mtstart);
					string bdtxt_me = Server.ToDate(m_EventList.mtend);
					m_UIBd2Time = PSMUITextView(m_UIScrlInner, LocalScreen.Rect(this, 110, 22, 350, 40));
					m_UIBd2Time.Text = bdtxt_ms + " - " + bdtxt_me;
					m_UIBd2Time.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd2Time.Font.Size = LocalScreen.FontSize(this, 24);
					m_UIBd2Time.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
					m_UIBd2Time.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					// As with the weekly lookups, an unknown mtitemseries leaves the name empty.
					string seriesname = "";
					if (avatarseries.ContainsKey(m_EventList.mtitemseries))
						seriesname = avatarseries[m_EventList.mtitemseries];
					m_UIBd2Name1 = PSMUITextView(m_UIScrlInner, LocalScreen.Rect(this, 210, 201, 390, 40));
					// The three lines use different StringTable keys but pass the same series
					// name.
					m_UIBd2Name1.Text = StringTable.GetString("EVENTGET1", seriesname);
					m_UIBd2Name1.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd2Name1.Font.Size = LocalScreen.FontSize(this, 24);
					m_UIBd2Name1.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Left;
					m_UIBd2Name1.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					m_UIBd2Name2 = PSMUITextView(m_UIScrlInner, LocalScreen.Rect(this, 210, 228, 390, 40));
					m_UIBd2Name2.Text = StringTable.GetString("EVENTGET2", seriesname);
					m_UIBd2Name2.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd2Name2.Font.Size = LocalScreen.FontSize(this, 20);
					m_UIBd2Name2.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Left;
					m_UIBd2Name2.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					m_UIBd2Name3 = PSMUITextView(m_UIScrlInner, LocalScreen.Rect(this, 210, 253, 390, 40));
					m_UIBd2Name3.Text = StringTable.GetString("EVENTGET3", seriesname);
					m_UIBd2Name3.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd2Name3.Font.Size = LocalScreen.FontSize(this, 20);
					m_UIBd2Name3.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Left;
					m_UIBd2Name3.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					string kamei1_m = "" + m_EventList.mttarget1;
					m_UIBd2Nyusyou1 = PSMUITextView(m_UIScrlInner, LocalScreen.Rect(this, 25, 201, 100, 40));
					m_UIBd2Nyusyou1.Text = kamei1_m;
					m_UIBd2Nyusyou1.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd2Nyusyou1.Font.Size = LocalScreen.FontSize(this, 24);
					m_UIBd2Nyusyou1.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Right;
					m_UIBd2Nyusyou1.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					string kamei2_m = "" + m_EventList.mttarget2;
					m_UIBd2Nyusyou2 = PSMUITextView(m_UIScrlInner, LocalScreen.Rect(this, 25, 228, 100, 40));
					m_UIBd2Nyusyou2.Text = kamei2_m;
					m_UIBd2Nyusyou2.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd2Nyusyou2.Font.Size = LocalScreen.FontSize(this, 20);
					m_UIBd2Nyusyou2.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Right;
					m_UIBd2Nyusyou2.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					string kamei3_m = "" + m_EventList.mttarget3;
					m_UIBd2Nyusyou3 = PSMUITextView(m_UIScrlInner, LocalScreen.Rect(this, 25, 253, 100, 40));
					m_UIBd2Nyusyou3.Text = kamei3_m;
					m_UIBd2Nyusyou3.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(0, 0, 0, 1);
					m_UIBd2Nyusyou3.Font.Size = LocalScreen.FontSize(this, 20);
					m_UIBd2Nyusyou3.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Right;
					m_UIBd2Nyusyou3.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
					// All three images are loaded with kind 3; they are created in the order 1, 3,
					// 2, and icons 1 and 3 share the corner (62, 88), with 3 the smaller box.
					Sce.PlayStation.HighLevel.UI.ImageAsset asset_m1 = m_Mods.LoadImage(m_UIParent, 3, m_EventList.mtitem1);
					m_UIBd2Icon1 = PSMUIImageView(m_UIScrlInner, LocalScreen.Rect(this, 62, 88, 449, 113));
					m_UIBd2Icon1.Image = asset_m1;
					m_UIBd2Icon1.ImageScaleType = Sce.PlayStation.HighLevel.UI.ImageScaleType.Stretch;
					Sce.PlayStation.HighLevel.UI.ImageAsset asset_m3 = m_Mods.LoadImage(m_UIParent, 3, m_EventList.mtitem3);
					m_UIBd2Icon3 = PSMUIImageView(m_UIScrlInner, LocalScreen.Rect(this, 62, 88, 181, 103));
					m_UIBd2Icon3.Image = asset_m3;
					m_UIBd2Icon3.ImageScaleType = Sce.PlayStation.HighLevel.UI.ImageScaleType.Stretch;
					Sce.PlayStation.HighLevel.UI.ImageAsset asset_m2 = m_Mods.LoadImage(m_UIParent, 3, m_EventList.mtitem2);
					m_UIBd2Icon2 = PSMUIImageView(m_UIScrlInner, LocalScreen.Rect(this, 201, 150, 310, 51));
					m_UIBd2Icon2.Image = asset_m2;
					m_UIBd2Icon2.ImageScaleType = Sce.PlayStation.HighLevel.UI.ImageScaleType.Stretch;

				// Clamped so the rank fits seven digit sprites: 12345678 is shown as 9999999. The
				// two rows sit 300 apart, like the two boards.
				int week = System.Math.Min(m_EventList.wkrank, 9999999);
				BuildScoreSpriteLEFT(460, 168, m_SprWeekRank, 7, week, Data().SpdNums4, 0, 1.0f);
				int month = System.Math.Min(m_EventList.mtrank, 9999999);
				BuildScoreSpriteLEFT(460, 468, m_SprMonthRank, 7, month, Data().SpdNums4, 0, 1.0f);

				m_Cnt = 4;
			}
			else if (m_Cnt == 3)
			{
				// Reached only if step 2 did not finish.
				return;
			}
			else if (m_Cnt == 4)
			{
				// m_Cnt goes back to 0 so UpdateMain begins at its first step.
				m_State = 1;
				m_Cnt = 0;
			}
		}
		public void UpdateMain(object g, int elapsedtime)
		{
			// Step 0 only moves to step 1; the buttons are handled on every call.
			if (m_Cnt == 0)
			{
				m_Cnt = 1;
			}

			for (int i=0; i < m_SprButton.Length; i++)
			{
				if (m_SprButton[i] == null)
					continue;
				m_SprButton[i].Update(this);

				if (m_SprButton[i].EvtRelease())
				{
					if (i == 0)
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						// Button 0 goes back to the mode scene.
						SceneManager().NextScene(CalterexTypes.SCENE_MODE);
					}
					else if (i == 1)
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						// Buttons 1 and 2 pass 0 and 1 to EventHistory before opening the history
						// scene; they sit beside the first board (Y 130) and the second board (Y
						// 430).
						EventHistory(0);

						SceneManager().NextScene(CalterexTypes.SCENE_EVENTHISTORY);
					}
					else if (i == 2)
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						EventHistory(1);

						SceneManager().NextScene(CalterexTypes.SCENE_EVENTHISTORY);
					}
				}
			}	
		}
		/// <summary>
		/// Step 0 opens the connect-error dialog; step 1 polls it on every update. Only result 1
		/// closes it and calls SceneConnectError; any other result keeps m_Cnt at 1 and polling
		/// continues.
		/// </summary>
		private void UpdateError(object g, int elapsedtime)
		{
			DialogConnectError scene = null;
			switch (m_Cnt)
			{
				case 0:
					SceneManager().CallScene(g, CalterexTypes.DIALOG_CONNECTERROR);
					m_Cnt = 1;
					break;
				case 1:
					// The cast relies on the dialog opened in step 0 still being the sub-scene
					// under this id.
					scene = (DialogConnectError)SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);
					if (scene.GetResult() == 1)
					{
						SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONNECTERROR);
						SceneConnectError(g);
					}
					break;
			}
		}
	}
}
