/*
 * Runs a registration scene in which the player types a name into an editable text box and picks
 * one of eight icons. Every edit, icon tap or programmatic set goes through
 * ShowRegisterButtonAndImproperLabel. That method shows a red caution for a name that
 * Improper.Contains flags or that is longer than 10 characters. Otherwise it shows the register
 * button only when the name is non-empty and an icon is chosen. Releasing that button, which
 * Update polls, revalidates the name and sets the result to RESULT_OK for the owner to read
 * through GetResult, GetUsername and GetIcon. Initialize loads a board texture into the shared
 * Data() tables and Destroy releases it.
 */
using System;
using Hound;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
    public class DialogRegister : SceneBase
    {				

		//==========================================================
		//  コンストラクタ
		//----------------------------------------------------------
		public DialogRegister( GameBase game ) : base( game )
		{
			// Built once per instance; Initialize and Destroy both call Unload on it with this
			// scene, and every icon receives it in Reset.
			m_Mods = new ModCache();
		}


		//==========================================================
		//  初期化処理
		//----------------------------------------------------------
		public override void Initialize()
		{
			base.Initialize();

			// メモリのロード
			dataload();
	
			
			// 値の初期化
			m_Username = "";			// 名前はブランク
			// -1 means no icon is chosen; the register button stays hidden until an icon is
			// picked.
			m_Icon     = -1;			// カブアイコンは選択無し
			m_Result   = RESULT_UNKNOWN;	// 処理結果は未定


			// スプライトの準備
			m_SprBatch = new SpriteBatch();
			m_SprMask  = new SpriteFill();
			// Slots 0 and 4 are board panels scaled taller, 1 and 5 are label plates, 2 and 6 sit
			// 15 px below those plates' centres, and 3 is placed on the upper board.
			m_SprLogo = new SpriteObjEX[7];
			m_SprBtns = new SpriteButton[1];

			m_SprMask.Reset( Data().TexBlack );
			m_SprMask.Dest = new Sce.PlayStation.Core.Rectangle( 0, 0, 640, 960 );
			// Alpha 192 of 255 gives a roughly 75% opaque black cover over the whole 640 by 960
			// area.
			m_SprMask.Color.ARGB( 192, 0, 0, 0 );

			m_SprLogo[0] = new SpriteObjEX();
			// SpdBoard[0] only has its texture after dataload above, which is why that call comes
			// before any sprite is built.
			m_SprLogo[0].Reset( Data().SpdBoard[0] );
			m_SprLogo[0].Position = new Sce.PlayStation.Core.Vector2( 320.0f, 185.0f );
			m_SprLogo[0].Scale    = new Sce.PlayStation.Core.Vector2(   1.0f, 1.35f );

			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset( Data().SpdLabel[2] );
			m_SprLogo[1].Position = new Sce.PlayStation.Core.Vector2( 320.0f,  80.0f );

			m_SprLogo[2] = new SpriteObjEX();
			m_SprLogo[2].Reset( Data().SpdFont[57] );
			m_SprLogo[2].Position = new Sce.PlayStation.Core.Vector2( m_SprLogo[1].Position.X, m_SprLogo[1].Position.Y + 15.0f );

			m_SprLogo[3] = new SpriteObjEX();
			m_SprLogo[3].Reset( Data().SpdFont[59] );
			m_SprLogo[3].Position = new Sce.PlayStation.Core.Vector2( 320.0f, 175.0f );

			m_SprLogo[4] = new SpriteObjEX();
			m_SprLogo[4].Reset( Data().SpdBoard[0] );
			m_SprLogo[4].Position = new Sce.PlayStation.Core.Vector2( 320.0f, 635.0f );
			m_SprLogo[4].Scale    = new Sce.PlayStation.Core.Vector2(   1.1f, 2.05f );

			m_SprLogo[5] = new SpriteObjEX();
			m_SprLogo[5].Reset( Data().SpdLabel[2] );
			m_SprLogo[5].Position = new Sce.PlayStation.Core.Vector2( 320.0f, 435.0f );

			m_SprLogo[6] = new SpriteObjEX();
			m_SprLogo[6].Reset( Data().SpdFont[58] );
			m_SprLogo[6].Position = new Sce.PlayStation.Core.Vector2( m_SprLogo[5].Position.X, m_SprLogo[5].Position.Y + 15.0f );

			m_SprBtns[0] = new SpriteButton();
			m_SprBtns[0].Reset( Data().SpdButton[2], Data().SpdFont[15] );
			m_SprBtns[0].Position( new Sce.PlayStation.Core.Vector2( 320.0f, 925.0f ) );
			// Hidden at start; the validation call at the end of Initialize decides whether it
			// appears.
			m_SprBtns[0].Visible( false );

			AddChild( m_SprBatch );

			m_SprBatch.Add( m_SprMask );
			m_SprBatch.Add( m_SprLogo );
			m_SprBatch.Add( m_SprBtns );


			// The scene itself is the parent passed to every icon and to the model cache.
			m_UIParent = this;

			m_Mods.Unload( m_UIParent );

			m_UIScene = PSMUIView( Game().GetLayout() );

			// 名前が不正な場合のラベルを表示する部分
			m_UICaution = PSMUITextView( m_UIScene, LocalScreen.Rect( this, 120, 190, 400, 75 ) );
			// The caution starts empty and sits in the row above the name box (y 190 versus 250);
			// both boxes are 400 wide and start at x 120.
			m_UICaution.Text = "";
			m_UICaution.HorizontalAlignment = HorizontalAlignment.Center;
			m_UICaution.VerticalAlignment   = VerticalAlignment.Middle;
			m_UICaution.Font.Size = LocalScreen.FontSize( this, 24 );
			m_UICaution.TextColor = new UIColor( 1.0f, 0.0f, 0.0f, 1.0f );

			// Editable Textによる名前入力
			m_UIUsername = PSMUIEditView( m_UIScene, LocalScreen.Rect( this, 120, 250, 400, 75 ) );
			m_UIUsername.HorizontalAlignment = HorizontalAlignment.Center;
			m_UIUsername.VerticalAlignment   = VerticalAlignment.Middle;
			m_UIUsername.Font.Size = LocalScreen.FontSize( this, 24 );
			// Every text change stores the name and revalidates, so the button and the caution
			// follow each keystroke.
			m_UIUsername.TextChanged += HandleEdtUnameTextChanged;


			// カブアイコンの表示
			m_UIKabuicon = new AvatarIcon[ 8 ];

			// Lays the eight icons out in a 4 by 2 grid: column i%4 steps 150 px from x 25 and row
			// i/4 steps 200 px from y 495, so i = 5 lands at (175, 695). The last argument is i+1,
			// while the selection index stored by SetIcon is i itself.
			for( int i = 0; i < 8; i++ )
			{
				m_UIKabuicon[i] = new AvatarIcon();
				m_UIKabuicon[i].Reset( m_UIParent, m_Mods,
					                   m_UIScene,
					                   new Vector2( 25 + (i%4) * 150,  495 + (i/4) * 200 ),
					                   0, i+1 );
				m_UIKabuicon[i].SetOnClickListener( HandleBtnIconButtonAction );
			}

			// Runs once with an empty name and no icon, so the caution is hidden and the button
			// stays hidden.
			ShowRegisterButtonAndImproperLabel();
		}


		//==========================================================
		//  終了処理
		//----------------------------------------------------------
		public override void Destroy()
		{
			// Teardown roughly mirrors Initialize: sprites first, then the UI container, then the
			// model cache, and last the board texture that the board sprites referenced.
			RemoveChild( m_SprBatch, true );
			m_SprBatch.Clear();
			m_SprBatch  = null;
			m_SprLogo  = null;

			Main().GetLayout().RemoveChild( m_UIScene );
			m_UIScene.Dispose();
			m_UIScene = null;

			m_UIUsername  = null;
			m_UICaution   = null;

			m_UIKabuicon = null;


			m_Mods.Unload(   m_UIParent );
			m_UIParent = null;

			datarelease();
		}


		//==========================================================
		//  更新処理
		//----------------------------------------------------------
		public override void Update( int elapsedtime )
		{
			// The button is updated every frame, but a release only counts while the button is
			// visible.
			m_SprBtns[0].Update( this );

			if( m_SprBtns[0].Visible() == true )
			{
				if( m_SprBtns[0].EvtRelease() == true ) { HandleBtnRegisterButtonAction(); }
			}
		}



		//==========================================================
		//  データのロード
		//----------------------------------------------------------
		private void dataload()
		{
			// Stores the texture in the shared data tables and points the board sprite descriptor
			// at it; the board panels in Initialize depend on that descriptor.
			Data().TexBoard[0] = TextureLoader.Load( null, Game(), "board01.png" );

			Data().SpdBoard[0].tex = Data().TexBoard[0];
		}

		//==========================================================
		//  データの破棄
		//----------------------------------------------------------
		private void datarelease()
		{
			TextureLoader.Unload( null, Data().TexBoard[0] );
			Data().TexBoard[0] = null;

			// Copies the now-null slot into the descriptor so it no longer refers to the unloaded
			// texture.
			Data().SpdBoard[0].tex = Data().TexBoard[0];
		}




		//==========================================================
		//  結果を取得する
		//----------------------------------------------------------
		public int GetResult()
		{
			// Stays RESULT_UNKNOWN until a register press passes validation; nothing in this class
			// sets it back.
			return m_Result;
		}



		//==========================================================
		//  カブアイコンを取得する
		//----------------------------------------------------------
		public int GetIcon()
		{
			return m_Icon;
		}


		//==========================================================
		//  カブアイコンを設定する
		//----------------------------------------------------------
		public void SetIcon( int icon )
		{
			// Masks every icon except the one at index icon, so only the chosen one appears
			// uncovered; -1, or any value outside 0 to 7, leaves all of them masked.
			m_Icon = icon;
			for( int i = 0; i < m_UIKabuicon.Length; i++ ) { m_UIKabuicon[i].MaskVisible( i!=m_Icon ); }
			ShowRegisterButtonAndImproperLabel();
		}


		//==========================================================
		//  ユーザ名を取得する
		//----------------------------------------------------------
		public string GetUsername()
		{
			return m_Username;
		}


		//==========================================================
		//  ユーザ名を設定する
		//----------------------------------------------------------
		public void SetUsername( string username )
		{
			m_Username = username;
			// A null name is shown as an empty box, while m_Username keeps the null.
			m_UIUsername.Text = ( m_Username != null ? m_Username : "" );
			ShowRegisterButtonAndImproperLabel();
		}


		//==========================================================
		//  ユーザ名テキストが変更された時
		//----------------------------------------------------------
		private void HandleEdtUnameTextChanged( object sender, Sce.PlayStation.HighLevel.UI.TextChangedEventArgs e )
		{
			// Half-width @ is stored as full-width ＠, but the text box keeps what was typed, and
			// validation reads the box text.
			m_Username = m_UIUsername.Text.Replace( "@", "＠" );
			ShowRegisterButtonAndImproperLabel();
		}


		//==========================================================
		//  アイコンが押下された時
		//----------------------------------------------------------
		private void HandleBtnIconButtonAction( object sender, Sce.PlayStation.HighLevel.UI.TouchEventArgs e )
		{
			for( int i = 0; i < m_UIKabuicon.Length; i++ )
			{
				// Finds which of the eight icons owns the tapped button; if none does, the
				// selection is left as it was.
				if( m_UIKabuicon[i].IsClickListen( (Button)sender ) == true )
				{
					SetIcon( i );
					break;
				}
			}
			ShowRegisterButtonAndImproperLabel();
		}




		//==========================================================
		//  決定ボタンが押下された時
		//----------------------------------------------------------
		private void HandleBtnUnameButtonAction()
		{
			HandleBtnUnameButtonAction( null, null );
		}

		//==========================================================
		//  決定ボタンが押下された時
		//----------------------------------------------------------
		private void HandleBtnUnameButtonAction( object sender, Sce.PlayStation.HighLevel.UI.TouchEventArgs e )
		{
		}

		//==========================================================
		//  登録ボタンが押下された時
		//----------------------------------------------------------
		private void HandleBtnRegisterButtonAction()
		{
			// Argument-free overload that Update calls when the sprite button is released.
			HandleBtnRegisterButtonAction( null, null );
		}

		//==========================================================
		//  登録ボタンが押下された時
		//----------------------------------------------------------
		private void HandleBtnRegisterButtonAction( object sender, Sce.PlayStation.HighLevel.UI.TouchEventArgs e )
		{
			// Rereads the box instead of trusting m_Username, then refuses to set the result if
			// the name now fails validation.
			m_Username = m_UIUsername.Text.Replace( "@", "＠" );
			if( ShowRegisterButtonAndImproperLabel() == false ) { return; }
			m_Result   = RESULT_OK;
		}
		

		//==========================================================
		//  決定ボタンの表示・非表示と、不正なワードを含んでいた場合のラベルの表示・非表示
		//----------------------------------------------------------
		private bool ShowRegisterButtonAndImproperLabel()
		{
			// An empty or null name skips both checks and hides the caution. Listed words are
			// checked before length, so an 11-character name containing a listed word shows
			// IMPROPER, while a clean 11-character name shows LONGNAME; length counts UTF-16
			// characters.
			if( string.IsNullOrEmpty( m_UIUsername.Text ) == false ) // 文字列がnull、もしくは長さが0じゃない！
			{
				// 名前に不正な文字列が含まれる場合
				if( Improper.Contains( m_UIUsername.Text ) == true )
				{
					m_UICaution.Text = StringTable.GetString( "IMPROPER" );
					m_UICaution.Visible = true;
					m_SprBtns[0].Visible( false );
					return false;
				}
				// 名前が長すぎる場合
				else if( m_UIUsername.Text.Length > 10 )
				{
					m_UICaution.Text = StringTable.GetString( "LONGNAME" );
					m_UICaution.Visible = true;
					m_SprBtns[0].Visible( false );
					return false;
				}
			}

			// True here only means no caution is shown: an empty name, or an icon of -1, still
			// returns true with the button hidden.
			bool visible = ( string.IsNullOrEmpty( m_UIUsername.Text ) == false )  // 文字列がnull、もしくは長さが0じゃない！
				       && ( m_Icon != -1 );                                        // カブアイコンが選択されているかどうか
			m_UICaution.Visible = false;
			m_SprBtns[0].Visible( visible );
			return true;
		}










				
		// UI用のミニクラス
		class IconImageBox : ImageBox
		{
			/// <summary>
			/// Turns off touch response so the image does not take taps.
			/// </summary>
			public IconImageBox()
			{
				TouchResponse = false;
			}
		}


		class UsernameEditableText : EditableText
		{
			/// <summary>
			/// These setter-only new members make the base class setters for PressState and
			/// Pressable public.
			/// </summary>
			public new PressState PressState { set { base.PressState = value; } }
			public new bool Pressable { set { base.Pressable = value; } }
		}


		/// <summary>
		/// Values returned by GetResult.
		/// </summary>
		public const int RESULT_UNKNOWN = 0;
		public const int RESULT_OK      = 1;         // 成功
		                                          

		private ModCache      m_Mods;                         // モデルキャッシュ

		private SpriteBatch     m_SprBatch;
		private SpriteFill      m_SprMask;
		private SpriteObjEX[]   m_SprLogo;
		private SpriteButton[]  m_SprBtns;

		private SceneBase           m_UIParent;
		private ContainerWidget     m_UIScene;
		private EditableText        m_UIUsername;
		private Label               m_UICaution;
		/// <summary>
		/// One per selectable icon, indexed 0 to 7 to match m_Icon.
		/// </summary>
		private AvatarIcon[]        m_UIKabuicon;

		/// <summary>
		/// The name as last read from the box with @ converted to ＠, or whatever SetUsername
		/// stored.
		/// </summary>
		private string         m_Username;
		private int            m_Icon;
		private int            m_Result;
	}
}
