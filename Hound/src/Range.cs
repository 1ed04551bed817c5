namespace Hound
{
	/// <summary>
	/// レンジ算出
	/// </summary>
	public struct Range
	{
		public float	Min;					// 開始値
		public float	Max;					// 終了値

		/// <summary>
		/// 開始値(任意)
		/// </summary>
		public float Location
		{
			get { return Min; }
			set { Max += value - Min; Min = value; }
		}
		/// <summary>
		/// 長さ(任意)
		/// </summary>
		public float Length
		{
			get { return Max - Min; }
			set { Max = Min + value; }
		}

		/// <summary>
		/// レンジ指定生成
		/// </summary>
		/// <param name="min">開始位置</param>
		/// <param name="max">終了位置</param>
		public Range( float min, float max )
		{
			Min = min;
			Max = max;
		}

		/// <summary>
		/// 空のレンジにする
		/// </summary>
		public void SetEmpty()
		{
			Min = Max = 0;
		}

		/// <summary>
		/// 空かどうかのチェック
		/// </summary>
		public bool IsEmpty()
		{
			return ( Min == 0f ) && ( Max == 0f );
		}

		/// <summary>
		/// レンジ値の設定
		/// </summary>
		/// <param name="min">開始値</param>
		/// <param name="max">終了値</param>
		public void SetRange( float min, float max )
		{
			Min = min;
			Max = max;
		}
	}
}
