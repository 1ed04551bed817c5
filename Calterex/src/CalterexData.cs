using System;
using System.Collections;
using System.Collections.Generic;
using Hound.Sequence;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;


namespace Calterex
{
	public class CalterexData
	{
		public const int TXT1_HITORIMODE	= 0; 
		public const int TXT1_TAIKETU		= 1; 
		public const int TXT1_RANKING		= 2; 
		public const int TXT1_SHOP			= 3; 
		public const int TXT1_MYROOM		= 4; 
		public const int TXT1_EVENT			= 5; 
		public const int TXT1_NEWS			= 6; 
		public const int TXT1_MODESELECT	= 7; 
		public const int TXT2_WAKCOIN		= 8; 
		public const int TXT2_MIDORI		= 9; 
		public const int TXT2_TAIEIYOU		= 10; 
		public const int TXT2_SLOW			= 11; 
		public const int TXT2_SIROKURO		= 12; 
		public const int TXT2_LOCK			= 13; 
		public const int TXT2_MODORU		= 14; 
		public const int TXT2_KETTEI		= 15; 
		public const int TXT2_CANCEL		= 16; 
		public const int TXT2_HAZIMARI		= 17; 
		public const int TXT2_OWARI			= 18; 
		public const int TXT2_CHARACTER		= 19; 
		public const int TXT2_KABEGAMI		= 20; 
		public const int TXT2_TUKUE			= 21; 
		public const int TXT2_INTERIA		= 22; 
		public const int TXT2_HAZUSU		= 23; 
		public const int TXT2_GENZAI		= 24; 
		public const int TXT2_HENKOUGO		= 25; 
		public const int TXT2_YAJIRUSI		= 26; 
		public const int TXT2_SET			= 27; 
		public const int TXT2_HENKOUSURU	= 28; 
		public const int TXT2_SHOP			= 29; 
		public const int TXT2_MYROOM		= 30; 
		public const int TXT3_SAISIN		= 31; 
		public const int TXT3_OPTION		= 32; 
		public const int TXT3_CREDIT		= 33; 
		public const int TXT3_HELP			= 34; 
		public const int TXT3_COPYLIGHT		= 35; 
		public const int TXT3_ON			= 36; 
		public const int TXT3_OFF			= 37; 
		public const int TXT3_HIGHSCORE		= 38; 
		public const int TXT3_TAIKETU		= 39; 
		public const int TXT3_BGM			= 40; 
		public const int TXT3_SE			= 41; 
		public const int TXT3_RANKING		= 42; 
		public const int TXT3_EVENT			= 43; 
		public const int TXT3_NEWS			= 44; 
		public const int TXT3_PRESENT		= 45; 
		public const int TXT3_UKETORU		= 46; 
		public const int TXT3_RIREKI		= 47; 
		public const int TXT3_HIGHSCORE2	= 48; 
		public const int TXT3_TAIKETU2		= 49; 
		public const int TXT4_MATCHING		= 50; 
		public const int TXT4_SYUKEI		= 51; 
		public const int TXT4_KEKKA			= 52; 
		public const int TXT4_SAGASU		= 53; 
		public const int TXT4_SYUTOKU		= 54; 
		public const int TXT4_MOUICHIDO		= 55; 
		public const int TXT4_START			= 56; 
		public const int TXT5_SINKI			= 57; 
		public const int TXT5_KABUICON		= 58; 
		public const int TXT5_USERNAME		= 59; 
		public const int TXT5_ZIBUN			= 60; 
		public const int TXT6_KATI			= 61; 
		public const int TXT6_MAKE			= 62; 
		public const int TXT6_ROUNDEND1		= 63; 
		public const int TXT6_ROUNDEND2		= 64; 
		public const int TXT6_HIKIWAKE		= 65; 
		public const int TXT6_FINAL			= 66; 
		public const int TXT8_CONTINUE		= 67; 
		public const int TXT8_GAMEOVER		= 68; 
		public const int TXT8_SURU			= 69; 
		public const int TXT8_SINAI			= 70; 
		public const int TXT8_MODORU		= 71; 
		public const int TXT8_MOUITIDO		= 72; 
		public const int TXT8_SCORE			= 73; 
		public const int TXT8_HIGHSCORE		= 74; 
		public const int TXT9_ROUND			= 75; 
		public const int TXT9_ONE			= 76; 
		public const int TXT9_TWO			= 77; 
		public const int TXT9_THREE			= 78; 
		public const int TXT9_CHAIN			= 79; 
		public const int TXT9_COMBO			= 80; 
		public const int TXT9_ALLCLEAR		= 81; 
		public const int TXT9_FINAL			= 82; 
		public const int TXT11_HISTORY		= 83; 
		public const int TXT12_WAKCOIN		= 84; 
		public const int TXT12_MIDORI		= 85; 
		public const int TXT12_TAIKETU		= 86; 
		public const int TXT12_SAISIN		= 87; 
		public const int TXT12_OPTION		= 88; 
		public const int TXT12_CREDIT		= 89; 
		public const int TXT12_KIYAKU		= 90; 
		public const int TXT12_HAZIMARI		= 91; 
		public const int TXT12_OWARI		= 92; 
		public const int TXT12_MYKABU		= 93; 
		public const int TXT12_KABEGAMI		= 94; 
		public const int TXT12_TUKUE		= 95; 
		public const int TXT12_INTERIA		= 96; 
		public const int TXT12_HELP			= 97; 
		public const int TXT12_PLAYITEM		= 98; 
		public const int TXT13_WINPERF		= 99; 
		public const int TXT13_WINEXCLNT	= 100; 
		public const int TXT13_LOSESHUT		= 101; 
		public const int TXT13_LOSEDEDEAT	= 102; 
		public const int TXT13_STREAK		= 103; 
		public const int TXT13_BONUS		= 104; 
		public const int TXT13_PLUS			= 105; 
		public const int TXT13_POINT		= 106; 
		public const int TXT_COUNT			= 107; 

		GameBase m_Game;
		bool m_isLangJapanese;
		
