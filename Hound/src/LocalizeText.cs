/*
 * Loads one locale's text file into a static id-to-text dictionary and serves lookups from it.
 * Setup picks the locale: the exact "path.locale.txt" file if present, else the first file in that
 * folder whose locale segment appears inside the requested locale, else "en". It then parses
 * "id=text" lines. GetText reads the dictionary, so Setup must run first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;

namespace Hound
{
	public static class LocalizeText
	{
		/// <summary>
		/// テキストのロケール
		/// </summary>
		public static string Locale { get; private set; }


		/// <summary>
		/// ロケールつきのファイルパスを取得
		/// </summary>
		/// <param name="filepath">ロケールを除いたファイルのパス</param>
		/// <param name="locale">ロケール</param>
		/// <returns>ロケールつきのファイルパス</returns>
		private static string InternalGetFilePath( string filepath, string locale )
		{
			// For example "data/msg" with "ja-JP" gives "data/msg.ja-JP.txt".
			return filepath + "." + locale + ".txt";
		}

		/// <summary>
		/// 有効なロケールを取得
		/// </summary>
		/// <param name="filepath">ロケールを除いたファイルのパス</param>
		/// <param name="locale">ロケール</param>
		/// <returns>有効なロケール</returns>
		private static string InternalGetLocale( string filepath, string locale )
		{
			// 指定ロケールのファイルがあればそのまま使用
			string path = InternalGetFilePath( filepath, locale );
			if ( System.IO.File.Exists( path ) ) return locale;

			// 区別化のためロケール部分抽出
			string fname = Path.GetFileName( filepath );

			// ファイルをすべて取得
			string[] files = Directory.GetFiles( Path.GetDirectoryName( path ) );

			foreach ( var f in files )
			{
				// Localize ファイルであるかどうか
				if ( f.Contains( fname + "." ) && f.Contains( ".txt" ) )
				{
					// ロケールを取得
					string[] loc = f.Split( '.' );
					// Takes the segment after the first dot of the full path f, so "msg.ja.txt"
					// yields "ja".
					string lang = loc[ 1 ];

					// 対象の言語を含んでいる？
					// 含んでいればその言語を持つファイルを選択
					if ( locale.Contains( lang ) ) return lang;
				}
			}

			// 米国 ( とりあえずデフォルトにしておく )
			return "en";
		}

		/// <summary>
		/// テキストファイル読み込み
		/// </summary>
		/// <param name="filepath">ファイルPath</param>
		/// <param name="locale">ロケール</param>
		private static void InternalSetup( string filepath, string locale )
		{
			// A fresh dictionary per call discards texts from any earlier Setup.
			_texts = new Dictionary<string, string>();
			Locale = locale;

			using ( File fp = new File( InternalGetFilePath( filepath, locale ),
				FileMode.Open ) )
			using ( TextReader reader = new StreamReader( fp.Stream, System.Text.Encoding.Unicode ) )
			{
				string row = "";
				while ( ( row = reader.ReadLine() ) != null )
				{
					// Splitting into at most two parts lets the text itself contain '='. Lines
					// without '=' are skipped, and a repeated id keeps its last text.
					string[] columns = row.Split( new char[] { '=' }, 2 );
					if ( columns.Length < 2 ) continue;

					string id = columns[ 0 ];
					// A literal backslash-n in the file becomes a real newline.
					string text = columns[ 1 ].Replace( "\\n", "\n" );
					_texts[ id ] = text;
				}
			}
		}

		/// <summary>
		/// システムのロケールからテキストを探して読み込む
		/// </summary>
		/// <param name="filepath">ファイルパス、バンドルファイル起点でも可</param>
		public static void Setup( string filepath )
		{
			InternalSetup( filepath,
				InternalGetLocale( filepath, SystemParameters.Language ) );
		}

		/// <summary>
		/// ロケールが有効かどうかチェックの上、文字列を取得する
		/// </summary>
		/// <param name="filepath">ファイルパス、バンドルファイル起点でも可</param>
		/// <param name="locale">ロケール(ja-JP)など</param>
		public static void Setup( string filepath, string locale )
		{
			InternalSetup( filepath, InternalGetLocale( filepath, locale ) );
		}

		/// <summary>
		/// 指定したテキストを取得
		/// </summary>
		/// <param name="id">識別ID</param>
		/// <returns>テキスト</returns>
		public static string GetText( string id )
		{
			if ( _texts.ContainsKey( id ) )
			{
				return _texts[ id ];
			}
			// Unknown ids give an empty string rather than throwing.
			return string.Empty;
		}

		/// <summary>
		/// 置き換え文字付きのテキストを取得
		/// </summary>
		/// <param name="id">識別ID</param>
		/// <param name="args">置き換え文字列</param>
		/// <returns>置き換えつきのテキスト</returns>
		public static string GetText( string id, params object[] args )
		{
			string t = GetText( id );
			if ( args != null && args.Length > 0 )
			{
				int index = 0;
				// Each pass replaces the leftmost '@' with the next argument: "@ got @" with
				// ("Ann", 3) becomes "Ann got 3". Extra arguments are ignored, and extra '@' marks
				// stay.
				while ( t.IndexOf( '@' ) >= 0 && index < args.Length )
				{
					int p = t.IndexOf( '@' );
					t = t.Remove( p, 1 );
					t = t.Insert( p, args[ index ].ToString() );
					++index;
				}
			}
			return t;
		}

		/// <summary>
		/// テキスト辞書
		/// </summary>
		private static Dictionary<string, string> _texts;
	}
}
