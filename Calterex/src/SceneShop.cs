/*
 * Runs the shop screen. It builds its sprites and description labels once, then drives a small
 * state machine from Update. INIT asks the network scene for the shop list. MENU handles the back,
 * coin and item buttons. COIN and ITEM open purchase dialogs as sub-scenes and poll their events
 * each frame. ERROR shows the connection-error dialog. m_Cnt is the step within the current state
 * and is reset to 0 on every state change; when a handler changes m_State, Update runs once more
 * at once, so the new state's first step happens in the same frame.
 */
using System.Text;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Calterex
{
	public class SceneShop : SceneBase
	{
		/// <summary>
		/// Static so the nested ItemBoard, which holds no reference to the scene, can reach Data()
		/// and SaveData(); it points at the most recently constructed SceneShop.
		/// </summary>
		private static SceneBase me;
		public SceneShop(GameBase game) : base(game)
		{
			me = this;
		}

		/// <summary>
		/// Never assigned after this, so every helper in this scene receives null for g.
		/// </summary>
		private GL10 g = null;

		// Initialize
		public override void Initialize()
		{
			InstanceBackGround(g);
			InstanceLabo(g);
		  ResetFade(g);

			// There are six label sprites and five buttons. Button index i is the product number
			// later stored in m_Product: 0 is back, 1 is coins, and 2–4 are items.
			m_SprBatch = new SpriteBatch();
			m_SprLogo = new SpriteObjEX[6];
			m_SprButton = new SpriteButton[5];
			m_SprItem = new ItemBoard();

			m_SprLogo[0] = new SpriteObjEX();
			m_SprLogo[0].Reset(Data().SpdLabel[1]);
			m_SprLogo[0].Position = new Vector2(320,50);

			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset(Data().SpdFont[29]);
			// The font sprite is laid over the title label at the same position.
			m_SprLogo[1].Position = m_SprLogo[0].Position;

			m_SprLogo[2] = new SpriteObjEX();
			m_SprLogo[2].Reset(Data().SpdLabel[7]);
			// Rows are 160 apart (y 230, 390, 550, 710), lining up with buttons 1–4 and with the
			// description labels whose top edges are at y 180, 340, 500 and 660.
			m_SprLogo[2].Position = new Vector2(450,230);

			m_SprLogo[3] = new SpriteObjEX();
			m_SprLogo[3].Reset(Data().SpdLabel[7]);
			m_SprLogo[3].Position = new Vector2(450,390);

			m_SprLogo[4] = new SpriteObjEX();
			m_SprLogo[4].Reset(Data().SpdLabel[7]);
			m_SprLogo[4].Position = new Vector2(450,550);

			m_SprLogo[5] = new SpriteObjEX();
			m_SprLogo[5].Reset(Data().SpdLabel[7]);
			m_SprLogo[5].Position = new Vector2(450,710);


			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset(Data().SpdButton[1]);
			m_SprButton[0].Position(new Vector2(70,80));
			m_SprButton[0].Reserve(new Vector2(20,20));

			m_SprButton[1] = new ModeButton(Data());
			m_SprButton[1].Reset(Data().SpdButton[9],Data().SpdFont[8]);
			m_SprButton[1].Position(new Vector2(150,230));

			m_SprButton[2] = new ModeButton(Data());
			m_SprButton[2].Reset(Data().SpdButton[0],Data().SpdFont[9]);
			m_SprButton[2].Position(new Vector2(150,390));

			m_SprButton[3] = new ModeButton(Data());
			m_SprButton[3].Reset(Data().SpdButton[0],Data().SpdFont[10]);
			m_SprButton[3].Position(new Vector2(150,550));

			m_SprButton[4] = new ModeButton(Data());
			m_SprButton[4].Reset(Data().SpdButton[0],Data().SpdFont[98]);
			m_SprButton[4].Position(new Vector2(150,710));

			m_SprItem.Reset();
			m_SprItem.Refresh();

			// The batch is added as a child once; adding m_SprItem calls its OnAdd, which adds the
			// board's own sprites.
			AddChild(m_SprBatch);
			m_SprBatch.Add(m_SprLogo);
			m_SprBatch.Add(m_SprButton);
			m_SprBatch.Add(m_SprItem);

			// Stays null until INIT receives a shop list; item purchases need it, coin purchases
			// do not.
			m_Shop = null;
			m_Product = 0;

			// Starting at INIT step 0 makes the first Update start the shop-list request.
			m_State = STATE_INIT;
			m_Cnt = 0;

			Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_menu,true);

			// 商品説明
			m_UIScene	= PSMUIView(Game().GetLayout());
			// Label rectangles and font size go through LocalScreen relative to this scene; the
			// texts come from the string table.
			m_UIText1 = PSMUITextView(m_UIScene,LocalScreen.Rect(this,300,180,303,105));
			m_UIText1.Text = StringTable.GetString("SHOPDIST1");
			m_UIText1.TextColor = new UIColor( 0, 0, 0, 1.0f);
			m_UIText1.Font.Size = LocalScreen.FontSize(this,23);
			m_UIText1.HorizontalAlignment = HorizontalAlignment.Left;
			m_UIText1.VerticalAlignment = VerticalAlignment.Center;

			m_UIText2 = PSMUITextView(m_UIScene,LocalScreen.Rect(this,300,340,303,105));
			m_UIText2.Text = StringTable.GetString("SHOPDIST2");
			m_UIText2.TextColor = new UIColor( 0, 0, 0, 1.0f);
			m_UIText2.Font.Size = LocalScreen.FontSize(this,23);
			m_UIText2.HorizontalAlignment = HorizontalAlignment.Left;
			m_UIText2.VerticalAlignment = VerticalAlignment.Center;

			m_UIText3 = PSMUITextView(m_UIScene,LocalScreen.Rect(this,300,500,303,105));
			m_UIText3.Text = StringTable.GetString("SHOPDIST3");
			m_UIText3.TextColor = new UIColor( 0, 0, 0, 1.0f);
			m_UIText3.Font.Size = LocalScreen.FontSize(this,23);
			m_UIText3.HorizontalAlignment = HorizontalAlignment.Left;
			m_UIText3.VerticalAlignment = VerticalAlignment.Center;

			m_UIText4 = PSMUITextView(m_UIScene,LocalScreen.Rect(this,300,660,303,105));
			m_UIText4.Text = StringTable.GetString("SHOPDIST4");
			m_UIText4.TextColor = new UIColor( 0, 0, 0, 1.0f);
			m_UIText4.Font.Size = LocalScreen.FontSize(this,23);
			m_UIText4.HorizontalAlignment = HorizontalAlignment.Left;
			m_UIText4.VerticalAlignment = VerticalAlignment.Center;
		}

		// Destroy
		public override void Destroy()
		{
			// Tears down everything Initialize built: the sprite batch, then the UI container,
			// which is removed from the layout and disposed.
			RemoveChild(m_SprBatch,true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprLogo = null;
			m_SprButton = null;
			m_SprItem = null;

			m_Shop = null;

			Main().GetLayout().RemoveChild(m_UIScene);
			m_UIScene.Dispose();
			m_UIScene	= null;
			m_UIText1	= null;
			m_UIText2	= null;
			m_UIText3	= null;
			m_UIText4	= null;
		}

		// Update
		public override void Update(int elapsedtime)
		{
			// Example: in MENU, pressing button 2 sets STATE_ITEM, and the recursive Update(0)
			// runs UpdateItem step 0, opening the dialog in the same frame. Step 0 of every state
			// leaves m_State unchanged, so the recursion stops after one extra pass.
			int		bak = m_State;

			switch (m_State)
			{
				case STATE_INIT: UpdateInit(g,elapsedtime);break;
				case STATE_MENU: UpdateMenu(g,elapsedtime);break;
				case STATE_COIN: UpdateCoin(g,elapsedtime);break;
				case STATE_ITEM: UpdateItem(g,elapsedtime);break;
				case STATE_ERROR: UpdateError(g,elapsedtime);break;
			}

			if (bak != m_State) Update(0);
		}

		private void UpdateInit(GL10 g,int elapsedtime)
		{
			SceneNetworkConnect		scene = null;

			// Step 0 starts the request; step 1 polls it. A result of 0 means still pending, 1
			// means success, and any other value means failure.
			if (m_Cnt == 0)
			{
				scene = InstanceNetworkScene(g);
				scene.StartShopList();
				m_Cnt = 1;
			}
			else if(m_Cnt ==1)
			{
				scene = InstanceNetworkScene(g);

				if (scene.GetResult() != 0)
				{
					if (scene.GetResult() == 1)
					{
						// The shop list is cloned so it outlives the network scene, which is
						// closed just below.
						m_Shop = scene.GetShop().Clone();
						m_State = STATE_MENU;
						m_Cnt = 0;
					}
					else
					{
						m_Shop = null;
						m_State = STATE_ERROR;
						m_Cnt = 0;
					}
					CloseNetworkScene(g);
				}
			}
		}

		private void UpdateMenu(GL10 g,int elapsedtime)
		{
			SceneLabo		scene;

			if (m_Cnt == 0)
			{
				// Runs each time MENU is entered, including on return from a dialog. It clears the
				// dialog's fade filter and refreshes the lab values and item counts.
				InstanceFade(g).Clear();
				scene = InstanceLabo(g);
				scene.RefreshValue();
				m_SprItem.Refresh();
				m_Cnt = 1;
			}

			// Every button is updated every frame. The loop does not stop after a press, so later
			// buttons are still updated in the same pass.
			for(int i = 0;i < m_SprButton.Length;i++)
			{
				if (m_SprButton[i] == null)
				{
					continue;
				}

				m_SprButton[i].Update(this);

				if (m_SprButton[i].EvtRelease())
				{
					if (i == 0)
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						SceneManager().NextScene(CalterexTypes.SCENE_MODE);
					}
					else if (i == 1)
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						m_Product = i;
						m_State = STATE_COIN;
						m_Cnt = 0;
					}
					else if (2 <= i && i <= 4)
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						m_Product = i;
						m_State = STATE_ITEM;
						m_Cnt = 0;
						// Item purchases need the shop list; without it, the state goes to ERROR
						// instead of opening the dialog.
						if (m_Shop == null)
						{
							m_State = STATE_ERROR;
							m_Cnt = 0;
						}
					}
				}
			}
		}

		private void UpdateCoin(GL10 g,int elapsedtime)
		{
			DialogCoins		scene;

			if (m_Cnt == 0)
			{
				m_Cnt = 1;
				InstanceFade(g).Filter();
				// The coin dialog is opened with the fade filter behind it; returning to MENU step
				// 0 clears it.
				SceneManager().CallScene(g,CalterexTypes.DIALOG_COINS);
			}
			else if (m_Cnt == 1)
			{
				scene = (DialogCoins)(SceneManager().SubScene(CalterexTypes.DIALOG_COINS));
				// All three events are read before acting, so a change reported on the closing
				// frame still refreshes the counts.
				bool	change = scene.EvtChange();
				bool	close = scene.EvtClose();
				bool	error = scene.EvtError();
				if (change)
				{
					SceneLabo	labo = InstanceLabo(g);
					labo.RefreshValue();
					m_SprItem.Refresh();
				}
				if (close)
				{
					SceneManager().ExitScene(g,CalterexTypes.DIALOG_COINS);
					m_State = STATE_MENU;
					m_Cnt = 0;
					// The dialog is exited and the state returned to MENU before SceneConnectError
					// is called.
					if (error)
					{
						SceneConnectError(g);
					}
				}
			}
		}

		private void UpdateItem(GL10 g,int elapsedtime)
		{
			DialogItemBuy	scene = null;

			if (m_Cnt == 0)
			{
				m_Cnt = 1;
				InstanceFade(g).Filter();
				SceneManager().CallScene(g,CalterexTypes.DIALOG_ITEM1);
				// The new sub-scene is given the shop list and chosen product (2–4) right after it
				// is called.
				scene = (DialogItemBuy)(SceneManager().SubScene(CalterexTypes.DIALOG_ITEM1));
				scene.ShopList(m_Shop);
				scene.Product(m_Product);
				scene.Filter(true);
			}
			else if (m_Cnt == 1)
			{
				scene = (DialogItemBuy)(SceneManager().SubScene(CalterexTypes.DIALOG_ITEM1));
				bool	change = scene.EvtChange();
				bool	close = scene.EvtClose();
				bool	error = scene.EvtError();
				if (change)
				{
					SceneLabo	labo = InstanceLabo(g);
					labo.RefreshValue();
					m_SprItem.Refresh();
				}
				if (close)
				{
					SceneManager().ExitScene(g,CalterexTypes.DIALOG_ITEM1);
					m_State = STATE_MENU;
					m_Cnt = 0;
					if (error)
					{
						SceneConnectError(g);
					}
				}
			}
		}

		private void UpdateError(GL10 g,int elapsedtime)
		{
			DialogConnectError	scene = null;
			
			// Step 0 opens the error dialog. Step 1 waits for a result of 1, then exits the dialog
			// and calls SceneConnectError.
			switch (m_Cnt)
			{
				case 0:
					SceneManager().CallScene(g,CalterexTypes.DIALOG_CONNECTERROR);
					m_Cnt = 1;
					break;
				case 1:
					scene = (DialogConnectError)(SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR));
					if (scene.GetResult() == 1)
					{
						SceneManager().ExitScene(g,CalterexTypes.DIALOG_CONNECTERROR);
						SceneConnectError(g);
					}
					break;
			}
		}


		private	SpriteBatch m_SprBatch;
		private	SpriteObjEX[] m_SprLogo;
		private	SpriteButton[] m_SprButton;
		private Sce.PlayStation.HighLevel.UI.ContainerWidget m_UIScene;
		private Sce.PlayStation.HighLevel.UI.Label m_UIText1;
		private Sce.PlayStation.HighLevel.UI.Label m_UIText2;
		private Sce.PlayStation.HighLevel.UI.Label m_UIText3;
		private Sce.PlayStation.HighLevel.UI.Label m_UIText4;
		private	ItemBoard	m_SprItem;

		private ArgShop		m_Shop;
		private	int			m_Product;



		/// <summary>
		/// m_State holds one of the STATE_ constants below; m_Cnt is the step within that state.
		/// </summary>
		private	int m_State;
		private	int m_Cnt;

		private const int STATE_INIT = 0;
		private const int STATE_MENU = 1;
		private const int STATE_COIN = 2;
		private const int STATE_ITEM = 3;
		private const int STATE_ERROR = 4;


		/*===========================================================================
		  コイン／ボード
		---------------------------------------------------------------------------*/
		private class ItemBoard : SpriteBatch.ITask
		{
									// コンストラクタ.
			public ItemBoard()
			{
				// Each item count is drawn with two digit sprites.
				board = new SpriteObjEX();
				item1 = new SpriteButton();
				item2 = new SpriteButton();
				item3 = new SpriteButton();
				itemCount1 = new SpriteObjEX[2];
				itemCount2 = new SpriteObjEX[2];
				itemCount3 = new SpriteObjEX[2];
			}

									// リセット.
			public void Reset()
			{
				board.Reset(me.Data().SpdGmItemBoard);
				board.Position = new Vector2(500,880);

				// Icons sit at x 411 (item3), 499 (item1) and 588 (item2); each count's centre is
				// 7 to the left of its icon.
				item1.Reset(me.Data().SpdGmItem1);
				item1.Position(new Vector2(499,893));
				item1.Reserve(new Vector2(10,10));
				item2.Reset(me.Data().SpdGmItem2);
				item2.Position(new Vector2(588,893));
				item2.Reserve(new Vector2(10,10));
				item3.Reset(me.Data().SpdGmItem3);
				item3.Position(new Vector2(411,893));
				item3.Reserve(new Vector2(10,10));

				for(int i = 0;i < itemCount1.Length;i++)
				{
					itemCount1[i] = new SpriteObjEX();
					itemCount1[i].Reset();
				}
				for(int i = 0;i < itemCount2.Length;i++)
				{
					itemCount2[i] = new SpriteObjEX();
					itemCount2[i].Reset();
				}
				for(int i = 0;i < itemCount3.Length;i++)
				{
					itemCount3[i] = new SpriteObjEX();
					itemCount3[i].Reset();
				}
			}

									// 表示更新.
			public void Refresh()
			{
				// Counts are drawn centred under each icon with two digits at 0.6
				// scale.
				me.BuildScoreSpriteCENTER(492,925,itemCount1,2,me.SaveData().GetItem1(),me.Data().SpdNums3,0,.6f);
				// Each call writes the saved count into its two-sprite array, so Refresh must
				// follow Reset, which creates those sprites.
				me.BuildScoreSpriteCENTER(580,925,itemCount2,2,me.SaveData().GetItem2(),me.Data().SpdNums3,0,.6f);
				me.BuildScoreSpriteCENTER(404,925,itemCount3,2,me.SaveData().GetItem3(),me.Data().SpdNums3,0,.6f);
			}

									// 追加時処理.
			public	bool	OnAdd(SpriteBatch b)
			{
				// Called when the board is added to the scene's batch; it adds all the board's
				// sprites. OnRemove adds or removes nothing.
				b.Add(board);
				b.Add(item1);
				b.Add(item2);
				b.Add(item3);
				b.Add(itemCount1);
				b.Add(itemCount2);
				b.Add(itemCount3);
				return true;
			}

									// 削除時処理.
			public	bool	OnRemove(SpriteBatch b)
			{
				return true;
			}

			private SpriteObjEX board;
			private SpriteButton item1;
			private SpriteButton item2;
			private SpriteButton item3;
			private SpriteObjEX[] itemCount1;
			private SpriteObjEX[] itemCount2;
			private SpriteObjEX[] itemCount3;
		}

	}
}
