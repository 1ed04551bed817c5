/*
 * Runs a shop purchase dialog as a per-frame state machine: Update dispatches on m_State, and
 * m_Cnt tells each step whether it has just been entered (0) or is waiting (1). The menu step
 * builds an icon grid for product 2, 3 or 4 from the ArgShop lists. Tapping an offered item leads
 * to a yes/no confirmation, then a network purchase, then a result message, and each message step
 * returns to the menu. A purchase answered with result 2 offers to open the coin dialog. The owner
 * sets ShopList, Product and Filter before the first Update, because the menu is built from them
 * then, and reads EvtChange, EvtClose and EvtError afterwards.
 */
using System;
using System.Linq;
using System.Text;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.HighLevel.UI;

// üA¢e-1-1-3 ¨Û¤E
namespace Calterex
{
	public class DialogItemBuy : SceneBase
	{
		// ¦Á
		private const int STATE_MENU = 0;
		/// <summary>
		/// Each state value selects one handler in Update's switch.
		/// </summary>
		private const int STATE_COIN = 1;
		private const int STATE_CONFIRM = 2;
		private const int STATE_BUY = 3;
		private const int STATE_BUYOK = 4;
		private const int STATE_BUYNG1 = 5;
		private const int STATE_BUYNG2 = 6;
		private const int STATE_BUYNG3 = 7;
		private const int STATE_ERROR = 8;

		// PSM-UI ¦Â¤F¤
		private SceneBase m_UIParent;
		/// <summary>
		/// Root container for all menu widgets. UILoad and UIUnload both treat null as "menu not
		/// built".
		/// </summary>
		private ContainerWidget m_UIScene;
		private ImageBox m_UIBoard;
		private ImageBox m_UILabel;
		private Sce.PlayStation.HighLevel.UI.Label[] m_UIText;
		private ImageButtonView m_UIButton;
		/// <summary>
		/// Item button whose inherited label shows the count and price text for one shop entry.
		/// </summary>
		private class ItemIcon : ImageButtonView
		{
			public void SetType( SceneBase scene, string text ){
				// ú~©¦¦Â¤F¤
				scene.PSMUIResize( label, LocalScreen.Rect( scene, 0, 60, 128, 90 ) );
				label.HorizontalAlignment = HorizontalAlignment.Center;
				label.VerticalAlignment = VerticalAlignment.Middle;
				label.Font.Size = LocalScreen.FontSize( scene, 19 );
				label.TextColor = new UIColor( 0.0f, 0.0f, 0.0f, 1.0f );
				label.Text = text;
			}
		}
		private ItemIcon[] m_UIIcon;

		// ¦Â¤F¤
		private bool m_Change;
		/// <summary>
		/// Once true, Update does nothing further, and the owner sees the close through EvtClose.
		/// </summary>
		private bool m_Close;
		private bool m_Error;
		/// <summary>
		/// For product 4 this index encodes row c = m_Select / 3 and slot r = m_Select % 3, which
		/// the confirm, buy and result steps decode the same way.
		/// </summary>
		private int m_Select;	// §ªÞº¢ÕÈ
		private int m_State;
		/// <summary>
		/// Step counter within the current state. It is 0 on entry and 1 while waiting for a
		/// sub-dialog or network reply, and every state change resets it to 0.
		/// </summary>
		private int m_Cnt;
		private ArgShop m_Shop;
		/// <summary>
		/// Chooses the layout and the lists. Product 2 uses sellM, 3 uses sellT, and 4 uses sell3,
		/// sell2 and sell1. Any other value builds an empty menu.
		/// </summary>
		private int m_Product;
		/// <summary>
		/// When true, the coin and confirm steps apply the fade filter before calling their
		/// sub-dialog.
		/// </summary>
		private bool m_Filter;

		public void ShopList( ArgShop value ){ m_Shop = value; }
		public void Product( int value ){ m_Product = value; }
		public void Filter( bool value ){ m_Filter = value; }
		public bool EvtChange(){ return m_Change; }
		public bool EvtClose(){ return m_Close; }
		public bool EvtError(){ return m_Error; }

		private GL10 g = null;

