/*
 * Persists player settings and progress as key=value lines in a file under /Documents. The named
 * fields are the working copy: _load fills them from the string-keyed dictionary saves, using
 * defaults for missing keys, and _save writes them back through the typed Set methods. Save runs
 * _save, turns each entry into one line, and encrypts every line on its own when a secret key is
 * set. It writes a temporary file and moves it over the save file. Load reverses this, merging the
 * file's lines into saves before parsing them into the fields; the constructor seeds the fields
 * with defaults without reading the file.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Hound;

namespace Calterex
{
	public class SaveData
	{

		//
		// 特殊プロパティ
		//
		private string Temp { get{ return "/Documents/~" + name + ".tmp"; } }
		/// <summary>
		/// The temporary file (~name.tmp) and the save file share the /Documents folder.
		/// </summary>
		private string FName { get { return "/Documents/" + name; } }

		//
		// セーブデータの管理
		//	1 - データの構築と破棄
		//	2 - パブリックメソッド
		//	3 - プロパティ入力インターフェイス
		//	4 - プロパティ出力インターフェイス
		//	5 - データの読み書き
		//

		
		//
		// 1 - データの構築と破棄
		//

		// インスタンス生成
		public SaveData( string filename ) : this( filename, "", 0 ) { }
		/// <summary>
		/// Defaults the iteration count to 1000 for callers that pass only a key.
		/// </summary>
		[Obsolete( "Use SaveData( string filename, string secretkey, int secretiteration )" )]
		public SaveData( string filename, string secretkey ) : this( filename, secretkey, 1000 ) { }
		/// <summary>
		/// An empty secret, as with the one-argument constructor, makes Save write and Load read
		/// plain text; iteration is handed to Hound.Encryption before each line.
		/// </summary>
		public SaveData( string filename, string secretkey, int secretiteration )
		{
			this.name = filename;
			this.secret = secretkey;
			this.iteration = secretiteration;
			// Starts dirty so that a first Load(true) still reads the file.
			this.dirty = true;
			this.saves = new Dictionary<string, object>();

			_savedata();
		}
		
			
		//
		// 2 - パブリックメソッド
		//

		// セーブファイルが存在するかどうかチェックする
		public virtual bool Exists() { return System.IO.File.Exists( FName ); }

		// セーブする（エラーが出たらFailedを返す）
		public virtual SaveResult Save() { return Save( false ); }
		public virtual SaveResult Save( bool checkmodify )
		{
			// Copies the fields into saves first, and each Set call in _save marks the instance
			// dirty.
			_save();


			if( checkmodify == true && dirty == false )
			{
				return SaveResult.Success;
			}

			try
			{
				// データの保存テキストを構築する
				string savetext = "";
				foreach( KeyValuePair<string, object> item in saves )
				{
					// string.Format writes a null value as empty text, so a null Username saves as
					// "un=" and loads back as an empty string, which IsUsernameEmpty still treats
					// as empty.
					string plaintext = string.Format( "{0}={1}", item.Key, item.Value );
					if( string.IsNullOrEmpty( secret ) == true )
					{
						savetext = savetext + plaintext + "\r\n";
					}
					else
					{
						// The iteration count is set on the Encryption type itself, shared by
						// every caller, so it is assigned right before each call.
						Hound.Encryption.iterationCount = this.iteration;
						// Each entry is encrypted on its own and ends its own line, which lets
						// Load decrypt line by line.
						savetext = savetext + Encryption.EncryptString( plaintext, secret ) + "\r\n";
					}
				}


				// 一時ファイルに保存してからセーブファイルに保存する
				string temp = Temp;
				// The whole text is written to the temporary file before the save file is touched,
				// so an exception while writing leaves the old save in place and returns Failed.
				using( StreamWriter w = new StreamWriter( temp, false, System.Text.Encoding.UTF8 ) )
				{
					w.Write( savetext );
				}

				string fname = FName;
				// File.Delete does nothing when the file is missing, so the first save also
				// succeeds; Move then renames the temporary file.
				System.IO.File.Delete( fname );
				System.IO.File.Move( temp, fname );

				// Only a completed write clears dirty; the catch path leaves it as it was.
				this.dirty = false;
			}
			catch
			{
				return SaveResult.Failed;
			}

			return SaveResult.Success;
		}

		// ロード
		public virtual LoadResult Load() { return Load( false ); }
		public virtual LoadResult Load( bool checkmodify )
		{
			// With checkmodify set, an instance whose entries have not changed since the last
			// successful Save or Load skips reading.
			if( checkmodify == true && dirty == false )
			{
				return LoadResult.Success;
			}

			string fname = FName;
			if( System.IO.File.Exists( fname ) == false ) 
			{
				// A missing file keeps the current fields, which after construction are the
				// defaults.
				return LoadResult.NotExist;
			}
			
			try
			{
				List<string> temp = new List<string>();
				// All lines are read before any are parsed, so the file is already closed when
				// decryption or parsing throws.
				using( StreamReader r = new StreamReader( fname, System.Text.Encoding.UTF8 ) )
				{
					string s;
					while( (s = r.ReadLine()) != null ) { temp.Add( s ); }
				}
				
				foreach( string line in temp )
				{
					string plaintext = line;
					if( string.IsNullOrEmpty( secret ) == false )
					{
						Encryption.iterationCount = this.iteration;
						plaintext = Encryption.DecryptString( plaintext, secret );
					}
				
					// The split stops at the first '=', so "un=a=b" gives key un and value a=b; a
					// line without '=' yields one part, the index throws, and Load returns Failed.
					string[] parts = plaintext.Split( new char[] { '=' }, 2 );
					// Entries merge into the existing dictionary, so keys absent from the file
					// keep their earlier values.
					saves[parts[0]] = parts[1];
				}
				
				// Parse every field on a shallow copy first, so this instance's fields are
				// refreshed only when all of them parse.
				((SaveData)this.MemberwiseClone())._load();
				this.dirty = false;
			}
			catch
			{
				// By this point saves already holds every entry read, since the clone shares the
				// same dictionary.
				return LoadResult.Failed;
			}
			
			// Repeats on this instance the same parse the clone has just completed over the same
			// entries.
			_load();

			return LoadResult.Success;
		}

		// セーブデータファイルを削除する
		public virtual void Delete() { System.IO.File.Delete( FName ); }

		// 指定したファイルを削除する
		public static void Delete( string filename ) { string fname = "/Documents/" + filename; System.IO.File.Delete( fname ); }




		//
		// 3 - プロパティ入力インターフェイス
		//

		// bool状態の取得と保存
		public bool GetBool( string key, bool _default )
		{
			// bool.Parse throws on anything but true or false (case ignored), while the TryParse
			// getters below fall back to the default instead.
			if( saves.ContainsKey( key ) ) return bool.Parse( saves[key].ToString() );
			return _default;
		}
		public void SetBool( string key, bool value )
		{
			// Values are kept as objects and only turned into text by ToString when saved.
			saves[key] = value;
			dirty = true;
		}

		// byte状態の取得と保存
		public byte GetByte( string key, byte _default )
		{
			if( saves.ContainsKey( key ) ) {
				byte result;
				if( byte.TryParse( saves[key].ToString(), out result ) ) { return result; }
			}
			return _default;
		}
		public void SetByte( string key, byte value )
		{
			saves[key] = value;
			dirty = true;
		}
		
		// short状態の取得と保存
		public short GetShort( string key, short _default )
		{
			if( saves.ContainsKey( key ) ) {
				short result;
				if( short.TryParse( saves[key].ToString(), out result ) ) { return result; }
			}
			return _default;
		}
		public void SetShort( string key, short value )
		{
			saves[key] = value;
			dirty = true;
		}

		// ushort状態の取得と保存			
		public ushort GetUShort( string key, ushort _default )
		{
			if( saves.ContainsKey( key ) ) {
				ushort result;
				if( ushort.TryParse( saves[key].ToString(), out result ) ) { return result; }
			}
			return _default;
		}
		public void SetUShort( string key, ushort value )
		{
			saves[key] = value;
			dirty = true;
		}

		// int状態の取得と保存		
		public int GetInt( string key, int _default )
		{
			// int.Parse throws on text that is not an integer; inside Load that becomes Failed.
			if( saves.ContainsKey( key ) ) return int.Parse( saves[key].ToString() );
			return _default;
		}
		public void SetInt( string key, int value )
		{
			saves[key] = value;
			dirty = true;
		}

		// 64bit整数の取得と保存		
		public long GetLong( string key, long _default )
		{
			if( saves.ContainsKey( key ) ) {
				long result;
				if( long.TryParse( saves[key].ToString(), out result ) ) { return result; }
			}
			return _default;
		}
		public void SetLong( string key, long value )
		{
			saves[key] = value;
			dirty = true;
		}

		// 浮動小数点の取得と保存
		public float GetFloat( string key, float _default )
		{
			if( saves.ContainsKey( key ) ) return float.Parse( saves[key].ToString() );
			return _default;
		}
		public void SetFloat( string key, float value )
		{
			saves[key] = value;
			dirty = true;
		}

		// 文字列の取得と保存
		public string GetString( string key, string _default )
		{
			if( saves.ContainsKey( key ) ) return saves[key].ToString();
			return _default;
		}
		public void SetString( string key, string value )
		{
			saves[key] = value;
			dirty = true;
		}








		//
		// ダウンロード済みのデータ数を取得する
		//
		public int GetDownload( string locale )
		{
			// Any locale containing "ja", such as ja-JP, uses Download; any other, such as en-US,
			// uses Download_en.
			if 		( locale.Contains( "ja" ) ) { return Download; }
			else 								{ return Download_en; }
		}

		//
		// ダウンロード済みのデータ数を設定する
		//
		public void SetDownload( int value, string locale )
		{
			if 		( locale.Contains( "ja" ) ) { Download = value; }
			else 								{ Download_en = value; }
		}
	




		//
		// ユーザー名を取得する
		//
		public string GetUsername() 
		{
			return Username;
		}

		//
		// ユーザー名を設定する
		//
		public void SetUsername( string username )
		{
			// Field setters like this change only the field, which reaches saves and the file on
			// the next Save.
			Username = username;
		}

		public bool IsUsernameEmpty()
		{
			// Null and the empty string both count as empty.
			return IsNullOrEmpty( Username );
		}




		//
		// パスワードを取得する
		//
		public string GetPassword()
		{
			return Password;
		}

		//
		// パスワードを設定する
		//
		public void SetPassword( string password )
		{
			Password = password;
		}

		public bool IsPasswordEmpty()
		{
			return IsNullOrEmpty( Password );
		}




		//
		// ユーザーのユニークIDを取得する
		//
		public string GetUserID()
		{
			return UserID;
		}

		//
		// ユーザーのユニークIDを設定する
		//
		public void SetUserID( string id )
		{
			UserID = id;
		}
		public bool IsUserIDEmpty()
		{
			return IsNullOrEmpty( UserID );
		}




		//
		// ワンタイムパスワードを取得する
		//
		public string GetOneTimePassword()
		{
			return OneTimePass;
		}

		//
		// ワンタイムパスワードを設定する
		//
		public void SetOneTimePassword( string otp )
		{
			OneTimePass = otp;
		}
		public bool IsOneTimePasswordEmpty()
		{
			return IsNullOrEmpty( OneTimePass );
		}




		public bool GetSoundBGM()
		{
			return SoundBGM;
		}
		public void SetSoundBGM( bool value )
		{
			SoundBGM = value;
		}

		public bool GetSoundSE()
		{
			return SoundSE;
		}
		public void SetSoundSE( bool value )
		{
			SoundSE = value;
		}

		public bool GetFirstPlay()
		{
			return FirstPlay;
		}
		public void SetFirstPlay( bool value )
		{
			FirstPlay = value;
		}

		public bool GetFirstBattle()
		{
			return FirstBattle;
		}

		public void SetFirstBattle( bool value )
		{
			FirstBattle = value;
		}

		//
		// 他プレイヤーとの対戦回数を取得する
		//
		public int GetMatchID()
		{
			return MatchID;
		}

		//
		// 他プレイヤーとの対戦回数を設定する
		//
		public void SetMatchID( int value )
		{
			MatchID = value;
		}

		public int GetCoin()
		{
			return Coin;
		}
		public void  SetCoin( int coin )
		{
			Coin = coin;
		}

		public int GetIcon()
		{
			return Icon;
		}
		public void SetIcon( int icon )
		{
			Icon = icon;
		}

		public int GetAvatar1()
		{
			return Avatar1;
		}
		public void SetAvatar1( int avatar1 )
		{
			Avatar1 = avatar1;
		}

		
		public int GetAvatar2()
		{
			return Avatar2;
		}
		public void SetAvatar2( int avatar2 )
		{
			Avatar2 = avatar2;
		}

		public int GetAvatar3()
		{
			return Avatar3;
		}
		public void SetAvatar3( int avatar3 )
		{
			Avatar3 = avatar3;
		}


		public int GetHiLevel()
		{
			return HiLevel;
		}
		public void SetHiLevel( int level )
		{
			HiLevel = level;
		}

		public int GetHiScore()
		{
			return HiScore;
		}
		public void SetHiScore( int score )
		{
			// Scores are held to 0..9999999, so 12345678 is stored as 9999999 and -5 as 0.
			HiScore = Clamp( score, 0, 9999999 );
		}

		public int GetAverageScore()
		{
			return AvgScore;
		}
		public void SetAverageScore( int score )
		{
			AvgScore = Clamp( score, 0, 9999999 );
		}

		public int GetHighScoreRank()
		{
			return HiScoreRank;
		}
		public void SetHighScoreRank( int rank )
		{
			HiScoreRank = rank;
		}

		public int GetAverageScoreRank()
		{
			return AvgScoreRank;
		}
		public void SetAverageScoreRank( int rank )
		{
			AvgScoreRank = Clamp( rank, 0, 999 );
		}

		public int GetPlayCount()
		{
			return PlayCount;
		}
		public void SetPlayCount( int count )
		{
			// The play count stops at 9999.
			PlayCount = Clamp( count, 0, 9999 );
		}


		public int GetContinueKabu()
		{
			return ContinueKabu;
		}
		public void SetContinueKabu( int value )
		{
			ContinueKabu = Clamp( value, 0, 99 );
		}

		public int GetBattleEiyou()
		{
			return BattleEiyou;
		}
		public void SetBattleEiyou( int value )
		{
			BattleEiyou = Clamp( value, 0, 99 );
		}

		public int GetBattleStock()
		{
			return BattleStock;
		}
		public void SetBattleStock( int value )
		{
			BattleStock = Clamp( value, 0, 99 );
		}


		// ランキング順位を保存する
		public int GetRanking() { return Ranking; }
		public void SetRanking( int value ) {
			Ranking = Clamp( value, 0, 9999999 );
		}

		//
		// 勝利ポイントの取得と設定
		//
		public int GetWinPoint() { return WinPoint; }
		public void SetWinPoint( int value ) {
			WinPoint = Clamp( value, 0, 9999999 );
		}

		//
		// 連勝数の取得と設定
		//
		public int GetSeqWin() { return SeqWin; }
		public void SetSeqWin( int value ) {
			SeqWin = Clamp( value, 0, 99 );
		}


		//
		// 残りアイテム数
		//
		public int GetItem1() { return Item1; }
		public void SetItem1( int value )
		{
			Item1 = Clamp( value, 0, 99 );
		}
		public int GetItem2() { return Item2; }
		public void SetItem2( int value )
		{
			Item2 = Clamp( value, 0, 99 );
		}
		public int GetItem3() { return Item3; }
		public void SetItem3( int value )
		{
			Item3 = Clamp( value, 0, 99 );
		}


		//
		// プレゼントポイント
		//
		public int GetPresent() { return Present; }
		public void SetPresent( int value ) {
			// Unlike the counters above, Present is stored without a range limit.
			Present = value;
		}


		//
		// 5 - データの読み書き
		//
		private void _savedata()
		{
			// データのイニシャライズ
			Version = 1.0f;

			// ダウンロードフラグを落とす（ロビーのデータが壊れて落ちる現象対策）
			Download      = 0;
			Download_en   = 0;

			Username     = null;
			Password     = null;
			UserID       = null;
			OneTimePass  = null;
			SoundBGM     = true;
			SoundSE      = true;
			FirstPlay    = false;
			FirstBattle  = false;

			MatchID      = 0;		// 0で初期化する（他プレイヤーとの対戦数）
			Coin         = 0;       // 0で初期化する

			Icon         = -1;		// カブアイコンを無選択で初期化する
			Avatar1      = -1;		// アバター１を無選択で初期化する
			Avatar2      = -1;		// アバター２を無選択で初期化する
			Avatar3      = -1;		// アバター３を無選択で初期化する


			HiLevel      = 1;		// 取得レベル
			HiScore      = 100;		// 試合で実際に取れた最高ポイント
			AvgScore     = 0;		// 試合の平均ポイント
			HiScoreRank  = -1;		// 最高ポイントランク
			AvgScoreRank = -1;		// 平均ポイントランク
			AvgResult    = 2;

			PlayCount    = 0;		// プレイ回数

			ContinueKabu      =  0;	// カブ採用数
			BattleEiyou       =  0;	// 初動資金
			BattleStock       =  0;	// 手札枚数
			Ranking           =  0;	// ランキング順位
			WinPoint          =  0;	// 対戦時の勝利ポイント
			SeqWin            =  0;	// 対戦時の連勝数
			Item1             =  0;	// アイテムの個数１
			Item2             =  0;	// アイテムの個数２
			Item3             =  0;	// アイテムの個数３
			Present           =  0;	// プレゼントボーナスポイント
		}


		//
		// リリース用のセーブデータより前のバージョンなら破棄、後なら残しておく
		//

		private void _versioncommit()
		{
			// A missing ver key reads as 0, which differs from Version 1.0, so the file is
			// deleted; only the file goes, and the in-memory fields stay.
			float ver = GetFloat( "ver", 0 );

			if( ver != Version )
			{
				// 解放用のセーブデータではない
				_clear();
			}
		}

		private void _clear()
		{
			this.Delete();
		}



		//
		// 指定された名前のセーブデータをメモリに読み込む
		//
		private void _load()
		{
			// These fallbacks equal the defaults in _savedata, so a key missing from the file
			// reads the same as a fresh save.
			Download	= GetInt( "dl", 0 );
			Download_en	= GetInt( "dl_en", 0 );

			Username	= GetString( "un", null );
			Password	= GetString( "pw", null );
			UserID		= GetString( "uid", null );
			// The one-time password is never read from the file and _save never writes it, so it
			// lives only in memory.
			OneTimePass	= null;
			SoundBGM	= GetBool( "bgm", true );
			SoundSE		= GetBool( "se", true );
			FirstPlay   = GetBool( "fp", false );
			FirstBattle = GetBool( "fb", false );

			MatchID	    = GetInt( "mc", 0 );
			Coin		= GetInt( "cn", 0 );
			Icon		= GetInt( "ic", -1 );
			Avatar1		= GetInt( "a1", -1 );
			Avatar2		= GetInt( "a2", -1 );
			Avatar3		= GetInt( "a3", -1 );

			HiLevel 	= GetInt( "lv", 1 );
			HiScore 	= GetInt( "hi", 100 );
			AvgScore	= GetInt( "avg", 0 );
			HiScoreRank	= GetInt( "hrnk", -1 );
			AvgScoreRank= GetInt( "arnk", -1 );

			AvgResult	= GetInt( "ares", 2 );

			PlayCount	= GetInt( "play", 0 );

			ContinueKabu     = GetInt( "con", 0 );
			BattleEiyou      = GetInt( "be", 0 );
			BattleStock      = GetInt( "bs", 0 );
			Ranking          = GetInt( "rk", 0 );
			WinPoint         = GetInt( "wp", 0 );
			SeqWin           = GetInt( "sw", 0 );
			Item1            = GetInt( "i1", 0 );
			Item2            = GetInt( "i2", 0 );
			Item3            = GetInt( "i3", 0 );
			Present          = GetInt( "prs", 0 );
		}




	
		//
		// ここまでのセーブデータをメモリに書き込む
		//
		private void _save()
		{
			// Keys here must match the ones _load reads; a key spelled differently falls back to
			// its default on the next Load.
			SetInt( "dl", Download );
			SetInt( "dl_en", Download_en );

			SetString( "un", Username);
			SetString( "pw", Password);
			SetString( "uid", UserID);
			SetBool( "bgm", SoundBGM );
			SetBool( "se", SoundSE );
			SetBool( "fp", FirstPlay );
			SetBool( "fb", FirstBattle );

			SetInt( "mc", MatchID );
			SetInt( "cn", Coin);
			SetInt( "ic", Icon);
			SetInt( "a1", Avatar1);
			SetInt( "a2", Avatar2);
			SetInt( "a3", Avatar3);

			SetInt( "lv", HiLevel);
			SetInt( "hi", HiScore);
			SetInt( "avg", AvgScore);
			SetInt( "hrnk", HiScoreRank );
			SetInt( "arnk", AvgScoreRank );
			SetInt( "ares", AvgResult);
			SetInt( "play", PlayCount);

			SetInt( "con", ContinueKabu   );
			SetInt( "be", BattleEiyou  );
			SetInt( "bs", BattleStock  );
			SetInt( "rk", Ranking      );
			SetInt( "wp", WinPoint     );
			SetInt( "sw", SeqWin       );
			SetInt( "i1", Item1        );
			SetInt( "i2", Item2        );
			SetInt( "i3", Item3        );
			SetInt( "prs", Present     );
		}





		// 汎用サポート関数
		bool	IsNullOrEmpty( string value )	{ return string.IsNullOrEmpty( value ); }
		/// <summary>
		/// Clamp(150, 0, 99) gives 99 and Clamp(-1, 0, 99) gives 0.
		/// </summary>
		int		Clamp( int value, int min, int max )
		{
			if		( value < min ) return min;
			else if	( value > max )	return max;
			else					return value;
		}

		// 基本メンバ
		string					name;
		/// <summary>
		/// An empty or null key means plain-text lines.
		/// </summary>
		string					secret;
		int						iteration;
		/// <summary>
		/// Set whenever saves changes and cleared by a successful Save or Load; the checkmodify
		/// paths read it.
		/// </summary>
		bool					dirty;

		/// <summary>
		/// Key-to-value store behind the typed Get and Set methods; the keys are short codes such
		/// as un or hi, defined by _load and _save.
		/// </summary>
		Dictionary<string, object>	saves;


		// セーブしたいメンバー

		private float		Version;				// 保存するファイルのバージョン情報

		private int			Download;				// ダウンロードフラグ（ダウンロード済みデータ件数ですね）
		private int			Download_en;			// ダウンロードフラグ（ダウンロード済みデータ件数ですね）

		private string		Username;				// ユーザーID
		private string		Password;				// ユーザーパスワード
		private string		UserID;					// ユーザー固有のID

		private string		OneTimePass;			// ワンタイムパスワード（セーブする必要ないやん）

		private bool		SoundBGM;				// BGM出力OK/NG
		private bool		SoundSE;				// SE出力OK/NG
		private bool		FirstPlay;				// 単独プレイをしたことがあるかどうか
		private bool		FirstBattle;			// バトルをしたことがあるかどうか

		private int 		MatchID;				// 他プレイヤーとの対戦回数
		private int			Icon;					// カブアイコン
		private int			Avatar1;				// アバター１
		private int			Avatar2;				// アバター２
		private int			Avatar3;				// アバター３

		private int			HiLevel;				// 取引レベル
		private int			HiScore;				// 最高ポイント
		private int			AvgScore;				// 平均ポイント
		private int			HiScoreRank;			// 最高ポイントランク
		private int			AvgScoreRank;			// 平均ポイントランク

		private int			AvgResult;				// 平均リザルト
		private int 		PlayCount;				// プレイ回数

		private int			Ranking;				// ランキング順位
		private int			WinPoint;				// 勝利ポイント
		private int         SeqWin;					// 連勝数

		private int			Present;				// プレゼントポイント

		private int			Coin;					// コインの枚数
		private int			ContinueKabu;			// カブ採用数
		private int			BattleEiyou;			// 初動資金
		private int			BattleStock;			// 手札枚数
		private int			Item1;					// アイテム残り数１
		private int			Item2;					// アイテム残り数２
		private int			Item3;					// アイテム残り数３
	}
}
