/*
 * Static client for the game's HTTP API. Every request method first calls Initialize, which
 * replaces the one shared Http connection and clears the stored reply. It then fills a form
 * dictionary with a command code, the Id and Key when needed and In-numbered fields, and posts it
 * to the URL stored by SetConnection (APIURL uses its own address). SetLocale decides whether
 * locale fields are sent. The caller then calls Update every frame to drive the connection and
 * polls GetState and GetArgs, which returns the reply kept by the success handler. Only one
 * request can be followed at a time, because the next one drops the previous connection.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI; // add for using assets 

using Hound;
using Hound.Network;

namespace Calterex
{
    public static class Network
    {
        /// <summary>
        /// Fallback address that APIURL uses when the CALTEREX_SERVERURL environment variable is
        /// not set.
        /// </summary>
        private const string SERVERURL = "http://game-server.example/portal/entry.php";

        /// <summary>
        /// Both URLs stay null until SetConnection runs. IsConnecting reports on the API URL only.
        /// </summary>
        static private string internalAPIURL = null;
        static private string internalINAPPURL = null;
        /// <summary>
        /// 0 means SetLocale has not run, so the optional locale fields are left out of Version,
        /// Infomation and DataLinkMessage. Otherwise the value is 1 or 2.
        /// </summary>
        static private int internalLocale = 0;

        /// <summary>
        /// The one live connection: replaced by each request, reset and nulled by Clean.
        /// </summary>
        static private Http m_Connect = null;
        /// <summary>
        /// Reply of the last successful request on the current connection; null until that request
        /// succeeds.
        /// </summary>
        static private HttpEventArgs m_args = null;

        /// <summary>
        /// 初期化
        /// <summary>
        public static void Initialize(GameBase game)
        {
            // A new Http object is made for each request, so the previous connection is no longer
            // updated by Update or read by GetArgs.
            m_Connect = new Http(false);
            m_Connect.Timeout = 9000;
            // Clearing here makes GetArgs return null until the new request succeeds, so a caller
            // polling it never takes the previous reply for the new one.
            m_args = null;
            GC.Collect();

            // The handlers are attached to the fresh object each time, so the success handler
            // fills m_args only from the newest connection.
            m_Connect.Failed += HandleHttpFailed;
            m_Connect.Succeeded += HandleHttpSucceeded;

        }

        /// <summary>
        /// 更新
        /// <summary>
        public static void Update(int elapsedtime)
        {
            if (m_Connect != null) {
                // The connection only makes progress when this is called, so replies and state
                // changes arrive on the caller's update loop. Before the first request or after
                // Clean it does nothing.
                m_Connect.Update();
            }
        }

        /// <summary>
        /// 中止
        /// <summary>
        public static void Abort()
        {

        }

        /// <summary>
        /// クリーンアップ
        /// </summary>
        public static void Clean()
        {
            if (m_Connect != null) {
                // Afterwards GetState returns 0 and GetArgs returns null until a request method
                // runs Initialize again.
                m_Connect.Reset();
                m_Connect = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// 通信中かどうかを返す
        /// </summary>
        static public bool IsConnecting()
        {
            // Tells whether SetConnection has stored an API URL, not whether a request is in
            // flight.
            return (internalAPIURL != null);
        }

        /// <summary>
        /// APIのURLを指定する
        /// </summary>
        static public void SetConnection(string url)
        {
            // Only the first URL is kept; later calls leave both URLs unchanged. The paths are
            // appended to url as given, so url needs a trailing '/' for the results to be well
            // formed.
            if (internalAPIURL == null) {
                internalAPIURL = url + "api/bt_message.php";
                internalINAPPURL = url + "lib/script/check_and.php";
            }
        }

        /// <summary>
        /// ロケールを指定する
        /// </summary>
        static public void SetLocale(string locale)
        {
            // Any locale containing "ja" gives 1, e.g. "ja-JP"; anything else, e.g. "en-US", gives
            // 2. A null locale throws at this call.
            if (locale.Contains("ja")) {
                internalLocale = 1;
            } else {
                internalLocale = 2;
            }
        }

        /// <summary>
        /// 状態を返す
        /// </summary>
        static public int GetState()
        {
            if (m_Connect != null) {
                // The connection's Notify value cast to int, or 0 when no connection exists.
                return (int)m_Connect.Notify;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// 発行した通信が完了して受け取った内容を返す
        /// </summary>
        static public HttpEventArgs GetArgs()
        {
            if (m_Connect != null) {
                // Null after Clean, and while the current request has not yet succeeded.
                return m_args;
            } else {
                return null;
            }
        }

        // 成功したら呼ばれる
        private static void HandleHttpSucceeded(object sender, HttpEventArgs args)
        {
			//m_argsに結果を保存（バッファにあたる物）
			m_args = args;
        }

        // 失敗したら呼ばれる
        private static void HandleHttpFailed(object sender, HttpEventArgs args)
        {
        args = null;
        }

        // URLを取得
        public static void APIURL(GameBase game)
        {
            Initialize(game);

            var dic = new Dictionary<string, object>();
            dic.Add("In00", "YOUR_SERVER_KEY");

            // Posts to the CALTEREX_SERVERURL address when that variable is set, otherwise to
            // SERVERURL. This is the one request that does not need SetConnection first.
            m_Connect.Post(System.Environment.GetEnvironmentVariable("CALTEREX_SERVERURL") ?? SERVERURL, dic);
        }

        // データバージョンチェック
        public static void Version(GameBase game, int version)
        {		
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "2002");
			// Numbers are sent as text by joining them to an empty string, e.g. version 7 becomes
			// "7".
			dic.Add("In00", "" + version);
			dic.Add("In01", "103");
			dic.Add("In02", "2");
			// The locale field is sent only once SetLocale has run.
			if (internalLocale > 0) {
            dic.Add("In03", "" + internalLocale);
            }
            // internalAPIURL stays null until SetConnection, so this and all later API posts rely
            // on it having been called.
            m_Connect.Post(internalAPIURL, dic);

        }

        // Data Image Download
        public static void Download(GameBase game, string url)
        {
			Initialize(game);
			// A plain GET of url. Its reply arrives through the same success handler and GetArgs
			// as the posts.
			m_Connect.Get(url);
        }

        /// <summary>
        /// ユーザー情報を送る
        /// </summary>
        public static void UserEntry(GameBase game, string username, int icon)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0001");
            dic.Add("In00", username);
            // The icon number is sent as text in In01 next to the user name.
            dic.Add("In01", "" + icon);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// ログインする
        /// </summary>
        public static void Login(GameBase game, string id, string pass)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            // Here Id and Key carry the login id and password. Later requests send the id with the
            // value passed as otp.
            dic.Add("Cmd", "0003");
            dic.Add("Id", id);
            dic.Add("Key", pass);
			dic.Add("In00", "2");
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// 全国ランキング表を取得する
        /// </summary>
        public static void GetRanking(GameBase game, string id, string otp, int mode)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            // Mode 0 selects one ranking command; any other mode selects the other.
            if (mode == 0) {
				dic.Add("Cmd", "0031");
            } else {
				dic.Add("Cmd", "0041");
			}
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// ユーザー情報を取得する
        /// </summary>
        public static void UserInfo(GameBase game, string id, string otp, int userid)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0020");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            dic.Add("In00", "" + userid);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// スコア送信
        /// </summary>
        public static void PostScore(GameBase game, string id, string otp, int hight, int average, int level, int rensa, int syoumetu, int eiyouvalue, int eiyoustock, int midorikabu, int item1, int item2, int item3)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0032");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            dic.Add("In00", "" + hight);
            // average is multiplied by 100 in integer arithmetic before sending, e.g. 12 becomes
            // "1200".
            dic.Add("In01", "" + (average * 100));
            dic.Add("In02", "" + level);
            dic.Add("In03", "" + rensa);
            dic.Add("In04", "" + syoumetu);
            dic.Add("In05", "" + eiyouvalue);

            // In06 packs the items as count@@id@@qty@@id@@qty, listing only quantities above zero
            // in this fixed order. E.g. eiyoustock 3 and item2 1 give "2@@" + ITEMID_TAIKETU +
            // "@@3@@" + ITEMID_GROW + "@@1".
            int cnt = 0;
            string items = "";
            if (eiyoustock > 0) {
                // The "@@" separator goes in before every pair except the first.
                if (items != "") items += "@@";
                items = items + "" + Server.ITEMID_TAIKETU + "@@" + eiyoustock;
                cnt++;
            }
            if (midorikabu > 0) {
                if (items != "") items += "@@";
                items = items + "" + Server.ITEMID_MIDORI + "@@" + midorikabu;
                cnt++;
            }
            if (item1 > 0) {
                if (items != "") items += "@@";
                items = items + "" + Server.ITEMID_SLOW + "@@" + item1;
                cnt++;
            }
            if (item2 > 0) {
                if (items != "") items += "@@";
                items = items + "" + Server.ITEMID_GROW + "@@" + item2;
                cnt++;
            }
            if (item3 > 0) {
                if (items != "") items += "@@";
                items = items + "" + Server.ITEMID_LOCK + "@@" + item3;
                cnt++;
            }
            // When no item is above zero, In06 is left out entirely rather than sent with a count
            // of 0.
            if (cnt > 0) {
                dic.Add("In06", "" + cnt + "@@" + items);
            }
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// 遊ぶ前にマスターデータを送る
        /// </summary>
        public static void ReadyToPlay(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0033");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// 遊ぶ前にマスターデータを送る
        /// </summary>
        public static void Continue(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            // Same form as ReadyToPlay; only the command code differs.
            dic.Add("Cmd", "0034");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

		/// <summary>
		/// マッチング要求
		/// </summary>
		public static void MatchingEntry(GameBase game, string id, string otp, int matchid)
		{
			Initialize(game);
			var dic = new Dictionary<string, object>();
			dic.Add("Cmd", "5240");
			dic.Add("Id", id);
			dic.Add("Key", otp);
            // Each matching request sends the match id as In00 next to the Id and Key.
            dic.Add("In00", "" + matchid);
			m_Connect.Post(internalAPIURL, dic);
		}

		/// <summary>
		/// マッチングキャンセル
		/// </summary>
		public static void MatchingCancel(GameBase game, string id, string otp, int matchid)
		{
			Initialize(game);
			var dic = new Dictionary<string, object>();
			dic.Add("Cmd", "5244");
			dic.Add("Id", id);
			dic.Add("Key", otp);
            dic.Add("In00", "" + matchid);
			m_Connect.Post(internalAPIURL, dic);
		}

		/// <summary>
		/// マッチング完了通知
		/// </summary>
		public static void MatchingReady(GameBase game, string id, string otp, int matchid)
		{
			Initialize(game);
			var dic = new Dictionary<string, object>();
			dic.Add("Cmd", "5247");
			dic.Add("Id", id);
			dic.Add("Key", otp);
            dic.Add("In00", "" + matchid);
			m_Connect.Post(internalAPIURL, dic);
		}

		/// <summary>
		/// マッチング結果取得
		/// </summary>
		public static void MatchingResult(GameBase game, string id, string otp, int matchid)
		{
			Initialize(game);
			var dic = new Dictionary<string, object>();
			dic.Add("Cmd", "5146");
			dic.Add("Id", id);
			dic.Add("Key", otp);
            dic.Add("In00", "" + matchid);
			m_Connect.Post(internalAPIURL, dic);
		}

		/// <summary>
		/// バトル結果送信
		/// </summary>
		public static void BattleResult(GameBase game, string id, string otp, int matchid, int round, int score, int delcount, int rensacount, int useitem1, int useitem2, int useitem3, int gameover)
		{
			Initialize(game);
			var dic = new Dictionary<string, object>();
			dic.Add("Cmd", "5141");
			dic.Add("Id", id);
			dic.Add("Key", otp);
            dic.Add("In00", "" + matchid);
            dic.Add("In01", "" + round);
            dic.Add("In02", "" + score);
			dic.Add("In03", "" + delcount);
			dic.Add("In04", "" + rensacount);

			// In05 uses the same count@@id@@qty layout as PostScore, with fixed ids 300, 301 and
			// 302. E.g. useitem1 2 and useitem3 1 give "2@@300@@2@@302@@1".
			int cnt = 0;
			string useitems = "";
			if (useitem1 > 0) {
				if (useitems != "") useitems += "@@";
				useitems = useitems + "" + 300 + "@@" + useitem1;
				cnt++;
			}
			if (useitem2 > 0) {
				if (useitems != "") useitems += "@@";
				useitems = useitems + "" + 301 + "@@" + useitem2;
				cnt++;
			}
			if (useitem3 > 0) {
				if (useitems != "") useitems += "@@";
				useitems = useitems + "" + 302 + "@@" + useitem3;
				cnt++;
			}
            // In05 is left out when no item was used, while the gameover value in In06 is always
            // sent.
            if (cnt > 0) {
                dic.Add("In05", "" + cnt + "@@" + useitems);
            }
			dic.Add("In06", "" + gameover);

            m_Connect.Post(internalAPIURL, dic);
        }

		/// <summary>
		/// バトルマスターデータ送信
		/// </summary>
		public static void BattleWait(GameBase game, string id, string otp, int matchid, int round)
		{
			Initialize(game);
			var dic = new Dictionary<string, object>();
			dic.Add("Cmd", "5145");
			dic.Add("Id", id);
			dic.Add("Key", otp);
            dic.Add("In00", "" + matchid);
			// The round goes with the match id so the request names a single round.
			dic.Add("In01", "" + round);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// ストアリスト取得
        /// </summary>
        public static void ShopList(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "3401");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// ストア商品購入
        /// </summary>
        public static void ShopBuy(GameBase game, string id, string otp, int shopid)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "3402");
            dic.Add("Id", id);
            dic.Add("Key", otp);
			// The shop id is sent as text in In00.
			dic.Add("In00", "" + shopid);
            m_Connect.Post(internalAPIURL, dic);
        }
        
        /// <summary>
        /// ゲームコイン増加
        /// </summary>
        public static void DEBUGCoinAdd(GameBase game, string id, string otp, int coin)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0904");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            // The coin amount is sent as text in In00.
            dic.Add("In00", "" + coin);
            m_Connect.Post(internalAPIURL, dic);
        }
        
        /// <summary>
        /// 上位ランカー取得
        /// </summary>
        public static void TopData(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0007");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// ゲームグリッド用マスターデータ取得
        /// </summary>
        public static void MyData(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0008");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// イベントリスト取得
        /// </summary>
        public static void EventList(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0009");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// イベント結果取得
        /// </summary>
        public static void EventHistory(GameBase game, string id, string otp, int mode)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            // Mode 0 selects one history command; any other mode selects the other.
            if (mode == 0) {
                dic.Add("Cmd", "0010");
            } else {
                dic.Add("Cmd", "0011");
            }
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// アバター・タイトルリスト取得
        /// </summary>
        public static void AvatarList(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0051");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// スタンプリスト取得
        /// </summary>
        public static void StampList(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0052");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// アバターの着せ替え
        /// </summary>
        public static void AvatarChange(GameBase game, string id, string otp, int icon, int avt1, int avt2, int avt3)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0053");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            // The icon and the three avatar values go in order as In00 to In03.
            dic.Add("In00", "" + icon);
            dic.Add("In01", "" + avt1);
            dic.Add("In02", "" + avt2);
            dic.Add("In03", "" + avt3);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// スタンプの着せ替え
        /// </summary>
        public static void StampChange(GameBase game, string id, string otp, int stp1a, int stp2a)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0054");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            // These two values are added as ints, while the other requests add their numbers as
            // strings.
            dic.Add("In00", stp1a);
            dic.Add("In01", stp2a);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// 隔週プレゼントリスト取得
        /// </summary>
        public static void PresentList(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0201");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// 隔週プレゼント受取
        /// </summary>
        public static void PresentReceive(GameBase game, string id, string otp, int presentid)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0202");
            dic.Add("Id", id);
            dic.Add("Key", otp);
			// The present id is sent as text in In00.
			dic.Add("In00", "" + presentid);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// おしらせ取得
        /// </summary>
        public static void Infomation(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            // Sends no Id or Key, only the command and the locale when set; the id and otp
            // arguments are not used.
            dic.Add("Cmd", "0018");
            if (internalLocale > 0) {
                dic.Add("In00", "" + internalLocale);
            }
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// データリンクメッセージ取得
        /// </summary>
        public static void DataLinkMessage(GameBase game, bool islinkcheck)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "0103");
            if (internalLocale > 0) {
                dic.Add("In00", "" + internalLocale);
            }
            // In02 is "1" for a link check and "10" otherwise.
            dic.Add("In01", "2");
            dic.Add("In02", (islinkcheck ? "1" : "10"));
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// データリンクコード取得
        /// </summary>
        public static void DataLinkCode(GameBase game, string id, string otp)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            // Needs the session Id and Key, unlike DataLinkRegist, which sends a link id and
            // password.
            dic.Add("Cmd", "0101");
            dic.Add("Id", id);
            dic.Add("Key", otp);
            m_Connect.Post(internalAPIURL, dic);
        }

        /// <summary>
        /// データリンク登録
        /// </summary>
        public static void DataLinkRegist(GameBase game, string linkid, string linkpass)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            // Sends the link id and password as In00 and In01, with no session Id or Key.
            dic.Add("Cmd", "0102");
            dic.Add("In00", linkid);
            dic.Add("In01", linkpass);
            m_Connect.Post(internalAPIURL, dic);
        }

        // InAppBilling
        public static void InAppBilling(GameBase game, string id, string otp, string sku)
        {
            Initialize(game);
            var dic = new Dictionary<string, object>();
            dic.Add("Cmd", "3410");
            dic.Add("Id", id);
            dic.Add("Key", otp);
			// Maps the SKU to its coin count as text, e.g. "COIN20" gives "20". Any SKU outside
			// these six is posted with no In00 field.
			if(sku == "COIN01")
			{
				dic.Add("In00", "1");
			}
			else if(sku == "COIN05")
			{
				dic.Add("In00", "5");
			}
			else if(sku == "COIN10")
			{
				dic.Add("In00", "10");
			}
			else if(sku == "COIN20")
			{
				dic.Add("In00", "20");
			}
			else if(sku == "COIN50")
			{
				dic.Add("In00", "50");
			}
			else if(sku == "COIN80")
			{
				dic.Add("In00", "80");
			}
            m_Connect.Post(internalAPIURL, dic);
        }
    }

}
