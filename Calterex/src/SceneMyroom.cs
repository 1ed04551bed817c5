/*
 * Runs the player's own-room screen: on entry it loads two board textures, builds the sprites,
 * buttons and text labels, and starts menu music; every frame Update then runs one step of a state
 * machine chosen by m_State and m_Cnt. The first state asks the network scene for the player's
 * data, avatar list and stamp list, fills the labels on success, and goes to the menu or to the
 * error state. Menu buttons leave for the mode scene or open a stamp or avatar dialog. A dialog's
 * choice is sent through the network scene and copied into the confirmed lists only when the
 * server reports success. Destroy undoes Initialize, including releasing the textures that
 * dataload set up.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	/// <summary>
	/// Scene for the own-room screen; all of its work happens in the per-frame Update dispatch and
	/// in the dialog and network sub-scenes it opens.
	/// </summary>
	public class SceneMyroom : SceneBase
	{
		/// <summary>
		/// Values for m_State: fetch data, wait for a button, stamp change, avatar change,
		/// connection error.
		/// </summary>
		private const int STATE_INIT   = 0;
		private const int STATE_MENU   = 1;
		private const int STATE_STAMP  = 2;
		private const int STATE_AVATAR = 3;
		private const int STATE_ERROR  = 4;

		/// <summary>
		/// Sprites owned by this scene; all are added to m_SprBatch, which is the only one added as
		/// a child, and Destroy clears it.
		/// </summary>
		private SpriteBatch      m_SprBatch;
		private SpriteObjEX[]    m_SprLogo;
		private SpriteButton[]   m_SprButton;
		private MyLabo           m_SprLabo;
		private SpriteFill       m_SprMask;

		private ContainerWidget  m_UIScene;
		private Label            m_UITextName;
		private Label            m_UITextRensa;
		private Label            m_UITextSyoumetu;
		private Label            m_UITextMaxlevel;
		private Label            m_UITextHighscore;
		private Label            m_UITextAverage;
		private Label            m_UITextWin;
		private Label            m_UITextLose;
		private Label            m_UITextDraw;
		private Label            m_UITextSeqWin;
		private Label            m_UITextSeqLose;

		/// <summary>
		/// m_Avatar and m_Stamp hold the values the server has confirmed; the Change copies hold a
		/// pending edit that is sent and copied back only on success.
		/// </summary>
		private ArgMyData        m_MyData;
		private ArgAvatarList    m_Avatar;
		private ArgAvatarList    m_AvatarChange;
		private ArgStampList     m_Stamp;
		private ArgStampList     m_StampChange;
		/// <summary>
		/// Which slot the open dialog edits: 0 or 1 for stamps, 0 to 3 for icon and the three
		/// avatars.
		/// </summary>
		private int              m_Select;

		/// <summary>
		/// m_State picks the Update handler; m_Cnt is the step inside that handler and is reset to
		/// 0 on every state change.
		/// </summary>
		private int              m_State;
		private int              m_Cnt;


		/// <summary>
		/// Passed unchanged to every background, network, dialog and lab call in this scene.
		/// </summary>
		private GL10 g = null;


		public SceneMyroom( GameBase game ) : base( game )
		{
		}


		public override void
		Initialize()
		{
			// Must run before the logo sprites are reset, because logos 2 and 3 use SpdBoard[4]
			// and [5], whose textures dataload assigns.
			this.dataload();

			//*** viewarea
			this.InstanceBackGround( this.g );
			this.CloseLabo( this.g );

			//*** recreate
			this.m_SprBatch  = new SpriteBatch();
			// Both array sizes are fixed, and the button order matters: UpdateMenu maps each index
			// to an action.
			this.m_SprLogo   = new SpriteObjEX[4];
			this.m_SprButton = new SpriteButton[7];
			this.m_SprLabo   = new MyLabo();
			this.m_SprMask   = new SpriteFill();

			this.m_SprLogo[0] = new SpriteObjEX();
			this.m_SprLogo[0].Reset( this.Data().SpdLabel[1] );
			this.m_SprLogo[0].Position = new Vector2( 320.0f, 50.0f );
			this.m_SprLogo[1] = new SpriteObjEX();
			this.m_SprLogo[1].Reset( this.Data().SpdFont[30] );
			this.m_SprLogo[1].Position = this.m_SprLogo[0].Position;
			this.m_SprLogo[2] = new SpriteObjEX();
			this.m_SprLogo[2].Reset( this.Data().SpdBoard[4] );
			this.m_SprLogo[2].Position = new Vector2( 320.0f, 390.0f );
			this.m_SprLogo[3] = new SpriteObjEX();
			this.m_SprLogo[3].Reset( this.Data().SpdBoard[5] );
			this.m_SprLogo[3].Position = new Vector2( 320.0f, 820.0f );

			// Button 0 leaves for the mode scene, 1 and 2 open the two stamp slots, and 3 to 6
			// open the icon and the three avatar slots.
			this.m_SprButton[0] = new SpriteButton();
			this.m_SprButton[0].Reset( this.Data().SpdButton[1] );
			this.m_SprButton[0].Position( new Vector2(   70.0f,  80.0f ) );
			this.m_SprButton[0].Reserve( new Vector2(   20.0f,  20.0f ) );
			this.m_SprButton[1] = new SpriteButton();
			this.m_SprButton[1].Reset( this.Data().SpdButton[2], this.Data().SpdFont[17] );
			this.m_SprButton[1].Position( new Vector2(  150.0f, 630.0f ) );
			this.m_SprButton[2] = new SpriteButton();
			this.m_SprButton[2].Reset( this.Data().SpdButton[2], this.Data().SpdFont[18] );
			this.m_SprButton[2].Position( new Vector2(  490.0f, 630.0f ) );
			this.m_SprButton[3] = new SpriteButton();
			this.m_SprButton[3].Reset( this.Data().SpdButton[2], this.Data().SpdFont[19] );
			this.m_SprButton[3].Position( new Vector2(   90.0f, 922.0f ) );
			this.m_SprButton[3].Reserve( new Vector2(    0.0f,  50.0f ) );
			this.m_SprButton[4] = new SpriteButton();
			this.m_SprButton[4].Reset( this.Data().SpdButton[2], this.Data().SpdFont[20] );
			this.m_SprButton[4].Position( new Vector2(  245.0f, 922.0f ) );
			this.m_SprButton[4].Reserve( new Vector2(    0.0f,  50.0f ) );
			this.m_SprButton[5] = new SpriteButton();
			this.m_SprButton[5].Reset( this.Data().SpdButton[2], this.Data().SpdFont[21] );
			this.m_SprButton[5].Position( new Vector2(  395.0f, 922.0f ) );
			this.m_SprButton[5].Reserve( new Vector2(    0.0f,  50.0f ) );
			this.m_SprButton[6] = new SpriteButton();
			this.m_SprButton[6].Reset( this.Data().SpdButton[2], this.Data().SpdFont[22] );
			this.m_SprButton[6].Position( new Vector2(  550.0f, 922.0f ) );
			this.m_SprButton[6].Reserve( new Vector2(    0.0f,  50.0f ) );

			// Built first from the avatars kept in local save data, so something shows before the
			// server answers; UpdateInit replaces these with server values through Attach.
			this.m_SprLabo.Reset( this.g, this.Game(), this.Data(), this.Data().LaboOwn, this.SaveData().GetIcon(), this.SaveData().GetAvatar1(), this.SaveData().GetAvatar2(), this.SaveData().GetAvatar3() );
			this.m_SprLabo.Position( new Vector2( 320.0f, 805.0f ) );

			// A 640 by 960 black fill at alpha 0xC0, created hidden; nothing in this scene makes
			// it visible.
			this.m_SprMask.Reset( this.Data().TexBlack );
			this.m_SprMask.Dest = new Sce.PlayStation.Core.Rectangle( 0.0f, 0.0f, 640.0f, 960.0f );
			this.m_SprMask.Color.ARGB( 0xC0, 0x00, 0x00, 0x00 );
			this.m_SprMask.Visible = false;

			this.AddChild( this.m_SprBatch );

			this.m_SprBatch.Add( this.m_SprLabo );
			this.m_SprBatch.Add( this.m_SprLogo );
			this.m_SprBatch.Add( this.m_SprButton );
			this.m_SprBatch.Add( this.m_SprMask );


			// Remain null until UpdateInit gets a successful result; the menu, stamp and avatar
			// states are reached only after that, so they can read these fields.
			this.m_MyData     = null;
			this.m_Avatar     = null;
			this.m_AvatarChange= null;
			this.m_Stamp      = null;
			this.m_StampChange= null;
			this.m_Select     = 0;

			this.m_State      = STATE_INIT;
			this.m_Cnt        = 0;

			//*** bgm play
			this.Sound().PlayBGM( (int)CalterexTypes.Bgm.bgm_menu, true );


			// The labels below are created empty and stay so until UpdateInit fills them from
			// server data.
			this.m_UIScene = this.PSMUIView( this.Game().GetLayout() );

			this.m_UITextName = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this,  70.0f, 195.0f, 300.0f,  40.0f ) );
			this.m_UITextName.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextName.Font.Size = LocalScreen.FontSize( this, 30 );

			this.m_UITextRensa = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 240.0f, 245.0f, 160.0f,  40.0f ) );
			this.m_UITextRensa.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextRensa.Font.Size = LocalScreen.FontSize( this, 32 );

			this.m_UITextSyoumetu = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 240.0f, 290.0f, 160.0f,  40.0f ) );
			this.m_UITextSyoumetu.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextSyoumetu.Font.Size = LocalScreen.FontSize( this, 32 );

			this.m_UITextMaxlevel = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 240.0f, 335.0f, 160.0f,  50.0f ) );
			this.m_UITextMaxlevel.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextMaxlevel.Font.Size = LocalScreen.FontSize( this, 38 );
			this.m_UITextMaxlevel.HorizontalAlignment = HorizontalAlignment.Center;
			this.m_UITextMaxlevel.VerticalAlignment = VerticalAlignment.Middle;

			this.m_UITextHighscore = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 450.0f, 270.0f, 140.0f,  40.0f ) );
			this.m_UITextHighscore.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextHighscore.Font.Size = LocalScreen.FontSize( this, 24 );
			this.m_UITextHighscore.HorizontalAlignment = HorizontalAlignment.Center;
			this.m_UITextHighscore.VerticalAlignment = VerticalAlignment.Middle;

			this.m_UITextAverage = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 450.0f, 330.0f, 140.0f,  40.0f ) );
			this.m_UITextAverage.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextAverage.Font.Size = LocalScreen.FontSize( this, 24 );
			this.m_UITextAverage.HorizontalAlignment = HorizontalAlignment.Center;
			this.m_UITextAverage.VerticalAlignment = VerticalAlignment.Middle;

			this.m_UITextWin = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 75.0f, 465.0f, 120.0f,  40.0f ) );
			this.m_UITextWin.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextWin.Font.Size = LocalScreen.FontSize( this, 24 );
			this.m_UITextWin.HorizontalAlignment = HorizontalAlignment.Right;
			this.m_UITextWin.VerticalAlignment = VerticalAlignment.Middle;

			this.m_UITextLose = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 245.0f, 465.0f, 120.0f,  40.0f ) );
			this.m_UITextLose.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextLose.Font.Size = LocalScreen.FontSize( this, 24 );
			this.m_UITextLose.HorizontalAlignment = HorizontalAlignment.Right;
			this.m_UITextLose.VerticalAlignment = VerticalAlignment.Middle;

			this.m_UITextDraw = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 415.0f, 465.0f, 120.0f,  40.0f ) );
			this.m_UITextDraw.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextDraw.Font.Size = LocalScreen.FontSize( this, 24 );
			this.m_UITextDraw.HorizontalAlignment = HorizontalAlignment.Right;
			this.m_UITextDraw.VerticalAlignment = VerticalAlignment.Middle;

			this.m_UITextSeqWin = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 75.0f, 505.0f, 120.0f,  40.0f ) );
			this.m_UITextSeqWin.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextSeqWin.Font.Size = LocalScreen.FontSize( this, 24 );
			this.m_UITextSeqWin.HorizontalAlignment = HorizontalAlignment.Right;
			this.m_UITextSeqWin.VerticalAlignment = VerticalAlignment.Middle;

			this.m_UITextSeqLose = this.PSMUITextView( this.m_UIScene, LocalScreen.Rect( this, 245.0f, 505.0f, 120.0f,  40.0f ) );
			this.m_UITextSeqLose.TextColor = new UIColor( 0.0f, 0.0f, 1.0f, 1.0f );
			this.m_UITextSeqLose.Font.Size = LocalScreen.FontSize( this, 24 );
			this.m_UITextSeqLose.HorizontalAlignment = HorizontalAlignment.Right;
			this.m_UITextSeqLose.VerticalAlignment = VerticalAlignment.Middle;
		}


		/// <summary>
		/// Tears down in the reverse order of Initialize: sprites, data, the UI container and its
		/// labels, then the textures that dataload loaded.
		/// </summary>
		public override void
		Destroy()
		{
			this.m_SprBatch.Clear();
			this.m_SprBatch = null;
			this.m_SprLogo   = null;
			this.m_SprButton = null;
			this.m_SprLabo   = null;
			this.m_SprMask   = null;

			this.m_MyData      = null;
			this.m_Avatar      = null;
			this.m_Stamp       = null;
			this.m_AvatarChange= null;
			this.m_StampChange= null;

			// The UI container has to be removed from the layout before it is disposed, so the
			// layout holds no disposed widget.
			this.Main().GetLayout().RemoveChild( this.m_UIScene );
			this.m_UIScene.Dispose();
			this.m_UIScene = null;

			this.m_UITextName = null;
			this.m_UITextRensa = null;
			this.m_UITextSyoumetu = null;
			this.m_UITextMaxlevel = null;
			this.m_UITextHighscore = null;
			this.m_UITextAverage = null;
			this.m_UITextWin = null;
			this.m_UITextLose = null;
			this.m_UITextDraw = null;
			this.m_UITextSeqWin = null;
			this.m_UITextSeqLose = null;

			this.datarelease();
		}


		/// <summary>
		/// Runs exactly one state handler per frame; a state change made here takes effect from the
		/// next frame.
		/// </summary>
		public override void
		Update( int elapsedtime )
		{
			switch( this.m_State )
			{
				case STATE_INIT:   this.UpdateInit  (this.g, elapsedtime);  break;
				case STATE_MENU:   this.UpdateMenu  (this.g, elapsedtime);  break;
				case STATE_STAMP:  this.UpdateStamp (this.g, elapsedtime);  break;
				case STATE_AVATAR: this.UpdateAvatar(this.g, elapsedtime);  break;
				case STATE_ERROR:  this.UpdateError (this.g, elapsedtime);  break;
			}

			// The lab sprite updates every frame in every state, after the handler, so an Attach
			// made by the handler is seen in the same frame.
			this.m_SprLabo.Update(this.g, elapsedtime);
		}


		/// <summary>
		/// Loads the two locale board textures into slots 2 and 3 and points sprite data 4 and 5 at
		/// them; datarelease undoes exactly this.
		/// </summary>
		private void
		dataload()
		{
			this.Data().TexBoard[2] = TextureLoader.LoadLocale( null, this.Game(), "board03.png" );
			this.Data().TexBoard[3] = TextureLoader.LoadLocale( null, this.Game(), "board04.png" );
			this.Data().SpdBoard[4].tex = this.Data().TexBoard[2];
			this.Data().SpdBoard[5].tex = this.Data().TexBoard[3];
		}


		/// <summary>
		/// Unloads both textures and nulls the slots, then copies those nulls into sprite data 4
		/// and 5 so no sprite data still refers to an unloaded texture.
		/// </summary>
		private void
		datarelease()
		{
			TextureLoader.Unload( null, this.Data().TexBoard[2] );  this.Data().TexBoard[2] = null;
			TextureLoader.Unload( null, this.Data().TexBoard[3] );  this.Data().TexBoard[3] = null;
			this.Data().SpdBoard[4].tex = this.Data().TexBoard[2];
			this.Data().SpdBoard[5].tex = this.Data().TexBoard[3];
		}


		/// <summary>
		/// Linear search returning the index of the first match, or -1 when the value is absent or
		/// the array is empty; for example, seeking 5 in {3,5,5} returns 1.
		/// </summary>
		private int
		FindArrayIndex( int seek, int[] src )
		{
			for( int i=0; i<src.Length; i++ )
			{
				if( seek == src[i] )  return i;
			}
			return -1;
		}


		/// <summary>
		/// Turns a dialog index back into a stored value: -1 means nothing is chosen and gives 0,
		/// and any other index reads src directly; for example, index 2 in {10,20,30} gives 30.
		/// </summary>
		private int
		FindArrayValue( int seek, int[] src )
		{
			if( seek == -1 )  return 0;
			return src[seek];
		}


		/// <summary>
		/// Step 0 starts the own-room request once, and step 1 polls it every frame, where a
		/// GetResult of 0 means still waiting, 1 success, and any other value failure.
		/// </summary>
		private void
		UpdateInit( GL10 g, long elapsedtime )
		{
			SceneNetworkConnect scn_networkconnect = null;

			switch( this.m_Cnt )
			{
				case 0:
					scn_networkconnect = this.InstanceNetworkScene( g );
					scn_networkconnect.StartMyroom();
					this.m_Cnt = 1;
					break;

				case 1:
					scn_networkconnect = this.InstanceNetworkScene( g );
					if( scn_networkconnect.GetResult() != 0 )
					{
						if( scn_networkconnect.GetResult() == 1 )
						{
							// The confirmed and pending lists start from the same server values,
							// so a later cancel or failure can leave the confirmed copy as it was.
							this.m_MyData = scn_networkconnect.GetMyData().Clone();
							this.m_Avatar = scn_networkconnect.GetAvatarList().Clone();
							this.m_Stamp = scn_networkconnect.GetStampList().Clone();
							this.m_AvatarChange = scn_networkconnect.GetAvatarList().Clone();
							this.m_StampChange = scn_networkconnect.GetStampList().Clone();

							this.m_State = STATE_MENU;
							this.m_Cnt   = 0;

							// Replaces the save-data avatars used in Initialize with the ones the
							// server reports.
							this.m_SprLabo.Attach( g, this.Game(), this.Data(), this.Data().LaboOwn, this.m_Avatar.ownavtI, this.m_Avatar.ownavt1, this.m_Avatar.ownavt2, this.m_Avatar.ownavt3 );

							// The name comes from local save data; every other label is filled
							// from the server's player data.
							this.m_UITextName.Text = this.SaveData().GetUsername();
							this.m_UITextRensa.Text = @"" + this.m_MyData.rensa;
							this.m_UITextSyoumetu.Text = @"" + this.m_MyData.syoumetu;
							this.m_UITextMaxlevel.Text = @"" + this.m_MyData.maxlevel;
							this.m_UITextHighscore.Text = @"" + this.m_MyData.hiscore;
							this.m_UITextAverage.Text = @"" + this.m_MyData.average;
							this.m_UITextWin.Text = @"" + this.m_MyData.win;
							this.m_UITextLose.Text = @"" + this.m_MyData.lose;
							this.m_UITextDraw.Text = @"" + this.m_MyData.draw;
							this.m_UITextSeqWin.Text = @"" + this.m_MyData.seqwin;
							this.m_UITextSeqLose.Text = @"" + this.m_MyData.seqlose;
						}
						else
						{
							this.m_MyData = null;
							this.m_State = STATE_ERROR;
							this.m_Cnt   = 0;
						}

						// Closed once a result arrives, for both outcomes, so the next request in
						// the stamp or avatar states creates a new network scene.
						this.CloseNetworkScene( g );
					}
					break;
			}
		}


		/// <summary>
		/// Polls every button each frame; if several are released in one frame, the later index
		/// sets m_State and m_Select last.
		/// </summary>
		private void
		UpdateMenu( GL10 g, long elapsedtime )
		{
			if( this.m_Cnt == 0 )
			{
				// Step value only; nothing in the menu reads it, and any state change below resets
				// it to 0.
				this.m_Cnt = 1;
			}

			for( int i=0; i<this.m_SprButton.Length; i++ )
			{
				if( this.m_SprButton[i] == null )  continue;

				this.m_SprButton[i].Update(this);

				if( this.m_SprButton[i].EvtRelease() == false )  continue;

				if( i == 0 )
				{
					this.Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
					this.SceneManager().NextScene( CalterexTypes.SCENE_MODE );
				}
				else if( 1 <= i && i <= 2 )
				{
					this.Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
					// Slot 0 edits ownstp1a and slot 1 edits ownstp2a in UpdateStamp.
					if( i == 1 )  this.m_Select = 0;
					if( i == 2 )  this.m_Select = 1;
					this.m_State = STATE_STAMP;
					this.m_Cnt   = 0;
				}
				else if( 3 <= i && i <= 6 )
				{
					this.Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
					if( i == 3 )  this.m_Select = 0;
					if( i == 4 )  this.m_Select = 1;
					if( i == 5 )  this.m_Select = 2;
					if( i == 6 )  this.m_Select = 3;
					this.m_State  = STATE_AVATAR;
					this.m_Cnt    = 0;
				}
			}
		}


		/// <summary>
		/// Step 0 opens the stamp dialog, step 1 waits for its result, and step 2 waits for the
		/// server to accept the change.
		/// </summary>
		private void
		UpdateStamp( GL10 g, long elapsedtime )
		{
			DialogChangeStamp   scn_changestamp    = null;
			SceneNetworkConnect scn_networkconnect = null;

			switch( this.m_Cnt )
			{
				case 0:
					this.m_Cnt = 1;
					// The dialog is called first, and then its instance is fetched to fill in its
					// argument; that argument is the slot, the index of the current stamp among
					// the owned ones (-1 if absent), and an element copy of the owned stamp
					// values.
					this.SceneManager().CallScene( g, CalterexTypes.DIALOG_CHANGESTAMP );
					scn_changestamp = (DialogChangeStamp)this.SceneManager().SubScene( CalterexTypes.DIALOG_CHANGESTAMP );
					scn_changestamp.Argument().type = this.m_Select;
					if( this.m_Select == 0 )
					{
						scn_changestamp.Argument().select = this.FindArrayIndex( this.m_Stamp.ownstp1a, this.m_Stamp.stamp1 );
						scn_changestamp.Argument().opens = new int[ this.m_Stamp.stamp1.Length ];
						for( int i=0; i<scn_changestamp.Argument().opens.Length; i++ )
						{
							scn_changestamp.Argument().opens[i] = this.m_Stamp.stamp1[i];
						}
					}
					else
					{
						scn_changestamp.Argument().select = this.FindArrayIndex( this.m_Stamp.ownstp2a, this.m_Stamp.stamp2 );
						scn_changestamp.Argument().opens = new int[ this.m_Stamp.stamp2.Length ];
						for( int i=0; i<scn_changestamp.Argument().opens.Length; i++ )
						{
							scn_changestamp.Argument().opens[i] = this.m_Stamp.stamp2[i];
						}
					}
					break;

				case 1:
					scn_changestamp = (DialogChangeStamp)this.SceneManager().SubScene( CalterexTypes.DIALOG_CHANGESTAMP );

					// Result 1 confirms a choice: the index is mapped back to a stamp value, and a
					// 0 (from index -1) becomes 1 for slot 0 or 401 for slot 1; for example,
					// select -1 gives 0 and is sent as 1 in slot 0.
					if( scn_changestamp.Result() == 1 )
					{
						this.m_Cnt = 2;
						this.m_StampChange = this.m_Stamp.Clone();
						if( this.m_Select == 0 )
						{
							this.m_StampChange.ownstp1a = this.FindArrayValue( scn_changestamp.Argument().select, scn_changestamp.Argument().opens );
							if( this.m_StampChange.ownstp1a == 0 )
							{
								this.m_StampChange.ownstp1a = 1;
							}
						}
						else
						{
							this.m_StampChange.ownstp2a = this.FindArrayValue( scn_changestamp.Argument().select, scn_changestamp.Argument().opens );
							if( this.m_StampChange.ownstp2a == 0 )
							{
								this.m_StampChange.ownstp2a = 401;
							}
						}

						this.SceneManager().ExitScene( g, CalterexTypes.DIALOG_CHANGESTAMP );

						scn_networkconnect = this.InstanceNetworkScene( g );
						// All six stamp fields are sent, and only the edited slot's first field
						// differs from m_Stamp.
						scn_networkconnect.StartStampChange( this.m_StampChange.ownstp1a, this.m_StampChange.ownstp1b, this.m_StampChange.ownstp1c, this.m_StampChange.ownstp2a, this.m_StampChange.ownstp2b, this.m_StampChange.ownstp2c );
					}

					// Result 2 cancels: the dialog is closed and the menu returns without any
					// network request.
					if( scn_changestamp.Result() == 2 )
					{
						this.SceneManager().ExitScene( g, CalterexTypes.DIALOG_CHANGESTAMP );
						this.m_State = STATE_MENU;
						this.m_Cnt   = 0;
					}

					// Result 3 sets the edited slot to 0, because FindArrayValue(-1) always gives
					// 0, and unlike result 1 no default value is substituted before sending.
					if( scn_changestamp.Result() == 3 )
					{
						this.m_Cnt = 2;
						this.m_StampChange = this.m_Stamp.Clone();
						if( this.m_Select == 0 )
						{
							this.m_StampChange.ownstp1a = this.FindArrayValue( -1, scn_changestamp.Argument().opens );
						}
						else
						{
							this.m_StampChange.ownstp2a = this.FindArrayValue( -1, scn_changestamp.Argument().opens );
						}

						this.SceneManager().ExitScene( g, CalterexTypes.DIALOG_CHANGESTAMP );

						scn_networkconnect = this.InstanceNetworkScene( g );
						scn_networkconnect.StartStampChange( this.m_StampChange.ownstp1a, this.m_StampChange.ownstp1b, this.m_StampChange.ownstp1c, this.m_StampChange.ownstp2a, this.m_StampChange.ownstp2b, this.m_StampChange.ownstp2c );
					}
					break;

				// Only the edited slot is copied into m_Stamp, and only on success; on failure
				// m_Stamp keeps its earlier values and the error state takes over.
				case 2:
					scn_networkconnect = this.InstanceNetworkScene( g );
					if( scn_networkconnect.GetResult() != 0 )
					{
						if( scn_networkconnect.GetResult() == 1 )
						{
							if( this.m_Select == 0 )
							{
								this.m_Stamp.ownstp1a = this.m_StampChange.ownstp1a;
							}
							else
							{
								this.m_Stamp.ownstp2a = this.m_StampChange.ownstp2a;
							}

							this.m_State = STATE_MENU;
							this.m_Cnt   = 0;
						}
						else
						{
							this.m_State = STATE_ERROR;
							this.m_Cnt   = 0;
						}

						this.CloseNetworkScene( g );
					}
					break;
			}
		}


		/// <summary>
		/// Same three-step flow as UpdateStamp for four slots (icon and three avatars), with no
		/// default substitution and no result 3 case.
		/// </summary>
		private void
		UpdateAvatar( GL10 g, long elapsedtime )
		{
			DialogChangeAvatar  scn_changeavatar    = null;
			SceneNetworkConnect scn_networkconnect  = null;

			switch( this.m_Cnt )
			{
				case 0:
					this.m_Cnt = 1;
					this.SceneManager().CallScene( g, CalterexTypes.DIALOG_CHANGEAVATAR );
					scn_changeavatar = (DialogChangeAvatar)this.SceneManager().SubScene( CalterexTypes.DIALOG_CHANGEAVATAR );
					scn_changeavatar.Argument().type = this.m_Select;

					// Preset to 0 in case m_Select is outside 0 to 3; each valid slot overwrites
					// it with the index found, or -1.
					scn_changeavatar.Argument().select = 0;
					if( this.m_Select == 0 )
					{
						scn_changeavatar.Argument().select = this.FindArrayIndex( this.m_Avatar.ownavtI, this.m_Avatar.icon );
						scn_changeavatar.Argument().opens = new int[ this.m_Avatar.icon.Length ];
						for( int i=0; i<scn_changeavatar.Argument().opens.Length; i++ )
						{
							scn_changeavatar.Argument().opens[i] = this.m_Avatar.icon[i];
						}
					}
					else if( this.m_Select == 1 )
					{
						scn_changeavatar.Argument().select = this.FindArrayIndex( this.m_Avatar.ownavt1, this.m_Avatar.avatar1 );
						scn_changeavatar.Argument().opens = new int[ this.m_Avatar.avatar1.Length ];
						for( int i=0; i<scn_changeavatar.Argument().opens.Length; i++ )
						{
							scn_changeavatar.Argument().opens[i] = this.m_Avatar.avatar1[i];
						}
					}
					else if( this.m_Select == 2 )
					{
						scn_changeavatar.Argument().select = this.FindArrayIndex( this.m_Avatar.ownavt2, this.m_Avatar.avatar2 );
						scn_changeavatar.Argument().opens = new int[ this.m_Avatar.avatar2.Length ];
						for( int i=0; i<scn_changeavatar.Argument().opens.Length; i++ )
						{
							scn_changeavatar.Argument().opens[i] = this.m_Avatar.avatar2[i];
						}
					}
					else if( this.m_Select == 3 )
					{
						scn_changeavatar.Argument().select = this.FindArrayIndex( this.m_Avatar.ownavt3, this.m_Avatar.avatar3 );
						scn_changeavatar.Argument().opens = new int[ this.m_Avatar.avatar3.Length ];
						for( int i=0; i<scn_changeavatar.Argument().opens.Length; i++ )
						{
							scn_changeavatar.Argument().opens[i] = this.m_Avatar.avatar3[i];
						}
					}
					break;

				case 1:
					scn_changeavatar = (DialogChangeAvatar)this.SceneManager().SubScene( CalterexTypes.DIALOG_CHANGEAVATAR );

					// Maps the chosen index back to an avatar value for the edited slot only; if
					// the index is -1, 0 is sent.
					if( scn_changeavatar.Result() == 1 )
					{
						this.m_Cnt = 2;
						this.m_AvatarChange = this.m_Avatar.Clone();
						if( this.m_Select == 0 )
						{
							this.m_AvatarChange.ownavtI = this.FindArrayValue( scn_changeavatar.Argument().select, scn_changeavatar.Argument().opens );
						}
						else if( this.m_Select == 1 )
						{
							this.m_AvatarChange.ownavt1 = this.FindArrayValue( scn_changeavatar.Argument().select, scn_changeavatar.Argument().opens );
						}
						else if( this.m_Select == 2 )
						{
							this.m_AvatarChange.ownavt2 = this.FindArrayValue( scn_changeavatar.Argument().select, scn_changeavatar.Argument().opens );
						}
						else if( this.m_Select == 3 )
						{
							this.m_AvatarChange.ownavt3 = this.FindArrayValue( scn_changeavatar.Argument().select, scn_changeavatar.Argument().opens );
						}

						this.SceneManager().ExitScene( g, CalterexTypes.DIALOG_CHANGEAVATAR );

						scn_networkconnect = this.InstanceNetworkScene( g );
						scn_networkconnect.StartAvatarChange( this.m_AvatarChange.ownavtI, this.m_AvatarChange.ownavt1, this.m_AvatarChange.ownavt2, this.m_AvatarChange.ownavt3 );
					}

					// Any result other than 1 or 2 leaves m_Cnt at 1, so the dialog keeps being
					// polled.
					if( scn_changeavatar.Result() == 2 )
					{
						this.SceneManager().ExitScene( g, CalterexTypes.DIALOG_CHANGEAVATAR );
						this.m_State = STATE_MENU;
						this.m_Cnt   = 0;
					}
					break;

				// On failure m_Avatar keeps its earlier values and the lab and save data are left
				// alone.
				case 2:
					scn_networkconnect = this.InstanceNetworkScene( g );
					if( scn_networkconnect.GetResult() != 0 )
					{
						if( scn_networkconnect.GetResult() == 1 )
						{
							if( this.m_Select == 0 )
							{
								this.m_Avatar.ownavtI = this.m_AvatarChange.ownavtI;
							}
							else if( this.m_Select == 1 )
							{
								this.m_Avatar.ownavt1 = this.m_AvatarChange.ownavt1;
							}
							else if( this.m_Select == 2 )
							{
								this.m_Avatar.ownavt2 = this.m_AvatarChange.ownavt2;
							}
							else if( this.m_Select == 3 )
							{
								this.m_Avatar.ownavt3 = this.m_AvatarChange.ownavt3;
							}
							// Confirmed avatars are redrawn and written to save data, so the next
							// Initialize builds the lab sprite from them.
							this.m_SprLabo.Attach( g, this.Game(), this.Data(), this.Data().LaboOwn, this.m_Avatar.ownavtI, this.m_Avatar.ownavt1, this.m_Avatar.ownavt2, this.m_Avatar.ownavt3 );
							this.SaveData().SetIcon( this.m_Avatar.ownavtI );
							this.SaveData().SetAvatar1( this.m_Avatar.ownavt1 );
							this.SaveData().SetAvatar2( this.m_Avatar.ownavt2 );
							this.SaveData().SetAvatar3( this.m_Avatar.ownavt3 );
							this.SaveData().Save();

							this.m_State = STATE_MENU;
							this.m_Cnt   = 0;
						}
						else
						{
							this.m_State = STATE_ERROR;
							this.m_Cnt   = 0;
						}

						this.CloseNetworkScene( g );
					}
					break;
			}
		}


		/// <summary>
		/// Opens the connection-error dialog once, then waits for result 1 before closing it and
		/// handing control to SceneConnectError; any other result keeps waiting.
		/// </summary>
		private void
		UpdateError( GL10 g, long elapsedtime )
		{
			switch( this.m_Cnt )
			{
				case 0:
					this.SceneManager().CallScene( g, CalterexTypes.DIALOG_CONNECTERROR );
					this.m_Cnt = 1;
					break;

				case 1:
					DialogConnectError scn_connecterror = null;
					scn_connecterror = (DialogConnectError)this.SceneManager().SubScene( CalterexTypes.DIALOG_CONNECTERROR );
					if( scn_connecterror.GetResult() == 1 )
					{
						this.SceneManager().ExitScene( g, CalterexTypes.DIALOG_CONNECTERROR );
						this.SceneConnectError( g );
					}
					break;
			}
		}
	}
}
