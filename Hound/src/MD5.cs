/*
 * Hashes source and keyword separately with MD5 over their UTF-8 bytes, XORs the two 16-byte
 * digests byte by byte, and returns the result as 32 lowercase hex characters; swapping the two
 * arguments gives the same output.
 */
using System.Security.Cryptography;
using System.Text;

namespace Hound
{
	public static class MD5
	{
		public static string Encrypt( string source, string keyword )
        {
            string str1 = source;
            string str2 = keyword;
            byte[] buf1 = Encoding.GetEncoding("UTF-8").GetBytes(str1);
            byte[] buf2 = Encoding.GetEncoding("UTF-8").GetBytes(str2);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bs = md5.ComputeHash(buf1);
            byte[] bkey = md5.ComputeHash(buf2);
            
            int count=bs.Length;
            byte[] buff = new byte[count];
            
            for(int i=0;i<count;i++)
			{
                buff[i] =(byte) (bs[i] ^ bkey[i]);
            }
            
            StringBuilder sb = new StringBuilder(buff.Length);
            
			for(int i=0;i<buff.Length;i++)
			{
                // Each byte becomes two lowercase hex digits, so 10 becomes "0a".
                sb.Append( buff[i].ToString("x02"));
            }
            
			return sb.ToString();
        }	
	}
}
