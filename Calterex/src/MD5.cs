/*
 * Hashes source and keyword separately with MD5 over their UTF-8 bytes, XORs the two 16-byte
 * digests and returns the result as 32 lowercase hex characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Calterex
{
	public static	class	MD5
	{
		public static string Encrypt( string source, string keyword )
		{
			int i;

			string str       = source;
			string key       = keyword;
 
			byte[] bytesSrc  = Encoding.GetEncoding( "UTF-8" ).GetBytes( str );
			byte[] bytesKey  = Encoding.GetEncoding( "UTF-8" ).GetBytes( key );
			byte[] Source    = new Byte[ bytesSrc.Length ];

			MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();

			byte[] strMd5 = provider.ComputeHash( bytesSrc );
			byte[] keyMd5 = provider.ComputeHash( bytesKey );

			int countLow = strMd5.Length;
			byte[] yResult = new Byte[ countLow ];

			// Both digests are 16 bytes long, so the loop pairs every byte.
			for( i = 0; i < countLow; i++ )
			{
				yResult[i] = (byte)( strMd5[i] ^ keyMd5[i] );
			}
 
			StringBuilder strbulder = new StringBuilder( yResult.Length );
			for( i = 0; i < yResult.Length; i++ )
			{
				// Each byte becomes two hex digits, so 0x0a gives "0a".
				strbulder.Append( yResult[i].ToString( "x02" ) );
			}
 
			i = 0;

			return strbulder.ToString();
		}


	}
}
