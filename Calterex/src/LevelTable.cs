/*
 * Reads the level table from a binary asset once, in the LevelTable constructor. The file begins
 * with a level count and a colour-set count, then holds one row per level: a stock time followed
 * by one colour-set index per colour. Every value is a 16-bit little-endian number. LevelParameter
 * holds one such row, and GetLevelParameter clamps the requested level to the table's range.
 */
namespace Calterex {
    using System;
    using Sce.PlayStation.Core;
    using Sce.PlayStation.Core.Environment;
    using Sce.PlayStation.Core.Graphics;

    /// <summary>
    /// One level's row. The colour indices passed to GetColorSet and SetColorSet must be below the
    /// colorSetCount given at construction, or the array access throws.
    /// </summary>
    public class LevelParameter
    {
    	/// <summary>
    	/// コンストラクタ
    	/// </summary>
    	/// <param name="colorSetCount">カラーセット数</param>
    	public LevelParameter(int colorSetCount)
    	{
    		this.m_colorSets = new int[colorSetCount];
    	}
    
    	/// <summary>
    	/// ストックタイムを返す（単位時間は15分）
    	/// </summary>
    	public int GetStockTime()
    	{
    		return this.m_stockTime;
    	}
    
    	/// <summary>
    	/// ストックタイムを設定（単位時間は15分）
    	/// </summary>
    	public void SetStockTime(int time)
    	{
    		this.m_stockTime = time;
    	}
    
    	/// <summary>
    	/// 指定カラーのカラーセットインデックスを返す
    	/// </summary>
    	public int GetColorSet(int color)
    	{
    		return this.m_colorSets[color];
    	}
    
    	/// <summary>
    	/// 指定カラーのカラーセットインデックスを設定
    	/// </summary>
    	public void SetColorSet(int color, int set)
    	{
    		this.m_colorSets[color] = set;
    	}
    
    	private int m_stockTime;		//ストックタイム（単位時間は15分）
    
    	private int[] m_colorSets;		//カラーセットインデックスの配列
    
    }

    public class LevelTable
    {
    	public LevelTable( GameBase game ){
    		// The whole file is read into memory and parsed from a MemoryStream.
    		var data = System.IO.File.ReadAllBytes("/Application/assets/Level_Table.dat");
    		using( var input = new System.IO.MemoryStream(data) )
    		{
    			// The layout is levelCount, colorSetCount, then levelCount rows of (stockTime,
    			// colorSet[0..colorSetCount-1]), each value two bytes.
    			this.m_levelCount = ReadInt16(input);
    			this.m_levelParameters = new LevelParameter[this.m_levelCount];
    			this.m_colorSetCount = ReadInt16(input);
    			for (int i = 0; i < this.m_levelCount; i++)
    			{
    				var parameter = new LevelParameter(this.m_colorSetCount);
    				parameter.SetStockTime( ReadInt16(input) );
    				for (int j = 0; j < this.m_colorSetCount; j++)
    				{
    					parameter.SetColorSet(j, ReadInt16(input));
    				}
    				this.m_levelParameters[i] = parameter;
    			}
    		}
    	}
    
    	/// <summary>
    	/// 要素数
    	/// </summary>
    	public int GetLevelCount()
    	{
    		return this.m_levelCount;
    	}
    
    	/// <summary>
    	/// カラーセットの数
    	/// </summary>
    	public int GetColorSetCount()
    	{
    		return this.m_colorSetCount;
    	}
    
    	/// <summary>
    	/// 指定のレベルのパラメータを返す
    	/// </summary>
    	public LevelParameter GetLevelParameter(int level)
    	{
    		// Out-of-range levels are clamped rather than rejected. With 10 levels, level 15
    		// returns row 9 and level -3 returns row 0.
    		level = Math.Max(0, Math.Min(this.m_levelCount - 1, level));
    		return this.m_levelParameters[level];
    	}
    
        private int ReadInt16( System.IO.Stream s ){
            // The low byte comes first, so bytes 0x2C then 0x01 give (1 << 8) | 44 = 300. Results
            // range from 0 to 65535.
            int low = s.ReadByte();
            int high = s.ReadByte();
            return high << 8 | low;
        }
    
    	private int m_levelCount;
    
    	private int m_colorSetCount;
    
    	private LevelParameter[] m_levelParameters;
    }
}