		//	Resourceimages
		public ImageAsset	BmpSystemBoard;
		public ImageAsset	BmpConnect1;
		public ImageAsset	BmpConnect2;
		public ImageAsset	BmpBoard1;
		public ImageAsset	BmpBoard2;
		public ImageAsset	BmpBoard3;
		public ImageAsset	BmpBoard4;
		public ImageAsset	BmpBoard5;
		public ImageAsset	BmpBoard6;
		public ImageAsset	BmpBoard6Mask;
		public ImageAsset	BmpBoard7;
		public ImageAsset	BmpBoard8;
		public ImageAsset	BmpBoard9;
		public ImageAsset	BmpStampMask;
		public ImageAsset[]	BmpLabel;
		public ImageAsset[]	BmpButton;
		public ImageAsset	BmpButtonMask;
		public ImageAsset	BmpIcon;
		public ImageAsset	BmpIconMask;
		public ImageAsset	BmpCoin;
		public ImageAsset	BmpCoinMask;
		public ImageAsset	BmpItem1;
		public ImageAsset	BmpItem2;
		public ImageAsset	BmpItem3;
		public ImageAsset	BmpItem4;
		public ImageAsset	BmpItem5;
		public ImageAsset	BmpItemMask;
		public ImageAsset	BmpInfo;
		public ImageAsset	BmpInfoMask;
		
		//	Resourceimages
		public Texture2D TexCompany;
		public Texture2D TexWhite;
		public Texture2D TexBlack;
		public Texture2D TexBrown;
		public Texture2D TexLink;
		public Texture2D TexMenu;
		public Texture2D TexTitleback1;
		public Texture2D TexTitleback2;
		public Texture2D TexTitlefont;
		public SpriteData[] SpdTitlefont;
		public Texture2D TexWallpaper;
		public Texture2D TexWalleffect;
		public Texture2D[] TexCredit;
		public SpriteData[] SpdCredit;
		public Texture2D[] TexBoard;
		public SpriteData[] SpdBoard;
		public SpriteData[] SpdLabel;
		public SpriteData[] SpdButton;
		public Texture2D[] TexFont;
		public SpriteData[] SpdFont;
		public Texture2D[] TexNums;
		public SpriteData[] SpdNums1;
		public SpriteData[] SpdNums2;
		public SpriteData[] SpdNums3;
		public SpriteData[] SpdNums4;
		public SpriteData[] SpdNums5;
		public Texture2D TexLbSchale;
		public Texture2D TexLbWaku;
		public SpriteData SpdLbSchale;
		public SpriteData SpdLbWaku;
		
		//	InGameresource
		public LevelTable GmLevelTable;
		public Texture2D TexGame;
		public Texture2D[] TexGmBGs1;
		public SpriteData[] SpdGmBGs1;
		public Texture2D[] TexGmField;
		public SpriteData SpdGmField1;
		public SpriteData SpdGmField2;
		public SpriteData[] SpdGmLeftBar;
		public SpriteData[] SpdGmRightBar;
		public Texture2D TexGmEffect;
		public Texture2D TexGmEffect1;
		public Texture2D[] TexGmObjs;
		public SpriteData[][] SpdGmObjs;
		public Texture2D TexGmLock;
		public SpriteData SpdGmLock;
		public Texture2D[] TexGmCapsule;
		public SpriteData[] SpdGmCapsule1;
		public SpriteData[] SpdGmCapsule2;
		public Texture2D TexGmCapsuleMask;
		public SpriteData SpdGmCapsuleMask;
		public Texture2D TexGmCursor;
		public SpriteData SpdGmCursor;
		public SpriteData[] SpdGmEffect;
		public SpriteData[] SpdGmHideLineTATE;
		public SpriteData[] SpdGmHideLineNANAME;
		public SpriteData[] SpdGmStkArrw;
		public SpriteData[] SpdGmBattle;
		public SpriteData[] SpdGmEiyou;
		public SpriteData SpdGmSaisyu;
		public SpriteData SpdGmItemBoard;
		public SpriteData SpdGmItem1;
		public SpriteData SpdGmItem2;
		public SpriteData SpdGmItem3;
		public SpriteData SpdGmLbKabu;
		public SpriteData SpdGmLbCoin;
		public SpriteData SpdGmLbEiyou;
		
		//	Readyresource
		public Texture2D TexMatch;
		public SpriteData SpdMcEiyou;
		public SpriteData[] SpdMcBG;
		public SpriteData[] SpdMcRensyou;


		//	modifyresourceclass
		public ModifyResource Mods;

		//	Experimentsystem/Detailedhelpimage
		public Texture2D[] TexHelp;

		//	learn
		public LaboResource LaboOwn;
		public LaboResource LaboOpp;

		// Variables associatedwiththecoroutines
		private CoroutineManager m_Coroutine = null;
		/// <summary>
		/// Static, so the count is shared by every instance and must be reset through
		/// ResetCoroutine or a fresh LoadAllCoroutine start.
		/// </summary>
		private static int m_LoadCnt = 0 ;

		// imageasynchronousloadingcompleteflag
		bool bmpload = false;


		/// <summary>
		/// Any locale containing "ja" selects Japanese; both branches hand the same locale to the
		/// loaders, so only m_isLangJapanese differs.
		/// </summary>
		public CalterexData(GameBase game, string locale)
		{
			m_Game = game;
			
			// system
			if(locale.Contains("ja"))
			{
				m_isLangJapanese = true;
				TextureLoader.Locale = locale;
				ImageLoader.Locale = locale;
			}
			else
			{
				m_isLangJapanese = false;
				TextureLoader.Locale = locale;
				ImageLoader.Locale = locale;
			}
			

			Mods = new ModifyResource(locale);

			LaboOwn = new LaboResource();
			LaboOpp = new LaboResource();
		}

		//	unloadall
		public void UnloadAll(Object g)
		{
		}

		//	reset
		public void ResetCoroutine()
		{
			// Clears the count only when a coroutine exists, so the next LoadAllCoroutine call
			// starts the load again from the first step.
			if(m_Coroutine != null){
				m_Coroutine.StopAll();
				m_Coroutine = null;
				m_LoadCnt = 0;
			}
		}


		/**
			coroutine
		    The version to use the coroutine.
		 
		    @return	loadingprogress
		*/
		public float LoadAllCoroutine()
		{
			// The load starts lazily on the first call. Each later call advances the coroutine by
			// one step, so the caller must keep polling every frame until the result reaches 1.
			if(m_Coroutine == null){
				m_LoadCnt = 0;
				m_Coroutine = new CoroutineManager();
				m_Coroutine.StartCoroutine(_Load_Coroutine());
			}
			m_Coroutine.Run();

			// The denominator is fixed. Every m_LoadCnt increment in the coroutine, including
			// those inside the EX wait constructors, must stay in step with it, or the bar stops
			// short of or runs past full. For example, 60 steps done gives 60/121, about 0.50.
			int max = 121;

			return (float)(m_LoadCnt) / (float)max;
		}



