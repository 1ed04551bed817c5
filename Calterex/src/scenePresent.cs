/*
 * Shows the presents waiting on the server and lets the player claim one row, or all of them
 * through a second sprite button, applying what is received to the save data. Update dispatches on
 * m_State to one handler per state, with m_Cnt as the step inside it. Init fetches the list and
 * builds one scrolling UI row per present. Main polls the buttons, receive sends the claim and
 * applies the reply, message shows a confirmation, and error shows the connection-error dialog.
 * Claimed rows get presentid -1, which EnablePresentCount and the touch loops test. After each
 * handler runs, the claim-all button is disabled when nothing unclaimed is left.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using RF = Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;

using SG = Sce.PlayStation.HighLevel.GameEngine2D;

namespace Calterex
{
	public class ScenePresent : SceneBase
	{
		// ステータス
		private const int STATE_INIT = 0;
		private const int STATE_MAIN = 1;
		private const int STATE_RECV = 2;
		private const int STATE_MSG  = 3;
		private const int STATE_ERROR = 4;
		
		// モジュールキャッシュ
		private ModCache m_Mods;

		// スプライト
		private SpriteBatch  m_SprBatch;
		/// <summary>
		/// 0 is the title label and 1 is its text, drawn at the same position.
		/// </summary>
		private SpriteObjEX[]  m_SprLogo;
		/// <summary>
		/// 0 is back and 1 claims every present; button 1 is disabled whenever no unclaimed present
		/// remains.
		/// </summary>
		private SpriteButton[] m_SprButton;

		// UI設定
		private SceneBase      m_UIParent;
		/// <summary>
		/// Root UI container built on the game's layout in UpdateInit. Destroy removes and disposes
		/// it only if it was ever built.
		/// </summary>
		private ContainerWidget m_UIScene;
		private ScrollPanel     m_UIScrlPanel;
		private ContainerWidget m_UIScrlInner;
		/// <summary>
		/// One entry per present, in the same order as the arrays of m_Present, so index i of one
		/// always matches index i of the other.
		/// </summary>
		private PresentView[]   m_UIPresent;
		
		// ロード
		private ArgPresentList    m_Present;
		private ArgPresentReceive m_Receive;
		/// <summary>
		/// presentid of the single present to claim, or 0 to claim every present in one request.
		/// </summary>
		private int    m_RecvID;
		/// <summary>
		/// Shown name of the single claimed present, used in the confirmation text. It is null when
		/// all are claimed, or when that row had no name.
		/// </summary>
		private String m_RecvName;

		// ステータス
		private int m_State;
		private int m_Cnt;
		
		// 描画用
		private GL10 g = null;
		
		// プレゼント表示用
		private class PresentView
		{
			public ContainerWidget     view;
			public ImageBox      back;
			public ImageBox      icon;
			public Label         name;
			public Label         series;
			public Label         desc;
			public Label         time;
			public ImageButtonView button;
			public ImageBox      mask;
		}

		public ScenePresent(GameBase game) : base(game)
		{
			// The cache lives as long as the scene object; both Initialize and Destroy unload it
			// against m_UIParent.
			m_Mods = new ModCache();
		}

		public override void Initialize()
		{
			InstanceBackGround(g);
			InstanceLabo(g);

			// システム設定
			m_SprBatch = new SpriteBatch();
			m_SprLogo = new SpriteObjEX[2];
			m_SprButton = new SpriteButton[2];
			
			m_SprLogo[0] = new SpriteObjEX();
			m_SprLogo[0].Reset(Data().SpdLabel[1]);
			m_SprLogo[0].Position = new Vector2(320.0f,  50.0f);
			
			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset(Data().SpdFont[45]);
			m_SprLogo[1].Position = m_SprLogo[0].Position;
			
			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset(Data().SpdButton[1]);
			m_SprButton[0].Position(new Vector2( 70.0f,  80.0f));
			m_SprButton[0].Reserve(new Vector2( 20.0f,  20.0f));

			m_SprButton[1] = new SpriteButton();
			m_SprButton[1].Reset(Data().SpdButton[5]);
			m_SprButton[1].Position(new Vector2(320.0f, 150.0f));

			AddChild(m_SprBatch);
			m_SprBatch.Add(m_SprLogo);
			m_SprBatch.Add(m_SprButton);
			
			// ロード設定
			m_Present = null;
			m_Receive = null;
			m_RecvID = 0;
			m_RecvName = null;
			m_State = STATE_INIT;
			m_Cnt = 0;

			// UI設定
			m_UIParent = this;
			m_UIScene = null;
			m_UIScrlPanel = null;
			m_UIScrlInner = null;
			m_UIPresent = null;
			
			// モジュール
			m_Mods.Unload(m_UIParent);
			
			// サウンド
			Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_menu, true);
		}
		
		public override void Destroy()
		{
			RemoveChild(m_SprBatch, true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprLogo = null;
			m_SprButton = null;
			
			m_Present = null;
			m_Receive = null;
			m_RecvID = 0;
			m_RecvName = null;
			
			// UI解放
			if (m_UIScene != null) {
				Main().GetLayout().RemoveChild(m_UIScene);
				m_UIScene.Dispose();
				m_UIScene = null;
				m_UIScrlPanel = null;
				m_UIScrlInner = null;
				m_UIPresent = null;
			}

			// モジュール
			m_Mods.Unload(m_UIParent);
			m_UIParent = null;
		}
		
		public override void Update(int elapsedtime)
		{
			// ステータス実行
			switch (m_State) {
				case STATE_INIT:  UpdateInit(g, elapsedtime);  break;
				case STATE_MAIN:  UpdateMain(g, elapsedtime);  break;
				case STATE_RECV:  UpdateReceive(g, elapsedtime);  break;
				case STATE_MSG:   UpdateMessage(g, elapsedtime);  break;
				case STATE_ERROR: UpdateError(g, elapsedtime);  break;
			}
			
			// プレゼント受取ボタン制御
			int npresent = EnablePresentCount();
			// Runs after the state handler, so the button already reflects any present claimed in
			// this frame.
			m_SprButton[1].Disable(npresent == 0);
		}
		
		// 有効(未持ち帰り)なプレゼント数
		private int EnablePresentCount()
		{
			// Returns 0 while the list has not arrived. Only ids above 0 count, so claimed rows,
			// set to -1, drop out.
			int  count = 0;
			if (m_Present != null) {
				for (int i = 0; i < m_Present.count; i++) {
					if (m_Present.presentid[i] > 0) {
						count++;
					}
				}
			}
			return count;
		}
		
		// 初期化
		public void UpdateInit(GL10 g, long elapsedtime)
		{
			SceneNetworkConnect scenenc = null;

			// Step 0 starts the list request and disables the claim-all button, step 1 waits for
			// the reply, and step 2 builds the UI.
			if (m_Cnt == 0) {
				scenenc = InstanceNetworkScene(g);
				scenenc.StartPresentList();
				m_SprButton[1].Disable(true);
				m_SprButton[1].Update(this);
				m_Cnt = 1;
			} else if (m_Cnt == 1) {
				scenenc = InstanceNetworkScene(g);
				if (scenenc.GetResult() != 0) {
					if (scenenc.GetResult() == 1) {
						// The list is cloned before CloseNetworkScene, so the scene keeps its own
						// copy after the network scene closes.
						m_Present = scenenc.GetPresentList().Clone();
						m_Cnt = 2;
					} else {
						m_State = STATE_ERROR;
						m_Cnt = 0;
					}
					CloseNetworkScene(g);
				}
			} else if (m_Cnt == 2) {
				// モジュールロード
				m_State = STATE_MAIN;
				m_Cnt = 0;
				
				// Id-to-text tables for event names, present kinds, and item names and series. An
				// id missing from a table leaves the matching text null.
				Dictionary<int,String>  text_tournament   = Data().Mods.LoadString(Game(), Server.STRINGS_EVENTMONTH);
				Dictionary<int,String>  text_activity     = Data().Mods.LoadString(Game(), Server.STRINGS_EVENTWEEK);
				Dictionary<int,String>  text_present_kind = Data().Mods.LoadString(Game(), Server.STRINGS_PRESENTTYPE);
				Dictionary<int,String>  text_pet_name     = Data().Mods.LoadString(Game(), Server.STRINGS_KABUNAME);
				Dictionary<int,String>  text_pet3_name    = Data().Mods.LoadString(Game(), Server.STRINGS_AVATARNAME);
				Dictionary<int,String>  text_pet3_series  = Data().Mods.LoadString(Game(), Server.STRINGS_AVATARSERIES);
				Dictionary<int,String>  text_item_name    = Data().Mods.LoadString(Game(), Server.STRINGS_STAMPNAME);
				Dictionary<int,String>  text_item_series  = Data().Mods.LoadString(Game(), Server.STRINGS_STAMPSERIES);
				Dictionary<int,String>  text_prize        = Data().Mods.LoadString(Game(), Server.STRINGS_ITEMNAME);

				// UIシーン
				m_UIScene = PSMUIView(Game().GetLayout());
				
				// UIスクロール
				m_UIScrlPanel = PSMUIScrollView(m_UIScene, LocalScreen.Rect(this,  75.0f, 210.0f,  490.0f, 580.0f));
				
				// プレゼント設定
				int  count = m_Present.count;
				// Rows are 180 units tall, so the inner view grows with the count. For 3 presents
				// it is 540 high inside the 580-high scroll panel, and an empty list gives height
				// 0.
				int  pheight = 180;
				int  height = pheight * count;
				m_UIScrlInner = PSMUIView(m_UIScrlPanel, LocalScreen.Rect(this,  0.0f, 0.0f,  490.0f, height));
				m_UIPresent = new PresentView[count];
				for (int i = 0; i < count; i++) {
					m_UIPresent[i] = new PresentView();
					m_UIPresent[i].view = PSMUIView(m_UIScrlInner, LocalScreen.Rect(this,  0, i*pheight,  490, pheight));
					m_UIPresent[i].back = PSMUIImageView(m_UIPresent[i].view, LocalScreen.Rect(this,  0.0f, 0.0f,  481.0f, 163.0f));
					m_UIPresent[i].back.Image = Data().BmpBoard6;
					m_UIPresent[i].back.ImageScaleType = ImageScaleType.Stretch;

					// アイコン設定
					int kind = m_Present.itemkind[i];
					int id = m_Present.itemid[i];
					int series = m_Present.itemseries[i];
					// The icon is loaded through the module cache, keyed by item kind and id.
					ImageAsset img = m_Mods.LoadIcon(m_UIParent, kind, id);
					m_UIPresent[i].icon = PSMUIImageView(m_UIPresent[i].view, LocalScreen.Rect(this,  16, 16,  96, 96));
					m_UIPresent[i].icon.Image = img;
					m_UIPresent[i].icon.ImageScaleType = ImageScaleType.Stretch;
					
					// 名称
					String  wname = null;
					// Kind 1 appends the count to the prize name, for example the prize text plus
					// " x5" for itemcount 5. Kinds 2 to 4 use their own name tables, and any other
					// kind leaves the name null.
					if (kind == 1) {
						if (text_prize.ContainsKey(id)) {
							wname = text_prize[id] + " x" + m_Present.itemcount[i];
						}
					} else if (kind == 2) {
						if (text_pet_name.ContainsKey(id)) {
							wname = text_pet_name[id];
						}
					} else if (kind == 3) {
						if (text_pet3_name.ContainsKey(id)) {
							wname = text_pet3_name[id];
						}
					} else if (kind == 4) {
						if (text_item_name.ContainsKey(id)) {
							wname = text_item_name[id];
						}
					}

					m_UIPresent[i].name = PSMUITextView(m_UIPresent[i].view, LocalScreen.Rect(this,  130.0f, 5.0f,  340.0f, 40.0f));
					m_UIPresent[i].name.Text = wname;
					m_UIPresent[i].name.TextColor = new UIColor(0f,0f,0f,1f);
					m_UIPresent[i].name.Font.Size = LocalScreen.FontSize(this, 24);
					m_UIPresent[i].name.HorizontalAlignment = HorizontalAlignment.Left;
					m_UIPresent[i].name.VerticalAlignment = VerticalAlignment.Center;
					
					// 系列
					if (kind == 3 || kind == 4) {
						String  serrare = null;
						if (kind == 3) {
							if (text_pet3_series.ContainsKey(series)) {
								serrare = text_pet3_series[series];
							}
						} else {
							if (text_item_series.ContainsKey(series)) {
								serrare = text_item_series[series];
							}
						}

						m_UIPresent[i].series = PSMUITextView(m_UIPresent[i].view, LocalScreen.Rect(this,  130.0f, 38.0f,  340.0f, 40.0f));
						m_UIPresent[i].series.Text = serrare;
						m_UIPresent[i].series.TextColor = new UIColor(0f,0f,0f,1f);
						m_UIPresent[i].series.Font.Size = LocalScreen.FontSize(this, 18);
						m_UIPresent[i].series.HorizontalAlignment = HorizontalAlignment.Left;
						m_UIPresent[i].series.VerticalAlignment = VerticalAlignment.Center;
					}
						
					// 説明文
					String  msg = null;
					String  format;
					// A positive eventid fills %1 in the kind text: presentkind 10 takes an
					// activity name, and any other kind takes a tournament name. Ids missing from
					// the string tables leave the text empty.
					if (m_Present.eventid[i] > 0) {
						String  evname = null;
						text_present_kind.TryGetValue(m_Present.presentkind[i], out format);
						if (m_Present.presentkind[i] == 10) {
							text_activity.TryGetValue(m_Present.eventid[i], out evname);
						} else {
							text_tournament.TryGetValue(m_Present.eventid[i], out evname);
						}
						if (format != null) {
							msg = format.Replace("%1", evname ?? "");
						}
					} else {
						// Without an event the kind text is used unchanged; an unknown kind leaves
						// msg null.
						text_present_kind.TryGetValue(m_Present.presentkind[i], out msg);
					}
					m_UIPresent[i].desc = PSMUITextView(m_UIPresent[i].view, LocalScreen.Rect(this,  130.0f, 72.0f,  340.0f, 60.0f));
					m_UIPresent[i].desc.Text = msg;
					m_UIPresent[i].desc.TextColor = new UIColor(0f,0f,0f,1f);
					m_UIPresent[i].desc.Font.Size = LocalScreen.FontSize(this, 18);
					m_UIPresent[i].desc.HorizontalAlignment = HorizontalAlignment.Left;
					m_UIPresent[i].desc.VerticalAlignment = VerticalAlignment.Top;
					
					// 受取可能日
					String  recvdate = StringTable.GetString("PRESENT", Server.ToDate(m_Present.limittime[i]));
					m_UIPresent[i].time = PSMUITextView(m_UIPresent[i].view, LocalScreen.Rect(this,  100.0f,110.0f,  200.0f, 40.0f));
					m_UIPresent[i].time.Text = recvdate;
					m_UIPresent[i].time.TextColor = new UIColor(0f,0f,0f,1f);
					m_UIPresent[i].time.Font.Size = LocalScreen.FontSize(this, 18);
					m_UIPresent[i].time.HorizontalAlignment = HorizontalAlignment.Left;
					m_UIPresent[i].time.VerticalAlignment = VerticalAlignment.Center;
					
					// 受取ボタン
					m_UIPresent[i].button = new ImageButtonView();
					// The rectangle is in row coordinates: 320 to 456 in X and 100 to 152 in Y,
					// inside the 481x163 background.
					m_UIPresent[i].button.Reset(m_UIParent,
												m_UIPresent[i].view,
												Data().BmpButton[4],
												Data().BmpButtonMask,
												new Rectangle(320.0f, 100.0f,  136.0f, 52.0f));
					m_UIPresent[i].button.TouchActive(true);
					
					// 透過マスク
					m_UIPresent[i].mask = PSMUIImageView(m_UIPresent[i].view, LocalScreen.Rect(this,  0.0f, 0.0f,  481.0f, 163.0f));
					m_UIPresent[i].mask.Image = Data().BmpBoard6Mask;
					m_UIPresent[i].mask.ImageScaleType = ImageScaleType.Stretch;
					m_UIPresent[i].mask.Visible = false;
				}
				m_UIScrlPanel.PanelWidth = m_UIScrlInner.Width;
			}
		}
		
		// メイン
		public void UpdateMain(GL10 g, long elapsedtime)
		{
			SceneLabo scenelabo = null;

			// ラボ
			if (m_Cnt == 0) {
				scenelabo = InstanceLabo(g);
				scenelabo.RefreshValue();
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
					if (i == 0) {
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						// Before leaving, the unclaimed count is stored, and the save is written
						// only when that count differs from the stored value.
						SceneManager().NextScene(CalterexTypes.SCENE_MODE);

						// 持ち帰りプレゼントがあれば通知する
						int  npresent = EnablePresentCount();
						if (npresent != SaveData().GetPresent()) {
							SaveData().SetPresent(npresent);
							SaveData().Save();
						}
					} else if (i == 1) {
						// Id 0 with no name selects the claim-all request and the PRESENTGET1
						// message.
						m_RecvID = 0;
						m_RecvName = null;
						m_State = STATE_RECV;
						m_Cnt = 0;
					}
				}
			}

			// プレゼント受け取りボタン
			if (m_UIPresent != null) {
				for (int i = 0; i < m_UIPresent.Length; i++) {
					if (m_UIPresent[i] == null || m_UIPresent[i].button == null) {
						continue;
					}
					
					// The first row whose button fired wins. Its id and shown name are kept for
					// the request and the message; a null name falls back to the claim-all
					// message.
					if (m_UIPresent[i].button.OnEvented()) {
						m_RecvID = m_Present.presentid[i];
						m_RecvName = m_UIPresent[i].name.Text;
						m_State = STATE_RECV;
						m_Cnt = 0;
						break;
					}
				}
			}
		}
		
		// 受け取り
		private void UpdateReceive(GL10 g, long elapsedtime)
		{
			SceneNetworkConnect  scenenc = null;
			
			// Step 0 sends the request and turns off touch on each unclaimed row, so no second
			// claim starts while waiting. The reply is then polled at m_Cnt 2.
			if (m_Cnt == 0) {
				scenenc = InstanceNetworkScene(g);
				scenenc.StartPresentReceive(m_RecvID);
				m_Cnt = 1;

				for (int i = 0; i < m_UIPresent.Length; i++) {
					if (m_Present.presentid[i] != -1) {
						m_UIPresent[i].button.TouchActive(false);
					}
				}
				m_Cnt = 2;
			} else if (m_Cnt == 2) {
				scenenc = InstanceNetworkScene(g);
				if (scenenc.GetResult() != 0) {
					if (scenenc.GetResult() == 1) {
						// Cloned before the network scene is closed, as with the list.
						m_Receive = scenenc.GetPresentReceive().Clone();
						m_Cnt = 3;
					} else {
						m_State = STATE_ERROR;
						m_Cnt = 0;
					}
					CloseNetworkScene(g);
				}
			} else if (m_Cnt == 3) {
				// プレゼント受け取り
				bool  error = false;
				
				// An entry with a nonzero result flags an error while the remaining entries are
				// still applied. Any error then sends the scene to the error dialog and skips
				// SaveData().Save.
				for (int i = 0; i < m_Receive.count; i++) {
					if (m_Receive.result[i] != 0) {
						error = true;
						continue;
					}
					
					int  itemkind = m_Receive.itemkind[i];
					int  itemid = m_Receive.itemid[i];
					int  itemcount = m_Receive.itemcount[i];
					// Only kind 1 entries change save data: itemcount goes to the setter chosen by
					// itemid, and other kinds or unknown ids are passed over.
					if (itemkind == 1) {
						if (itemid == 100) {
							SaveData().SetCoin(itemcount);
						} else if (itemid == 200) {
							SaveData().SetContinueKabu(itemcount);
						} else if (itemid == 201) {
							SaveData().SetBattleStock(itemcount);
						} else if (itemid == 300) {
							SaveData().SetItem1(itemcount);
						} else if (itemid == 301) {
							SaveData().SetItem2(itemcount);
						} else if (itemid == 302) {
							SaveData().SetItem3(itemcount);
						}
					}
				}
				
				if (error) {
					m_State = STATE_ERROR;
					m_Cnt = 0;
				} else {
					SaveData().Save();
					m_State = STATE_MSG;
					m_Cnt = 0;
					
					// All rows are marked when m_RecvID is 0, otherwise only the row with that id.
					// Their presentid of -1 keeps their buttons off when touch is restored after
					// the message.
					for (int i = 0; i < m_UIPresent.Length; i++) {
						if (m_RecvID == 0 || m_RecvID == m_Present.presentid[i]) {
							m_Present.presentid[i] = -1;
							m_UIPresent[i].button.TouchDisable();
							m_UIPresent[i].mask.Visible = true;
						}
					}
				}
			}
		}
		
		// メッセージ
		private void UpdateMessage(GL10 g, long elapsedtime)
		{
			DialogMessage  dialogmsg = null;
			int  ans = 0;
			
			if (m_Cnt == 0) {
				// Null means a claim of all presents, or a claimed row whose name text was null.
				if (m_RecvName == null) {
					Message().text = StringTable.GetString("PRESENTGET1");
				} else {
					Message().text = StringTable.GetString("PRESENTGET2", m_RecvName);
				}
				Message().mode = 1;
				SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
				m_Cnt = 1;
			} else if (m_Cnt == 1) {
				dialogmsg = (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
				ans = dialogmsg.EvtAction();
				// EvtAction returns 0 until the player answers. On any other value the dialog
				// closes, touch returns to every unclaimed row, and the scene goes back to main.
				if (ans != 0) {
					SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
					m_Cnt = 2;
					
					for (int i = 0; i < m_UIPresent.Length; i++) {
						if (m_Present.presentid[i] != -1) {
							m_UIPresent[i].button.TouchActive(true);
						}
					}
					m_State = STATE_MAIN;
					m_Cnt = 0;
				}
			}
		}
		
		// エラー
		private void UpdateError(GL10 g, long elapsedtime)
		{
			DialogConnectError  dialogerr = null;
			switch (m_Cnt) {
				case 0:
					SceneManager().CallScene(g, CalterexTypes.DIALOG_CONNECTERROR);
					m_Cnt = 1;
					break;
				case 1:
					dialogerr = (DialogConnectError)SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);
					// Only a result of 1 closes the dialog and passes on to SceneConnectError;
					// until then this step repeats each frame.
					if (dialogerr.GetResult() == 1) {
						SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONNECTERROR);
						SceneConnectError(g);
					}
					break;
			}
		}
	}
}
