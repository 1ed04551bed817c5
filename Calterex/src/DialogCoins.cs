/*
 * Shows an in-app coin shop dialog, driven one frame at a time by Update through six states, each
 * with a sub-step counter. It starts by checking in-app billing support and delivering any pending
 * purchases. It then waits in a menu where one of six coin icons starts a purchase, or the cancel
 * button closes the dialog. Completed purchases are passed through a network scene, the returned
 * coin total is saved, and each purchase is consumed. Results go back to the owning scene through
 * the Evt flags. Nested message and connection-error scenes are opened and closed around each
 * step.
 */
using System.Text;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	public class DialogCoins : SceneBase
	{
		private const bool COINTEST = false;

		// 状態
		private const int STATE_READY = 0;			// 待機
		private const int STATE_MENU = 1;			// メニュー
		private const int STATE_BILLING = 2;		// アプリ内課金中
		private const int STATE_INAPPOK = 3;		// アプリ内課金完了
		private const int STATE_INAPPERR = 4;		// アプリ内課金エラー
		private const int STATE_ERROR = 5;			// 通信エラー

		// UI
		private SceneBase m_UIParent;
		private ContainerWidget m_UIScene;
		private ImageBox m_UIBoard;
		private ImageBox m_UILabel;
		private Label m_UIText;
		private ImageButtonView m_UIButton;
		private CoinIcon[] m_UICoinicon;

		/// <summary>
		/// Flags read by the owner through the Evt methods. m_Change is cleared at the start of
		/// every Update, so it lasts a single frame; the other flags are only ever set to true here
		/// and are reset by Initialize.
		/// </summary>
		private bool m_Change;
		private bool m_Close;
		private bool m_Error;
		private bool m_InappError;
		private bool m_Cancel;

		// 状態
		private int m_State;
		/// <summary>
		/// Sub-step within the current state. Every change of m_State also sets this to 0, so each
		/// state starts from its first step.
		/// </summary>
		private int m_Cnt;
		
		GL10 g = null;

		public DialogCoins(GameBase game)
			: base(game)
		{}
		
		public override void Initialize()
		{
			m_Close = false;
			m_Error = false;
			m_InappError = false;
			m_Cancel = false;

			m_State = STATE_READY;
			m_Cnt = 0;

			m_UIParent = this;
			
			UILoad();
		}
		
		public override void Destroy()
		{
			m_UIParent = null;
			
			UIUnload();
		}

		public override void Update(int elapsedtime)
		{
			// Once closed, no state runs again, so the flags raised on closing keep their values.
			if (m_Close) return;

			m_Change = false;
			
			switch (m_State){
			case STATE_READY:
				UpdateReady(g, elapsedtime);
				break;

			case STATE_MENU:
				UpdateMenu(g, elapsedtime);
				break;
			
			case STATE_BILLING:
				UpdateBilling(g, elapsedtime);
				break;
				
			case STATE_INAPPOK:
				UpdateInAppOK(g, elapsedtime);
				break;

			case STATE_INAPPERR:
				UpdateInAppError(g, elapsedtime);
				break;
			
			case STATE_ERROR:
				UpdateError(g, elapsedtime);
				break;
			}
		}
		
		public void Resume()
		{
			if (m_UICoinicon != null){
			}
		}

		public void Pause()
		{
			if (m_UICoinicon != null){
			}
		}

		public bool EvtChange()
		{
			return m_Change;
		}

		public bool EvtClose()
		{
			return m_Close;
		}
		
		public bool EvtError()
		{
			return m_Error;
		}

		public bool EvtInappError()
		{
			return m_InappError;
		}

		public bool EvtCancel()
		{
			return m_Cancel;
		}

		// UI初期化
		private void UILoad()
		{
			// The null check means a repeated UILoad does not build a second set of widgets.
			if (m_UIScene == null){
				m_UIScene = PSMUIView(Game().GetLayout());
				
				// ダイアログ背景
				m_UIBoard = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 39, 179, 562, 602));
				m_UIBoard.Image = Data().BmpBoard2;
				m_UIBoard.ImageScaleType = ImageScaleType.Center;

				// ビルダーらんたん
				m_UILabel = PSMUIImageView(m_UIScene, LocalScreen.Rect(this, 60, 200, 160, 60));
				m_UILabel.Image = Data().BmpLabel[9];
				m_UILabel.ImageScaleType = ImageScaleType.Center;
				
				// 文章
				m_UIText = PSMUITextView(m_UIScene, LocalScreen.Rect(this, 250, 200, 303, 105));
				m_UIText.Text = StringTable.GetString("SHOPDIST1");
				m_UIText.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
				m_UIText.Font.Size = LocalScreen.FontSize(this, 23);
				m_UIText.HorizontalAlignment = HorizontalAlignment.Left;
				m_UIText.VerticalAlignment = VerticalAlignment.Top;
				
				// やめるボタン
				m_UIButton = new ImageButtonView();
				m_UIButton.Reset(m_UIParent, m_UIScene, Data().BmpButton[0], Data().BmpButtonMask, new Rectangle(440, 720, 136, 52));
				m_UIButton.TouchActive(true);
				
				// コインアイコン
				m_UICoinicon = new CoinIcon[6];
				for (int ii = 0; ii < 6; ii++){
					m_UICoinicon[ii] = new CoinIcon();
					// The six icons form 3 columns by 2 rows, 180 apart across and 185 down; for
					// example ii=4 gives (80+1*180, 350+1*185) = (260, 535).
					m_UICoinicon[ii].Reset(m_UIParent, m_UIScene, Data().BmpCoin, Data().BmpCoinMask, new Vector2(80 + (ii%3) * 180, 350 + (ii/3) * 185));
					m_UICoinicon[ii].SetType(m_UIParent, ii);
					m_UICoinicon[ii].TouchActive(true);
				}
			}
		}

		// UI開放
		private void UIUnload()
		{
			if (m_UIScene != null){
				// The container is detached from the layout before it is disposed, and the widget
				// references are then dropped.
				Main().GetLayout().RemoveChild(m_UIScene);
				m_UIScene.Dispose();
				m_UIScene = null;

				m_UIBoard = null;
				m_UILabel = null;
				m_UIButton = null;
				m_UICoinicon = null;
			}
		}

		private void UpdateReady(GL10 g, int elapsedtime)
		{
			// Step 0: if billing is unsupported, go straight to the in-app error message;
			// otherwise start preparing and poll the check from step 1.
			if (m_Cnt == 0){
				if (InAppSupported() == false){
					m_State = STATE_INAPPERR;
					m_Cnt = 0;
				}
				else {
					InAppReady();
					m_Cnt = 1;
				}
			}
			else if (m_Cnt == 1){
				int res = InAppCheck();
				// After a successful check the six labels are rebuilt, so they show what
				// InAppPrice returns at that point.
				if (res == 0){
					for (int ii = 0; ii < 6; ii++){
						m_UICoinicon[ii].SetType(m_UIParent, ii);
					}
					
					// A non-null result is an undelivered purchase. The player is shown INAPP1,
					// and step 3 then moves to STATE_BILLING instead of the menu.
					if (InAppBilling() == null){
						m_Cnt = 2;
					}
					else {
						m_Cnt = 3;
						Message().text = StringTable.GetString("INAPP1");
						Message().mode = 1;
						SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
					}
				}
				else if(res == -1){
					m_State = STATE_ERROR;
					m_Cnt = 0;
				}
			}
			else if (m_Cnt == 2){
				m_State = STATE_MENU;
				m_Cnt = 0;
			}
			else if (m_Cnt == 3){
				DialogMessage dlg = (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);

				int action = dlg.EvtAction();
				// Any non-zero action from the message dialog dismisses it.
				if (action != 0){
					SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
					m_State = STATE_BILLING;
					m_Cnt = 0;
				}
			}
		}

		private void UpdateMenu(GL10 g, int elapsedtime)
		{
			// The first menu frame only moves to step 1, the idle step in which the cancel button
			// and coin icons are polled.
			if (m_Cnt == 0){
				m_Cnt++;
			}

			// Step 2 updates Network each frame. When its state reaches 3 or 4, it raises m_Change
			// and returns to the idle step.
			if (m_Cnt == 2){
				Network.Update(elapsedtime);
				
				if (Network.GetState() == 3 ||
					Network.GetState() == 4){
					m_Change = true;
					m_Cnt = 1;
				}
			}
			else if (m_Cnt == 3){
				int status = InAppStatus();
				if (status == 3){
					m_State = STATE_ERROR;
					m_Cnt = 0;
				}
				else if (status == 4){
					m_Cnt = 0;
				}
				else if (status == 2){
					m_State = STATE_BILLING;
					m_Cnt = 0;
				}
			}
			else if (m_UIButton != null && m_UIButton.OnEvented()){
				Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
				m_Close = true;
			}
			else if (m_UICoinicon != null){
				for (int ii = 0; ii < 6; ii++){
					if (m_UICoinicon[ii] != null){
						if (m_UICoinicon[ii].OnEvented()){
							if(m_Cnt != 2)
								m_Cnt = 3;
							
							// アプリ内課金の処理
							if (InAppPurchase(ii) == false){
								m_State = STATE_ERROR;
								m_Cnt = 0;
							}
							break;
						}
					}
				}
			}
		}

		private void UpdateBilling(GL10 g, int elapsedtime)
		{
			SceneNetworkConnect netcon = null;
			Purchase purchase;

			// Step 0 takes the next undelivered purchase and sends it over the network. When none
			// is left, the result message follows.
			if (m_Cnt == 0){
				purchase = InAppBilling();
				if (purchase != null){
					netcon = InstanceNetworkScene(g);
					netcon.StartBilling(purchase.getSku(), purchase.getOriginalJson(), purchase.getSignature());
					m_Cnt = 1;
				}
				else {
					m_State = STATE_INAPPOK;
					m_Cnt = 0;
				}
			}
			// 通信完了まで待つ
			else if (m_Cnt == 1){
				netcon = InstanceNetworkScene(g);
				// A result of 0 means still in progress, 1 means success, and any other value is
				// treated as a connection error.
				if (netcon.GetResult() != 0){
					if (netcon.GetResult() == 1){
						ArgInAppBilling arg = netcon.GetInAppBilling();
						// The coin total from the reply replaces the saved count and is written
						// out before the purchase is consumed.
						SaveData().SetCoin(arg.coin);
						SaveData().Save();
						
						// 課金完了
						purchase = InAppBilling();
						InAppConsume(purchase);
						
						m_Cnt = 2;
					}
					else {
						m_State = STATE_ERROR;
						m_Cnt = 0;
					}
					// The network scene is closed after either outcome.
					CloseNetworkScene(g);
				}
			}
			// アプリ内課金終了を待つ
			else if (m_Cnt == 2){
				// Status 2 loops back to step 0 for the next pending purchase, so queued purchases
				// are delivered one after another; other statuses keep waiting.
				if (InAppStatus() == 2){
					m_Cnt = 0;
				}
				else if (InAppStatus() == 3){
					m_State = STATE_ERROR;
					m_Cnt = 0;
				}
			}
		}
		
		private void UpdateInAppOK(GL10 g, int elapsedtime)
		{
			DialogMessage form = null;

			if (m_Cnt == 0){
				// Shows the coin total now held in save data.
				Message().text = StringTable.GetString("BUY6", SaveData().GetCoin());
				Message().mode = 1;
				SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
				m_Cnt = 1;
			}
			form = (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
			
			int action = form.EvtAction();
			if (action != 0) {
				SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
				m_State = STATE_MENU;
				m_Cnt = 0;
				// m_Change is raised for this frame as the dialog returns to the menu.
				m_Change = true;
			}
		}
		
		private void UpdateInAppError(GL10 g, int elapsedtime)
		{
			DialogMessage form = null;

			if (m_Cnt == 0){
				Message().text = StringTable.GetString("INAPP_NG2");
				Message().mode = 1;
				SceneManager().CallScene(g, CalterexTypes.DIALOG_MESSAGE);
			    InstanceFade(g).Clear();
				m_Cnt = 1;
			}
			form = (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);

			int action = form.EvtAction();
			if (action != 0){
				SceneManager().ExitScene(g, CalterexTypes.DIALOG_MESSAGE);
				
				// Both m_Close and m_InappError are set, so the owner can tell this closing apart
				// from a cancel or a connection error.
				m_Close = true;
				m_InappError = true;
			}
		}
		
		private void UpdateError(GL10 g, int elapsedtime)
		{
			DialogConnectError form = null;
			
			switch(m_Cnt){
			case 0:
				SceneManager().CallScene(g, CalterexTypes.DIALOG_CONNECTERROR);
				m_Cnt = 1;
				break;

			case 1:
				form = (DialogConnectError)SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);
				// Only result 1 dismisses the error dialog and closes the shop; any other result
				// keeps waiting.
				if (form.GetResult() == 1){
					SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONNECTERROR);
					
					m_Close = true;
					m_Error = true;
				}
				break;
			}
		}

		/// <summary>
		/// Coin pack button. Its label is resized to the lower part of the icon and filled with
		/// that pack's text and price.
		/// </summary>
		private class CoinIcon : ImageButtonView
		{
			public void SetType(SceneBase scene, int type)
			{
				scene.PSMUIResize(label, LocalScreen.Rect(scene, 0, 60, 114, 90));
				label.HorizontalAlignment = HorizontalAlignment.Center;
				label.VerticalAlignment = VerticalAlignment.Middle;
				label.Font.Size = LocalScreen.FontSize(scene, 19);
				label.TextColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
				
				SetText(scene, type);
			}
			
			/// <summary>
			/// Types 0 to 5 map to COIN1 to COIN6, each with InAppPrice at the same index; any
			/// other type leaves the label text as it was.
			/// </summary>
			public void SetText(SceneBase scene, int type)
			{
				if (type == 0) {
					label.Text = StringTable.GetString("COIN1", scene.Main().InAppPrice(0));
				}
				if (type == 1) {
					label.Text = StringTable.GetString("COIN2", scene.Main().InAppPrice(1));
				}
				if (type == 2) {
					label.Text = StringTable.GetString("COIN3", scene.Main().InAppPrice(2));
				}
				if (type == 3) {
					label.Text = StringTable.GetString("COIN4", scene.Main().InAppPrice(3));
				}
				if (type == 4) {
					label.Text = StringTable.GetString("COIN5", scene.Main().InAppPrice(4));
				}
				if (type == 5) {
					label.Text = StringTable.GetString("COIN6", scene.Main().InAppPrice(5));
				}
			}
		}
	}

	/// <summary>
	/// Holds a product identifier. UpdateBilling passes it and the other two getter values to
	/// StartBilling.
	/// </summary>
	public class Purchase
	{
		string sku;

		public Purchase(string sku)
		{
			this.sku = sku;
		}
		
		public string getSku()
		{
			return this.sku;
		}
		
		public string getOriginalJson()
		{
			return null;
		}
		
		public string getSignature()
		{
			return null;
		}
	}
}