		/// <summary>
		/// Japanese locales read the file as named from res. Any other locale reads res_en and
		/// swaps the extension for "_en.png", so "board14.png" becomes
		/// "/Application/assets/res_en/board14_en.png". Every English asset must therefore exist as
		/// a png with that suffix.
		/// </summary>
		private static string GetAssetPath(string fpath, string locale)
		{
			if(locale.Contains("ja")) return ("/Application/assets/res/" + fpath);
			return ("/Application/assets/res_en/" + System.IO.Path.GetFileNameWithoutExtension(fpath) + "_en.png");
		}

		private class WaitForLoadImageAssetEX : WaitForLoadImageAsset
		{
			public WaitForLoadImageAssetEX(string path, string locale)
				: base(CalterexData.GetAssetPath(path, locale)) // pathtrueConversion
			{
				// The counter goes up when the wait object is built, so progress counts loads
				// started, not loads finished.
				m_LoadCnt++;
			}
		}

		private class WaitForLoadTextureEX : WaitForLoadTexture
		{
			public WaitForLoadTextureEX(string path, string locale)
				: base(CalterexData.GetAssetPath(path, locale), true) // pathtrueConversion
			{
				m_LoadCnt++;
			}
		}

		/// <summary>
		/// loadimagecoroutinesub
		/// </summary>
		private System.Collections.IEnumerator _WaitForLoadImageAssetEX(string path)
		{
			yield return 0;
			m_LoadCnt++;
		}

		/// <summary>
		/// This overload always passes "ja-JP", so the file comes from res whatever the current
		/// locale. Use the Locale variant for text that differs by language.
		/// </summary>
		private System.Collections.IEnumerator _WaitForLoadImageAssetEX(string imgname, string path)
		{
			WaitForLoadImageAssetEX wfl = new WaitForLoadImageAssetEX(path, "ja-JP");
			yield return wfl;
			// The name must match a public instance field exactly, because GetField with no
			// binding flags finds public members only. A wrong name makes GetField return null and
			// throws here.
			typeof(CalterexData).GetField(imgname).SetValue(this, wfl.Image);
		}

		private System.Collections.IEnumerator _WaitForLoadImageAssetEXLocale(string imgname, string path){
			WaitForLoadImageAssetEX wfl = new WaitForLoadImageAssetEX(path, ImageLoader.Locale);
			yield return wfl;
			typeof(CalterexData).GetField(imgname).SetValue(this, wfl.Image);
		}
		
		/// <summary>
		/// The array field must already be allocated and long enough for index before this runs.
		/// Otherwise GetValue yields null or SetValue throws.
		/// </summary>
		private System.Collections.IEnumerator _WaitForLoadImageAssetEX(string imgname, int index, string path){
			WaitForLoadImageAssetEX wfl = new WaitForLoadImageAssetEX(path, "ja-JP");
			yield return wfl;
			System.Reflection.FieldInfo di;
			// If no field has the given name, the loop ends without storing and the loaded asset
			// is dropped without any error.
			foreach(System.Reflection.FieldInfo fi in typeof(CalterexData).GetFields()){
				if(fi.Name == imgname){
					di = fi;
					System.Array imgs = (System.Array)di.GetValue(this);
					imgs.SetValue(wfl.Image, index);
					break;
				}
			}
			yield break;
		}

		private System.Collections.IEnumerator _WaitForLoadImageAssetEXLocale(string imgname, int index, string path){
			WaitForLoadImageAssetEX wfl = new WaitForLoadImageAssetEX(path, ImageLoader.Locale);
			yield return wfl;
			System.Reflection.FieldInfo di;
			foreach(System.Reflection.FieldInfo fi in typeof(CalterexData).GetFields()){
				if(fi.Name == imgname){
					di = fi;
					System.Array imgs = (System.Array)di.GetValue(this);
					imgs.SetValue(wfl.Image, index);
					break;
				}
			}
			yield break;
		}

		/// <summary>
		/// loadtexturecoroutinesub
		/// </summary>
		private System.Collections.IEnumerator _WaitForLoadTextureEX(string path)
		{
			yield return 0;
			m_LoadCnt++;
		}
		
		/// <summary>
		/// Same naming rule as the image version: texname must be a public field of a type that can
		/// hold a Texture2D.
		/// </summary>
		private System.Collections.IEnumerator _WaitForLoadTextureEX(string texname, string path)
		{
			WaitForLoadTextureEX wfl = new WaitForLoadTextureEX(path, "ja-JP");
			yield return wfl;
			typeof(CalterexData).GetField(texname).SetValue(this, wfl.Texture);
		}
		
		private System.Collections.IEnumerator _WaitForLoadTextureEXLocale(string texname, string path){
			WaitForLoadTextureEX wfl = new WaitForLoadTextureEX(path, TextureLoader.Locale);
			yield return wfl;
			typeof(CalterexData).GetField(texname).SetValue(this, wfl.Texture);
		}

		/// <summary>
		/// The array must exist before this call, which is why every indexed group below allocates
		/// its array first.
		/// </summary>
		private System.Collections.IEnumerator _WaitForLoadTextureEX(string texname, int index, string path){
			WaitForLoadTextureEX wfl = new WaitForLoadTextureEX(path, "ja-JP");
			yield return wfl;
			System.Reflection.FieldInfo di;
			foreach(System.Reflection.FieldInfo fi in typeof(CalterexData).GetFields()){
				if(fi.Name == texname){
					di = fi;
					System.Array texs = (System.Array)di.GetValue(this);
					texs.SetValue(wfl.Texture, index);
					break;
				}
			}
		}
		
		private System.Collections.IEnumerator _WaitForLoadTextureEXLocale(string texname, int index, string path){
			WaitForLoadTextureEX wfl = new WaitForLoadTextureEX(path, TextureLoader.Locale);
			yield return wfl;
			System.Reflection.FieldInfo di;
			foreach(System.Reflection.FieldInfo fi in typeof(CalterexData).GetFields()){
				if(fi.Name == texname){
					di = fi;
					System.Array texs = (System.Array)di.GetValue(this);
					texs.SetValue(wfl.Texture, index);
					break;
				}
			}
		}



