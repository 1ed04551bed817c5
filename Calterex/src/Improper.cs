/*
 * Holds a list of banned words read from the ngword asset and answers whether a string contains
 * any of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Hound;


namespace Calterex
{
	public static class Improper
	{
		private static List<string> _improper;

		// データのセットアップ
		public static void Setup()
		{
			string path = "/Application/assets/ngword.txt";

			Improper._improper = new List<string>();

			Hound.File file = new Hound.File( path, FileMode.Open );
			// Encoding.Unicode reads the file as UTF-16 little-endian, one word per line.
			TextReader reader = new StreamReader( file.Stream, Encoding.Unicode );
			string word = "";
			while( ( word = reader.ReadLine() ) != null )
			{
				Improper._improper.Add( word );
			}
			reader.Close();

			file.Close();
			file.Dispose();

			return;
		}


		// 文字列に不正な文字列が含まれているかどうかチェックする
		// どっかに不正なワードを含んでいるということが分かればともかく、後はどーでもいいのでパブリックメソッドは１つに限定する
		public static bool Contains( string word )
		{
			if( ( Improper._improper != null ) && ( word != null ) )
			{
				// ASCII spaces are removed first, so a word spelled out with spaces still matches;
				// before Setup runs, the method returns false.
				word = Regex.Replace( word, "[ ]", "" );
				foreach( string temp in Improper._improper )
				{
					if( word.Contains( temp ) == true ) { return true; }
				}
			}
			return false;
		}
	}
}