		// Ø°¦ò
		public DialogItemBuy( GameBase game ) : base( game ){
		}
		/// <summary>
		/// Starts at the menu step with no close or error. Shop, product and filter keep whatever
		/// the owner set.
		/// </summary>
		public override void Initialize(){
			m_Close = false;
			m_Error = false;
			m_Select = 0;
			m_State = STATE_MENU;
			m_Cnt = 0;
			m_UIParent = this;
		}
		/// <summary>
		/// Drops the parent reference and tears down any menu widgets that are still built.
		/// </summary>
		public override void Destroy(){
			m_UIParent = null;
			UIUnload();
		}
		public override void Update( int elapsedtime ){
			// After closing, state and m_Change stay as they are until Initialize runs again.
			if( m_Close ) return;
			// Cleared before dispatch, so only a handler that changed data during this frame can
			// raise it.
			m_Change = false;
			switch( m_State ){
			case STATE_MENU:
				UpdateMenu( g, elapsedtime );
				break;
			case STATE_COIN:
				UpdateCoin( g, elapsedtime );
				break;
			case STATE_CONFIRM:
				UpdateConfirm( g, elapsedtime );
				break;
			case STATE_BUY:
				UpdateBuy( g, elapsedtime );
				break;
			case STATE_BUYOK:
				UpdateBuyOK( g, elapsedtime );
				break;
			case STATE_BUYNG1:
				UpdateBuyNG1( g, elapsedtime );
				break;
			case STATE_BUYNG2:
				UpdateBuyNG2( g, elapsedtime );
				break;
			case STATE_BUYNG3:
				UpdateBuyNG3( g, elapsedtime );
				break;
			case STATE_ERROR:
				UpdateError( g, elapsedtime );
				break;
			}
		}
		/// <summary>
		/// Builds the menu only when no container exists. Returning to the menu step after a
		/// sub-dialog therefore keeps the existing widgets instead of rebuilding them.
		/// </summary>
		private void UILoad(){
			if( m_UIScene == null ){
				m_UIScene = PSMUIView( Game().GetLayout() );
				// Products 2 and 3 build the same layout and differ only in label image,
				// description key, item image and list. Product 4 uses a taller board with three
				// descriptions and a three-by-three icon grid.
				switch( m_Product ){
				case 2:
					// Ø
					m_UIBoard = PSMUIImageView( m_UIScene, LocalScreen.Rect( this, 39, 268, 562, 424 ) );
					m_UIBoard.Image = Data().BmpBoard8;
					m_UIBoard.ImageScaleType = ImageScaleType.Stretch;
					// La¤
					m_UILabel = PSMUIImageView( m_UIScene, LocalScreen.Rect( this, 60, 289, 160, 60 ) );
					m_UILabel.Image = Data().BmpLabel[10];
					m_UILabel.ImageScaleType = ImageScaleType.Stretch;
					// ðÇ
					m_UIText = new Sce.PlayStation.HighLevel.UI.Label[1];
					// €±ø üêõv×
					m_UIText[0] = PSMUITextView( m_UIScene, LocalScreen.Rect( this, 250, 289, 303, 105 ) );
					m_UIText[0].Text = StringTable.GetString( "SHOPDIST2" );
					m_UIText[0].TextColor = new UIColor( 0f, 0f, 0f, 1f );
					m_UIText[0].Font.Size = LocalScreen.FontSize( this, 23 );
					m_UIText[0].HorizontalAlignment = HorizontalAlignment.Left;
					m_UIText[0].VerticalAlignment = VerticalAlignment.Top;
					// È¸
					m_UIButton = new ImageButtonView();
					m_UIButton.Reset( m_UIParent, m_UIScene, Data().BmpButton[0], Data().BmpButtonMask, new Sce.PlayStation.Core.Rectangle( 440, 630, 136, 52 ) );
					m_UIButton.TouchActive( true );
					// hú§ªÞº¢
					m_UIIcon = new ItemIcon[3];
					for( int i=0; i<3; i++ ){
						m_UIIcon[i] = new ItemIcon();
						// Icons are spaced 180 apart from x 80, so i = 0, 1, 2 sit at x 80, 260
						// and 440. Because i / 3 is 0 for all three, they share row y 440.
						m_UIIcon[i].Reset( m_UIParent, m_UIScene, Data().BmpItem1, Data().BmpItemMask, new Sce.PlayStation.Core.Vector2( 80+(i%3)*180, 440+(i/3)*185 ) );
						string text = "";
						// A slot beyond the list, or any slot when no shop is set, is still
						// created and touch-active but gets empty text. UpdateMenu ignores taps on
						// such slots.
						if( m_Shop != null && i < m_Shop.sellM.Count ) text = StringTable.GetString( "SHOPLIST1", m_Shop.sellM[i].cnt, m_Shop.sellM[i].price );
						m_UIIcon[i].SetType( m_UIParent, text );
						m_UIIcon[i].TouchActive( true );
					}
					break;
				case 3:
					// Ø
					m_UIBoard = PSMUIImageView( m_UIScene, LocalScreen.Rect( this, 39, 268, 562, 424 ) );
					m_UIBoard.Image = Data().BmpBoard8;
					m_UIBoard.ImageScaleType = ImageScaleType.Stretch;
					// La¤
					m_UILabel = PSMUIImageView( m_UIScene, LocalScreen.Rect( this, 60, 289, 160, 60 ) );
					m_UILabel.Image = Data().BmpLabel[11];
					m_UILabel.ImageScaleType = ImageScaleType.Stretch;
					// ðÇ
					m_UIText = new Sce.PlayStation.HighLevel.UI.Label[1];
					// €±ø üêõv×
					m_UIText[0] = PSMUITextView( m_UIScene, LocalScreen.Rect( this, 250, 289, 303, 105 ) );
					m_UIText[0].Text = StringTable.GetString( "SHOPDIST3" );
					m_UIText[0].TextColor = new UIColor( 0f, 0f, 0f, 1f );
					m_UIText[0].Font.Size = LocalScreen.FontSize( this, 23 );
					m_UIText[0].HorizontalAlignment = HorizontalAlignment.Left;
					m_UIText[0].VerticalAlignment = VerticalAlignment.Top;
					// È¸
					m_UIButton = new ImageButtonView();
					m_UIButton.Reset( m_UIParent, m_UIScene, Data().BmpButton[0], Data().BmpButtonMask, new Sce.PlayStation.Core.Rectangle( 440, 630, 136, 52 ) );
					m_UIButton.TouchActive( true );
					// hû
					m_UIIcon = new ItemIcon[3];
					for( int i=0; i<3; i++ ){
						m_UIIcon[i] = new ItemIcon();
						m_UIIcon[i].Reset( m_UIParent, m_UIScene, Data().BmpItem2, Data().BmpItemMask, new Sce.PlayStation.Core.Vector2( 80+(i%3)*180, 440+(i/3)*185 ) );
						string text = "";
						if( m_Shop != null && i < m_Shop.sellT.Count ) text = StringTable.GetString( "SHOPLIST2", m_Shop.sellT[i].cnt, m_Shop.sellT[i].price );
						m_UIIcon[i].SetType( m_UIParent, text );
						m_UIIcon[i].TouchActive( true );
					}
					break;
				case 4:
					// Ø
					m_UIBoard = PSMUIImageView( m_UIScene, LocalScreen.Rect( this, 39, 59, 562, 843 ) );
					m_UIBoard.Image = Data().BmpBoard9;
					m_UIBoard.ImageScaleType = ImageScaleType.Stretch;
					// ðÇ
					m_UIText = new Sce.PlayStation.HighLevel.UI.Label[3];
					// €±ø üêõv× - ERUÃ
					m_UIText[0] = PSMUITextView( m_UIScene, LocalScreen.Rect( this, 250, 69, 373, 75 ) );
					m_UIText[0].Text = StringTable.GetString( "SHOPDIST5" );
					m_UIText[0].TextColor = new UIColor( 0f, 0f, 0f, 1f );
					m_UIText[0].Font.Size = LocalScreen.FontSize( this, 19 );
					m_UIText[0].HorizontalAlignment = HorizontalAlignment.Left;
					m_UIText[0].VerticalAlignment = VerticalAlignment.Top;
					// €±ø üêõv× - ¢Ç¤Ã
					m_UIText[1] = PSMUITextView( m_UIScene, LocalScreen.Rect( this, 250, 325, 373, 75 ) );
					m_UIText[1].Text = StringTable.GetString( "SHOPDIST7" );
					m_UIText[1].TextColor = new UIColor( 0f, 0f, 0f, 1f );
					m_UIText[1].Font.Size = LocalScreen.FontSize( this, 19 );
					m_UIText[1].HorizontalAlignment = HorizontalAlignment.Left;
					m_UIText[1].VerticalAlignment = VerticalAlignment.Top;
					// €±ø üêõv× - «9
					m_UIText[2] = PSMUITextView( m_UIScene, LocalScreen.Rect( this, 250, 583, 373, 75 ) );
					m_UIText[2].Text = StringTable.GetString( "SHOPDIST6" );
					m_UIText[2].TextColor = new UIColor( 0f, 0f, 0f, 1f );
					m_UIText[2].Font.Size = LocalScreen.FontSize( this, 19 );
					m_UIText[2].HorizontalAlignment = HorizontalAlignment.Left;
					m_UIText[2].VerticalAlignment = VerticalAlignment.Top;
					// È¸
					m_UIButton = new ImageButtonView();
					m_UIButton.Reset( m_UIParent, m_UIScene, Data().BmpButton[0], Data().BmpButtonMask, new Sce.PlayStation.Core.Rectangle( 440,  835, 136, 52 ) );
					m_UIButton.TouchActive( true );
					// hú§ªÞº¢
					m_UIIcon = new ItemIcon[3*3];
					int c, r;
					for( int i=0; i<3*3; i++ ){
						// Each run of three indices is one row: c picks the list and image, and r
						// picks the slot. For example, i = 4 gives c = 1 and r = 1, which is
						// sell2[1] with BmpItem4 at (260, 655).
						c = i / 3;
						r = i % 3;
						ImageAsset bitmap = null;
						string text = "";
						float x = 0;
						float y = 0;
						if( c == 0 ){
							bitmap = Data().BmpItem3;
							if( m_Shop != null && r < m_Shop.sell3.Count ) text = StringTable.GetString( "SHOPLIST1", m_Shop.sell3[r].cnt, m_Shop.sell3[r].price );
							x = 80 + (r%3)*180;
							// With c = 0 this is always 145. The c = 2 row is placed at 400 and
							// the c = 1 row at 655, so on screen the rows run sell3, then sell1,
							// then sell2.
							y = 145 + (c%3)*255;
						}else if( c == 1 ){
							bitmap = Data().BmpItem4;
							if( m_Shop != null && r < m_Shop.sell2.Count ) text = StringTable.GetString( "SHOPLIST1", m_Shop.sell2[r].cnt, m_Shop.sell2[r].price );
							x = 80 + (r%3)*180;
							y = 655;
						}else if( c == 2 ){
							bitmap = Data().BmpItem5;
							if( m_Shop != null && r < m_Shop.sell1.Count ) text = StringTable.GetString( "SHOPLIST1", m_Shop.sell1[r].cnt, m_Shop.sell1[r].price );
							x = 80 + (r%3)*180;
							y = 400;
						}
						m_UIIcon[i] = new ItemIcon();
						m_UIIcon[i].Reset( m_UIParent, m_UIScene, bitmap, Data().BmpItemMask, new Sce.PlayStation.Core.Vector2( x, y ) );
						m_UIIcon[i].SetType( m_UIParent, text );
						m_UIIcon[i].TouchActive( true );
					}
					break;
				}
			}
		}
		/// <summary>
		/// Detaches the container from the layout and disposes it, then drops the widget references
		/// so the next UILoad builds a fresh menu.
		/// </summary>
		private void UIUnload(){
			if( m_UIScene != null ){
				Main().GetLayout().RemoveChild( m_UIScene );
				m_UIScene.Dispose();
				m_UIScene = null;
				m_UIBoard = null;
				m_UILabel = null;
				m_UIButton = null;
				m_UIIcon = null;
			}
		}

