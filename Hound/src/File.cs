/*
 * Read-only wrapper over a FileStream: the constructor accepts only FileMode.Open and throws
 * NotSupportedException for any other mode, Read fills the buffer from offset 0, and Close or
 * Dispose release the stream.
 */
using System;
using System.IO;

namespace Hound
{
	public class File : IDisposable
	{
		private string				filename;
		private FileStream			stream;

		public string Filename
		{
			get { return filename; }
		}
		public long Length
		{
			get { return this.stream.Length; }
		}
		public FileStream Stream
		{
			get { return stream; }
		}

		/// <summary>
		/// ファイルを開く(読み込みのみ対応)
		/// </summary>
		public File( string filename, FileMode filemode )
		{
			this.filename = filename;

			if ( filemode == FileMode.Open )
				this.stream = new FileStream( filename, filemode, FileAccess.Read );
			else
				throw new NotSupportedException();
		}

		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// Fileをクローズ
		/// </summary>
		public void Close()
		{
			if ( stream != null )
			{
				stream.Dispose();
				// Clearing the field makes further Close or Dispose calls do nothing; Length and
				// Read then fail because the stream is null.
				stream = null;
			}
		}

		/// <summary>
		/// 指定ファイルを指定した長さで読み出す
		/// </summary>
		/// <param name="array">読み出したデータを格納するブロック</param>
		/// <param name="count">読み出したいデータのサイズ</param>
		/// <returns>読み取ったサイズ</returns>
		public int Read( byte[] array, int count )
		{
			// Returns the bytes actually read, which can be fewer than count near the end of the
			// file.
			return stream.Read( array, 0, count );
		}
	}
}
