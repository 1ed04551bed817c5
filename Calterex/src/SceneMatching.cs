/*
 * Runs the online match-making screen as a state machine: each Update reads the two buttons, runs
 * the handler for m_State at step m_Cnt, updates both labs and then acts on the button flags. A
 * search sends an entry and sends it again every 10 s until an opponent is found. An empty stock
 * diverts to a shop flow. A match slides the opponent in and polls a ready request every 3 s until
 * the battle scene starts or the match is called off. When a match id is already held, the scene
 * instead fetches and animates the result. Network requests are started in one step, polled in the
 * next and closed after each reply.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
    /// <summary>
    /// All drawing goes through one SpriteBatch plus a UI container holding six labels, and all
    /// flow is held in m_State and m_Cnt, which Update advances once per frame.
    /// </summary>
    public class SceneMatching : SceneBase
    {
        // ﾏｯﾁﾝｸﾞの流れ
        // 1)ｼｰﾝに入ったらｻｰﾊﾞに接続し、すぐに対戦相手が見つかったらに進む。見つからなかったら2に進む。
        // 2)対戦相手が見つかるまで10秒おきにｻｰﾊﾞに問い合わせる。見つかったら4以降に進む。見つからない状態が続き、ﾀｲｷｭｳを使い切ったら3に進む。
        // 3)ﾀｲｷｭｳの補充を促すｼｰﾝにいく。ﾀｲｷｭｳを補充する場合は5以降に進む。ﾏｯﾁﾝｸﾞ終了する場合、ｻｰﾊﾞに終了を知らせてｼｰﾝを終える。
        // 5)4ｺﾏ演出あって、3秒ごとに問い合わせ。同じ待機中なら3秒おき、3秒経ったら2へ、進んじゃったら６へ。
        // 6)4ｺﾏ演出あって、ﾁｭｰﾄﾘｱﾙの判定。各ｹﾞｰﾑﾓｰﾄﾞへGOする

        private const int MATCH_FRQ = 10000;
        /// <summary>
        /// MATCH_FRQ above is the number of milliseconds StateStart idles in step 2 before going
        /// back to step 0 to send a new entry. READY_FRQ is the number of milliseconds StateMatch
        /// waits after its intro before the first ready request, and again between ready polls that
        /// report the opponent not ready. Both tests use a strict greater-than, so the wait ends on
        /// the first frame that pushes m_Timer past the value.
        /// </summary>
        private const int READY_FRQ =  3000;

        /// <summary>
        /// These are the values of m_State, one for each handler in Update's switch; Initialize
        /// starts in STATE_START when the shared match record holds id 0 and in STATE_RESULT
        /// otherwise.
        /// </summary>
        private const int STATE_START    = 0;
        private const int STATE_MATCH    = 1;
        private const int STATE_RESULT   = 2;
        /// <summary>
        /// Entered only when the entry reply reports the stock empty; the shop flow then either
        /// restarts the search or leaves the scene.
        /// </summary>
        private const int STATE_BUYEIYOU = 3;
        /// <summary>
        /// Entered when a ready poll reports the match called off.
        /// </summary>
        private const int STATE_CANCEL   = 4;
        /// <summary>
        /// Entered on any failed server reply, and when the result reply says no match exists.
        /// </summary>
        private const int STATE_ERROR    = 5;




        // 描画用
        private SpriteBatch m_SprBatch;

        /// <summary>
        /// These are the gauge image and its two digit sprites, drawn at half scale, that show the
        /// battle stock; the digits are rebuilt at search start, on a match, on a result and after
        /// each purchase change.
        /// </summary>
        private SpriteObjEX m_SprEiyou;
        private SpriteObjEX [] m_SprEiyouStock;

        /// <summary>
        /// The own side is a board at (320,300) with the lab, stamp, streak decoration, streak
        /// digits and win/lose image all placed from the board's position.
        /// </summary>
        private SpriteObjEX m_SprOwnBoard;
        private MyLabo m_SprOwnLabo;
        private SpriteObjEX m_SprOwnStamp;
        private SpriteObjEX m_SprOwnRensyou;
        private SpriteObjEX [] m_SprOwnRenValue;
        private SpriteObjEX m_SprOwnWinLose;

        /// <summary>
        /// The opponent side mirrors the own side around a board that starts at x 1110, right of
        /// the 640-wide area the result mask covers, and is later slid to x 320 by StateMatch or
        /// set there directly by StateResult.
        /// </summary>
        private SpriteObjEX m_SprOppBoard;
        private MyLabo m_SprOppLabo;
        private SpriteObjEX m_SprOppStamp;
        private SpriteObjEX m_SprOppRensyou;
        private SpriteObjEX [] m_SprOppRenValue;
        private SpriteObjEX m_SprOppWinLose;

        /// <summary>
        /// These are two bonus labels and four bonus sprites (two digits and two labels);
        /// StateResult places them left of x 0 and step 5 slides them in.
        /// </summary>
        private SpriteObjEX [] m_SprBonus;
        private SpriteObjEX [] m_SprBonusPoint;

        /// <summary>
        /// Waiting image whose Amount StateStart drives from m_Timer; it is hidden as soon as the
        /// match or result flow begins.
        /// </summary>
        private WaitingImage m_SprMatching;

        /// <summary>
        /// Darkening mask and waiting text shown while the result request is pending, both hidden
        /// once the reply arrives.
        /// </summary>
        private SpriteFill m_SprResultMask;
        private SpriteObjEX m_SprResultWait;

        /// <summary>
        /// Index 0 is back and index 1 retry; ButtonUpdate maps releases to the two event flags by
        /// this index.
        /// </summary>
        private SpriteButton [] m_SprBtns;

        /// <summary>
        /// Labels for name, points and rank of each side, filled in as server data arrive.
        /// </summary>
        private ContainerWidget m_UIScene;
        private Label m_UIOwnName;
        private Label m_UIOwnKati;
        private Label m_UIOwnRank;
        private Label m_UIOppName;
        private Label m_UIOppKati;
        private Label m_UIOppRank;

        // まいフレーム
        private bool m_ButtonStop;

        // 作業中の変数
        private bool m_BackEvent;
        /// <summary>
        /// m_BackEvent and m_RetryEvent live for one frame: ButtonUpdate sets them and ButtonEvent
        /// acts on them at the end of Update. State handlers in between clear m_BackEvent to
        /// swallow a back press or set it to leave the scene.
        /// </summary>
        private bool m_RetryEvent;
        /// <summary>
        /// Horizontal speed in pixels per frame of the opponent lab during its bounce in StateMatch
        /// step 2; negative values move it left.
        /// </summary>
        private int m_Move;

        // 引継ぎ情報
        private ArgShop m_Shop;



        // ﾌｨｰﾙﾄﾞ

        // 流れ
        private int m_State;
        // 時間
        private int m_Timer;
        // ｶｳﾝﾀｰ
        private int m_Cnt;



        /// <summary>
        /// Only hands the game to the base class; all setup waits for Initialize.
        /// </summary>
        public SceneMatching(GameBase game) : base(game) { }

        // 初期化
        public override void Initialize()
        {
            // Order matters below: dataload must fill the shared sprite data before any sprite is
            // reset with it.
            base.Initialize();

            // データロード
            dataload();

            // グルーピング
            GL10 g=null;
            InstanceBackGround(g);

            // ラボを画面外へ送る
            CloseLabo(g);

            // 初期化
            m_ButtonStop = false;
            // A nonzero match id in the shared match record means a match is already held, so the
            // scene opens on the result flow instead of a new search; the retry button and the BGM
            // use the same test.
            if(Match().matchid == 0){
                m_State = STATE_START;
                m_Timer = 0;
                m_Cnt = 0;
            }
            else{
                m_State = STATE_RESULT;
                m_Timer  = 0;
                m_Cnt    = 0;
            }

            // 描画用ｵﾌﾞｼﾞｪｸﾄ
            {
                // Every sprite object and array is created first; each array element must also be
                // created further down before the batch takes the array.
                m_SprBatch = new SpriteBatch();

                m_SprEiyou = new SpriteObjEX();
                m_SprEiyouStock = new SpriteObjEX[2];

                m_SprOwnBoard  = new SpriteObjEX();
                m_SprOwnLabo     = new MyLabo();
                m_SprOwnStamp  = new SpriteObjEX();
                m_SprOwnRensyou = new SpriteObjEX();
                m_SprOwnRenValue = new SpriteObjEX[2];
                m_SprOwnWinLose = new SpriteObjEX();

                m_SprOppBoard  = new SpriteObjEX();
                m_SprOppLabo     = new MyLabo();
                m_SprOppStamp  = new SpriteObjEX();
                m_SprOppRensyou = new SpriteObjEX();
                m_SprOppRenValue = new SpriteObjEX[2];
                m_SprOppWinLose = new SpriteObjEX();

                m_SprBonus = new SpriteObjEX[2];
                m_SprBonusPoint = new SpriteObjEX[4];

                m_SprMatching = new WaitingImage();

                m_SprResultMask = new SpriteFill();
                m_SprResultWait = new SpriteObjEX();

                m_SprBtns = new SpriteButton[2];



                // 体力ゲージ
                m_SprEiyou.Reset(Data().SpdMcEiyou);
                m_SprEiyou.Position = new Vector2(320, 65);
                m_SprEiyouStock[0] = new SpriteObjEX();
                m_SprEiyouStock[1] = new SpriteObjEX();
                // Shows the saved battle stock in the two gauge digits; StateStart step 0 rebuilds
                // them from fresh save data.
                BuildScoreSpriteRIGHT(340, 58, m_SprEiyouStock, 2, this.SaveData().GetBattleStock(), Data().SpdNums1, 0, 0.5f);

                // 自分
                m_SprOwnBoard.Reset(Data().SpdMcBG[0]);
                m_SprOwnBoard.Position = new Vector2(320, 300);

                m_SprOwnRensyou.Reset(Data().SpdMcRensyou[0]);
                // Positions are offsets from the own board at (320,300), so the decoration lands
                // at (540,350); OwnRensyouStart later moves it to (540,390).
                m_SprOwnRensyou.Position = new Vector2(m_SprOwnBoard.Position.X + 220, m_SprOwnBoard.Position.Y + 50);

                m_SprOwnRenValue[0] = new SpriteObjEX();
                m_SprOwnRenValue[1] = new SpriteObjEX();
                // Digits are first built at (440,300); StateStart step 0 hides them or rebuilds
                // them from the saved streak before they can matter.
                BuildScoreSpriteRIGHT((int)(m_SprOwnBoard.Position.X+120), (int)(m_SprOwnBoard.Position.Y), m_SprOwnRenValue, 2, 99, Data().SpdNums1, 0, 1.0f);

                // The own lab is built from the saved icon and three avatar values, so it appears
                // before any server reply.
                m_SprOwnLabo.Reset(g, Game(), Data(), Data().LaboOwn, this.SaveData().GetIcon(), this.SaveData().GetAvatar1(), this.SaveData().GetAvatar2(), this.SaveData().GetAvatar3(), true);
                // The lab sits 28 pixels above the board centre, at (320,272).
                m_SprOwnLabo.Position(new Vector2(m_SprOwnBoard.Position.X, m_SprOwnBoard.Position.Y - 28));

                m_SprOwnStamp.Reset();
                m_SprOwnStamp.Position = new Vector2(m_SprOwnBoard.Position.X - 115, m_SprOwnBoard.Position.Y + 107);
                // Both stamps stay hidden until BothStampAnimation runs, which also gives them
                // their final positions.
                m_SprOwnStamp.Visible = false;
                // 相手
                m_SprOppBoard.Reset(Data().SpdMcBG[1]);
                // The opponent board is placed far to the right so that StateMatch can slide it
                // in; its children below are offset from this point.
                m_SprOppBoard.Position = new Vector2(1110, 650);

                m_SprOppRensyou.Reset(Data().SpdMcRensyou[1]);
                m_SprOppRensyou.Position = new Vector2(m_SprOppBoard.Position.X - 220, m_SprOppBoard.Position.Y - 50);

                m_SprOppRenValue[0] = new SpriteObjEX();
                m_SprOppRenValue[1] = new SpriteObjEX();
                // The opponent digits use SpdNums3 here but SpdNums1 when OppRensyouStart or
                // StateResult rebuilds them.
                BuildScoreSpriteRIGHT((int)(m_SprOppBoard.Position.X+180), (int)(m_SprOppBoard.Position.Y+30), m_SprOppRenValue, 2, 99, Data().SpdNums3, 0, 1.0f);

                // The opponent lab starts empty; StateMatch step 1 or StateResult step 0 resets it
                // with the opponent's avatar values once the match record holds them.
                m_SprOppLabo.Reset();
                m_SprOppLabo.Position(new Vector2(m_SprOppBoard.Position.X, m_SprOppBoard.Position.Y + 25));
                // Mirrored to face the own lab; each later reset of this lab repeats the flip.
                m_SprOppLabo.FlipH(true);

                m_SprOppStamp.Reset();
                m_SprOppStamp.Position = new Vector2(m_SprOppBoard.Position.X + 115, m_SprOppBoard.Position.Y - 111);
                m_SprOppStamp.Visible = false;

                // Bonus sprites are only created here; StateResult gives them images when the
                // result reports a bonus.
                for(int i=0; i<2; ++i){
                    m_SprBonus[i] = new SpriteObjEX();
                }
                for(int i=0; i<4; ++i){
                    m_SprBonusPoint[i] = new SpriteObjEX();
                }

                // マッチング
                m_SprMatching.Reset(this, 50, 53);
                m_SprMatching.Position(320,750);

                // ボタン
                m_SprBtns[0] = new SpriteButton();
                m_SprBtns[0].Reset(Data().SpdButton[1]); // もどる
                m_SprBtns[0].Position(new Vector2(70,80));
                m_SprBtns[0].Reserve(new Vector2(20,20));
                m_SprBtns[1] = new SpriteButton();
                m_SprBtns[1].Reset(Data().SpdButton[2],Data().SpdFont[55]); // さがす
                m_SprBtns[1].Position(new Vector2(540,80));
                m_SprBtns[1].Reserve(new Vector2(20,20));
                // Retry shows only when the scene opened on a result, so after a finished match a
                // new search can start from here.
                m_SprBtns[1].Visible((!(Match().matchid==0)));
            }

            // 描画用にﾘｽﾄへ追加
            {

                // Every sprite created above goes into this one batch, which Destroy detaches and
                // clears.
                AddChild(m_SprBatch);

                m_SprBatch.Add(m_SprEiyou);
                m_SprBatch.Add(m_SprEiyouStock);

                m_SprBatch.Add(m_SprOwnBoard);
                m_SprBatch.Add(m_SprOwnLabo);
                m_SprBatch.Add(m_SprOwnStamp);
                m_SprBatch.Add(m_SprOwnRensyou);
                m_SprBatch.Add(m_SprOwnRenValue);
                m_SprBatch.Add(m_SprOwnWinLose);

                m_SprBatch.Add(m_SprOppBoard);
                m_SprBatch.Add(m_SprOppLabo);
                m_SprBatch.Add(m_SprOppStamp);
                m_SprBatch.Add(m_SprOppRensyou);
                m_SprBatch.Add(m_SprOppRenValue);
                m_SprBatch.Add(m_SprOppWinLose);

                m_SprBatch.Add(m_SprBonus);
                m_SprBatch.Add(m_SprBonusPoint);

                m_SprBatch.Add(m_SprMatching);
                m_SprBatch.Add(m_SprBtns);

                m_SprBatch.Add(m_SprResultMask);
                m_SprBatch.Add(m_SprResultWait);
            }

            // 引継ぎ情報
            m_Shop = null;

            // 音楽
            if(!(m_State == STATE_RESULT)){
                // Title BGM plays while searching and matching, and game BGM plays when the scene
                // opens on a result.
                Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_title, true);
            }
            else{
                Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_game, true);
            }

            // UI初期化
            m_UIScene = PSMUIView(Game().GetLayout());
            // The own labels form one row at y 145, with the name at x 0, points at 320 and rank
            // at 475, all in blue at size 20; the opponent row below repeats it at y 765.
            m_UIOwnName = PSMUITextView(m_UIScene, LocalScreen.Rect(this,0,145,280,40));
            m_UIOwnName.TextColor = new UIColor(0,0,1,1);
            m_UIOwnName.Font.Size = LocalScreen.FontSize(this, 20);
            m_UIOwnName.HorizontalAlignment = HorizontalAlignment.Center;
            m_UIOwnName.VerticalAlignment = VerticalAlignment.Middle;
            m_UIOwnKati = PSMUITextView(m_UIScene, LocalScreen.Rect(this,320,145,120,40));
            m_UIOwnKati.TextColor = new UIColor(0,0,1,1);
            m_UIOwnKati.Font.Size = LocalScreen.FontSize(this, 20);
            m_UIOwnKati.HorizontalAlignment = HorizontalAlignment.Center;
            m_UIOwnKati.VerticalAlignment = VerticalAlignment.Middle;
            m_UIOwnRank = PSMUITextView(m_UIScene, LocalScreen.Rect(this,475,145,150,40));
            m_UIOwnRank.TextColor = new UIColor(0,0,1,1);
            m_UIOwnRank.Font.Size = LocalScreen.FontSize(this, 20);
            m_UIOwnRank.HorizontalAlignment = HorizontalAlignment.Center;
            m_UIOwnRank.VerticalAlignment = VerticalAlignment.Middle;

            m_UIOppName = PSMUITextView(m_UIScene, LocalScreen.Rect(this,0,765,280,40));
            m_UIOppName.TextColor = new UIColor(0,0,1,1);
            m_UIOppName.Font.Size = LocalScreen.FontSize(this, 20);
            m_UIOppName.HorizontalAlignment = HorizontalAlignment.Center;
            m_UIOppName.VerticalAlignment = VerticalAlignment.Middle;
            m_UIOppKati = PSMUITextView(m_UIScene, LocalScreen.Rect(this,320,765,120,40));
            m_UIOppKati.TextColor = new UIColor(0,0,1,1);
            m_UIOppKati.Font.Size = LocalScreen.FontSize(this, 20);
            m_UIOppKati.HorizontalAlignment = HorizontalAlignment.Center;
            m_UIOppKati.VerticalAlignment = VerticalAlignment.Middle;
            m_UIOppRank = PSMUITextView(m_UIScene, LocalScreen.Rect(this,475,765,150,40));
            m_UIOppRank.TextColor = new UIColor(0,0,1,1);
            m_UIOppRank.Font.Size = LocalScreen.FontSize(this, 20);
            m_UIOppRank.HorizontalAlignment = HorizontalAlignment.Center;
            m_UIOppRank.VerticalAlignment = VerticalAlignment.Middle;
        }

        // 開放
        public override void Destroy()
        {
            // 描画用にﾘｽﾄへ追加したのを削除
            RemoveChild(m_SprBatch,true);
            // The batch is detached from the scene before it is cleared, and only then are the
            // field references dropped.
            m_SprBatch.Clear();
            m_SprBatch = null;

            m_SprEiyou=null;
            m_SprEiyouStock=null;

            m_SprOwnBoard=null;
            m_SprOwnLabo=null;
            m_SprOwnStamp=null;
            m_SprOwnRensyou=null;
            m_SprOwnRenValue=null;
            m_SprOwnWinLose=null;

            m_SprOppBoard=null;
            m_SprOppLabo=null;
            m_SprOppStamp=null;
            m_SprOppRensyou=null;
            m_SprOppRenValue=null;
            m_SprOppWinLose=null;

            m_SprBonus=null;
            m_SprBonusPoint=null;

            m_SprMatching=null;

            m_SprResultMask=null;
            m_SprResultWait=null;

            m_SprBtns=null;

            m_Shop = null;

            // UI解放
            Main().GetLayout().RemoveChild(m_UIScene);
            // The UI container is removed from the layout and disposed before its label references
            // go; datarelease runs last so the textures outlive every sprite that used them.
            m_UIScene.Dispose();
            m_UIScene = null;
            m_UIOwnName = null;
            m_UIOwnKati = null;
            m_UIOwnRank = null;
            m_UIOppName = null;
            m_UIOppKati = null;
            m_UIOppRank = null;

            // データ開放
            datarelease();
        }



        // 処理
        public override void Update( int elapsedtime )
        {
            // 中身
            GL10 g=null;
            // The four phases run in a fixed order: ButtonUpdate sets this frame's flags, the
            // state handler may clear or set m_BackEvent, the labs animate, and ButtonEvent acts
            // last on whatever flags remain.
            ButtonUpdate(g,elapsedtime);

            // Only one handler runs per frame, so a handler that changes m_State leaves the new
            // state's step 0 for the next frame.
            switch(m_State){
            case STATE_START:
                StateStart(g,elapsedtime);
                break;
            case STATE_MATCH:
                StateMatch(g,elapsedtime);
                break;
            case STATE_RESULT:
                StateResult(g,elapsedtime);
                break;
            case STATE_BUYEIYOU:
                StateBuyEiyouso(g,elapsedtime);
                break;
            case STATE_CANCEL:
                StateCancel(g,elapsedtime); 
                break;
            case STATE_ERROR:
                StateError(g,elapsedtime);
                break;
            }

            // ラボ
            m_SprOwnLabo.Update(g,elapsedtime);
            m_SprOppLabo.Update(g,elapsedtime);

            // 中身
            ButtonEvent(g,elapsedtime);
        }



        // ﾃﾞｰﾀ
        private void dataload()
        {
            // ﾃｸｽﾁｬ
            Data().TexMatch = TextureLoader.LoadLocale(null,Game(), "hzob0003.png");

            // ｽﾌﾟﾗｲﾄﾃﾞｰﾀ
            Data().SpdMcEiyou = new SpriteData(Data().TexMatch, 403,663, 594,758);
            Data().SpdMcBG = new SpriteData[2];
            Data().SpdMcBG[0] = new SpriteData(Data().TexMatch,   0,  0,   640,330);
            // Index 0 is the own board and index 1 the opponent board, as Initialize uses them.
            Data().SpdMcBG[1] = new SpriteData(Data().TexMatch,   0,331,   790,662,420,165);
            Data().SpdMcRensyou = new SpriteData[2];
            Data().SpdMcRensyou[0] = new SpriteData(Data().TexMatch, 0,663,200,847);
            Data().SpdMcRensyou[1] = new SpriteData(Data().TexMatch,201,663,402,847);
        }

        // ﾃﾞｰﾀ
        private void datarelease()
        {
            // ﾃｸｽﾁｬ
            TextureLoader.Unload(null,Data().TexMatch);
            // After the texture is unloaded, its field is nulled so that Data() holds no reference
            // to it.
            Data().TexMatch = null;

            // ｽﾌﾟﾗｲﾄﾃﾞｰﾀ
            Data().SpdMcEiyou    = null;
            Data().SpdMcBG	     = null;
            Data().SpdMcRensyou  = null;
        }



        // ﾎﾞﾀﾝ
        private void ButtonUpdate(GL10 g, int elapsedtime)
        {
            // Flags are cleared at the start of every frame, so a release counts only in its own
            // frame and a flag cleared by a state handler does not come back.
            m_BackEvent = false;
            m_RetryEvent = false;
            // While m_ButtonStop is set, the buttons are not updated at all, so neither flag can
            // rise; StateStart sets it before the shop flow and its step 0 clears it.
            if(m_ButtonStop){
                // ﾎﾞﾀﾝ操作ｵﾌ
            }
            else{
                // ﾎﾞﾀﾝ操作ｵﾝ
                for(int i=0; i<m_SprBtns.Length; ++i){
                    m_SprBtns[i].Update(this);
                    // Hidden buttons still update but their releases are ignored, which keeps
                    // retry inert outside the result flow.
                    if(m_SprBtns[i].Visible()){
                        if(m_SprBtns[i].EvtRelease()){ if(i==0) m_BackEvent=true; if(i==1) m_RetryEvent=true; }
                    }
                }
            }
        }

        // ﾎﾞﾀﾝ
        private void ButtonEvent(GL10 g, int elapsedtime)
        {
            // Back takes priority over retry when both fire in one frame. Back leaves for the mode
            // scene; retry resets the shared match record and reloads this scene, whose Initialize
            // then picks its start state from that reset record.
            if(m_BackEvent){
                Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
                SceneManager().NextScene(CalterexTypes.SCENE_MODE);
            }
            else if(m_RetryEvent){
                Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
                Match().Reset();
                SceneManager().NextScene(CalterexTypes.SCENE_MATCHING);
            }
        }



        // ラボ
        private void OwnRensyouStart(int win)
        {
            // A streak under 2 is not shown. Otherwise the decoration and digits move 40 pixels
            // lower than in Initialize, the digits are centred on their origin so scaling grows
            // from their middle, and scale is set to 1.5 for the pop.
            if(win < 2){
                // 飾りと連勝数を消す
                m_SprOwnRensyou.Visible          = false;
                m_SprOwnRenValue[0].Visible = false;
                m_SprOwnRenValue[1].Visible = false;
            }
            else{
                // 飾りと連勝数を設定する、位置も書き換える
                m_SprOwnRensyou.Visible = true;
                m_SprOwnRensyou.Position = new Vector2(m_SprOwnBoard.Position.X + 220, m_SprOwnBoard.Position.Y + 90);
                BuildScoreSpriteRIGHT((int)(m_SprOwnBoard.Position.X+120), (int)(m_SprOwnBoard.Position.Y+40), m_SprOwnRenValue, 2, win, Data().SpdNums1, 0, 1.0f);
                OriginCentering(m_SprOwnRenValue[0]);
                OriginCentering(m_SprOwnRenValue[1]);
                OwnRensyouAnimation(0);
            }
        }
        private void OwnRensyouAnimation(int timer)
        {
            // Hidden decorations are skipped, so callers may animate both sides without checking
            // which one is shown.
            if(m_SprOwnRensyou.Visible){
                // Timer is in milliseconds and clamped: 0 gives scale 1.5, 125 gives 1.25, and 250
                // or more stays at 1.
                float amount = Clamp(timer,0,250)/250f;
                float s = Lerp(amount,1.5f,1);
                m_SprOwnRensyou.Scale = new Vector2(s,s);
                m_SprOwnRenValue[0].Scale = new Vector2(s,s);
                m_SprOwnRenValue[1].Scale = new Vector2(s,s);
            }
        }
        /// <summary>
        /// Mirrors the own side: with the board at (320,650) the decoration goes to (100,560) and
        /// the digits are built from (0,510).
        /// </summary>
        private void OppRensyouStart(int win)
        {
            if(win<2){
                // 飾りと連勝数を消す
                m_SprOppRensyou.Visible          = false;
                m_SprOppRenValue[0].Visible = false;
                m_SprOppRenValue[1].Visible = false;
            }
            else{
                // 飾りと連勝数を設定する、位置も書き換える
                m_SprOppRensyou.Visible = true;
                m_SprOppRensyou.Position = new Vector2(m_SprOppBoard.Position.X - 220, m_SprOppBoard.Position.Y - 90);
                BuildScoreSpriteRIGHT((int)(m_SprOppBoard.Position.X-320), (int)(m_SprOppBoard.Position.Y-140), m_SprOppRenValue, 2, win, Data().SpdNums1, 0, 1.0f);
                OriginCentering(m_SprOppRenValue[0]);
                OriginCentering(m_SprOppRenValue[1]);
                OppRensyouAnimation(0);
            }
        }
        /// <summary>
        /// Plays the same 250 ms pop as the own side; StateMatch step 3 and StateResult steps 2 to
        /// 4 drive it.
        /// </summary>
        private void OppRensyouAnimation(int timer)
        {
            if(m_SprOppRensyou.Visible){
                float amount = Clamp(timer,0,250)/250f;
                float s = Lerp(amount,1.5f,1);
                m_SprOppRensyou.Scale = new Vector2(s,s);
                m_SprOppRenValue[0].Scale = new Vector2(s,s);
                m_SprOppRenValue[1].Scale = new Vector2(s,s);
            }
        }



        // ｽﾀﾝﾌﾟ
        private void BothStampAnimation(int frame)
        {
            // 自分のｽﾀﾝﾌﾟ
            float amount0 = Amount01(frame,1,15); // 15ﾌﾚｰﾑで到着
            // The own stamp slides in from 400 pixels left of its end point: with the board at x
            // 320 it moves from -195 to 200 at y 401 as Amount01 goes from 0 to 1.
            float x0 = Lerp(amount0,m_SprOwnBoard.Position.X-115-400,m_SprOwnBoard.Position.X-120);
            float y0 = m_SprOwnBoard.Position.Y + 101;
            m_SprOwnStamp.Position = new Vector2(x0,y0);
            // This is the first place the stamps become visible, since Initialize hid them.
            m_SprOwnStamp.Visible = true;

            // 相手のｽﾀﾝﾌﾟ
            float amount1 = Amount01(frame,1,15); // 15ﾌﾚｰﾑで到着
            // The opponent stamp mirrors it from the right: with its board at x 320 it moves from
            // 835 to 440 at y 546.
            float x1 = Lerp(amount1,m_SprOppBoard.Position.X+115+400,m_SprOppBoard.Position.X+120);
            float y1 = m_SprOppBoard.Position.Y - 104;
            m_SprOppStamp.Position = new Vector2(x1,y1);
            m_SprOppStamp.Visible = true;
        }



        //========================================================================
        private void SyncFromServer(int matchid,int taiketueiyou,ArgMatching arg)
        {
            // Copies the server's view of the player into save data and saves at once. Match id,
            // rank, win points, streak and three items come from arg; the stock is passed
            // separately because callers choose its source: the current save when matching,
            // ownitemT after a result.
            SaveData().SetMatchID(matchid);
            SaveData().SetRanking(arg.ownrank);
            SaveData().SetWinPoint(arg.ownpoint);
            SaveData().SetSeqWin(arg.ownwin);
            SaveData().SetBattleStock(taiketueiyou);
            SaveData().SetItem1(arg.ownitem1);
            SaveData().SetItem2(arg.ownitem2);
            SaveData().SetItem3(arg.ownitem3);
            SaveData().Save();
        }



        //========================================================================
        // 通信

        // ｽﾀｰﾄ
        private void StateStart(GL10 g, int elapsedtime)
        {
            // Step 0 sends an entry, step 1 waits for its reply, step 2 idles between entries and
            // step 3 waits for a cancel reply.
            SceneNetworkConnect net = null;
            // The waiting image cycles once per 1000 ms of m_Timer; for example, 2500 gives amount
            // 0.5.
            m_SprMatching.Amount((m_Timer%1000)/1000.0f);
            switch(m_Cnt){

            case 0:
                // Re-enables the buttons, which also ends the lock set before the shop flow when
                // that flow returns here.
                m_ButtonStop = false;
                m_SprBtns[0].Disable(false);
                // Back is cleared here and in step 1, so a press is ignored until an entry is
                // answered and step 2 is reached.
                m_BackEvent = false;

                // ｻｰﾊﾞ通信
                net = InstanceNetworkScene(g);

                // The entry sends the current match id, which becomes nonzero on later rounds
                // because step 1 keeps the id the server returned.
                net.StartMatchingEntry(Match().matchid);
                m_Timer = 0;
                m_Cnt = 1;

                // 表示ｴﾘｱﾘｾｯﾄ
                BuildScoreSpriteRIGHT(340, 58, m_SprEiyouStock, 2, this.SaveData().GetBattleStock(), Data().SpdNums1, 0, 0.5f);
                // The streak comes from save data and is shown at its final scale, since passing
                // 250 skips the pop.
                OwnRensyouStart(this.SaveData().GetSeqWin());
                OwnRensyouAnimation(250);
                // The saved match id is cleared while searching; it is stored again only by
                // SyncFromServer when a match is found.
                this.SaveData().SetMatchID(0);
                this.SaveData().Save();

                // ｵｰﾊﾞｰﾚｲ
                m_UIOwnName.Text = this.SaveData().GetUsername();
                m_UIOwnKati.Text = ""+this.SaveData().GetWinPoint();
                m_UIOwnRank.Text = ""+this.SaveData().GetRanking();
                break;

            case 1:
                m_BackEvent = false;
                // The waiting image only advances while a match id is held or stock remains; with
                // neither, it holds still.
                if(Match().matchid!=0 || this.SaveData().GetBattleStock()>0){
                    m_Timer = m_Timer + elapsedtime;
                }

                // ｻｰﾊﾞ通信
                net = InstanceNetworkScene(g);
                // A result of 0 is treated as not finished and polled again next frame; 1 is
                // success and any other value goes to the error state.
                if(net.GetResult() != 0){
                    if(net.GetResult() == 1){
                        ArgMatching arg = net.GetMatching();
                        if(arg.empty){   // ﾀｲｷｭｳ空
                            // The buttons lock before the shop flow so that no back press can cut
                            // across its dialogs.
                            m_ButtonStop = true;
                            m_State = STATE_BUYEIYOU;
                            m_Timer = 0;
                            m_Cnt = 0;
                            CloseNetworkScene(g);
                        }
                        else if(!arg.ismatch){  // ﾏﾀﾞｷﾏﾝ
                            // With no opponent yet, the id the server gave is kept so the next
                            // entry refers to it, and step 2 waits.
                            Match().matchid = arg.matchid;
                            m_Cnt = 2;
                            CloseNetworkScene(g);
                        }
                        else{
                            // 情報を保持
                            Match().matchid = arg.matchid;
                            // The opponent's data are copied into the shared match record, which
                            // StateMatch reads to build the opponent lab and labels.
                            Match().own.point = arg.ownpoint;
                            Match().own.rank = arg.ownrank;
                            Match().own.win  = arg.ownwin;
                            Match().own.avtSt  = arg.ownavtSt;
                            Match().opponent.name = arg.oppname;
                            Match().opponent.point = arg.opppoint;
                            Match().opponent.rank = arg.opprank;
                            Match().opponent.win  = arg.oppwin;
                            Match().opponent.avtIc = arg.oppavtIc;
                            Match().opponent.avt1 = arg.oppavt1;
                            Match().opponent.avt2 = arg.oppavt2;
                            Match().opponent.avt3 = arg.oppavt3;
                            Match().opponent.avtSt = arg.oppavtSt;

                            // 体力、ｽﾀﾝﾌﾟ
                            BuildScoreSpriteRIGHT(340, 58, m_SprEiyouStock, 2, arg.ownitemT, Data().SpdNums1, 0, 0.5f);
                            // Starting stamps for both sides are set on the shared lab data and
                            // attached to the stamp sprites, which stay hidden until StateMatch
                            // animates them.
                            Data().LaboOwn.SetStampHazimari(g,Game(),Data().Mods,arg.ownavtSt);
                            Data().LaboOpp.SetStampHazimari(g,Game(),Data().Mods,arg.oppavtSt);
                            m_SprOwnStamp.Attach(new SpriteData(Data().LaboOwn.GetStampHazimari()));
                            m_SprOppStamp.Attach(new SpriteData(Data().LaboOpp.GetStampHazimari()));

                            // 自PCへ通知
                            SyncFromServer(arg.matchid,SaveData().GetBattleStock(),arg);

                            // Switching to STATE_MATCH at step 0 with the timer reset, in the same
                            // frame that the network scene closes.
                            m_State = STATE_MATCH;
                            m_Timer  = 0;
                            m_Cnt    = 0;
                            CloseNetworkScene(g);

                            // ｵｰﾊﾞｰﾚｲ
                            m_UIOwnName.Text = this.SaveData().GetUsername();
                            m_UIOwnKati.Text = ""+Match().own.point;
                            m_UIOwnRank.Text = ""+Match().own.rank;
                        }
                    }
                    else{
                        m_State  = STATE_ERROR;
                        m_Timer  = 0;
                        m_Cnt    = 0;
                        CloseNetworkScene(g);
                    }
                }
                break;

            case 2:
                // After more than MATCH_FRQ ms, step 0 runs next frame and sends a new entry. The
                // back check comes after that test, so a press wins even in the frame the wait
                // ends.
                m_Timer = m_Timer + elapsedtime;
                if(m_Timer > MATCH_FRQ){
                    m_Timer = 0;
                    m_Cnt = 0;
                }
                if(m_BackEvent){
                    m_BackEvent = false;
                    m_Timer = 0;
                    m_Cnt = 3;
                    // ｻｰﾊﾞ通信
                    net = InstanceNetworkScene(g);
                    // The cancel request carries the current match id; step 3 waits for its reply.
                    net.StartMatchingCancel(Match().matchid);
                }
                break;

            case 3:
                // Back is cleared every frame here, so presses during the cancel request do
                // nothing.
                m_BackEvent = false;
                // ｻｰﾊﾞ通信
                net = InstanceNetworkScene(g);
                if(net.GetResult() != 0){
                    if(net.GetResult() == 1){
                        // Setting the back flag after a successful cancel makes ButtonEvent leave
                        // for the mode menu later in this same frame.
                        m_BackEvent = true;
                        CloseNetworkScene(g);
                    }
                    else{
                        m_State=STATE_ERROR;
                        m_Timer  = 0;
                        m_Cnt    = 0;
                        CloseNetworkScene(g);
                    }
                }
                break;
            }
        }



        // ﾏｯﾁﾝｸﾞ
        private void StateMatch(GL10 g, int elapsedtime)
        {
            // Steps 0 to 3 play the intro, step 4 waits READY_FRQ, step 5 sends ready, step 6
            // waits for the reply, and step 7 waits again before going back to step 5.
            SceneNetworkConnect net = null;
            switch(m_Cnt){

            case 0:
                {
                    // Back is disabled and cleared for the whole match flow.
                    m_SprBtns[0].Disable(true);
                    m_BackEvent = false;

                    m_SprMatching.Visible(false);
                    m_Timer = 0;
                    m_Cnt = 1;
                }
                break;

            case 1: // 相手ﾎﾞｰﾄﾞ---切り替えた-------------------------------------------------------
                {
                    m_BackEvent = false;

                    // 移動
                    m_Timer = Clamp(m_Timer+elapsedtime,0,250);
                    // The board slides in over 250 ms: m_Timer is clamped to 250 and x moves from
                    // 960 to 320, so 125 ms puts it at 640.
                    float amount = (((float)m_Timer)/250);
                    float x = Lerp(amount,320+640,320);
                    m_SprOppBoard.Position = new Vector2(x,m_SprOppBoard.Position.Y);

                    if( m_Timer >= 250 ){
                        // ラボ
                        m_SprOppLabo.Reset(g,Game(),Data(), Data().LaboOpp,Match().opponent.avtIc,Match().opponent.avt1,Match().opponent.avt2,Match().opponent.avt3,true);
                        m_SprOppLabo.Position(new Vector2(m_SprOppBoard.Position.X+640, m_SprOppBoard.Position.Y + 25));
                        m_SprOppLabo.FlipH(true);

                        // 仕切り直し
                        m_Move = 0;
                        // From here until step 3, m_Timer counts frames rather than milliseconds.
                        m_Timer = 0;
                        m_Cnt = 2;

                        // ｵｰﾊﾞｰﾚｲ
                        m_UIOppName.Text = Match().opponent.name;
                        m_UIOppKati.Text = ""+Match().opponent.point;
                        m_UIOppRank.Text = ""+Match().opponent.rank;
                    }
                }
                break;

            case 2: // 相手ﾗﾎﾞ---ﾄﾞｰﾝで入ってくるよ-----------------------------------
                // Each frame m_Move drops by 10, so the lab speeds up to the left: from 960 it
                // passes 950, 930, 900 and so on. The stamps run on this same frame counter, and
                // after 30 frames the opponent streak is started.
                m_Timer = m_Timer + 1;
                // 移動
                m_Move = m_Move - 10;
                Vector2 pos = m_SprOppLabo.Position();
                pos.X += (m_Move); 
                // 制限
                if(pos.X <= 320){
                    m_Move = (int)(m_Move * -(0.4f));
                    pos.X = 320;  
                }

                // 移動反映
                m_SprOppLabo.Position(pos);

                // ｽﾀﾝﾌﾟ
                BothStampAnimation(m_Timer);

                // ﾌﾚｰﾑが終わったら
                if(m_Timer>=30){
                    // ｶｳﾝﾀｰ準備
                    OppRensyouStart(Match().opponent.win);
                    m_Timer = 0;
                    m_Cnt = 3;
                }
                break;

            case 3: // 連勝飾り---運に応じて表示-----------------------------------
                // The opponent streak pops for 250 ms, measured in milliseconds again, and then
                // step 4 begins.
                m_Timer = m_Timer + elapsedtime;
                OppRensyouAnimation(m_Timer);
                if(m_Timer >= 250){
                    m_Timer = 0;
                    m_Cnt = 4;
                }
                break;


            case 4:
                m_Timer = m_Timer + elapsedtime;
                // After the intro, the first ready request waits here for more than READY_FRQ ms.
                if(m_Timer > READY_FRQ){
                    m_Timer = 0;
                    m_Cnt = 5;
                }
                break;

            case 5:
                {
                    // ｻｰﾊﾞ通信
                    net = InstanceNetworkScene(g);
                    // The ready request carries the current match id; step 6 polls the same
                    // network scene for the reply.
                    net.StartMatchingReady(Match().matchid);
                    m_Timer = 0;
                    m_Cnt = 6;
                }
                break;

            case 6:
                m_Timer = m_Timer + elapsedtime;

                // ｻｰﾊﾞ通信
                net = InstanceNetworkScene(g);
                if(net.GetResult() != 0){
                    if(net.GetResult() == 1){
                        ArgMatching arg = net.GetMatching();

                        // ready 0 means the opponent is not ready, so poll again after another 3
                        // s; 1 means both are ready and the battle game starts; 2 means
                        // the match was called off.
                        if(arg.ready == 0){
                            m_Timer = 0;
                            m_Cnt = 7;
                        }
                        else if(arg.ready == 1){
                            // Before switching to the main scene, the game is set to battle mode
                            // at level 0 with GameHosei 100.
                            GameMode(CalterexTypes.GAMEMODE_BATTLE);
                            GameLevel(0);
                            GameHosei(100);
                            SceneManager().NextScene(CalterexTypes.SCENE_MAIN);
                        }
                        else if(arg.ready == 2){
                            m_State = STATE_CANCEL;
                            m_Timer = 0;
                            m_Cnt = 0;
                        }

                        // The network scene closes after any successful ready reply; a ready value
                        // other than 0, 1 or 2 leaves the step at 6.
                        CloseNetworkScene(g);
                    }
                    else{
                        m_State  = STATE_ERROR;
                        m_Timer  = 0;
                        m_Cnt    = 0;
                        CloseNetworkScene(g);
                    }
                }
                break;

            case 7:
                m_Timer = m_Timer + elapsedtime;
                if(m_Timer > READY_FRQ){
                    m_Timer = 0;
                    m_Cnt = 5;
                }
                break;			
            }

        }



        // ﾘｻﾙﾄ
        private void StateResult(GL10 g, int elapsedtime)
        {
            // Step 0 sets up the screen and sends the result request, step 1 handles the reply,
            // steps 2 to 4 play the streak pop, and step 5 slides in labels, stamps and bonus.
            // Step 5 has no exit, and back is no longer cleared there, so the buttons end the
            // scene.
            SceneNetworkConnect net = null;
            switch(m_Cnt){

            case 0:
                m_BackEvent = false;
                m_SprMatching.Visible(false);

                // A black fill at alpha 192 covers the whole 640x960 area, and the wait text sits
                // at its centre.
                m_SprResultMask.Reset(Data().TexBlack);
                m_SprResultMask.Dest = new Rectangle(0,0,640,960);
                m_SprResultMask.Color.A(192);
                m_SprResultWait.Reset(Data().SpdFont[51]);
                m_SprResultWait.Position = new Vector2(320,480);

                // 相手のｻｲﾄﾞなし、ずらす
                m_SprOppBoard.Position = new Vector2(320,m_SprOppBoard.Position.Y);
                // This flow has no slide-in, so the opponent board is placed at x 320 at once and
                // its lab is built from the shared match record.
                m_SprOppLabo.Reset(g,Game(),Data(), Data().LaboOpp,Match().opponent.avtIc,Match().opponent.avt1,Match().opponent.avt2,Match().opponent.avt3,true);
                m_SprOppLabo.Position(new Vector2(m_SprOppBoard.Position.X, m_SprOppBoard.Position.Y + 25));
                m_SprOppLabo.FlipH(true);

                m_SprOppRensyou.Position = new Vector2(m_SprOppBoard.Position.X - 220, m_SprOppBoard.Position.Y - 50);
                BuildScoreSpriteRIGHT((int)(m_SprOppBoard.Position.X-320), (int)(m_SprOppBoard.Position.Y-100), m_SprOppRenValue, 2, 99, Data().SpdNums1, 0, 1.0f);

                // 表示枠を消去
                m_SprOwnRensyou.Visible          = false;
                // Every streak element is hidden until the reply says who won; only the winner's
                // side is started again.
                m_SprOwnRenValue[0].Visible = false;
                m_SprOwnRenValue[1].Visible = false;
                m_SprOppRensyou.Visible          = false;
                m_SprOppRenValue[0].Visible = false;
                m_SprOppRenValue[1].Visible = false;

                // ｻｰﾊﾞ通信
                net = InstanceNetworkScene(g);
                // The result request carries the held match id; step 1 polls for the reply.
                net.StartMatchingResult(Match().matchid);
                m_Cnt = 1;
                break;

            case 1:
                m_BackEvent = false;

                // ｻｰﾊﾞ通信
                net = InstanceNetworkScene(g);
                if(net.GetResult() != 0){
                    if(net.GetResult() == 1){
                        ArgMatching arg = net.GetMatching();

                        // When the server has no match, the saved id is cleared and the
                        // connect-error flow follows.
                        if(!arg.ismatch){   // ｼｮｳﾌﾞ0
                            m_State  = STATE_ERROR;
                            m_Timer  = 0;
                            m_Cnt    = 0;

                            // 自PCへ通知
                            SaveData().SetMatchID(0);
                            SaveData().Save();

                            CloseNetworkScene(g);
                        }
                        else{
                            // 演出分岐
                            if(arg.details==1 || arg.details==4 || arg.details==6){ // 自分が勝ち
                                // Details 1, 4 and 6 are own wins, and 2, 5 and 7 are their
                                // mirrors with the two images swapped; any other value falls to
                                // the draw branch.
                                if(arg.details==1){ // 通常
                                    m_SprOwnWinLose.Reset(Data().SpdFont[61]);
                                    m_SprOppWinLose.Reset(Data().SpdFont[62]);
                                }
                                else if(arg.details==4){ // 挑戦
                                    m_SprOwnWinLose.Reset(Data().SpdFont[99]);
                                    m_SprOppWinLose.Reset(Data().SpdFont[101]);
                                }
                                else if(arg.details==6){ // 成功
                                    m_SprOwnWinLose.Reset(Data().SpdFont[100]);
                                    m_SprOppWinLose.Reset(Data().SpdFont[102]);
                                }
                                m_SprOwnWinLose.Position = new Vector2(320,270);
                                m_SprOppWinLose.Position = new Vector2(320,675);

                                // ラボ
                                m_SprOwnLabo.SetAnime(Data().LaboOwn,1);
                                // The winner's lab gets animation 1 and the loser's 2; a draw
                                // gives both 2.
                                m_SprOppLabo.SetAnime(Data().LaboOpp,2);

                                // Only the winner's streak is rebuilt; the pop steps then animate
                                // whichever side is visible.
                                OwnRensyouStart(arg.ownwin);
                                m_Timer = 0;
                                m_Cnt = 2;
                            }
                            else if(arg.details==2 || arg.details==5 || arg.details==7){ // 相手が勝ち
                                if(arg.details==2){ // 通常
                                    m_SprOwnWinLose.Reset(Data().SpdFont[62]);
                                    m_SprOppWinLose.Reset(Data().SpdFont[61]);
                                }
                                else if(arg.details==5){ // 挑戦
                                    m_SprOwnWinLose.Reset(Data().SpdFont[101]);
                                    m_SprOppWinLose.Reset(Data().SpdFont[99]);
                                }
                                else if(arg.details==7){ // 成功
                                    m_SprOwnWinLose.Reset(Data().SpdFont[102]);
                                    m_SprOppWinLose.Reset(Data().SpdFont[100]);
                                }
                                m_SprOwnWinLose.Position = new Vector2(320,270);
                                m_SprOppWinLose.Position = new Vector2(320,675);

                                // ラボ
                                m_SprOwnLabo.SetAnime(Data().LaboOwn,2);
                                m_SprOppLabo.SetAnime(Data().LaboOpp,1);

                                OppRensyouStart(arg.oppwin);
                                m_Timer = 0;
                                m_Cnt = 3;
                            }
                            else{ // 引き分け
                                m_SprOwnWinLose.Reset(Data().SpdFont[65]);
                                m_SprOwnWinLose.Position = new Vector2(320,270);
                                m_SprOppWinLose.Reset(Data().SpdFont[65]);
                                m_SprOppWinLose.Position = new Vector2(320,675);

                                // ラボ
                                m_SprOwnLabo.SetAnime(Data().LaboOwn,2);
                                m_SprOppLabo.SetAnime(Data().LaboOpp,2);

                                m_Timer = 0;
                                m_Cnt = 4;
                            }
                            // Mask and wait text go away as soon as any result is shown.
                            m_SprResultMask.Visible = false;
                            m_SprResultWait.Visible = false;

                            // ﾎﾞｰﾅｽ
                            if(arg.bonusR>0){
                                // A bonus appears only for a positive bonusR. With bonusK also
                                // positive, both labels sit side by side from x -270; otherwise
                                // only the second label shows, in the first one's place.
                                m_SprBonus[0].Reset(Data().SpdFont[103]);
                                m_SprBonus[1].Reset(Data().SpdFont[104]);
                                if(arg.bonusK>0){
                                    m_SprBonus[0].Position = new Vector2(-270,300);
                                    m_SprBonus[1].Position = new Vector2(m_SprBonus[0].Position.X+80,m_SprBonus[0].Position.Y);
                                }
                                else{
                                    m_SprBonus[0].Visible = false;
                                    m_SprBonus[1].Position = new Vector2(-270,300);
                                }
                                // The shown number is clamped to 1..99, so a bonus of 150 is drawn
                                // as 99.
                                int drawPoint = Clamp(arg.bonusR,1,99);
                                BuildScoreSpriteLEFT(-230, 250, m_SprBonusPoint, 2, drawPoint, Data().SpdNums2, 0, 1.0f);
                                m_SprBonusPoint[2].Reset(Data().SpdFont[105]);
                                m_SprBonusPoint[3].Reset(Data().SpdFont[106]);
                                // Label 2 goes 20 pixels left of and 30 pixels below digit sprite
                                // 1 when that sprite is visible, and below sprite 0 otherwise.
                                if(m_SprBonusPoint[1].Visible){
                                    m_SprBonusPoint[2].Position = new Vector2(m_SprBonusPoint[1].Position.X-20,m_SprBonusPoint[1].Position.Y+30);
                                }
                                else{
                                    m_SprBonusPoint[2].Position = new Vector2(m_SprBonusPoint[0].Position.X-20,m_SprBonusPoint[0].Position.Y+30);
                                }
                                m_SprBonusPoint[3].Position = new Vector2(m_SprBonusPoint[0].Position.X+60,m_SprBonusPoint[0].Position.Y+35);
                            }

                            // 体力、ｽﾀﾝﾌﾟ
                            BuildScoreSpriteRIGHT(340, 58, m_SprEiyouStock, 2, arg.ownitemT, Data().SpdNums1, 0, 0.5f);
                            // The stock digits above show the server's ownitemT, which
                            // SyncFromServer also saves; ending stamps replace the starting ones
                            // on both sides.
                            Data().LaboOwn.SetStampOwari(g,Game(),Data().Mods,arg.ownavtSt);
                            Data().LaboOpp.SetStampOwari(g,Game(),Data().Mods,arg.oppavtSt);
                            m_SprOwnStamp.Attach(new SpriteData(Data().LaboOwn.GetStampOwari()));
                            m_SprOppStamp.Attach(new SpriteData(Data().LaboOpp.GetStampOwari()));

                            // 自PCへ通知
                            SyncFromServer(0,arg.ownitemT,arg);

                            // Points and ranks in the shared record are updated before the labels
                            // read them; the opponent name is not in this reply and is shown as
                            // the record holds it.
                            CloseNetworkScene(g);

                            // ｵｰﾊﾞｰﾚｲ
                            Match().own.point = arg.ownpoint;
                            Match().own.rank  = arg.ownrank;
                            Match().opponent.point = arg.opppoint;
                            Match().opponent.rank = arg.opprank;
                            m_UIOwnName.Text = this.SaveData().GetUsername();
                            m_UIOwnKati.Text = ""+Match().own.point;
                            m_UIOwnRank.Text = ""+Match().own.rank;
                            m_UIOppName.Text = Match().opponent.name;
                            m_UIOppKati.Text = ""+Match().opponent.point;
                            m_UIOppRank.Text = ""+Match().opponent.rank;
                        }
                    }
                    else{
                        m_State  = STATE_ERROR;
                        m_Timer  = 0;
                        m_Cnt    = 0;
                        CloseNetworkScene(g);
                    }
                }
                break;

            case 2: // 連勝飾り---運に応じて表示-----------------------------------
            case 3:
            case 4:
                // All three result branches share one 250 ms pop; in a draw no streak is visible,
                // so the step only waits.
                m_Timer = m_Timer + elapsedtime;

                OwnRensyouAnimation(m_Timer);
                OppRensyouAnimation(m_Timer);

                if(m_Timer >= 250){
                    m_Timer = 0;
                    m_Cnt = 5;
                }
                break;

            case 5:
                // Step 5 counts frames. Bonus sprites move 40 pixels a frame for 7 frames, 280 in
                // all, so x -270 ends at 10; the win/lose images part by 180 pixels, the own one
                // to x 500 and the opponent's to x 140.
                m_Timer = m_Timer + 1;

                BothStampAnimation(m_Timer);
                if(m_Timer <= 7){
                    for(int i=0; i<2; ++i){
                        m_SprBonus[i].Position += new Vector2(40,0);
                    }
                    for(int i=0; i<4; ++i){
                        m_SprBonusPoint[i].Position += new Vector2(40,0);
                    }
                }

                {
                    float amount = Amount01(m_Timer,1,7);
                    float move = Lerp(amount,0,180);
                    m_SprOwnWinLose.Position = new Vector2(320+move,m_SprOwnWinLose.Position.Y);
                    m_SprOppWinLose.Position = new Vector2(320-move,m_SprOppWinLose.Position.Y);
                }
                break;

            }
        }



        // ｷｮｳｲｸ
        private void StateBuyEiyouso(GL10 g, int elapsedtime)
        {
            // Step 0 requests the shop list, step 1 stores it, steps 2 and 3 ask whether to buy,
            // step 4 opens the purchase dialog, and step 5 waits for it to close.
            SceneNetworkConnect net = null;
            if(m_Cnt == 0){
                // ｻｰﾊﾞ通信
                net = InstanceNetworkScene(g);
                net.StartShopList();	
                m_Cnt = 1;
            }
            else if(m_Cnt == 1){
                // ｻｰﾊﾞ通信
                net = InstanceNetworkScene(g);
                if(net.GetResult() != 0){
                    if(net.GetResult() == 1){
                        // A copy of the shop reply is kept for the purchase dialog, and the stock
                        // and coin it reports are saved at once.
                        m_Shop = net.GetShop().Clone();

                        // 体力を保存
                        SaveData().SetBattleStock(m_Shop.itemT);
                        SaveData().SetCoin(m_Shop.coin);
                        SaveData().Save();

                        m_Cnt = 2;
                    }
                    else{
                        // On failure the step is reset to 0 for the error state; the network scene
                        // is closed in either case.
                        m_State=STATE_ERROR;
                        m_Cnt = 0;
                    }
                    CloseNetworkScene(g);
                }
            }
            else if(m_Cnt == 2){
                // The message dialog runs as a sub-scene over this one; step 3 polls its action
                // each frame until it is nonzero.
                Message().text = StringTable.GetString("TAIKETU1");
                Message().mode = 2;
                SceneManager().CallScene(g,CalterexTypes.DIALOG_MESSAGE);
                m_Cnt = 3;
            }
            else if(m_Cnt == 3){
                DialogMessage mes = (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
                int act = mes.EvtAction();
                if(act!=0){
                    SceneManager().ExitScene(g,CalterexTypes.DIALOG_MESSAGE);

                    // Action 2 goes on to the purchase dialog; any other nonzero action gives up
                    // and returns to the mode menu.
                    if(act==2){
                        m_Cnt = 4;
                    }
                    else{
                        SceneManager().NextScene(CalterexTypes.SCENE_MODE);
                    }
                }
            }
            else if(m_Cnt == 4){
                // The purchase dialog gets the stored shop list, with product 3 chosen and the
                // filter off.
                SceneManager().CallScene(g,CalterexTypes.DIALOG_ITEM1);
                DialogItemBuy buy = (DialogItemBuy)SceneManager().SubScene(CalterexTypes.DIALOG_ITEM1);
                buy.ShopList(m_Shop);
                buy.Product(3);
                buy.Filter(false);
                m_Cnt = 5;
            }
            else if(m_Cnt == 5){
                DialogItemBuy buy = (DialogItemBuy)SceneManager().SubScene(CalterexTypes.DIALOG_ITEM1);
                bool change = buy.EvtChange();
                bool close  = buy.EvtClose();
                bool error  = buy.EvtError();
                // Any change in the dialog redraws the stock digits from save data, so a purchase
                // shows at once.
                if(change){
                    BuildScoreSpriteRIGHT(340, 58, m_SprEiyouStock, 2, SaveData().GetBattleStock(), Data().SpdNums1, 0, 0.5f);
                }
                if(close){
                    SceneManager().ExitScene(g,CalterexTypes.DIALOG_ITEM1);
                    // On closing, the scene is left if the dialog reported an error or the stock
                    // is still 0 or less; otherwise matching restarts from STATE_START step 0 with
                    // a new entry.
                    if(error||SaveData().GetBattleStock()<=0){
                        SceneManager().NextScene(CalterexTypes.SCENE_MODE);
                    }
                    else{
                        m_State = STATE_START;
                        m_Cnt = 0;
                    }
                }
            }
        }



        // ｷｬﾝｾﾙ
        private void StateCancel(GL10 g, long elapsedtime)
        {
            // Action 1 on the cancel message clears the saved match id and returns to the mode
            // scene; any other nonzero action closes the dialog but leaves the step at 1.
            if(m_Cnt == 0){
                Message().text = StringTable.GetString("CANCEL");
                Message().mode = 1;
                SceneManager().CallScene(g,CalterexTypes.DIALOG_MESSAGE);
                m_Cnt = 1;
            }
            else if(m_Cnt == 1){
                DialogMessage mes = (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
                int act = mes.EvtAction();
                if(act!=0){
                    SceneManager().ExitScene(g,CalterexTypes.DIALOG_MESSAGE);

                    if(act==1){
                        // 自PCへ通知
                        SaveData().SetMatchID(0);
                        SaveData().Save();

                        SceneManager().NextScene(CalterexTypes.SCENE_MODE);
                    }
                }
            }
        }



        // ｴﾗｰ
        private void StateError(GL10 g, int elapsedtime)
        {
            DialogConnectError dia = null;
            switch(m_Cnt){
            // The error dialog opens once; step 1 waits for result 1, then closes it and hands
            // over to SceneConnectError.
            case 0:
                SceneManager().CallScene(g,CalterexTypes.DIALOG_CONNECTERROR);
                m_Cnt = 1;
                break;
            case 1:
                dia = (DialogConnectError)SceneManager().SubScene(CalterexTypes.DIALOG_CONNECTERROR);
                if(dia.GetResult()==1){
                    // ﾀｲﾄﾙに戻る
                    SceneManager().ExitScene(g,CalterexTypes.DIALOG_CONNECTERROR);
                    SceneConnectError(g);
                }
                break;
            }
        }
    }
}