		private void UpdateMenu( GL10 g, long elapsedtime ){
			switch( m_Cnt ){
			case 0:
				// Runs on every entry to the menu step. The widgets survive the sub-dialogs
				// because UILoad does nothing while the container exists.
				UILoad();
				m_Cnt = 1;
				break;
			}
			// The close button unloads the menu and ends the dialog without setting the error
			// flag.
			if( m_UIButton != null && m_UIButton.OnEvented() ){
				Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
				UIUnload();
				m_Close = true;
				return;
			}
			// Icon taps are ignored until a shop list has been set.
			if( m_UIIcon != null && m_Shop != null ){
				for( int i=0; i<m_UIIcon.Length; i++ ){
					if( m_UIIcon[i] != null && m_UIIcon[i].OnEvented() ){
						switch( m_Product ){
						case 2:
							// A tap on an empty slot returns without changing state. Because the
							// handler also returns after the first pressed icon, only one icon is
							// acted on per frame.
							if( i >= m_Shop.sellM.Count ) return;
							m_Select = i;
							m_State = STATE_CONFIRM;
							m_Cnt = 0;
							break;
						case 3:
							if( i >= m_Shop.sellT.Count ) return;
							m_Select = i;
							m_State = STATE_CONFIRM;
							m_Cnt = 0;
							break;
						case 4:
							int c = i / 3;
							int r = i % 3;
							if( c == 0 && r >= m_Shop.sell3.Count ) return;
							if( c == 1 && r >= m_Shop.sell2.Count ) return;
							if( c == 2 && r >= m_Shop.sell1.Count ) return;
							m_Select = i;
							m_State = STATE_CONFIRM;
							m_Cnt = 0;
							break;
						}
						return;
					}
				}
			}
		}
		/// <summary>
		/// Opens the coin dialog on entry and polls it afterwards. A change reported there is
		/// passed on through m_Change. When the coin dialog closes, this dialog returns to the
		/// menu, and if the coin dialog also reports an error, this dialog closes with its error
		/// flag set.
		/// </summary>
		private void UpdateCoin( GL10 g, long elapsedtime ){
			switch( m_Cnt ){
			case 0:
				m_Cnt = 1;
				if( m_Filter ) InstanceFade(g).Filter();
				SceneManager().CallScene( g, CalterexTypes.DIALOG_COINS );
				break;
			case 1:
				DialogCoins coinsScene = (DialogCoins)SceneManager().SubScene( CalterexTypes.DIALOG_COINS );
				bool evtChange = coinsScene.EvtChange();
				bool evtClose = coinsScene.EvtClose();
				bool evtError = coinsScene.EvtError();
				if( evtChange ){
					m_Change = true;
				}
				if( evtClose ){
					SceneManager().ExitScene( g, CalterexTypes.DIALOG_COINS );
					m_State = STATE_MENU;
					m_Cnt = 0;
					if( evtError ){
						m_Close = true;
						m_Error = true;
					}
				}
				break;
			}
		}
		/// <summary>
		/// On entry, fills the shared message with the selected entry's count and price, using a
		/// string key chosen by product and row, and opens a yes/no message. Polling starts in the
		/// same frame, because the code after the switch runs for both steps.
		/// </summary>
		private void UpdateConfirm( GL10 g, long elapsedtime ){
			switch( m_Cnt ){
			case 0:
				if( m_Filter ) InstanceFade(g).Filter();
				switch( m_Product ){
				case 2:
					Message().text = StringTable.GetString( "SHOP1", m_Shop.sellM[m_Select].cnt, m_Shop.sellM[m_Select].price );
					break;
				case 3:
					Message().text = StringTable.GetString( "SHOP2", m_Shop.sellT[m_Select].cnt, m_Shop.sellT[m_Select].price );
					break;
				case 4:
					{
						int c = m_Select / 3;
						int r = m_Select % 3;
						if( c == 0 ){
							Message().text = StringTable.GetString( "SHOP5", m_Shop.sell3[r].cnt, m_Shop.sell3[r].price );
						}else if( c == 1 ){
							Message().text = StringTable.GetString( "SHOP4", m_Shop.sell2[r].cnt, m_Shop.sell2[r].price );
						}else if( c == 2 ){
							Message().text = StringTable.GetString( "SHOP3", m_Shop.sell1[r].cnt, m_Shop.sell1[r].price );
						}
					}
					break;
				}
				Message().mode = CalterexMessage.MSGID_YESNO;
				SceneManager().CallScene( g, CalterexTypes.DIALOG_MESSAGE );
				m_Cnt = 1;
				break;
			}
			DialogMessage dialog = (DialogMessage)SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
			int result = dialog.EvtAction();
			// MSGID_NONE means no answer yet. Any other answer closes the message, and only
			// BUTTON_YES moves on to buying.
			if( result != CalterexMessage.MSGID_NONE ){
				SceneManager().ExitScene( g, CalterexTypes.DIALOG_MESSAGE );
				if( result == CalterexMessage.BUTTON_YES ){
					m_State = STATE_BUY;
					m_Cnt = 0;
				}else{
					m_State = STATE_MENU;
					m_Cnt = 0;
				}
			}
		}
		/// <summary>
		/// On entry, starts a network purchase for the selected entry. On later frames, polls the
		/// network scene and maps its reply to the next state.
		/// </summary>
		private void UpdateBuy( GL10 g, long elapsedtime ){
			SceneNetworkConnect network = null;
			switch( m_Cnt ){
			case 0:
				m_Cnt = 1;
				switch( m_Product ){
				case 2:
					// Each case buys the id of the selected entry from the same list the confirm
					// step described.
					network = InstanceNetworkScene( g );
					network.StartShopBuy( m_Shop.sellM[m_Select].id );
					break;
				case 3:
					network = InstanceNetworkScene( g );
					network.StartShopBuy( m_Shop.sellT[m_Select].id );
					break;
				case 4:
					int c = m_Select / 3;
					int r = m_Select % 3;
					if( c == 0 ){
						network = InstanceNetworkScene( g );
						network.StartShopBuy( m_Shop.sell3[r].id );
					}else if( c == 1 ){
						network = InstanceNetworkScene( g );
						network.StartShopBuy( m_Shop.sell2[r].id );
					}else if( c == 2 ){
						network = InstanceNetworkScene( g );
						network.StartShopBuy( m_Shop.sell1[r].id );
					}
					break;
				default:
					// An unknown product goes straight to the generic failure message. This
					// overrides the m_Cnt = 1 set above.
					m_State = STATE_BUYNG1;
					m_Cnt = 0;
					break;
				}
				break;
			case 1:
				network = InstanceNetworkScene( g );
				// CONNECTRESULT_UNKNOWN means the request is still running, so this step polls
				// again next frame.
				if( network.GetResult() != SceneNetworkConnect.CONNECTRESULT_UNKNOWN ){
					if( network.GetResult() == SceneNetworkConnect.CONNECTRESULT_SUCCEEDED ){
						ArgBuy arg = network.GetBuy();
						// Result 0 is success. Result 2 leads to the coin prompt, 3 to the second
						// failure message, and any other non-zero value to the generic failure
						// message.
						if( arg.result == 2 ){ // ¨
							m_State = STATE_BUYNG3;
							m_Cnt = 0;
						}else if( arg.result == 3 ){ // §ªÞº¢Îß°º
							m_State = STATE_BUYNG2;
							m_Cnt = 0;
						}else if( arg.result != 0 ){ // ôuû~ø{
							m_State = STATE_BUYNG1;
							m_Cnt = 0;
						}else{ // ex
							m_State = STATE_BUYOK;
							m_Cnt = 0;
							// Defv£¥kû
							switch( m_Product ){
							case 2:
								SaveData().SetContinueKabu( arg.itemM );
								break;
							case 3:
								SaveData().SetBattleStock( arg.itemT );
								break;
							case 4:
								int c = m_Select / 3;
								if( c == 0 ){
									SaveData().SetItem3( arg.item3 );
								}else if( c == 1 ){
									SaveData().SetItem2( arg.item2 );
								}else if( c == 2 ){
									SaveData().SetItem1( arg.item1 );
								}
								break;
							}
							SaveData().SetCoin( arg.coin );
							SaveData().Save();
							m_Change = true;
						}
					}else{ // ÞÆ×
						m_State = STATE_BUYNG1;
						m_Cnt = 0;
					}
					// The network scene is closed once a final result arrives, for success and
					// failure alike.
					CloseNetworkScene( g );
				}
				break;
			}
		}
		/// <summary>
		/// Shows the new stock read back from SaveData, which UpdateBuy has just updated, so the
		/// number is the total after the purchase. Any answer returns to the menu.
		/// </summary>
		private void UpdateBuyOK( GL10 g, long elapsedtime ){
			switch( m_Cnt ){
			case 0:
				switch( m_Product){
				case 2:
					Message().text = StringTable.GetString( "BUY1", SaveData().GetContinueKabu() );
					break;
				case 3:
					Message().text = StringTable.GetString( "BUY2", SaveData().GetBattleStock() );
					break;
				case 4:
					{
						int c = m_Select / 3;
						if( c == 0 ){
							Message().text = StringTable.GetString( "BUY5", SaveData().GetItem3() );
						}else if( c == 1 ){
							Message().text = StringTable.GetString( "BUY4", SaveData().GetItem2() );
						}else if( c == 2 ){
							Message().text = StringTable.GetString( "BUY3", SaveData().GetItem1() );
						}
					}
					break;
				default:
					Message().text = StringTable.GetString( "BUY_OTHER" );
					break;
				}
				Message().mode = CalterexMessage.MSGID_OK;
				SceneManager().CallScene( g, CalterexTypes.DIALOG_MESSAGE );
				m_Cnt = 1;
				break;
			}
			DialogMessage dialog = (DialogMessage)SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
			int result = dialog.EvtAction();
			if( result != CalterexMessage.MSGID_NONE ){
				SceneManager().ExitScene( g, CalterexTypes.DIALOG_MESSAGE );
				m_State = STATE_MENU;
				m_Cnt = 0;
			}
		}
		/// <summary>
		/// Shows the generic failure message with an OK button and returns to the menu once it is
		/// answered.
		/// </summary>
		private void UpdateBuyNG1( GL10 g, long elapsedtime ){
			switch( m_Cnt ){
			case 0:
				Message().text = StringTable.GetString( "BUY_NG1" );
				Message().mode = CalterexMessage.MSGID_OK;
				SceneManager().CallScene( g, CalterexTypes.DIALOG_MESSAGE );
				m_Cnt = 1;
				break;
			}
			DialogMessage dialog = (DialogMessage)SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
			int result = dialog.EvtAction();
			if( result != CalterexMessage.MSGID_NONE ){
				SceneManager().ExitScene( g, CalterexTypes.DIALOG_MESSAGE );
				m_State = STATE_MENU;
				m_Cnt = 0;
			}
		}
		/// <summary>
		/// Follows the same flow as UpdateBuyNG1, with its own message.
		/// </summary>
		private void UpdateBuyNG2( GL10 g, long elapsedtime ){
			switch( m_Cnt ){
			case 0:
				Message().text = StringTable.GetString( "BUY_NG2" );
				Message().mode = CalterexMessage.MSGID_OK;
				SceneManager().CallScene( g, CalterexTypes.DIALOG_MESSAGE );
				m_Cnt = 1;
				break;
			}
			DialogMessage dialog = (DialogMessage)SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
			int result = dialog.EvtAction();
			// This compares with 0, while the other handlers compare with CalterexMessage.MSGID_NONE.
			if( result != 0 ){
				SceneManager().ExitScene( g, CalterexTypes.DIALOG_MESSAGE );
				m_State = STATE_MENU;
				m_Cnt = 0;
			}
		}
		/// <summary>
		/// Asks with a yes/no message whether to go to the coin dialog. Yes enters STATE_COIN,
		/// which opens DialogCoins; any other answer returns to the menu.
		/// </summary>
		private void UpdateBuyNG3( GL10 g, long elapsedtime ){
			switch( m_Cnt ){
			case 0:
				Message().text = StringTable.GetString( "BUY_COIN" );
				Message().mode = CalterexMessage.MSGID_YESNO;
				SceneManager().CallScene( g, CalterexTypes.DIALOG_MESSAGE );
				m_Cnt = 1;
				break;
			}
			DialogMessage dialog = (DialogMessage)SceneManager().SubScene( CalterexTypes.DIALOG_MESSAGE );
			int result = dialog.EvtAction();
			if( result != CalterexMessage.MSGID_NONE ){
				SceneManager().ExitScene( g, CalterexTypes.DIALOG_MESSAGE );
				if( result == CalterexMessage.BUTTON_YES ){
					m_State = STATE_COIN;
					m_Cnt = 0;
				}else{
					m_State = STATE_MENU;
					m_Cnt = 0;
				}
			}
		}
		/// <summary>
		/// Shows the connection-error dialog and waits for its OK. It then closes this dialog with
		/// the error flag set, so the owner can react through EvtError.
		/// </summary>
		private void UpdateError( GL10 g, long elapsedtime ){
			switch( m_Cnt ){
			case 0:
				SceneManager().CallScene( g, CalterexTypes.DIALOG_CONNECTERROR );
				m_Cnt = 1;
				break;
			case 1:
				DialogConnectError dialog = (DialogConnectError)SceneManager().SubScene( CalterexTypes.DIALOG_CONNECTERROR );
				if( dialog.GetResult() == DialogConnectError.RESULT_OK ){
					SceneManager().ExitScene( g, CalterexTypes.DIALOG_CONNECTERROR );
					m_Close = true;
					m_Error = true;
				}
				break;
			}
		}
	}
}
