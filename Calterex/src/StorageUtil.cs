/*
 * Maps bare file names to paths under /Documents or /Temp and wraps the file I/O. documentmode 0
 * selects /Documents and any other value selects /Temp. The exists, size and delete helpers each
 * use a fixed directory. writeBinary writes to a "~name.tmp" cache, then deletes the target and
 * moves the cache into its place. The read and write calls report failure as null or false instead
 * of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Calterex
{
	public static class StorageUtil
	{
		/// <summary>
		/// Calls to log are compiled only when STORAGELOG is defined, and calls to error only when
		/// STORAGEERROR is defined.
		/// </summary>
		[Conditional("STORAGELOG")]
		private static void log(string log)
		{
			Console.WriteLine("Storage:" + log);
		}

		/**
		 * ERROR
		 */
		[Conditional("STORAGEERROR")]
		private static void error(string log)
		{
			Console.WriteLine("Storage:" + log);
		}

		private static string _getFNameCache(string name)
		{
			// For example, "save.dat" maps to "/Documents/~save.dat.tmp".
			return "/Documents/~" + name + ".tmp";
		}

		private static string _getFName(string name)
		{
            return "/Documents/" + name;
		}

		private static string _getFTempCache(string name)
		{
			return "/Temp/~" + name + ".tmp";
		}

		private static string _getFTemp(string name)
		{
			return "/Temp/" + name;
		}

		/// <summary>
		/// Only 0 selects /Documents; 1, -1 or any other value selects /Temp.
		/// </summary>
		public static string getFilePath(string name, int documentmode = 0)
		{
			if (documentmode == 0)
			{
				return _getFName(name);
			}
			else {
				return _getFTemp(name);
			}
		}

		public static string getCachePath(string name, int documentmode = 0)
		{
			if (documentmode == 0)
			{
				return _getFNameCache(name);
			}
			else {
				return _getFTempCache(name);
			}
		}

		/**
		 * ファイルが存在するかどうか
		 * @param filename ファイル名
		 * @return ファイルの有無
		 */
		public static bool fileExists(GameBase game, string filename)
		{
			return File.Exists(_getFName(filename));
		}

		/**
		 * ファイルのサイズ
		 * @param filename ファイル名
		 * @return サイズ
		 */
		public static long fileSize(GameBase game, string filename)
		{
			// A missing file reports size 0, the same as an empty file.
			if (fileExists(game, filename))
			{
				FileInfo file = new FileInfo(_getFName(filename));
				return file.Length;
			}

			return 0;
		}

		/**
		 * ファイルの削除
		 * @param filename ファイル名
		 * @return 削除したらtrue
		 */
		public static bool fileDelete(GameBase game, string filename)
		{
			// Returns false when there was nothing to delete.
			if (fileExists(game, filename))
			{
				File.Delete(_getFName(filename));
				return true;
			}
			return false;
		}

		public static bool tempExists(GameBase game, string filename)
		{
			return File.Exists(_getFTemp(filename));
		}

		public static long tempSize(GameBase game, string filename)
		{
			if (tempExists(game, filename))
			{
				FileInfo file = new FileInfo(_getFTemp(filename));
				return file.Length;
			}

			return 0;
		}

		public static bool tempDelete(GameBase game, string filename)
		{
			if (tempExists(game, filename))
			{
				File.Delete(_getFTemp(filename));
				return true;
			}
			return false;

		}

		/// <summary>
		/// Deletes every file and subdirectory under /Temp; the first exception stops the cleanup
		/// silently and leaves the remaining entries.
		/// </summary>
		public static void tempClean(GameBase game)
		{
			try
			{
				// ファイル
				string[] files = Directory.GetFiles("/Temp");
				if (files != null)
				{
					foreach (string file in files)
					{
						File.Delete(file);
					}
				}

				string[] dirs= Directory.GetDirectories("/Temp");
				if (dirs != null)
				{
					foreach (string dir in dirs)
					{
						Directory.Delete(dir, true);
					}
				}

			}
			catch
			{
				return ;
			}
		}

		/**
		 * バイナリデータを読み込む
		 * @param filename ファイル名
		 * @return データ
		 */
		public static byte[] readBinary(GameBase game,string filename, int documentmode = 0)
		{
			try
			{
				string source = getFilePath(filename, documentmode);
				byte[] data;

				// FileMode.Open throws on a missing file, and the catch turns that into null.
				using (FileStream fs = new FileStream(source, FileMode.Open))
				{
					data = new byte[fs.Length];
					fs.Read(data, 0, data.Length);
					fs.Close();
				}
			
				return data;
			}
			catch (Exception)
			{

				return null;
			}

		}

		/**
		 * バイナリデータの書き出し
		 * @param filename ファイル名
		 * @param source 書き出すデータ
		 */
		public static bool writeBinary(GameBase game,string filename, byte[] source, int documentmode = 0)
		{
			try
			{
				string cache = getCachePath(filename, documentmode);
				// The target file is replaced only after the cache has been fully written, so a
				// failed write leaves the target as it was.
				using (FileStream fs = new FileStream(cache, FileMode.Create))
				{
					fs.Write(source, 0, source.Length);
					fs.Close();
				}

				string dest = getFilePath(filename, documentmode);
				// File.Delete does not throw when the target is missing, so a first-time write
				// also reaches the Move.
				File.Delete(dest);
				File.Move(cache, dest);

			}
			catch (Exception)
			{
				// Any exception, including a null source, gives false.
				return false;				
			}
			return true;

		}

	}
}
