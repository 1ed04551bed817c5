/*
 * Runs the continue prompt as a state machine driven by Update, ending with RESULT_YES or
 * RESULT_NO in m_result. It starts with a ten-second countdown and yes and no buttons. A yes press
 * fetches the shop list; a positive saved item count goes straight to the continue request,
 * otherwise message and item dialogs offer a purchase first. Any network failure passes through
 * the connect-error dialog to RESULT_NO. m_State selects the step, m_Cnt is the sub-step within
 * it, and Update stops once m_result is set.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Calterex
{
	//--------------------------------
    // DialogContinue
    //--------------------------------
	public class DialogContinue : SceneBase
	{
		private const  int STATE_MAIN		 =  0; // タイトル (操作説明)
		private const  int STATE_KABU		 =  1; // カブデータ確認
		private const  int STATE_BUYKABU	 =  2; // カブ購入
		private const  int STATE_CONTINUE	 =  3; // コンティニュー
		private const  int STATE_ERROR		 =  4; // エラー

		public const int RESULT_UNKNOWN = 0;
		public const int RESULT_YES = 1;
		public const int RESULT_NO = 2;
		
		private int m_result;

		/// <summary>
		/// Countdown in milliseconds; only UpdateMain decrements it.
		/// </summary>
		private int m_timer;
		/// <summary>
		/// Copy of the shop data from the list request, later handed to the purchase dialog.
		/// </summary>
		private ArgShop 	m_Shop;

		private SpriteBatch    		m_SprBatch;			// スプライト管理
		private SpriteObjEX    		m_SprLogo;			// ロゴ
		private SpriteButton   		[] m_SprButton;		// ボタン
		private SpriteObjEX    		[] m_SprCount;		// 残り時間

		private int			m_State;
		/// <summary>
		/// Sub-step within the current m_State; each handler advances it, and every state change
		/// resets it to 0.
		/// </summary>
		private int			m_Cnt;
		
		private object		g = null;


		//--------------------------------
		// [ 初期化 ]
		//--------------------------------
		public DialogContinue(GameBase game) : base(game){}

		//--------------------------------
		// [ 初期化 ]
		//--------------------------------
		public override void Initialize() {
			base.Initialize();
			m_result = RESULT_UNKNOWN;
			// Starts just under 11 seconds so the displayed count begins at 10: 10999/1000 = 10.
			m_timer = 10999;
			
			m_SprBatch = new SpriteBatch();
			m_SprLogo = new SpriteObjEX();
			m_SprButton  = new SpriteButton[2];
			m_SprCount  = new SpriteObjEX[2];


			//---- ロゴ
			m_SprLogo.Reset(Data().SpdFont[67]);	
			m_SprLogo.Position = new Vector2(320, 400);

			//---- ボタン
			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset(Data().SpdButton[2], Data().SpdFont[69]);								// YES
			m_SprButton[0].Position(new Vector2(190, 580));
			
			m_SprButton[1] = new SpriteButton();
			m_SprButton[1].Reset(Data().SpdButton[2], Data().SpdFont[70]);								// NO
			m_SprButton[1].Position(new Vector2(450, 580));


			//---- カウント
			for (int i = 0; i < 2; i++) {
				m_SprCount[i] = new SpriteObjEX();
				m_SprCount[i].Reset();
			}


			//---- このシーンにスプライト配置
			AddChild(m_SprBatch);

			m_SprBatch.Add(m_SprLogo);		// ロゴ配置

			m_SprBatch.Add(m_SprButton);		// ボタン配置

			m_SprBatch.Add(m_SprCount);		// 時間残り配置


			m_State = STATE_MAIN;
			m_Cnt = 0;
			
			m_Shop = null;
		}
		
		//--------------------------------
		// [ 破棄 ]
		//--------------------------------
		public override void Destroy() {
			RemoveChild(m_SprBatch, true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			
			m_SprLogo = null;			// ロゴ
			m_SprButton = null;	// ボタン
			m_SprCount = null;	// 残り時間
			
			m_Shop = null;
		}

		//--------------------------------
		// [ 行動 ]
		//--------------------------------
		public override void Update(int elapsedtime) {
			// A recorded result freezes the dialog, so no state acts after the outcome is known.
			if (m_result != RESULT_UNKNOWN) return;

			switch (m_State)
			{
				case STATE_MAIN:   	UpdateMain(g, elapsedtime); 	break;		// タイトル
				case STATE_KABU:   	UpdateKabu(g, elapsedtime); 	break;		// カブデータ確認
				case STATE_BUYKABU:	UpdateBuyKabu(g, elapsedtime); 	break;		// カブ購入
				case STATE_CONTINUE:UpdateContinue(g, elapsedtime); break;		// コンティニュー
				case STATE_ERROR:	UpdateError(g, elapsedtime); 	break;		// エラー
			}
		}

		//--------------------------------
		// [ 結果取得 ]
		//--------------------------------
		public int GetResult() {
			return m_result;
		}

		//--------------------------------
		// はい
		//--------------------------------
		private void HandleBtnYesButtonAction() {
			HandleBtnYesButtonAction(null, null);
		}

		private void HandleBtnYesButtonAction(System.Object sender, Sce.PlayStation.HighLevel.UI.TouchEventArgs e) {
			m_result = RESULT_YES;
			Sound().PlaySe(CalterexTypes.Se.se_button_ok);
		}

		private void UpdateMain(object g, int elapsedtime)
		{
			//---- 時間経過管理
			m_timer -= elapsedtime; 

			// Whole seconds left, clamped to 0..10 for the two-digit display. After 4000 ms,
			// 6999/1000 = 6; with 999 to 1 ms left it shows 0.
			int gauge = Clamp(m_timer/1000, 0, 10);
			BuildScoreSpriteCENTER(250, 430, m_SprCount, 2, gauge, Data().SpdNums1, 0, 1.0f);
			

			//---- 次のタイトルへ(もしくはタイトル)
			if (m_timer <= 0) {
				// Running out of time counts as declining.
				HandleBtnNoButtonAction();
				return;
			}

			
			//---- ボタンの動き設定
			for (int i = 0; i < m_SprButton.Length; i++) {
				// Each button is updated before its release is checked. Releasing YES (index 0)
				// starts the shop-list step; releasing NO declines.
				m_SprButton[i].Update(this);
				if (m_SprButton[i].EvtRelease()) {
					if (i == 0) {
						m_State = STATE_KABU;
						m_Cnt = 0;
					} else if (i == 1) {
						HandleBtnNoButtonAction();							// 断る
					}
				}		
			}
			
		}

		//--------------------------------
		// いいえ
		//--------------------------------
		private void HandleBtnNoButtonAction() {
			HandleBtnNoButtonAction(null, null);
		}

		private void HandleBtnNoButtonAction(System.Object sender, Sce.PlayStation.HighLevel.UI.TouchEventArgs e) {
			m_result = RESULT_NO;
			Sound().PlaySe(CalterexTypes.Se.se_button_ok);
		}

		private void UpdateKabu(object g, int elapsedtime)
		{

			SceneNetworkConnect con = null;

			if(m_Cnt == 0) {
				// Sub-step 0 obtains the network scene, starts the shop-list request and then
				// waits in sub-step 1.
				con = InstanceNetworkScene(g);
				con.StartShopList();
				m_Cnt++;
			}else if(m_Cnt == 1) {
				con = InstanceNetworkScene(g);
				// A GetResult of 0 means still pending and 1 means success; any other value leads
				// to the error state. In both finished cases the network scene is closed.
				if (con.GetResult() != 0) {
					if(con.GetResult() == 1){
						// Cloned before the network scene is closed below.
						m_Shop = con.GetShop().Clone();					

						// The continue item count and coins are saved before branching; a positive
						// count skips the purchase step.
						SaveData().SetContinueKabu(m_Shop.itemM);
						SaveData().SetCoin(m_Shop.coin);
						SaveData().Save();
						if(m_Shop.itemM > 0) {
							m_State = STATE_CONTINUE;
							m_Cnt = 0;
						}else {
							m_State = STATE_BUYKABU;
							m_Cnt = 0;
						}
					}else {
						m_State = STATE_ERROR;
						m_Cnt = 0;
					}
					CloseNetworkScene(g);
				}
			}
		}

		//--------------------------------
		// カブ購入
		//--------------------------------
		private void UpdateBuyKabu(object g, int elapsedtime)
		{
			if(m_Cnt == 0) {
				// Sub-step 0 opens a message dialog in mode 2 with the purchase prompt; sub-step 1
				// waits for its answer.
				Message().text = StringTable.GetString("CONTINUE1");
				Message().mode = 2;
				SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
				m_Cnt++;
			}else if(m_Cnt == 1) {
				DialogMessage d= (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
				// 0 means no answer yet, 2 moves on to the purchase dialog, and any other answer
				// declines.
				int ret = d.EvtAction();
				if(ret != 0){
					SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
					if(ret==2){
						m_Cnt = 2;
					}else{
						HandleBtnNoButtonAction();							// 断る
					}
				}
			}else if(m_Cnt == 2) {
				// The item dialog is opened and set up in the same frame, with the saved shop list
				// and product 2.
				SceneManager().CallScene(g, CalterexTypes.DIALOG_ITEM1);
				DialogItemBuy d = (DialogItemBuy)SceneManager().SubScene(CalterexTypes.DIALOG_ITEM1);
				d.ShopList(m_Shop);
				d.Product(2);
				d.Filter(false);
				m_Cnt++;
			}else if(m_Cnt == 3) {
				DialogItemBuy d = (DialogItemBuy)SceneManager().SubScene(CalterexTypes.DIALOG_ITEM1);
				bool close = d.EvtClose();
				bool error = d.EvtError();
				if(close){
					SceneManager().ExitScene(g, CalterexTypes.DIALOG_ITEM1);
					// Closing counts as success only if the dialog reported no error and the saved
					// continue count is now positive; otherwise the player declines.
					if(error || SaveData().GetContinueKabu()<=0){
						HandleBtnNoButtonAction();							// 断る
					}else{
						m_State = STATE_CONTINUE;
						m_Cnt = 0;
					}
				}
			}
		}

		//--------------------------------
		// コンティニュー
		//--------------------------------
		private void UpdateContinue(object g, int elapsedtime)
		{
			SceneNetworkConnect con = null;
			
			if(m_Cnt == 0) {
				con = InstanceNetworkScene(g);
				// Sends the continue request, which sub-step 1 polls like the shop-list step.
				con.StartContinue();
				m_Cnt++;
			}else if(m_Cnt == 1) {
				con = InstanceNetworkScene(g);
				if (con.GetResult() != 0) {
					if(con.GetResult() == 1){
						// The reply's item count is saved before RESULT_YES is recorded.
						ArgContinue cont = con.GetContinue();					
						SaveData().SetContinueKabu(cont.itemM);
						SaveData().Save();
						HandleBtnYesButtonAction();
					}else {
						m_State = STATE_ERROR;
						m_Cnt = 0;
					}
					CloseNetworkScene(g);
				}
			}
		}

		//--------------------------------
		// エラー
		//--------------------------------
		private void UpdateError(object g, int elapsedtime)
		{
			// Sub-step 0 opens the connect-error dialog; sub-step 1 waits for its OK and then
			// records RESULT_NO, so every network failure ends as a decline.
			switch (m_Cnt){
				case 0:
						SceneManager().CallScene(g, CalterexTypes.DIALOG_CONNECTERROR);
						m_Cnt++;
						break;
				case 1:
						DialogConnectError d = (DialogConnectError)SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);
						int ret = d.GetResult();
						if(ret == DialogConnectError.RESULT_OK){
							SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONNECTERROR);
							HandleBtnNoButtonAction();							// 断る
						}
						break;
			}
		}
	}
}
