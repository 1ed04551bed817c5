/*
 * Runs the game on top of GameBase. A startup state machine in Update reads the system language
 * and loads save data. It then builds the shared data, match and message objects, registers every
 * scene and dialog type with the SceneManager, and starts a fade overlay and the logo scene.
 * Scenes keep updating until LoadComplete turns true; then the title scene is queued and the main
 * state begins, where each frame updates the SceneManager unless the purchase dialog is running.
 * The remaining methods wrap one InAppPurchaseDialog as a polled step machine and report purchase
 * results as integers or booleans.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Services;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;

using Hound;
using Hound.Input;



namespace Calterex
{
	public class CalterexActivity : GameBase
	{
		/// <summary>
		/// Stays null here; it is only passed through as CallScene's first argument.
		/// </summary>
		private GL10 g = null;


		private CalterexData m_Data;
		public CalterexData Data() { return m_Data; }

		private CalterexMatch m_Match;
		public CalterexMatch Match() { return m_Match; }
		
		private CalterexMessage m_Message;
		public CalterexMessage Message() { return m_Message; }
		
		private SceneManager m_SceneManager;
		public SceneManager SceneManager() { return m_SceneManager; }
		
		private const int STATE_STARTUP = 0;
		private const int STATE_SCN_MAIN = 1;
		/// <summary>
		/// m_State chooses between startup and main handling, while m_StartupState steps 0, 1, then
		/// 3 during startup. Step 0 runs once because it advances the step itself.
		/// </summary>
		private int m_State;
		private int m_StartupState;
		
		private SaveData m_SaveData;
		public SaveData SaveData() { return m_SaveData;}

		// 通信予選/本線/CPU戦 0,1,2
		private int m_GameMode;
		public int GameMode() { return m_GameMode; }
		public void GameMode(int value) { m_GameMode = value;}
		
		// ゲームの難易度
		private int m_GameLevel;
		public int GameLevel() { return m_GameLevel; }
		public void GameLevel(int value) { m_GameLevel = value;}
		
		// ゲームのパワーバランス調整係数[%]
		private int m_GameHosei;
		public int GameHosei() { return m_GameHosei; }
		public void GameHosei(int value) { m_GameHosei = value;}

		// 通信シーケンスの1系統である＂イベント＂の途中か否か．
		private int m_EventHistory;
		public int EventHistory() { return m_EventHistory; }
		public void EventHistory(int value) { m_EventHistory = value;}

		// ログイン時間. クールタイム関連
		private long m_LoginTime;
		public long LoginTime() { return m_LoginTime; }
		public void LoginTime(long value) { m_LoginTime = value;}

		// 回線制限時間
		private long m_Timelimit;
		public long LimitTime() { return m_Timelimit; }
		public void LimitTime(long value) { m_Timelimit = value;}

		private bool m_isErrorBack;
		public bool IsErrorBack() { return m_isErrorBack; }
		public void IsErrorBack(bool value) { m_isErrorBack = value;}

		// 言語設定
		private string m_Language;
		public string Language() { return m_Language;}
		private bool m_isLangJapanese;
		public bool IsLangJapanese() { return m_isLangJapanese;}

		/// <summary>
		/// Cleared in Initialize and read only in startup step 1. Setting it true through the
		/// public setter is what moves startup past the logo phase.
		/// </summary>
		public bool LoadComplete { get; set; }

		/// <summary>
		/// Called once by GameBase.Run before the loop. Anything that depends on language or save
		/// data waits for the first Update. m_GameMode and m_GameLevel are not set here and keep
		/// the default 0 until their setters are called.
		/// </summary>
		public override void Initialize()
		{
			// Initialize Director
			Director.Initialize();
			
			// サウンド初期化
			m_AudioManager = new AudioManager<CalterexTypes.Bgm, CalterexTypes.Se>(
					new AudioData(), 8);

			// ゲームパッド初期化
			Hound.Input.GamePad.Initialize();
				
			m_GameHosei = 0;
			
			m_State = STATE_STARTUP;
			m_StartupState = 0;
			m_EventHistory = 0;
			m_LoginTime = 0;
			m_Timelimit = 0;
			m_isErrorBack = false;
			
			this.LoadComplete = false;
		}

		public override void Update()
		{
			// ゲームパッド更新
			Hound.Input.GamePad.Update();
			
			switch (m_State)
			{
			case STATE_STARTUP:
				if (m_StartupState == 0) {
					string lang = SystemParameters.Language;
					m_Language = lang;
					// Only the exact string "ja-JP" counts as Japanese, so "ja" alone or "en-US"
					// give false.
					if (lang == "ja-JP") {
						m_isLangJapanese = true;
					} else {
						m_isLangJapanese = false;
					}
					// Save data is loaded before Sound().SoundFlag reads its BGM and SE settings
					// further down.
					m_SaveData = new SaveData("save.dat", "AgEAGe", 5);
					m_SaveData.Load();

					m_Data = new CalterexData(this, lang);
					m_Match = new CalterexMatch();
					m_Message = new CalterexMessage();
					Improper.Setup();
					StringTable.Setup(lang);
					Sound().SoundFlag(this.SaveData().GetSoundBGM(), this.SaveData().GetSoundSE());
					
					Network.SetLocale(lang);
					
					// SceneManager.Initialize creates the lookup tables, so it must run before any
					// EntryScene. Every id must be registered before CallScene or NextScene asks
					// for it, because those index the type table and an unknown id throws
					// KeyNotFoundException.
					m_SceneManager = new SceneManager();
					m_SceneManager.Initialize(this, this.VirtualScreenSize);
					m_SceneManager.EntryScene(CalterexTypes.SCENE_LOGO, typeof(SceneLogo));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_INITIALIZE, typeof(SceneInitialize));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_TITLE, typeof(SceneTitle));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_LINK, typeof(SceneLink));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_MODE, typeof(SceneMode));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_SHOP, typeof(SceneShop));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_MYROOM, typeof(SceneMyroom));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_NEWS, typeof(SceneNews));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_INFOMATION, typeof(SceneInfomation));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_INFOMATIONSUB, typeof(SceneInfoSub));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_COPYLIGHT, typeof(SceneCopylight));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_EVENT, typeof(SceneEvent));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_EVENTHISTORY, typeof(SceneEventHistory));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_PRESENT, typeof(ScenePresent));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_HELP, typeof(SceneHelp));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_HELPSUB, typeof(SceneHelpSub));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_OPTION, typeof(SceneOption));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_CREDIT, typeof(SceneCredit));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_MATCHING, typeof(SceneMatching));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_MAIN, typeof(SceneGame));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_BATTLE, typeof(SceneBattle));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_RESULT, typeof(SceneResult));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_PAUSE, typeof(ScenePause));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_RANKING, typeof(SceneRanking));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_TITLEBG, typeof(SceneBackGround));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_LABO, typeof(SceneLabo));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_FADE, typeof(SceneFade));
					m_SceneManager.EntryScene(CalterexTypes.SCENE_NETWORK_CONNECT, typeof(SceneNetworkConnect));
					
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_CONTINUE, typeof(DialogContinue));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_REGISTER, typeof(DialogRegister));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_CONFIRM, typeof(DialogConfirm));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_ITEM1, typeof(DialogItemBuy));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_COINS, typeof(DialogCoins));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_CHANGEAVATAR, typeof(DialogChangeAvatar));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_CHANGESTAMP, typeof(DialogChangeStamp));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_SELECTSTAMP, typeof(DialogSelectStamp));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_MESSAGE, typeof(DialogMessage));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_CONNECTING, typeof(DialogConnecting));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_CONNECTERROR, typeof(DialogConnectError));
					m_SceneManager.EntryScene(CalterexTypes.DIALOG_CONNECTRETRY, typeof(DialogConnectRetry));
				
					// The fade scene runs as a sub-scene beside whatever current scene is shown.
					// NextScene runs the logo scene's constructor now, but its Initialize waits
					// until the next SceneManager.Update.
					m_SceneManager.CallScene(g, CalterexTypes.SCENE_FADE);
					m_SceneManager.NextScene(CalterexTypes.SCENE_LOGO);
					m_StartupState =  1;
				} else if (m_StartupState == 1) {
					m_SceneManager.Update((int)m_GameTime.Elapsed);
					
					// The title is only queued here. The switch happens in the first main-state
					// update, because the frame that handles step 3 changes m_State and updates no
					// scenes.
					if (LoadComplete) {
						this.SceneManager().NextScene(CalterexTypes.SCENE_TITLE);
						m_StartupState =  3;
					}
				} else if (m_StartupState == 2) {
				} else if (m_StartupState == 3) {
					m_State = STATE_SCN_MAIN;
				}
				break;
			case STATE_SCN_MAIN:
				// While the purchase dialog is running, scene updates are skipped, so scenes stand
				// still while Run keeps calling Draw.
				if (inappUpdate()) {
					break;
				}
				m_SceneManager.Update((int)m_GameTime.Elapsed);
				break;
			}
		}

		/// <summary>
		/// Run calls Update before Draw, so step 0 has created m_SceneManager by the first Draw.
		/// </summary>
		public override void Draw()
		{
			m_SceneManager.Draw();
		}
		
		/// <summary>
		/// Returns the clipped panel that SceneManager.Initialize stored as RootWidget.
		/// </summary>
		public override ContainerWidget GetLayout() {
			return m_SceneManager.RootWidget;
		}
		
		public void AdCropsCall()
		{
		}
		
		
		private InAppPurchaseDialog inapp = new InAppPurchaseDialog();
		/// <summary>
		/// Step of InAppCheck: 0 start, 1 waiting for product info, 2 product info ready, 3 waiting
		/// for ticket info, 4 done, -1 failed.
		/// </summary>
		private int inappstate = 0;
		
		private bool inappUpdate()
		{
			if (inapp.State == CommonDialogState.Running) {
				return true;
			}
			return false;
		}
		
		public bool InAppSupported()
		{
			return true; // ねつ造
		}
		
		/// <summary>
		/// Puts InAppCheck back at its first step. Once the check has reached 4 or -1, every call
		/// returns -1 until this is called.
		/// </summary>
		public void InAppReady()
		{
			inappstate = 0;
		}
		
		/// <summary>
		/// Advances at most one step per call and returns 4 minus the new step. For example, a
		/// fresh check that must fetch product info returns 3, then 3 while waiting, then 2 when
		/// the info arrives, 1 while tickets load, and 0 on the call that reaches step 4. A call
		/// that fails returns 5. Any later call, with the step at 4 or -1, returns -1.
		/// </summary>
		public int InAppCheck()
		{
			if (inappstate == 0) {
				if (!inapp.IsProductInfoComplete) {
					try {
						// After this request, step 1 polls inapp.State until Finished. A throw
						// from the call itself marks failure.
						inapp.GetProductInfo(null);
						inappstate = 1;
					} catch {
						inappstate = -1;
					}
				} else {
					inappstate = 2;
				}
			} else if (inappstate == 1) {
				// While the dialog is not Finished, or when it finishes with a result other than
				// the four tested here, the step stays the same.
				if (inapp.State == CommonDialogState.Finished) {
					if ((inapp.Result == CommonDialogResult.Canceled) ||
					    (inapp.Result == CommonDialogResult.Error) ||
					    (inapp.Result == CommonDialogResult.NotSupported)) {
						inappstate = -1;
					} else if (inapp.Result == CommonDialogResult.OK) {
						inappstate = 2;
					}
				}
			} else if (inappstate == 2) {
				if (!inapp.IsTicketInfoComplete) {
					try {
						inapp.GetTicketInfo();
						inappstate = 3;
					} catch {
						inappstate = -1;
					}
				} else {
					inappstate = 4;
				}
			} else if (inappstate == 3) {
				if (inapp.State == CommonDialogState.Finished) {
					if ((inapp.Result == CommonDialogResult.Canceled) ||
					    (inapp.Result == CommonDialogResult.Error) ||
					    (inapp.Result == CommonDialogResult.NotSupported)) {
						inappstate = -1;
					} else if (inapp.Result == CommonDialogResult.OK) {
						inappstate = 4;
					}
				}
			} else {
				return -1;
			}
			return (4 - inappstate);
		}
		
		/// <summary>
		/// skuid indexes ProductList. The method returns an empty string when the index is out of
		/// range or when anything else throws.
		/// </summary>
		public string InAppPrice(int skuid)
		{
			string tmp= "";
			try {
				tmp =  inapp.ProductList[skuid].Price;
			} catch {}
			return tmp;
		}

		/// <summary>
		/// true only means the purchase dialog was started. Its outcome is read later through
		/// InAppStatus, and any exception gives false.
		/// </summary>
		public bool InAppPurchase(int skuid)
		{
			try {
				inapp.Purchase(inapp.ProductList[skuid].Label);
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Returns the first product in ProductList order that still has consumable tickets, or
		/// null if none does. This code has no try, so an exception while reading ProductList
		/// reaches the caller.
		/// </summary>
		public Purchase InAppBilling()
		{
			foreach (var product in inapp.ProductList) {
				if (product.ConsumableTicketCount > 0) {
					return new Purchase(product.Label);
				}
			}
			return null;
		}
		
		/// <summary>
		/// Gives false when Consume throws, including when purchase is null.
		/// </summary>
		public bool InAppConsume(Purchase purchase)
		{
			try {
				inapp.Consume(purchase.getSku());
				return true;
			}	catch {
				return false;
			}
		}

		/// <summary>
		/// Codes: 1 running, 2 finished OK, 3 canceled or error, 4 not supported, 0 in any other
		/// state or result.
		/// </summary>
		public int InAppStatus() {
			if (inapp.State == CommonDialogState.Running) {
				return 1;
			} else {
				if (inapp.State == CommonDialogState.Finished){
					if (inapp.Result == CommonDialogResult.OK) {
						return 2;
					} else if (inapp.Result == CommonDialogResult.Canceled ||
						inapp.Result == CommonDialogResult.Error) {
						return 3;
					} else if (inapp.Result == CommonDialogResult.NotSupported) {
						return 4;
					}
				}
			}
			return 0;
		}

	}
}
