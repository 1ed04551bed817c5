/*
 * Keeps save data in an in-memory stream, which typed Set calls write into and Get calls read back
 * from at the current position. The data moves to and from a file under /Documents, optionally
 * passed through Encryption with a key and iteration count. Save writes a cache temp file first
 * and then replaces the target by delete and move. Load reads the whole file into a fresh stream.
 * A dirty flag lets Save(true) and Load(true) skip work, and Begin rewinds before a run of reads
 * or writes.
 */
using System;
using System.IO;

namespace Hound.Storage
{
	/// <summary>
	/// セーブ・ロードクラス
	/// </summary>
	public class SaveBinary
	{
		private string name;
		private string secret;
		private int iteration;
		private bool dirty;
		MemoryStream stream;
		/// <summary>
		/// 保存場所
		/// </summary>
		public static string Location
		{
			get { return "/Documents"; }
		}
		/// <summary>
		/// テンポラリファイル
		/// </summary>
		private string Temp
		{
			get { return StorageService._getCachePath(name, StorageService.AccessType.Document); }
		}
		/// <summary>
		/// ファイルパス
		/// </summary>
		private string FName
		{
			get { return "/Documents/" + name; }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="filename">ファイルネーム</param>
		public SaveBinary(string filename)
			: this(filename, null, 0)
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="filename">ファイルネーム</param>
		/// <param name="secretkey">暗号化キー</param>
		/// <param name="secretiteration">暗号化反復数</param>
		public SaveBinary(string filename, string secretkey, int secretiteration)
		{
			this.name = filename;
			this.secret = secretkey;
			this.iteration = secretiteration;
			// Starts dirty, so the first Save(true) or Load(true) does the work; writes, Encoding
			// and Delete set it again, and a successful Save or Load clears it.
			this.dirty = true;
			stream = new MemoryStream();
		}

		/// <summary>
		/// 存在チェック
		/// </summary>
		public virtual bool Exists()
		{
			return System.IO.File.Exists(FName);
		}
		/// <summary>
		/// 存在チェック
		/// </summary>
		public static bool Exists(string filename)
		{
			string filepath = "/Documents/" + filename;
			return System.IO.File.Exists(filepath);
		}
		/// <summary>
		/// 作成開始
		/// </summary>
		public virtual void Begin()
		{
			// Only the position moves; the length stays, so bytes past the end of the next writes
			// remain from before.
			stream.Position = 0;
		}
		/// <summary>
		/// 保存
		/// </summary>
		public virtual SaveResult Save()
		{
			return Save(false);
		}
		/// <summary>
		/// 保存
		/// </summary>
		public virtual SaveResult Save(bool checkmodify)
		{
			if (checkmodify && (!dirty))
			{
				return SaveResult.Success;
			}
			// Kept so that a failed save can restore the stream at the same place.
			long position = stream.Position;
			try
			{
				long length = 0;
				byte[] buffer = null;
				if (!string.IsNullOrEmpty(secret))
				{
					// ToArray still works on a closed MemoryStream and returns exactly the written
					// bytes.
					stream.Close();
					Encryption.iterationCount = iteration;
					buffer = Encryption.Encrypt(stream.ToArray(), secret, iteration);
					length = buffer.Length;
				}
				else
				{
					// Length is read before Close because a closed MemoryStream throws on Length,
					// while GetBuffer still returns its array, which may be longer than the data.
					length = stream.Length;
					stream.Close();
					buffer = stream.GetBuffer();
				}
				string tempName = Temp;
				// Writing to the cache file first and then replacing the target means the target
				// is not partly written if this write fails.
				using (FileStream temp = new FileStream(tempName, FileMode.Create))
				{
					temp.Write(buffer, 0, (int)length);
					temp.Close();
				}
				string name1 = FName;
				// File.Delete does not throw for a missing file, so the first save of a name
				// works.
				System.IO.File.Delete(name1);
				System.IO.File.Move(tempName, name1);
				// After a save the old stream is closed, so a fresh one holding the saved bytes
				// replaces it, rewound so the next reads and writes start from position 0.
				Reopen(0);
				this.dirty = false;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
				// Close made the stream unusable, so reopening at the saved position lets the
				// caller keep writing after a failure.
				if (!stream.CanWrite)
				{
					Reopen(position);
				}
				return SaveResult.Failed;
			}
			return SaveResult.Success;
		}
		/// <summary>
		/// Replaces the closed stream with an open one holding the same bytes, at position.
		/// </summary>
		private void Reopen(long position)
		{
			// ToArray is allowed on a closed MemoryStream, which is what makes this copy possible.
			byte[] data = stream.ToArray();
			stream = new MemoryStream(data.Length);
			stream.Write(data, 0, data.Length);
			stream.Position = position;
		}
		/// <summary>
		/// 読込
		/// </summary>
		public virtual LoadResult Load()
		{
			return Load(false);
		}
		/// <summary>
		/// 読込
		/// </summary>
		public virtual LoadResult Load(bool checkmodify)
		{
			if (checkmodify && (!dirty))
			{
				return LoadResult.Success;
			}
			string name1 = FName;
			// Checked before opening, so a missing file gives NotExist rather than Failed.
			if (!this.Exists())
			{
				return LoadResult.NotExist;
			}
			try
			{
				byte[] buffer;
				using (FileStream file = new FileStream(name1, FileMode.Open))
				{
					buffer = new byte[file.Length];
					file.Read(buffer, 0, buffer.Length);
					file.Close();
				}
				// Decryption needs the same key and iteration count as the Save that wrote the
				// file.
				if (!string.IsNullOrEmpty(secret))
				{
					Encryption.iterationCount = iteration;
					buffer = Encryption.Decrypt(buffer, secret, iteration);
				}
				stream.Dispose();
				stream = new MemoryStream(buffer.Length);
				// The write leaves Position at the end, so callers must call Begin before the Get
				// methods, which otherwise return their defaults.
				stream.Write(buffer, 0, buffer.Length);
				this.dirty = false;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
				return LoadResult.Failed;
			}
			return LoadResult.Success;
		}
		/// <summary>
		/// 削除
		/// </summary>
		public virtual void Delete()
		{
			System.IO.File.Delete(FName);
			this.dirty = true;
		}
		/// <summary>
		/// 削除
		/// </summary>
		public static void Delete(string filename)
		{
			string filepath = "/Documents/" + filename;
			System.IO.File.Delete(filepath);
		}
		#region エンコード・デコード
		/// <summary>
		/// バッファを取得します
		/// </summary>
		public void Buffer(out byte[] buffer, out long length)
		{
			// GetBuffer returns the backing array without copying, and it can be longer than the
			// data, so only the first length bytes are valid.
			buffer = stream.GetBuffer();
			length = stream.Length;
		}
		/// <summary>
		/// デコード
		/// </summary>
		public byte[] Decoding()
		{
			// ToArray gives a copy trimmed to the stream's length.
			return stream.ToArray();
		}
		/// <summary>
		/// エンコード
		/// </summary>
		public void Encoding(byte[] buffer)
		{
			stream.Dispose();
			// Position is left at the end of the new data, as after Load.
			stream = new MemoryStream(buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
			this.dirty = true;
		}
		#endregion 

		#region 値
		/// <summary>
		/// ストリームから値を取得
		/// </summary>
		public bool GetBool(bool defaultvalue)
		{
			bool result = defaultvalue;
			// Only checks that one byte remains. Each Get reads its value in platform byte order
			// from the backing array at Position and advances by the type's size (bool 1, short 2,
			// int 4, long 8), so reads must follow the order and types of the Set calls.
			if (stream.Position < stream.Length)
			{
				result = BitConverter.ToBoolean(stream.GetBuffer(), (int)stream.Position);
				stream.Position++;
			}
			return result;
		}
		/// <summary>
		/// ストリームに値をセット
		/// </summary>
		public void SetBool(bool value)
		{
			// BitConverter stores a bool as one byte and numbers in platform byte order; the write
			// starts at the current Position, overwriting or extending the stream.
			byte[] b = BitConverter.GetBytes(value);
			stream.Write(b, 0, b.Length);
			this.dirty = true;
		}

		/// <summary>
		/// ストリームから値を取得
		/// </summary>
		public byte GetByte(byte defaultvalue)
		{
			byte result = defaultvalue;
			if (stream.Position < stream.Length)
			{
				result = stream.GetBuffer()[stream.Position];
				stream.Position++;
			}
			return result;
		}
		/// <summary>
		/// ストリームに値をセット
		/// </summary>
		public void SetByte(byte value)
		{
			stream.WriteByte(value);
			this.dirty = true;
		}

		/// <summary>
		/// ストリームから値を取得
		/// </summary>
		public short GetShort(short defaultvalue)
		{
			short result = defaultvalue;
			if (stream.Position < stream.Length)
			{
				result = BitConverter.ToInt16(stream.GetBuffer(), (int)stream.Position);
				stream.Position += 2;
			}
			return result;
		}
		/// <summary>
		/// ストリームに値をセット
		/// </summary>
		public void SetShort(short value)
		{
			byte[] b = BitConverter.GetBytes(value);
			stream.Write(b, 0, b.Length);
			this.dirty = true;
		}

		/// <summary>
		/// ストリームから値を取得
		/// </summary>
		public ushort GetUShort(ushort defaultvalue)
		{
			ushort result = defaultvalue;
			if (stream.Position < stream.Length)
			{
				result = BitConverter.ToUInt16(stream.GetBuffer(), (int)stream.Position);
				stream.Position += 2;
			}
			return result;
		}
		/// <summary>
		/// ストリームに値をセット
		/// </summary>
		public void SetUShort(ushort value)
		{
			byte[] b = BitConverter.GetBytes(value);
			stream.Write(b, 0, b.Length);
			this.dirty = true;
		}

		/// <summary>
		/// ストリームから値を取得
		/// </summary>
		public int GetInt(int defaultvalue)
		{
			int result = defaultvalue;
			if (stream.Position < stream.Length)
			{
				result = BitConverter.ToInt32(stream.GetBuffer(), (int)stream.Position);
				stream.Position += 4;
			}
			return result;
		}
		/// <summary>
		/// ストリームに値をセット
		/// </summary>
		public void SetInt(int value)
		{
			byte[] b = BitConverter.GetBytes(value);
			stream.Write(b, 0, b.Length);
			this.dirty = true;
		}

		/// <summary>
		/// ストリームから値を取得
		/// </summary>
		public uint GetUInt(uint defaultvalue)
		{
			uint result = defaultvalue;
			if (stream.Position < stream.Length)
			{
				result = BitConverter.ToUInt32(stream.GetBuffer(), (int)stream.Position);
				stream.Position += 4;
			}
			return result;
		}
		/// <summary>
		/// ストリームに値をセット
		/// </summary>
		public void SetUInt(uint value)
		{
			byte[] b = BitConverter.GetBytes(value);
			stream.Write(b, 0, b.Length);
			this.dirty = true;
		}

		/// <summary>
		/// ストリームから値を取得
		/// </summary>
		public long GetLong(long defaultvalue)
		{
			long result = defaultvalue;
			if (stream.Position < stream.Length)
			{
				result = BitConverter.ToInt64(stream.GetBuffer(), (int)stream.Position);
				stream.Position += 8;
			}
			return result;
		}
		/// <summary>
		/// ストリームに値をセット
		/// </summary>
		public void SetLong(long value)
		{
			byte[] b = BitConverter.GetBytes(value);
			stream.Write(b, 0, b.Length);
			this.dirty = true;
		}

		/// <summary>
		/// ストリームから値を取得
		/// </summary>
		public float GetFloat(float defaultvalue)
		{
			float result = defaultvalue;
			if (stream.Position < stream.Length)
			{
				result = BitConverter.ToSingle(stream.GetBuffer(), (int)stream.Position);
				stream.Position += 4;
			}
			return result;
		}
		/// <summary>
		/// ストリームに値をセット
		/// </summary>
		public void SetFloat(float value)
		{
			byte[] b = BitConverter.GetBytes(value);
			stream.Write(b, 0, b.Length);
			this.dirty = true;
		}
		#endregion
	}
}
