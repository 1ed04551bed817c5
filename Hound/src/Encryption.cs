/*
 * Provides a random-number source, random password generation, repeating-key XOR, and Rijndael
 * encryption keyed through PBKDF2 (Rfc2898DeriveBytes). The three-argument Encrypt and Decrypt
 * overloads write their iteration count into the static iterationCount so the private
 * GenerateKeyFromPassword reads it, then put the previous value back. The same password and count
 * always yield the same key and IV, which is what lets Decrypt rebuild them from the password
 * alone. EncryptString and DecryptString add a UTF-8 and Base64 layer plus a trailing marker that
 * records where '+' characters were.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Hound
{
	public class Encryption
	{
		/// <summary>
		/// Default PBKDF2 count for the two-argument overloads and the string helpers; it also
		/// carries the count into key derivation during the three-argument calls.
		/// </summary>
		public static int iterationCount = 1000;

		/// <summary>
		/// 暗号的セキュアな乱数生成
		/// </summary>
		/// <param name="max">上限値</param>
		public static int SecureRandom( int max )
		{
			byte[]  data = new byte[4];
			var csp =  new RNGCryptoServiceProvider();
			csp.GetBytes( data );
			// Four random bytes become an int that may be negative; its absolute value modulo max
			// gives a value from 0 to max-1.
			int value = BitConverter.ToInt32( data, 0 );

			return  Math.Abs( value ) % max;
		}

		/// <summary>
		/// ランダムのパスワードを生成
		/// ※使い捨てのパスワード向けです
		/// </summary>
		/// <param name="count">パスワードのサイズ</param>
		public static string GeneratePassword( int count )
		{
			string password = "";
			for( int i=0; i<count; ++i )
			{
				char eachChar = '0';
			
				// A class (digit, uppercase, lowercase) is picked with equal chance first, then a
				// character within it, so each digit has a 1/30 chance and each letter 1/78.
				int c = SecureRandom( 3 );
				switch( c )
				{
					case 0:	eachChar = (char)( '0' + SecureRandom( 10 ) );	break;
					case 1:	eachChar = (char)( 'A' + SecureRandom( 26 ) );	break;
					case 2: eachChar = (char)( 'a' + SecureRandom( 26 ) );	break;
				}
			
				password = password + eachChar;
			}
			return password;
		}

		// ビットマスク処理
		public static void BitMask( byte[] mask, ref byte[] dst )
		{
			// The mask repeats over dst: a 3-byte mask on 5 bytes uses mask indexes 0,1,2,0,1;
			// applying the same mask again restores the data, since XOR undoes itself.
			int p = 0;
			for( int i=0; i<dst.Length; ++i )
			{
				dst[i] ^= mask[p];
				++p;
				if( p >= mask.Length )
				{
					p = 0;
				}
			}
		}

		/// <summary>
		/// 暗号化
		/// </summary>
		/// <param name="source">暗号化前のバイト配列</param>
		/// <param name="password">パスワード</param>
		/// <returns>暗号化済みのバイト配列</returns>
		[Obsolete("Use Encrypt( byte[] source, string password, int iterationcount )")]
		public static byte[] Encrypt(byte[] source, string password)
		{
			return Encrypt( source, password, iterationCount );
		}

		/// <summary>
		/// 暗号化
		/// </summary>
		/// <param name="source">暗号化前のバイト配列</param>
		/// <param name="password">パスワード</param>
		/// <param name="iterationcount">ループ回数</param>
		/// <returns>暗号化済みのバイト配列</returns>
		public static byte[] Encrypt(byte[] source, string password, int iterationcount)
		{
			//暗号化サービスプロバイダオブジェクトの作成
		    int prevIterationCount = iterationCount;
		    // Key derivation reads the static field, so the argument is placed there and the old
		    // value restored right after.
		    iterationCount = iterationcount;
			RijndaelManaged rijndael = new RijndaelManaged();		

			byte[] key, iv;
			//パスフレーズからキーとIVを作成
		    GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
		    iterationCount = prevIterationCount;
  		    rijndael.Key = key;
    		rijndael.IV = iv;
    
			//暗号化オブジェクトを作成
    		ICryptoTransform encryptor = rijndael.CreateEncryptor();
    
    		//暗号化する
      		byte[] encrypted = encryptor.TransformFinalBlock(source, 0, source.Length);
    
    		//リソースを解放する
    		encryptor.Dispose();
    
    		return encrypted;
		}

		/// <summary>
		/// 暗号化
		/// </summary>
		/// <param name="source">暗号化前のバイト配列</param>
		/// <param name="password">パスワード</param>
		/// <param name="iterationcount">ループ回数</param>
		/// <returns>暗号化済みのバイト配列</returns>
		public static byte[] Encrypt( byte[] source, byte[] password, int iterationcount )
		{
			//暗号化サービスプロバイダオブジェクトの作成
		    int prevIterationCount = iterationCount;
		    iterationCount = iterationcount;
			RijndaelManaged rijndael = new RijndaelManaged();		

			byte[] key, iv;
			//パスフレーズからキーとIVを作成
		    GenerateKeyFromPassword( password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
		    iterationCount = prevIterationCount;
  		    rijndael.Key = key;
    		rijndael.IV = iv;
    
			//暗号化オブジェクトを作成
    		ICryptoTransform encryptor = rijndael.CreateEncryptor();
    
    		//暗号化する
      		byte[] encrypted = encryptor.TransformFinalBlock( source, 0, source.Length );
    
    		//リソースを解放する
    		encryptor.Dispose();
    
    		return encrypted;
		}

		/// <summary>
		/// 復号化
		/// </summary>
		/// <param name="source">復号化前のバイト配列</param>
		/// <param name="password">パスワード</param>
		/// <returns>復号化済みのバイト配列</returns>
		[Obsolete("Use Decrypt( byte[] source, string password, int iterationcount )")]
		public static byte[] Decrypt(byte[] source, string password)
		{
			return Decrypt( source, password, iterationCount );
		}

		/// <summary>
		/// 復号化
		/// </summary>
		/// <param name="source">復号化前のバイト配列</param>
		/// <param name="password">パスワード</param>
		/// <param name="iterationcount">ループ回数</param>
		/// <returns>復号化済みのバイト配列</returns>
		public static byte[] Decrypt(byte[] source, string password, int iterationcount)
		{
			// A null source returns null instead of throwing.
			if (source == null) return null;
			//暗号化サービスプロバイダオブジェクトの作成
		    int prevIterationCount = iterationCount;
		    iterationCount = iterationcount;
			RijndaelManaged rijndael = new RijndaelManaged();
			byte[] key, iv;
			//パスフレーズから鍵とIVを作成する
			GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
			iterationCount = prevIterationCount;
			rijndael.Key = key;
			rijndael.IV = iv;
    
			//復号化オブジェクトを作成
			ICryptoTransform encryptor = rijndael.CreateDecryptor();
    
			//復号化する
			byte[] encrypted = encryptor.TransformFinalBlock(source, 0, source.Length);
    
			//リソースを解放する
			encryptor.Dispose();
    
			return encrypted;
		}

		/// <summary>
		/// 復号化
		/// </summary>
		/// <param name="source">復号化前のバイト配列</param>
		/// <param name="password">パスワード</param>
		/// <param name="iterationcount">ループ回数</param>
		/// <returns>復号化済みのバイト配列</returns>
		public static byte[] Decrypt( byte[] source, byte[] password, int iterationcount )
		{
			if (source == null) return null;
			//暗号化サービスプロバイダオブジェクトの作成
		    int prevIterationCount = iterationCount;
		    iterationCount = iterationcount;
			RijndaelManaged rijndael = new RijndaelManaged();
			byte[] key, iv;

			//パスフレーズから鍵とIVを作成する
			GenerateKeyFromPassword( password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
			iterationCount = prevIterationCount;
			rijndael.Key = key;
			rijndael.IV = iv;
    
			//復号化オブジェクトを作成
			ICryptoTransform encryptor = rijndael.CreateDecryptor();
    
			//復号化する
			byte[] encrypted = encryptor.TransformFinalBlock( source, 0, source.Length );
    
			//リソースを解放する
			encryptor.Dispose();
    
			return encrypted;
		}

		/// <summary>
		/// 文字列の暗号化
		/// </summary>
		/// <param name="sourceString">暗号化前の文字列</param>
		/// <param name="password">パスワード</param>
		/// <returns>暗号化済みの文字列</returns>
		public static string EncryptString(string sourceString, string password)
		{
			//文字列をバイト型配列に変換する
			byte[] sourceBytes = System.Text.Encoding.UTF8.GetBytes(sourceString);
    
			//バイト型配列を暗号化する
      		byte[] encryptedBytes = Encryption.Encrypt(sourceBytes, password, iterationCount);
    
    		//暗号化されたものを文字列に戻す
    		string encryptedString = System.Convert.ToBase64String(encryptedBytes);
    
			// 途中の + が置換され、後のデコードでエラーになるので置換する。
			string pStr = "";
    		// The marker has 'p' where the Base64 text has '+' and a space elsewhere, doubling the
    		// length: "ab+=" becomes "ab+=  p ".
    		foreach (char c in encryptedString)
			{
        		if (c == '+')
					pStr += 'p';
				else
					pStr += ' ';
    		}
			return encryptedString + pStr;
		}

		/// <summary>
		/// 文字列の復号化
		/// </summary>
		/// <param name="sourceString">復号化前の文字列</param>
		/// <param name="password">パスワード</param>
		/// <returns>復号化済みの文字列</returns>
		public static string DecryptString(string sourceString, string password)
		{
			if (sourceString == null) return null;

			// 置換された + を戻す
			string d1 = sourceString.Substring(0, sourceString.Length / 2);
			string d2 = sourceString.Substring(sourceString.Length / 2, sourceString.Length / 2);
			sourceString = "";
			for (int i = 0; i < d1.Length; ++i)
			{
        		if (d2[i] == 'p')
					sourceString += '+';
				else
					sourceString += d1[i];
			}

			//DecryptStringで使用するバイト型配列へ戻す
			byte[] encryptedBytes = System.Convert.FromBase64String(sourceString);
    
			//復号化する
			byte[] decryptedBytes = Encryption.Decrypt(encryptedBytes, password, iterationCount);
    
			//復号化したものを文字列に戻す
			return System.Text.Encoding.UTF8.GetString(decryptedBytes);
		}

		//パスワードから共有キーと初期化ベクタを作成
		//keyにキーが、ivに初期化ベクタが返される
		//saltのサイズは、8バイト以上
		private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
		{
    		//salt(必ず8バイト以上にすること)
    		byte[] salt = Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
    
    		//Rfc2898DeriveBytesオブジェクトを作成する
    		var deriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt);
			// Both outputs come from one PBKDF2 byte stream with a constant salt, so the result
			// depends only on password and iteration count.
			deriveBytes.IterationCount = iterationCount;
    
    		//共有キーと初期化ベクタを作成する
    		key = deriveBytes.GetBytes(keySize / 8);
    		// Continues the same stream: with RijndaelManaged's default 256-bit key and 128-bit
    		// block, the key is the first 32 bytes and the IV the next 16.
    		iv = deriveBytes.GetBytes(blockSize / 8);
		}
		/// <summary>
		/// Same derivation for a byte password, with the count passed to the constructor instead of
		/// set afterwards.
		/// </summary>
		private static void GenerateKeyFromPassword(byte[] password, int keySize, out byte[] key, int blockSize, out byte[] iv)
		{
    		//salt(必ず8バイト以上にすること)
    		byte[] salt = Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
    
    		//Rfc2898DeriveBytesオブジェクトを作成する
    		var deriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes( password, salt, iterationCount );
    
    		//共有キーと初期化ベクタを作成する
    		key = deriveBytes.GetBytes(keySize / 8);
    		iv = deriveBytes.GetBytes(blockSize / 8);
		}
	}
}
