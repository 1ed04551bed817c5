namespace Hound
{
	/// <summary>
	/// べき乗関連
	/// </summary>
	public static class PowerOfTwo
	{
		/// <summary>
		/// 2のべき乗 ( 上 )
		/// </summary>
		/// <param name="size">値</param>
		/// <returns>整数値</returns>
		public static int Upper( int size )
		{
			// The result is never below 2: Upper(0) and Upper(1) both return 2. Upper(5) returns 8
			// and Upper(8) returns 8.
			int pow2 = 2;
			while( pow2 < size )
			{
				pow2 *= 2;
			}
			return pow2;
		}

		/// <summary>
		/// 2のべき乗 ( 下 )
		/// </summary>
		/// <param name="size">値</param>
		/// <returns>整数値</returns>
		public static int Lower( int size )
		{
			int pow2 = Upper( size );
			// Steps down only when size is not already a power of two. Lower(5) is 4, Lower(8) is
			// 8 and Lower(1) is 2.
			if( pow2 > 2 && pow2 != size )
				return pow2 / 2;
			return pow2;
		}

		/// <summary>
		/// 2のべき乗 ( 近似 )
		/// </summary>
		/// <param name="size">値</param>
		/// <returns>整数値</returns>
		public static int Near( int size )
		{
			int up = Upper( size );
			int down = Lower( size );

			// Sizes that are already powers of two are returned as they are.
			if( up == down ) return size;

			int sup = up - size;
			int sdown = size - down;

			// Ties go down. Near(6) is 4, and Near(7) is 8.
			return ( sup < sdown ) ? up : down;
		}
	}
}
