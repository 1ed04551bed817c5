/*
 * Maps the server's numeric ids for items, avatar parts and stamps to the game's local values and
 * indices, and formats server timestamps as date strings. Everything is static and has no state:
 * constants for item ids, item kinds and string categories, plus pairs of offset conversions
 * between server ids and zero-based indices.
 */
using System;

namespace Calterex
{
	public static class Server
	{
		// アイテムID
		public const int ITEMID_COIN = 100;						// コイン

		public const int ITEMID_MIDORI = 200;					// みどりの応援
		public const int ITEMID_TAIKETU = 201;					// 退却

		public const int ITEMID_SLOW = 300;						// 減速
		public const int ITEMID_GROW = 301;						// 成長
		public const int ITEMID_LOCK = 302;						// ロック

		public const int ITEMKIND_ITEM = 1;						// アイテム
		public const int ITEMKIND_ICON = 2;						// アイコン
		public const int ITEMKIND_AVATAR = 3;					// アバター
		public const int ITEMKIND_STAMP = 4;					// スタンプ
		
		public const int STRINGS_AVATARNAME			= 1;		// アバターNAME
		public const int STRINGS_AVATARSERIES		= 2;		// アバターシリーズ名
		public const int STRINGS_EVENTMONTH			= 3;		// 月間イベント名
		public const int STRINGS_EVENTWEEK			= 4;		// 週間イベント名
		public const int STRINGS_KABUNAME			= 5;		// カブNAME
		public const int STRINGS_PRESENTTYPE		= 6;		// プレゼントタイプ名
		public const int STRINGS_STAMPNAME			= 7;		// スタンプNAME
		public const int STRINGS_STAMPSERIES		= 8;		// スタンプシリーズ名
		public const int STRINGS_ITEMNAME			= 9;		// アイテム名
		public const int STRINGS_RULE				= 10;		// ルール（敬語）

		// アイテムIDを変換
		public static int ToItemID(int id)
		{
			// Any other id, including ITEMID_COIN, gives 0.
			if (id == ITEMID_MIDORI) return CalterexTypes.GAMEITEM_MIDORI;
			else if (id == ITEMID_TAIKETU) return CalterexTypes.GAMEITEM_TAIKETU;
			else if (id == ITEMID_SLOW) return CalterexTypes.GAMEITEM_SLOW;
			else if (id == ITEMID_GROW) return CalterexTypes.GAMEITEM_GROW;
			else if (id == ITEMID_LOCK) return CalterexTypes.GAMEITEM_LOCK;
			return 0;
		}

		// アバターIDを変換
		// [0]〜[23]
		public static int ToAvatarI(int id)
		{
			// The server ids skip 9 and 19, so 12 maps to 10 and 21 maps to 18. Ids outside the
			// three ranges give 0.
			if (1 <= id && id <= 8) return id - 1;
			else if (10 <= id && id <= 18) return id - 2;
			else if (20 <= id && id <= 23) return id - 3;
			return 0;
		}
		public static int FromAvatarI(int id)
		{
			// This is the inverse of ToAvatarI over indices 0–20, for example 10 maps back to 12.
			// Other indices fall back to id+1.
			if (0 <= id && id <= 7) return id+1;
			else if (8 <= id && id <= 16) return id+2;
			else if (17 <= id && id <= 20) return id+3;
			return id+1;
		}

		// アバターIDを変換
		// [1]〜[4]
		public static int ToAvatar1(int id)
		{
			// The offsets 1, 301 and 601 are the same first ids LaboResource uses for the
			// wallpaper, desk and small-item slots.
			return id - 1;
		}
		public static int FromAvatar1(int id)
		{
			return id + 1;
		}

		// アバターIDを変換
		// [301]〜[306]
		public static int ToAvatar2(int id)
		{
			return id - 301;
		}
		public static int FromAvatar2(int id)
		{
			return id + 301;
		}

		// アバターIDを変換
		// [601]〜[604]
		public static int ToAvatar3(int id)
		{
			return id - 601;
		}
		public static int FromAvatar3(int id)
		{
			return id + 601;
		}

		// スタンプIDを変換
		public static int ToStamp1(int id)
		{
			return id-1;
		}
		public static int FromStamp1(int id)
		{
			return id+1;
		}

		// スタンプIDを変換
		public static int ToStamp2(int id)
		{
			// Stamp ids from 401 upward map to index 0 and up, matching the second stamp slot's
			// first id in LaboResource.
			return id-401;
		}
		public static int FromStamp2(int id)
		{
			return id+401;
		}

		// アバター動画のタイプ
		public static int ToAvatarType(int id)
		{
			// Ids fall into blocks of 300, so 450 gives 2. Id 0 and ids above 900 give 0.
			if (1 <= id && id <= 300) {
				return 1;
			} else if (301 <= id && id <= 600) {
				return 2;
			} else if (601 <= id && id <= 900) {
				return 3;
			}
			return 0;
		}


		// スタンプのタイプ
		public static int ToStampType(int id)
		{
			// Ids 1–400 and any out-of-range id both give 0; only 401–800 gives 1.
			if (1 <= id && id <= 400) {
				return 0;
			} else if (401 <= id && id <= 800) {
				return 1;
			}
			return 0;
		}


		// 日付文字列
		private static readonly System.DateTime UNIXEPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public static string ToDate(int time)
		{
			// time is seconds since the Unix epoch in UTC. The result is year/month/day without
			// zero padding, so January prints as 1.
			System.DateTime		tm = UNIXEPOCH.AddSeconds(time);
			return string.Format("{0}/{1}/{2}",tm.Year,tm.Month,tm.Day);
		}
	}
}
