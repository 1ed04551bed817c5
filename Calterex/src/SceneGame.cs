/*
 * Runs one play session of a falling-stone puzzle as a scene. Initialize loads textures and builds
 * every sprite; then Update runs once per frame, first checking for pause and game over, then
 * calling the handler for the current state, then a fixed list of per-frame visual updates. The
 * board is two column-major arrays, stone colours and lock flags, indexed [column][row] with row 0
 * at the bottom. A 15-slot queue of next stones feeds a 7-slot stock below the board, and the
 * player pushes a stock stone into a chosen column. State handlers hand off through ChangeState,
 * which zeroes the shared counters m_Cnt and m_Cnt2, so most handlers treat m_Cnt 0 as their entry
 * frame. Runs of three in any of eight directions are marked, scored, animated and deleted, the
 * board is compacted, and checking repeats to build chains; one-player mode ends in a continue
 * dialog and a score upload, while battle mode reports each round over the network and waits for
 * the opponent.
 */
namespace Calterex
{
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;
using Hound;
using Hound.Input;

    //- ゲームメイン

    public class SceneGame : SceneBase
    {
        //------------------------------------------------------
        // プロパティ
        // 

        private const bool DEBUG_FAST_STOCKTIME = false;
        private const bool DEBUG_FAST_GAMEOVER = false;
        private const bool DEBUG_ITEM_USE = false;

        // 列・行数
        private const int GRID_CLM = 7;
        /// <summary>
        /// Rows are indexed from 0 at the bottom. The overflow and fall checks stop at GRID_ROW - 2
        /// or GRID_ROW - 1, so most rules treat rows 0 to 6 as the playing field and row 7 as the
        /// space above it.
        /// </summary>
        private const int GRID_ROW = 8;

        // ネクストブロックの最大数
        private const int NEXT_NUM = 15;

        // 大きさ
        private const int STONE_SIZE = 72;

        // アラート表示時間
        private const int FALLSTONE_ALERT_TIME = 500;
        /// <summary>
        /// Milliseconds the side bars take to swing out and back in UpdateOpenBar. The same 1000 is
        /// also the continue grace added to the stock interval, and the divisor that turns the
        /// battle clock's milliseconds into whole seconds.
        /// </summary>
        private const int OPEN_BAR_TIME = 1000;

        // 消去対象につなげる段数
        private const int HIDEMATCH = 3;

        // 
        private const bool NANAMEMODE = true;

        // レベル上げるのに必要な石消し数
        private const int LEVELUP_STONECNT = 45;

        // エフェクト
        private const int EFFECT_MAX      = 64;

        /// <summary>
        /// Effect kinds are kept per slot in m_EffectWork, and NONE (0) marks a free slot.
        /// EntryEffect and UpdateEffect handle only DELEFF, ALLCLEAR, ACVALUE and PICKUP, and throw
        /// on any other kind.
        /// </summary>
        private const int EFFECTKIND_NONE      = 0;
        private const int EFFECTKIND_DELEFF    = 1;
        private const int EFFECTKIND_ALLCLEAR  = 6;
        private const int EFFECTKIND_ACVALUE   = 7;
        private const int EFFECTKIND_PICKUP    = 10;

        // 
        private const int LOCK_DISABLE = 0;
        /// <summary>
        /// Lock states per cell in m_GridLock. DISABLE means no lock. FALL is a lock still dropping
        /// down its column in FallStoneParam. LOCK is a lock that has landed. UNLOCK marks a lock
        /// freed by an adjacent deletion, which DeleteStoneParam turns back into DISABLE. Only
        /// stones in DISABLE cells take part in matching.
        /// </summary>
        private const int LOCK_LOCK    = 1;
        private const int LOCK_FALL    = 2;
        private const int LOCK_UNLOCK  = 3;
        
        // 対戦モード制限時間
        private const int BATTLE_TIMELIMIT = 30000;

        // 
        private const int BATTLE_SCOREMAX  = 2000;

        // ステート
        private const int STATE_STARTUP       = 0;
        /// <summary>
        /// Values of m_State. A normal move runs UPDATE, then SUPPLE (or SPLMISS when the chosen
        /// column is full), then CHKMRK and STNDEL in turn while matches keep appearing, then back
        /// to UPDATE. FALLSTONE drops the queue's top row onto the board and returns to CHKMRK;
        /// after an all-clear, FALLSTONEFULL refills the queue before that drop.
        /// </summary>
        private const int STATE_UPDATE        = 1;
        private const int STATE_SPLMISS       = 2;
        private const int STATE_SUPPLE        = 3;
        private const int STATE_CHKMRK        = 4;
        private const int STATE_STNDEL        = 5;
        /// <summary>
        /// GAMEOVER leads to CONTINUE in one-player mode and to BATTLEWAIT in battle mode. RESULT
        /// shows the end screen, CONNECTING uploads the score, and ERROR and ERRORRETRY show the
        /// connection dialogs.
        /// </summary>
        private const int STATE_GAMEOVER      = 6;
        private const int STATE_BATTLEWAIT    = 7;
        private const int STATE_RESULT        = 8;
        private const int STATE_FALLSTONE     = 9;
        private const int STATE_FALLSTONEFULL = 10;
        private const int STATE_CONTINUE      = 11;
        private const int STATE_CONNECTING    = 12;
        private const int STATE_ERROR         = 13;
        private const int STATE_ERRORRETRY    = 14;

        // 
        private const int HIDELINEMARKER_COUNT = 194;
        
        // リザルト後の次シーン
        private const int RESULT_NEXT_GIVEUP = 0;
        /// <summary>
        /// Where StateConnecting goes after the upload. On success, GIVEUP (set from the pause
        /// menu) and TITLE both open the mode scene, and RETRY restarts the game inside this scene.
        /// On failure, GIVEUP shows the plain error dialog while the others offer a retry.
        /// </summary>
        private const int RESULT_NEXT_TITLE  = 1;
        private const int RESULT_NEXT_RETRY  = 2;


        /// <summary>
        /// Set by the constructor so the nested ScoreBoard and BattleBoard can reach Data(), Clamp
        /// and BuildScoreSpriteCENTER. It holds the most recently constructed scene, so those
        /// helpers need a SceneGame to exist before they run.
        /// </summary>
        private static SceneBase me;

        // ユーザーレベル
        private int m_Level;

        // スコア・ハイスコア
        private int m_Score;
        /// <summary>
        /// m_DispScore is the value on screen; UpdateScore counts it up toward m_Score each frame
        /// in steps of m_AddScore. m_AllclearScore keeps the last all-clear bonus so UpdateRensa
        /// can turn its digits into effects.
        /// </summary>
        private int m_DispScore;
        private int m_AddScore;
        private int m_AllclearScore;

        // ストックアウト
        private int m_MoveStockOut;

        // マス目
        private int[][] m_GridStone;
        /// <summary>
        /// Both grids are indexed [column][row] with row 0 at the bottom. In m_GridStone, -1 means
        /// empty and 0 to 8 is a matchable colour; the matching and drawing code treats any value
        /// of 9 or more as a stone that never matches.
        /// </summary>
        private int[][] m_GridLock;

        // ストック
        private int[] m_StockStone;
        /// <summary>
        /// m_StockStone holds, for each column, the stone a push inserts into that column.
        /// m_stockingStone is the stone taken from queue slot 0 that enters the stock at slot 6 on
        /// the next shift, or -1 when none is waiting.
        /// </summary>
        private int   m_stockingStone;

        // カーソル
        private int   m_Cursor;

        // 
        private readonly Vector2[] NEXT_POSITIONS = {
            new Vector2(593F, 690F),
            new Vector2(593F, 618F),
            new Vector2(593F, 546F),
            new Vector2(593F, 474F),
            new Vector2(593F, 402F),
            new Vector2(593F, 330F),
            new Vector2(593F, 258F),
            new Vector2(593F, 186F),
            new Vector2(485F, 140F),
            new Vector2(413F, 140F),
            new Vector2(341F, 140F),
            new Vector2(269F, 140F),
            new Vector2(197F, 140F),
            new Vector2(125F, 140F),
            new Vector2(53F, 140F),
            new Vector2(-19F, 140F),
        };

        // 
        private int   m_timeSuppleTimer = 0;
        /// <summary>
        /// m_timeSuppleTimer accumulates milliseconds toward the next automatic push into the
        /// queue. m_openBarCnt counts down from OPEN_BAR_TIME while the side bars swing, and is 0
        /// when they are at rest.
        /// </summary>
        private int   m_openBarCnt = 0;

        // SpriteObjEX
        private SpriteBatch   m_SprBatch;
        private SpriteFill    m_SprBack1;

        private SpriteObjEX   m_SprField1;
        /// <summary>
        /// m_SprField2 is a warning layer over the field; UpdateBanmen fades it out, holds it, or
        /// blinks its alpha depending on how many queue slots are filled.
        /// </summary>
        private SpriteObjEX   m_SprField2;
        private SpriteObjEX   m_SprUpMask1;
        private SpriteObjEX   m_SprRightMask1;
        private SpriteObjEX   m_SprLeftBar;
        private SpriteObjEX   m_SprRightBar;

        private SpriteButton  m_SprPause;

        /// <summary>
        /// One stock arrow per column; UpdateBanmen swaps all of them between two images every 20
        /// frames.
        /// </summary>
        private SpriteObjEX[] m_SprStkArrw;

        /// <summary>
        /// Only one board exists per game: ScoreBoard in one-player mode and BattleBoard otherwise.
        /// The other stays null, and Initialize uses that to decide which one to add to the batch.
        /// </summary>
        private ScoreBoard    m_SprScoreBoard;
        private BattleBoard   m_SprBattleBoard;

        private SpriteObjEX    m_SprCombo;
        private SpriteObjEX[]  m_SprComboCnt;

        private SpriteObjEX[]  m_SprAddScore;

        /// <summary>
        /// Sprite copies of the board. Animations move these sprites, and the next ResetStoneSprite
        /// rebuilds them from the arrays and snaps them back to their cell positions.
        /// </summary>
        private StoneSprite[][] m_SprStoneGrid;
        private StoneSprite[]   m_SprStoneStock;
        /// <summary>
        /// Per-column masks over the stock, shown while a chain or a fall is in progress. Their X
        /// positions also place the cursor in Update.
        /// </summary>
        private SpriteObjEX[]   m_SprStoneStockMask;
        /// <summary>
        /// Queue slots 0 to 14. New stones enter at slot 14 and slide forward one slot at a time,
        /// and slot 0 feeds the stock through PopNextStone.
        /// </summary>
        private StoneSprite[]   m_SprStoneNexts;
        /// <summary>
        /// m_SprStoneStockSpl carries m_stockingStone from queue slot 0 toward the stock.
        /// m_SprStoneNextSpl shows the newly drawn stone growing in while a push runs.
        /// </summary>
        private StoneSprite     m_SprStoneStockSpl;
        private StoneSprite     m_SprStoneNextSpl;

        /// <summary>
        /// Lock overlay per cell. It is shown when m_GridLock is not DISABLE, and
        /// LockSpriteAnimation shrinks and fades it when a lock is freed.
        /// </summary>
        private SpriteObjEX[][] m_SprLockGrid;

        private SpriteObjEX     m_SprCursor;

        /// <summary>
        /// Pool of EFFECT_MAX effect sprites, one per slot of the m_Effect* arrays.
        /// </summary>
        private SpriteObjEX[]   m_SprEffect;

        /// <summary>
        /// Hint segments drawn between two equal stones that are one stone short of a match.
        /// ClearHideLineSprite places them on the grid and ResetHideLineSprite shows those named in
        /// m_HideLineMarker; each array's shape follows the indices its draw method uses.
        /// </summary>
        private SpriteObjEX[][] m_SprHideLineYOKO;
        private SpriteObjEX[][] m_SprHideLineTATE;
        private SpriteObjEX[][] m_SprHideLineNANAME1;
        private SpriteObjEX[][] m_SprHideLineNANAME2;

        // 栄養ゲージ
        private SpriteObjEX   m_SprEiyou1;
        private SpriteObjEX   m_SprEiyou2;
        private SpriteObjEX   m_SprEiyou3;
        /// <summary>
        /// m_SprEiyouGauge shows m_BattleEiyouValue by cropping its source image from the top in
        /// UpdateScore. m_SprEiyou3 is given an image only in battle mode.
        /// </summary>
        private SpriteObjEX   m_SprEiyouGauge;

        // 栄養ストック
        private SpriteObjEX[] m_SprEiyouStock;

        // アカデンキ
        private MyLabo        m_SprLabo;

        // 最終ゲージ
        private SpriteObjEX   m_SprSaisyu;

        // アイテム
        private SpriteObjEX m_SprItem;

        /// <summary>
        /// Item buttons. m_SprItem1mask1 and m_SprItem1mask2 cover item 1 while its timer runs, and
        /// UpdateItem pulses the second one in scale and alpha.
        /// </summary>
        private SpriteButton  m_SprItem1;
        private SpriteObjEX   m_SprItem1mask1;
        private SpriteObjEX   m_SprItem1mask2;
        private SpriteButton  m_SprItem2;
        private SpriteButton  m_SprItem3;

        private SpriteObjEX[] m_SprItemCount1;
        private SpriteObjEX[] m_SprItemCount2;
        private SpriteObjEX[] m_SprItemCount3;

        /// <summary>
        /// Animated image shown while StateBattleWait waits for the opponent.
        /// </summary>
        private WaitingImage  m_SprWaiting;

        /// <summary>
        /// Continue-item (kabu) and coin counters, redrawn from save data whenever m_ItemFlush is
        /// set.
        /// </summary>
        private SpriteObjEX   m_SprKabu;
        private SpriteObjEX[] m_SprKabuCount;
        private SpriteObjEX   m_SprCoin;
        private SpriteObjEX[] m_SprCoinCount;

        /// <summary>
        /// Centre logo for the start and game-over screens, plus two sub-logos used in battle mode
        /// for round and result labels.
        /// </summary>
        private SpriteObjEX   m_SprLogo;
        private SpriteObjEX   m_SprLogoSub1;
        private SpriteObjEX   m_SprLogoSub2;
        /// <summary>
        /// Up to two bonus digits in slots 0 and 1 and two label images in slots 2 and 3, all set
        /// up by _StateResult_ModeBattle.
        /// </summary>
        private SpriteObjEX[] m_SprBonusPoint;

        /// <summary>
        /// Full-screen black fill whose alpha darkens the board at game over and when the player
        /// gives up from the pause menu.
        /// </summary>
        private SpriteFill m_SprFade;


        //
        // マーカー
        // 
        private bool[][] m_ConditionMarker;

        // 消え物
        private int[][] m_HideLineMarker;

        /// <summary>
        /// m_ConditionMarker flags the cells chosen for deletion. m_HideLineMarker is a pool of
        /// [direction, column, row] hint entries, filled from the front up to the first entry with
        /// direction 0. m_HideLineBlink is the hint pulse phase: 0 while fading in, 1 while fading
        /// out.
        /// </summary>
        private int     m_HideLineBlink;


        //
        // 盤面
        /// 
        // 盤面モード
        private int m_BanmenMode;
        // 盤面点滅タイマー
        private int m_BanmenBlink;

        /// <summary>
        /// m_BanmenMode (0 calm, 1 solid warning, 2 to 4 blinking) and m_BanmenBlink (0 rising, 1
        /// falling) drive m_SprField2. m_ArrowBlink is the arrow image currently in use, and
        /// m_ArrowTimer counts frames down to the next swap.
        /// </summary>
        private int m_ArrowBlink;
        private int m_ArrowTimer;

        // 連鎖
        private int m_RensaMode;
        /// <summary>
        /// m_RensaMode picks the popup style: 0 for a chain or streak count, 1 for an all-clear.
        /// m_RensaCount is the chain length within the current move, and m_RensaTimer is the
        /// popup's frame counter, 0 when no popup is active.
        /// </summary>
        private int m_RensaCount;
        private int m_RensaTimer;

        // 
        private int m_RensaMax;
        /// <summary>
        /// m_RensaMax and m_DelMax are session bests sent with the score. m_DelCount totals the
        /// deleted stones and sets the level in one-player mode. m_ContiCount counts consecutive
        /// moves that cleared at least once.
        /// </summary>
        private int m_DelMax;
        private int m_DelCount;
        private int m_ContiCount;


        //
        private bool m_IsPause;

        // 処理状態
        private int m_State;

        // 処理用カウンター保持
        private int m_Cnt;

        // 
        private int m_Cnt2;

        // 落下時間
        private int m_FallStoneTime;

        // エフェクト
        private int[] m_EffectWork;
        /// <summary>
        /// Parallel per-slot effect data. m_EffectAnmCnt counts frames since the effect started.
        /// For pickups, m_EffectValue1 and m_EffectValue2 keep the start position and
        /// m_EffectValue3 a random horizontal offset for the landing point.
        /// </summary>
        private int[] m_EffectAnmCnt;
        private int[] m_EffectValue1;
        private int[] m_EffectValue2;
        private int[] m_EffectValue3;
        
        /// <summary>
        /// Stone drawn by GetLotStone when a push starts; it only chooses the image of
        /// m_SprStoneNextSpl and never enters the board arrays.
        /// </summary>
        private int m_SuppleStone;



        // 
        private int m_BtlGain;

        // 
        private int m_BattleEiyouValue;
        /// <summary>
        /// m_BattleEiyouValue is a 0 to 99 gauge fill and m_BattleEiyouStock the number of full
        /// gauges, capped at 99. In one-player mode both are loaded from and saved to save data; in
        /// battle mode they restart at 0 each round.
        /// </summary>
        private int m_BattleEiyouStock;

        // 対戦モード制限時間
        private int m_BattleTimelimit;

        // 
        private int m_BattleStoneOfs;

        // 
        private int m_BattleRound;
        /// <summary>
        /// m_BattleRound starts at 0 and is incremented in each round's startup. The running scores
        /// are reset only while the round is still 0, and are then replaced by the server's
        /// figures.
        /// </summary>
        private int m_BattleScoreOwn;
        private int m_BattleScoreOpp;
        /// <summary>
        /// m_BattleBonus and m_BattleEnd come from the server's wait response. A non-zero
        /// m_BattleEnd ends the match once the battle scene closes.
        /// </summary>
        private int m_BattleBonus;
        private int m_BattleEnd;

        // UIオブジェクト（対戦モードのみ）
        private ContainerWidget m_UIBattle;
        /// <summary>
        /// Name labels, created only in battle mode inside m_UIBattle, which Destroy removes and
        /// disposes.
        /// </summary>
        private Label m_UIBtlNameOwn;
        private Label m_UIBtlNameOpp;

        // アイテム
        private bool m_ItemFlush;

        /// <summary>
        /// m_ItemUse allows one item until a level-up or a new startup clears it. m_Item1Timer and
        /// m_ItemBlank are frame counts that pause the stock timer while positive.
        /// </summary>
        private bool  m_ItemUse;
        private int   m_Item1Timer;
        private int   m_ItemBlank;

        /// <summary>
        /// Per-game counters sent with the score upload or with the battle result.
        /// </summary>
        private int   m_ItemLogKabu;
        private int   m_ItemLogEiyou;

        private int   m_ItemLog1;
        private int   m_ItemLog2;
        private int   m_ItemLog3;
        
        // 
        private int m_LaboAnim;
        /// <summary>
        /// m_LaboAnim is a one-shot request read by UpdateLabo: 0 is idle, 1 and 2 select an
        /// animation, and -1 means the request was already applied. m_LaboAnimTimer is how many
        /// milliseconds the chosen animation plays before returning to idle.
        /// </summary>
        private int m_LaboAnimTimer;
        
        // ゲームオーバー後
        private bool isContinue;
        /// <summary>
        /// isContinue marks a game resumed through the continue dialog, and isContinueLevel is the
        /// level at that moment; UpdateTimeSupple adds extra stock time while the level is
        /// unchanged.
        /// </summary>
        private int  isContinueLevel;

        /// <summary>
        /// One of the RESULT_NEXT values, read by StateConnecting once the upload finishes.
        /// </summary>
        private int resultNext;

        // ジェスチャー判定
        TouchGesture m_touchGesture;


        //------------------------------------------------------
        // 生成・破棄
        // 

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game">ゲーム管理クラスのインスタンス</param>
        public SceneGame(GameBase game) : base(game)
        {
            // このクラスのインスタンスを保持する
            me = this;

            // 特に仕込みません
        }

        /// <summary>
        /// シーン初期化
        /// </summary>
        public override void Initialize()
        {
            // 親クラスの初期処理を行います
            base.Initialize();

            //
            dataload();


            // 
            CloseBackGround(g);

            // 
            CloseLabo(g);


            // メンバの初期化
            m_IsPause = false;
            
            // ステート
            m_State = STATE_STARTUP;
            // Counters start at 0 so StateStartup runs its one-time setup on the first Update.
            m_Cnt = 0;
            m_Cnt2 = 0;

            // A fresh scene is never a continue. StateStartup and StartupStoneParam read this flag
            // to decide whether to keep the score, the stock and the front of the queue.
            isContinue = false;
            isContinueLevel = 0;
            
            // Until a result choice or a give-up changes it, a finished upload leads to the mode
            // scene.
            resultNext = RESULT_NEXT_TITLE;
            

            // 
            m_BattleRound     = 0;
            // Battle round counter and server results start empty; StateStartup increments the
            // round for each round played.
            m_BattleBonus     = 0;
            m_BattleEnd       = 0;


            // マス目確保
            m_GridStone = new int[GRID_CLM][];
            // Freshly allocated rows hold 0, not -1, so every cell reads as colour 0 until
            // StateStartup clears the grid.
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                m_GridStone[ix] = new int[GRID_ROW];
            }

            // ロック確保
            m_GridLock = new int[GRID_CLM][];
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                m_GridLock[ix] = new int[GRID_ROW];
            }

            // ストック確保
            m_StockStone = new int[GRID_CLM];

