/*
 * Small helpers shared by the game: a texture with a source rectangle and origin, an ARGB color
 * kept as four ints, a detector for two quick touches, and a key-to-text table loaded from a
 * language file. Each class stands alone, and only StringTable keeps shared static state, which
 * Setup fills and GetString reads.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Calterex
{
	public class SpriteData
	{
		public Texture2D	tex;
		public Rectangle	src;
		public Vector2		org;

		/// <summary>
		/// If the texture is null, src and org keep their default values; otherwise the sprite
		/// covers the whole texture and its origin is at the center.
		/// </summary>
		public SpriteData( Texture2D tx )
		{
			tex = tx;
			if ( tx != null )
			{
				src = new Rectangle( 0, 0, tx.Width, tx.Height );
				org = new Vector2( src.Width / 2.0f, src.Height / 2.0f );
			}
		}

		/// <summary>
		/// Takes edges rather than a size: for example, (560, 0, 911, 31) becomes a rectangle at
		/// (560, 0) that is 351 by 31, with its origin at the center.
		/// </summary>
		public SpriteData( Texture2D tx, int l, int t, int r, int b )
		{
			tex = tx;
			src = new Rectangle( l, t, r - l, b - t );
			org = new Vector2( src.Width / 2.0f, src.Height / 2.0f );
		}

		public SpriteData( Texture2D tx, int l, int t, int r, int b, int ox, int oy )
		{
			tex = tx;
			src = new Rectangle( l, t, r - l, b - t );
			org = new Vector2( ox, oy );
		}
	}

	public class WrpColor
	{
		public int	A()	{ return a;	}
		public void	A( int a )	{ this.a = a;	}
		/// <summary>
		/// The float setters scale 0 to 1 up to 0 to 255 and truncate, so 0.5 becomes 127.
		/// </summary>
		public void	A( float a ) { this.a = (int)(a*0xff);	}
		public int	R()	{ return r;	}
		public void	R( int r )	{ this.r = r;	}
		public void	R( float r ) { this.r = (int)(r*0xff);	}
		public int	G()	{ return g;	}
		public void	G( int g )	{ this.g = g;	}
		public void	G( float g ) { this.g = (int)(g*0xff);	}
		public int	B()	{ return b;	}
		public void	B( int b )	{ this.b = b;	}
		public void	B( float b ) { this.b = (int)(b*0xff);	}

		public void	ARGB( int a, int r, int g, int b ) { this.a = a; this.r = r; this.g = g; this.b = b;	}
		
		public static uint Color( byte a, byte r, byte g, byte b )
		{
			uint color = 0;
			
			color |= ((uint)a)<<24;
			color |= ((uint)r)<<16;
			color |= ((uint)g)<<8;
			color |= ((uint)b);

			return color;
		}
		
		/// <summary>
		/// Unpacks 0xAARRGGBB, the layout that the static Color builds. For example, 0x80FF0000
		/// gives a = 0x80, r = 0xFF, and g = b = 0.
		/// </summary>
		public void Color( uint color )
		{
			a = (int)( ( color >> (4*6) ) & 0xff );
			r = (int)( ( color >> (4*4) ) & 0xff );
			g = (int)( ( color >> (4*2) ) & 0xff );
			b = (int)( color & 0xff );
		}
		
		public WrpColor()
		{
			a = 0xff;
			r = 0xff;
			g = 0xff;
			b = 0xff;
		}
		
		public WrpColor( int a, int r, int g, int b )
		{
			this.a = a;
			this.r = r;
			this.g = g;
			this.b = b;
		}
		
		public WrpColor( float a, float r, float g, float b )
		{
			this.a = (int)( a * 0xff );	
			this.r = (int)( r * 0xff );	
			this.g = (int)( g * 0xff );	
			this.b = (int)( b * 0xff );	
		}

		int	a;
		int	r;
		int	g;
		int	b;

	}

	public class TouchGesture
	{
		public bool IsSlash()
		{
			return m_GestureIsSlash;
		}
		
		public Vector2 SlashStart()
		{
			return m_GestureSlashStart;
		}
		
		public Vector2 SlashEnd()
		{
			return m_GestureSlashEnd;
		}
		
		public TouchGesture()
		{
			m_SlashFrame	= 0;
			m_SlashStart	= false;
			m_GestureIsSlash	= false;
		}
		
		/// <summary>
		/// Call once per frame. A touch that starts while the detector is idle records the start
		/// point, and a touch seen within the next 10 frames records the end point and sets
		/// IsSlash. IsSlash stays true only until the next Update call.
		/// </summary>
		public void Update( Vector2 pos, bool down )
		{
			m_GestureIsSlash	= false;
			
			if ( !m_SlashStart )
			{
				if ( down )
				{
					m_GestureSlashStart = pos;
					m_SlashFrame  = 0;
					m_SlashStart   = true;
				}
			}
			else
			{
				m_SlashFrame++;
				
				// After 10 frames without a second touch, the start is dropped and the detector
				// waits for a new touch.
				if ( m_SlashFrame > 10 )
				{
					m_SlashFrame  = 0;
					m_SlashStart = false;
				}
				else if ( down )
				{
					m_GestureSlashEnd = pos;
					m_GestureIsSlash = true;
					m_SlashFrame = 0;
					m_SlashStart = false;
				}
			}
		}
		
		int		m_SlashFrame;
		bool	m_SlashStart;
		bool	m_GestureIsSlash;
		Vector2 m_GestureSlashStart;
		Vector2 m_GestureSlashEnd;

	}	
	
	//=============================================================================
	// 文字列のロクリゼーション
	//=============================================================================
	public class StringTable
	{
		/// <summary>
		/// テーブル
		/// </summary>
		private static Dictionary<string, string> table = new Dictionary<string, string>();

		private const string LOCALIZE_JP = "/Application/assets/localize.ja.txt";
		private const string LOCALIZE_EN = "/Application/assets/localize.en.txt";
		/// <summary>
		/// 文字コードのセットアップ
		/// </summary>
		/// <param name="locale">HoundからとってくるCulture</param>
		public static void Setup(string locale)
		{
			// Any locale other than "ja-JP" loads the English file; the file is read as UTF-16
			// text.
			string target = locale == "ja-JP" ? LOCALIZE_JP : LOCALIZE_EN;
			Hound.File file = new Hound.File( target, System.IO.FileMode.Open );
			System.IO.TextReader	reader = new System.IO.StreamReader( file.Stream, System.Text.Encoding.Unicode );
			table.Clear();

			string		text = "";
			while ( ( text = reader.ReadLine() ) != null )
			{
				// Splits each line at its first '=' into a key and its text, and turns a literal
				// backslash-n into a newline. Every line must contain '=', and each key must be
				// new, because Dictionary.Add throws on a duplicate.
				int			idx = text.IndexOf( '=' );
				string		key = text.Substring( 0, idx );
				string		value = text.Substring( idx + 1, ( text.Length - idx - 1 ) );
				value = value.Replace( "\\n", "\n" );
				table.Add( key, value );
			}

		}

		/// <summary>
		/// 対象の文字列を返す対象の文字列がない場合は unknown が返る
		/// </summary>
		/// <param name="key">名前</param>
		/// <returns>文字表記</returns>
		public static string GetString( string key )
		{
			if ( table.ContainsKey( key ) )
			{
				return table[ key ];
			}
			else
			{
				return "unknown";
			}
		}
		
		/// <summary>
		/// 特定の文字列中にある @をパラメータに変えた文字を返す
		/// </summary>
		/// <param name="key"></param>
		/// <param name="args"></param>
		/// <returns>変換結果</returns>
		public static string GetString( string key, params System.Object[] args )
		{
			// Fills '@' markers from left to right with args in order: "@ days, @ total" with (3,
			// 10) gives "3 days, 10 total". Extra markers are left as they are, and extra args are
			// ignored.
			string text = GetString( key );
			
			// 文字列中の @をパラメータに変換
			if ( text != null && args != null )
			{
				int argIndex = 0;

				while ( text.IndexOf( '@' ) >= 0 && argIndex < args.Length )
				{
					int index = text.IndexOf( '@' );
					text = text.Remove( index, 1 );
					text = text.Insert( index, args[ argIndex ].ToString() );
					argIndex++;
				}
			}
			
			return text;
		}
	}
}
