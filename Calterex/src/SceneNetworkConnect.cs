/*
 * Runs a queue of server requests as a scene, advancing it one frame at a time from Update. A
 * Start method stores its inputs in an Arg object and queues the steps it needs. Those can be an
 * address lookup, registration, login and the request itself, always followed by CONNECTTYPE_END.
 * Update takes the next step whenever m_type is idle, and the matching handler uses m_count as a
 * small state machine: send the request, poll Network.GetState, parse the JSON reply into an Arg
 * object or save data, record m_result and set m_type back to idle. Callers poll GetResult, then
 * read the Arg getters.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Calterex
{
    /// <summary>
    /// Holds the state for one queued sequence. Initialize must run before a new sequence, because
    /// UpdateEnd leaves m_type at CONNECTTYPE_END, and Update never takes another step from the
    /// queue while m_type has that value.
    /// </summary>
    public class SceneNetworkConnect : SceneBase
    {
        /// <summary>
        /// Step tokens stored in m_states and m_type. Zero means no step is running, and that is
        /// the condition Update checks before taking the next one. Each request handler sets m_type
        /// back to zero on its success and failure paths.
        /// </summary>
        public const int CONNECTTYPE_UNKNOWN = 0;
        /// <summary>
        /// Every Start method queues this step first, but only when _NeedAPIURL reports that
        /// Network is not already connecting.
        /// </summary>
        public const int CONNECTTYPE_APIURL = 1;
        public const int CONNECTTYPE_VERSION = 2;
        public const int CONNECTTYPE_REGISTER = 3;
        public const int CONNECTTYPE_LOGIN = 4;
        public const int CONNECTTYPE_TOPDATA = 5;
        public const int CONNECTTYPE_SCORE = 6;
        public const int CONNECTTYPE_PLAY = 7;
        public const int CONNECTTYPE_CONTINUE = 8;
        public const int CONNECTTYPE_RANKING = 9;
        public const int CONNECTTYPE_USERINFO = 10;
        public const int CONNECTTYPE_BATTLEMATCH = 11;
        public const int CONNECTTYPE_BATTLECANCEL = 12;
        public const int CONNECTTYPE_BATTLEREADY = 13;
        public const int CONNECTTYPE_BATTLERESULT = 14;
        public const int CONNECTTYPE_BATTLEROUND = 15;
        public const int CONNECTTYPE_BATTLEWAIT = 16;
        public const int CONNECTTYPE_SHOPLIST = 17;
        public const int CONNECTTYPE_SHOPBUY = 18;
        public const int CONNECTTYPE_MYDATA = 19;
        public const int CONNECTTYPE_EVENTLIST = 20;
        public const int CONNECTTYPE_EVENTHISTORY = 21;
        public const int CONNECTTYPE_AVATARLIST = 22;
        public const int CONNECTTYPE_STAMPLIST = 23;
        public const int CONNECTTYPE_AVATARCHANGE = 24;
        public const int CONNECTTYPE_STAMPCHANGE = 25;
        public const int CONNECTTYPE_PRESENTLIST = 26;
        public const int CONNECTTYPE_PRESENTRECEIVE = 27;
        public const int CONNECTTYPE_INFOMATION = 28;
        public const int CONNECTTYPE_DATALINK = 29;
        public const int CONNECTTYPE_DATALINKING = 30;
        public const int CONNECTTYPE_LINKCHECK = 31;
        public const int CONNECTTYPE_INAPPBILLING = 32;
        /// <summary>
        /// Last token queued by every Start method. UpdateEnd only sets m_end and never clears
        /// m_type, so any step queued after this one stays in m_states until Initialize clears the
        /// queue.
        /// </summary>
        public const int CONNECTTYPE_END = 33;
        /// <summary>
        /// Values of m_result. GetResult returns CONNECTRESULT_UNKNOWN until m_end is set, whatever
        /// m_result holds at that point.
        /// </summary>
        public const int CONNECTRESULT_UNKNOWN = 0;
        public const int CONNECTRESULT_SUCCEEDED = 1;
        public const int CONNECTRESULT_FAILED = 2;

        /// <summary>
        /// Scene id passed to SceneManager CallScene and ExitScene to show and hide the overlay
        /// that many handlers display while their request runs. Destroy also exits it.
        /// </summary>
        private const int SCENE_CONNECTING = 37;
        /// <summary>
        /// Compared against Network.GetState(). Any other state leaves a handler at its polling
        /// sub-step, so it checks again on the next Update.
        /// </summary>
        private const int NETWORKSTATE_SUCCESS = 3;
        private const int NETWORKSTATE_FAILED = 4;

        /// <summary>
        /// Step now running, or CONNECTTYPE_UNKNOWN when idle. Update takes a step from m_states
        /// only while this is idle.
        /// </summary>
        private int m_type;
        /// <summary>
        /// Pending step tokens in run order. Start methods append to it, Update drains it one token
        /// at a time, and Initialize clears it.
        /// </summary>
        private Queue<int> m_states;
        /// <summary>
        /// Sub-step within the current step, reset to 0 each time Update takes a step. Most
        /// handlers move 0→1 after sending, UpdateRegister walks 1, 2, 5 and 6, and UpdateLinkCheck
        /// reaches 2. UpdateVersion uses it as a frame counter while waiting.
        /// </summary>
        private int m_count;
        /// <summary>
        /// Set only by UpdateEnd and cleared only by Initialize. GetResult uses it as its gate.
        /// </summary>
        private bool m_end;
        /// <summary>
        /// Outcome of the step that finished most recently. Nothing resets it between steps, so the
        /// Register, Login, Score, Ranking and UserInfo handlers read it at sub-step 0 and skip
        /// their request when an earlier step in the sequence failed. A later step that succeeds
        /// overwrites an earlier failure.
        /// </summary>
        private int m_result;
        /// <summary>
        /// Raised by _GetJsonParsestring when any reply's Cmd parses to 10, the value of
        /// CONNECTTYPE_USERINFO. Only Initialize lowers it.
        /// </summary>
        private bool m_maintenance;

        /// <summary>
        /// Arg holders: Start methods write request parameters into some of them, handlers parse
        /// replies into them, and the getters pass them to callers. m_argbtlin and
        /// m_arginappbillingin are only written by Start methods and read when sending. m_argbattle
        /// and m_arginappbilling receive the matching replies.
        /// </summary>
        private ArgVersion m_argversion;
        private ArgUser m_arguser;
        private ArgLogin m_arglogin;
        private ArgTopData m_argtopdata;
        private ArgScore m_argscore;
        private ArgPlay m_argplay;
        private ArgContinue m_argcontinue;
        private ArgRanking m_argranking;
        private ArgUserInfo m_arguserinfo;
        private ArgMatching m_argmatching;
        private ArgBattleIN m_argbtlin;
        private ArgBattle m_argbattle;
        private ArgShop m_argshop;
        private ArgBuy m_argbuy;
        private ArgMyData m_argmydata;
        private ArgEventList m_argeventlist;
        private ArgEventHistory m_argeventhistory;
        private ArgAvatarList m_argavatarlist;
        private ArgStampList m_argstamplist;
        private ArgPresentList m_argpresentlist;
        private ArgPresentReceive m_argpresentreceive;
        private ArgInfomation m_arginfomation;
        private ArgDatalink m_argdatalink;
        private ArgDatalinking m_argdatalinking;
        private ArgLinkCheck m_arglinkcheck;
        private ArgInAppBillingIN m_arginappbillingin;
        private ArgInAppBilling m_arginappbilling;

        private GL10 g = null;

        /// <summary>
        /// Creates the queue and every Arg object once. Initialize calls Reset on these same
        /// instances instead of creating new ones.
        /// </summary>
        public SceneNetworkConnect(GameBase game) : base(game)
        {
            // Allocated here and never replaced. Initialize clears it in place.
            m_states = new Queue<int>();
            m_argversion = new ArgVersion();
            m_arguser = new ArgUser();
            m_arglogin = new ArgLogin();
            m_argtopdata = new ArgTopData();
            m_argscore = new ArgScore();
            m_argplay = new ArgPlay();
            m_argcontinue = new ArgContinue();
            m_argranking = new ArgRanking();
            m_arguserinfo = new ArgUserInfo();
            m_argmatching = new ArgMatching();
            m_argbtlin = new ArgBattleIN();
            m_argbattle = new ArgBattle();
            m_argshop = new ArgShop();
            m_argbuy = new ArgBuy();
            m_argmydata = new ArgMyData();
            m_argeventlist = new ArgEventList();
            m_argeventhistory = new ArgEventHistory();
            m_argavatarlist = new ArgAvatarList();
            m_argstamplist = new ArgStampList();
            m_argpresentlist = new ArgPresentList();
            m_argpresentreceive = new ArgPresentReceive();
            m_arginfomation = new ArgInfomation();
            m_argdatalink = new ArgDatalink();
            m_argdatalinking = new ArgDatalinking();
            m_arglinkcheck = new ArgLinkCheck();
            m_arginappbillingin = new ArgInAppBillingIN();
            m_arginappbilling = new ArgInAppBilling();
        }

        /// <summary>
        /// Must run before each sequence. It clears the queue, the running step, m_count, m_end,
        /// m_result and m_maintenance, then calls Reset on every Arg object. Any field that a later
        /// reply does not set keeps whatever Reset leaves in it.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            m_type = CONNECTTYPE_UNKNOWN;
            m_states.Clear();
            m_count = 0;
            m_end = false;
            m_result = CONNECTRESULT_UNKNOWN;
            m_maintenance = false;
            m_argversion.Reset();
            m_arguser.Reset();
            m_arglogin.Reset();
            m_argtopdata.Reset();
            m_argscore.Reset();
            m_argplay.Reset();
            m_argcontinue.Reset();
            m_argranking.Reset();
            m_arguserinfo.Reset();
            m_argmatching.Reset();
            m_argbtlin.Reset();
            m_argbattle.Reset();
            m_argshop.Reset();
            m_argbuy.Reset();
            m_argmydata.Reset();
            m_argeventlist.Reset();
            m_argeventhistory.Reset();
            m_argavatarlist.Reset();
            m_argstamplist.Reset();
            m_argpresentlist.Reset();
            m_argpresentreceive.Reset();
            m_arginfomation.Reset();
            m_argdatalink.Reset();
            m_argdatalinking.Reset();
            m_arglinkcheck.Reset();
            m_arginappbillingin.Reset();
            m_arginappbilling.Reset();
        }

        /// <summary>
        /// Cleans up Network first, then exits the registration dialog, the confirmation dialog and
        /// the connecting overlay. Any of these may still be open if the scene is destroyed
        /// part-way through a step.
        /// </summary>
        public override void Destroy()
        {
            Network.Clean();
            this.SceneManager().ExitScene(this.g, CalterexTypes.DIALOG_REGISTER);
            this.SceneManager().ExitScene(this.g, CalterexTypes.DIALOG_CONFIRM);
            this.SceneManager().ExitScene(this.g, SCENE_CONNECTING);
        }

        /// <summary>
        /// Runs once per frame. When a handler finishes a step in frame N by setting m_type to
        /// idle, Update takes the next token in frame N+1 and runs that handler's sub-step 0 in the
        /// same call.
        /// </summary>
        public override void Update(int elapsedtime)
        {
            // Network.Update is called before any handler runs this frame, so a handler's GetState
            // polling follows it.
            Network.Update(elapsedtime);
            // A step is taken only when the previous handler has set m_type back to idle. m_count
            // restarts at 0 so the new handler starts by sending its request.
            if (m_type == CONNECTTYPE_UNKNOWN && m_states.Count > 0)
            {
                m_type = m_states.Dequeue();
                m_count = 0;
            }
            // Idle with an empty queue matches no case, so the frame does nothing beyond
            // Network.Update.
            switch (m_type)
            {
            case CONNECTTYPE_APIURL:
                UpdateAPIURL(g);
                break;
            case CONNECTTYPE_VERSION:
                UpdateVersion(g);
                break;
            case CONNECTTYPE_REGISTER:
                UpdateRegister(g);
                break;
            case CONNECTTYPE_LOGIN:
                UpdateLogin(g);
                break;
            case CONNECTTYPE_TOPDATA:
                UpdateTopData(g);
                break;
            case CONNECTTYPE_SCORE:
                UpdateScore(g);
                break;
            case CONNECTTYPE_PLAY:
                UpdatePlay(g);
                break;
            case CONNECTTYPE_CONTINUE:
                UpdateContinue(g);
                break;
            case CONNECTTYPE_RANKING:
                UpdateRanking(g);
                break;
            case CONNECTTYPE_USERINFO:
                UpdateUserInfo(g);
                break;
            case CONNECTTYPE_BATTLEMATCH:
                UpdateBattleMatch(g);
                break;
            case CONNECTTYPE_BATTLECANCEL:
                UpdateBattleCancel(g);
                break;
            case CONNECTTYPE_BATTLEREADY:
                UpdateBattleReady(g);
                break;
            case CONNECTTYPE_BATTLERESULT:
                UpdateBattleResult(g);
                break;
            case CONNECTTYPE_BATTLEROUND:
                UpdateBattleRound(g);
                break;
            case CONNECTTYPE_BATTLEWAIT:
                UpdateBattleWait(g);
                break;
            case CONNECTTYPE_SHOPLIST:
                UpdateShopList(g);
                break;
            case CONNECTTYPE_SHOPBUY:
                UpdateShopBuy(g);
                break;
            case CONNECTTYPE_MYDATA:
                UpdateMyData(g);
                break;
            case CONNECTTYPE_EVENTLIST:
                UpdateEventList(g);
                break;
            case CONNECTTYPE_EVENTHISTORY:
                UpdateEventHistory(g);
                break;
            case CONNECTTYPE_AVATARLIST:
                UpdateAvatarList(g);
                break;
            case CONNECTTYPE_STAMPLIST:
                UpdateStampList(g);
                break;
            case CONNECTTYPE_AVATARCHANGE:
                UpdateAvatarChange(g);
                break;
            case CONNECTTYPE_STAMPCHANGE:
                UpdateStampChange(g);
                break;
            case CONNECTTYPE_PRESENTLIST:
                UpdatePresentList(g);
                break;
            case CONNECTTYPE_PRESENTRECEIVE:
                UpdatePresentReceive(g);
                break;
            case CONNECTTYPE_INFOMATION:
                UpdateInfomation(g);
                break;
            case CONNECTTYPE_DATALINK:
                UpdateDataLink(g);
                break;
            case CONNECTTYPE_DATALINKING:
                UpdateDataLinking(g);
                break;
            case CONNECTTYPE_LINKCHECK:
                UpdateLinkCheck(g);
                break;
            case CONNECTTYPE_INAPPBILLING:
                UpdateInAppBilling(g);
                break;
            // Once END is dispatched, m_type keeps that value, so this case runs on every later
            // frame until Initialize.
            case CONNECTTYPE_END:
                UpdateEnd(g);
                break;
            }
        }

        /// <summary>
        /// Returns CONNECTRESULT_UNKNOWN until the END step has run, then whichever value the last
        /// finished step stored. Example: StartLogin with missing credentials queues REGISTER,
        /// LOGIN, END. If LOGIN's reply fails, this returns CONNECTRESULT_FAILED from the frame END
        /// is processed.
        /// </summary>
        public int GetResult()
        {
            if (!m_end)
            {
                return CONNECTRESULT_UNKNOWN;
            }
            return m_result;
        }

        /// <summary>
        /// True once any reply parsed during this sequence had a Cmd of 10, including replies the
        /// parser then rejected.
        /// </summary>
        public bool GetMaintenance()
        {
            return m_maintenance;
        }

        /// <summary>
        /// The Arg getters return the objects the handlers fill. Read them after GetResult stops
        /// returning CONNECTRESULT_UNKNOWN, because until then a step may still be writing to them.
        /// </summary>
        public ArgVersion GetVersion()
        {
            return m_argversion;
        }

        public ArgLogin GetLogin()
        {
            return m_arglogin;
        }

        public ArgRanking GetRanking()
        {
            return m_argranking;
        }

        public ArgUserInfo GetUserInfo()
        {
            return m_arguserinfo;
        }

        /// <summary>
        /// Shared by the matching entry, cancel, ready and result steps. Each writes only the
        /// fields its reply carries, so other fields keep the values from the last call that set
        /// them.
        /// </summary>
        public ArgMatching GetMatching()
        {
            return m_argmatching;
        }

        /// <summary>
        /// Filled by both the BATTLEROUND and BATTLEWAIT steps, which write different fields of it.
        /// </summary>
        public ArgBattle GetBattle()
        {
            return m_argbattle;
        }

        public ArgShop GetShop()
        {
            return m_argshop;
        }

        public ArgPlay GetPlay()
        {
            return m_argplay;
        }

        public ArgContinue GetContinue()
        {
            return m_argcontinue;
        }

        /// <summary>
        /// result holds the reply's Cmd. The step reports CONNECTRESULT_SUCCEEDED for any reply
        /// that parses, so check result for 0 before using coin or the item counts.
        /// </summary>
        public ArgBuy GetBuy()
        {
            return m_argbuy;
        }

        public ArgTopData GetTopData()
        {
            return m_argtopdata;
        }

        public ArgMyData GetMyData()
        {
            return m_argmydata;
        }

        public ArgEventList GetEventList()
        {
            return m_argeventlist;
        }

        public ArgEventHistory GetEventHistory()
        {
            return m_argeventhistory;
        }

        public ArgAvatarList GetAvatarList()
        {
            return m_argavatarlist;
        }

        public ArgStampList GetStampList()
        {
            return m_argstamplist;
        }

        public ArgPresentList GetPresentList()
        {
            return m_argpresentlist;
        }

        public ArgPresentReceive GetPresentReceive()
        {
            return m_argpresentreceive;
        }

        public ArgInfomation GetInfomation()
        {
            return m_arginfomation;
        }

        public ArgDatalink GetDataLink()
        {
            return m_argdatalink;
        }

        public ArgDatalinking GetDataLinking()
        {
            return m_argdatalinking;
        }

        public ArgLinkCheck GetLinkCheck()
        {
            return m_arglinkcheck;
        }

        /// <summary>
        /// result is 0 after a parsed reply. It is 1 after a rejected or unparsable reply, or a
        /// network failure.
        /// </summary>
        public ArgInAppBilling GetInAppBilling()
        {
            return m_arginappbilling;
        }

        //ゲーム開始
        public void StartAPIURL()
        {
            // Queues at most the address lookup, then END. When no lookup is needed, END runs with
            // m_result still at its Initialize value, so GetResult returns CONNECTRESULT_UNKNOWN
            // even though the sequence has finished.
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            m_states.Enqueue(CONNECTTYPE_END);
        }

        /// <summary>
        /// アップデート確認
        /// </summary>
        /// <param name="version">VERSION.version のこと。</param>
        public void StartVersion(int version)
        {
            // The version is stored first because UpdateVersion reads it at sub-step 0, several
            // frames later. No register or login step is queued, so this check needs no saved
            // credentials.
            m_argversion.version = version;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            m_states.Enqueue(CONNECTTYPE_VERSION);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartLogin()
        {
            // Always queues LOGIN. Other Start methods add LOGIN only when _NeedLogin is true, or
            // not at all. Calling this therefore fetches a fresh one-time password even when one
            // is already saved.
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            // REGISTER is queued ahead of LOGIN when any saved credential is missing, so LOGIN
            // sends the user id and password that registration stores.
            if (_NeedRegister())
            {  //ユーザ登録
                m_states.Enqueue(CONNECTTYPE_REGISTER);
            }
            m_states.Enqueue(CONNECTTYPE_LOGIN);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        /// <summary>
        /// トップの取得
        /// </summary>
        public void StartTopData()
        {
            // Queues LOGIN when no one-time password is saved, but never REGISTER, so it relies on
            // credentials stored by an earlier registration.
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_TOPDATA);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartScore(int hi, int average, int level, int rensa, int syoumetu, int eiyouvalue, int eiyoustock, int midorikabu, int item1, int item2, int item3)
        {
            // All eleven values are stored now because UpdateScore sends them only when its step
            // is reached, after any lookup, registration and login.
            m_argscore.hiscore = hi;
            m_argscore.avgscore = average;
            m_argscore.level = level;
            m_argscore.rensa = rensa;
            m_argscore.syoumetu = syoumetu;
            m_argscore.eiyouvalue = eiyouvalue;
            m_argscore.eiyoustock = eiyoustock;
            m_argscore.midorikabu = midorikabu;
            m_argscore.item1 = item1;
            m_argscore.item2 = item2;
            m_argscore.item3 = item3;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            // After REGISTER, LOGIN is queued unconditionally, because registration stores a new
            // user id and password but no one-time password. Otherwise LOGIN is added only when no
            // one-time password is saved.
            if (_NeedRegister())
            {  //ユーザ登録
                m_states.Enqueue(CONNECTTYPE_REGISTER);
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            else if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_SCORE);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        /// <summary>
        /// 1プレイ開始前の送信
        /// </summary>
        public void StartPlay()
        {
            // Queues PLAY after the optional lookup and login. UpdatePlay fills m_argplay, which
            // callers read through GetPlay.
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_PLAY);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        /// <summary>
        /// コンティニュー
        /// </summary>
        public void StartContinue()
        {
            // Queues CONTINUE after the optional lookup and login. UpdateContinue reads only one
            // value from its reply, into m_argcontinue.itemM.
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_CONTINUE);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartRanking(int mode)
        {
            // mode is sent unchanged to Network.GetRanking. Like StartScore and StartUserInfo,
            // this sequence can register the user before logging in.
            m_argranking.mode = mode;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedRegister())
            {  //ユーザ登録
                m_states.Enqueue(CONNECTTYPE_REGISTER);
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            else if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_RANKING);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartUserInfo(int userid)
        {
            // userid is the account to look up. UpdateUserInfo overwrites this field with the id
            // the reply returns.
            m_arguserinfo.userid = userid;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedRegister())
            {  //ユーザ登録
                m_states.Enqueue(CONNECTTYPE_REGISTER);
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            else if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_USERINFO);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartMatchingEntry(int matchid)
        {
            // matchid is sent with the entry request. The reply can replace it through In01, so
            // afterwards GetMatching().matchid holds the id to pass to the next matching call.
            m_argmatching.matchid = matchid;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_BATTLEMATCH);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartMatchingCancel(int matchid)
        {
            // Cancels the match identified by matchid, using the same m_argmatching field that the
            // entry step may have rewritten.
            m_argmatching.matchid = matchid;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_BATTLECANCEL);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartMatchingReady(int matchid)
        {
            // UpdateBattleReady stores the reply's In00 in m_argmatching.ready.
            m_argmatching.matchid = matchid;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_BATTLEREADY);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartMatchingResult(int matchid)
        {
            // UpdateBattleResult sets m_argmatching.ismatch from the reply's Cmd and fills the
            // opponent, item and bonus fields.
            m_argmatching.matchid = matchid;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_BATTLERESULT);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartBattleResult(int matchid, int round, int score, int delcount, int rensa, int useitem1, int useitem2, int useitem3, int gameover)
        {
            // The nine round values go into m_argbtlin, and UpdateBattleRound sends all of them.
            // The reply is parsed into m_argbattle, not into these fields.
            m_argbtlin.matchid = matchid;
            m_argbtlin.round = round;
            m_argbtlin.score = score;
            m_argbtlin.delcount = delcount;
            m_argbtlin.rensa = rensa;
            m_argbtlin.useitem1 = useitem1;
            m_argbtlin.useitem2 = useitem2;
            m_argbtlin.useitem3 = useitem3;
            m_argbtlin.gameover = gameover;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_BATTLEROUND);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartBattleWait(int matchid, int round)
        {
            // Only matchid and round are overwritten. The other m_argbtlin fields keep the values
            // last set by StartBattleResult.
            m_argbtlin.matchid = matchid;
            m_argbtlin.round = round;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_BATTLEWAIT);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartShopList()
        {
            // UpdateShopList rebuilds all five sale lists in m_argshop from the reply.
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_SHOPLIST);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartShopBuy(int shopid)
        {
            // shopid is the sale entry to buy. It is sent as is by UpdateShopBuy.
            m_argbuy.shopid = shopid;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_SHOPBUY);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        /// <summary>
        /// マイルーム
        /// </summary>
        public void StartMyroom()
        {
            // Queues three requests in a row, MYDATA, AVATARLIST and STAMPLIST, under one END.
            // GetResult therefore reflects the last of the three to finish, since each one
            // overwrites m_result.
            if (this._NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (this._NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_MYDATA);
            m_states.Enqueue(CONNECTTYPE_AVATARLIST);
            m_states.Enqueue(CONNECTTYPE_STAMPLIST);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartEventList()
        {
            // UpdateEventList fills m_argeventlist from six reply fields, In00 to In05.
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_EVENTLIST);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartEventHistory(int mode)
        {
            // mode is passed through to Network.EventHistory unchanged.
            m_argeventhistory.mode = mode;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_EVENTHISTORY);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartAvatarChange(int icon, int avt1, int avt2, int avt3)
        {
            // The icon and the three avatars are written into the same m_argavatarlist fields that
            // UpdateAvatarList fills from the server. UpdateAvatarChange sends them from there.
            m_argavatarlist.ownavtI = icon;
            m_argavatarlist.ownavt1 = avt1;
            m_argavatarlist.ownavt2 = avt2;
            m_argavatarlist.ownavt3 = avt3;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_AVATARCHANGE);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartStampChange(int stp1a, int stp1b, int stp1c, int stp2a, int stp2b, int stp2c)
        {
            // Stored in the m_argstamplist fields that UpdateStampList also fills.
            // UpdateStampChange reads its request values from this object.
            m_argstamplist.ownstp1a = stp1a;
            m_argstamplist.ownstp1b = stp1b;
            m_argstamplist.ownstp1c = stp1c;
            m_argstamplist.ownstp2a = stp2a;
            m_argstamplist.ownstp2b = stp2b;
            m_argstamplist.ownstp2c = stp2c;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_STAMPCHANGE);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartPresentList()
        {
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_PRESENTLIST);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartPresentReceive(int presentid)
        {
            // The id is kept in m_argpresentreceive.receive and sent as is. The reply is a counted
            // list that can report several presents, each with its own result.
            m_argpresentreceive.receive = presentid;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_PRESENTRECEIVE);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartInfomation()
        {
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {
            }
            // UpdateInfomation parses the reply into parallel time and text arrays.
            m_states.Enqueue(CONNECTTYPE_INFOMATION);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartDataLink()
        {
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {
            }
            // UpdateDataLink fetches a message text into m_argdatalink.
            m_states.Enqueue(CONNECTTYPE_DATALINK);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartDataLinking(string id, string pass)
        {
            // The id and password of an existing account are kept here for UpdateDataLinking. On
            // success, the values the server returns replace both fields and the saved
            // credentials.
            m_argdatalinking.userid = id;
            m_argdatalinking.password = pass;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {
            }
            m_states.Enqueue(CONNECTTYPE_DATALINKING);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartLinkCheck()
        {
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {
            }
            // UpdateLinkCheck makes two requests in one step, a message text and then the
            // account's link id and password.
            m_states.Enqueue(CONNECTTYPE_LINKCHECK);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        public void StartBilling(string sku, string signeddata, string signature)
        {
            // The purchase data is stored in m_arginappbillingin, and UpdateInAppBilling sends its
            // sku with the saved user id and one-time password.
            m_arginappbillingin.sku = sku;
            m_arginappbillingin.signeddata = signeddata;
            m_arginappbillingin.signature = signature;
            if (_NeedAPIURL())
            {  //API-URL取得
                m_states.Enqueue(CONNECTTYPE_APIURL);
            }
            if (_NeedLogin())
            {  //自分自身のOneTimePassword取得
                m_states.Enqueue(CONNECTTYPE_LOGIN);
            }
            m_states.Enqueue(CONNECTTYPE_INAPPBILLING);
            m_states.Enqueue(CONNECTTYPE_END);
        }

        //URL取得が必要なのかどうか調べる
        private bool _NeedAPIURL()
        {
            // The lookup is queued whenever Network reports it is not connecting. UpdateAPIURL
            // passes the returned address to Network.SetConnection.
            return !Network.IsConnecting();
        }

        //ユーザ登録が必要かどうか調べる
        private bool _NeedRegister()
        {
            // True when any one of the four saved values is missing. An icon of -1 counts as
            // missing, matching the -1 test UpdateRegister uses to decide whether to open the
            // dialog.
            if (this.SaveData().IsUsernameEmpty()
              || this.SaveData().GetIcon() == -1
              || this.SaveData().IsUserIDEmpty()
              || this.SaveData().IsPasswordEmpty())
            {
                return true;
            }
            return false;
        }

        //Login取得が必要かどうか調べる
        private bool _NeedLogin()
        {
            // True only when no one-time password is saved. UpdateLogin stores a new one from the
            // reply's Key field.
            return this.SaveData().IsOneTimePasswordEmpty() ? true : false;
        }

        //接続先サーバーから返却されてくるJsonデータを解析し、辞書の形で出力する
        private IDictionary<string, System.Object> _GetJsonParsestring(string json)
        {
            // Strict form used by most handlers: only a reply whose Cmd is 0 comes back, and
            // anything else becomes null, which the handler treats as failure.
            return this._GetJsonParsestring(json, false);
        }
        /// <summary>
        /// Returns the parsed reply or null. errorignore decides whether replies with a nonzero Cmd
        /// are passed through, and every parse or lookup exception is caught and turned into null.
        /// </summary>
        private IDictionary<string, System.Object> _GetJsonParsestring(string json,Boolean errorignore)
        {
            try
            {
                int result = 0;
                // The as-cast yields null when the reply is not a JSON object, for example an
                // array or plain text.
                IDictionary<string, System.Object> jsonhash = MiniJSON.Json.Deserialize(json) as IDictionary<string, System.Object>;
                // Runs before the Cmd filter, so the maintenance flag is raised even for replies
                // the filter then rejects. Example: {"Cmd":"10"} sets m_maintenance and, without
                // errorignore, the method returns null.
                if (jsonhash != null && int.TryParse(jsonhash["Cmd"].ToString(), out result) && result == CONNECTTYPE_USERINFO)
                {
                    m_maintenance = true;
                }
                // With errorignore, the dictionary is returned whatever Cmd holds, and the caller
                // tests Cmd itself. Login, BattleMatch, BattleResult and ShopBuy use this form.
                if (errorignore)
                {
                    return jsonhash;
                }
                // Without errorignore, only Cmd 0 passes. A null dictionary or a missing Cmd key
                // throws here, is caught below and ends as null too.
                if (int.TryParse(jsonhash["Cmd"].ToString(), out result) && result == 0)
                {
                    return jsonhash;
                }
            }
            catch (Exception e)
            {
                // Logs the raw reply and the exception, then returns null, which every caller
                // handles on its failure path.
                System.Console.WriteLine("failed:" + json);
                System.Console.WriteLine(e);
            }
            return null;
        }

        //区切り文字を元に文字列を分ける処理
        private string[] _GetJsonSplit(IDictionary<string, System.Object> jsonhash, string arg)
        {
            // The value must be a JSON string: the cast throws for other types, and a missing key
            // throws KeyNotFoundException. Callers run this outside _GetJsonParsestring's try, so
            // these exceptions leave the handler. Empty pieces are kept, so "3@@@@5" splits into
            // three elements with an empty middle one.
            var val = (string)jsonhash[arg];
            return val.Split(new string[] { "@@" }, StringSplitOptions.None);
        }

        //特定の区切り文字で分けれた文字列をストリームっぽく取り出していく
        private JsonSplitStream _GetJsonSplitStream(IDictionary<string, System.Object> jsonhash, string arg)
        {
            // For fields whose first piece is a record count. JsonSplitStream hands out the
            // remaining pieces in order.
            return new JsonSplitStream(_GetJsonSplit(jsonhash, arg));
        }

        private class JsonSplitStream
        {
            string[] strm;
            int addr;
            int cnt;

            public JsonSplitStream(string[] param)
            {
                strm = param;
                addr = 0;
                // int.Parse throws FormatException if the first piece is not a number, for example
                // when the field is empty, because splitting "" yields one empty piece.
                cnt = int.Parse(strm[addr++]);
            }

            /// <summary>
            /// Returns the declared record count. It does not report how many pieces remain.
            /// </summary>
            public int count()
            {
                return cnt;
            }

            /// <summary>
            /// Each call advances by one piece. Reading past the last piece throws
            /// IndexOutOfRangeException.
            /// </summary>
            public string get()
            {
                return strm[addr++];
            }
        }

        /// <summary>
        /// Two sub-steps with no connecting overlay: send the lookup, then poll for the reply.
        /// </summary>
        private void UpdateAPIURL(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                Network.APIURL(this.Game());
                m_count = 1;
                break;
            case 1:
                {
                    if (Network.GetState() == NETWORKSTATE_SUCCESS)
                    {
                        IDictionary<string, System.Object> jsonhash = _GetJsonParsestring(Network.GetArgs().Text);
                        if (jsonhash != null)
                        {
                            // In00 must be a JSON string. The address is handed to
                            // Network.SetConnection before m_type goes idle, so it is set before
                            // the next queued step sends anything.
                            Network.SetConnection((string)jsonhash["In00"]);
                            m_result = CONNECTRESULT_SUCCEEDED;
                            m_type = CONNECTTYPE_UNKNOWN;
                        }
                        else
                        {
                            m_result = CONNECTRESULT_FAILED;
                            m_type = CONNECTTYPE_UNKNOWN;
                        }
                    }
                    else if (Network.GetState() == NETWORKSTATE_FAILED)
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Sends the version check, then counts frames in m_count while waiting. The connecting
        /// overlay is called only when the count reaches 20, the value of CONNECTTYPE_EVENTLIST, so
        /// replies that arrive sooner never show it.
        /// </summary>
        private void UpdateVersion(GL10 g)
        {
            switch (m_count)
            {
            case 0:
            {
                Network.Version(this.Game(), m_argversion.version);
                m_count = 1;
                break;
            }
            default:
            {
                // Example: after sending, m_count is 1. Later frames raise it to 2, 3 and so on,
                // polling the state each time. On the frame it reaches 20 the overlay is called
                // and the state is not checked, and polling resumes at 21.
                m_count++;
                if (m_count == CONNECTTYPE_EVENTLIST)
                {
                    this.SceneManager().CallScene(g, SCENE_CONNECTING);
                }
                else
                {
                    if (Network.GetState() == NETWORKSTATE_SUCCESS)
                    {
                        // ExitScene is called on success whether or not the overlay was opened.
                        this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                        IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                        if (jsonhash != null)
                        {
                            // Reset runs before the reply is copied in, so each field starts from
                            // its reset state. That includes version, unless In03 supplies one.
                            m_argversion.Reset();
                            // In00 is required. A missing key, a non-string value or non-numeric
                            // text throws here, outside the parser's try.
                            m_argversion.change = int.Parse((string)jsonhash["In00"]);
                            if (jsonhash.ContainsKey("In01"))
                            {
                                m_argversion.url = (string)jsonhash["In01"];
                            }
                            if (jsonhash.ContainsKey("In02"))
                            {
                                // In02 is a counted list of names: "2@@x@@y" gives filecnt 2 and
                                // filename {x, y}.
                                JsonSplitStream js = this._GetJsonSplitStream(jsonhash, "In02");
                                m_argversion.filecnt = js.count();
                                m_argversion.filename = new string[js.count()];
                                for (var i = 0; i < js.count(); i++)
                                {
                                    m_argversion.filename[i] = js.get();
                                }
                            }
                            if (jsonhash.ContainsKey("In03"))
                            {
                                m_argversion.version = int.Parse((string)jsonhash["In03"]);
                            }
                            m_result = CONNECTRESULT_SUCCEEDED;
                            m_type = CONNECTTYPE_UNKNOWN;
                        }
                        else
                        {
                            m_result = CONNECTRESULT_FAILED;
                            m_type = CONNECTTYPE_UNKNOWN;
                        }
                    }
                    else if (Network.GetState() == NETWORKSTATE_FAILED)
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                break;
            }
            }
        }

        /// <summary>
        /// Sub-step machine: 0 decides, 1 and 2 run the registration dialog, 3 and 4 run a
        /// confirmation dialog, 5 sends the entry request under the connecting overlay, and 6 polls
        /// and stores the credentials the server issues.
        /// </summary>
        private void UpdateRegister(GL10 g)
        {
            DialogRegister dreg = null;
            DialogConfirm dcnf = null;
            switch (m_count)
            {
            case 0:
            {
                // If the preceding step failed, such as the address lookup, this step ends at once
                // without changing m_result, so the failure carries through to the next step.
                if (m_result == CONNECTRESULT_FAILED)
                {
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                else
                {
                    m_arguser.name = this.SaveData().GetUsername();
                    m_arguser.icon = this.SaveData().GetIcon();
                    // A missing name or icon sends the user through the dialog at sub-step 1.
                    // Otherwise the step goes straight to the request at sub-step 5.
                    if (this.SaveData().IsUsernameEmpty() || m_arguser.icon == -1)
                    {
                        m_count = 1;
                    }
                    else
                    {
                        m_count = 5;
                    }
                }
                break;
            }
            case 1:
            {
                this.SceneManager().CallScene(g, CalterexTypes.DIALOG_REGISTER);
                dreg = (DialogRegister)this.SceneManager().SubScene(CalterexTypes.DIALOG_REGISTER);
                dreg.SetUsername(m_arguser.name);
                // The saved icon is converted with Server.ToAvatarI before it reaches the dialog,
                // while -1 is passed unchanged.
                dreg.SetIcon((m_arguser.icon == -1) ? -1 : Server.ToAvatarI(m_arguser.icon));
                m_count = 2;
                break;
            }
            case 2:
            {
                dreg = (DialogRegister)this.SceneManager().SubScene(CalterexTypes.DIALOG_REGISTER);
                // Polled every frame, and any result other than 1 keeps waiting. The dialog's icon
                // is converted back with Server.FromAvatarI before saving. The name and icon are
                // saved before the request, so they are kept even if the entry fails.
                if (dreg.GetResult() == 1)
                {
                    m_arguser.name = dreg.GetUsername();
                    m_arguser.icon = dreg.GetIcon();
                    this.SaveData().SetUsername(m_arguser.name);
                    this.SaveData().SetIcon(Server.FromAvatarI(m_arguser.icon));
                    this.SaveData().Save();
                    this.SceneManager().ExitScene(g, CalterexTypes.DIALOG_REGISTER);
                    m_count = 5;
                }
                break;
            }
            case 3:
            {
                // Shows the current name and icon from m_arguser for confirmation before the entry
                // request.
                this.SceneManager().CallScene(g, CalterexTypes.DIALOG_CONFIRM);
                dcnf = (DialogConfirm)this.SceneManager().SubScene(CalterexTypes.DIALOG_CONFIRM);
                dcnf.SetUsername(m_arguser.name);
                dcnf.SetIcon(m_arguser.icon);
                m_count = 4;
                break;
            }
            case 4:
            {
                dcnf = (DialogConfirm)this.SceneManager().SubScene(CalterexTypes.DIALOG_CONFIRM);
                // A result of 1 moves on to the request, 2 closes this dialog and reopens the
                // registration dialog, and any other value keeps waiting.
                if (dcnf.GetResult() == 1)
                {
                    this.SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONFIRM);
                    m_count = 5;
                }
                else if (dcnf.GetResult() == 2)
                {
                    this.SceneManager().ExitScene(g, CalterexTypes.DIALOG_CONFIRM);
                    m_count = 1;
                }
                break;
            }
            case 5:
            {
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                // Sends the saved name and icon, which hold the FromAvatarI-converted value,
                // rather than m_arguser, whose icon is in the dialog's form.
                Network.UserEntry(this.Game(), this.SaveData().GetUsername(), this.SaveData().GetIcon());
                m_count = 6;
                break;
            }
            case 6:
            {
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        // In00 and In01 must be strings. They become the saved user id and
                        // password that UpdateLogin sends next, and are written with Save at once.
                        this.SaveData().SetUserID((string)jsonhash["In00"]);
                        this.SaveData().SetPassword((string)jsonhash["In01"]);
                        this.SaveData().Save();
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
            }
        }

        private void UpdateLogin(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                // If an earlier step in the sequence failed, login is skipped and the failure
                // stands.
                if (m_result == CONNECTRESULT_FAILED)
                {
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                else
                {
                    this.SceneManager().CallScene(g, SCENE_CONNECTING);
                    // Sends the saved user id and password, which a REGISTER step just before may
                    // have written.
                    Network.Login(this.Game(), this.SaveData().GetUserID(), this.SaveData().GetPassword());
                    m_count = 1;
                }
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    // errorignore is set so that a Cmd 1 reply can still be read for its In05
                    // flag.
                    IDictionary<string, System.Object> jsonhash = _GetJsonParsestring(Network.GetArgs().Text,true);
                    // Cmd goes through ToString, so both a JSON number 0 and the string "0" match.
                    if (jsonhash != null && jsonhash["Cmd"].ToString() == "0")
                    {
                        m_arglogin.invalid = false;
                        // In00 gives renzoku and then tusan. In01 and In02 each contribute only
                        // their first piece.
                        string[] data = _GetJsonSplit(jsonhash, "In00");
                        m_arglogin.renzoku = int.Parse(data[0]);
                        m_arglogin.tusan = int.Parse(data[1]);
                        string[] presentcheck = _GetJsonSplit(jsonhash, "In01");
                        m_arglogin.present = int.Parse(presentcheck[0]);
                        string[] eventcheck = _GetJsonSplit(jsonhash, "In02");
                        m_arglogin.login = int.Parse(eventcheck[0]);
                        string[] eventtoday = _GetJsonSplit(jsonhash, "In03");
                        // In03 and In04 start with a flag. When it is 0, the three following
                        // values are not read and keep their earlier contents. Example:
                        // "1@@2@@30@@5" sets kind 2, id 30 and count 5.
                        if (int.Parse(eventtoday[0]) > 0)
                        {
                            m_arglogin.todaykind = int.Parse(eventtoday[1]);
                            m_arglogin.todayid = int.Parse(eventtoday[2]);
                            m_arglogin.todaycnt = int.Parse(eventtoday[3]);
                        }
                        string[] eventtomorrow = _GetJsonSplit(jsonhash, "In04");
                        if (int.Parse(eventtomorrow[0]) > 0)
                        {
                            m_arglogin.tmrrwkind = int.Parse(eventtomorrow[1]);
                            m_arglogin.tmrrwid = int.Parse(eventtomorrow[2]);
                            m_arglogin.tmrrwcnt = int.Parse(eventtomorrow[3]);
                        }
                        // Key becomes the one-time password that later requests in the queue send.
                        // It is set in the save data without a Save call.
                        this.SaveData().SetOneTimePassword((string)jsonhash["Key"]);
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        // invalid is true only for a Cmd 1 reply whose In05 is "1". All other
                        // failures leave it false, so callers can tell that case apart.
                        m_arglogin.invalid = false;
                        if (jsonhash != null && jsonhash["Cmd"].ToString() == "1")
                        {
                            string flag = jsonhash["In05"].ToString();
                            if (flag == "1")
                            {
                                m_arglogin.invalid = true;
                            }
                        }
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    m_arglogin.invalid = false;
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateTopData(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                // Sends the one-time password, which a LOGIN step just before may have stored.
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.TopData(this.Game(), this.SaveData().GetUserID(), this.SaveData().GetOneTimePassword());
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // In01 holds four values in fixed order: coin, present, kabu and
                            // eiyou.
                            string[] dat = this._GetJsonSplit(jsonhash, "In01");
                            m_argtopdata.coin = int.Parse(dat[0]);
                            m_argtopdata.present = int.Parse(dat[1]);
                            m_argtopdata.kabu = int.Parse(dat[2]);
                            m_argtopdata.eiyou = int.Parse(dat[3]);
                        }
                        {
                            // In02 is a counted list of server item id and count pairs, with ids
                            // mapped through Server.ToItemID. Only SLOW, GROW and LOCK are kept:
                            // with a SLOW id, "1@@id@@4" sets ownitem1 to 4, and other ids are
                            // read and dropped.
                            var cut = this._GetJsonSplitStream(jsonhash, "In02");
                            for (var i = 0; i < cut.count(); i++)
                            {
                                var id = Server.ToItemID(int.Parse(cut.get()));
                                var cnt= int.Parse(cut.get());
                                if(id == CalterexTypes.GAMEITEM_SLOW) m_argtopdata.ownitem1 = cnt;
                                if(id == CalterexTypes.GAMEITEM_GROW) m_argtopdata.ownitem2 = cnt;
                                if(id == CalterexTypes.GAMEITEM_LOCK) m_argtopdata.ownitem3 = cnt;
                            }
                        }
                        {
                            // In03 gives the icon and the three current avatars; In04 gives battle
                            // rank, points and wins.
                            string[] dat = this._GetJsonSplit(jsonhash, "In03");
                            m_argtopdata.ownavtI= int.Parse(dat[0]);
                            m_argtopdata.ownavt1= int.Parse(dat[1]);
                            m_argtopdata.ownavt2= int.Parse(dat[2]);
                            m_argtopdata.ownavt3= int.Parse(dat[3]);
                        }
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In04");
                            m_argtopdata.btlrank = int.Parse(dat[0]);
                            m_argtopdata.btlpoint = int.Parse(dat[1]);
                            m_argtopdata.btlwin = int.Parse(dat[2]);
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// スコア送信
        /// </summary>
        private void UpdateScore(GL10 g)
        {
            // Stops at sub-step 0 if an earlier step failed, so the score is not posted after a
            // failed registration or login.
            switch (m_count)
            {
            case 0:
                if (m_result == CONNECTRESULT_FAILED)
                {
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                else
                {
                    this.SceneManager().CallScene(g, SCENE_CONNECTING);
                    Network.PostScore(
                        this.Game(),
                        this.SaveData().GetUserID(), 
                        this.SaveData().GetOneTimePassword(), 
                        m_argscore.hiscore, 
                        m_argscore.avgscore, 
                        m_argscore.level,
                        m_argscore.rensa,
                        m_argscore.syoumetu,
                        m_argscore.eiyouvalue,
                        m_argscore.eiyoustock,
                        m_argscore.midorikabu,
                        m_argscore.item1,
                        m_argscore.item2,
                        m_argscore.item3);
                    m_count = 1;
                }
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if(jsonhash != null)
                    {
                        // The two ranks from In00 and In01 are stored in the save data and written
                        // with Save.
                        this.SaveData().SetHighScoreRank(int.Parse((string)jsonhash["In00"]));
                        this.SaveData().SetAverageScoreRank(int.Parse((string)jsonhash["In01"]));
                        this.SaveData().Save();
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// プレイ開始通知
        /// </summary>
        private void UpdatePlay(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                // Sends only the user id and one-time password. Everything in m_argplay comes from
                // the reply.
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.ReadyToPlay(
                    this.Game(), 
                    this.SaveData().GetUserID(), 
                    this.SaveData().GetOneTimePassword());
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // In00 holds coin and then eiyouvalue; In01 holds hiscore, average and
                            // rank.
                            var dat = this._GetJsonSplit(jsonhash, "In00");
                            m_argplay.coin = int.Parse(dat[0]);
                            m_argplay.eiyouvalue = int.Parse(dat[1]);
                        }
                        {
                            var dat = this._GetJsonSplit(jsonhash, "In01");
                            m_argplay.hiscore = int.Parse(dat[0]);
                            m_argplay.average = int.Parse(dat[1]);
                            m_argplay.rank = int.Parse(dat[2]);
                        }
                        {
                            // The same id and count pair list as in TopData, but five item ids are
                            // kept here, including MIDORI and TAIKETU.
                            var cut = this._GetJsonSplitStream(jsonhash, "In02");
                            for (var i = 0; i < cut.count(); i++)
                            {
                                var id = Server.ToItemID(int.Parse(cut.get()));
                                var cnt= int.Parse(cut.get());
                                if(id == CalterexTypes.GAMEITEM_MIDORI) m_argplay.midorikabu = cnt;
                                if(id == CalterexTypes.GAMEITEM_TAIKETU) m_argplay.eiyoustock = cnt;
                                if(id == CalterexTypes.GAMEITEM_SLOW) m_argplay.item1 = cnt;
                                if(id == CalterexTypes.GAMEITEM_GROW) m_argplay.item2 = cnt;
                                if(id == CalterexTypes.GAMEITEM_LOCK) m_argplay.item3 = cnt;
                            }
                        }
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In03");
                            m_argplay.avatarI= int.Parse(dat[0]);
                            m_argplay.avatar1= int.Parse(dat[1]);
                            m_argplay.avatar2= int.Parse(dat[2]);
                            m_argplay.avatar3= int.Parse(dat[3]);
                        }
                        // In04 is optional. When it is absent, scorehosei keeps its reset value.
                        if (jsonhash.ContainsKey("In04"))
                        {
                            m_argplay.scorehosei = int.Parse(jsonhash["In04"].ToString());
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateContinue(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.Continue(
                    this.Game(), 
                    this.SaveData().GetUserID(), 
                    this.SaveData().GetOneTimePassword());
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // Only position 1 of In00 is read, into itemM. Position 0 is skipped.
                            var data = this._GetJsonSplit(jsonhash, "In00");
                            m_argcontinue.itemM = int.Parse(data[1]);
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// ランキング取得
        /// </summary>
        private void UpdateRanking(GL10 g)
        {
            // Skips the request when an earlier step failed, like the register and login steps.
            switch (m_count)
            {
            case 0:
                if (m_result == CONNECTRESULT_FAILED)
                {
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                else
                {
                    this.SceneManager().CallScene(g, SCENE_CONNECTING);
                    Network.GetRanking(
                        this.Game(), 
                        this.SaveData().GetUserID(), 
                        this.SaveData().GetOneTimePassword(),
                        m_argranking.mode);
                    m_count = 1;
                }
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = _GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        // In00 is the user's own row: rank, id, name, icon and score at positions
                        // 0 to 4.
                        string[] myrank = _GetJsonSplit(jsonhash, "In00");
                        m_argranking.myrank.Rank = int.Parse(myrank[0]);
                        m_argranking.myrank.ID = int.Parse(myrank[1]);
                        m_argranking.myrank.Name = myrank[2];
                        m_argranking.myrank.Icon = int.Parse(myrank[3]);
                        m_argranking.myrank.Score = int.Parse(myrank[4]);
                        // In01 counts rows, each five pieces in the same order as In00. Rows are
                        // appended to rankers, and this method never clears that list.
                        JsonSplitStream cut = _GetJsonSplitStream(jsonhash, "In01");
                        for (int i = 0; i < cut.count(); i++)
                        {
                            var ranker = new Ranker();
                            ranker.Rank = int.Parse(cut.get());
                            ranker.ID = int.Parse(cut.get());
                            ranker.Name = cut.get();
                            ranker.Icon = int.Parse(cut.get());
                            ranker.Score = int.Parse(cut.get());
                            m_argranking.rankers.Add(ranker);
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateUserInfo(GL10 g)
        {
            switch (m_count)
            {
            // Skips the request when an earlier step failed, such as a registration or login
            // queued by StartUserInfo.
            case 0:
                if (m_result == CONNECTRESULT_FAILED)
                {
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                else
                {
                    this.SceneManager().CallScene(g, SCENE_CONNECTING);
                    Network.UserInfo(
                        this.Game(),
                        this.SaveData().GetUserID(),
                        this.SaveData().GetOneTimePassword(),
                        m_arguserinfo.userid);
                    m_count = 1;
                }
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if(jsonhash != null)
                    {
                        {
                            // Only In00 and In03 are read. In00's id replaces the one requested,
                            // and In03 gives the icon and three avatars.
                            var userdata = this._GetJsonSplit(jsonhash, "In00");
                            m_arguserinfo.userid = int.Parse(userdata[0]);
                            m_arguserinfo.name = userdata[1];
                        }
                        {
                            var avatardata = this._GetJsonSplit(jsonhash, "In03");
                            m_arguserinfo.avtIc = int.Parse(avatardata[0]);
                            m_arguserinfo.avt1 = int.Parse(avatardata[1]);
                            m_arguserinfo.avt2 = int.Parse(avatardata[2]);
                            m_arguserinfo.avt3 = int.Parse(avatardata[3]);
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// Runs without the connecting overlay. The reply is parsed with errorignore, so Cmd 5 can
        /// be told apart from other errors.
        /// </summary>
        private void UpdateBattleMatch(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                Network.MatchingEntry(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argmatching.matchid);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text, true);
                    // Cmd is cast to string here, so this test expects the server to send Cmd as a
                    // JSON string.
                    if (jsonhash != null && (string)jsonhash["Cmd"] == "0")
                    {
                        m_argmatching.empty = false;
                        // In00 "0" means no match was made: ismatch is false, and In01, when
                        // present, replaces matchid for the next call.
                        if ((string)jsonhash["In00"] == "0")
                        {
                            m_argmatching.ismatch = false;
                            if (jsonhash.ContainsKey("In01"))
                            {
                                m_argmatching.matchid = int.Parse((string)jsonhash["In01"]);
                            }
                        }
                        else
                        {
                            // Any other In00 value counts as a match. In01 is then required, and
                            // In02 through In06 are all read.
                            m_argmatching.ismatch = true;
                            m_argmatching.matchid = int.Parse((string)jsonhash["In01"]);
                            {
                                // In02 and In03 are own and opponent data, with point, rank and
                                // wins at positions 2, 3 and 4. In03's position 1 is the
                                // opponent's name.
                                var dat = this._GetJsonSplit(jsonhash, "In02");
                                m_argmatching.ownpoint = int.Parse(dat[2]);
                                m_argmatching.ownrank = int.Parse(dat[3]);
                                m_argmatching.ownwin = int.Parse(dat[4]);
                            }
                            {
                                var dat = this._GetJsonSplit(jsonhash, "In03");
                                m_argmatching.oppname = dat[1];
                                m_argmatching.opppoint = int.Parse(dat[2]);
                                m_argmatching.opprank = int.Parse(dat[3]);
                                m_argmatching.oppwin = int.Parse(dat[4]);
                            }
                            {
                                // From In04 only position 4 is kept, as ownavtSt. In05 gives the
                                // opponent's icon, three avatars and position 4 as oppavtSt.
                                var dat = this._GetJsonSplit(jsonhash, "In04");
                                m_argmatching.ownavtSt = int.Parse(dat[4]);
                            }
                            {
                                var dat = this._GetJsonSplit(jsonhash, "In05");
                                m_argmatching.oppavtIc = int.Parse(dat[0]);
                                m_argmatching.oppavt1 = int.Parse(dat[1]);
                                m_argmatching.oppavt2 = int.Parse(dat[2]);
                                m_argmatching.oppavt3 = int.Parse(dat[3]);
                                m_argmatching.oppavtSt = int.Parse(dat[4]);
                            }
                            {
                                // A counted id and count list read with a manual index. After the
                                // count, each iteration takes two pieces, so "2@@a@@3@@b@@1" gives
                                // two pairs. Ids other than TAIKETU, SLOW, GROW and LOCK are read
                                // and ignored.
                                var dat = this._GetJsonSplit(jsonhash, "In06");
                                int idx = 0;
                                int cnt = int.Parse(dat[idx++]);
                                for (int i = 0; i < cnt; i++)
                                {
                                    int id = Server.ToItemID(int.Parse(dat[idx++]));
                                    int item = int.Parse(dat[idx++]);
                                    if (id == CalterexTypes.GAMEITEM_TAIKETU)
                                    {
                                        m_argmatching.ownitemT = item;
                                    }
                                    else if (id == CalterexTypes.GAMEITEM_SLOW)
                                    {
                                        m_argmatching.ownitem1 = item;
                                    }
                                    else if (id == CalterexTypes.GAMEITEM_GROW)
                                    {
                                        m_argmatching.ownitem2 = item;
                                    }
                                    else if (id == CalterexTypes.GAMEITEM_LOCK)
                                    {
                                        m_argmatching.ownitem3 = item;
                                    }
                                }
                            }
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else if (jsonhash != null && (string)jsonhash["Cmd"] == "5")
                    {
                        m_argmatching.empty = true;
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// The reply is only checked for Cmd 0 and nothing is read from it. The overlay covers the
        /// request.
        /// </summary>
        private void UpdateBattleCancel(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.MatchingCancel(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argmatching.matchid);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// No overlay. The reply's In00 is stored as ready through ToString, so a JSON number and a
        /// string both parse.
        /// </summary>
        private void UpdateBattleReady(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                Network.MatchingReady(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argmatching.matchid);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        m_argmatching.ready = int.Parse(jsonhash["In00"].ToString());
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// No overlay, and the reply is parsed with errorignore. Cmd 0 fills the match results with
        /// ismatch true. Any other Cmd still succeeds but sets ismatch false, and only an
        /// unparsable reply or network failure fails.
        /// </summary>
        private void UpdateBattleResult(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                Network.MatchingResult(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argmatching.matchid);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text, true);
                    if (jsonhash != null && (string)jsonhash["Cmd"] == "0")
                    {
                        m_argmatching.ismatch = true;
                        // details comes from In00. In01 is a counted id and count list read the
                        // same way as the entry step's In06.
                        m_argmatching.details = int.Parse((string)jsonhash["In00"]);
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In01");
                            int idx = 0;
                            int cnt = int.Parse(dat[idx++]);
                            for (var i = 0; i < cnt; i++)
                            {
                                var id = Server.ToItemID(int.Parse(dat[idx++]));
                                var item = int.Parse(dat[idx++]);
                                if (id == CalterexTypes.GAMEITEM_TAIKETU)
                                {
                                    m_argmatching.ownitemT = item;
                                }
                                else if (id == CalterexTypes.GAMEITEM_SLOW)
                                {
                                    m_argmatching.ownitem1 = item;
                                }
                                else if (id == CalterexTypes.GAMEITEM_GROW)
                                {
                                    m_argmatching.ownitem2 = item;
                                }
                                else if (id == CalterexTypes.GAMEITEM_LOCK)
                                {
                                    m_argmatching.ownitem3 = item;
                                }
                            }
                        }

                        {
                            // In02 and In03 supply point, rank and wins from positions 2, 4 and 5,
                            // and In03's position 1 is the opponent's name.
                            string[] dat = this._GetJsonSplit(jsonhash, "In02");
                            m_argmatching.ownpoint = int.Parse(dat[2]);
                            m_argmatching.ownrank = int.Parse(dat[4]);
                            m_argmatching.ownwin = int.Parse(dat[5]);
                        }
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In03");
                            m_argmatching.oppname = dat[1];
                            m_argmatching.opppoint = int.Parse(dat[2]);
                            m_argmatching.opprank = int.Parse(dat[4]);
                            m_argmatching.oppwin = int.Parse(dat[5]);
                        }
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In04");
                            m_argmatching.ownavtSt = int.Parse(dat[4]);
                        }
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In05");
                            m_argmatching.oppavtIc = int.Parse(dat[0]);
                            m_argmatching.oppavt1 = int.Parse(dat[1]);
                            m_argmatching.oppavt2 = int.Parse(dat[2]);
                            m_argmatching.oppavt3 = int.Parse(dat[3]);
                            m_argmatching.oppavtSt = int.Parse(dat[4]);
                        }
                        {
                            // In06 gives the two bonus values, bonusK and then bonusR.
                            string[] dat = this._GetJsonSplit(jsonhash, "In06");
                            m_argmatching.bonusK = int.Parse(dat[0]);
                            m_argmatching.bonusR = int.Parse(dat[1]);
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else if (jsonhash != null && (string)jsonhash["Cmd"] != "0")
                    {
                        m_argmatching.ismatch = false;
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// Sends all nine values stored by StartBattleResult, with no overlay, and parses the reply
        /// into m_argbattle.
        /// </summary>
        private void UpdateBattleRound(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                Network.BattleResult(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argbtlin.matchid,
                    m_argbtlin.round,
                    m_argbtlin.score,
                    m_argbtlin.delcount,
                    m_argbtlin.rensa,
                    m_argbtlin.useitem1,
                    m_argbtlin.useitem2,
                    m_argbtlin.useitem3,
                    m_argbtlin.gameover);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        // response comes from In00. In01 contributes only position 1, as ownscore.
                        // In02 is a counted id and count list, of which only SLOW, GROW and LOCK
                        // are kept.
                        m_argbattle.response = int.Parse((string)jsonhash["In00"]);
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In01");
                            m_argbattle.ownscore = int.Parse(dat[1]);
                        }
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In02");
                            int idx = 0;
                            int cnt = int.Parse(dat[idx++]);
                            for (var i = 0; i < cnt; i++)
                            {
                                var id = Server.ToItemID(int.Parse(dat[idx++]));
                                var item = int.Parse(dat[idx++]);
                                if (id == CalterexTypes.GAMEITEM_SLOW)
                                {
                                    m_argbattle.ownitem1 = item;
                                }
                                else if (id == CalterexTypes.GAMEITEM_GROW)
                                {
                                    m_argbattle.ownitem2 = item;
                                }
                                else if (id == CalterexTypes.GAMEITEM_LOCK)
                                {
                                    m_argbattle.ownitem3 = item;
                                }
                            }
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// Sends only matchid and round, with no overlay. Every reply field from In00 to In05 is
        /// required.
        /// </summary>
        private void UpdateBattleWait(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                Network.BattleWait(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argbtlin.matchid,
                    m_argbtlin.round);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        m_argbattle.response = int.Parse((string)jsonhash["In00"]);
                        m_argbattle.result = int.Parse((string)jsonhash["In01"]);
                        {
                            // In02 gives own and then opponent score. In03 gives start and added
                            // values, own first and then opponent.
                            string[] dat = this._GetJsonSplit(jsonhash, "In02");
                            m_argbattle.ownscore = int.Parse(dat[0]);
                            m_argbattle.oppscore = int.Parse(dat[1]);
                        }
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In03");
                            m_argbattle.ownstart = int.Parse(dat[0]);
                            m_argbattle.ownadd = int.Parse(dat[1]);
                            m_argbattle.oppstart = int.Parse(dat[2]);
                            m_argbattle.oppadd = int.Parse(dat[3]);
                        }
                        // In04 and In05 go through ToString, so they may be JSON numbers or
                        // strings, unlike In00 and In01 above, which are cast to string.
                        m_argbattle.details = int.Parse(jsonhash["In04"].ToString());
                        m_argbattle.bonus = int.Parse(jsonhash["In05"].ToString());
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateShopList(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.ShopList(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword());
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        // In00 is the coin total. In01 is a counted id and count list of owned
                        // items, covering all five item kinds.
                        m_argshop.coin = int.Parse((string)jsonhash["In00"]);
                        {
                            var dat = this._GetJsonSplit(jsonhash, "In01");
                            int idx = 0;
                            int cnt = int.Parse(dat[idx++]);
                            int id;
                            int num;
                            for (var i = 0; i < cnt; i++)
                            {
                                id = Server.ToItemID(int.Parse(dat[idx++]));
                                num = int.Parse(dat[idx++]);
                                if (id == CalterexTypes.GAMEITEM_MIDORI)
                                {
                                    m_argshop.itemM = num;
                                }
                                else if (id == CalterexTypes.GAMEITEM_TAIKETU)
                                {
                                    m_argshop.itemT = num;
                                }
                                else if (id == CalterexTypes.GAMEITEM_SLOW)
                                {
                                    m_argshop.item1 = num;
                                }
                                else if (id == CalterexTypes.GAMEITEM_GROW)
                                {
                                    m_argshop.item2 = num;
                                }
                                else if (id == CalterexTypes.GAMEITEM_LOCK)
                                {
                                    m_argshop.item3 = num;
                                }
                            }
                        }
                        {
                            string arg = "In03";
                            // Sale lists use four pieces per record: sale id, server item id,
                            // count and price. The list is rebuilt before parsing, so earlier
                            // entries are dropped. Records whose item does not match the list are
                            // read and skipped, and a count of 2 consumes eight pieces.
                            JsonSplitStream cut = this._GetJsonSplitStream(jsonhash, arg);
                            m_argshop.sellM = new List<ArgShopSell>();
                            int id;
                            int sellid;
                            int count;
                            int price;
                            for (var i = 0; i < cut.count(); i++)
                            {
                                sellid = int.Parse(cut.get());
                                id = Server.ToItemID(int.Parse(cut.get()));
                                count = int.Parse(cut.get());
                                price = int.Parse(cut.get());
                                if (id == CalterexTypes.GAMEITEM_MIDORI)
                                {
                                    ArgShopSell val = new ArgShopSell();
                                    val.id = sellid;
                                    val.cnt = count;
                                    val.price = price;
                                    m_argshop.sellM.Add(val);
                                }
                            }
                        }
                        {
                            string arg = "In04";
                            JsonSplitStream cut = this._GetJsonSplitStream(jsonhash, arg);
                            m_argshop.sellT = new List<ArgShopSell>();
                            int id;
                            int sellid;
                            int count;
                            int price;
                            for (var i = 0; i < cut.count(); i++)
                            {
                                sellid = int.Parse(cut.get());
                                id = Server.ToItemID(int.Parse(cut.get()));
                                count = int.Parse(cut.get());
                                price = int.Parse(cut.get());
                                if (id == CalterexTypes.GAMEITEM_TAIKETU)
                                {
                                    ArgShopSell val = new ArgShopSell();
                                    val.id = sellid;
                                    val.cnt = count;
                                    val.price = price;
                                    m_argshop.sellT.Add(val);
                                }
                            }
                        }
                        {
                            string arg = "In05";
                            // In05 fills three lists in one pass, sorting records by item id into
                            // sell1, sell2 and sell3.
                            JsonSplitStream cut = this._GetJsonSplitStream(jsonhash, arg);
                            m_argshop.sell1 = new List<ArgShopSell>();
                            m_argshop.sell2 = new List<ArgShopSell>();
                            m_argshop.sell3 = new List<ArgShopSell>();
                            int id;
                            int sellid;
                            int count;
                            int price;
                            for (var i = 0; i < cut.count(); i++)
                            {
                                sellid = int.Parse(cut.get());
                                id = Server.ToItemID(int.Parse(cut.get()));
                                count = int.Parse(cut.get());
                                price = int.Parse(cut.get());
                                if (id == CalterexTypes.GAMEITEM_SLOW)
                                {
                                    ArgShopSell val = new ArgShopSell();
                                    val.id = sellid;
                                    val.cnt = count;
                                    val.price = price;
                                    m_argshop.sell1.Add(val);
                                }
                                else if (id == CalterexTypes.GAMEITEM_GROW)
                                {
                                    ArgShopSell val = new ArgShopSell();
                                    val.id = sellid;
                                    val.cnt = count;
                                    val.price = price;
                                    m_argshop.sell2.Add(val);
                                }
                                else if (id == CalterexTypes.GAMEITEM_LOCK)
                                {
                                    ArgShopSell val = new ArgShopSell();
                                    val.id = sellid;
                                    val.cnt = count;
                                    val.price = price;
                                    m_argshop.sell3.Add(val);
                                }
                            }
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// Parsed with errorignore so the reply's Cmd reaches m_argbuy.result. The step reports
        /// success for any reply that parses.
        /// </summary>
        private void UpdateShopBuy(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.ShopBuy(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argbuy.shopid);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text, true);
                    if (jsonhash != null)
                    {
                        m_argbuy.result = int.Parse((string)jsonhash["Cmd"]);
                        // Coin and item counts are read only when Cmd is 0, and otherwise keep
                        // their earlier values. Coin comes from In00's position 1 and the counts
                        // from the In02 list; In01 is not read.
                        if (m_argbuy.result == 0)
                        {
                            {
                                string[] dat = this._GetJsonSplit(jsonhash, "In00");
                                m_argbuy.coin = int.Parse(dat[1]);
                            }
                            {
                                var dat = this._GetJsonSplit(jsonhash, "In02");
                                int idx = 0;
                                int cnt = int.Parse(dat[idx++]);
                                for (var i = 0; i < cnt; i++)
                                {
                                    var id = Server.ToItemID(int.Parse(dat[idx++]));
                                    var item = int.Parse(dat[idx++]);
                                    if (id == CalterexTypes.GAMEITEM_MIDORI)
                                    {
                                        m_argbuy.itemM = item;
                                    }
                                    else if (id == CalterexTypes.GAMEITEM_TAIKETU)
                                    {
                                        m_argbuy.itemT = item;
                                    }
                                    else if (id == CalterexTypes.GAMEITEM_SLOW)
                                    {
                                        m_argbuy.item1 = item;
                                    }
                                    else if (id == CalterexTypes.GAMEITEM_GROW)
                                    {
                                        m_argbuy.item2 = item;
                                    }
                                    else if (id == CalterexTypes.GAMEITEM_LOCK)
                                    {
                                        m_argbuy.item3 = item;
                                    }
                                }
                            }
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateMyData(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.MyData(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword());
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // In01 is a single coin value, cast to string before parsing.
                            m_argmydata.coin = int.Parse((string)jsonhash["In01"]);
                        }
                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In02");
                            m_argmydata.rensa = int.Parse(dat[0]);
                            m_argmydata.syoumetu = int.Parse(dat[1]);
                            m_argmydata.maxlevel = int.Parse(dat[2]);
                            m_argmydata.hiscore = int.Parse(dat[3]);
                            // Integer division by 100 drops the fraction: "12345" gives an average
                            // of 123.
                            m_argmydata.average = int.Parse(dat[4]) / 100;
                        }
                        {
                            // In04 holds win, lose, draw and the two streak counts. It is read
                            // before In03, which does not matter because each block writes its own
                            // fields.
                            string[] dat = this._GetJsonSplit(jsonhash, "In04");
                            m_argmydata.win = int.Parse(dat[0]);
                            m_argmydata.lose = int.Parse(dat[1]);
                            m_argmydata.draw = int.Parse(dat[2]);
                            m_argmydata.seqwin = int.Parse(dat[3]);
                            m_argmydata.seqlose = int.Parse(dat[4]);
                        }

                        {
                            string[] dat = this._GetJsonSplit(jsonhash, "In03");
                            m_argmydata.avtIc = int.Parse(dat[0]);
                            m_argmydata.avt1 = int.Parse(dat[1]);
                            m_argmydata.avt2 = int.Parse(dat[2]);
                            m_argmydata.avt3 = int.Parse(dat[3]);
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateEventList(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.EventList(
                    this.Game(), 
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword());
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // In00 describes one event as id, target, start and end. In01 gives
                            // rank and score for it.
                            string[] item = this._GetJsonSplit(jsonhash, "In00");
                            m_argeventlist.wkeventid = int.Parse(item[0]);
                            m_argeventlist.wktarget = int.Parse(item[1]);
                            m_argeventlist.wkstart = int.Parse(item[2]);
                            m_argeventlist.wkend = int.Parse(item[3]);
                        }
                        {
                            string[] data = this._GetJsonSplit(jsonhash, "In01");
                            m_argeventlist.wkrank = int.Parse(data[0]);
                            m_argeventlist.wkscore = int.Parse(data[1]);
                        }
                        {
                            // Each record is three pieces, kind, id and series, all written to the
                            // same three fields. After the loop they hold the last record's
                            // values, and a count of 0 leaves them unchanged.
                            JsonSplitStream js = this._GetJsonSplitStream(jsonhash, "In02");
                            for (var i = 0; i < js.count(); i++)
                            {
                                m_argeventlist.wkitemkind = int.Parse(js.get());
                                m_argeventlist.wkitemid = int.Parse(js.get());
                                m_argeventlist.wkitemseries = int.Parse(js.get());
                            }
                        }
                        {
                            string[] item = this._GetJsonSplit(jsonhash, "In03");
                            // In03 has six pieces: event id, three targets, start and end. In04
                            // gives rank and score.
                            m_argeventlist.mteventid = int.Parse(item[0]);
                            m_argeventlist.mttarget1 = int.Parse(item[1]);
                            m_argeventlist.mttarget2 = int.Parse(item[2]);
                            m_argeventlist.mttarget3 = int.Parse(item[3]);
                            m_argeventlist.mtstart = int.Parse(item[4]);
                            m_argeventlist.mtend = int.Parse(item[5]);
                        }
                        {
                            string[] data = this._GetJsonSplit(jsonhash, "In04");
                            m_argeventlist.mtrank = int.Parse(data[0]);
                            m_argeventlist.mtscore = int.Parse(data[1]);
                        }
                        {
                            JsonSplitStream js = this._GetJsonSplitStream(jsonhash, "In05");
                            for (var i = 0; i < js.count(); i++)
                            {
                                m_argeventlist.mtitemkind = int.Parse(js.get());
                                m_argeventlist.mtitemid = int.Parse(js.get());
                                m_argeventlist.mtitemseries = int.Parse(js.get());

                                // Records of kind 3 are also sorted by Server.ToAvatarType into
                                // mtitem1, mtitem2 or mtitem3 for types 1, 2 and 3. Other types
                                // are ignored.
                                if (m_argeventlist.mtitemkind == 3)
                                {
                                    int type = Server.ToAvatarType(m_argeventlist.mtitemid);
                                    if (type == 1) m_argeventlist.mtitem1 = m_argeventlist.mtitemid;
                                    if (type == 2) m_argeventlist.mtitem2 = m_argeventlist.mtitemid;
                                    if (type == 3) m_argeventlist.mtitem3 = m_argeventlist.mtitemid;
                                }
                            }
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateEventHistory(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                // mode comes from StartEventHistory. The overlay is called before sending.
                Network.EventHistory(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argeventhistory.mode);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // Five parallel arrays sized from the count. Each record is five
                            // pieces: id, rank, rankin, start time and end time. A count of 0
                            // gives empty arrays.
                            JsonSplitStream js = this._GetJsonSplitStream(jsonhash, "In00");
                            m_argeventhistory.count = js.count();
                            m_argeventhistory.eventid = new int[js.count()];
                            m_argeventhistory.eventrank = new int[js.count()];
                            m_argeventhistory.eventrankin = new int[js.count()];
                            m_argeventhistory.starttime = new int[js.count()];
                            m_argeventhistory.endtime = new int[js.count()];
                            for (var i = 0; i < js.count(); i++)
                            {
                                m_argeventhistory.eventid[i] = int.Parse(js.get());
                                m_argeventhistory.eventrank[i] = int.Parse(js.get());
                                m_argeventhistory.eventrankin[i] = int.Parse(js.get());
                                m_argeventhistory.starttime[i] = int.Parse(js.get());
                                m_argeventhistory.endtime[i] = int.Parse(js.get());
                            }
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateAvatarList(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                // No overlay is called in this step. In the StartMyroom sequence, the one opened
                // by UpdateMyData is still up while this runs.
                Network.AvatarList(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword());
                    m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // In00 to In03 are count-prefixed lists with one piece per entry, read
                            // with a manual index: "3@@4@@8@@9" gives icon {4, 8, 9}.
                            string[] data = this._GetJsonSplit(jsonhash, "In00");
                            int idx = 0;
                            int cnt = int.Parse(data[idx++]);
                            m_argavatarlist.icon = new int[cnt];
                            for (int i = 0; i < cnt; i++)
                            {
                                m_argavatarlist.icon[i] = int.Parse(data[idx++]);
                            }
                        }
                        {
                            string[] data = this._GetJsonSplit(jsonhash, "In01");
                            int idx = 0;
                            int cnt = int.Parse(data[idx++]);
                            m_argavatarlist.avatar1 = new int[cnt];
                            for (int i = 0; i < cnt; i++)
                            {
                                m_argavatarlist.avatar1[i] = int.Parse(data[idx++]);
                            }
                        }
                        {
                            string[] data = this._GetJsonSplit(jsonhash, "In02");
                            int idx = 0;
                            int cnt = int.Parse(data[idx++]);
                            m_argavatarlist.avatar2 = new int[cnt];
                            for (int i = 0; i < cnt; i++)
                            {
                                m_argavatarlist.avatar2[i] = int.Parse(data[idx++]);
                            }
                        }
                        {
                            string[] data = this._GetJsonSplit(jsonhash, "In03");
                            int idx = 0;
                            int cnt = int.Parse(data[idx++]);
                            m_argavatarlist.avatar3 = new int[cnt];
                            for (int i = 0; i < cnt; i++)
                            {
                                m_argavatarlist.avatar3[i] = int.Parse(data[idx++]);
                            }
                        }
                        {
                            // The leading count says how many of the four current selections
                            // follow, and any missing ones become 0. Example: "2@@5@@9" gives
                            // ownavtI 5, ownavt1 9, ownavt2 0 and ownavt3 0.
                            string[] data = this._GetJsonSplit(jsonhash, "In04");
                            int cnt = int.Parse(data[0]);
                            m_argavatarlist.ownavtI = cnt >= 1 ? int.Parse(data[1]) : 0;
                            m_argavatarlist.ownavt1 = cnt >= 2 ? int.Parse(data[2]) : 0;
                            m_argavatarlist.ownavt2 = cnt >= 3 ? int.Parse(data[3]) : 0;
                            m_argavatarlist.ownavt3 = cnt >= 4 ? int.Parse(data[4]) : 0;
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateStampList(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                // No CallScene here, but both exit paths call ExitScene. In the StartMyroom
                // sequence this closes the overlay opened by UpdateMyData.
                Network.StampList(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword());
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // In00 and In01 are counted lists of single values. In02 and In03 give
                            // the current picks, stored in ownstp1a and ownstp2a.
                            JsonSplitStream js = this._GetJsonSplitStream(jsonhash, "In00");
                            m_argstamplist.stamp1 = new int[js.count()];
                            for (var i = 0; i < js.count(); i++)
                            {
                                m_argstamplist.stamp1[i] = int.Parse(js.get());
                            }
                        }
                        {
                            JsonSplitStream js = this._GetJsonSplitStream(jsonhash, "In01");
                            m_argstamplist.stamp2 = new int[js.count()];
                            for (var i = 0; i < js.count(); i++)
                            {
                                m_argstamplist.stamp2[i] = int.Parse(js.get());
                            }
                        }
                        m_argstamplist.ownstp1a = int.Parse(jsonhash["In02"].ToString());
                        m_argstamplist.ownstp2a = int.Parse(jsonhash["In03"].ToString());
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }


        private void UpdateAvatarChange(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                // Sends the selection held in m_argavatarlist. The reply is only checked for Cmd
                // 0.
                Network.AvatarChange(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argavatarlist.ownavtI,
                    m_argavatarlist.ownavt1,
                    m_argavatarlist.ownavt2,
                    m_argavatarlist.ownavt3);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateStampChange(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                // Sends ownstp1a and ownstp2a from m_argstamplist. The reply is only checked for
                // Cmd 0.
                Network.StampChange(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_argstamplist.ownstp1a,
                    m_argstamplist.ownstp2a);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdatePresentList(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.PresentList(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword());
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // Eight parallel arrays sized from the count. Each record is eight
                            // pieces in this order: presentid, presentkind, eventid, itemkind,
                            // itemid, itemseries, itemcount, limittime.
                            JsonSplitStream js = this._GetJsonSplitStream(jsonhash, "In00");
                            m_argpresentlist.count = js.count();
                            m_argpresentlist.presentid = new int[js.count()];
                            m_argpresentlist.presentkind = new int[js.count()];
                            m_argpresentlist.eventid = new int[js.count()];
                            m_argpresentlist.itemkind = new int[js.count()];
                            m_argpresentlist.itemid = new int[js.count()];
                            m_argpresentlist.itemseries = new int[js.count()];
                            m_argpresentlist.itemcount = new int[js.count()];
                            m_argpresentlist.limittime = new int[js.count()];
                            for (var i = 0; i < js.count(); i++)
                            {
                                m_argpresentlist.presentid[i] = int.Parse(js.get());
                                m_argpresentlist.presentkind[i] = int.Parse(js.get());
                                m_argpresentlist.eventid[i] = int.Parse(js.get());
                                m_argpresentlist.itemkind[i] = int.Parse(js.get());
                                m_argpresentlist.itemid[i] = int.Parse(js.get());
                                m_argpresentlist.itemseries[i] = int.Parse(js.get());
                                m_argpresentlist.itemcount[i] = int.Parse(js.get());
                                m_argpresentlist.limittime[i] = int.Parse(js.get());
                            }
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdatePresentReceive(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.PresentReceive(
                    this.Game(), 
                    this.SaveData().GetUserID(), 
                    this.SaveData().GetOneTimePassword(),
                    m_argpresentreceive.receive);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // Five parallel arrays, one record per present: presentid, result,
                            // itemkind, itemid and itemcount.
                            JsonSplitStream js = this._GetJsonSplitStream(jsonhash, "In00");
                            m_argpresentreceive.count = js.count();
                            m_argpresentreceive.presentid=new int[js.count()];
                            m_argpresentreceive.result=new int[js.count()];
                            m_argpresentreceive.itemkind=new int[js.count()];
                            m_argpresentreceive.itemid=new int[js.count()];
                            m_argpresentreceive.itemcount=new int[js.count()];
                            for (var i = 0; i < js.count(); i++)
                            {
                                m_argpresentreceive.presentid[i]= int.Parse(js.get());
                                m_argpresentreceive.result[i]= int.Parse(js.get());
                                m_argpresentreceive.itemkind[i]= int.Parse(js.get());
                                m_argpresentreceive.itemid[i]= int.Parse(js.get());
                                m_argpresentreceive.itemcount[i]= int.Parse(js.get());
                            }
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateInfomation(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.Infomation(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword());
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // Two pieces per record, time and then text, both kept as strings
                            // without parsing.
                            JsonSplitStream js = this._GetJsonSplitStream(jsonhash, "In00");
                            m_arginfomation.count = js.count();
                            m_arginfomation.time = new string[js.count()];
                            m_arginfomation.text = new string[js.count()];
                            for (var i = 0; i < js.count(); i++)
                            {
                                m_arginfomation.time[i] = js.get();
                                m_arginfomation.text[i] = js.get();
                            }
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateDataLink(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                // Requests the message with a false flag. On every exit path the overlay is closed
                // only after the reply is handled.
                Network.DataLinkMessage(this.Game(),false);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            string[] data = this._GetJsonSplit(jsonhash, "In00");
                            // Position 1 of In00 is the text. Each two-character sequence of
                            // backslash and n becomes a real newline, and one more newline is
                            // added at the end.
                            m_argdatalink.text = data[1].Replace("\\n", "\n") + "\n";
                        }
                        this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateDataLinking(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.DataLinkRegist(
                    this.Game(),
                    m_argdatalinking.userid,
                    m_argdatalinking.password
                    );
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        // typomiss is true when the server answered but the reply did not parse
                        // with Cmd 0. It is false after a network failure.
                        m_argdatalinking.typomiss = false;
                        {
                            string[] data = this._GetJsonSplit(jsonhash, "In00");
                            // The returned user id, name and In01 password replace the saved
                            // credentials, the icon is set to 1 and Save is called. The one-time
                            // password is then set to an empty string, after that Save call.
                            m_argdatalinking.userid = data[0];
                            m_argdatalinking.username = data[1];
                            m_argdatalinking.password =(string)jsonhash["In01"].ToString();
                            this.SaveData().SetUserID(m_argdatalinking.userid);
                            this.SaveData().SetUsername(m_argdatalinking.username);
                            this.SaveData().SetPassword(m_argdatalinking.password);
                            this.SaveData().SetIcon(1);
                            this.SaveData().Save();
                            this.SaveData().SetOneTimePassword("");
                        }
                        this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_argdatalinking.typomiss = true;
                        this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    m_argdatalinking.typomiss = false;
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateLinkCheck(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                Network.DataLinkMessage(this.Game(), false);
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            string[] data = this._GetJsonSplit(jsonhash, "In00");
                            m_arglinkcheck.text = data[1].Replace("\\n", "\n") + "\n";
                        }
                        // The second request goes out straight from this branch, and m_count moves
                        // to 2. The overlay stays up across both requests.
                        Network.DataLinkCode(this.Game(), this.SaveData().GetUserID(), this.SaveData().GetOneTimePassword());
                        m_count = 2;
                    }
                    else
                    {
                        this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            case 2:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        {
                            // In00 and In01 go through ToString, so the server may send them as
                            // JSON numbers or strings.
                            m_arglinkcheck.userid = jsonhash["In00"].ToString();
                            m_arglinkcheck.password = jsonhash["In01"].ToString();
                        }
                        this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        private void UpdateInAppBilling(GL10 g)
        {
            switch (m_count)
            {
            case 0:
                this.SceneManager().CallScene(g, SCENE_CONNECTING);
                // Sends only the sku from m_arginappbillingin, with the saved user id and one-time
                // password, under the overlay.
                Network.InAppBilling(
                    this.Game(),
                    this.SaveData().GetUserID(),
                    this.SaveData().GetOneTimePassword(),
                    m_arginappbillingin.sku
                    );
                m_count = 1;
                break;
            case 1:
                if (Network.GetState() == NETWORKSTATE_SUCCESS)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    IDictionary<string, System.Object> jsonhash = this._GetJsonParsestring(Network.GetArgs().Text);
                    if (jsonhash != null)
                    {
                        // Coin comes from position 1 of In00, and result is set to 0 before it is
                        // read.
                        m_arginappbilling.result = 0;
                        {
                            string[] data = this._GetJsonSplit(jsonhash, "In00");
                            m_arginappbilling.coin = int.Parse(data[1]);
                        }
                        m_result = CONNECTRESULT_SUCCEEDED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                    else
                    {
                        m_arginappbilling.result = 1;
                        m_result = CONNECTRESULT_FAILED;
                        m_type = CONNECTTYPE_UNKNOWN;
                    }
                }
                else if (Network.GetState() == NETWORKSTATE_FAILED)
                {
                    this.SceneManager().ExitScene(g, SCENE_CONNECTING);
                    m_arginappbilling.result = 1;
                    m_result = CONNECTRESULT_FAILED;
                    m_type = CONNECTTYPE_UNKNOWN;
                }
                break;
            }
        }

        /// <summary>
        /// Marks the sequence finished. m_type stays at END, so Update keeps landing here and takes
        /// nothing more from the queue until Initialize.
        /// </summary>
        private void UpdateEnd(GL10 g)
        {
            this.m_end = true;
        }
    }
}