            // 
            m_ConditionMarker = new bool[GRID_CLM][];
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                m_ConditionMarker[ix] = new bool[GRID_ROW];
            }

            // 
            m_HideLineMarker = new int[HIDELINEMARKER_COUNT][];
            // Hint pool: each entry holds a direction code 1 to 8, a column and a row. Direction 0
            // marks the end of the used entries, which EntryHideLineMarker and ResetHideLineSprite
            // both rely on.
            for (int ix = 0; ix < HIDELINEMARKER_COUNT; ix++)
            {
                m_HideLineMarker[ix] = new int[3];
            }
            m_HideLineBlink = 0;
            
            
            // エフェクト確保
            m_EffectWork = new int[EFFECT_MAX];
            // Effect state is kept in five parallel arrays indexed by the same slot number as
            // m_SprEffect.
            m_EffectAnmCnt = new int[EFFECT_MAX];
            m_EffectValue1 = new int[EFFECT_MAX];
            m_EffectValue2 = new int[EFFECT_MAX];
            m_EffectValue3 = new int[EFFECT_MAX];


            // SpriteObjEXのインスタンス作成、初期化
            m_SprBatch = new SpriteBatch();
            
            m_SprBack1 = new SpriteFill();

            m_SprField1 = new SpriteObjEX();
            m_SprField2 = new SpriteObjEX();
            m_SprUpMask1 = new SpriteObjEX();
            m_SprRightMask1 = new SpriteObjEX();
            m_SprLeftBar = new SpriteObjEX();
            m_SprRightBar = new SpriteObjEX();
            m_SprLeftBar = new SpriteObjEX();
            m_SprRightBar = new SpriteObjEX();

            m_SprPause = new SpriteButton();

            // One stock arrow per column, positioned in the loop further down.
            m_SprStkArrw = new SpriteObjEX[GRID_CLM];

            m_SprCombo = new SpriteObjEX();
            m_SprComboCnt = new SpriteObjEX[2];

            m_SprAddScore = new SpriteObjEX[8];


            // Grid sprites have the same [column][row] shape as m_GridStone, so ResetStoneSprite
            // can copy cell by cell.
            m_SprStoneGrid = new StoneSprite[GRID_CLM][];
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                m_SprStoneGrid[ix] = new StoneSprite[GRID_ROW];
            }
            m_SprStoneStock = new StoneSprite[GRID_CLM];
            m_SprStoneStockMask = new SpriteObjEX[GRID_CLM];
            m_SprStoneNexts = new StoneSprite[NEXT_NUM];
            m_SprStoneStockSpl = new StoneSprite();
            m_SprStoneNextSpl = new StoneSprite();

            m_SprLockGrid = new SpriteObjEX[GRID_CLM][];
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                m_SprLockGrid[ix] = new SpriteObjEX[GRID_ROW];
            }

            m_SprCursor = new SpriteObjEX();

            m_SprEffect = new SpriteObjEX[EFFECT_MAX];

            // Horizontal hints are indexed by column first, with six entries for the six gaps
            // between seven columns, then by row with eight entries. The vertical and diagonal
            // arrays below follow the same idea, sizing one index by the gaps between cells.
            m_SprHideLineYOKO = new SpriteObjEX[GRID_ROW - 2][];
            for (int ix = 0; ix < m_SprHideLineYOKO.Length; ix++)
            {
                m_SprHideLineYOKO[ix] = new SpriteObjEX[GRID_ROW];
            }
            m_SprHideLineTATE = new SpriteObjEX[GRID_CLM][];
            for (int ix = 0; ix < m_SprHideLineTATE.Length; ix++)
            {
                m_SprHideLineTATE[ix] = new SpriteObjEX[GRID_CLM];
            }
            m_SprHideLineNANAME1 = new SpriteObjEX[GRID_ROW - 2][];
            for (int ix = 0; ix < m_SprHideLineNANAME1.Length; ix++)
            {
                m_SprHideLineNANAME1[ix] = new SpriteObjEX[GRID_CLM];
            }
            m_SprHideLineNANAME2 = new SpriteObjEX[GRID_ROW - 2][];
            for (int ix = 0; ix < m_SprHideLineNANAME2.Length; ix++)
            {
                m_SprHideLineNANAME2[ix] = new SpriteObjEX[GRID_CLM];
            }

            m_SprEiyou1 = new SpriteObjEX();
            m_SprEiyou2 = new SpriteObjEX();
            m_SprEiyou3 = new SpriteObjEX();
            m_SprEiyouGauge = new SpriteObjEX();

            m_SprEiyouStock = new SpriteObjEX[2];

            m_SprLabo = new MyLabo();

            m_SprSaisyu = new SpriteObjEX();

            m_SprItem = new SpriteObjEX();

            m_SprItem1 = new SpriteButton();
            m_SprItem1mask1 = new SpriteObjEX();
            m_SprItem1mask2 = new SpriteObjEX();
            m_SprItem2 = new SpriteButton();
            m_SprItem3 = new SpriteButton();

            m_SprItemCount1 = new SpriteObjEX[2];
            m_SprItemCount2 = new SpriteObjEX[2];
            m_SprItemCount3 = new SpriteObjEX[2];

            m_SprWaiting = new WaitingImage();

            m_SprKabu = new SpriteObjEX();
            m_SprKabuCount = new SpriteObjEX[2];
            m_SprCoin = new SpriteObjEX();
            m_SprCoinCount = new SpriteObjEX[3];

            m_SprLogo = new SpriteObjEX();
            m_SprLogoSub1 = new SpriteObjEX();
            m_SprLogoSub2 = new SpriteObjEX();

            m_SprBonusPoint = new SpriteObjEX[4];

            m_SprFade = new SpriteFill();
            

            // 背景
            m_SprBack1.Reset(Data().TexGmBGs1[0]);
            // The background covers the whole 640 × 960 layout.
            m_SprBack1.Dest = new Rectangle(0F, 0F, 640F, 960F);

            // 背景ブロック
            m_SprField1.Reset(Data().SpdGmField1);
            m_SprField1.Origin = new Vector2(0F, 0F);
            // Both field layers share a top-left origin at (12, 185), so the warning layer covers
            // the base field exactly.
            m_SprField1.Position = new Vector2(12F, 185F);

            m_SprField2.Reset(Data().SpdGmField2);
            m_SprField2.Origin = new Vector2(0F, 0F);
            m_SprField2.Position = new Vector2(12F, 185F);

            m_SprUpMask1.Visible = false;
            m_SprRightMask1.Visible = false;

            m_SprLeftBar.Reset(Data().SpdGmLeftBar[0]);
            m_SprLeftBar.Position = new Vector2(11F, 185F);
            m_SprLeftBar.Angle = 0.0F;

            m_SprRightBar.Reset(Data().SpdGmRightBar[0]);
            // The right bar uses the left bar's image mirrored, and UpdateOpenBar rotates the two
            // in opposite directions.
            m_SprRightBar.Position = new Vector2(520F, 185F);
            m_SprRightBar.FlipH = true;
            m_SprRightBar.Angle = 0.0F;


            //
            m_SprPause.Reset(Data().SpdButton[1]);
            // The pause button's touch area is given an extra margin through Reserve.
            m_SprPause.Position(new Vector2(70f, 25f));
            m_SprPause.Reserve(new Vector2(20f, 20f));


            // 
            for (int ix = 0; ix < m_SprStkArrw.Length; ix++) {
                m_SprStkArrw[ix] = new SpriteObjEX();
                m_SprStkArrw[ix].Reset(Data().SpdGmStkArrw[0]);
                // Arrows line up with the stock: x = 55 + 72 × column, the same x that
                // ResetStoneSprite gives the stock stones.
                m_SprStkArrw[ix].Position = new Vector2(55 + ix * STONE_SIZE, 701);
            }

            // Only the board for the current mode is created; the null left in the other field is
            // tested when sprites are added to the batch.
            if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                m_SprScoreBoard = new ScoreBoard();
                m_SprScoreBoard.Reset();
            } else {
                m_SprBattleBoard = new BattleBoard();
                m_SprBattleBoard.Reset();
            }

            m_SprCombo.Reset(Data().SpdFont[80]);
            m_SprCombo.Visible = false;

            for (int ix = 0; ix < m_SprComboCnt.Length; ix++) {
                m_SprComboCnt[ix] = new SpriteObjEX();
                m_SprComboCnt[ix].Reset(Data().SpdNums1[0]);
                m_SprComboCnt[ix].Visible = false;
            }


            // Eight digit sprites for the score popup; ClearRensa and EntryRensaSub loop over all
            // eight.
            for (int ix = 0; ix < 8; ix++) {
                m_SprAddScore[ix] = new SpriteObjEX();
                m_SprAddScore[ix].Reset(Data().SpdNums1[0]);
                m_SprAddScore[ix].Visible = false;
            }


            // 
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    m_SprStoneGrid[ix][iy] = new StoneSprite();
                    // m_GridStone is still all zeros here, so this test only hides the top row.
                    // The real board contents appear with the first ResetStoneSprite in
                    // StateStartup.
                    if (m_GridStone[ix][iy] == -1 || iy >= GRID_ROW - 1)
                    {
                        StoneSpriteReset(m_SprStoneGrid[ix][iy], 0);
                        m_SprStoneGrid[ix][iy].Visible = false;
                    }
                    else
                    {
                        StoneSpriteReset(m_SprStoneGrid[ix][iy], m_GridStone[ix][iy]);
                    }

                    // Locks start disabled and their sprites hidden; ResetStoneSprite later moves
                    // them to the cell centres.
                    m_GridLock[ix][iy] = LOCK_DISABLE;
                    m_SprLockGrid[ix][iy] = new SpriteObjEX();
                    m_SprLockGrid[ix][iy].Reset(Data().SpdGmLock);
                    m_SprLockGrid[ix][iy].Origin = new Vector2(36F, 36F);
                    m_SprLockGrid[ix][iy].Position = new Vector2(0F, 0F);
                    m_SprLockGrid[ix][iy].Visible = false;
                }
            }
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                m_SprStoneStock[ix] = new StoneSprite();
                StoneSpriteReset(m_SprStoneStock[ix], m_StockStone[ix]);
            }
            StoneSpriteReset(m_SprStoneStockSpl, 0);
            m_SprStoneStockSpl.Visible = false;

            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                m_SprStoneStockMask[ix] = new StoneSprite();
                m_SprStoneStockMask[ix].Attach(Data().SpdGmCapsuleMask);
                // Masks sit at y 749, the same height as the cursor, and the cursor takes its x
                // from them.
                m_SprStoneStockMask[ix].Position = new Vector2(55 + ix * STONE_SIZE, 705 + 44);
                m_SprStoneStockMask[ix].Visible = false;
            }
            for (int ix = 0; ix < NEXT_NUM; ix++)
            {
                m_SprStoneNexts[ix] = new StoneSprite();
                // -1 marks an empty queue slot, so StoneSpriteReset leaves the sprite without an
                // image.
                m_SprStoneNexts[ix].stone = -1;
                StoneSpriteReset(m_SprStoneNexts[ix], m_SprStoneNexts[ix].stone);
                m_SprStoneNexts[ix].Position = NEXT_POSITIONS[ix];
            }
            StoneSpriteReset(m_SprStoneNextSpl, 0);
            m_SprStoneNextSpl.Visible = false;

            // 
            m_Cursor = 0;
            // The cursor starts on column 0 at the height of the stock row.
            m_SprCursor.Reset(Data().SpdGmCursor);
            m_SprCursor.Position = new Vector2(55, 705 + 44);

            // 
            for (int ix = 0; ix < EFFECT_MAX; ix++)
            {
                m_SprEffect[ix] = new SpriteObjEX();
                m_SprEffect[ix].Reset( Data().SpdGmEffect[0]);
                m_SprEffect[ix].Visible = false;
            }

            for (int ix = 0; ix < m_SprHideLineYOKO.Length; ix++)
            {
                for (int iy = 0; iy < m_SprHideLineYOKO[ix].Length; iy++)
                {
                    m_SprHideLineYOKO[ix][iy] = new SpriteObjEX();
                    // Every hint sprite starts with the first colour's image; the HideLineSprite
                    // methods attach the image for the actual stone colour when a hint is shown.
                    m_SprHideLineYOKO[ix][iy].Reset(Data().SpdGmHideLineTATE[0]);
                    m_SprHideLineYOKO[ix][iy].Visible = false;
                }
            }
            for (int ix = 0; ix < m_SprHideLineTATE.Length; ix++)
            {
                for (int iy = 0; iy < m_SprHideLineTATE[ix].Length; iy++)
                {
                    m_SprHideLineTATE[ix][iy] = new SpriteObjEX();
                    m_SprHideLineTATE[ix][iy].Reset(Data().SpdGmHideLineTATE[0]);
                    m_SprHideLineTATE[ix][iy].Visible = false;
                }
            }
            for (int ix = 0; ix < m_SprHideLineNANAME1.Length; ix++)
            {
                for (int iy = 0; iy < m_SprHideLineNANAME1[ix].Length; iy++)
                {
                    m_SprHideLineNANAME1[ix][iy] = new SpriteObjEX();
                    m_SprHideLineNANAME1[ix][iy].Reset(Data().SpdGmHideLineTATE[0]);
                    m_SprHideLineNANAME1[ix][iy].Visible = false;
                }
            }
            for (int ix = 0; ix < m_SprHideLineNANAME2.Length; ix++)
            {
                for (int iy = 0; iy < m_SprHideLineNANAME2[ix].Length; iy++)
                {
                    m_SprHideLineNANAME2[ix][iy] = new SpriteObjEX();
                    m_SprHideLineNANAME2[ix][iy].Reset(Data().SpdGmHideLineTATE[0]);
                    m_SprHideLineNANAME2[ix][iy].Visible = false;
                }
            }


            // The gauge frame, its fill and an overlay share the gauge area; UpdateScore crops the
            // fill each frame.
            m_SprEiyou1.Reset(Data().SpdGmEiyou[0]);
            m_SprEiyou2.Reset(Data().SpdGmEiyou[2]);
            m_SprEiyouGauge.Reset(Data().SpdGmEiyou[1]);
            m_SprEiyou1.Position = new Vector2(585F, 360F);
            m_SprEiyou2.Position = new Vector2(586F, 440F);
            m_SprEiyouGauge.Position = new Vector2(586F, 440F);

            m_SprEiyouStock[0] = new SpriteObjEX();
            m_SprEiyouStock[1] = new SpriteObjEX();

            // The extra gauge image exists only in battle mode; in one-player mode the sprite is
            // still added to the batch but never reset with an image.
            if (GameMode() == CalterexTypes.GAMEMODE_BATTLE) {
                m_SprEiyou3.Reset(Data().SpdGmEiyou[3]);
                m_SprEiyou3.Position = new Vector2(588F, 238F);
            }


            //
            m_SprLabo.Reset( g, Game(), Data(), Data().LaboOwn, 
                SaveData().GetIcon(), SaveData().GetAvatar1(), SaveData().GetAvatar2(), SaveData().GetAvatar3()
                );
            // MyLabo is reset with the player's icon and three avatars from save data, and drawn
            // near the bottom centre.
            m_SprLabo.Position(new Vector2(320F, 880F));

            m_SprSaisyu.Reset(Data().SpdGmSaisyu);
            m_SprSaisyu.Position = new Vector2(105, 960F);


            //
            m_SprItem.Reset(Data().SpdGmItemBoard);
            m_SprItem.Position = new Vector2(500F, 880F);

            // Item buttons: item 3 on the left at x 411, item 1 at 499, item 2 at 588. The two
            // item-1 masks are placed on top of item 1.
            m_SprItem1.Reset(Data().SpdGmItem1);
            m_SprItem1.Position(new Vector2(499, 893));
            m_SprItem1.Reserve(new Vector2(10, 10));
            m_SprItem1mask1.Reset(Data().SpdGmItem1);
            m_SprItem1mask1.Position = m_SprItem1.Position();
            m_SprItem1mask2.Reset(Data().SpdGmItem1);
            m_SprItem1mask2.Position = m_SprItem1.Position();
            // The second mask uses blend mode 1, the setting the hint sprites mark as additive,
            // for the pulsing glow that UpdateItem drives.
            m_SprItem1mask2.Blend = 1;
            m_SprItem2.Reset(Data().SpdGmItem2);
            m_SprItem2.Position(new Vector2(588, 893));
            m_SprItem2.Reserve(new Vector2(10, 10));
            m_SprItem3.Reset(Data().SpdGmItem3);
            m_SprItem3.Position(new Vector2(411, 893));
            m_SprItem3.Reserve(new Vector2(10, 10));

            for (int ix = 0; ix < m_SprItemCount1.Length; ix++)
            {
                m_SprItemCount1[ix] = new SpriteObjEX();
                m_SprItemCount1[ix].Reset();
            }
            for (int ix = 0; ix < m_SprItemCount2.Length; ix++)
            {
                m_SprItemCount2[ix] = new SpriteObjEX();
                m_SprItemCount2[ix].Reset();
             }
            for (int ix = 0; ix < m_SprItemCount3.Length; ix++)
            {
                m_SprItemCount3[ix] = new SpriteObjEX();
                m_SprItemCount3[ix].Reset();
            }

            // 株・コイン
            m_SprKabu.Reset(Data().SpdGmLbKabu);
            m_SprKabu.Position = new Vector2(50F, 935F);
            for (int ix = 0; ix < m_SprKabuCount.Length; ix++)
            {
                m_SprKabuCount[ix] = new SpriteObjEX();
                m_SprKabuCount[ix].Reset();
             }
            m_SprCoin.Reset(Data().SpdGmLbCoin);
            m_SprCoin.Position = new Vector2(200F, 935F);
            for (int ix = 0; ix < m_SprCoinCount.Length; ix++)
            {
                m_SprCoinCount[ix] = new SpriteObjEX();
                m_SprCoinCount[ix].Reset();
             }

            // 
            m_SprWaiting.Visible(false);
            
            // 
            m_SprLogo.Reset(Data().SpdFont[ 56 ]);
            m_SprLogo.Position = new Vector2(320F, 370F);
            m_SprLogo.Visible = false;
            
            //
            for (int ix = 0; ix < 4; ix++) {
                // Bonus sprites are created without an image; _StateResult_ModeBattle gives them
                // digits and labels.
                m_SprBonusPoint[ix] = new SpriteObjEX();
            }

            m_SprFade.Reset(Data().TexBlack);
            // The fade fill is sized to the game's view rather than the fixed 640 × 960 used for
            // the background.
            m_SprFade.Dest = new Rectangle( 0, 0, Game().GetViewWidth(), Game().GetViewHeight() );
            m_SprFade.Visible = false;



            // 配置する
            AddChild( m_SprBatch );

            m_SprBatch.Add( m_SprBack1 );

            // マス
            m_SprBatch.Add( m_SprField1 );
            m_SprBatch.Add( m_SprField2 );

            // 石
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    // Rows are added from the top row down to row 0, and each stone's back, body
                    // and front are added together so its three layers stay next to each other in
                    // the batch.
                    m_SprBatch.Add( m_SprStoneGrid[ix][ GRID_ROW - iy - 1].back );
                    m_SprBatch.Add( m_SprStoneGrid[ix][ GRID_ROW - iy - 1] );
                    m_SprBatch.Add( m_SprStoneGrid[ix][ GRID_ROW - iy - 1].front );
                }
            }

            // ストック
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                // Stock stones follow the grid with the same back, body and front grouping, then
                // the masks that cover them.
                m_SprBatch.Add( m_SprStoneStock[ix].back );
                m_SprBatch.Add( m_SprStoneStock[ix] );
                m_SprBatch.Add( m_SprStoneStock[ix].front );
            }
            //
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                m_SprBatch.Add( m_SprStoneStockMask[ix] );
            }
            //
            for (int ix = 0; ix < NEXT_NUM; ix++)
            {
                m_SprBatch.Add( m_SprStoneNexts[ix].back );
                m_SprBatch.Add( m_SprStoneNexts[ix] );
                m_SprBatch.Add( m_SprStoneNexts[ix].front );
            }
            // ストック石
            m_SprBatch.Add( m_SprStoneStockSpl.back );
            m_SprBatch.Add( m_SprStoneStockSpl );
            m_SprBatch.Add( m_SprStoneStockSpl.front );

            // 固定石
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                m_SprBatch.Add( m_SprLockGrid[ix] );
            }


            //
            m_SprBatch.Add( m_SprStkArrw );

            // 
            m_SprBatch.Add( m_SprUpMask1 );
            m_SprBatch.Add( m_SprRightMask1 );

            // 
            m_SprBatch.Add( m_SprLeftBar );
            m_SprBatch.Add( m_SprRightBar );

            // The pause button is added only with the one-player score board; in battle mode it is
            // hidden, and that makes InterruptPause return false at once.
            if (m_SprScoreBoard != null) {
                m_SprBatch.Add( m_SprPause );
                m_SprBatch.Add( m_SprScoreBoard );
            }
            if (m_SprBattleBoard != null) {
                m_SprPause.Visible( false );
                m_SprBatch.Add( m_SprBattleBoard );
            }
            
            // カーソル
            m_SprBatch.Add( m_SprCursor );

            // ゲージ
            m_SprBatch.Add( m_SprEiyou1 );
            m_SprBatch.Add( m_SprEiyouGauge );
            m_SprBatch.Add( m_SprEiyou2 );
            //
            m_SprBatch.Add( m_SprEiyouStock );
            //
            m_SprBatch.Add( m_SprEiyou3 );

            m_SprBatch.Add( m_SprLabo );

            m_SprBatch.Add( m_SprSaisyu );

            // アイテム
            m_SprBatch.Add( m_SprItem );
            m_SprBatch.Add( m_SprItem1 );
            m_SprBatch.Add( m_SprItem1mask1 );
            m_SprBatch.Add( m_SprItem1mask2 );
            m_SprBatch.Add( m_SprItem2 );
            m_SprBatch.Add( m_SprItem3 );
            
            m_SprBatch.Add( m_SprItemCount1 );
            m_SprBatch.Add( m_SprItemCount2 );
            m_SprBatch.Add( m_SprItemCount3 );

            //
            m_SprBatch.Add( m_SprKabu );
            m_SprBatch.Add( m_SprKabuCount );
            m_SprBatch.Add( m_SprCoin );
            m_SprBatch.Add( m_SprCoinCount );


            // コンボ
            m_SprBatch.Add( m_SprCombo );
            m_SprBatch.Add( m_SprComboCnt );

            // 
            m_SprBatch.Add( m_SprAddScore );

            for (int ix = 0; ix < m_SprHideLineYOKO.Length; ix++)
            {
                m_SprBatch.Add( m_SprHideLineYOKO[ix] );
            }
            for (int ix = 0; ix < m_SprHideLineTATE.Length; ix++)
            {
                m_SprBatch.Add( m_SprHideLineTATE[ix] );
            }
            for (int ix = 0; ix < m_SprHideLineNANAME1.Length; ix++)
            {
                m_SprBatch.Add( m_SprHideLineNANAME1[ix] );
            }
            for (int ix = 0; ix < m_SprHideLineNANAME2.Length; ix++)
            {
                m_SprBatch.Add( m_SprHideLineNANAME2[ix] );
            }

            // エフェクト
            m_SprBatch.Add( m_SprEffect );


            // 
            m_SprBatch.Add( m_SprFade );
                        
            //
            m_SprBatch.Add( m_SprWaiting );
            
            // 
            m_SprBatch.Add( m_SprLogo );
            
            //
            m_SprBatch.Add( m_SprLogoSub1 );
            m_SprBatch.Add( m_SprLogoSub2 );
            
            // 
            m_SprBatch.Add( m_SprBonusPoint );
            
            // 対戦モード用UI
            if (GameMode() == CalterexTypes.GAMEMODE_BATTLE) {
                // Battle-only UI: the names of both players, shown in the header of the layout.
                m_UIBattle = PSMUIView( Game().GetLayout() );

                m_UIBtlNameOwn = PSMUITextView( m_UIBattle, LocalScreen.Rect(this, 20F, 40F, 200F, 40F) );
                m_UIBtlNameOwn.Text                = SaveData().GetUsername();
                m_UIBtlNameOwn.TextColor           = new Sce.PlayStation.HighLevel.UI.UIColor(0f,0f,0f,1f);
                m_UIBtlNameOwn.Font.Size           = LocalScreen.FontSize(this, 12);
                m_UIBtlNameOwn.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
                m_UIBtlNameOwn.VerticalAlignment   = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Middle;

                m_UIBtlNameOpp = PSMUITextView( m_UIBattle, LocalScreen.Rect(this, 315F, 40F, 200F, 40F) );
                // The opponent's name comes from the current match data.
                m_UIBtlNameOpp.Text                = Match().opponent.name;
                m_UIBtlNameOpp.TextColor           = new Sce.PlayStation.HighLevel.UI.UIColor(0f,0f,0f,1f);
                m_UIBtlNameOpp.Font.Size           = LocalScreen.FontSize(this, 12);
                m_UIBtlNameOpp.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
                m_UIBtlNameOpp.VerticalAlignment   = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Middle;
            }


            // ジェスチャー判定インスタンス生成
            m_touchGesture = new TouchGesture();
        }


        /// <summary>
        /// Stone sprite with separate back and front capsule layers that UpdateCapsule keeps on the
        /// body's position. stone is -1 for empty or the colour index. amount is a queue slot's
        /// slide progress from 0 to 100, where 100 means the stone has arrived.
        /// </summary>
        private class StoneSprite : SpriteObjEX
        {
            public int stone;
            public int amount;
            public SpriteObjEX back = new SpriteObjEX();
            public SpriteObjEX front = new SpriteObjEX();
        }
        
        /// <summary>
        /// One-player header showing high score, score, average and level digits over a background.
        /// OnAdd hands all of its sprites to the batch it is added to.
        /// </summary>
        private class ScoreBoard : SpriteBatch.ITask
        {
            public SpriteObjEX   back;
            public SpriteObjEX[] hiScore;
            public SpriteObjEX[] score;
            public SpriteObjEX[] avgScore;
            public SpriteObjEX[] level;
            
            public ScoreBoard()
            {
                back = new SpriteObjEX();
                // Seven digit sprites per number, matching the seven digits allowed by AddScore's
                // cap of 9,999,999; the level gets three.
                hiScore = new SpriteObjEX[7];
                score = new SpriteObjEX[7];
                avgScore = new SpriteObjEX[7];
                for (int ix = 0; ix < 7; ix++)
                {
                    hiScore[ix] = new SpriteObjEX();
                    score[ix] = new SpriteObjEX();
                    avgScore[ix] = new SpriteObjEX();
                }
                level = new SpriteObjEX[3];
                for (int ix = 0; ix < 3; ix++)
                {
                    level[ix] = new SpriteObjEX();
                }
            }
            
            /// <summary>
            /// Reaches the shared data through SceneGame.me, so it only works after a SceneGame has
            /// been constructed.
            /// </summary>
            public void Reset()
            {
                back.Reset(SceneGame.me.Data().SpdGmBGs1[1]);
                back.Origin = new Vector2(0F, 0F);
                
                for (int ix = 0; ix < 7; ix++)
                {
                    hiScore[ix].Reset( SceneGame.me.Data().SpdNums5[0]);
                    score[ix].Reset( SceneGame.me.Data().SpdNums3[0]);
                    avgScore[ix].Reset( SceneGame.me.Data().SpdNums5[0]);
                }
                for (int ix = 0; ix < 3; ix++)
                {
                    level[ix].Reset( SceneGame.me.Data().SpdNums3[0]);
                    level[ix].Origin = new Vector2(0F, 0F);
                }
            }
            
            /// <summary>
            /// Adds the background first, then each digit array, so the digits follow the
            /// background in the batch.
            /// </summary>
            public bool OnAdd( SpriteBatch b )
            {
                b.Add( back );
                b.Add( hiScore );
                b.Add( score );
                b.Add( avgScore );
                b.Add( level );
                return true;
            }

            /// <summary>
            /// Removal needs no extra work and simply reports success.
            /// </summary>
            public bool OnRemove( SpriteBatch b )
            {
                return true;
            }
        }

        /// <summary>
        /// Battle header with two score gauges, a two-digit round clock, and the opponent's avatar
        /// with a breathing animation.
        /// </summary>
        private class BattleBoard : SpriteBatch.ITask
        {
            public SpriteObjEX back2;

            public SpriteObjEX gauge1;
            public SpriteObjEX gauge2;
            public SpriteObjEX[] time;

            public SpriteObjEX kabu;
            public SpriteObjEX schale;
            
            public int anim;
            
            public BattleBoard()
            {
                back2 = new SpriteObjEX();

                gauge1 = new SpriteObjEX();
                gauge2 = new SpriteObjEX();
                time = new SpriteObjEX[2];
                time[0] = new SpriteObjEX();
                time[1] = new SpriteObjEX();

                kabu = new SpriteObjEX();
                schale = new SpriteObjEX();
            }
            
            public void Reset()
            {
                back2.Reset(SceneGame.me.Data().SpdGmBGs1[3]);
                back2.Origin = new Vector2(0F, 0F);
                back2.Position = new Vector2(50F, 7F);
                
                gauge1.Reset(SceneGame.me.Data().SpdGmBattle[1]);
                gauge1.Origin = new Vector2(0F, 0F);
                gauge1.Position = new Vector2(55.5F, 17F);
                gauge1.Color.ARGB(255, 229, 81, 92);
                gauge2.Reset(SceneGame.me.Data().SpdGmBattle[2]);
                // Origin x 426 with position 481 anchors gauge2 at its right end, so raising its X
                // scale grows it leftward, while gauge1 grows rightward from 55.5.
                gauge2.Origin = new Vector2(426F, 0F);
                gauge2.Position = new Vector2(481F, 17F);
                gauge2.Color.ARGB(255, 69, 169, 255);
                
                // The avatar image comes from the opponent's labo data. Origin (64, 128) is the
                // point the vertical scaling in Animation pivots around.
                kabu.Reset(SceneGame.me.Data().LaboOpp.GetAvatarKabu());
                kabu.Position = new Vector2(570F, 80F);
                kabu.Origin = new Vector2(64F, 128F);
                kabu.Scale = new Vector2(0.8f,0.8f);
                schale.Reset(SceneGame.me.Data().SpdLbSchale);
                schale.Position = new Vector2(570F, 75F);
                schale.Scale = new Vector2(0.8f,0.8f);
            }
            
            public bool OnAdd( SpriteBatch b )
            {
                b.Add( back2 );
                b.Add( gauge1 );
                b.Add( gauge2 );
                b.Add( time );
                b.Add( schale );
                b.Add( kabu );
                
                return true;
            }

            public bool OnRemove( SpriteBatch b )
            {
                return true;
            }
            
            /// <summary>
            /// Scales each gauge to score / 2000, clamped to 0..1. An own score of 500 gives a
            /// width of 0.25; the opponent's gauge gets an extra 1.01 factor before clamping.
            /// </summary>
            public void RoundStart(int round, int ownscore, int oppscore)
            {
                gauge1.Scale = new Vector2(SceneGame.me.Clamp(ownscore / 2000F * 1F, 0F, 1F), gauge1.Scale.Y);
                gauge2.Scale = new Vector2(SceneGame.me.Clamp(oppscore / 2000F * 1.01F, 0F, 1F), gauge2.Scale.Y);
            }
            
            /// <summary>
            /// Redraws the clock only while the background is visible, so after Hide the digits
            /// stay hidden.
            /// </summary>
            public void Time(int milliseconds)
            {
                if (back2.Visible) {
                    // Dividing by OPEN_BAR_TIME (1000) turns milliseconds into whole seconds:
                    // 29,500 ms shows 29.
                    SceneGame.me.BuildScoreSpriteCENTER(230, 52, time, 2, milliseconds / OPEN_BAR_TIME, SceneGame.me.Data().SpdNums2, 0, 1F);
                }
            }
            
            /// <summary>
            /// Advances a 3-second breathing cycle by the elapsed milliseconds, wrapping to 0 at
            /// 3000 and clamping negative values to 0.
            /// </summary>
            public void Animation( int elapsedtime )
            {
                anim += elapsedtime;
                if (anim >= 3000F) anim = 0;
                if (anim < 0)      anim = 0;
                float amount = anim / 3000F;
                // One sine cycle per 3 seconds. At 750 ms the amount is 0.25 and sin(90°) = 1, so
                // the Y scale peaks at 0.88; at 2250 ms it bottoms at 0.72. The X scale is left at
                // 0.8.
                float amount2 = Sce.PlayStation.Core.FMath.Sin(Sce.PlayStation.Core.FMath.Radians(360F * amount)) * 0.08F;
                kabu.Scale = new Vector2(
                    kabu.Scale.X,
                    0.8F + amount2
                );
            }
            
            /// <summary>
            /// Hides every part; StateBattleWait calls this before showing the waiting image.
            /// </summary>
            public void Hide() {
                back2.Visible = false;
                gauge1.Visible = false;
                gauge2.Visible = false;
                time[0].Visible = false;
                time[1].Visible = false;
                kabu.Visible = false;
                schale.Visible = false;
            }
        }

        //------------------------------------------------------
        // 更新系
        // 


        object g = null;

        /// <summary>
        /// シーン終了
        /// </summary>
        public override void Destroy()
        {
            // シーンから配置を解除しておく（SpriteBatchは再使用しないのでdepose）
            RemoveChild( m_SprBatch, true );
            m_SprBatch.Clear();
            m_SprBatch = null;


            // インスタンスが不要になった場合は、nullで開放しておく事
            // メンバで保持しているリソースの解放処理をここに書いておく

            // マス目開放
            m_GridStone = null;

            // ストック開放
            m_StockStone = null;

            // 
            m_ConditionMarker = null;

            // 
            m_HideLineMarker = null;

            // エフェクト開放
            m_EffectWork = null;
            m_EffectAnmCnt = null;
            m_EffectValue1 = null;
            m_EffectValue2 = null;
            m_EffectValue3 = null;


            //---------------
            // SpriteObjEX解放
            m_SprBatch = null;

            m_SprBack1 = null;

            m_SprField1 = null;
            m_SprField2 = null;
            m_SprUpMask1 = null;
            m_SprRightMask1 = null;
            m_SprLeftBar = null;
            m_SprRightBar = null;

            m_SprPause = null;

            m_SprStkArrw = null;

            m_SprScoreBoard = null;
            m_SprBattleBoard = null;

            m_SprCombo = null;
            m_SprComboCnt = null;

            m_SprAddScore = null;

            m_SprStoneGrid = null;
            m_SprStoneStock = null;
            m_SprStoneStockMask = null;
            m_SprStoneNexts = null;
            m_SprStoneStockSpl = null;
            m_SprStoneNextSpl = null;

            m_SprLockGrid = null;

            m_SprCursor = null;

            m_SprEffect = null;

            m_SprHideLineYOKO = null;
            m_SprHideLineTATE = null;
            m_SprHideLineNANAME1 = null;
            m_SprHideLineNANAME2 = null;

            //
            m_SprEiyou1 = null;
            m_SprEiyou2 = null;
            m_SprEiyou3 = null;
            m_SprEiyouGauge = null;

            //
            m_SprEiyouStock = null;

            //
            m_SprLabo = null;

            //
            m_SprSaisyu = null;

            //
            m_SprItem = null;

            m_SprItem1 = null;
            m_SprItem1mask1 = null;
            m_SprItem1mask2 = null;
            m_SprItem2 = null;
            m_SprItem3 = null;

            m_SprItemCount1 = null;
            m_SprItemCount2 = null;
            m_SprItemCount3 = null;

            m_SprWaiting = null;

            m_SprKabu = null;
            m_SprKabuCount = null;
            m_SprCoin = null;
            m_SprCoinCount = null;

            m_SprLogo = null;
            m_SprLogoSub1 = null;
            m_SprLogoSub2 = null;

            m_SprBonusPoint = null;

            m_SprFade = null;


            //
            if (GameMode() == CalterexTypes.GAMEMODE_BATTLE) {
                // The battle UI exists only in battle mode, so its removal and disposal use the
                // same mode test as its creation.
                Main().GetLayout().RemoveChild( m_UIBattle );
                m_UIBattle.Dispose();
                m_UIBattle = null;
                m_UIBtlNameOwn = null;
                m_UIBtlNameOpp = null;
            }

            //
            datarelease();
        }

        /// <summary>
        /// シーン更新
        /// </summary>
        /// <param name="elapsedTime">前回のUpdate呼び出しからの経過時間（ms）</param>
        public override void Update(int elapsedtime)
        {
            // ジェスチャー判定用インスタンス更新処理
            m_touchGesture.Update( TouchPos(), !IsTouchFree() );

            // ポーズボタン
            if (InterruptPause(g))
                return;

            // ゲームオーバー判定
            if ( CheckGameOver(elapsedtime) ) {
                // CheckGameOver runs before the state dispatch, so the game-over state starts on
                // the same frame. It can only return true in STATE_UPDATE, so a push or chain
                // already in progress finishes first.
                ChangeState(STATE_GAMEOVER);
            }
            
            // 処理状態
            switch (m_State)
            {
            case STATE_STARTUP:
                StateStartup(elapsedtime);
                break;
            case STATE_UPDATE:
                StateUpdate(elapsedtime);
                break;
            case STATE_SPLMISS:
                StateSuppleMiss(elapsedtime);
                break;
            case STATE_SUPPLE:
                StateSupple(elapsedtime);
                break;
            case STATE_CHKMRK:
                StateCheckMarker(elapsedtime);
                break;
            case STATE_STNDEL:
                StateStoneDelete(elapsedtime);
                break;
            case STATE_GAMEOVER:
                StateGameOver(g, elapsedtime);
                break;
            case STATE_BATTLEWAIT:
                StateBattleWait(g, elapsedtime);
                break;
            case STATE_RESULT:
                StateResult(g, elapsedtime);
                break;
            case STATE_FALLSTONE:
                StateFallStone(g, elapsedtime);
                break;
            case STATE_FALLSTONEFULL:
                StateFallStoneFull(g, elapsedtime);
                break;
            case STATE_CONTINUE:
                StateContinue(g, elapsedtime);
                break;
            case STATE_CONNECTING:
                StateConnecting(g, elapsedtime);
                break;
            case STATE_ERROR:
                StateError(g, elapsedtime);
                break;
            case STATE_ERRORRETRY:
                StateErrorRetry(g, elapsedtime);
                break;
            default:
                // Any unknown state value throws.
                throw new System.Exception("illegal gamemode state");
            }
            

            // 制限時間
            UpdateOpenBar(elapsedtime);

            // 時間で出てくるやつ
            UpdateTimeSupple(elapsedtime);

            //
            UpdateCapsule();

            // 数値系
            UpdateScore(elapsedtime);
            // These visual and bookkeeping updates run every frame after the state handler, in
            // every state. They are skipped only on frames where InterruptPause returned true.
            UpdateBanmen();
            UpdateEffect();

            //
            UpdateLevel();
            UpdateRensa();
            UpdateHideLineSprite();

            //
            UpdateItem();
            UpdatePickbox();

            //
            UpdateLabo(elapsedtime);

            //
            if (m_State == STATE_UPDATE || m_State == STATE_SPLMISS || m_State == STATE_SUPPLE || m_State == STATE_CHKMRK ||
                m_State == STATE_STNDEL || m_State == STATE_FALLSTONE || m_State == STATE_FALLSTONEFULL) {
                // The cursor moves by the integer part of GamePad.Util.AnalogRightTrigger().Y and
                // is clamped to columns 0..6. It only moves in the play states listed here, not
                // during startup, game over or dialogs, and its sprite takes the x of that
                // column's stock mask.
                m_Cursor = Clamp(m_Cursor - (int)GamePad.Util.AnalogRightTrigger().Y, 0, GRID_CLM - 1);
                float px = m_SprStoneStockMask[ m_Cursor ].Position.X;
                float py = m_SprCursor.Position.Y;
                m_SprCursor.Position = new Vector2( px, py );
            }
        }

        //------------------------------------------------------
        // メソッド
        // 

        private void dataload()
        {
            // Textures go into the shared Data() object and are wired into its SpriteData entries,
            // so this must run before any sprite Reset in Initialize.
            Data().TexGmBGs1[0] = TextureLoader.Load(null, Game(), "bg0001.png");
            Data().SpdGmBGs1[0].tex = Data().TexGmBGs1[0];

            Data().TexGmField[0] = TextureLoader.Load(null, Game(), "bg0010.png");
            Data().TexGmField[1] = TextureLoader.Load(null, Game(), "bg0011.png");
            Data().SpdGmField1.tex = Data().TexGmField[0];
            Data().SpdGmField2.tex = Data().TexGmField[1];

            Data().TexGmEffect1 = TextureLoader.Load(null, Game(), "effects01.png");

            Data().TexGmLock = TextureLoader.Load(null, Game(), "lock00.png");
            Data().SpdGmLock.tex = Data().TexGmLock;

            //
            Data().TexGmCapsule[0] = TextureLoader.Load(null, Game(), "ball01.png");
            Data().TexGmCapsule[1] = TextureLoader.Load(null, Game(), "ball02.png");
            Data().SpdGmCapsule1[0].tex = Data().TexGmCapsule[0];
            Data().SpdGmCapsule1[1].tex = Data().TexGmCapsule[0];
            Data().SpdGmCapsule1[2].tex = Data().TexGmCapsule[0];
            Data().SpdGmCapsule1[3].tex = Data().TexGmCapsule[0];
            // Capsule animation frame 4 is set to null; StoneSpriteAnimation checks for that and
            // clears the capsule layers on its last frame, leaving only the stone body.
            Data().SpdGmCapsule1[4] = null;
            Data().SpdGmCapsule2[0].tex = Data().TexGmCapsule[1];
            Data().SpdGmCapsule2[1].tex = Data().TexGmCapsule[1];
            Data().SpdGmCapsule2[2].tex = Data().TexGmCapsule[1];
            Data().SpdGmCapsule2[3].tex = Data().TexGmCapsule[1];
            Data().SpdGmCapsule2[4] = null;
            Data().TexGmCapsuleMask = TextureLoader.Load(null, Game(), "ballmask.png");
            Data().SpdGmCapsuleMask.tex = Data().TexGmCapsuleMask;

            //
            Data().TexGmCursor = TextureLoader.Load(null, Game(), "cursor.png");
            // The cursor SpriteData is created here rather than reusing an entry, which is why
            // datarelease sets the entry itself to null.
            Data().SpdGmCursor = new SpriteData(Data().TexGmCursor);

            Data().SpdGmEffect[0].tex = Data().TexGmEffect1;
            Data().SpdGmEffect[1].tex = Data().TexGmEffect1;
            Data().SpdGmEffect[2].tex = Data().TexGmEffect1;
            Data().SpdGmEffect[3].tex = Data().TexGmEffect1;
        }

        private void datarelease()
        {
            // Mirrors dataload: each texture is unloaded, then its field and the SpriteData
            // references to it are set to null.
            TextureLoader.Unload(null, Data().TexGmBGs1[0]);
            Data().TexGmBGs1[0] = null;
            Data().SpdGmBGs1[0].tex = Data().TexGmBGs1[0];

            TextureLoader.Unload(null, Data().TexGmField[0]);
            Data().TexGmField[0] = null;
            TextureLoader.Unload(null, Data().TexGmField[1]);
            Data().TexGmField[1] = null;
            Data().SpdGmField1.tex = Data().TexGmField[0];
            Data().SpdGmField2.tex = Data().TexGmField[1];
            
            TextureLoader.Unload(null, Data().TexGmEffect1);
            Data().TexGmEffect1 = null;

            TextureLoader.Unload(null, Data().TexGmLock);
            Data().TexGmLock = null;
            Data().SpdGmLock.tex = Data().TexGmLock;

            TextureLoader.Unload(null, Data().TexGmCapsule[0]);
            Data().TexGmCapsule[0] = null;
            TextureLoader.Unload(null, Data().TexGmCapsule[1]);
            Data().TexGmCapsule[1] = null;
            Data().SpdGmCapsule1[0].tex = Data().TexGmCapsule[0];
            Data().SpdGmCapsule1[1].tex = Data().TexGmCapsule[0];
            Data().SpdGmCapsule1[2].tex = Data().TexGmCapsule[0];
            Data().SpdGmCapsule1[3].tex = Data().TexGmCapsule[0];
            Data().SpdGmCapsule1[4] = null;
            Data().SpdGmCapsule2[0].tex = Data().TexGmCapsule[1];
            Data().SpdGmCapsule2[1].tex = Data().TexGmCapsule[1];
            Data().SpdGmCapsule2[2].tex = Data().TexGmCapsule[1];
            Data().SpdGmCapsule2[3].tex = Data().TexGmCapsule[1];
            Data().SpdGmCapsule2[4] = null;
            TextureLoader.Unload(null, Data().TexGmCapsuleMask);
            Data().TexGmCapsuleMask = null;
            Data().SpdGmCapsuleMask.tex = Data().TexGmCapsuleMask;
            
            TextureLoader.Unload(null, Data().TexGmCursor);
            Data().TexGmCursor = null;
            // The cursor SpriteData was created by dataload, so the whole entry is dropped rather
            // than only its texture.
            Data().SpdGmCursor = null;
            
            Data().SpdGmEffect[0].tex = Data().TexGmEffect1;
            Data().SpdGmEffect[1].tex = Data().TexGmEffect1;
            Data().SpdGmEffect[2].tex = Data().TexGmEffect1;
            Data().SpdGmEffect[3].tex = Data().TexGmEffect1;
        }

        //
        private bool InterruptPause(object g)
        {
            // Battle mode hides the pause button in Initialize, so pausing is possible only in
            // one-player mode.
            if (!m_SprPause.Visible())
                return false;
            
            // 一時停止画面に遷移する
            if ( m_IsPause == false )
            {
                // ゲーム状態のみ
                if ( m_State != STATE_UPDATE )
                    return false;
            
                // ポーズボタン
                m_SprPause.Update( this );
                // The button only reacts in STATE_UPDATE, so a pause cannot start in the middle of
                // a push, a chain or a dialog.
                if ( m_SprPause.EvtRelease() )
                {
                    Sound().PlaySe(CalterexTypes.Se.se_button_ok);
                    
                    // ポーズ画面を呼び出す
                    SceneManager().CallScene( g, CalterexTypes.SCENE_PAUSE );
                    m_IsPause = true;
                }
            }
            else
            {
                // While paused, the pause sub-scene is polled each frame for a resume or back
                // touch.
                ScenePause scene_Pause = SceneManager().SubScene( CalterexTypes.SCENE_PAUSE ) as ScenePause;
                if (scene_Pause != null)
                {
                    if ( scene_Pause.IsTouchResume() )
                    {
                        // Returning true after resuming skips the rest of this frame, so the touch
                        // that closed the menu is not also read as a slash.
                        SceneManager().ExitScene( g, CalterexTypes.SCENE_PAUSE );	// 再開
                        m_IsPause = false;
                        
                        // 1フレーム飛ばす
                        return true;
                    }
                    if ( scene_Pause.IsTouchBack() )
                    {
                        // Back means giving up: the score is saved and uploaded as if the game had
                        // ended normally.
                        SceneManager().ExitScene( g, CalterexTypes.SCENE_PAUSE );	// ポーズメニューを終了
                        
                        //
                        SaveScore();

                        //
                        resultNext = RESULT_NEXT_GIVEUP;

                        // With resultNext GIVEUP, a successful upload opens the mode scene and a
                        // failed one shows the plain error dialog, with no retry offered.
                        ChangeState(STATE_CONNECTING);

                        m_IsPause = false;

                        // The board is darkened to the same 192 alpha that game over fades to.
                        m_SprFade.Color.A(192);
                        m_SprFade.Visible = true;

                        return true;
                    }
                }
            }
            // While paused this returns true and Update skips all game logic; the touch gesture
            // tracker has already been updated by then.
            return m_IsPause;
        }

        /// <summary>
        /// Counts the battle clock down, floored at 0, on every frame outside startup, including
        /// during chains and dialogs. It reports game over only in STATE_UPDATE: when rows 0 to 6
        /// of every column are filled, or in battle mode when the clock has reached 0.
        /// </summary>
        private bool CheckGameOver(int elapsedtime) {
            if (GameMode() == CalterexTypes.GAMEMODE_BATTLE && m_State != STATE_STARTUP) {
                m_BattleTimelimit -= elapsedtime;
                if (m_BattleTimelimit <= 0) {
                    m_BattleTimelimit = 0;
                }
            }
            if (m_State != STATE_UPDATE) {
                return false;
            }
            if (IsFullStoneParam()) {
                return true;
            }
            if (GameMode() == CalterexTypes.GAMEMODE_BATTLE) {
                if (m_BattleTimelimit <= 0) {
                    return true;
                }
            }
            return false;
        }

        //
        private void UpdateOpenBar(int elapsedtime) {
            // Nothing to do once the swing has finished or before it starts.
            if (m_openBarCnt <= 0) {
                return;
            }
            
            m_openBarCnt = System.Math.Max(0, m_openBarCnt - elapsedtime);

            // sin(π × remaining / 1000) is 0 at the start, 1 with 500 ms left and 0 again at the
            // end, so each bar swings out to 90° and back over one second, the two in opposite
            // directions.
            float amount = Sce.PlayStation.Core.FMath.Sin( Sce.PlayStation.Core.FMath.PI * m_openBarCnt / 1000F );
            m_SprLeftBar.Angle = -amount * Sce.PlayStation.Core.FMath.Radians(90);
            m_SprRightBar.Angle = amount * Sce.PlayStation.Core.FMath.Radians(90);
        }

        // ネクスト
        private void UpdateTimeSupple(int elapsedtime)
        {
            // The stock interval in milliseconds comes from the level table for the current level.
            LevelParameter param      = Data().GmLevelTable.GetLevelParameter(m_Level);
            int stocktime             = param.GetStockTime();
            int increment             = elapsedtime;

            // コンティニュー直後のレベルでは猶予を加える
            if (isContinue && isContinueLevel == m_Level) {
                // Right after a continue, the level reached at that moment gets OPEN_BAR_TIME
                // (1000 ms) more per stone until the next level-up.
                stocktime += OPEN_BAR_TIME;
            }
            
            // item
            if (m_Item1Timer > 0 || m_ItemBlank > 0) increment = 0;
            
            //
            if (m_State == STATE_UPDATE)
            {
                // 時間計算
                m_timeSuppleTimer += increment;
                
                // When the interval has passed and slot 14 is free, a new stone enters and the
                // interval is subtracted, so any overshoot carries over. If slot 14 is occupied
                // and no queue stone is still sliding, the queue is treated as full and the state
                // switches to FALLSTONE. Otherwise the timer keeps its value and the check repeats
                // next frame.
                if (m_timeSuppleTimer >= stocktime)
                {
                    if (PushNextStone())
                    {
                        m_timeSuppleTimer -= stocktime;
                    }
                    else if(!CheckPushingNextStone())
                    {
                        //
                        ChangeState(STATE_FALLSTONE);
                    }
                }
            }

            // Slide animation for every occupied queue slot, followed by a hop to the slot ahead
            // when that slot is free.
            for (int ix = 0; ix < NEXT_NUM; ix++) {
                if (m_SprStoneNexts[ix].stone == -1) {
                    continue;
                }

                // Each frame adds 50 to amount, so a stone needs two frames to reach its slot.
                if (m_SprStoneNexts[ix].amount < 100) {
                    m_SprStoneNexts[ix].amount = System.Math.Min(100, m_SprStoneNexts[ix].amount + 50);
                    // Slot 7 is the corner between the right column of slots (0 to 7, x 593) and
                    // the top row (8 to 14, y 140). Its half-way frame is offset 40 left and 35 up
                    // instead of interpolated, cutting the corner.
                    if (ix == 7) {
                        if (m_SprStoneNexts[ix].amount <= 50) {
                            m_SprStoneNexts[ix].Position = new Vector2( NEXT_POSITIONS[ix].X - 40F, NEXT_POSITIONS[ix].Y - 35F );
                        } else {
                            m_SprStoneNexts[ix].Position = new Vector2( NEXT_POSITIONS[ix].X, NEXT_POSITIONS[ix].Y );
                        }
                    } else {
                        // Interpolates from the next slot's position toward this slot's. At amount
                        // 50 a stone entering slot 3 is drawn at y = 474 + (402 − 474) × 0.5 =
                        // 438. Slot 14 reads NEXT_POSITIONS[15], the entry point left of the
                        // field, which is why that array has 16 entries.
                        Vector2 v = new Vector2( NEXT_POSITIONS[ix + 1].X - NEXT_POSITIONS[ix].X, NEXT_POSITIONS[ix + 1].Y - NEXT_POSITIONS[ix].Y );
                        float dx = NEXT_POSITIONS[ix].X + v.X * (100 - m_SprStoneNexts[ix].amount) / 100F;
                        float dy = NEXT_POSITIONS[ix].Y + v.Y * (100 - m_SprStoneNexts[ix].amount) / 100F;
                        m_SprStoneNexts[ix].Position = new Vector2( dx, dy );
                    }

                    // Alpha is 0.5 + (1 − sin(π × amount / 100)) × 0.5: 0.5 at amount 50 and back
                    // to about 1 at 100, so the stone dims in the middle of its slide.
                    m_SprStoneNexts[ix].Color.A( 0.5f + ( 1f - (float)System.Math.Sin( 3.1415927F * m_SprStoneNexts[ix].amount/100F ) ) * 0.5f );
                    m_SprStoneNexts[ix].Angle -= 30F;
                }

                //
                if (m_SprStoneNexts[ix].amount >= 100 && ix != 0 && m_SprStoneNexts[ix - 1].stone == -1)
                {
                    // 移動する
                    m_SprStoneNexts[ix - 1].stone = m_SprStoneNexts[ix].stone;
                    // A stone hops one slot forward as soon as it has arrived and the slot ahead
                    // is empty. The ascending loop has already passed ix − 1, so the moved stone
                    // starts sliding on the next frame.
                    m_SprStoneNexts[ix - 1].amount = 0;
                    m_SprStoneNexts[ix - 1].Position = m_SprStoneNexts[ix].Position;
                    m_SprStoneNexts[ix - 1].Visible = true;
                    
                    m_SprStoneNexts[ix].stone = -1;
                    m_SprStoneNexts[ix].amount = 0;
                    m_SprStoneNexts[ix].Visible = false;
                    
                    // The moved stone takes its image in the new slot and keeps the old slot's
                    // position and angle, so it continues from where it was drawn. The emptied
                    // slot goes back to full alpha and zero angle.
                    StoneSpriteAttach(m_SprStoneNexts[ix - 1], m_SprStoneNexts[ix - 1].stone);
                    m_SprStoneNexts[ix - 1].Position = m_SprStoneNexts[ix].Position;
                    m_SprStoneNexts[ix - 1].Angle = m_SprStoneNexts[ix].Angle;
                    
                    m_SprStoneNexts[ix].Color.A(1F);
                    m_SprStoneNexts[ix].Angle = 0F;
                }
            }
        }

        // level
        private void StartupScore()
        {
            // Draws the header digits that do not change during play. The level shown is m_Level +
            // 1, so level 0 reads as 1.
            if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                BuildScoreSpriteRIGHT(295,  10, m_SprScoreBoard.hiScore, 7, SaveData().GetHiScore(), Data().SpdNums5, 0);
                BuildScoreSpriteRIGHT(520,  10, m_SprScoreBoard.avgScore,7, SaveData().GetAverageScore(), Data().SpdNums5, 0);
                BuildScoreSpriteRIGHT(555,  56, m_SprScoreBoard.level, 3, m_Level+1, Data().SpdNums3, 0);
            } else {
                m_SprBattleBoard.RoundStart( m_BattleRound, m_BattleScoreOwn, m_BattleScoreOpp );
                m_SprBattleBoard.Time( m_BattleTimelimit );
            }
            
            // item
            m_ItemFlush = true;
            
            // Counter digits are placed 40 pixels right of their icons.
            BuildScoreSpriteLEFT((int)(m_SprKabu.Position.X + 40),  920, m_SprKabuCount, 2, SaveData().GetContinueKabu(), Data().SpdNums4, 0);
            // Coins are capped at 999 to fit the three digit sprites.
            int coin = SaveData().GetCoin(); if (999 <= coin) coin = 999;
            BuildScoreSpriteLEFT((int)(m_SprCoin.Position.X + 40),  920, m_SprCoinCount, 3,coin, Data().SpdNums4, 0);
        }
        
        //
        private void UpdateScore(int elapsedtime)
        {
            // Only one-player mode shows a score; battle mode updates its clock and avatar
            // instead. Both modes redraw the gauge every frame.
            if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                if ( m_DispScore != m_Score )
                {
                    if (!Sound().IsPlaySe(CalterexTypes.Se.se_countup)) {
                        Sound().PlaySe(CalterexTypes.Se.se_countup);
                    }
                    
                    // The step only grows while counting. With 5,000 still to show it becomes at
                    // least 123 per frame, and it stays at 123 after the gap falls below 1,000,
                    // until the display reaches the score and the step resets to 0.
                    int amount = System.Math.Abs( m_DispScore - m_Score );
                    
                    if (amount > 100000) {
                        m_AddScore = System.Math.Max( m_AddScore, 12345 );
                    } else if (amount > 10000) {
                        m_AddScore = System.Math.Max( m_AddScore, 1234 );
                    } else if (amount > 1000) {
                        m_AddScore = System.Math.Max( m_AddScore, 123 );
                    } else {
                        m_AddScore = System.Math.Max( m_AddScore, 12 );
                    }

                    m_DispScore += m_AddScore;
                            
                    // An overshoot is clamped to the real score, which also ends the count-up.
                    if ( m_DispScore > m_Score ) {
                        m_DispScore = m_Score;
                        m_AddScore = 0;
                    }
                }

                BuildScoreSpriteRIGHT(225,  54,  m_SprScoreBoard.score, 7, m_DispScore, Data().SpdNums3, 0);
                BuildScoreSpriteRIGHT(555,  56, m_SprScoreBoard.level, 3, m_Level+1, Data().SpdNums3, 0);

                
                // The gauge is cropped from the top to show the fill. For a 200-pixel source and
                // value 25, fRate is 0.75, iH is 150 and iSrcH is 50, so only the bottom 50 pixels
                // are drawn, and the origin Y of iSrcH keeps the bottom edge in place.
                Rectangle recSrcGr = Data().SpdGmEiyou[1].src;
                float fRate = 1F - (float)m_BattleEiyouValue / 100F;           
                int iY = (int)recSrcGr.Y;
                int iH = (int)(recSrcGr.Height *  fRate);
                int iSrcH = (int)(recSrcGr.Height - iH);
                m_SprEiyouGauge.Source = new Rectangle(recSrcGr.X, (iY + iH), recSrcGr.Width, iSrcH);
                m_SprEiyouGauge.Origin = new Vector2(m_SprEiyouGauge.Origin.X, iSrcH);
                m_SprEiyouGauge.Color.ARGB(255, 160,231,198);
                
                BuildScoreSpriteRIGHT(576, 458, m_SprEiyouStock, 2, m_BattleEiyouStock, Data().SpdNums4, 0);
            } else {
                // Battle mode updates the clock and the avatar's breathing animation here every
                // frame.
                m_SprBattleBoard.Time( m_BattleTimelimit );
                m_SprBattleBoard.Animation( elapsedtime );

                Rectangle recSrcGr = Data().SpdGmEiyou[1].src;
                float fRate = 1F - (float)m_BattleEiyouValue / 100F;           
                int iY = (int)recSrcGr.Y;
                int iH = (int)(recSrcGr.Height *  fRate);
                int iSrcH = (int)(recSrcGr.Height - iH);
                m_SprEiyouGauge.Source = new Rectangle(recSrcGr.X, (iY + iH), recSrcGr.Width, iSrcH);
                m_SprEiyouGauge.Origin = new Vector2(m_SprEiyouGauge.Origin.X, iSrcH);
                // Battle mode tints the gauge yellow; one-player mode uses green.
                m_SprEiyouGauge.Color.ARGB(255, 255,255,0);
                
                BuildScoreSpriteRIGHT(576, 458, m_SprEiyouStock, 2, m_BattleEiyouStock, Data().SpdNums4, 0);
            }


            // item
            if ( m_ItemFlush )
            {
                // Item, kabu and coin counters come from save data and are rebuilt only on frames
                // where m_ItemFlush was set: at startup, when an item is used, and during the
                // continue state.
                BuildScoreSpriteCENTER(492,  925, m_SprItemCount1, 2, SaveData().GetItem1(), Data().SpdNums3, 0, 0.6F);
                BuildScoreSpriteCENTER(580,  925, m_SprItemCount2, 2, SaveData().GetItem2(), Data().SpdNums3, 0, 0.6F);
                BuildScoreSpriteCENTER(404,  925, m_SprItemCount3, 2, SaveData().GetItem3(), Data().SpdNums3, 0, 0.6F );
                
                BuildScoreSpriteLEFT((int)(m_SprKabu.Position.X + 40), 920, m_SprKabuCount, 2, SaveData().GetContinueKabu(), Data().SpdNums4, 0);
                int coin = SaveData().GetCoin(); if (999 <= coin) coin = 999;
                BuildScoreSpriteLEFT((int)(m_SprCoin.Position.X + 40), 920, m_SprCoinCount, 3, coin, Data().SpdNums4, 0);

                m_ItemFlush = false;
            }
        }
        
        //
        private void FlushScore()
        {
            // Skips the count-up so the final score is shown before the result scene opens.
            if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                if ( m_DispScore != m_Score )
                {
                    m_DispScore = m_Score;
                    m_AddScore = 0;
                }
                
                BuildScoreSpriteRIGHT(225,  54,  m_SprScoreBoard.score, 7, m_DispScore, Data().SpdNums3, 0);
            }
        }
        
        //
        private int CalcScore(int del, int rensa, int conti)
        {
            // 連鎖・コンテ


            // 最初の連鎖のときは、コンテ分を加える
            int score = 0;
            // Only the first chain step of a move gets the streak bonus, 11 × (2 + 3 + ... +
            // conti). A third consecutive clearing move adds 22 + 33 = 55, and a streak of 1 adds
            // nothing.
            if ( rensa == 1 ) {
                for ( int ix = 2; ix <= conti; ix++ ) {
                    score += ix * 11;
                }
            }

            // 
            int matchpoint = HIDEMATCH; // 3段区切り
            // matchpoint starts at 3, and each stone beyond three adds 3 + its rank beyond three:
            // 4 stones give 3 + 4 = 7, and 5 stones give 3 + 4 + 5 = 12.
            for (int ix = 1; ix <= (del - HIDEMATCH); ix++)
            {
                matchpoint += HIDEMATCH + ix;
            }

            // 
            score += (10 * matchpoint) * rensa;

            // Worked total: 5 stones in the second chain step give 10 × 12 × 2 = 240. A chain
            // count of 0 gives 0, since the streak bonus also needs rensa 1.
            return score;
        }

        // 加算
        private int AddScore(int add)
        {
            // The score is capped at 9,999,999, the most the seven digit sprites can show.
            m_Score += add;

            // カンスト
            if ( m_Score > 9999999 ) {
                m_Score = 9999999;
            }
            // Returns the requested amount, not what was actually added under the cap.
            return add;
        }

        // コンボ数を元に、加算
        private int AddScore(int del, int rensa, int conti)
        {
            int add = CalcScore( del, rensa, conti );
            return AddScore(add);
        }

        //
        private bool IsSlashStone(SpriteObjEX sprite) {
            // A slash counts for a stock sprite when it started inside the sprite, or 32 pixels
            // below a point inside it. It must also end no lower than it started (start Y at least
            // end Y) and drift less than one stone width sideways.
            if (m_touchGesture.IsSlash()) {
                if (IsInSprite(sprite, (int)m_touchGesture.SlashStart().X, (int)m_touchGesture.SlashStart().Y) ||
                    IsInSprite(sprite, (int)m_touchGesture.SlashStart().X, (int)m_touchGesture.SlashStart().Y + 32)
                    )
                {
                    int moveX = (int)(m_touchGesture.SlashStart().X - m_touchGesture.SlashEnd().X);
                    int moveY = (int)(m_touchGesture.SlashStart().Y - m_touchGesture.SlashEnd().Y);

                    if ( moveY >= 0 && System.Math.Abs(moveX) < STONE_SIZE )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //
        private void UpdateBanmen()
        {
            // 
            if ( m_State == STATE_STARTUP || m_State == STATE_UPDATE ) {
                // During startup and play, more than 11 of the 15 slots filled plays the alert and
                // sets the mode to 16 − count: 12 stones give 4, 13 give 3, 14 give 2 and a full
                // queue gives 1. Fewer stones stop the alert and calm the field.
                int stoneCnt = GetNextStoneCount();
                if ( stoneCnt > 11 )
                {
                    if (!Sound().IsPlaySe(CalterexTypes.Se.se_alert)) {
                        Sound().PlaySe(CalterexTypes.Se.se_alert);
                    }
                    m_BanmenMode = (NEXT_NUM - stoneCnt) + 1;
                }
                else
                {
                    if (Sound().IsPlaySe(CalterexTypes.Se.se_alert)) {
                        Sound().StopSe(CalterexTypes.Se.se_alert);
                    }
                    m_BanmenMode = 0;
                }

                Sound().PlayBgm(CalterexTypes.Bgm.bgm_game);
            }

            // 点滅に入らない場合
            int alpha;
            // Calm mode fades the warning layer out by 12 alpha per frame and resets the blink
            // phase.
            if ( m_BanmenMode == 0 )
            {
                alpha = m_SprField2.Color.A();
                if ( alpha > 0 ) {
                    alpha = System.Math.Max( 0, alpha - 12 );
                    m_SprField2.Color.A(alpha);
                }

                m_BanmenBlink = 0;
            }
            else if ( m_BanmenMode == 1 )
            {
                // Mode 1 raises the alpha toward 255 by 12 per frame, but only when it is already
                // above 0.
                alpha = m_SprField2.Color.A();
                if ( alpha > 0 ) {
                    alpha = System.Math.Min( 255, alpha + 12 );
                    m_SprField2.Color.A(alpha);
                }

                m_BanmenBlink = 0;
            }
            else
            {
                // Mode 2 blinks at 12 alpha per frame, and modes 3 and 4 at 24 per frame, bouncing
                // between 0 and 255.
                int count = m_BanmenMode == 2 ? 12 : 24;

                // 点滅
                alpha = m_SprField2.Color.A();            
                if ( m_BanmenBlink == 0 )
                {
                    alpha += count;
                    if ( alpha >= 255 )
                    {
                        alpha = 255;
                        // During STATE_FALLSTONE the blink stays at full alpha instead of turning
                        // back down.
                        if ( m_State != STATE_FALLSTONE ) {
                            m_BanmenBlink = 1;
                        }
                    }
                }
                else
                {
                    alpha -= count;
                    if ( alpha <= 0 )
                    {
                        alpha = 0;
                        m_BanmenBlink = 0;
                    }
                }
                m_SprField2.Color.A(alpha);
            }

            // 矢印の点滅
            m_ArrowTimer --;
            // Every 20 frames all seven arrows switch together between their two images.
            if (m_ArrowTimer <= 0) {
                m_ArrowTimer = 20;
                
                int changemode = ( m_ArrowBlink == 0 )? 1 : 0;
                for (int ix = 0; ix < GRID_CLM; ix++)
                {
                    m_SprStkArrw[ix].Attach( Data().SpdGmStkArrw[ changemode ] );
                }
                m_ArrowBlink = changemode;
            }
        }

        //
        private void UpdateCapsule()
        {
            // マス目の表示
            StoneSprite sprite;
            // Keeps each stone's back and front layers on the body's position and visibility; a
            // body with no texture, or hidden, hides its layers. Only queue stones also copy the
            // angle, since only they spin.
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    sprite = m_SprStoneGrid[ix][iy];
                    if ( sprite.Texture != null && sprite.Visible ) {
                        sprite.back.Visible = true;
                        sprite.back.Position = sprite.Position;
                        sprite.front.Visible = true;
                        sprite.front.Position = sprite.Position;
                    } else {
                        sprite.back.Visible = false;
                        sprite.front.Visible = false;
                    }
                }
            }
            
            // ストックにある石
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                sprite = m_SprStoneStock[ix];
                if ( sprite.Texture != null && sprite.Visible ) {
                    sprite.back.Visible = true;
                    sprite.back.Position = sprite.Position;
                    sprite.front.Visible = true;
                    sprite.front.Position = sprite.Position;
                } else {
                    sprite.back.Visible = false;
                    sprite.front.Visible = false;
                }
            }
            
            // ネクストに現れる石
            for (int ix = 0; ix < NEXT_NUM; ix++)
            {
                sprite = m_SprStoneNexts[ix];
                if ( sprite.Texture != null && sprite.Visible ) {
                    sprite.back.Visible = true;
                    sprite.back.Position = sprite.Position;
                    sprite.back.Angle = sprite.Angle;
                    sprite.front.Visible = true;
                    sprite.front.Position = sprite.Position;
                    sprite.front.Angle = sprite.Angle;
                } else {
                    sprite.back.Visible = false;
                    sprite.front.Visible = false;
                }
            }

            // 石の次のやつ
            sprite = m_SprStoneStockSpl;
            if ( sprite.Texture != null && sprite.Visible ) {
                sprite.back.Visible = true;
                sprite.back.Position = sprite.Position;
                sprite.front.Visible = true;
                sprite.front.Position = sprite.Position;
            } else {
                sprite.back.Visible = false;
                sprite.front.Visible = false;
            }
        }

        //
        private void UpdateLevel()
        {
            // The level follows deleted stones only in one-player mode; battle levels are set per
            // round in StateStartup.
            if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                int oldLevel = m_Level;
                
                int ix, iy;

                // 消去カウント
                int nf_iTarget_idx;
                int nf_iC_OneLevelUp = 6;
                // Stones needed per level, cycling through 45, 42, 39, 36, 33, 30. For m_DelCount
                // 100: 100 > 45 leaves 55 (level 1), 55 > 42 leaves 13 (level 2), 13 ≤ 39 stops,
                // so m_Level is 2. A count exactly equal to a threshold does not level up yet.
                int[] nf_TargetMalusPerLevel = {LEVELUP_STONECNT, 42, 39, 36, 33, 30};    // 各レベルで必要な合計行数

                int level_index = 0;
                for (ix = m_DelCount, iy = 0; iy < 99; iy++)
                {
                    nf_iTarget_idx = nf_TargetMalusPerLevel[iy % nf_iC_OneLevelUp];
                    if( ix <= nf_iTarget_idx ) break;
                    ix -= nf_iTarget_idx;
                    level_index++;
                }

                m_Level = level_index;
                // The level is kept within 0..98, so the display stays within 1..99.
                m_Level = Clamp( m_Level, 0, 98 );

                // 
                if (oldLevel != m_Level) {
                    Sound().PlaySe(CalterexTypes.Se.jgl_levelup);
                    // Each level change plays the jingle, adds (level + 1) × 500 (1,500 on
                    // reaching level 2) and allows one more item.
                    AddScore( (m_Level + 1) * 500 );
                    m_ItemUse = false;
                }
            }
        }

        //
        private void StartupStoneParam() {
            // ネクスト初期化
            if (!isContinue) {
                // A new game empties the stock and the whole queue. A continue keeps the stock and
                // queue slots 0 to 7 and empties only slots 8 to 14.
                for (int ix = 0; ix < GRID_CLM; ix++)
                {
                    m_StockStone[ix] = -1;
                }
                for (int ix = 0; ix < NEXT_NUM; ix++)
                {
                    m_SprStoneNexts[ix].stone = -1;
                }
            } else {
                for (int ix = NEXT_NUM - 7; ix < NEXT_NUM; ix++)
                {
                    m_SprStoneNexts[ix].stone = -1;
                }
            }
        }

        /// <summary>
        /// Scans the queue from the back and returns the colour of the (offset + 1)-th occupied
        /// slot: offset 0 gives the newest stone, 1 the one before it, and -1 comes back when fewer
        /// stones are queued.
        /// </summary>
        private int GetLastNextStone( int offset ) {
            for (int ix = NEXT_NUM - 1; ix >= 0; ix--) {
                if (m_SprStoneNexts[ix].stone == -1) {
                    // 見つからないので、探索を続行
                    continue;
                }
                
                offset -= 1;
                
                // オフセット後の位置を確認する
                if ( offset >= 0 ) {
                    continue;
                }

                return m_SprStoneNexts[ix].stone;
            }

            return -1;
        }

        //
        private int GetLotStone()
        {
            // ステージ毎の石出力候補から求める
            int lotStone = -1;
            LevelParameter param = Data().GmLevelTable.GetLevelParameter(m_Level);
            int colorSetCout = Data().GmLevelTable.GetColorSetCount();
            for (int ix = 0; ix < 10; ix++)
            {
                // Up to ten random colour indices are tried, and the first one with a positive
                // weight at this level wins.
                int index = Random() % colorSetCout;
                int val = param.GetColorSet(index);
                if (val <= 0)
                {
                    continue;
                }

                lotStone = index;
                break;
            }

            //
            if (lotStone == -1)
            {
                // If all ten tries miss, a colour 0 to 4 is taken without looking at the level's
                // weights.
                lotStone = Random() % 5;
            }
            
            // 対戦モードだと、対戦相手の色補正あり
            if (GameMode() == CalterexTypes.GAMEMODE_BATTLE) {
                // Battle mode rotates colours by the round's random offset modulo 9, so with
                // offset 2, colour 8 becomes colour 1.
                lotStone = (lotStone + m_BattleStoneOfs) % 9;
            }
            
            return lotStone;
        }

        //
        private int GetLotNextStone()
        {
            // ステージ毎の石出力候補から求める
            LevelParameter param = Data().GmLevelTable.GetLevelParameter(m_Level);
            int colorSetCout = Data().GmLevelTable.GetColorSetCount();

            // 直近のネクスト２つを取得しておく・・総当たり探索で色がかぶらないように・・
            int prevlastColor = GetLastNextStone(0);
            int prevlast2Color = GetLastNextStone(1);

            // ステージ毎の石出力候補から求める
            int lotStone = 0;
            for (int check = 0; check < 10; check++)
            {
                // Weighted draw: lotRate walks the colour weights, subtracting each weight it
                // passes. With weights 50, 30, 20, a roll of 65 passes colour 0 (65 ≥ 50, leaving
                // 15) and stops at colour 1 (15 < 30).
                int lotRate = Random() % 100;
                for (; lotStone < colorSetCout; lotStone++)
                {
                    int val = param.GetColorSet(lotStone);
                    if (lotRate < val)
                    {
                        break;
                    }
                    lotRate -= val;
                }
                
                //
                if (lotStone == colorSetCout)
                {
                    // When the roll runs past every weight, the first colour with a positive
                    // weight is used.
                    lotStone = 0;
                    for (; lotStone < colorSetCout; lotStone++)
                    {
                        if (param.GetColorSet(lotStone) > 0)
                        {
                            break;
                        }
                    }
                }
                
                // 対戦モードだと、対戦相手の色補正あり
                if (GameMode() == CalterexTypes.GAMEMODE_BATTLE) {
                    lotStone = (lotStone + m_BattleStoneOfs) % 9;
                }

                // 直前の2つの色と比較して、3つ続けて同じ色になるときはやりなおす
                if (prevlastColor != -1 && lotStone == prevlastColor && prevlastColor == prevlast2Color)
                {
                    // Only a colour equal to both of the two newest colours triggers a redraw, for
                    // at most ten draws; whatever the last draw gives is returned.
                    continue;
                }
                break;
            }
            return lotStone;
        }

        //
        private bool CheckFallingStoneExist() {
            // True while any stone in rows 1 to 6 has an empty cell below it, or any lock in those
            // rows is still FALL. FallStoneParam stops dropping when this turns false.
            for (int ix = 0; ix < GRID_CLM; ix++) {
                for (int iy = 1; iy < GRID_ROW - 1; iy++) {
                    if (m_GridStone[ix][iy] != -1 && m_GridStone[ix][iy - 1] == -1) {
                        return true;
                    }
                    if (m_GridLock[ix][iy] == LOCK_FALL) {
                        return true;
                    }
                }
            }

            return false;
        }

        // ネクスト数取得
        private int GetNextStoneCount()
        {
            int cnt = 0;
            for (int ix = 0; ix < NEXT_NUM; ix++)
            {
                if ( m_SprStoneNexts[ ix ].stone != -1 )
                    cnt ++;
            }
            return cnt;
        }

        // ネクストでまだ処理が終了してない数を取得
        private bool CheckPushingNextStone()
        {
            // A queued stone whose amount is not exactly 100 is still sliding.
            for (int ix = 0; ix < NEXT_NUM; ix++) {
                if ( m_SprStoneNexts[ ix ].stone != -1 && m_SprStoneNexts[ ix ].amount != 100 ) {
                    // 押し出し中があるよ
                    return true;
                }
            }
            return false;
        }

        // ネクスト更新
        private bool PushNextStone()
        {
            bool result = false;
            
            int ix = NEXT_NUM - 1;
            // New stones enter only through slot 14, and only when it is empty. They start at
            // NEXT_POSITIONS[15], left of the field, with amount 0 and a random angle, and
            // UpdateTimeSupple slides them in.
            if ( m_SprStoneNexts[ ix ].stone == -1  )
            {
                // 出す
                result = true;

                m_SprStoneNexts[ ix ].stone = GetLotNextStone();
                
                m_SprStoneNexts[ ix ].amount = 0;
                StoneSpriteReset(m_SprStoneNexts[ ix ], m_SprStoneNexts[ ix ].stone);
                m_SprStoneNexts[ ix ].Position = NEXT_POSITIONS[ ix + 1 ];
                m_SprStoneNexts[ ix ].Visible = true;
                m_SprStoneNexts[ ix ].Angle = 360 * Random() / 100;
            }
            
            return result;
        }

        // ストック待機へ
        private int PopNextStone()
        {
            int result = -1;
            // This loop handles only slot 0, since both of its exits are reached while ix is 0. It
            // returns slot 0's stone and empties the slot once that stone has fully arrived
            // (amount 100), or -1 otherwise. Later stones move up through UpdateTimeSupple.
            for (int ix = 0; ix < NEXT_NUM; ix ++)
            {
                if ( m_SprStoneNexts[ ix ].amount != 100 )
                    break;
                    
                // １つ前の配列へコピー
                if ( ix == 0 )
                {
                    result = m_SprStoneNexts[ ix ].stone;
                }
                else
                {
                    m_SprStoneNexts[ ix - 1 ].stone = m_SprStoneNexts[ ix ].stone;
                    m_SprStoneNexts[ ix - 1 ].amount = 0;
                }
                m_SprStoneNexts[ ix ].stone = -1;
                m_SprStoneNexts[ ix ].amount = 0;
                m_SprStoneNexts[ ix ].Visible = true;
                
                //
                if ( ix > 0 )
                {
                    StoneSpriteAttach( m_SprStoneNexts[ ix - 1 ], m_SprStoneNexts[ ix - 1 ].stone );
                }
                StoneSpriteAttach( m_SprStoneNexts[ ix ], m_SprStoneNexts[ ix ].stone );
            
                // 移動は最初の１つまで
                if ( ix == 0 ) 
                    break;
            }
            return result;
        }

        //
        private void StartFallStoneParam() {
            // Starts the side-bar swing and restarts the clock that FallStoneParam measures
            // against.
            m_openBarCnt = OPEN_BAR_TIME;
            m_FallStoneTime = 0;
        }

        // 
        private bool FallStoneParam( int elapsedtime ) {
            // Returns true while work remains. The first FALLSTONE_ALERT_TIME (500 ms) only waits.
            // The call that crosses that mark drops the top queue row, one stone per column. Each
            // later call lowers floating stones and falling locks by one row, and the first call
            // that finds nothing left to fall returns false.
            int oldtime = m_FallStoneTime;
            m_FallStoneTime += elapsedtime;
            
            // 時間経過待ち
            if (m_FallStoneTime < FALLSTONE_ALERT_TIME) {
                return true;
            }

            // 実処理
            if ( oldtime < FALLSTONE_ALERT_TIME )
            {
                for (int ix = 0; ix < GRID_CLM; ix++) {
                    if (m_GridStone[ix][GRID_ROW - 2] == -1) {
                        // Column ix takes slot 14 − ix, so column 0 gets slot 14 at x 53 and
                        // column 6 gets slot 8 at x 485, each sitting above its column. The stone
                        // lands in row 6. If row 6 is already occupied, the queued stone is not
                        // placed and a falling lock starts in that cell instead.
                        m_GridStone[ix][GRID_ROW - 2] = m_SprStoneNexts[ NEXT_NUM - 1 - ix ].stone;
                        // A burst effect appears when the dropped stone rests directly on a stone
                        // in row 5.
                        if (m_GridStone[ix][GRID_ROW - 3] != -1) {
                            EntryEffect(EFFECTKIND_DELEFF, 64 + ix * STONE_SIZE, 329, 0, 0, 0);
                        }
                    } else {
                        m_GridLock[ix][GRID_ROW - 2] = LOCK_FALL;
                    }
                    m_SprStoneNexts[ NEXT_NUM - 1 - ix ].stone = -1;
                    m_SprStoneNexts[ NEXT_NUM - 1 - ix ].amount = 0;
                    m_SprStoneNexts[ NEXT_NUM - 1 - ix ].Visible = false;
                }
                ResetStoneSprite();
            }
            else
            {
                // 落とす
                if (!CheckFallingStoneExist()) {
                    return false;
                }
                
                // Walking rows upward makes a whole stack above a gap move together: once the
                // bottom stone moves into the gap, the next row up sees an empty cell below and
                // follows. Each call therefore lowers every floating stack by exactly one row.
                for (int ix = 0; ix < GRID_CLM; ix++) {
                    for (int iy = 1; iy < GRID_ROW; iy++) {
                        if (m_GridStone[ix][iy] == -1) {
                            continue;
                        }
                        if (m_GridStone[ix][iy - 1] != -1) {
                            continue;
                        }
                        // 下へずらす
                        m_GridStone[ix][iy - 1] = m_GridStone[ix][iy];
                        m_GridStone[ix][iy] = -1;
                    }
                }

                // ロックブロック
                for (int ix = 0; ix < GRID_CLM; ix++) {
                    for (int iy = 1; iy < GRID_ROW; iy++) {
                        if (m_GridLock[ix][iy] != LOCK_FALL) {
                            continue;
                        }
                        
                        // 着地対象があった場合
                        if (m_GridLock[ix][iy - 1] != LOCK_DISABLE) {
                            // When the cell below already has a lock, the search starts two rows
                            // down for the first cell without a lock. If one is found, the falling
                            // lock moves straight there; otherwise it lands as LOCK in place and
                            // the lock sound plays.
                            int fixY = iy - 1 - 1;
                            for (; fixY >= 0; fixY--) {
                                if (m_GridLock[ix][fixY] == LOCK_DISABLE) {
                                    break;
                                }
                            }

                            //
                            if (fixY >= 0) {
                                m_GridLock[ix][fixY] = LOCK_FALL;
                                m_GridLock[ix][iy] = LOCK_DISABLE;
                            } else {
                                m_GridLock[ix][iy] = LOCK_LOCK;
                                if (!Sound().IsPlaySe(CalterexTypes.Se.se_lock)) {
                                    Sound().PlaySe(CalterexTypes.Se.se_lock);
                                }
                            }
                        } else {
                            // When the cell below is free the lock moves down one row, landing as
                            // LOCK when that row is 0. Locks move over the stone grid
                            // independently and cover whichever stone is in their cell.
                            m_GridLock[ix][iy - 1] = (iy - 1 > 0) ? LOCK_FALL : LOCK_LOCK;
                            m_GridLock[ix][iy] = LOCK_DISABLE;
                            if (m_GridLock[ix][iy - 1] == LOCK_LOCK) {
                                if (!Sound().IsPlaySe(CalterexTypes.Se.se_lock)) {
                                    Sound().PlaySe(CalterexTypes.Se.se_lock);
                                }
                            }
                        }
                    }
                }

                ResetStoneSprite();
            }
            
            return true;
        }

        //
        private void GamestartStoneParam()
        {
            // Closes the gap at m_MoveStockOut by sliding the later stock slots left, then appends
            // m_stockingStone at slot 6. At startup m_MoveStockOut is 0, so each call moves the
            // whole stock left by one.
            for (int ix = m_MoveStockOut; ix < 6; ix++)
            {
                m_StockStone[ix] = m_StockStone[ix + 1];
            }
            m_StockStone[6] = m_stockingStone;
            m_stockingStone = -1;
        }

        //
        private void SuppleStoneParam()
        {
            // 埋める
            for (int iy = GRID_ROW - 1; iy >= 1; iy--)
            {
                // The chosen column shifts up one row along with its locks, so row 7 takes row 6's
                // contents. The column's stock stone then enters unlocked at row 0, the stock
                // closes up, and m_stockingStone fills slot 6; it is -1 if the queue front had not
                // arrived.
                m_GridStone[ m_MoveStockOut ][ iy ] = m_GridStone[ m_MoveStockOut ][ iy - 1 ];
                m_GridLock[ m_MoveStockOut ][ iy ] = m_GridLock[ m_MoveStockOut ][ iy - 1 ];
            }
            m_GridStone[ m_MoveStockOut ][ 0 ] = m_StockStone[ m_MoveStockOut ];
            m_GridLock[ m_MoveStockOut ][ 0 ] = LOCK_DISABLE;
            
            // 石を詰める
            for (int ix = m_MoveStockOut; ix < 6; ix++)
            {
                m_StockStone[ix] = m_StockStone[ix + 1];
            }
            m_StockStone[6] = m_stockingStone;
            m_stockingStone = -1;
        }

        //
        private int DeleteStoneParam()
        {
            // Empties the marked cells and counts them, and turns every UNLOCK cell back to
            // DISABLE, freeing the stone under it in place. Locks are freed only if
            // ConditionDeleteStoneUnlock or the item-3 marking ran first.
            int delCount = 0;
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    if ( m_ConditionMarker[ix][iy] )
                    {
                        m_GridStone[ix][iy] = -1;
                        delCount++;
                    }
                    
                    //
                    if ( m_GridLock[ix][iy] == LOCK_UNLOCK )
                    {
                        m_GridLock[ix][iy] = LOCK_DISABLE;
                    }
                }
            }
            
            return delCount;
        }

        //
        private int CountStoneParam()
        {
            // Counts occupied cells over all eight rows; 0 means the board is fully cleared.
            int cnt = 0;
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    if ( m_GridStone[ix][iy] != -1 )
                        cnt ++;
                }
            }
            return cnt;
        }

        //
        private void StuffStoneParam()
        {
            // Gravity compaction: each empty cell pulls down the nearest stone above it together
            // with that stone's lock, and a column is done at the first empty cell with nothing
            // above. A column with stones at rows 0, 2 and 5 ends with rows 0, 1 and 2 filled.
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    if (m_GridStone[ix][iy] == -1)
                    {
                        // 石がない場合は、上に石があったら詰める
                        bool isStuff = false;
                        for (int stuff = iy + 1; stuff < GRID_ROW; stuff++)
                        {
                            if (m_GridStone[ix][stuff] != -1) {
                                isStuff = true;
                                m_GridStone[ix][iy] = m_GridStone[ix][stuff];
                                m_GridStone[ix][stuff] = -1;
                                m_GridLock[ix][iy] = m_GridLock[ix][stuff];
                                m_GridLock[ix][stuff] = LOCK_DISABLE;
                                break;
                            }
                        }
                        
                        // 上が空なら、次の列へ
                        if ( isStuff == false ) {
                            break;
                        }
                    }
                }
            }
        }
        
        // 
        private bool IsFullStoneParam(int check_column) {
            // ジャマブロック排除のため、上から2番目でチェック
            if (m_GridStone[check_column][GRID_ROW - 2] != -1) {
                // A column whose row 6 holds a stone cannot take a push; StateUpdate plays the
                // miss animation instead.
                return true;
            }
            
            return false;
        }

        //
        private bool IsFullStoneParam()
        {
            // Game-over test: any empty cell in rows 0 to 6 sets the flag, and the result is true
            // only when none is empty, so all 49 cells must be filled.
            bool isFullStone = false;
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW - 1; iy++)
                {
                    if (m_GridStone[ix][iy] == -1)
                    {
                        isFullStone = true;
                    }
                }
            }
            return !isFullStone;
        }

        //
        private void MarkerClear()
        {
            // Clearing the deletion flags also empties the hint list, since both come from the
            // same board scan.
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    m_ConditionMarker[ix][iy] = false;
                }
            }
            
            // 
            ClearHideLineMarker();
        }

        //
        private int MarkerCount()
        {
            int cnt = 0;
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    if ( m_ConditionMarker[ix][iy] )
                    {
                        cnt++;
                    }
                }
            }
            return cnt;
        }

        //
        private int ConditionMarking()
        {
            // Marks every cell of each run of HIDEMATCH (3) equal, unlocked, matchable stones in
            // eight directions, starting the checks from every stone. A longer run is covered
            // because each of its stones starts its own overlapping checks. Both the deletion
            // flags and the hint list are rebuilt from scratch.
            bool isEnable = false;
            MarkerClear();

            // 
            int nColumn, nRow;
            for (nColumn = 0; nColumn < GRID_CLM; nColumn++)
            {
                for (nRow = 0; nRow < GRID_ROW; nRow++)
                {
                    int stone = m_GridStone[ nColumn ][ nRow ];
                    // Empty cells and colours 9 and above never start a run.
                    if ( stone == -1 || stone >= 9 )
                    {
                        continue;
                    }
                    
                    //
                    if ( ConditionMarkingSub( nColumn, nRow ) == true )
                    {
                        isEnable = true;
                    }
                }
            }

            // Returns 1 when anything was marked and 0 otherwise; StateCheckMarker treats any
            // non-zero value as one more chain step.
            int rensa = 0;
            rensa += isEnable == true ? 1 : 0;
            return rensa;
        }

        //
        private bool ConditionMarkingSub(int grid_c, int grid_r)
        {
            // A stone in a cell whose lock is anything other than DISABLE cannot start a run, and
            // the direction checks also stop at locked neighbours.
            int checkstone = m_GridStone[ grid_c ][ grid_r ];
            int checklock = m_GridLock[ grid_c ][ grid_r ];
            if (checkstone == -1 || checkstone >= 9 || checklock != LOCK_DISABLE)
            {
                return false;
            }

            bool isEnable = false;
            
            // 
            if ( ConditionMarkingSubZYOUGESAYUU( HIDEMATCH, checkstone, grid_c, grid_r ) )
                isEnable = true;

            // 
            if ( ConditionMarkingSubNANAME( HIDEMATCH, checkstone, grid_c, grid_r ) )
                isEnable = true;

            return isEnable;
        }
        
        // 上下と左右
        private bool ConditionMarkingSubZYOUGESAYUU( int hidematch, int checkstone, int grid_c, int grid_r )
        {
            bool isEnable = false;
            
            // 上
            int count, i;
            // Upward run over the two rows above; this only runs when both rows exist. The count
            // reaches 3 when both neighbours match and are unlocked. Column 2 with colour 4 at
            // rows 0, 1 and 2 is marked from row 0. A count of exactly 2 records hint direction 1
            // at this cell.
            if ( ( grid_r + (hidematch - 1) ) < GRID_ROW )
            {
                count = 1;
                for (i=grid_r+1; i<grid_r+hidematch; i++)
                {
                    if (i >= m_GridStone[grid_c].Length)
                        break;
                    if (checkstone != m_GridStone[grid_c][i] || m_GridLock[grid_c][i] != LOCK_DISABLE)
                        break;
                    count ++;
                }
                if ( count == hidematch )
                {
                    isEnable = true;
                    for (i=grid_r; i<grid_r+hidematch; i++) {
                        m_ConditionMarker[grid_c][i] = true;
                    }
                }
                if ( count == hidematch-1 )
                {
                    EntryHideLineMarker(1, grid_c, grid_r);
                }
            }
            
            // 右
            if ( ( grid_c + (hidematch-1) ) < GRID_CLM )
            {
                // Rightward run over columns grid_c + 1 and grid_c + 2. A count of 2 records hint
                // direction 3.
                count = 1;
                for (i=grid_c+1; i<grid_c+hidematch; i++)
                {
                    if (i >= m_GridStone.Length)
                        break;
                    if (checkstone != m_GridStone[i][grid_r] || m_GridLock[i][grid_r] != LOCK_DISABLE)
                        break;
                    count ++;
                }
                if ( count == hidematch )
                {
                    isEnable = true;
                    for (i=grid_c; i<grid_c+hidematch; i++) {
                        m_ConditionMarker[i][grid_r] = true;
                    }
                }
                if ( count == hidematch-1 )
                {
                    EntryHideLineMarker(3, grid_c, grid_r);
                }
            }
            
            
            // 下
            if ( ( grid_r - (hidematch-1) ) >= 0 )
            {
                // Downward run over the two rows below, with a count of 2 recording hint direction
                // 5. A run found upward from its lowest stone is found again here from its top,
                // marking the same cells.
                count = 1;
                for (i=grid_r-1; i>=grid_r-(hidematch-1); i--)
                {
                    if (i < 0)
                        break;
                    if (checkstone != m_GridStone[grid_c][i] || m_GridLock[grid_c][i] != LOCK_DISABLE)
                        break;
                    count ++;
                }
                if ( count == hidematch )
                {
                    isEnable = true;
                    for (i=grid_r; i>=grid_r-(hidematch-1); i--) {
                        m_ConditionMarker[grid_c][i] = true;
                    }
                }
                if ( count == hidematch-1 )
                {
                    EntryHideLineMarker(5, grid_c, grid_r);
                }
            }
            
            // 左
            if ( ( grid_c - (hidematch-1) ) >= 0 )
            {
                // Leftward run over the two columns to the left. A count of 2 records hint
                // direction 7.
                count = 1;
                for (i=grid_c-1; i>=grid_c-(hidematch-1); i--)
                {
                    if (i < 0)
                        break;
                    if (checkstone != m_GridStone[i][grid_r] || m_GridLock[i][grid_r] != LOCK_DISABLE)
                        break;
                    count ++;
                }
                if ( count == hidematch )
                {
                    isEnable = true;
                    for (i=grid_c; i>=grid_c-(hidematch-1); i--) {
                        m_ConditionMarker[i][grid_r] = true;
                    }
                }
                if ( count == hidematch-1 )
                {
                    EntryHideLineMarker(7, grid_c, grid_r);
                }
            }
            return isEnable;
        }

        // ななめ
        private bool ConditionMarkingSubNANAME( int hidematch, int checkstone, int grid_c, int grid_r )
        {
            // NANAMEMODE is a compile-time constant set to true, so diagonal runs count.
            if ( !NANAMEMODE )
                return false;
            
            bool isEnable = false;

            int count, i;
            // Up-right diagonal (column + i, row + i); a count of 2 records hint direction 2.
            // Colour 1 at (0,0), (1,1) and (2,2) is marked from (0,0).
            if ( ( grid_c + (hidematch-1) ) < GRID_CLM && ( grid_r + (hidematch-1) ) < GRID_ROW )
            {
                count = 1;
                for ( i=1; i<hidematch; i++)
                {
                    if (grid_c+i >= m_GridStone.Length || grid_r+i >= m_GridStone[grid_c+i].Length)
                        break;
                    if (checkstone != m_GridStone[grid_c+i][grid_r+i] || m_GridLock[grid_c+i][grid_r+i] != LOCK_DISABLE)
                        break;
                    count ++;
                }
                if ( count == hidematch )
                {
                    isEnable = true;
                    for (i=0; i<hidematch; i++) {
                        m_ConditionMarker[grid_c+i][grid_r+i] = true;
                    }
                }
                if ( count == hidematch-1 )
                {
                    EntryHideLineMarker(2, grid_c, grid_r);
                }
            }
            // Down-right diagonal (column + i, row − i); a count of 2 records hint direction 4.
            if ( ( grid_c + (hidematch-1) ) < GRID_CLM && ( grid_r - (hidematch-1) ) >= 0 )
            {
                count = 1;
                for ( i=1; i<hidematch; i++)
                {
                    if (grid_c+i >= m_GridStone.Length || grid_r-i < 0)
                        break;
                    if (checkstone != m_GridStone[grid_c+i][grid_r-i] || m_GridLock[grid_c+i][grid_r-i] != LOCK_DISABLE)
                        break;
                    count ++;
                }
                if ( count == hidematch )
                {
                    isEnable = true;
                    for (i=0; i<hidematch; i++) {
                        m_ConditionMarker[grid_c+i][grid_r-i] = true;
                    }
                }
                if ( count == hidematch-1 )
                {
                    EntryHideLineMarker(4, grid_c, grid_r);
                }
            }
            // Down-left diagonal (column − i, row − i); a count of 2 records hint direction 6.
            if ( ( grid_c - (hidematch-1) ) >= 0 && ( grid_r - (hidematch-1) ) >= 0 )
            {
                count = 1;
                for ( i=1; i<hidematch; i++)
                {
                    if (grid_c-i < 0 || grid_r-i < 0)
                        break;
                    if (checkstone != m_GridStone[grid_c-i][grid_r-i] || m_GridLock[grid_c-i][grid_r-i] != LOCK_DISABLE)
                        break;
                    count ++;
                }
                if ( count == hidematch )
                {
                    isEnable = true;
                    for (i=0; i<hidematch; i++) {
                        m_ConditionMarker[grid_c-i][grid_r-i] = true;
                    }
                }
                if ( count == hidematch-1 )
                {
                    EntryHideLineMarker(6, grid_c, grid_r);
                }
            }
            // Up-left diagonal (column − i, row + i); a count of 2 records hint direction 8.
            if ( ( grid_c - (hidematch-1) ) >= 0 && ( grid_r + (hidematch-1) ) < GRID_ROW )
            {
                count = 1;
                for ( i=1; i<hidematch; i++)
                {
                    if (grid_c-i < 0 || grid_r+i >= m_GridStone[grid_c-i].Length)
                        break;
                    if (checkstone != m_GridStone[grid_c-i][grid_r+i] || m_GridLock[grid_c-i][grid_r+i] != LOCK_DISABLE)
                        break;
                    count ++;
                }
                if ( count == hidematch )
                {
                    isEnable = true;
                    for (i=0; i<hidematch; i++) {
                        m_ConditionMarker[grid_c-i][grid_r+i] = true;
                    }
                }
                if ( count == hidematch-1 )
                {
                    EntryHideLineMarker(8, grid_c, grid_r);
                }
            }

            return isEnable;
        }

        //
        private int ConditionMarkingForItem()
        {
            // Item 2: counts the unlocked matchable stones of each colour and marks every unlocked
            // stone of the most common colour. On a tie the lower colour index wins, because the
            // choice only changes for a strictly larger count.
            bool isEnable = false;

            //
            int minColor = -1;
            int maxColor = -1;
            int[] checker = new int[9];


            // カウント
            int nColumn, nRow;
            for (nColumn = 0; nColumn < GRID_CLM; nColumn++)
            {
                for (nRow = 0; nRow < GRID_ROW; nRow++)
                {
                    int stone = m_GridStone[nColumn][nRow];
                    int lock_ = m_GridLock[nColumn][nRow];
                    if ( stone == -1 || stone >= 9 || lock_ != LOCK_DISABLE )
                    {
                        continue;
                    }
                    checker[stone]++;
                }
            }
            
            // どれが一番多いか？
            for (nColumn = 0; nColumn < 9; nColumn++) {
                if ( checker[nColumn] > 0 ) {
                    if (minColor == -1) {
                        minColor = nColumn;
                    }
                    if (checker[nColumn] < checker[minColor]) {
                        minColor = nColumn;
                    }
                    if (maxColor == -1) {
                        maxColor = nColumn;
                    }
                    if (checker[nColumn] > checker[maxColor]) {
                        maxColor = nColumn;
                    }
                }
            }

            //
            if ( maxColor != -1 ) {
                // Markers and hints are cleared only when some colour was found, so an empty board
                // leaves the old markers as they were.
                isEnable = true;
                MarkerClear();
                for (nColumn = 0; nColumn < GRID_CLM; nColumn++)
                {
                    for (nRow = 0; nRow < GRID_ROW; nRow++)
                    {
                        int stone = m_GridStone[nColumn][nRow];
                        int lock_ = m_GridLock[nColumn][nRow];
                        if (stone == maxColor && lock_ == LOCK_DISABLE)
                        {
                            m_ConditionMarker[nColumn][nRow] = true;
                        }
                    }
                }
            }
            
            
            int rensa = 0;
            rensa += isEnable == true ? 1 : 0;
            return rensa;
        }
        
        //
        private bool ChangeLock(int c, int r, int prev, int next) {
            // Out-of-range coordinates are ignored, so cells at the edge can pass neighbours
            // outside the grid. The lock changes only when it currently equals prev, and the
            // return value says whether it did.
            if (c < 0 || c >= GRID_CLM || r < 0 || r >= GRID_ROW) {
                return false;
            }
            if (m_GridLock[c][r] == prev) {
                m_GridLock[c][r] = next;
                return true;
            }
            return false;
        }

        //
        private void ConditionDeleteStoneUnlock()
        {
            // For each marked cell, a LOCK or FALL lock in any of the four orthogonal neighbours
            // becomes UNLOCK; diagonal neighbours are untouched.
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    if ( m_ConditionMarker[ix][iy] )
                    {
                        ChangeLock(ix, iy - 1, LOCK_LOCK, LOCK_UNLOCK);
                        ChangeLock(ix, iy + 1, LOCK_LOCK, LOCK_UNLOCK);
                        ChangeLock(ix - 1, iy, LOCK_LOCK, LOCK_UNLOCK);
                        ChangeLock(ix + 1, iy, LOCK_LOCK, LOCK_UNLOCK);

                        // A second pass over the same four neighbours turns falling locks into
                        // UNLOCK too.
                        ChangeLock(ix, iy - 1, LOCK_FALL, LOCK_UNLOCK);
                        ChangeLock(ix, iy + 1, LOCK_FALL, LOCK_UNLOCK);
                        ChangeLock(ix - 1, iy, LOCK_FALL, LOCK_UNLOCK);
                        ChangeLock(ix + 1, iy, LOCK_FALL, LOCK_UNLOCK);
                    }
                }
            }
        }

        /// <summary>
        /// Item 3: every coloured stone under a LOCK or FALL lock is unlocked and marked for
        /// deletion. Markers and hints are cleared on the first hit only, so when nothing is locked
        /// the markers stay as they were and the caller keeps the current state.
        /// </summary>
        private int ConditionDeleteStoneUnlockForItem()
        {
            int pickCount = 0;
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    int stone = m_GridStone[ix][iy];
                    if ( stone == -1 || stone >= 9 ) {
                        continue;
                    }

                    if ( ChangeLock(ix, iy, LOCK_LOCK, LOCK_UNLOCK) || ChangeLock(ix, iy, LOCK_FALL, LOCK_UNLOCK) ) {
                        if (pickCount == 0) {
                            MarkerClear();
                        }
                        
                        pickCount++;
                        m_ConditionMarker[ix][iy] = true;
                    }
                    
                }
            }

            return pickCount;
        }

        //
        private void StoneSpriteReset(StoneSprite sprite, int stone)
        {
            // Colours 0 to 8 get the body's frame 0 and both capsule layers; -1, or 9 and above,
            // leaves a blank sprite.
            if (0 <= stone && stone < 9)
            {
                sprite.Reset( Data().SpdGmObjs[ stone ][ 0 ] );
                sprite.back.Reset(Data().SpdGmCapsule1[ 0 ] );
                sprite.front.Reset( Data().SpdGmCapsule2[ 0 ] );
            }
            else
            {
                sprite.Reset();
            }
        }

        //
        private void StoneSpriteAttach(StoneSprite sprite, int stone)
        {
            // Like StoneSpriteReset but uses Attach, and also restores opaque white colour,
            // undoing the dimming from a queue slide.
            if (0 <= stone && stone < 9)
            {
                sprite.Color.ARGB( 255, 255, 255, 255 );
                sprite.Attach( Data().SpdGmObjs[ stone ][ 0 ] );
                sprite.back.Attach( Data().SpdGmCapsule1[ 0 ] );
                sprite.front.Attach( Data().SpdGmCapsule2[ 0 ] );
            }
            else
            {
                sprite.Reset();
            }
        }
        
        //
        private void StoneSpriteAnimation(StoneSprite sprite, int stone, int anime)
        {
            // anime 0 to 3 map to frames 1 to 4, and any other value leaves the sprite unchanged.
            // Frame 4's capsule data is null, so on that frame the capsule layers are reset and
            // only the body stays.
            int iAnime = anime + 1;
            if( iAnime < 0 || iAnime > 4 ) {
                return;
            }
            if (0 <= stone && stone < 9)
            {
                sprite.Attach( Data().SpdGmObjs[ stone ][ iAnime ] );
                sprite.back.Attach( Data().SpdGmCapsule1[ iAnime ] );
                sprite.front.Attach( Data().SpdGmCapsule2[ iAnime ] );
                if ( Data().SpdGmCapsule1[ iAnime ] == null ) {
                    sprite.back.Reset();
                }
                if ( Data().SpdGmCapsule2[ iAnime ] == null ) {
                    sprite.front.Reset();
                }
            }
            else
            {
                sprite.Reset();
            }
         }

        //
        private void LockSpriteAnimation(SpriteObjEX sprite, int anime)
        {
            // anime 0 to 3 give frames 1 to 4. The scale grows by 0.1 per frame and the alpha
            // falls by a quarter, so anime 1 gives scale 1.2 and alpha 0.5. ResetStoneSprite
            // restores both for FALL and LOCK cells.
            int iAnime = anime + 1;
            if( iAnime < 0 || iAnime > 4 ) {
                return;
            }
            
            // 時間ごとの座標と拡大率
            float scale = 1F + iAnime * 0.1F;
            float alpha = (4  -iAnime) / 4F;
            sprite.Scale = new Vector2(scale, scale);
            sprite.Color.A(alpha);
        }

        //
        private void ResetStoneSprite()
        {
            // マス目の表示
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                // Rebuilds every sprite from the arrays and puts each back on its cell position,
                // undoing animation offsets and scaling.
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    if (m_GridStone[ix][iy] != -1)
                    {
                        StoneSpriteReset(m_SprStoneGrid[ix][iy], m_GridStone[ix][iy]);
                        m_SprStoneGrid[ix][iy].Visible = true;
                    }
                    else
                    {
                        m_SprStoneGrid[ix][iy].Visible = false;
                    }
                    
                    // コンディション解除の拡縮用
                    m_SprStoneGrid[ix][iy].Scale = new Vector2(1F, 1F);

                    // Cell centre is x = 52 + 72 × column and y = 659 − 72 × row, so row 0 is
                    // lowest on screen; column 3, row 2 sits at (268, 515).
                    m_SprStoneGrid[ix][iy].Position = new Vector2(52 + ix * STONE_SIZE, 630 + 29 - iy * STONE_SIZE);
                    m_SprLockGrid[ix][iy].Visible = m_GridLock[ix][iy] != LOCK_DISABLE;
                    m_SprLockGrid[ix][iy].Position = new Vector2(52 + ix * STONE_SIZE, 630 + 29 - iy * STONE_SIZE);
                    // Only FALL and LOCK overlays go back to full size and alpha; DISABLE overlays
                    // are hidden by the line above.
                    if ( m_GridLock[ix][iy] == LOCK_FALL || m_GridLock[ix][iy] == LOCK_LOCK )
                    {
                        m_SprLockGrid[ix][iy].Scale = new Vector2(1F, 1F);
                        m_SprLockGrid[ix][iy].Color.A(255);
                    }
                }
            }
            
            // ストックにある石
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                StoneSpriteAttach(m_SprStoneStock[ix], m_StockStone[ix]);
                // Stock stones sit at y 749, 90 pixels below row 0, at the same x as their
                // columns.
                m_SprStoneStock[ix].Position = new Vector2(55 + ix * STONE_SIZE, 630 + 29 + 90);
                if (m_StockStone[ix] != -1)
                {
                    m_SprStoneStock[ix].Visible = true;
                }
                else
                {
                    m_SprStoneStock[ix].Visible = false;
                }
            }
            
            //
            StoneSpriteAttach(m_SprStoneNextSpl, 0);
            // The push preview starts at (496, 140) with scale 0 and alpha 96, hidden until
            // StateSupple shows it.
            m_SprStoneNextSpl.Position = new Vector2(640 - 144, 140);
            m_SprStoneNextSpl.Scale = new Vector2(0F, 0F);
            m_SprStoneNextSpl.Color.A(96);
            m_SprStoneNextSpl.Visible = false;
            m_SprStoneStockSpl.Visible = false;
        }

        //
        private void GamestartStoneSprite(int cnt)
        {
            // 下から押し出す
            for (int ix = m_MoveStockOut + 1; ix < GRID_CLM; ix++)
            {
                // Each startup frame, stock stones right of the gap slide 18 pixels left and the
                // stone at m_MoveStockOut rises 21 pixels. ResetStoneSprite snaps them back every
                // fourth frame when the data actually shifts.
                m_SprStoneStock[ix].Position -= new Vector2(18F, 0F);
            }
            m_SprStoneStock[m_MoveStockOut].Position -= new Vector2(0F, 21F);
            
            //
            float scale = System.Math.Min( m_SprStoneNextSpl.Scale.X + 0.25F, 1F );
            m_SprStoneNextSpl.Scale = new Vector2( scale, scale );
            m_SprStoneNextSpl.Color.A(96);
            
            //
            int cnt_mod = cnt % 4;
            // The incoming stone follows a four-step curve repeated every four frames, moving
            // (−70, +60) per cycle from its start at queue slot 0.
            if (cnt_mod == 0) {
                m_SprStoneStockSpl.Position += new Vector2(-5F, 30F);
            } else if (cnt_mod == 1) {
                m_SprStoneStockSpl.Position += new Vector2(-15F, 15F);
            } else if (cnt_mod == 2) {
                m_SprStoneStockSpl.Position += new Vector2(-20F, 10F);
            } else if (cnt_mod == 3) {
                m_SprStoneStockSpl.Position += new Vector2(-30F, 5F);
            }
        }

        //
        private void SuppleStoneSprite()
        {
            // 彼にあるやつを上からおろす
            for (int ix = 0; ix < GRID_ROW; ix++)
            {
                // Each frame the column's stones and locks rise 20 pixels, the stock to the right
                // slides 20 left, and the pushed stock stone rises 23. Over the five frames of
                // StateSupple that is 100 pixels, before SuppleStoneParam commits and
                // ResetStoneSprite snaps everything to the grid.
                m_SprStoneGrid[ m_MoveStockOut ][ ix ].Position -= new Vector2(0F, 20F);
                m_SprLockGrid[ m_MoveStockOut ][ ix ].Position -= new Vector2(0F, 20F);
            }
            
            // 下から押し出す
            for (int ix = m_MoveStockOut + 1; ix < GRID_CLM; ix++)
            {
                m_SprStoneStock[ix].Position -= new Vector2(20F, 0F);
            }
            m_SprStoneStock[m_MoveStockOut].Position -= new Vector2(0F, 23F);

            //
            float scale = System.Math.Min( m_SprStoneNextSpl.Scale.X + 0.25F, 1F );
            m_SprStoneNextSpl.Scale = new Vector2( scale, scale );
            m_SprStoneNextSpl.Color.A(96);

            // 次石がしゃがんでから現れるよーに
            if (m_Cnt == 0) {
                m_SprStoneStockSpl.Position += new Vector2(-5F, 30F);
            } else if (m_Cnt == 1) {
                m_SprStoneStockSpl.Position += new Vector2(-15F, 15F);
            } else if (m_Cnt == 2) {
                m_SprStoneStockSpl.Position += new Vector2(-20F, 10F);
            } else if (m_Cnt == 3) {
                m_SprStoneStockSpl.Position += new Vector2(-30F, 5F);
            }
        }

        //
        private void SuppleMissStoneSprite(int cnt)
        {
            // A bump: the column rises 20 pixels for cnt 0 and 1 and sinks 20 for cnt 2 and 3,
            // ending where it started.
            int oy = (cnt <= 1) ? 20 : -20;
            int oy2 = (cnt <= 1) ? 23 : -23;
            
            // 彼にあるやつを上からおろす
            for (int ix = 0; ix < GRID_ROW; ix++)
            {
                m_SprStoneGrid[ m_MoveStockOut ][ ix ].Position -= new Vector2(0F, oy);
                m_SprLockGrid[ m_MoveStockOut ][ ix ].Position -= new Vector2(0F, oy);
            }
            
            // 補充先に戻す
            m_SprStoneStock[m_MoveStockOut].Position -= new Vector2(0F, oy2);
        }

        //
        private void DeleteStoneSprite(int cnt)
        {
            // The animation frame advances every two state frames. Counters 0 to 3 play frames 1
            // to 4; higher counters are ignored by the helpers, which leaves the last frame
            // showing.
            int counter = cnt / 2;
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    if ( m_ConditionMarker[ix][iy] )
                    {
                        StoneSpriteAnimation(m_SprStoneGrid[ix][iy], m_GridStone[ix][iy], counter);
                    }
                    
                    //
                    if ( m_GridLock[ix][iy] == LOCK_UNLOCK )
                    {
                        LockSpriteAnimation(m_SprLockGrid[ix][iy], counter);
                    }
                }
            }
        }

        /// <summary>
        /// Game-end stagger: row iy starts (7 − iy) × 4 frames late, so the top row goes first and
        /// row 0 starts 28 frames later. From its start, each cell loses 32 alpha per frame and
        /// steps through capsule frames ox / 2 + 1; from frame 4 on the capsule layers are cleared.
        /// </summary>
        private void GameendStoneSprite(int cnt) {
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    // UPSTAIRS
                    int ox = cnt - (7-iy)*4;
                    if(ox < 0) continue;
                    
                    //
                    int alpha = m_SprStoneGrid[ix][iy].Color.A();
                    alpha = System.Math.Max(0, alpha - 32);
                    m_SprStoneGrid[ix][iy].Color.A(alpha);
                    
                    int anime = ox / 2 + 1;
                    if(anime < 4)
                    {
                        m_SprStoneGrid[ix][iy].back.Attach( Data().SpdGmCapsule1[ anime ] );
                        m_SprStoneGrid[ix][iy].front.Attach( Data().SpdGmCapsule2[ anime ] );
                    }
                    else
                    {
                        m_SprStoneGrid[ix][iy].back.Reset();
                        m_SprStoneGrid[ix][iy].front.Reset();
                    }
                    
                    //
                    if ( m_GridLock[ix][iy] == LOCK_LOCK )
                    {
                        LockSpriteAnimation(m_SprLockGrid[ix][iy], anime);
                    }
                }
            }
            return;
        }

        // 消え物
        private void ClearHideLineMarker()
        {
            // Setting every direction to 0 frees the whole pool.
            for (int ix = 0; ix < HIDELINEMARKER_COUNT; ix++)
            {
                m_HideLineMarker[ix][0] = 0;
                m_HideLineMarker[ix][1] = 0;
                m_HideLineMarker[ix][2] = 0;
            }
        }
        
        //
        private void EntryHideLineMarker(int houkou, int x, int y)
        {
            // Stores the hint in the first free slot; when every slot is taken the hint is dropped
            // without notice.
            for (int ix = 0; ix < HIDELINEMARKER_COUNT; ix++)
            {
                if ( m_HideLineMarker[ix][0] == 0 )
                {
                    m_HideLineMarker[ix][0] = houkou;
                    m_HideLineMarker[ix][1] = x;
                    m_HideLineMarker[ix][2] = y;
                    return;
                }
            }
        }

        //
        private void UpdateHideLineSprite()
        {
            int alpha;
            // All hint sprites pulse together by 16 alpha per frame, so 0 to 255 takes 16 frames
            // before the phase flips. Sprites without a texture are skipped.
            if ( m_HideLineBlink == 0 )
            {
                alpha = 0;
                
                for (int i = 0; i < m_SprHideLineYOKO.Length; i++)
                {
                    for (int j = 0; j < m_SprHideLineYOKO[i].Length; j++)
                    {
                        if ( m_SprHideLineYOKO[i][j].Texture == null )
                            continue;
                        
                        alpha = System.Math.Min(255, m_SprHideLineYOKO[i][j].Color.A() + 16);
                        m_SprHideLineYOKO[i][j].Color.A(alpha);
                    }
                }
                for (int i = 0; i < m_SprHideLineTATE.Length; i++)
                {
                    for (int j = 0; j < m_SprHideLineTATE[i].Length; j++)
                    {
                        if ( m_SprHideLineTATE[i][j].Texture == null )
                            continue;
                        
                        alpha = System.Math.Min(255, m_SprHideLineTATE[i][j].Color.A() + 16);
                        m_SprHideLineTATE[i][j].Color.A(alpha);
                    }
                }
                for (int i = 0; i < m_SprHideLineNANAME1.Length; i++)
                {
                    for (int j = 0; j < m_SprHideLineNANAME1[i].Length; j++)
                    {
                        if ( m_SprHideLineNANAME1[i][j].Texture == null )
                            continue;
                        
                        alpha = System.Math.Min(255, m_SprHideLineNANAME1[i][j].Color.A() + 16);
                        m_SprHideLineNANAME1[i][j].Color.A(alpha);
                    }
                }
                for (int i = 0; i < m_SprHideLineNANAME2.Length; i++)
                {
                    for (int j = 0; j < m_SprHideLineNANAME2[i].Length; j++)
                    {
                        if ( m_SprHideLineNANAME2[i][j].Texture == null )
                            continue;
                        
                        alpha = System.Math.Min(255, m_SprHideLineNANAME2[i][j].Color.A() + 16);
                        m_SprHideLineNANAME2[i][j].Color.A(alpha);
                    }
                }
                
                // The flip test reads the alpha of the last textured sprite. That value matches
                // the others because ClearHideLineSprite starts them all at 0.
                if (alpha == 255) {
                    m_HideLineBlink = 1;
                }
            }
            else
            {
                alpha = 255;
                
                for (int i = 0; i < m_SprHideLineYOKO.Length; i++)
                {
                    for (int j = 0; j < m_SprHideLineYOKO[i].Length; j++)
                    {
                        if ( m_SprHideLineYOKO[i][j].Texture == null )
                            continue;
                            
                        alpha = System.Math.Max(0, m_SprHideLineYOKO[i][j].Color.A() - 16);
                        m_SprHideLineYOKO[i][j].Color.A(alpha);
                    }
                }
                for (int i = 0; i < m_SprHideLineTATE.Length; i++)
                {
                    for (int j = 0; j < m_SprHideLineTATE[i].Length; j++)
                    {
                        if ( m_SprHideLineTATE[i][j].Texture == null )
                            continue;
                            
                        alpha = System.Math.Max(0, m_SprHideLineTATE[i][j].Color.A() - 16);
                        m_SprHideLineTATE[i][j].Color.A(alpha);
                    }
                }
                for (int i = 0; i < m_SprHideLineNANAME1.Length; i++)
                {
                    for (int j = 0; j < m_SprHideLineNANAME1[i].Length; j++)
                    {
                        if ( m_SprHideLineNANAME1[i][j].Texture == null )
                            continue;
                            
                        alpha = System.Math.Max(0, m_SprHideLineNANAME1[i][j].Color.A() - 16);
                        m_SprHideLineNANAME1[i][j].Color.A(alpha);
                    }
                }
                for (int i = 0; i < m_SprHideLineNANAME2.Length; i++)
                {
                    for (int j = 0; j < m_SprHideLineNANAME2[i].Length; j++)
                    {
                        if ( m_SprHideLineNANAME2[i][j].Texture == null )
                            continue;
                            
                        alpha = System.Math.Max(0, m_SprHideLineNANAME2[i][j].Color.A() - 16);
                        m_SprHideLineNANAME2[i][j].Color.A(alpha);
                    }
                }
                
                if (alpha == 0) {
                    m_HideLineBlink = 0;
                }
            }
        }

        // 
        private void ClearHideLineSprite()
        {
            // Puts every hint sprite on its gap position, blank, transparent and hidden, and
            // restarts the pulse in its fade-in phase.
            m_HideLineBlink = 0;
            
            // スプライト確保
            for (int ix = 0; ix < m_SprHideLineYOKO.Length; ix++)
            {
                for (int iy = 0; iy < m_SprHideLineYOKO[ix].Length; iy++)
                {
                    m_SprHideLineYOKO[ix][iy].Reset();
                    // Horizontal segments are rotated 90° and sit roughly halfway between column
                    // ix and ix + 1 in row iy.
                    m_SprHideLineYOKO[ix][iy].Position = new Vector2(90 + STONE_SIZE * ix - 4, 665 - STONE_SIZE * iy - 5);
                    m_SprHideLineYOKO[ix][iy].Color.A(0);
                    m_SprHideLineYOKO[ix][iy].Angle = Sce.PlayStation.Core.FMath.Radians(90F);
                    m_SprHideLineYOKO[ix][iy].Blend = 1;    // 加算モードなおい
                    m_SprHideLineYOKO[ix][iy].Visible = false;
                }
            }
            for (int ix = 0; ix < m_SprHideLineTATE.Length; ix++)
            {
                for (int iy = 0; iy < m_SprHideLineTATE[ix].Length; iy++)
                {
                    m_SprHideLineTATE[ix][iy].Reset();
                    // Vertical segments keep the default angle and sit in column ix between row iy
                    // and row iy + 1.
                    m_SprHideLineTATE[ix][iy].Position = new Vector2(52 + STONE_SIZE * ix, 630 - STONE_SIZE * iy - 5);
                    m_SprHideLineTATE[ix][iy].Color.A(0);
                    m_SprHideLineTATE[ix][iy].Blend = 1;    // 加算モードなおい
                    m_SprHideLineTATE[ix][iy].Visible = false;
                }
            }
            for (int ix = 0; ix < m_SprHideLineNANAME1.Length; ix++)
            {
                for (int iy = 0; iy < m_SprHideLineNANAME1[ix].Length; iy++)
                {
                    m_SprHideLineNANAME1[ix][iy].Reset();
                    // Diagonal segments sit between a cell and its diagonal neighbour, indexed by
                    // the left column and the lower row. The first set is rotated 90° and the
                    // second is not, which gives the two slopes.
                    m_SprHideLineNANAME1[ix][iy].Position = new Vector2(92 + STONE_SIZE * ix - 4, 625 - STONE_SIZE * iy - 3);
                    m_SprHideLineNANAME1[ix][iy].Color.A(0);
                    m_SprHideLineNANAME1[ix][iy].Angle = Sce.PlayStation.Core.FMath.Radians(90F);
                    m_SprHideLineNANAME1[ix][iy].Blend = 1;    // 加算モードなおい
                    m_SprHideLineNANAME1[ix][iy].Visible = false;
                }
            }
            for (int ix = 0; ix < m_SprHideLineNANAME2.Length; ix++)
            {
                for (int iy = 0; iy < m_SprHideLineNANAME2[ix].Length; iy++)
                {
                    m_SprHideLineNANAME2[ix][iy].Reset();
                    m_SprHideLineNANAME2[ix][iy].Position = new Vector2(92 + STONE_SIZE * ix - 4, 625 - STONE_SIZE * iy - 3);
                    m_SprHideLineNANAME2[ix][iy].Color.A(0);
                    m_SprHideLineNANAME2[ix][iy].Blend = 1;    // 加算モードなおい
                    m_SprHideLineNANAME2[ix][iy].Visible = false;
                }
            }
        }
        
        //
        private void ResetHideLineSprite()
        {
            ClearHideLineSprite();
            
            // musubi 2 makes each draw method light count − 1 = 1 segment, the one between the two
            // equal stones.
            int musubi = 2;
            for (int ix = 0; ix < HIDELINEMARKER_COUNT; ix++)
            {
                int houkou = m_HideLineMarker[ix][0];
                int x = m_HideLineMarker[ix][1];
                int y = m_HideLineMarker[ix][2];
                switch( houkou )
                {
                case 1:
                    HideLineSpriteTATE( musubi, houkou, x, y );
                    break;
                case 2:
                    HideLineSpriteNANAME1( musubi, houkou, x, y );
                    break;
                case 3:
                    HideLineSpriteYOKO( musubi, houkou, x, y );
                    break;
                case 4:
                    HideLineSpriteNANAME2( musubi, houkou, x, y );
                    break;
                case 5:
                    HideLineSpriteTATE( musubi, houkou, x, y );
                    break;
                case 6:
                    HideLineSpriteNANAME1( musubi, houkou, x, y );
                    break;
                case 7:
                    HideLineSpriteYOKO( musubi, houkou, x, y );
                    break;
                case 8:
                    HideLineSpriteNANAME2( musubi, houkou, x, y );
                    break;
                // The pool is filled from the front, so the first entry with direction 0 ends the
                // list.
                default:
                    return;
                }
            }
        }
        
        //
        private void HideLineSpriteYOKO( int count, int houkou, int x, int y )
        {
            // The hint takes its colour from the stone at the marker's cell. Direction 3 lights
            // the segment to the right of the cell (index x), and direction 7 the segment to its
            // left (index x − 1).
            int stone = m_GridStone[x][y];
            if ( stone == -1 || stone >= 9 )
                return;
            
            SpriteData sprdata = Data().SpdGmHideLineTATE[ stone ];
            if ( houkou == 3 )
            {
                // 右へ伸びる
                for (int i=0; i<count-1; i++)
                {
                    SpriteObjEX sprite = m_SprHideLineYOKO[x+i][y];
                    sprite.Attach( sprdata );
                    sprite.Visible = true;
                }
            }
            else if ( houkou == 7 )
            {
                // 左へ伸びる
                for (int i=0; i<count-1; i++)
                {
                    SpriteObjEX sprite = m_SprHideLineYOKO[x-(i+1)][y];
                    sprite.Attach( sprdata );
                    sprite.Visible = true;
                }
            }
        }
        //
        private void HideLineSpriteTATE( int count, int houkou, int x, int y )
        {
            // Direction 1 lights the segment above the cell (index y), and direction 5 the one
            // below it (index y − 1).
            int stone = m_GridStone[x][y];
            if ( stone == -1 || stone >= 9 )
                return;
            
            SpriteData sprdata = Data().SpdGmHideLineTATE[ stone ];
            if ( houkou == 1 )
            {
                // 上へ伸びる
                for (int i=0; i<count-1; i++)
                {
                    SpriteObjEX sprite = m_SprHideLineTATE[x][y+i];
                    sprite.Attach( sprdata );
                    sprite.Visible = true;
                }
            }
            else if ( houkou == 5 )
            {
                // 下へ伸びる
                for (int i=0; i<count-1; i++)
                {
                    SpriteObjEX sprite = m_SprHideLineTATE[x][y-(i+1)];
                    sprite.Attach( sprdata );
                    sprite.Visible = true;
                }
            }
        }
        //
        private void HideLineSpriteNANAME1( int count, int houkou, int x, int y )
        {
            // Directions 2 and 6 share the up-right diagonal set: direction 2 lights [x][y],
            // between the cell and its upper-right neighbour, and direction 6 lights [x−1][y−1],
            // between the cell and its lower-left neighbour.
            int stone = m_GridStone[x][y];
            if ( stone == -1 || stone >= 9 )
                return;
            
            SpriteData sprdata = Data().SpdGmHideLineNANAME[ stone ];
            if ( houkou == 2 )
            {
                // 右上へ伸びる
                for (int i=0; i<count-1; i++)
                {
                    SpriteObjEX sprite = m_SprHideLineNANAME1[x+i][y+i];
                    sprite.Attach( sprdata );
                    sprite.Visible = true;
                }
            }
            else if ( houkou == 6 )
            {
                // 左下へ伸びる
                for (int i=0; i<count-1; i++)
                {
                    SpriteObjEX sprite = m_SprHideLineNANAME1[x-(i+1)][y-(i+1)];
                    sprite.Attach( sprdata );
                    sprite.Visible = true;
                }
            }
        }
        //
        private void HideLineSpriteNANAME2( int count, int houkou, int x, int y )
        {
            // Directions 4 and 8 share the down-right diagonal set: direction 4 lights [x][y−1],
            // towards the lower-right neighbour, and direction 8 lights [x−1][y], towards the
            // upper-left neighbour.
            int stone = m_GridStone[x][y];
            if ( stone == -1 || stone >= 9 )
                return;
            
            SpriteData sprdata = Data().SpdGmHideLineNANAME[ stone ];
            if ( houkou == 4 )
            {
                // 右下へ伸びる
                for (int i=0; i<count-1; i++)
                {
                    SpriteObjEX sprite = m_SprHideLineNANAME2[x+i][y-(i+1)];
                    sprite.Attach( sprdata );
                    sprite.Visible = true;
                }
            }
            else if ( houkou == 8 )
            {
                // 左上へ伸びる
                for (int i=0; i<count-1; i++)
                {
                    SpriteObjEX sprite = m_SprHideLineNANAME2[x-(i+1)][y+i];
                    sprite.Attach( sprdata );
                    sprite.Visible = true;
                }
            }
        }
        
        //
        private void ClearEffect()
        {
            for (int ix = 0; ix < EFFECT_MAX; ix++)
            {
                ClearEffect(ix);
            }
        }
        
        //
        private void ClearEffect(int idx)
        {
            // Frees the slot and hides its sprite; a m_EffectWork value of 0 is what EntryEffect
            // looks for.
            m_EffectWork[idx] = EFFECTKIND_NONE;
            m_EffectAnmCnt[idx] = 0;
            m_EffectValue1[idx] = 0;
            m_EffectValue2[idx] = 0;
            m_EffectValue3[idx] = 0;
            m_SprEffect[idx].Visible = false;
        }
        
        // 
        private bool EntryEffect(int kind, float x, float y, int stone, int del, int rensa)
        {
            // Takes the first free slot, and returns false with nothing shown when all EFFECT_MAX
            // slots are busy.
            for (int ix = 0; ix < EFFECT_MAX; ix++)
            {
                if (m_EffectWork[ix] == 0)
                {
                    switch( kind )
                    {
                    // The deletion burst starts at scale 0 and grows in UpdateEffect.
                    case EFFECTKIND_DELEFF:
                        m_SprEffect[ix].Attach( Data().SpdGmEffect[ 0 ] );
                        m_SprEffect[ix].Position = new Vector2(x, y);
                        m_SprEffect[ix].Scale = new Vector2(0F, 0F);
                        m_SprEffect[ix].Color = new WrpColor(255, 255, 255, 255);
                        m_SprEffect[ix].Blend = 1;
                        break;
                    case EFFECTKIND_ALLCLEAR:
                        m_SprEffect[ix].Attach( Data().SpdFont[ 81 ] );
                        m_SprEffect[ix].Position = new Vector2(x, y);
                        m_SprEffect[ix].Scale = new Vector2(1F, 1F);
                        m_SprEffect[ix].Color = new WrpColor(255, 255, 255, 255);
                        m_SprEffect[ix].Blend = 1;
                        break;
                    case EFFECTKIND_ACVALUE:
                        // For ACVALUE the stone argument is used as a digit image index.
                        m_SprEffect[ix].Attach( Data().SpdNums1[ stone ] );
                        m_SprEffect[ix].Position = new Vector2(x, y);
                        m_SprEffect[ix].Scale = new Vector2(1F, 1F);
                        m_SprEffect[ix].Color = new WrpColor(255, 255, 255, 255);
                        m_SprEffect[ix].Blend = 1;
                        break;
                    case EFFECTKIND_PICKUP:
                        // Pickups use frame 4 of the stone's own body image and normal blending.
                        m_SprEffect[ix].Attach( Data().SpdGmObjs[ stone ][ 4 ] );
                        m_SprEffect[ix].Position = new Vector2(x, y);
                        m_SprEffect[ix].Scale = new Vector2(1F, 1F);
                        m_SprEffect[ix].Color.ARGB( 255, 255, 255, 255 );
                        m_SprEffect[ix].Blend = 0;
                        m_EffectValue1[ix] = (int)x;
                        m_EffectValue2[ix] = (int)y;
                        // The start position and a random sideways offset for the landing point
                        // are saved for the flight in UpdateEffect.
                        m_EffectValue3[ix] = 30 - Random(60);
                        break;
                    default:
                        throw new System.Exception("illegal effect kind");
                    }
                    m_SprEffect[ix].Visible = true;
                    m_EffectWork[ix] = kind;
                    m_EffectAnmCnt[ix] = 0;
                    return true;
                }
            }
            return false;
        }
        
        //
        private void EntryDeleteEffect(int del, int rensa)
        {
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                for (int iy = 0; iy < GRID_ROW; iy++)
                {
                    if ( m_ConditionMarker[ix][iy] )
                    {
                        // Kind 1 is EFFECTKIND_DELEFF; one burst is placed on each marked stone's
                        // sprite.
                        EntryEffect(1,
                                    m_SprStoneGrid[ix][iy].Position.X,
                                    m_SprStoneGrid[ix][iy].Position.Y,
                                    m_GridStone[ix][iy],
                                    del,
                                    rensa);
                    }
                }
            }
        }
        
        //
        private void EntryPickEffect()
        {
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                // This must run before DeleteStoneParam empties the grid, because it reads each
                // marked cell's colour; walking rows from the top only changes which slots the
                // effects take.
                for (int iy = GRID_ROW - 1; iy >= 0; iy--)
                {
                    if ( m_ConditionMarker[ix][iy] )
                    {
                        EntryEffect(EFFECTKIND_PICKUP,
                                    m_SprStoneGrid[ix][iy].Position.X,
                                    m_SprStoneGrid[ix][iy].Position.Y,
                                    m_GridStone[ix][iy],
                                    0,
                                    0);
                    }
                }
            }
        }
        
        //
        private void UpdateEffect()
        {
            for (int ix = 0; ix < EFFECT_MAX; ix++)
            {
                if (m_EffectWork[ix] != EFFECTKIND_NONE)
                {
                    bool isDelete = false;
                    m_EffectAnmCnt[ix]++;
                    switch (m_EffectWork[ix])
                    {
                    case EFFECTKIND_DELEFF:
                        // A deletion burst shows image anmCnt / 3: counts 1–2 show image 0, 3–5
                        // image 1, and so on. At count 12 it ends, having grown by 0.125 scale per
                        // frame to 1.375.
                        int delanime = m_EffectAnmCnt[ix] / 3;
                        if(!(delanime < 4))
                        {
                            isDelete = true;
                        } else {
                            m_SprEffect[ix].Attach( Data().SpdGmEffect[ delanime ] );
                            float sdelete = m_SprEffect[ix].Scale.X + 0.125F;
                            m_SprEffect[ix].Scale = new Vector2(sdelete, sdelete);
                        }
                        break;
                    case EFFECTKIND_ALLCLEAR:
                        // The all-clear label fades by 32 alpha per frame from 255, gone after 8
                        // frames, while growing 0.05 per frame.
                        int alpha = System.Math.Max(0, m_SprEffect[ix].Color.A() - 32);
                        m_SprEffect[ix].Color.A(alpha);
                        // 座標
                        float sx = m_SprEffect[ix].Scale.X + 0.05F;
                        float sy = m_SprEffect[ix].Scale.Y + 0.05F;
                        m_SprEffect[ix].Scale = new Vector2(sx, sy);
                        if (alpha == 0) {
                            isDelete = true;
                        }
                        break;
                    case EFFECTKIND_ACVALUE:
                        // Digit effects fade the same way but grow faster, 0.07 per frame.
                        int alpha2 = System.Math.Max(0, m_SprEffect[ix].Color.A() - 32);
                        m_SprEffect[ix].Color.A(alpha2);
                        // 座標
                        float sx2 = m_SprEffect[ix].Scale.X + 0.07F;
                        float sy2 = m_SprEffect[ix].Scale.Y + 0.07F;
                        m_SprEffect[ix].Scale = new Vector2(sx2, sy2);
                        if (alpha2 == 0) {
                            isDelete = true;
                        }
                        break;
                    case EFFECTKIND_PICKUP:
                        // Pickups advance two counts per frame, so the 40-count flight takes 20
                        // frames.
                        m_EffectAnmCnt[ix]++;
                        
                        // Horizontal position runs from the start x toward 105 plus the random
                        // offset, under m_SprSaisyu at x 105. Vertical position runs toward 840
                        // with a sine arc that lifts the stone up to 175 pixels at the midpoint.
                        float px = Amount01(m_EffectAnmCnt[ix], 0F, 40F);
                        float nx = Lerp(px, m_EffectValue1[ix], 105 + m_EffectValue3[ix]);
                        
                        float py = Amount01(m_EffectAnmCnt[ix], 0F, 40F);
                        float y = Lerp(py, m_EffectValue2[ix], 840F);
                        float ny = y - Sce.PlayStation.Core.FMath.Sin(Sce.PlayStation.Core.FMath.PI * py) * 175F;

                        m_SprEffect[ix].Position = new Vector2(nx, ny);
                        
                        // The pickup fades out over its last 8 counts, from 32 to 40.
                        float pa = 1F - Amount01(m_EffectAnmCnt[ix], 32F, 40F);
                        m_SprEffect[ix].Color.A((int)(pa * 255F));
                        
                        // Scale shrinks from 1 at the start to 0.5 on arrival, following ps² / 2 +
                        // 0.5.
                        float ps = 1F - py;
                        m_SprEffect[ix].Scale = new Vector2(ps * ps / 2F  + 0.5F, ps * ps / 2F  + 0.5F);

                        if (m_EffectAnmCnt[ix] >= 40)
                        {
                            isDelete = true;
                        }
                        break;
                    default:
                        throw new System.Exception("illegal effect kind");
                    }
                    
                    //
                    if (isDelete)
                    {
                        ClearEffect(ix);
                    }
                }
            }
        }
        
        //
        private void ClearRensa()
        {
            // Ends any popup at once, restoring full alpha so the next popup does not start faded
            // by the all-clear blinking.
            m_RensaMode = 0;
            m_RensaTimer = 0;
            m_SprCombo.Color.A(255);
            m_SprCombo.Visible = false;
            for (int ix = 0; ix < 2; ix++)
            {
                m_SprComboCnt[ix].Color.A(255);
                m_SprComboCnt[ix].Visible = false;
            }
            
            for (int ix = 0; ix < 8; ix++)
            {
                m_SprAddScore[ix].Color.A(255);
                m_SprAddScore[ix].Visible = false;
            }
        }

        //
        private void EntryRensaAllClear()
        {
            // The all-clear bonus is 1000 × (level + 1), 3,000 at level 2. It is shown in the
            // all-clear popup style and added at once.
            m_AllclearScore = 1000 * (m_Level + 1);
            
            m_RensaMode = 1;
            EntryRensaSub( 0, m_AllclearScore );
            AddScore( m_AllclearScore );
        }
        
        // 連鎖演出
        private void EntryRensa(int rensa, int score) {
            // Ignores a zero chain or zero score, which is what item 3's deletions produce.
            if (rensa <= 0 || score <= 0) {
                return;
            }

            m_RensaMode = 0;
            EntryRensaSub(rensa, score);
        }
        
        //
        private void EntryRensaSub(int rensa, int score)
        {            
            // Timer 1 starts the popup's rise in UpdateRensa.
            m_RensaTimer = 1;
            if (m_RensaMode == 0) {
                // 
                int num_mode = 0;
                // On a chain's first step, when the streak count is not 1, the popup shows the
                // streak count with font 80; otherwise it shows the chain count with font 79. Both
                // are capped at 99.
                if (rensa == 1 && m_ContiCount != 1) {
                    num_mode = 1;
                } else {
                    num_mode = 0;
                }
                
                int combo     = (num_mode == 0) ? 79 : 80;
                int num       = (num_mode == 0) ? System.Math.Min(rensa, 99) : System.Math.Min(m_ContiCount, 99);
            
                // Two-digit numbers move the label 35 pixels right to make room.
                int comboX    = (num >= 10) ? 375 : 340;
                int comboY    = 350;
                
                // 
                m_SprCombo.Attach( Data().SpdFont[ combo ] );
                m_SprCombo.Position = new Vector2(comboX, comboY);
                m_SprCombo.Visible = true;
                
                //
                BuildScoreSpriteRIGHT((int)(comboX - 230), (int)(comboY-40), m_SprComboCnt, 2, num, Data().SpdNums1, 0);
            } else if (m_RensaMode == 1) {
                //
                m_SprCombo.Attach( Data().SpdFont[ 81 ] );
                m_SprCombo.Position = new Vector2(270, 350);
                m_SprCombo.Visible = true;
                
                //
                m_SprComboCnt[0].Visible = false;
                m_SprComboCnt[1].Visible = false;
            }

            // 
            BuildScoreSpriteCENTER(70, 400, m_SprAddScore, 7, score, Data().SpdNums1, 0);

            // Visible digit sprites get a centred origin, so the all-clear effects launched from
            // their positions line up with each digit.
            for (int ix = 0; ix < 8; ix++) {
                if (m_SprAddScore[ix].Visible) {
                    OriginCentering( m_SprAddScore[ix] );
                }
            }
        }
        
        //
        private void UpdateRensa()
        {
            //
            if (m_RensaTimer <= 0) {
                return;
            }

            // The popup rises by (15 − min(timer, 15)) / 1.5 each frame: about 9.3 pixels at timer
            // 1, shrinking to 0 by timer 15.
            float offsetY = (15 - System.Math.Min(m_RensaTimer, 15)) / 1.5F;
            m_SprCombo.Position -= new Vector2(0F, offsetY);
            m_SprComboCnt[0].Position -= new Vector2(0F, offsetY);
            m_SprComboCnt[1].Position -= new Vector2(0F, offsetY);
            for (int ix = 0; ix < 8; ix++) {
                m_SprAddScore[ix].Position -= new Vector2(0F, offsetY);
            }
            
            m_RensaTimer++;
            
            if (m_RensaMode == 0) {
                // 通常の処理終了
                if (m_RensaTimer > 15) {
                    // A normal popup ends once the timer passes 15.
                    ClearRensa();
                }
            } else if (m_RensaMode == 1) {
                // At frame 15 the all-clear popup bursts into effects: one for the label and one
                // for each visible digit sprite. Digits are handed out by repeated % 10 and / 10,
                // and image 10 is used once the remaining value is 0.
                if (m_RensaTimer == 15) {
                    // エフェクト発生
                    EntryEffect(EFFECTKIND_ALLCLEAR, m_SprCombo.Position.X, m_SprCombo.Position.Y, -1, -1, -1);
                    
                    // 
                    int score = m_AllclearScore;
                    for (int ix = 0; ix < 8; ix++)
                    {
                        SpriteObjEX sprite = m_SprAddScore[ix];
                        if (sprite.Visible) {
                            float sx = sprite.Position.X;
                            float sy = sprite.Position.Y;
                            if (score != 0) {
                                EntryEffect(EFFECTKIND_ACVALUE, sx, sy, score % 10, -1, -1);
                            } else {
                                EntryEffect(EFFECTKIND_ACVALUE, sx, sy, 10, -1, -1);
                            }
                            score /= 10;
                        }
                    }
                }
                
                //
                if (m_RensaTimer > 15) {
                    // Frames 16 to 30 toggle the label and digits between alpha 0 and 255 every
                    // second frame; after frame 30 the popup clears.
                    if ((m_RensaTimer - 15)%2 == 0) {
                        int alpha = m_SprCombo.Color.A() == 255 ? 0 : 255;
                        m_SprCombo.Color.A(alpha);
                        for (int ix = 0; ix < 8; ix++)
                        {
                            m_SprAddScore[ix].Color.A(alpha);
                        }
                    }
                }
                
                //
                if (m_RensaTimer > 30) {
                    ClearRensa();
                }
            }
        }

        //
        private void StartupItem()
        {
            // Items start enabled only when save data holds at least one. The one-item lock and
            // both pause timers are reset for the new game or round.
            m_ItemUse = false;
            m_Item1Timer = 0;
            m_ItemBlank = 0;
            
            m_SprItem1.Disable( SaveData().GetItem1() <= 0 );
            m_SprItem1.Update( this );
            m_SprItem1mask1.Visible = false;    // アイテム表示
            m_SprItem1mask2.Visible = false;    // アイテム表示
            m_SprItem2.Disable( SaveData().GetItem2() <= 0 );
            m_SprItem2.Update( this );
            m_SprItem3.Disable( SaveData().GetItem3() <= 0 );
            m_SprItem3.Update( this );
        }

        //
        private void UpdateItem()
        {
            // アイテムの効果時間
            if (m_ItemBlank > 0) m_ItemBlank --;
            
            // Item 1's timer counts down by one per frame. While it is positive the overlay
            // pulses: alpha climbs 16 per frame and wraps to 0 past 255, and the scale follows
            // from 1 to 1.5.
            if (m_Item1Timer > 0)
            {
                m_Item1Timer --;
                m_SprItem1mask1.Visible = true;    // アイテム表示
                m_SprItem1mask2.Visible = true;    // アイテム表示

                int itemMask2Alpha = m_SprItem1mask2.Color.A() + 16;
                if ( itemMask2Alpha > 255 )
                {
                    itemMask2Alpha = 0;
                }
                m_SprItem1mask2.Color.A( itemMask2Alpha );
                float itemMask2scale = Lerp(itemMask2Alpha/255F, 1F, 1.5F);
                m_SprItem1mask2.Scale = new Vector2(itemMask2scale, itemMask2scale);
            }
            else
            {
                m_SprItem1mask1.Visible = false;    // アイテム表示
                m_SprItem1mask2.Visible = false;    // アイテム表示
            }
            
            // Items can only be activated in STATE_UPDATE; the timers above run in every state.
            if (m_State != STATE_UPDATE)
                return;
            
            // Hardware buttons L, Right and Left act as items 1, 2 and 3.
            bool isUseItem1 = GamePad.Info[Buttons.L].State == State.Down;
            bool isUseItem2 = GamePad.Info[Buttons.Right].State == State.Down;
            bool isUseItem3 = GamePad.Info[Buttons.Left].State == State.Down;
            
            m_SprItem1.Update( this );
            m_SprItem2.Update( this );
            m_SprItem3.Update( this );
            
            //
            if ( !m_ItemUse && SaveData().GetItem1() > 0 )
            {
                // Each item needs the per-level item allowance unused and a stock in save data;
                // using one decrements the stock and saves at once. Setting m_ItemUse also
                // disables the other two items in the same frame.
                m_SprItem1.Disable( false );
                if ( m_SprItem1.EvtRelease() || isUseItem1 )
                {
                    SaveData().SetItem1( SaveData().GetItem1() - 1 );
                    SaveData().Save();
                    m_ItemUse = true;
                    m_ItemFlush = true;
                    // Item 1 pauses the stock timer for 1,200 frames (60 × 20), and while it runs
                    // StateSupple skips refilling the queue when more than eight stones are
                    // waiting.
                    m_Item1Timer += 60 * 20;
                    isUseItem1 = false;
                    m_ItemLog1 ++;
                }
            }
            else
            {
                m_SprItem1.Disable( true );
            }


            if ( !m_ItemUse && SaveData().GetItem2() > 0 )
            {
                m_SprItem2.Disable( false );
                if ( m_SprItem2.EvtRelease() || isUseItem2 )
                {
                    SaveData().SetItem2( SaveData().GetItem2() - 1 );
                    SaveData().Save();
                    m_ItemUse = true;
                    m_ItemFlush = true;
                    // Item 2 removes the most common colour. m_RensaCount 1 scores the removal as
                    // a first chain step, STATE_STNDEL runs the deletion, and m_ItemBlank pauses
                    // the stock timer for 60 frames.
                    m_ItemBlank += 60;
                    int pick = ConditionMarkingForItem();
                    if (pick != 0) {
                        m_RensaCount = 1;
                        ClearHideLineSprite();
                        ChangeState( STATE_STNDEL );
                    }
                    isUseItem2 = false;
                    m_ItemLog2 ++;
                }
            }
            else
            {
                m_SprItem2.Disable( true );
            }


            if ( !m_ItemUse && SaveData().GetItem3() > 0 )
            {
                m_SprItem3.Disable( false );
                if ( m_SprItem3.EvtRelease() || isUseItem3 )
                {
                    SaveData().SetItem3( SaveData().GetItem3() - 1 );
                    SaveData().Save();
                    m_ItemUse = true;
                    m_ItemFlush = true;
                    m_ItemBlank += 60;
                    // Item 3 clears every locked stone. m_RensaCount is still 0 in play, so
                    // CalcScore gives 0 and no popup appears.
                    int pick = ConditionDeleteStoneUnlockForItem();
                    if (pick != 0) {
                        ClearHideLineSprite();
                        ChangeState( STATE_STNDEL );
                    }
                    isUseItem3 = false;
                    m_ItemLog3 ++;
                }
            }
            else
            {
                m_SprItem3.Disable( true );
            }
        }
        
        //
        private void UpdatePickbox()
        {
            // ピックスプライト更新
            bool isCasul = false;
            // While any pickup effect is in flight, m_SprSaisyu eases up toward y 885 by a quarter
            // of the remaining distance each frame; afterwards it eases back down toward 960 the
            // same way.
            for (int ix = 0; ix < EFFECT_MAX; ix++)
            {
                if (m_EffectWork[ix] == EFFECTKIND_PICKUP)
                {
                    isCasul = true;
                    break;
                }
            }
            
            if (isCasul)
            {
                float sabun = m_SprSaisyu.Position.Y - 885F;
                if (sabun < -1)
                {
                    m_SprSaisyu.Position = new Vector2(m_SprSaisyu.Position.X, 885F);
                }
                else
                {
                    m_SprSaisyu.Position -= new Vector2(0, sabun / 4);
                }
            }
            else
            {
                float sabun = m_SprSaisyu.Position.Y - 960F;
                if (sabun > 1)
                {
                    m_SprSaisyu.Position = new Vector2(m_SprSaisyu.Position.X, 960F);
                }
                else
                {
                    m_SprSaisyu.Position -= new Vector2(0, sabun / 4);
                }
            }
        }
        
        //
        private void UpdateLabo(int elapsedtime)
        {
            // A non-negative m_LaboAnim is applied once and then set to -1. A request of 0 returns
            // to idle, and 1 or 2 starts its animation for 3,000 ms. Requests repeated every
            // frame, as at game over, keep topping the timer up.
            if (m_LaboAnim >= 0)
            {
                if(m_LaboAnim == 0)
                {
                    if (m_SprLabo.GetAnime() != MyLabo.ANIME_NONE )
                    {
                        m_SprLabo.SetAnime(Data().LaboOwn , MyLabo.ANIME_NONE );
                    }
                    
                    m_LaboAnimTimer = 0;
                }
                else if(m_LaboAnim == 1)
                {
                    if (m_SprLabo.GetAnime() != MyLabo.ANIME_IWASA )
                    {
                        m_SprLabo.SetAnime(Data().LaboOwn, MyLabo.ANIME_IWASA );
                    }
                    
                    m_LaboAnimTimer = 3000;
                }
                else if(m_LaboAnim == 2)
                {
                    if (m_SprLabo.GetAnime() != MyLabo.ANIME_BYEBYE )
                    {
                        m_SprLabo.SetAnime(Data().LaboOwn, MyLabo.ANIME_BYEBYE );
                    }
                    
                    m_LaboAnimTimer = 3000;
                }
                m_LaboAnim = -1;
            }
            
            m_SprLabo.Update(g, elapsedtime);
            
            
            // 
            m_LaboAnimTimer -= elapsedtime;
            // When the timer runs out during animation 1 or 2, a request for 0 is queued and
            // applied on the next frame.
            if ( m_LaboAnimTimer <= 0)
            {
                m_LaboAnimTimer = 0;
                if ( m_SprLabo.GetAnime() == MyLabo.ANIME_IWASA ||
                     m_SprLabo.GetAnime() == MyLabo.ANIME_BYEBYE
                    ) {
                    m_LaboAnim = 0;
                }
            }
        }
        
        //
        private void ChangeState(int next) {
            // Every transition zeroes both shared counters, so each handler sees a counter of 0 on
            // its first frame, including StateFallStone, which counts milliseconds in m_Cnt.
            m_State = next;
            m_Cnt = 0;
            m_Cnt2 = 0;
        }
        
        private void StateStartup(int elapsedtime)
        {
            // 
            if (m_Cnt == 0) {
                // The one-time setup runs when m_Cnt is 0 and leaves m_Cnt at 1;
                // _StateStartup_ModeOne then uses it as its stock-filling counter.
                m_Cnt ++;
    
                Sound().PlaySe(CalterexTypes.Se.jgl_start);

                // A continue skips this block and keeps the score, level counters, gauges and item
                // logs.
                if (!isContinue) {
                    m_Level = 0;
                    m_Score = 0;
                    m_DispScore = 0;
                    m_AddScore = 0;
                    m_AllclearScore = 0;

                    m_RensaMax = 0;
                    m_DelMax = 0;
                    
                    m_DelCount = 0;
                    // The starting difficulty is given as deleted stones: GameLevel() × 45 goes
                    // through UpdateLevel's threshold table, so a GameLevel of 2 (90 stones)
                    // starts at level 2.
                    m_DelCount = LEVELUP_STONECNT * GameLevel();

                    // The play count goes up at each new game's start, before SaveScore uses it to
                    // update the average.
                    SaveData().SetPlayCount(SaveData().GetPlayCount() + 1);
                    SaveData().Save();
                    
                    if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                        m_BtlGain = 0;
                        m_BattleEiyouValue = SaveData().GetBattleEiyou();
                        m_BattleEiyouStock = SaveData().GetBattleStock();
                    }
                    
                    // 
                    m_ItemLogKabu = 0;
                    m_ItemLogEiyou = 0;
                    
                    m_ItemLog1 = 0;
                    m_ItemLog2 = 0;
                    m_ItemLog3 = 0;
                }
                
                if (GameMode() == CalterexTypes.GAMEMODE_BATTLE) {
                    // Each round draws a colour offset that GetLotStone and GetLotNextStone add to
                    // every colour.
                    m_BattleStoneOfs = Random() % 9;

                    // Running scores reset only before the first round; later rounds keep the
                    // server's figures.
                    if (m_BattleRound == 0) {
                        m_BattleScoreOwn = 0;
                        m_BattleScoreOpp = 0;
                    }

                    m_BtlGain = 0;
                    
                    m_BattleEiyouValue = 0;
                    m_BattleEiyouStock = 0;
                    
                    // 30 seconds per round, counted down by CheckGameOver.
                    m_BattleTimelimit = BATTLE_TIMELIMIT;
                    
                    m_BattleRound ++;
                    m_SprBattleBoard.Reset();
                    
                    // 
                    if (m_BattleRound == 1) {
                        // Round 1 starts at level 3, round 2 at level 2 and later rounds at 0;
                        // UpdateLevel leaves it unchanged in battle mode.
                        m_Level = 3;
                    } else if (m_BattleRound == 2) {
                        m_Level = 2;
                    } else {
                        m_Level = 0;
                    }
                }

                // 石を出す
                m_MoveStockOut = 0; // 2015.2.12 仕様修正・・追加
                // With m_MoveStockOut at 0, each startup shift moves the whole stock left and adds
                // a stone at slot 6.
                m_MoveStockOut = 0;
                m_stockingStone = -1;
                for (int ix = 0; ix < GRID_CLM; ix++)
                {
                    for (int iy = 0; iy < GRID_ROW; iy++)
                    {
                        m_GridStone[ix][iy] = -1;
                        m_GridLock[ix][iy] = LOCK_DISABLE;
                    }
                }
                // A continue keeps queue slots 0 to 7 and empties only the top row, 8 to 14.
                if (!isContinue) {
                    for (int ix = 0; ix < NEXT_NUM; ix++)
                    {
                        m_SprStoneNexts[ix].stone = -1;
                        StoneSpriteReset(m_SprStoneNexts[ix], m_SprStoneNexts[ix].stone);
                    }
                } else {
                    // These are the slots that the startup fall drops onto the board.
                    for (int ix = 8; ix < NEXT_NUM; ix++)
                    {
                        m_SprStoneNexts[ix].stone = -1;
                        StoneSpriteReset(m_SprStoneNexts[ix], m_SprStoneNexts[ix].stone);
                    }
                }
                
                // 
                m_SuppleStone = -1;
                
                //
                for (int ix = 0; ix < GRID_CLM; ix++)
                {
                    for (int iy = 0; iy < GRID_ROW; iy++)
                    {
                        m_ConditionMarker[ix][iy] = false;
                    }
                }

                // 盤面
                m_BanmenMode = 0;
                m_BanmenBlink = 0;

                //
                m_ArrowBlink = 0;
                m_ArrowTimer = 0;

                //
                m_RensaMode = 0;
                m_RensaCount = 0;
                m_RensaTimer = 0;
                m_ContiCount = 0;
            
                // 
                m_SprField1.Color.ARGB( 255, 255, 255, 255 );
                // The warning layer starts fully transparent.
                m_SprField2.Color.ARGB( 0, 255, 255, 255 );
                m_SprUpMask1.Color.ARGB( 255, 255, 255, 255 );
                m_SprRightMask1.Color.ARGB( 255, 255, 255, 255 );
                m_SprLeftBar.Color.ARGB( 255, 255, 255, 255 );
                m_SprRightBar.Color.ARGB( 255, 255, 255, 255 );

                // 
                m_LaboAnim = 0;
                m_LaboAnimTimer = 0;
    
                //
                ClearEffect();
                ClearRensa();
                ClearHideLineSprite();
                StartupStoneParam();
                ResetStoneSprite();
                
                // 
                m_SprFade.Visible = false;
                // The start logo is reset to full size and opacity, because the previous round or
                // game left it grown and faded.
                m_SprLogo.Attach( Data().SpdFont[ 56 ] );
                m_SprLogo.Position = new Vector2(320F, 370F);
                m_SprLogo.Scale = new Vector2(1F, 1F);
                m_SprLogo.Color.A(255);
                m_SprLogo.Visible = true;
                // Fixed header digits and item buttons are drawn after the level and score values
                // above are set.
                StartupScore();
                StartupItem();
            }
            
            // 
            if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                // 
                _StateStartup_ModeOne( elapsedtime );
            } else {
                // 
                _StateStartup_ModeBattle( elapsedtime );
            }
        }
        
        // 
        private void _StateStartup_ModeOne(int elapsedtime)
        {
            bool isFall;
            float scale;
            int alpha;

            if (!isContinue) {
                isFall = false;
                // For m_Cnt2 0 to 88 a push is tried every fourth frame, 23 tries in all; a try
                // fails while slot 14 is still occupied. At frame 92 the fall starts, and from
                // frame 93 FallStoneParam drops the top queue row onto the empty board until
                // nothing falls.
                if (m_Cnt2 <= (GRID_CLM+NEXT_NUM) * 4) {
                    // 初期化用
                    if (m_Cnt2 % 4 == 0 ) {
                        PushNextStone();
                    }
                }
                else if ( m_Cnt2 == ((GRID_CLM+NEXT_NUM) * 4 + 4) ) {
                    //
                    StartFallStoneParam();
                }
                else if ( m_Cnt2 > ((GRID_CLM+NEXT_NUM) * 4 + 4) )
                {
                    // 落とす
                    if (!FallStoneParam(elapsedtime)) {
                        isFall = true;
                    }
                }
                m_Cnt2 ++;


                // m_Cnt runs from 1 to 28 while stones are available. Each frame animates the
                // incoming stone, and every fourth frame shifts it into the stock, filling all 7
                // slots. m_Cnt does not advance while the queue front has not arrived.
                if (m_Cnt < 7*4 + 1) {
                    // 先取りしない
                    if (m_stockingStone == -1) {
                        m_stockingStone = PopNextStone();
                        
                        // 2015.2.12 追加・・最初の石はあらかじめ・・
                        if (m_stockingStone != -1) {
                            StoneSpriteAttach(m_SprStoneStockSpl, m_stockingStone);
                            m_SprStoneStockSpl.Position = new Vector2(NEXT_POSITIONS[ 0 ].X, NEXT_POSITIONS[ 0 ].Y);
                            m_SprStoneStockSpl.Visible = true;
                        }
                    }
                    
                    
                    if (m_stockingStone != -1) {
                        //
                        GamestartStoneSprite( m_Cnt - 1 );
                        
                        if (m_Cnt % 4 == 0 ) {
                            GamestartStoneParam();
                            ResetStoneSprite();
                        }

                        m_Cnt++;
                    }
                }
                else
                {
                    // The logo grows and fades from frame 92 on. Play begins only once the stock
                    // is full and the fall has finished.
                    if ( m_Cnt2 >= ((GRID_CLM+NEXT_NUM) * 4 + 4) )
                    {
                        scale = m_SprLogo.Scale.X + 0.1f;
                        alpha = Clamp( m_SprLogo.Color.A() - 16, 0, 255 );
                        m_SprLogo.Scale = new Vector2(scale, scale);
                        m_SprLogo.Color.A(alpha);
                    }

                    //
                    if (isFall) {
                        m_SprLogo.Visible = false;
                        // ConditionMarking here builds the hint list that StateUpdate draws on its
                        // first frame.
                        ConditionMarking();
                        ChangeState(STATE_UPDATE);
                    }
                }
            }
            else
            {
                // A continue refills only the top row of the queue: pushes are tried up to frame
                // 28, the fall starts at frame 32, and play resumes when it ends; the stock is
                // kept.
                isFall = false;
                if (m_Cnt2 <= 7 * 4) {
                    // 初期化用
                    if (m_Cnt2 % 4 == 0 ) {
                        PushNextStone();
                    }
                }
                else if ( m_Cnt2 == (7 * 4 + 4) ) {
                    //
                    StartFallStoneParam();
                }
                else if ( m_Cnt2 > (7 * 4 + 4) )
                {
                    // 落とす
                    if (!FallStoneParam(elapsedtime)) {
                        isFall = true;
                    }
                }
                m_Cnt2 ++;

                // 
                if ( m_Cnt2 >= (7 * 4 + 4) )
                {
                    scale = m_SprLogo.Scale.X + 0.1f;
                    alpha = Clamp( m_SprLogo.Color.A() - 16, 0, 255 );
                    m_SprLogo.Scale = new Vector2(scale, scale);
                    m_SprLogo.Color.A(alpha);
                }

                //
                if (isFall) {
                    m_SprLogo.Visible = false;
                    ConditionMarking();
                    ChangeState(STATE_UPDATE);
                }
            }
        }

        // 
        private void _StateStartup_ModeBattle(int elapsedtime)
        {
            // コンディションチェック
            if (m_Cnt == 1) {
                // On the first frame after setup, the bottom 2 + round rows (3 in round 1) are
                // filled with random stones. Up to nine times, any matches are removed and the
                // holes refilled; the tenth fill is kept as it is.
                int loop = 10;
                int max_clm = 2 + m_BattleRound;
                for (int ik=1; ik<=loop; ++ik) {
                    for (int ix = 0; ix < GRID_CLM; ix++) {
                        for (int iy = 0; iy < max_clm; iy++) {
                            if (m_GridStone[ix][iy] != -1) {
                                continue;
                            }
                            m_GridStone[ix][iy] = GetLotStone();
                        }
                    }
                    
                    //
                    if (ik != loop) {
                        int rensaCount = ConditionMarking();
                        if (rensaCount != 0) {
                            DeleteStoneParam();
                            continue;
                        }
                    }
                    
                    MarkerClear();
                    ResetStoneSprite();
                    break;
                }
                
                //
                m_SprLogo.Attach( Data().SpdFont[ 75 ] );
                m_SprLogo.Position = new Vector2(320F, 370F);
                if (m_BattleRound == 1) {
                    m_SprLogoSub1.Attach( Data().SpdFont[ 76 ] );
                } else if (m_BattleRound == 2) {
                    m_SprLogoSub1.Attach( Data().SpdFont[ 77 ] );
                } else {
                    m_SprLogoSub1.Attach( Data().SpdFont[ 82 ] );
                }
                m_SprLogoSub1.Position = new Vector2(320F, 370F + 80F);
                m_SprLogoSub1.Scale = new Vector2(1F, 1F);
                m_SprLogoSub1.Color.A(255);
                m_SprLogoSub1.Visible = true;
            } else if (m_Cnt == 2) {
                // The name labels appear one frame after the board is built.
                m_UIBattle.Visible = true;
            }
            
            //
            m_Cnt ++;
            
            //
            int ox = m_Cnt - 2;
            // ox counts frames from the end of setup, and pushes are tried every fourth frame up
            // to ox 56.
            if (ox <= (NEXT_NUM - 1) * 4) {
                // 初期化用
                if (ox % 4 == 0 ) {
                    PushNextStone();
                }
            }
            
            // 
            if (m_StockStone[0] == -1) {
                // 先取りしない
                if (m_stockingStone == -1) {
                    // The stock fills until slot 0 holds a stone, which takes seven shifts. m_Cnt2
                    // drives the four-frame shift cycle here because m_Cnt is the overall startup
                    // timer.
                    m_stockingStone = PopNextStone();
                    
                    // 2015.2.12 追加・・最初の石はあらかじめ・・
                    if (m_stockingStone != -1) {
                        StoneSpriteAttach(m_SprStoneStockSpl, m_stockingStone);
                        m_SprStoneStockSpl.Position = new Vector2(NEXT_POSITIONS[ 0 ].X, NEXT_POSITIONS[ 0 ].Y);
                        m_SprStoneStockSpl.Visible = true;
                        
                        m_Cnt2 = 0;
                    }
                }
                
                
                if (m_stockingStone != -1) {
                    m_Cnt2 ++;
                    
                    //
                    GamestartStoneSprite( m_Cnt2 - 1 );
                    
                    if (m_Cnt2 % 4 == 0 ) {
                        GamestartStoneParam();
                        ResetStoneSprite();
                    }
                }
            }

            //
            if (ox > 24*4) {
                // After ox 96 the logo switches image and both logos grow and fade; 16 frames
                // later (ox 112) hints are built and play starts.
                int oxx = ox - 24*4;
                float scale = m_SprLogo.Scale.X + 0.1f;
                int alpha = Clamp( m_SprLogo.Color.A() - 16, 0, 255 );

                m_SprLogo.Attach( Data().SpdFont[ 56 ] );
                m_SprLogo.Position = new Vector2(320F, 370F);
                m_SprLogo.Scale = new Vector2(scale, scale);
                m_SprLogo.Color.A(alpha);
                m_SprLogoSub1.Scale = new Vector2(scale, scale);
                m_SprLogoSub1.Color.A(alpha);

                //
                if (oxx >= 4*4) {
                    //
                    m_SprLogo.Visible = false;
                    m_SprLogoSub1.Visible = false;
                    
                    ConditionMarking();
                    ChangeState(STATE_UPDATE);
                }
            }
        }

        //
        private void StateUpdate(int elapsedtime)
        {
            // Hint segments are rebuilt once each time play resumes, from the markers the last
            // ConditionMarking left.
            if (m_Cnt == 0) {
                ResetHideLineSprite();
                m_Cnt = 1;
            }
            
            
            // directional button
            bool isInputButton = false;
            // Holding R pushes at the cursor column on every frame it is down.
            if ( GamePad.Info[ Buttons.R ].State == State.Down )
            {
                isInputButton = true;
            }
            
            //
            for (int ix = 0; ix < GRID_CLM; ix++)
            {
                // A slash on a stock stone, or R with the cursor on that column, selects the
                // column; only the first matching column in a frame is used.
                if ( IsSlashStone(m_SprStoneStock[ix]) || ( isInputButton && m_Cursor == ix) ) {
                    if (!Sound().IsPlaySe(CalterexTypes.Se.se_slash)) {
                        Sound().PlaySe(CalterexTypes.Se.se_slash);
                    }
                    
                    m_Cursor = ix;
                    m_MoveStockOut = ix;
                    ClearHideLineSprite();
                    // Row 6 occupied means the push would overflow, so the miss animation plays
                    // instead of a push.
                    if ( IsFullStoneParam(m_MoveStockOut) )
                    {
                        ChangeState(STATE_SPLMISS);
                    }
                    else
                    {
                        ChangeState(STATE_SUPPLE);
                    }
                    return;
                }
            }
        }

        //
        private void StateSuppleMiss(int elapsedtime)
        {
            // The sprite bump runs for m_Cnt 0 to 3; the scream at frame 2 uses the colour of the
            // stone in row 6.
            SuppleMissStoneSprite( m_Cnt );
            if (m_Cnt == 2) {
                int iStoneColor = m_GridStone[ m_MoveStockOut ][ 6 ];
                // Sound ids are laid out per colour starting from se_wk_scream1.
                int seGetColor = (int)CalterexTypes.Se.se_wk_scream1+(iStoneColor%9);
                Sound().PlaySE(seGetColor); // 石の色ごとの音声
            }

            m_Cnt ++;
            // After four frames the sprites snap back and play resumes with nothing changed.
            if (m_Cnt > 3) {
                ResetStoneSprite();
                ChangeState(STATE_UPDATE);
            }
        }

        //
        private void StateSupple(int elapsedtime)
        {
            // The entry frame draws the preview stone, takes the queue front for the stock, and
            // refills the queue.
            if (m_Cnt == 0)
            {
                //指定された石をセット
                m_SuppleStone = GetLotStone();

                // 最新スプライトに作ってしまう
                StoneSpriteAttach(m_SprStoneNextSpl, m_SuppleStone);
                // The preview grows in from scale 0 over the animation frames.
                m_SprStoneNextSpl.Scale = new Vector2(0F, 0F);
                m_SprStoneNextSpl.Visible = true;

                //
                m_stockingStone = PopNextStone();

                // 2015.2.12 追加・・最初の石はあらかじめ・・
                StoneSpriteAttach(m_SprStoneStockSpl, m_stockingStone);
                // The incoming stock stone starts at queue slot 0's position.
                m_SprStoneStockSpl.Position = new Vector2(NEXT_POSITIONS[ 0 ].X, NEXT_POSITIONS[ 0 ].Y);
                m_SprStoneStockSpl.Visible = true;

                // ネクストから出す
                bool isPush = true;
                // With item 1 active, the queue is not refilled while more than eight stones wait,
                // so with the timer paused the queue shrinks.
                if (m_Item1Timer > 0) {
                    if (GetNextStoneCount() > 8) {
                        isPush = false;
                    }
                }

                if (isPush) {
                    PushNextStone();
                }
            }

            // 対象行をずらす演出
            SuppleStoneSprite();
            m_Cnt ++;
            // After five animation frames (m_Cnt 0 to 4) the push is committed to the arrays and
            // matches are checked.
            if (m_Cnt > 4)
            {
                SuppleStoneParam();
                ResetStoneSprite();
                
                m_SprStoneNextSpl.Visible = false;

                //
                ChangeState(STATE_CHKMRK);
            }
        }

        //
        private void StateCheckMarker(int elapsedtime)
        {
            int check = ConditionMarking();
            if ( check != 0 ) {
                // ConditionMarking returns 0 or 1, so this runs for every match: it lengthens the
                // chain, and a move's first chain step extends the streak.
                if ( ( check & 0x1 ) != 0) {
                    m_RensaCount ++;
                    
                    if (m_RensaCount == 1) {
                        m_ContiCount ++;
                    }
                    m_RensaMax = System.Math.Max(m_RensaCount, m_RensaMax);
                }
                
                if (m_RensaCount >= 2) {
                    // A chain of two or more triggers labo animation 1.
                    m_LaboAnim = 1;
                }

                //
                ResetStoneSprite();

                //
                for (int ix = 0; ix < 7; ix++)
                {
                    // The stock masks stay up from here until a check finds nothing.
                    m_SprStoneStockMask[ix].Visible = true;
                }

                ChangeState(STATE_STNDEL);
            } else {
                //
                if (m_RensaCount == 0) {
                    // A move that cleared nothing breaks the streak.
                    m_ContiCount = 0;
                }

                // 栄養っぽい回復タイム付与
                if (m_RensaCount >= 2) {
                    // Gauge gain for chains of two or more is the stones cleared this move × the
                    // chain length, halved in battle, plus 10 per step beyond two up to 50. In
                    // one-player mode it is then scaled by GameHosei() / 100 when that is
                    // positive. 12 stones in a 3-chain in one-player mode with no correction give
                    // 36 + 10 = 46.
                    int eiyouValue = m_BtlGain * m_RensaCount;
                    if (GameMode() == CalterexTypes.GAMEMODE_BATTLE) {
                        eiyouValue = (int)(eiyouValue * 0.5F);
                    }
                    if (m_RensaCount >= 3) {
                        eiyouValue += System.Math.Min((m_RensaCount - 2) * 10, 50);
                    }
                    
                    // 難易度補正
                    if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                        float hosei = GameHosei() > 0 ? (float)GameHosei() / 100F : 1F;
                        eiyouValue = (int)((float)eiyouValue * hosei);
                    }
                   
                    
                    m_BattleEiyouValue += eiyouValue;
                    
                    // Each full 100 becomes one stock, capped at 99, and the remainder stays: 146
                    // becomes one more stock and 46.
                    if (m_BattleEiyouValue >= 100)
                    {
                        int plus = m_BattleEiyouValue / 100;
                        m_BattleEiyouStock = System.Math.Min(m_BattleEiyouStock + plus, 99);
                        m_BattleEiyouValue = m_BattleEiyouValue % 100;
                        m_ItemLogEiyou += plus;
                    }
                    
                    if (eiyouValue > 0) {
                        Sound().PlaySe(CalterexTypes.Se.se_gauge);
                    }
                }
                
                // The best single-move deletion count is kept before the per-move count resets.
                m_DelMax = System.Math.Max(m_DelMax, m_BtlGain);
                m_RensaCount = 0;
                m_BtlGain = 0;
    
                // 全消し判定
                if ( CountStoneParam() == 0 ) {
                    // A board left empty at the end of a move also earns the all-clear bonus.
                    Sound().PlaySe(CalterexTypes.Se.jgl_alldelete);
                    EntryRensaAllClear();
                }

                // 表示中のストックをもとに戻す
                for (int ix = 0; ix < 7; ix++)
                {
                    m_SprStoneStockMask[ix].Visible = false;
                }
                
                //
                ChangeState(STATE_UPDATE);
            }
        }

        //
        private void StateStoneDelete(int elapsedtime)
        {
            // The entry frame scores the marked stones, starts the effects and the popup, and
            // frees neighbouring locks.
            if (m_Cnt == 0) {
                int deletecount = MarkerCount();
                if (deletecount > 0) {
                    // 多いほど予告などを豪華にする
                    int pad = 0;
                    // The match sound rises with the chain: se_match1 for step 1, up to the
                    // seventh sound for step 7 and beyond.
                    pad = Clamp(m_RensaCount, 1, 7) - 1;
                    Sound().PlaySE((int)CalterexTypes.Se.se_match1 + pad);
                    
                    // スコア加算
                    int score = 0;
                    // Scored with the current chain and streak counts; m_BtlGain gathers the
                    // move's total for the gauge.
                    score += AddScore( deletecount, m_RensaCount, m_ContiCount );
                    m_BtlGain += deletecount;
                    
                    // 消去予告
                    EntryDeleteEffect( deletecount, m_RensaCount );
                    
                    //
                    EntryRensa( m_RensaCount, score );
                }

                // Unlocking happens on the entry frame so the freed locks animate alongside the
                // stones, and before DeleteStoneParam, which turns them into DISABLE.
                ConditionDeleteStoneUnlock();
            }
            
            //
            DeleteStoneSprite(m_Cnt);
            m_Cnt ++;
            // Eleven animation frames (m_Cnt 0 to 10) run before the deletion is applied.
            if (m_Cnt > 10) {
                // ピックアップ演出
                EntryPickEffect();
                
                //
                int delcnt = DeleteStoneParam();
                // Deleted stones count toward the level through UpdateLevel.
                if (delcnt > 0) {
                    m_DelCount += delcnt;
                }

                // Stones above the holes drop at once in the data, and ResetStoneSprite shows the
                // compacted board.
                StuffStoneParam();
                ResetStoneSprite();
                
                // 全消し判定
                if ( CountStoneParam() == 0 ) {
                    Sound().PlaySe(CalterexTypes.Se.jgl_alldelete);
                    EntryRensaAllClear();
                    
                    // After an all-clear the queue is refilled and dropped through FALLSTONEFULL,
                    // instead of checking an empty board.
                    ChangeState(STATE_FALLSTONEFULL);
                } else {
                    ChangeState(STATE_CHKMRK);
                }
            }
        }

        //
        private void StateGameOver(object g, int elapsedtime)
        {
            // 
            if (m_Cnt == 0)
            {
                // Entry frame: the alert loop stops and, in one-player mode, the result music
                // starts.
                Sound().StopSe(CalterexTypes.Se.se_alert);
                if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                    Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_result, true);
                }

                // The fade starts transparent and darkens below.
                m_SprFade.Visible = true;
                m_SprFade.Color.A(0);

                // 画像
                if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                    m_SprLogo.Attach( Data().SpdFont[ 68 ] );
                    m_SprLogo.Position = new Vector2(320F, 370F);
                } else {
                    m_SprLogo.Attach( Data().SpdFont[ 63 ] );
                    if (m_BattleRound == 1) {
                        m_SprLogo.Position = new Vector2(290F, 370F);
                        m_SprLogoSub1.Attach( Data().SpdFont[ 76 ] );
                        m_SprLogoSub1.Position = new Vector2(440F, 370F);
                        m_SprLogoSub1.Scale = new Vector2(1F, 1F);
                    } else if (m_BattleRound == 2) {
                        m_SprLogo.Position = new Vector2(290F, 370F);
                        m_SprLogoSub1.Attach( Data().SpdFont[ 77 ] );
                        m_SprLogoSub1.Position = new Vector2(440F, 370F);
                        m_SprLogoSub1.Scale = new Vector2(1F, 1F);
                    } else {
                        m_SprLogo.Position = new Vector2(200F, 370F);
                        m_SprLogoSub1.Attach( Data().SpdFont[ 82 ] );
                        m_SprLogoSub1.Position = new Vector2(430F, 370F);
                        m_SprLogoSub1.Scale = new Vector2(1.15f, 1.15f);
                    }
                    m_SprLogoSub1.Color.A(255);
                    m_SprLogoSub1.Visible = true;
                    m_SprLogoSub2.Attach( Data().SpdFont[ 64 ] );
                    m_SprLogoSub2.Position = new Vector2(320F, 370F + 80F);
                    m_SprLogoSub2.Scale = new Vector2(1F, 1F);
                    m_SprLogoSub2.Color.A(255);
                    m_SprLogoSub2.Visible = true;
                }
                m_SprLogo.Scale = new Vector2(1F, 1F);
                m_SprLogo.Color.A(255);
                m_SprLogo.Visible = true;

                //
                ClearHideLineSprite();
            }

            //
            int alpha = System.Math.Min(192, m_SprFade.Color.A() + 10);
            // The fade darkens by 10 alpha per frame up to 192, the same level the give-up path
            // uses.
            m_SprFade.Color.A(alpha);
            
            //
            if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                _StateGameOver_ModeOne(g, elapsedtime);
            } else {
                _StateGameOver_ModeBattle(g, elapsedtime);
            }
        }
        
        // 
        private void _StateGameOver_ModeOne(object g, int elapsedtime)
        {
            // Requests labo animation 2 every frame; after 60 more frames the continue dialog
            // follows.
            m_LaboAnim = 2;
            
            //
            m_Cnt++;
            // The logo hides as the dialog opens.
            if (m_Cnt > 60) {
                m_SprLogo.Visible = false;
                ChangeState(STATE_CONTINUE);
            }
        }
        
        // 
        private void _StateGameOver_ModeBattle(object g, int elapsedtime)
        {
            SceneNetworkConnect scene = null;
            
            if (m_Cnt == 0) {
                // 通信開始
                if (GameMode() == CalterexTypes.GAMEMODE_BATTLE) {
                    // Gauge progress is sent as one number, stock × 100 + value, so 2 stocks and
                    // 46 give 246. wincond is 1 when the board filled up and 0 when the clock ran
                    // out.
                    int eiyou = m_BattleEiyouStock * 100 + m_BattleEiyouValue;
                    int wincond = !IsFullStoneParam() ? 0 : 1;
                    scene = (SceneNetworkConnect)InstanceNetworkScene(g);
                    scene.StartBattleResult(
                        Match().matchid,
                        m_BattleRound,
                        m_Score,
                        m_DelCount,
                        eiyou,
                        m_ItemLog1,
                        m_ItemLog2,
                        m_ItemLog3,
                        wincond
                    );
                }
            }

            m_Cnt ++;

            // Frames 21 to 59 run the stone fade-out with its counter starting at 1. Frame 60
            // empties the board without counting any deletions, and from frame 61 the upload
            // result is polled.
            if (20 < m_Cnt && m_Cnt < 60) {
                GameendStoneSprite(m_Cnt - 20);
            } else if (60 == m_Cnt) {
                // 実質クリアするけど、消した事にはしない
                for (int ix = 0; ix < GRID_CLM; ix++) {
                    for (int iy = 0; iy < GRID_ROW; iy++) {
                        m_GridStone[ix][iy] = -1;
                        m_GridLock[ix][iy] = LOCK_DISABLE;
                    }
                }
                DeleteStoneParam();
                ResetStoneSprite();
            } else if (60 < m_Cnt) {
                // The same network scene started on the entry frame is polled until its result is
                // known.
                scene = (SceneNetworkConnect)InstanceNetworkScene(g);
                if (scene.GetResult() != SceneNetworkConnect.CONNECTRESULT_UNKNOWN) {
                    if (scene.GetResult() == SceneNetworkConnect.CONNECTRESULT_SUCCEEDED) {
                        // 通信終了
                        ArgBattle battle = scene.GetBattle();

                        // バトル後のアイテム個数
                        SaveData().SetItem1(battle.ownitem1);
                        SaveData().SetItem2(battle.ownitem2);
                        SaveData().SetItem3(battle.ownitem3);
                        SaveData().Save();
                        
                        // 
                        if (battle.response == 0) {
                            ChangeState(STATE_BATTLEWAIT);
                        } else {
                            ChangeState(STATE_ERROR);
                        }
                    } else {
                        //
                        ChangeState(STATE_ERROR);
                    }
                    
                    // 次の通信を考えて、強制リセット
                    if (m_State != STATE_ERROR) {
                        // Going through ChangeState resets the counters, so the waiting sequence
                        // starts at step 0.
                        ChangeState(STATE_BATTLEWAIT);
                    }
                    
                    //
                    CloseNetworkScene(g);
                }
            }
        }
        
        //
        private void StateBattleWait(object g, int elapsedtime)
        {
            SceneNetworkConnect scene = null;
            SceneBattle battle = null;
            
            // Step 0 hides the board header, logos and names and shows the waiting image.
            if (m_Cnt == 0) {
                m_SprLogo.Visible = false;
                m_SprLogoSub1.Visible = false;
                m_SprLogoSub2.Visible = false;
                m_SprBattleBoard.Hide();
                m_UIBattle.Visible = false;
                m_SprWaiting.Reset(this, 51, 54);
                m_SprWaiting.Position(320F, 560F);

                m_Cnt = 1;
                m_Cnt2 = 0;
            } else if (m_Cnt == 1) {
                // 対戦できるか待機・・
                scene = (SceneNetworkConnect)InstanceNetworkScene(g);
                // Step 1 sends the wait request for this match and round; step 2 polls it each
                // frame.
                scene.StartBattleWait(Match().matchid, m_BattleRound);

                m_SprWaiting.Elapsed( elapsedtime );

                m_Cnt = 2;
                m_Cnt2 = 0;
            } else if (m_Cnt == 2) {
                m_SprWaiting.Elapsed( elapsedtime );

                m_Cnt2 ++;
                
                scene = (SceneNetworkConnect)InstanceNetworkScene(g);
                if (scene.GetResult() != SceneNetworkConnect.CONNECTRESULT_UNKNOWN) {
                    if (scene.GetResult() == SceneNetworkConnect.CONNECTRESULT_SUCCEEDED) {
                        ArgBattle arg = scene.GetBattle();
                        
                        //
                        if (arg.response == 0) {
                            // 一定時間マッチしなかったら、ネットワークを閉じて待機をやりなおす
                            if (m_Cnt2 > 200) {
                                // With response 0 the opponent is not ready yet. After more than
                                // 200 polls the connection is closed and step 1 sends a new
                                // request.
                                CloseNetworkScene(g);
                                
                                // 再起動
                                m_Cnt = 1;
                            }
                        } else if (arg.response == 1 || arg.response == 3) {
                            // Responses 1 and 3 carry the round's scores. The battle sub-scene is
                            // opened and given both players' names, icons, and start, added and
                            // end scores.
                            m_BattleScoreOwn = arg.ownscore;
                            m_BattleScoreOpp = arg.oppscore;
                            m_BattleBonus = arg.bonus;
                            m_BattleEnd = arg.details;
                            
                            m_SprWaiting.Visible( false );
                            
                            SceneManager().CallScene( g, CalterexTypes.SCENE_BATTLE );
                            battle = SceneManager().SubScene( CalterexTypes.SCENE_BATTLE ) as SceneBattle;
                            
                            battle.Argument().ownstone = SaveData().GetIcon();
                            battle.Argument().ownname = SaveData().GetUsername();
                            battle.Argument().ownstartscore = arg.ownstart;
                            battle.Argument().ownaddscore = arg.ownadd;
                            battle.Argument().ownendscore = arg.ownscore;
                            battle.Argument().oppstone = Match().opponent.avtIc;
                            battle.Argument().oppname = Match().opponent.name;
                            battle.Argument().oppstartscore = arg.oppstart;
                            battle.Argument().oppaddscore = arg.oppadd;
                            battle.Argument().oppendscore = arg.oppscore;
                            battle.Argument().scoremax = BATTLE_SCOREMAX;
                            battle.Argument().round = m_BattleRound;
                            battle.Argument().result = arg.result;

                            m_Cnt = 3;
                            
                            //
                            CloseNetworkScene(g);
                        } else if (arg.response == 2) {
                            // Response 2, or a failed connection, leads to the error dialog.
                            ChangeState(STATE_ERROR);
                            
                            //
                            CloseNetworkScene(g);
                        }
                    } else {
                        //
                        ChangeState(STATE_ERROR);
                        
                        //
                        CloseNetworkScene(g);
                    }
                }
            } else if (m_Cnt == 3) {
                battle = SceneManager().SubScene( CalterexTypes.SCENE_BATTLE ) as SceneBattle;
                // When the battle scene ends, a non-zero m_BattleEnd finishes the match through
                // the result state. Otherwise the next round starts from STATE_STARTUP, which
                // increments m_BattleRound.
                if ( battle.IsEnd() ) {
                    SceneManager().ExitScene( g, CalterexTypes.SCENE_BATTLE );
                    
                    if (m_BattleEnd != 0) {
                        ChangeState(STATE_RESULT);
                    } else {
                        isContinue = false;
                        isContinueLevel = 0;
                        ChangeState(STATE_STARTUP);
                    }
                }
            }
        }
        
        // 
        private void StateResult(object g, int elapsedtime)
        {
            if (GameMode() == CalterexTypes.GAMEMODE_ONE) {
                _StateResult_ModeOne(g, elapsedtime);
            } else {
                _StateResult_ModeBattle(g, elapsedtime);
            }
        }

        private void _StateResult_ModeOne(object g, long elapsedtime)
        {
            SceneResult scene = null;
            
            // The entry frame saves the score and opens the result scene with it.
            if (m_Cnt == 0) {
                m_Cnt = 1;
                FlushScore();
                SceneManager().CallScene( g, CalterexTypes.SCENE_RESULT );
                scene = SceneManager().SubScene( CalterexTypes.SCENE_RESULT ) as SceneResult;
                
                // The old high score is read before SaveScore overwrites it, so isNewRecord
                // compares against the previous best.
                int score = SaveData().GetHiScore();
                bool isNewRecord = m_Score > score;
                
                //
                SaveScore();
                
                // スコアハイスコア更新処理
                scene.Score( m_Score );
                scene.HighScore( score );
                scene.IsHighScore( isNewRecord );
                
                //
                InstanceAdBanner(g);
            } else {
                scene = SceneManager().SubScene( CalterexTypes.SCENE_RESULT ) as SceneResult;
            }
            
            //
            m_LaboAnim = 2;
            
            // リザルトを終了し、次シーンへ
            if ( scene.IsTouchModeSelect() ) {
                Sound().PlaySe(CalterexTypes.Se.se_button_ok);
                // Both choices upload the score first; resultNext decides what follows a
                // successful upload.
                resultNext = RESULT_NEXT_TITLE;
                ChangeState(STATE_CONNECTING);
                CloseAdBanner(g);
            } else if ( scene.IsTouchRetry() ) {
                Sound().PlaySe(CalterexTypes.Se.se_button_ok);
                resultNext = RESULT_NEXT_RETRY;
                ChangeState(STATE_CONNECTING);
                CloseAdBanner(g);
            }
        }
        
        /// <summary>
        /// Battle end screen driven by m_Cnt. The first frame prepares the logo, the subtitle
        /// chosen by m_BattleEnd and the bonus digits, the last two hidden. Frames 31 to 60 fade
        /// the subtitle in while it shrinks from double size. Frames 61 to 65 pop the bonus in from
        /// 1.5× scale. After frame 100 the matching scene follows.
        /// </summary>
        private void _StateResult_ModeBattle(object g, long elapsedtime) {
            if (m_Cnt == 0) {
                m_SprLogo.Attach( Data().SpdFont[ 52 ] );
                m_SprLogo.Position = new Vector2(320F, 370F);
                m_SprLogo.Scale = new Vector2(1F, 1F);
                m_SprLogo.Color.A(255);
                m_SprLogo.Visible = true;
                switch (m_BattleEnd) {
                case 1:
                    m_SprLogoSub1.Attach( Data().SpdFont[ 61 ] );
                    break;
                case 2:
                    m_SprLogoSub1.Attach( Data().SpdFont[ 62 ] );
                    break;
                case 4:
                    m_SprLogoSub1.Attach( Data().SpdFont[ 99 ] );
                    break;
                case 5:
                    m_SprLogoSub1.Attach( Data().SpdFont[ 101 ] );
                    break;
                case 6:
                    m_SprLogoSub1.Attach( Data().SpdFont[ 100 ] );
                    break;
                case 7:
                    m_SprLogoSub1.Attach( Data().SpdFont[ 102 ] );
                    break;
                default:
                    m_SprLogoSub1.Attach( Data().SpdFont[ 65 ] );
                    break;
                }
                m_SprLogoSub1.Position = new Vector2(320F, 370F + 130F);
                m_SprLogoSub1.Scale = new Vector2(1F, 1F);
                m_SprLogoSub1.Color.A(0);
                m_SprLogoSub1.Visible = false;

                if (m_BattleBonus > 0) {
                    // The bonus shown is limited to 1..99 to fit two digits.
                    int bonus = Clamp(m_BattleBonus, 1, 99);
                    BuildScoreSpriteLEFT(450, 580, m_SprBonusPoint, 2, bonus, Data().SpdNums2, 0);
                    // Slots 2 and 3 switch from digits to label images.
                    m_SprBonusPoint[2].Reset( Data().SpdFont[ 105 ] );
                    m_SprBonusPoint[3].Reset( Data().SpdFont[ 106 ] );
                    if (m_SprBonusPoint[1].Visible) {
                        m_SprBonusPoint[2].Position = new Vector2(m_SprBonusPoint[1].Position.X - 20F, m_SprBonusPoint[1].Position.Y + 30F);
                    } else {
                        m_SprBonusPoint[2].Position = new Vector2(m_SprBonusPoint[0].Position.X - 20F, m_SprBonusPoint[0].Position.Y + 30F);
                    }
                    m_SprBonusPoint[3].Position = new Vector2(m_SprBonusPoint[0].Position.X + 60F, m_SprBonusPoint[0].Position.Y + 35F);
                    for (int ix = 0; ix < 4; ix++) {
                        OriginCentering( m_SprBonusPoint[ix] );
                        m_SprBonusPoint[ix].Visible = false;
                    }
                }
            }

            m_Cnt ++;

            float amount;
            // The subtitle's scale is 2 − amount and its alpha 255 × amount, so it settles at
            // normal size as it becomes opaque.
            if (30 < m_Cnt && m_Cnt <= 60) {
                amount = Amount01(m_Cnt, 30F, 60F);
                m_SprLogoSub1.Scale = new Vector2(1F + (1F - amount), 1F + (1F - amount));
                m_SprLogoSub1.Color.A( (int)(255F * amount) );
                m_SprLogoSub1.Visible = true;
            }

            // The bonus sprites shrink from 1.5 to 1 while fading in.
            if (60 < m_Cnt && m_Cnt <= 65) {
                amount = Amount01(m_Cnt, 60F, 65F);
                float scale = Lerp(amount, 1.5F, 1F);
                for (int ix = 0; ix < 4; ix ++) {
                    m_SprBonusPoint[ix].Scale = new Vector2(scale, scale);
                    m_SprBonusPoint[ix].Color.A( (int)(255F * amount) );
                    m_SprBonusPoint[ix].Visible = true;
                }
            }

            // The whole sequence takes just over 100 frames before the matching scene opens.
            if (100 < m_Cnt) {
                SceneManager().NextScene( CalterexTypes.SCENE_MATCHING );
            }
        }

        // 
        private void StateFallStone(object g, int elapsedtime)
        {
            // The entry frame clears the hints and shows the stock masks for the duration of the
            // fall.
            if (m_Cnt == 0) {
                ClearHideLineSprite();
                m_Cnt = 1;
                
                //
                for (int ix = 0; ix < 7; ix++)
                {
                    m_SprStoneStockMask[ix].Visible = true;
                }
            }
            
            //
            int oldtime = m_Cnt;
            // In this state m_Cnt accumulates milliseconds, not frames. The first 500 ms only show
            // the masks; then StartFallStoneParam starts the bar swing, and FallStoneParam waits
            // its own 500 ms before dropping, about one second in all.
            m_Cnt += elapsedtime;
            if(!(m_Cnt < FALLSTONE_ALERT_TIME))
            {
                if ( oldtime < FALLSTONE_ALERT_TIME )
                {
                    StartFallStoneParam();
                }
                else
                {
                    // 落とす
                    if (!FallStoneParam(elapsedtime))
                    {
                        // When nothing is left falling, the new board is checked for matches and
                        // the masks come down.
                        ChangeState(STATE_CHKMRK);
                        
                        // 
                        for (int ix = 0; ix < 7; ix++)
                        {
                            m_SprStoneStockMask[ix].Visible = false;
                        }
                    }
                }
            }
        }

        // 
        private void StateFallStoneFull(object g, int elapsedtime)
        {
            // Keeps feeding the queue until slot 14 stays occupied and no stone is sliding, then
            // drops the queue's top row.
            if (!PushNextStone() && !CheckPushingNextStone()) {
                ChangeState(STATE_FALLSTONE);
            }
        }

        // 
        private void StateContinue(object g, int elapsedtime)
        {
            // ギミック
            m_ItemFlush = true;
            
            //
            m_LaboAnim = 2;
            
            // 継続できます
            switch (m_Cnt)
            {
            // m_Cnt 0 opens the dialog; after that its answer is polled each frame.
            case 0:
                SceneManager().CallScene( g, CalterexTypes.DIALOG_CONTINUE );
                m_Cnt = 1;
                break;
            case 1:
                DialogContinue scene = SceneManager().SubScene( CalterexTypes.DIALOG_CONTINUE ) as DialogContinue;
                if ( scene.GetResult() == DialogContinue.RESULT_YES )
                {
                    SceneManager().ExitScene( g, CalterexTypes.DIALOG_CONTINUE );
                    // A continue keeps the score, the stock and the front of the queue, and
                    // records the current level for the stock-time grace.
                    isContinue = true;
                    isContinueLevel = m_Level;
                    ChangeState(STATE_STARTUP);
                }
                else if ( scene.GetResult() == DialogContinue.RESULT_NO )
                {
                    // Declining goes to the result screen, which saves the score.
                    SceneManager().ExitScene( g, CalterexTypes.DIALOG_CONTINUE );
                    ChangeState(STATE_RESULT);
                }
                break;
            }
        }

        //
        private void StateConnecting(object g, int elapsedtime)
        {
            SceneNetworkConnect scene;
            
            switch (m_Cnt)
            {
            case 0:
                // Uploads the session statistics, with the level sent as m_Level + 1.
                SceneManager().CallScene( g, CalterexTypes.SCENE_NETWORK_CONNECT );
                scene = SceneManager().SubScene( CalterexTypes.SCENE_NETWORK_CONNECT ) as SceneNetworkConnect;
                scene.StartScore(
                    m_Score,
                    SaveData().GetAverageScore(),
                    m_Level + 1,
                    m_RensaMax,
                    m_DelMax,
                    SaveData().GetBattleEiyou(),
                    m_ItemLogEiyou,
                    m_ItemLogKabu,
                    m_ItemLog1,
                    m_ItemLog2,
                    m_ItemLog3
                    );
                m_Cnt = 1;
                break;
            case 1:
                scene = SceneManager().SubScene( CalterexTypes.SCENE_NETWORK_CONNECT ) as SceneNetworkConnect;
                if (scene.GetResult() != SceneNetworkConnect.CONNECTRESULT_UNKNOWN) {
                    // 通信終了
                    SceneManager().ExitScene( g, CalterexTypes.SCENE_NETWORK_CONNECT );
                    // The result scene is exited as well; it is open when arriving from the result
                    // screen.
                    SceneManager().ExitScene( g, CalterexTypes.SCENE_RESULT );

                    if (scene.GetResult() == SceneNetworkConnect.CONNECTRESULT_SUCCEEDED) {
                         // 次シーンの決定
                        if (resultNext == RESULT_NEXT_GIVEUP) {
                            //
                            SceneManager().NextScene( CalterexTypes.SCENE_MODE );
                        } else if (resultNext == RESULT_NEXT_TITLE) {
                            //
                            SceneManager().NextScene( CalterexTypes.SCENE_MODE );
                        } else if (resultNext == RESULT_NEXT_RETRY) {
                            // もう一回遊ぶ
                            isContinue = false;
                            // Retry starts a fresh game in this scene, so the continue state is
                            // cleared.
                            isContinueLevel = 0;
                            ChangeState(STATE_STARTUP);
                        }
                        
                       //
                        CloseNetworkScene(g);
                    } else {
                        //
                        if (resultNext == RESULT_NEXT_GIVEUP) {
                            // A failed upload after giving up offers no retry.
                            ChangeState(STATE_ERROR);
                        } else {
                            ChangeState(STATE_ERRORRETRY);
                        }
                        
                        //
                        CloseNetworkScene(g);
                    }
                }
                break;
            }
        }
        
        // 
        private void StateError(object g, long elapsedtime)
        {
            DialogConnectError scene = null;

            switch (m_Cnt) {
            case 0:
                SceneManager().CallScene( g, CalterexTypes.DIALOG_CONNECTERROR );
                m_Cnt = 1;
                
                break;
            case 1:
                scene = SceneManager().SubScene( CalterexTypes.DIALOG_CONNECTERROR ) as DialogConnectError;
                // Result 1 closes the dialog and hands over to SceneConnectError.
                if (scene.GetResult() == 1) {
                    SceneManager().ExitScene( g, CalterexTypes.DIALOG_CONNECTERROR );
                    SceneConnectError(g);
                }
                break;
            }
        }
        
        // 
        private void StateErrorRetry(object g, long elapsedtime)
        {
            DialogConnectRetry scene = null;

            switch (m_Cnt) {
            case 0:
                SceneManager().CallScene( g, CalterexTypes.DIALOG_CONNECTRETRY );
                m_Cnt = 1;
                
                break;
            case 1:
                scene = SceneManager().SubScene( CalterexTypes.DIALOG_CONNECTRETRY ) as DialogConnectRetry;
                // Result 1 repeats the upload and result 2 gives up through SceneConnectError.
                if (scene.GetResult() == 1) {
                    SceneManager().ExitScene( g, CalterexTypes.DIALOG_CONNECTRETRY );
                    ChangeState(STATE_CONNECTING);
                } else if (scene.GetResult() == 2) {
                    SceneManager().ExitScene( g, CalterexTypes.DIALOG_CONNECTRETRY );
                    SceneConnectError(g);
                }
                break;
            }
        }
        
        //
        private void SaveScore()
        {
            int hilv      = SaveData().GetHiLevel();
            int hiscore   = SaveData().GetHiScore();
            int avgscore  = SaveData().GetAverageScore();
            // The play count was already incremented at this game's start, so gamecount is the
            // number of earlier games.
            int gamecount = SaveData().GetPlayCount() - 1;
            
            // The running average is computed in 64 bits so that average × count cannot overflow.
            // An average of 1,000 over 3 earlier games and a score of 2,000 give (3,000 + 2,000) /
            // 4 = 1,250.
            long resCalcTmp = (long)avgscore * gamecount + m_Score;
            int resultAvg = (int)(resCalcTmp / (gamecount + 1));
            
            SaveData().SetBattleEiyou( m_BattleEiyouValue );
            SaveData().SetBattleStock( m_BattleEiyouStock );
            // The stored best level is 1-based, like the level shown on screen.
            SaveData().SetHiLevel( System.Math.Max(hilv, m_Level + 1 ));
            SaveData().SetHiScore( System.Math.Max(hiscore, m_Score ));
            SaveData().SetAverageScore( resultAvg );
            SaveData().Save();
        }
    }
}
