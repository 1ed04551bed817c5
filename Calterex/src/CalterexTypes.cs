/*
 * Holds the game's shared numeric constants and the two enums whose values AudioManager uses as
 * indexes into its loaded BGM and SE arrays. Every member is a const or a nested enum, so values
 * are fixed at compile time and written into the code that uses them.
 */
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Calterex
{
    public class CalterexTypes
    {
        // 論理解像度定義
        public const int VIRTUAL_SCREEN_WIDTH = 640;
        /// <summary>
        /// The height is 1.5 times the width, a 2:3 portrait logical screen.
        /// </summary>
        public const int VIRTUAL_SCREEN_HEIGHT = 960;
        public const string SECRETKEY = "SECRET_KEY_PLACEHOLDER";

        // スコア最大桁数
        public const int SCORE_DGT = 7;
        /// <summary>
        /// SCORE_MAX is the largest value that fits in SCORE_DGT digits: seven nines.
        /// </summary>
        public const int SCORE_MAX = 9999999;

        // 順位最大桁数
        public const int RANK_DGT = 3;
        /// <summary>
        /// Likewise, RANK_MAX is the largest three-digit rank.
        /// </summary>
        public const int RANK_MAX = 999;

        // パネルの最大数
        public const int STONE_NONE = -1;
        /// <summary>
        /// STONE_NONE (-1) also serves as the empty-slot marker in AudioManager, where no valid
        /// array index can equal it.
        /// </summary>
        public const int STONE_COUNT = 9;

        // ゲームモード
        public const int GAMEMODE_ONE = 0;      // 1人
        public const int GAMEMODE_BATTLE = 1;   // 通信対戦

        // アイテム
        public const int GAMEITEM_MIDORI = 1;
        /// <summary>
        /// Item IDs start at 1, unlike the stamp and avatar IDs below, which start at 0.
        /// </summary>
        public const int GAMEITEM_TAIKETU = 2;
        public const int GAMEITEM_SLOW = 3;
        public const int GAMEITEM_GROW = 4;
        public const int GAMEITEM_LOCK = 5;

        // スタンプ
        public const int STAMPTYPE_HAZIMARI = 0;
        public const int STAMPTYPE_OWARI = 1;

        // アバター
        public const int AVATARTYPE_KABU = 0;
        public const int AVATARTYPE_KABEGAMI = 1;
        public const int AVATARTYPE_TUKUE = 2;
        public const int AVATARTYPE_INTERIOR = 3;

        // シーン
        public const int SCENE_LOGO = 0;
        /// <summary>
        /// Scene IDs run from 0 to 27 and dialog IDs continue from 28 to 39, so no scene and dialog
        /// share a value.
        /// </summary>
        public const int SCENE_INITIALIZE = 1;
        public const int SCENE_TITLE = 2;
        public const int SCENE_LINK = 3;
        public const int SCENE_MODE = 4;  // ゲームモード選択
        public const int SCENE_SHOP = 5;
        public const int SCENE_MYROOM = 6;
        public const int SCENE_NEWS = 7;
        public const int SCENE_INFOMATION = 8;
        public const int SCENE_INFOMATIONSUB = 9;
        public const int SCENE_COPYLIGHT = 10;
        public const int SCENE_EVENT = 11;
        public const int SCENE_EVENTHISTORY = 12;
        public const int SCENE_PRESENT = 13;
        public const int SCENE_HELP = 14;
        public const int SCENE_HELPSUB = 15;
        public const int SCENE_OPTION = 16;
        public const int SCENE_CREDIT = 17;
        public const int SCENE_MATCHING = 18;
        public const int SCENE_MAIN = 19;
        public const int SCENE_BATTLE = 20;  // 通信対戦
        public const int SCENE_RESULT = 21;  // リザルト
        public const int SCENE_PAUSE = 22;  // ポーズ
        public const int SCENE_RANKING = 23;  // ランキング
        public const int SCENE_TITLEBG = 24;  // タイトルBG
        public const int SCENE_LABO = 25;
        public const int SCENE_FADE = 26;  // Fade

        public const int SCENE_NETWORK_CONNECT = 27;

        // ダイアログ
        public const int DIALOG_REGISTER = 28;      // 新規登録
        public const int DIALOG_CONFIRM = 29;       // 確認ダイアログ
        public const int DIALOG_CONTINUE = 30;      // コンティニュー
        public const int DIALOG_ITEM1 = 31;         //受け取り
        public const int DIALOG_COINS = 32;         //コイン枚数選択
        public const int DIALOG_CHANGEAVATAR = 33;  //アバター着せ替え
        public const int DIALOG_CHANGESTAMP = 34;   //スタンプ着せ替え
        public const int DIALOG_SELECTSTAMP = 35;   //スタンプ選択
        public const int DIALOG_MESSAGE = 36;
        public const int DIALOG_CONNECTING = 37;     // 接続中
        public const int DIALOG_CONNECTERROR = 38;   // 切断
        public const int DIALOG_CONNECTRETRY = 39;   // 再接続

        /// <summary>
        /// Order matters here. Each member's value is its position, and AudioManager plays the Bgm
        /// entry at that position in AudioData, so bgm_result (3) must be the fourth Bgm asset.
        /// </summary>
        public enum Bgm
        {
            bgm_title,	// タイトルBGM
            bgm_menu,	// メニュー用BGM
            bgm_game,	// ゲームBGM
            bgm_result,	// リザルトBGM
        }

        /// <summary>
        /// The same rule holds for SE. se_slash has the value 15 and selects the sixteenth Se
        /// asset, and inserting a member shifts every later value.
        /// </summary>
        public enum Se
        {
            jgl_alldelete,	// 全消し
            jgl_levelup,	// レベルアップ
            jgl_start,	    // 開始ゴング
            se_alert,       // 警告
            se_button_ok,   // 指ガー
            se_countup,     // ステージクリア数カウンタ
            se_gauge,       // 空腹ゲージ
            se_lock,        // ケージロック
            se_match1,      // 1せい解除とか用
            se_match2,      // 2せい解除とか用
            se_match3,      // 3せい解除とか用
            se_match4,      // 4せい解除とか用
            se_match5,      // 5せい解除とか用
            se_match6,      // 6せい解除とか用
            se_match7,      // 7せい解除とか用
            se_slash,       // とくめいデバイス
            se_wk_scream1,  // わくわくさん悲鳴1
            se_wk_scream2,  // わくわくさん悲鳴2
            se_wk_scream3,  // わくわくさん悲鳴3
            se_wk_scream4,  // わくわくさん悲鳴4
            se_wk_scream5,  // わくわくさん悲鳴5
            se_wk_scream6,  // わくわくさん悲鳴6
            se_wk_scream7,  // わくわくさん悲鳴7
            se_wk_scream8,  // わくわくさん悲鳴8
            se_wk_scream9,  // わくわくさん悲鳴9
        }
    };
}