		/// <summary>
		  /// The coroutine for the loading.
		  /// </summary>
		private System.Collections.IEnumerator _Load_Coroutine()
		{
			/**************************************************
			
			BG0channel(Backgroundlayer)
			
			**************************************************/
			
			// background
			yield return _WaitForLoadTextureEX("floor_rogo.png");
			
			//	asynchronousimageloaddevotedtotitlelaterloadingtobegin
			yield return _WaitForLoadTextureEX("white.png");
			yield return _WaitForLoadTextureEX("TexBlack", "blackmat.png");
			yield return _WaitForLoadTextureEX("TexBrown", "brownmat.png");
			yield return _WaitForLoadTextureEX("TexLink", "hikitugi.png");
			yield return _WaitForLoadTextureEXLocale("TexMenu", "hzob0002.png");
            
			yield return _WaitForLoadTextureEX("hzbg0001.png");
			yield return _WaitForLoadTextureEX("hzbg0002.png");
			yield return _WaitForLoadTextureEX("hzft1007.png");
            yield return _WaitForLoadTextureEX("wallpaper.png");
			TexCredit = new Texture2D[2];
			yield return _WaitForLoadTextureEX("hzob0091.png");
			yield return _WaitForLoadTextureEX("hzob0092.png");
			// Seven slots. Indices 1, 4 and 6 are filled by name below, and SpdBoard reads indices
			// 0 to 5.
			TexBoard = new Texture2D[7];
			yield return _WaitForLoadTextureEX("board01.png");
			yield return _WaitForLoadTextureEX("TexBoard", 1, "board02.png");
			yield return _WaitForLoadTextureEX("board03.png");
			yield return _WaitForLoadTextureEX("board04.png");
			yield return _WaitForLoadTextureEX("TexBoard", 4, "board05.png");
			yield return _WaitForLoadTextureEX("board11.png");
			yield return _WaitForLoadTextureEXLocale("TexBoard", 6, "board14.png");
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdBoard = new SpriteData[8];
			// Sprite regions are given as left, top, right, bottom corners. Here 0,0,562,251 is a
			// 562 by 251 cut.
			SpdBoard[0] = new SpriteData(TexBoard[0], 0, 0, 562, 251);
			SpdBoard[1] = new SpriteData(TexBoard[1], 0, 0, 600, 440);
			SpdBoard[2] = new SpriteData(TexMenu, 0, 308, 600, 348);
			SpdBoard[3] = new SpriteData(TexMenu, 0, 349, 600, 389);
			SpdBoard[4] = new SpriteData(TexBoard[2], 0, 0, 579, 564);
			SpdBoard[5] = new SpriteData(TexBoard[3], 0, 0, 640, 282);
			SpdBoard[6] = new SpriteData(TexBoard[4], 0, 0, 562, 602);
			SpdBoard[7] = new SpriteData(TexBoard[5], 0, 0, 562, 385);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			// Slots 0 and 5 are left null, so readers of SpdLabel must skip them.
			SpdLabel = new SpriteData[8];
			SpdLabel[1] = new SpriteData(TexMenu, 0, 0, 347, 103);
			SpdLabel[2] = new SpriteData(TexMenu, 348, 0, 642, 75);
			SpdLabel[3] = new SpriteData(TexMenu, 0, 390, 174, 461);
			SpdLabel[4] = new SpriteData(TexMenu, 175, 390, 336, 450);
			SpdLabel[6] = new SpriteData(TexMenu, 912, 117, 951, 156);
			SpdLabel[7] = new SpriteData(TexMenu, 677, 0, 998, 113);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdButton = new SpriteData[10];
			SpdButton[0] = new SpriteData(TexMenu, 737, 157, 911, 269);
			SpdButton[1] = new SpriteData(TexMenu, 601, 308, 698, 353);
			SpdButton[2] = new SpriteData(TexMenu, 0, 104, 136, 155);
			SpdButton[3] = new SpriteData(TexMenu, 342, 112, 372, 150);
			SpdButton[4] = new SpriteData(TexMenu, 373, 112, 403, 150);
			SpdButton[5] = new SpriteData(TexMenu, 137, 104, 341, 155);
			SpdButton[6] = new SpriteData(TexMenu, 912, 157, 980, 233);
			SpdButton[7] = new SpriteData(TexMenu, 0, 157, 215, 296);
			SpdButton[8] = new SpriteData(TexMenu, 216, 157, 432, 296);
			SpdButton[9] = new SpriteData(TexMenu, 433, 157, 649, 296);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			// Font sheets are loaded per locale, because they hold the text pictures in Japanese
			// or English.
			TexFont = new Texture2D[11];
			yield return _WaitForLoadTextureEXLocale("TexFont", 0, "hzft1001.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 1, "hzft1002.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 2, "hzft1003.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 3, "hzft1004.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 4, "hzft1005.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 5, "hzft1006.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 6, "hzft1008.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 7, "hzft1009.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 8, "hzft1011.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 9, "hzft1012.png");
			yield return _WaitForLoadTextureEXLocale("TexFont", 10, "hzft1013.png");
			// Sized by TXT_COUNT so each TXT_ constant indexes its own picture. Adding a constant
			// means adding a region here, or that slot stays null. The sheets use a 170 by 111
			// cell grid, for example 170,0,340,111.
			SpdFont = new SpriteData[TXT_COUNT];
			SpdFont[0] = new SpriteData(TexFont[0], 0, 0, 170, 111);
			SpdFont[1] = new SpriteData(TexFont[0], 170, 0, 340, 111);
			SpdFont[2] = new SpriteData(TexFont[0], 340, 0, 510, 111);
			SpdFont[3] = new SpriteData(TexFont[0], 0, 111, 170, 222);
			SpdFont[4] = new SpriteData(TexFont[0], 170, 111, 340, 222);
			SpdFont[5] = new SpriteData(TexFont[0], 340, 111, 510, 222);
			SpdFont[6] = new SpriteData(TexFont[0], 0, 222, 170, 333);
			SpdFont[7] = new SpriteData(TexFont[0], 170, 222, 442, 278);
			SpdFont[8] = new SpriteData(TexFont[1], 0, 0, 170, 111);
			SpdFont[9] = new SpriteData(TexFont[1], 170, 0, 340, 111);
			SpdFont[10] = new SpriteData(TexFont[1], 340, 0, 510, 111);
			SpdFont[11] = new SpriteData(TexFont[1], 0, 111, 170, 222);
			SpdFont[12] = new SpriteData(TexFont[1], 170, 111, 340, 222);
			SpdFont[13] = new SpriteData(TexFont[1], 340, 111, 510, 222);
			SpdFont[14] = new SpriteData(TexFont[1], 0, 222, 136, 274);
			SpdFont[15] = new SpriteData(TexFont[1], 136, 222, 272, 274);
			SpdFont[16] = new SpriteData(TexFont[1], 272, 222, 408, 274);
			SpdFont[17] = new SpriteData(TexFont[1], 0, 274, 136, 326);
			SpdFont[18] = new SpriteData(TexFont[1], 136, 274, 272, 326);
			SpdFont[19] = new SpriteData(TexFont[1], 272, 274, 408, 326);
			SpdFont[20] = new SpriteData(TexFont[1], 0, 326, 136, 378);
			SpdFont[21] = new SpriteData(TexFont[1], 136, 326, 272, 378);
			SpdFont[22] = new SpriteData(TexFont[1], 272, 326, 408, 378);
			SpdFont[23] = new SpriteData(TexFont[1], 0, 378, 136, 430);
			SpdFont[24] = new SpriteData(TexFont[1], 408, 222, 486, 254);
			SpdFont[25] = new SpriteData(TexFont[1], 408, 254, 486, 286);
			SpdFont[26] = new SpriteData(TexFont[1], 408, 286, 486, 318);
			SpdFont[27] = new SpriteData(TexFont[1], 408, 318, 486, 350);
			SpdFont[28] = new SpriteData(TexFont[1], 136, 378, 456, 410);
			SpdFont[29] = new SpriteData(TexFont[1], 0, 430, 256, 486);
			SpdFont[30] = new SpriteData(TexFont[1], 256, 430, 512, 486);
			SpdFont[31] = new SpriteData(TexFont[2], 0, 0, 170, 111);
			SpdFont[32] = new SpriteData(TexFont[2], 170, 0, 340, 111);
			SpdFont[33] = new SpriteData(TexFont[2], 340, 0, 510, 111);
			SpdFont[34] = new SpriteData(TexFont[2], 0, 111, 170, 222);
			SpdFont[35] = new SpriteData(TexFont[2], 170, 111, 340, 222);
			SpdFont[36] = new SpriteData(TexFont[2], 340, 111, 476, 163);
			SpdFont[37] = new SpriteData(TexFont[2], 340, 163, 476, 215);
			SpdFont[38] = new SpriteData(TexFont[2], 0, 222, 256, 321);
			SpdFont[39] = new SpriteData(TexFont[2], 0, 321, 256, 420);
			SpdFont[40] = new SpriteData(TexFont[2], 256, 222, 350, 270);
			SpdFont[41] = new SpriteData(TexFont[2], 350, 222, 444, 270);
			SpdFont[42] = new SpriteData(TexFont[2], 256, 270, 512, 326);
			SpdFont[43] = new SpriteData(TexFont[2], 256, 326, 512, 382);
			SpdFont[44] = new SpriteData(TexFont[2], 256, 382, 512, 438);
			SpdFont[45] = new SpriteData(TexFont[2], 256, 438, 512, 494);
			SpdFont[46] = new SpriteData(TexFont[2], 0, 420, 136, 472);
			SpdFont[47] = new SpriteData(TexFont[2], 136, 420, 256, 472);
			SpdFont[48] = new SpriteData(TexFont[2], 0, 472, 136, 511);
			SpdFont[49] = new SpriteData(TexFont[2], 136, 472, 255, 511);
			SpdFont[50] = new SpriteData(TexFont[3], 0, 0, 352, 104);
			SpdFont[51] = new SpriteData(TexFont[3], 0, 104, 352, 208);
			SpdFont[52] = new SpriteData(TexFont[3], 0, 208, 352, 312);
			SpdFont[53] = new SpriteData(TexFont[3], 0, 312, 360, 344);
			SpdFont[54] = new SpriteData(TexFont[3], 0, 344, 360, 376);
			SpdFont[55] = new SpriteData(TexFont[3], 0, 376, 136, 428);
			SpdFont[56] = new SpriteData(TexFont[3], 136, 376, 488, 480);
			SpdFont[57] = new SpriteData(TexFont[4], 0, 0, 255, 111);
			SpdFont[58] = new SpriteData(TexFont[4], 256, 0, 512, 111);
			SpdFont[59] = new SpriteData(TexFont[4], 0, 111, 360, 191);
			SpdFont[60] = new SpriteData(TexFont[4], 0, 191, 360, 223);
			SpdFont[61] = new SpriteData(TexFont[5], 0, 0, 256, 144);
			SpdFont[62] = new SpriteData(TexFont[5], 256, 0, 512, 144);
			SpdFont[63] = new SpriteData(TexFont[5], 0, 144, 219, 207);
			SpdFont[64] = new SpriteData(TexFont[5], 220, 144, 327, 207);
			SpdFont[65] = new SpriteData(TexFont[5], 0, 208, 365, 311);
			SpdFont[66] = new SpriteData(TexFont[5], 0, 312, 255, 375);
			SpdFont[67] = new SpriteData(TexFont[6], 0, 0, 360, 64);
			SpdFont[68] = new SpriteData(TexFont[6], 0, 64, 360, 128);
			SpdFont[69] = new SpriteData(TexFont[6], 0, 128, 136, 180);
			SpdFont[70] = new SpriteData(TexFont[6], 136, 128, 272, 180);
			SpdFont[71] = new SpriteData(TexFont[6], 0, 180, 136, 232);
			SpdFont[72] = new SpriteData(TexFont[6], 136, 180, 272, 232);
			SpdFont[73] = new SpriteData(TexFont[6], 272, 128, 392, 166);
			SpdFont[74] = new SpriteData(TexFont[6], 272, 166, 468, 204);
			SpdFont[75] = new SpriteData(TexFont[7], 0, 0, 192, 64);
			SpdFont[76] = new SpriteData(TexFont[7], 0, 64, 64, 128);
			SpdFont[77] = new SpriteData(TexFont[7], 64, 64, 128, 128);
			SpdFont[78] = new SpriteData(TexFont[7], 128, 64, 192, 128);
			SpdFont[79] = new SpriteData(TexFont[7], 192, 0, 421, 75);
			SpdFont[80] = new SpriteData(TexFont[7], 0, 205, 209, 280);
			SpdFont[81] = new SpriteData(TexFont[7], 0, 128, 344, 204);
			SpdFont[82] = new SpriteData(TexFont[7], 192, 75, 400, 127);
			SpdFont[83] = new SpriteData(TexFont[8], 0, 200, 256, 256);
			SpdFont[84] = new SpriteData(TexFont[9], 0, 0, 169, 110);
			SpdFont[85] = new SpriteData(TexFont[9], 170, 0, 339, 110);
			SpdFont[86] = new SpriteData(TexFont[9], 340, 0, 509, 110);
			SpdFont[87] = new SpriteData(TexFont[9], 0, 111, 169, 221);
			SpdFont[88] = new SpriteData(TexFont[9], 170, 111, 339, 221);
			SpdFont[89] = new SpriteData(TexFont[9], 340, 111, 509, 221);
			SpdFont[90] = new SpriteData(TexFont[9], 0, 222, 169, 332);
			SpdFont[91] = new SpriteData(TexFont[9], 0, 333, 135, 384);
			SpdFont[92] = new SpriteData(TexFont[9], 136, 333, 271, 384);
			SpdFont[93] = new SpriteData(TexFont[9], 272, 333, 407, 384);
			SpdFont[94] = new SpriteData(TexFont[9], 0, 385, 135, 436);
			SpdFont[95] = new SpriteData(TexFont[9], 136, 385, 271, 436);
			SpdFont[96] = new SpriteData(TexFont[9], 272, 385, 407, 436);
			SpdFont[97] = new SpriteData(TexFont[9], 170, 222, 339, 332);
			SpdFont[98] = new SpriteData(TexFont[9], 340, 222, 509, 332);
			SpdFont[99] = new SpriteData(TexFont[10], 0, 0, 255, 143);
			SpdFont[100] = new SpriteData(TexFont[10], 257, 0, 511, 143);
			SpdFont[101] = new SpriteData(TexFont[10], 0, 144, 255, 287);
			SpdFont[102] = new SpriteData(TexFont[10], 256, 144, 511, 287);
			// The two extra arguments are the pivot; 0,0 anchors these two at the top left corner.
			SpdFont[103] = new SpriteData(TexFont[10], 0, 288, 81, 331, 0, 0);
			SpdFont[104] = new SpriteData(TexFont[10], 82, 288, 225, 331, 0, 0);
			SpdFont[105] = new SpriteData(TexFont[10], 226, 288, 263, 331);
			SpdFont[106] = new SpriteData(TexFont[10], 264, 288, 305, 331);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			
			// For expressing the number.
			TexNums = new Texture2D[3];
			yield return _WaitForLoadTextureEX("TexNums", 0, "hzft2092.png");
			yield return _WaitForLoadTextureEX("TexNums", 1, "hzft1010.png");
			yield return _WaitForLoadTextureEX("TexNums", 2, "hzft2091.png");
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			// The index equals the digit shown. Zero sits last on the sheet, after nine, so it is
			// filled out of order. The cells are 56 by 76: digit 5 starts the second row at 0,76.
			SpdNums1 = new SpriteData[11];
			SpdNums1[1] = new SpriteData(TexNums[0], 0, 0, 56, 76);
			SpdNums1[2] = new SpriteData(TexNums[0], 56, 0, 112, 76);
			SpdNums1[3] = new SpriteData(TexNums[0], 112, 0, 168, 76);
			SpdNums1[4] = new SpriteData(TexNums[0], 168, 0, 224, 76);
			SpdNums1[5] = new SpriteData(TexNums[0], 0, 76, 56, 152);
			SpdNums1[6] = new SpriteData(TexNums[0], 56, 76, 112, 152);
			SpdNums1[7] = new SpriteData(TexNums[0], 112, 76, 168, 152);
			SpdNums1[8] = new SpriteData(TexNums[0], 168, 76, 224, 152);
			SpdNums1[9] = new SpriteData(TexNums[0], 0, 152, 56, 228);
			SpdNums1[0] = new SpriteData(TexNums[0], 56, 152, 112, 228);
			// Slot 10 is a 1 by 1 cut, giving callers an index that draws next to nothing.
			SpdNums1[10] = new SpriteData(TexNums[0], 0, 0, 1, 1);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdNums2 = new SpriteData[10];
			SpdNums2[1] = new SpriteData(TexNums[1], 0, 0, 38, 52);
			SpdNums2[2] = new SpriteData(TexNums[1], 38, 0, 76, 52);
			SpdNums2[3] = new SpriteData(TexNums[1], 76, 0, 114, 52);
			SpdNums2[4] = new SpriteData(TexNums[1], 114, 0, 152, 52);
			SpdNums2[5] = new SpriteData(TexNums[1], 0, 52, 38, 104);
			SpdNums2[6] = new SpriteData(TexNums[1], 38, 52, 76, 104);
			SpdNums2[7] = new SpriteData(TexNums[1], 76, 52, 114, 104);
			SpdNums2[8] = new SpriteData(TexNums[1], 114, 52, 152, 104);
			SpdNums2[9] = new SpriteData(TexNums[1], 76, 104, 114, 156);
			SpdNums2[0] = new SpriteData(TexNums[1], 114, 104, 152, 156);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdNums3 = new SpriteData[10];
			SpdNums3[1] = new SpriteData(TexNums[2], 0, 0, 26, 38);
			SpdNums3[2] = new SpriteData(TexNums[2], 26, 0, 52, 38);
			SpdNums3[3] = new SpriteData(TexNums[2], 52, 0, 78, 38);
			SpdNums3[4] = new SpriteData(TexNums[2], 78, 0, 104, 38);
			SpdNums3[5] = new SpriteData(TexNums[2], 104, 0, 130, 38);
			SpdNums3[6] = new SpriteData(TexNums[2], 0, 38, 26, 76);
			SpdNums3[7] = new SpriteData(TexNums[2], 26, 38, 52, 76);
			SpdNums3[8] = new SpriteData(TexNums[2], 52, 38, 78, 76);
			SpdNums3[9] = new SpriteData(TexNums[2], 78, 38, 104, 76);
			SpdNums3[0] = new SpriteData(TexNums[2], 104, 38, 130, 76);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			// Smaller digits taken from the right half of the same sheet as SpdNums3, starting at
			// x 130 in 22 by 30 cells.
			SpdNums4 = new SpriteData[10];
			SpdNums4[1] = new SpriteData(TexNums[2], 130, 0, 152, 30);
			SpdNums4[2] = new SpriteData(TexNums[2], 152, 0, 174, 30);
			SpdNums4[3] = new SpriteData(TexNums[2], 174, 0, 196, 30);
			SpdNums4[4] = new SpriteData(TexNums[2], 196, 0, 218, 30);
			SpdNums4[5] = new SpriteData(TexNums[2], 218, 0, 240, 30);
			SpdNums4[6] = new SpriteData(TexNums[2], 130, 30, 152, 60);
			SpdNums4[7] = new SpriteData(TexNums[2], 152, 30, 174, 60);
			SpdNums4[8] = new SpriteData(TexNums[2], 174, 30, 196, 60);
			SpdNums4[9] = new SpriteData(TexNums[2], 196, 30, 218, 60);
			SpdNums4[0] = new SpriteData(TexNums[2], 218, 30, 240, 60);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			// Twelve slots: 0 to 9 are digits, and 10 and 11 are two extra glyphs from the column
			// at x 70.
			SpdNums5 = new SpriteData[12];
			SpdNums5[1] = new SpriteData(TexNums[2], 0, 76, 14, 98);
			SpdNums5[2] = new SpriteData(TexNums[2], 14, 76, 28, 98);
			SpdNums5[3] = new SpriteData(TexNums[2], 28, 76, 42, 98);
			SpdNums5[4] = new SpriteData(TexNums[2], 42, 76, 56, 98);
			SpdNums5[5] = new SpriteData(TexNums[2], 56, 76, 70, 98);
			SpdNums5[6] = new SpriteData(TexNums[2], 0, 98, 14, 120);
			SpdNums5[7] = new SpriteData(TexNums[2], 14, 98, 28, 120);
			SpdNums5[8] = new SpriteData(TexNums[2], 28, 98, 42, 120);
			SpdNums5[9] = new SpriteData(TexNums[2], 42, 98, 56, 120);
			SpdNums5[0] = new SpriteData(TexNums[2], 56, 98, 70, 120);
			SpdNums5[10] = new SpriteData(TexNums[2], 70, 76, 84, 98);
			SpdNums5[11] = new SpriteData(TexNums[2], 70, 98, 84, 120);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;

			// Allocated only when missing, so help textures kept from an earlier load survive a
			// reload.
			if(TexHelp == null){
				TexHelp = new Texture2D[6];
			}
			System.GC.Collect();



			/**************************************************
			
			BG3channel(Gameresourceloading)
			
			**************************************************/
			
			yield return _WaitForLoadTextureEX("TexLbSchale", "hzob0017.png");
			SpdLbSchale = new SpriteData(TexLbSchale, 0, 0, 91, 56);
			yield return _WaitForLoadTextureEX("TexLbWaku", "hzlo0000.png");
			SpdLbWaku = new SpriteData(TexLbWaku, 0, 0, 640, 162);
			System.GC.Collect();
			
			yield return _WaitForLoadTextureEX("hzob0003.png");
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			// Must come after hzob0003 and before the block loop, because the loop bounds come
			// from GetColorSetCount.
			GmLevelTable = new LevelTable(m_Game);
			
			yield return _WaitForLoadTextureEXLocale("TexGame", "hzob0001.png");
			TexGmBGs1 = new Texture2D[1];
			yield return _WaitForLoadTextureEX("bg0001.png");
			// Slot 2 is never assigned and stays null.
			SpdGmBGs1 = new SpriteData[5];
			SpdGmBGs1[0] = new SpriteData(TexGmBGs1[0], 0, 0, 640, 960);
			SpdGmBGs1[1] = new SpriteData(TexGame, 0, 0, 641, 98);
			SpdGmBGs1[3] = new SpriteData(TexGame, 163, 99, 600, 208);
			SpdGmBGs1[4] = new SpriteData(TexGame, 0, 247, 152, 358);
			TexGmField = new Texture2D[2];
			yield return _WaitForLoadTextureEX("bg0010.png");
			yield return _WaitForLoadTextureEX("bg0011.png");
			SpdGmField1 = new SpriteData(TexGmField[0], 0, 0, 512, 512);
			SpdGmField2 = new SpriteData(TexGmField[1], 0, 0, 512, 512);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdGmLeftBar = new SpriteData[2];
			// Both slots share one region, and the pivot sets the side: 13,13 for the left bar and
			// 257,13 for the right bar.
			SpdGmLeftBar[0] = new SpriteData(TexGame, 641, 0, 911, 25, 13, 13);
			SpdGmLeftBar[1] = new SpriteData(TexGame, 641, 0, 911, 25, 13, 13);
			SpdGmRightBar = new SpriteData[2];
			SpdGmRightBar[0] = new SpriteData(TexGame, 641, 0, 911, 25, 257, 13);
			SpdGmRightBar[1] = new SpriteData(TexGame, 641, 0, 911, 25, 257, 13);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			yield return _WaitForLoadTextureEX("effects01.png");
			yield return _WaitForLoadTextureEX("lock00.png");
			SpdGmLock = new SpriteData(TexGmLock, 0, 0, 72, 72);
			TexGmCapsule = new Texture2D[2];
			yield return _WaitForLoadTextureEX("ball01.png");
			yield return _WaitForLoadTextureEX("ball02.png");
			SpdGmCapsule1 = new SpriteData[5];
			SpdGmCapsule1[0] = new SpriteData(TexGmCapsule[0], 0, 0, 100, 70);
			SpdGmCapsule1[1] = new SpriteData(TexGmCapsule[0], 0, 70, 100, 140);
			SpdGmCapsule1[2] = new SpriteData(TexGmCapsule[0], 0, 140, 100, 210);
			SpdGmCapsule1[3] = new SpriteData(TexGmCapsule[0], 0, 210, 100, 280);
			// Explicit null marks the unused fifth state.
			SpdGmCapsule1[4] = null;
			SpdGmCapsule2 = new SpriteData[5];
			SpdGmCapsule2[0] = new SpriteData(TexGmCapsule[1], 0, 0, 100, 70);
			SpdGmCapsule2[1] = new SpriteData(TexGmCapsule[1], 0, 70, 100, 140);
			SpdGmCapsule2[2] = new SpriteData(TexGmCapsule[1], 0, 140, 100, 210);
			SpdGmCapsule2[3] = new SpriteData(TexGmCapsule[1], 0, 210, 100, 280);
			SpdGmCapsule2[4] = null;
			yield return _WaitForLoadTextureEX("ballmask.png");
			SpdGmCapsuleMask = new SpriteData(TexGmCapsuleMask, 0, 0, 102, 72);
			yield return _WaitForLoadTextureEX("cursor.png");
			SpdGmCursor = new SpriteData(TexGmCursor);
			// One block sheet per colour set, named block01.png, block02.png and so on, through
			// two-digit formatting of cidx+1.
			TexGmObjs = new Texture2D[GmLevelTable.GetColorSetCount()];
			SpdGmObjs = new SpriteData[GmLevelTable.GetColorSetCount()][];
			SpdGmHideLineTATE = new SpriteData[GmLevelTable.GetColorSetCount()];
			SpdGmHideLineNANAME = new SpriteData[GmLevelTable.GetColorSetCount()];
			for(int cidx = 0 ; cidx < GmLevelTable.GetColorSetCount() ; ++cidx){
				// Built with the base loader, which does not touch m_LoadCnt, so each block sheet
				// is counted by hand after its sprites. It always reads the Japanese res path.
				WaitForLoadTexture wfl = new WaitForLoadTexture(CalterexData.GetAssetPath("block" + (cidx+1).ToString("00") + ".png", "ja-JP"), false);
				yield return wfl;
				TexGmObjs[cidx] = wfl.Texture;
				// Six block frames in two columns of 102 by 168, three rows down. The pivot 51,130
				// is half the width horizontally, near the bottom vertically.
				SpriteData[] ss = new SpriteData[6];
				ss[0] = new SpriteData(TexGmObjs[cidx],   0,   0, 102, 168, 51, 130);
				ss[1] = new SpriteData(TexGmObjs[cidx],   0, 168, 102, 336, 51, 130);
				ss[2] = new SpriteData(TexGmObjs[cidx],   0, 336, 102, 504, 51, 130);
				ss[3] = new SpriteData(TexGmObjs[cidx], 102,   0, 204, 168, 51, 130);
				ss[4] = new SpriteData(TexGmObjs[cidx], 102, 168, 204, 336, 51, 130);
				ss[5] = new SpriteData(TexGmObjs[cidx], 102, 336, 204, 504, 51, 130);
				SpdGmObjs[cidx] = ss;
				yield return 2;
				m_LoadCnt++;
				// The hide lines use the third column, starting at x 204, with a higher pivot of
				// 115.
				SpdGmHideLineNANAME[cidx] = new SpriteData(TexGmObjs[cidx], 204,   0, 306, 168, 51, 115);
				SpdGmHideLineTATE [cidx] = new SpriteData(TexGmObjs[cidx], 204, 168, 306, 336, 51, 115);
			}
			SpdGmEffect = new SpriteData[4];
			SpdGmEffect[0] = new SpriteData(TexGmEffect1, 0, 0, 120, 120);
			SpdGmEffect[1] = new SpriteData(TexGmEffect1, 120, 0, 240, 120);
			SpdGmEffect[2] = new SpriteData(TexGmEffect1, 0, 120, 120, 240);
			SpdGmEffect[3] = new SpriteData(TexGmEffect1, 120, 120, 240, 240);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdGmStkArrw = new SpriteData[2];
			SpdGmStkArrw[0] = new SpriteData(TexGame, 642, 26, 718, 54);
			SpdGmStkArrw[1] = new SpriteData(TexGame, 642, 26, 718, 54);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdGmBattle = new SpriteData[3];
			SpdGmBattle[0] = new SpriteData(TexGame, 835, 152, 856, 171);
			SpdGmBattle[1] = new SpriteData(TexGame, 368, 209, 794, 234);
			SpdGmBattle[2] = new SpriteData(TexGame, 368, 235, 794, 260);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdGmEiyou = new SpriteData[4];
			SpdGmEiyou[0] = new SpriteData(TexGame, 912, 0, 1023, 298);
			SpdGmEiyou[1] = new SpriteData(TexGame, 787, 26, 856, 151, 34, 125);
			SpdGmEiyou[2] = new SpriteData(TexGame, 719, 26, 786, 151, 33, 125);
			SpdGmEiyou[3] = new SpriteData(TexGame, 719, 152, 835, 206);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdGmSaisyu = new SpriteData(TexGame, 152, 247, 367, 402);
			SpdGmItemBoard = new SpriteData(TexGame, 703, 299, 967, 450);
			SpdGmItem1 = new SpriteData(TexGame, 585, 284, 643, 342);
			SpdGmItem2 = new SpriteData(TexGame, 585, 343, 643, 401);
			SpdGmItem3 = new SpriteData(TexGame, 644, 284, 702, 342);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			SpdGmLbKabu = new SpriteData(TexGame, 642, 55, 716, 94);
			SpdGmLbCoin = new SpriteData(TexGame, 642, 95, 716, 134);
			SpdGmLbEiyou = new SpriteData(TexGame, 642, 135, 716, 174);
			System.GC.Collect();
			yield return 2;
			m_LoadCnt++;
			// From here on the images are UI ImageAssets rather than textures, stored by field
			// name through reflection.
			yield return _WaitForLoadImageAssetEX("user_input_window.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpConnect1", "connect01.png");
			yield return _WaitForLoadImageAssetEX("BmpConnect2", "connect02.png");
			yield return _WaitForLoadImageAssetEX("BmpBoard1", "board01.png");
			yield return _WaitForLoadImageAssetEX("BmpBoard2", "board05.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpBoard3", "board06.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpBoard4", "board07.png");
			yield return _WaitForLoadImageAssetEX("BmpBoard5", "board08.png");
			yield return _WaitForLoadImageAssetEX("BmpBoard6", "board09.png");
			yield return _WaitForLoadImageAssetEX("BmpBoard6Mask", "board09mask.png");
			yield return _WaitForLoadImageAssetEX("BmpBoard7", "board10.png");
			yield return _WaitForLoadImageAssetEX("BmpBoard8", "board12.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpBoard9", "board13.png");
			yield return _WaitForLoadImageAssetEX("BmpStampMask", "hzst0000mask.png");
			// Thirteen label slots. Index 8 and index 12 are read from the Japanese folder, and
			// the others follow the locale.
			BmpLabel = new ImageAsset[13];
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 0, "hzob3001.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 1, "hzob3002.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 2, "hzob3031.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 3, "hzob3032.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 4, "hzob3033.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 5, "hzob3034.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 6, "hzob3071.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 7, "hzob3072.png");
			yield return _WaitForLoadImageAssetEX("BmpLabel", 8, "hzob3073.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 9, "hzob3035.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 10, "hzob3036.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpLabel", 11, "hzob3037.png");
			yield return _WaitForLoadImageAssetEX("BmpLabel", 12, "hzob0045.png");
			BmpButton = new ImageAsset[5];
			yield return _WaitForLoadImageAssetEXLocale("BmpButton", 0, "hzob3051.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpButton", 1, "hzob3052.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpButton", 2, "hzob3053.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpButton", 3, "hzob3054.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpButton", 4, "hzob3055.png");
			yield return _WaitForLoadImageAssetEX("BmpButtonMask", "hzob3050mask.png");
			yield return _WaitForLoadImageAssetEX("BmpIcon", "hzob0041.png");
			yield return _WaitForLoadImageAssetEX("BmpIconMask", "hzob0041mask.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpCoin", "hzob0032.png");
			yield return _WaitForLoadImageAssetEX("BmpCoinMask", "hzob0032mask.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpItem1", "hzob0034.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpItem2", "hzob0035.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpItem3", "hzob0036.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpItem4", "hzob0037.png");
			yield return _WaitForLoadImageAssetEXLocale("BmpItem5", "hzob0038.png");
			yield return _WaitForLoadImageAssetEX("BmpItemMask", "hzob0034mask.png");
			yield return _WaitForLoadImageAssetEX("BmpInfo", "hzob3093.png");
			yield return _WaitForLoadImageAssetEX("BmpInfoMask", "hzob3093mask.png");

			// Set only after every ImageAsset above has been assigned, so it can guard UI code
			// that uses them.
			bmpload = true;

			System.GC.Collect();
			// Final step. Together with all earlier increments it should bring the count up to the
			// 121 used in LoadAllCoroutine.
			m_LoadCnt++;
		}
	}
}
