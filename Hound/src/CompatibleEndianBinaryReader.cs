/*
 * Reads booleans, signed and unsigned 8-, 16- and 32-bit integers and 32-bit floats from a wrapped
 * stream in the byte order chosen by LittleEndian, which starts as big-endian. Each multi-byte
 * read goes through ReadBytesInternal, which reverses the bytes when the data order differs from
 * the machine order, so BitConverter can then decode them natively. LittleEndian can be switched
 * between reads.
 */
using System;
using System.IO;

namespace Hound
{
	/// <summary>
	///  プラットフォームに依存せずエンディアンを指定して読み込むバイナリリーダ
	///</summary>
	public class CompatibleEndianBinaryReader : IDisposable
	{
		private Stream stream = null;
		/// <summary>
		/// Captured once per instance and compared with littleEndian to decide whether bytes must
		/// be reversed.
		/// </summary>
		private bool machineLittleEndian = BitConverter.IsLittleEndian;
		private bool littleEndian = false;

		/// <summary>
		/// 読み込むデータがリトルエンディアンかどうか
		/// </summary>
		public bool LittleEndian
		{
			get
			{
				return littleEndian;
			}
			set
			{
				littleEndian = value;
			}
		}

		public CompatibleEndianBinaryReader( Stream stream )
		{
			this.stream = stream;
		}

		public void Dispose()
		{
			stream.Dispose();
		}

		public int Read( byte[] buffer, int offset, int count )
		{
			return stream.Read( buffer, offset, count );
		}

		public bool ReadBoolean()
		{
			byte[] readingBytes = ReadBytesInternal( 1 );
			// Any nonzero byte counts as true.
			if ( readingBytes[0] == 0 ) {
				return false;
			}
			return true;
		}

		public byte[] ReadBytes( int count )
		{
			byte[] newArray = new byte[count];
			stream.Read( newArray, 0, count );
			return newArray;
		}

		public sbyte ReadInt8()
		{
			byte[] readingBytes = ReadBytesInternal( 1 );
			return unchecked((sbyte)readingBytes[0]);
		}

		public short ReadInt16()
		{
			return BitConverter.ToInt16( ReadBytesInternal( 2 ), 0 );
		}

		public int ReadInt32()
		{
			return BitConverter.ToInt32( ReadBytesInternal( 4 ), 0 );
		}

		public byte ReadUInt8()
		{
			byte[] readingBytes = ReadBytesInternal( 1 );
			return readingBytes[0];
		}

		public ushort ReadUInt16()
		{
			return BitConverter.ToUInt16( ReadBytesInternal( 2 ), 0 );
		}

		public uint ReadUInt32()
		{
			return BitConverter.ToUInt32( ReadBytesInternal( 4 ), 0 );
		}

		public float ReadSingle()
		{
			return BitConverter.ToSingle( ReadBytesInternal( 4 ), 0 );
		}

		/// <summary>
		/// Reverses only when the two orders differ: bytes 00 01 read as big-endian on a
		/// little-endian machine become 01 00, which ToInt16 decodes as 1.
		/// </summary>
		private byte[] ReadBytesInternal( int count )
		{
			byte[] newArray = ReadBytes( count );
			
			if( machineLittleEndian != littleEndian )
			{
				Array.Reverse( newArray );
			}
			return newArray;
		}
	}
}
