/*
 * Wraps a GameEngine2D SpriteUV in SpriteObj. SpriteObj keeps position, scale, angle, origin,
 * source rectangle and flip as its own fields, and rebuilds the sprite's quad or texture
 * coordinates whenever a setter changes one of them. SpriteObjEX fills those fields from a
 * SpriteData record. SpriteBatch is a scene node that gathers sprites, fills and tasks as
 * children, so a scene can detach and clear them together. SceneHelp and SceneLogo each create
 * their sprites in Initialize, add one batch to themselves, and remove and clear it in Destroy.
 * SceneLogo also steps a counter in Update to drive startup loading and its progress bars.
 */
namespace Calterex
{
	using System;
	using Sce.PlayStation.Core;
	using Sce.PlayStation.Core.Graphics;
	using Sce.PlayStation.Core.Input;
	using Sce.PlayStation.HighLevel.GameEngine2D;
	using Sce.PlayStation.HighLevel.GameEngine2D.Base;
	using Sce.PlayStation.HighLevel.UI;
	
	//
	//  SpriteObj
	//
	public partial class SpriteObj
	{
		/// <summary>
		/// Holds the color as a WrpColor and the blend mode as an int, and turns them into the base
		/// sprite's state only when it is drawn.
		/// </summary>
		private class SpriteImpl : SpriteUV
		{
			private WrpColor				color;
			public int						Blend;
			
			public WrpColor	Color
			{
				get{ return color; }
				set{ color = value; }
			}

			public SpriteImpl() : base( new Sce.PlayStation.HighLevel.GameEngine2D.Base.TextureInfo() )
			{
				color = new WrpColor();
			}
	
			public override void Draw()
			{
				// Each channel is divided by 255, so a channel of 255 becomes 1.0 and a channel of
				// 128 becomes about 0.502 in the Vector4 the base sprite uses.
				base.Color = new Vector4( (float)color.R() / (float)0xff, (float)color.G() / (float)0xff, (float)color.B() / (float)0xff, (float)color.A() / (float)0xff );
				
				// Blend 1 is additive for this sprite only; normal alpha blending is put back after.
				if( this.Blend == 1 ) Director.Instance.GL.Context.SetBlendFunc( BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.One );
				base.Draw();
				if( this.Blend == 1 ) Director.Instance.GL.Context.SetBlendFunc( BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha );
			}
		}
	
		/// <summary>
		/// Exposes the inner sprite as a plain Node, so batches and scenes can attach it without
		/// knowing about SpriteImpl.
		/// </summary>
		public Sce.PlayStation.HighLevel.GameEngine2D.Node	Node{ get{ return this.sprite; } }
		private SpriteImpl				sprite;

		/// <summary>
		/// Every geometry setter stores its value and calls MakeQuad straight away, so setting
		/// several properties in a row rebuilds the quad once per assignment.
		/// </summary>
		public Vector2	Position{ get{ return this.position; } set{ this.position = value; this.MakeQuad(); } }
		private Vector2					position;
		public Vector2	Scale{ get{ return this.scale; } set{ this.scale = value; this.MakeQuad(); } }
		private Vector2					scale;
		public WrpColor	Color{ get{ return this.sprite.Color; } set{ this.sprite.Color = value; } }
		public bool		Visible{ get{ return this.sprite.Visible; } set{ this.sprite.Visible = value; } }
		public float	Angle{ get{ return this.angle; } set{ this.angle = value; this.MakeQuad(); } }
		private float					angle;
		/// <summary>
		/// Source rebuilds both the quad and the UV rectangle, because it decides both the size
		/// drawn and the part of the texture sampled.
		/// </summary>
		public Rectangle	Source{ get{ return this.source; } set{ this.source = value; this.MakeQuad(); this.MakeUV(); } }
		private	Rectangle				source;
		
		public Vector2	Origin{ get{ return this.origin; } set{ this.origin = value; this.MakeQuad(); } }
		private Vector2					origin;
		
		/// <summary>
		/// A flip changes only texture coordinates, so the quad is not rebuilt.
		/// </summary>
		public bool		FlipH { get{ return this.flipH; } set{ this.flipH = value; this.MakeUV(); } }
		private bool					flipH;
		
		/// <summary>
		/// The value is copied into SpriteImpl, which reads it in Draw; only the value 1 changes
		/// the blend function.
		/// </summary>
		public int		Blend{ get{ return this.blend; } set{ this.blend = value; this.sprite.Blend = value; } }
		private int						blend;
		
		/// <summary>
		/// Setting Texture does not recompute UVs, so Source should be set after it so that MakeUV
		/// divides by the new texture's size.
		/// </summary>
		public Texture2D	Texture{ get{ return this.sprite.TextureInfo.Texture; } set{ this.sprite.TextureInfo.Texture = value; } }
		
		//	new
		public SpriteObj()
		{
			// The inner sprite starts with an empty TextureInfo, and position, angle and origin
			// keep their default values until Reset runs.
			this.sprite = new SpriteImpl();
			
			this.scale = new Vector2( 1.0f, 1.0f );
			
			this.blend = 0;
		}
		
		//	reset
		public void Reset()
		{
			Reset( null );
		}
		//	reset with texture
		public void Reset( Texture2D texture )
		{
			// The texture is stored first, so the MakeUV calls triggered by later steps see it;
			// the Position, Scale and Angle setters each rebuild the quad on the way.
			this.sprite.TextureInfo.Texture = texture;
			this.Position = new Vector2( 0.0f, 0.0f );
			this.Scale = Vector2.One;
			this.Angle = 0.0f;

			if( texture != null )
			{
				// With a texture, the whole image becomes the source and the origin moves to its
				// centre; for a 64x32 texture the origin is (32, 16). These fields are written
				// directly because the quad and UV are rebuilt once at the end.
				this.source.X = 0.0f;
				this.source.Y = 0.0f;
				this.source.Width = texture.Width;
				this.source.Height = texture.Height;
				
				this.origin.X = texture.Width / 2.0f;
				this.origin.Y = texture.Height / 2.0f;
			}
			else
			{
				this.source = new Rectangle();
				this.Origin = new Vector2( 0.0f, 0.0f );
			}
			
			// Color goes back to a fresh WrpColor and the sprite is made visible again, undoing
			// any earlier tint or hide.
			this.Color = new WrpColor();
			this.Visible = true;

			MakeQuad();
			MakeUV();
		}

		/// <summary>
		/// Turns the pixel source rectangle into the UV offset T and size S as fractions of the
		/// texture size. With no texture it returns early and leaves the UVs unchanged.
		/// </summary>
		private void MakeUV()
		{
			if( this.sprite.TextureInfo.Texture == null ) return;
		
			this.sprite.UV.T.X = this.source.X / this.sprite.TextureInfo.Texture.Width;
			// V runs from the bottom, so the top of the UV rectangle is 1 minus the source's
			// bottom edge over the height. For a 256x256 texture and source (64, 32, 32, 64), T is
			// (0.25, 0.625) and S is (0.125, 0.25).
			this.sprite.UV.T.Y = 1.0f - ((this.source.Y + this.source.Height) / this.sprite.TextureInfo.Texture.Height);
			this.sprite.UV.S.X = this.source.Width / this.sprite.TextureInfo.Texture.Width;
			this.sprite.UV.S.Y = this.source.Height / this.sprite.TextureInfo.Texture.Height;
			
			// The flip moves T.X to the right edge and negates the width, so sampling runs right
			// to left. In the example above T.X becomes 0.375 and S.X becomes -0.125.
			if( this.flipH == true )
			{
				float st = this.sprite.UV.T.X;
				float ss = this.sprite.UV.S.X;
				
				this.sprite.UV.T.X = st + ss;
				this.sprite.UV.S.X = -ss;
			}
		}
	}
	
	
	//
	//  SpriteObjEX
	//
	public class SpriteObjEX : SpriteObj
	{
		/// <summary>
		/// Reset first sets the source to the whole texture and centres the origin, then Source and
		/// Origin from data replace those defaults. A null data resets the sprite with no texture.
		/// </summary>
		public void Reset( SpriteData data )
		{
			if( data != null )
			{
				Reset( data.tex );
				Source = data.src;
				Origin = data.org;
			}
			else
			{
				Reset();
			}
		}
		
		/// <summary>
		/// Swaps the image of a sprite already in use while keeping its position, scale, angle,
		/// color and visibility; null data leaves it untouched. Texture is set before Source so the
		/// UV rebuild uses the new texture.
		/// </summary>
		public void Attach( SpriteData data )
		{
			if( data != null )
			{
				Texture = data.tex;
				Source = data.src;
				Origin = data.org;
			}
		}
	}


	//
	//  SpriteBatch
	//
	public class SpriteBatch : Node
	{
		/// <summary>
		/// Null sprites are skipped, both singly and inside arrays, but the array arguments
		/// themselves must not be null.
		/// </summary>
		public void Add( SpriteObj sprite )
		{
			if( sprite == null ) return;
			
			this.AddChild( sprite.Node );
		}
		
		public void Add( SpriteObj[] sprites )
		{
			foreach( var s in sprites )
			{
				if( s == null ) continue;
				
				this.AddChild( s.Node );
			}
		}
		
		public void Add( SpriteFill sprite )
		{
			if( sprite == null ) return;
			
			this.AddChild( sprite.Node );
		}
		
		public void Add( SpriteFill[] sprites )
		{
			foreach( var s in sprites )
			{
				if( s == null ) continue;
				
				this.AddChild( s.Node );
			}
		}
		
		/// <summary>
		/// A task is not attached as a child here; its OnAdd decides what to do with the batch, and
		/// the bool it returns is ignored.
		/// </summary>
		public void Add( ITask task )
		{
			if( task == null ) return;

			task.OnAdd( this );
		}
		
		public void Add( ITask[] tasks )
		{
			for( int i = 0; i < tasks.Length; i++ )
			{
				Add( tasks[i] );
			}
		}
		
		public void Clear()
		{
			// Removes every child and passes true, so the engine also cleans up each removed node.
			this.RemoveAllChildren( true );
		}
		
		
		/// <summary>
		/// Lets an object that is not a single node take part in a batch; SpriteBatch.Add calls
		/// OnAdd on it.
		/// </summary>
		public interface ITask
		{
			bool OnAdd( SpriteBatch b );
			bool OnRemove( SpriteBatch b );
		}
	}


	//
	//  SceneHelp
	//
	public class SceneHelp : SceneBase
	{
		private SpriteBatch				m_SprBatch;
		private SpriteObjEX[]			m_SprLogo;
		private SpriteButton[]			m_SprButton;
		private object					gl = null;
		
		public SceneHelp( GameBase game ) : base( game ){}
		
		public override void Initialize()
		{
			base.Initialize();
			
			InstanceBackGround( gl );
			InstanceLabo( gl );
			
			this.m_SprBatch = new SpriteBatch();
			// Two logo slots and one button slot; the array sizes must match the indices filled
			// below, because Update walks the button array by its length.
			this.m_SprLogo = new SpriteObjEX [2];
			this.m_SprButton  = new SpriteButton[1];
			
			this.m_SprLogo[0] = new SpriteObjEX();
			this.m_SprLogo[0].Reset( Data().SpdLabel[1] );
			this.m_SprLogo[0].Position = new Vector2( 320.0f, 50.0f );
			
			this.m_SprLogo[1] = new SpriteObjEX();
			this.m_SprLogo[1].Reset( Data().SpdFont[0x61] );
			// The second logo takes the first logo's position and is added to the batch after it,
			// so both images overlap at (320, 50).
			this.m_SprLogo[1].Position = m_SprLogo[0].Position;

			this.m_SprButton[0] = new SpriteButton();
			this.m_SprButton[0].Reset( Data().SpdButton[1] );
			this.m_SprButton[0].Position( new Vector2( 70.0f, 80.0f ) );
			this.m_SprButton[0].Reserve( new Vector2( 20.0f, 20.0f ) );
			
			this.AddChild( m_SprBatch );
			this.m_SprBatch.Add( m_SprLogo );
			this.m_SprBatch.Add( m_SprButton );
			
			Sound().PlayBgm( CalterexTypes.Bgm.bgm_menu );
			// This call is paired with ExitScene of the same SCENE_HELPSUB in Destroy.
			this.SceneManager().CallScene( gl, CalterexTypes.SCENE_HELPSUB );
		}
		
		public override void Destroy()
		{
			// The batch is detached from the scene before its children are cleared, and only then
			// are the references dropped.
			RemoveChild( m_SprBatch, true );
			this.m_SprBatch.Clear();
			this.m_SprBatch = null;
			this.m_SprLogo = null;
			this.m_SprButton = null;
			
			this.SceneManager().ExitScene( gl, CalterexTypes.SCENE_HELPSUB );
		}
		
		
		public override void Update( int elapsedtime )
		{
			// Only button 0 has an action: on release it plays the OK sound and asks the scene
			// manager for SCENE_MODE.
			for( int i = 0; i < this.m_SprButton.Length; i++ )
			{
				if( m_SprButton[i] == null ) continue;
				
				m_SprButton[i].Update( this );
				if( m_SprButton[i].EvtRelease() )
				{
					if( i == 0 )
					{
						Sound().PlaySE( (int)CalterexTypes.Se.se_button_ok );
						this.SceneManager().NextScene( CalterexTypes.SCENE_MODE );
					}
				}
			}
		}
	}

	//
	//  SceneLogo
	//
	public class SceneLogo : SceneBase
	{
		private SpriteBatch				m_SprBatch;
		private SpriteFill				m_SprWhite;
		private SpriteObj				m_SprLogo;
		private Panel					m_UIScene;
		private ProgressBar				m_UIProgress;
		private ProgressBar				m_UIZipProgress;
		private int						m_Time;
		/// <summary>
		/// m_Cnt holds the startup step: 0 starts the network scene, 1 waits, 2 loads data, 5 and 6
		/// finish. m_Time is summed only during step 1.
		/// </summary>
		private int						m_Cnt;
		private GL10					gl = null;
		
		public SceneLogo( GameBase game ) : base( game ){}
		
		public override void Initialize()
		{
			base.Initialize();
			
			// The textures are loaded before the sprites below are reset with them.
			this.dataload();
			
			this.m_Time = 0;
			this.m_Cnt = 0;
			
			this.m_SprBatch = new SpriteBatch();
			
			this.m_SprWhite = new SpriteFill();
			this.m_SprWhite.Reset( Data().TexWhite );
			// The white fill covers the 640x960 area, and the logo is placed at its centre (320,
			// 480).
			this.m_SprWhite.Dest = new Rectangle( 0.0f, 0.0f, 640.0f, 960.0f );
			
			this.m_SprLogo = new SpriteObj();
			this.m_SprLogo.Reset( Data().TexCompany );
			this.m_SprLogo.Position = new Vector2( 320.0f, 480.0f );
			
			this.AddChild( m_SprBatch );
			this.m_SprBatch.Add( m_SprWhite	);
			this.m_SprBatch.Add( m_SprLogo );
		}
		
		public override void Destroy()
		{
			// The UI panel and both bars are built in Update, not in Initialize; here they are
			// taken off the layout and disposed.
			Main().GetLayout().RemoveChild( m_UIScene );
			m_UIScene.Dispose();
			m_UIScene = null;
			m_UIProgress = null;
			m_UIZipProgress = null;
			
			RemoveChild( m_SprBatch, true );
			this.m_SprBatch.Clear();
			this.m_SprBatch = null;
			this.m_SprLogo = null;
			
			// Textures are released last, after every sprite that drew them has been detached.
			this.datarelease();
		}

		
		public override void Update( int elapsedtime )
		{
			SceneNetworkConnect netscene;
			
			if( this.m_Cnt == 0 )
			{
				netscene = InstanceNetworkScene( gl );
				netscene.StartAPIURL();
				
				this.m_Cnt = 1;
			}
			else if( this.m_Cnt == 1 )
			{
				this.m_Time += elapsedtime;
				
				// Step 1 waits until the summed elapsedtime passes 3000. It then builds the panel
				// and two bars on the same rectangle and starts the mod setup.
				if( this.m_Time > 3000 )
				{
					this.m_UIScene = PSMUIView( this.Game().GetLayout(), LocalScreen.Rect( this, 0.0f, 0.0f, 640.0f, 960.0f ) );
					this.m_UIProgress  = PSMUIProgressBar( this.m_UIScene,  LocalScreen.Rect( this,  70.0f, 800.0f, 500.0f, 50.0f ) );
					this.m_UIProgress.Style = ProgressBarStyle.Normal;
					this.m_UIZipProgress  = PSMUIProgressBar( this.m_UIScene,  LocalScreen.Rect( this,  70.0f, 800.0f, 500.0f, 50.0f ) );
					this.m_UIZipProgress.Style = ProgressBarStyle.Animation;
					
					Data().Mods.Setup( Game() );
					
					this.m_Cnt = 2;
				}
			}
			else if( this.m_Cnt == 2 )
			{
				// LoadAllCoroutine is called once per frame, and its return value becomes the main
				// progress. While a zip load is running, the zip bar shows the lower of the two
				// values; for example, overall 0.8 and zip 0.5 show 0.5.
				this.m_UIProgress.Progress = Data().LoadAllCoroutine();
				if( calterex.ZipUtil.LoadStart == true )
				{
					this.m_UIZipProgress.Progress = FMath.Min( calterex.ZipUtil.Progress, this.m_UIProgress.Progress ); 
				}
				else
				{
					this.m_UIZipProgress.Progress = this.m_UIProgress.Progress;
				}
				
				// Only when both bars reach 1 are the coroutine reset and the mod setup finished,
				// and the step then moves on so this block runs once.
				if( this.m_UIProgress.Progress >= 1.0f && this.m_UIZipProgress.Progress >= 1.0f )
				{
					Data().ResetCoroutine();
					Data().Mods.SetupFinish( Game() );

					GC.Collect();
					this.m_Cnt = 5;
				}
			}
			else if( this.m_Cnt == 5 )
			{
				// Step 5 only adds one extra frame before step 6.
				this.m_Cnt = 6;
			}
			else if( this.m_Cnt == 6 )
			{
				// Step 6 is the last step and sets LoadComplete again on every later frame.
				this.Main().LoadComplete = true;
			}
			
			// This runs every frame whatever the step; once the network subscene reports a
			// non-zero result, it is closed.
			netscene = this.SceneManager().SubScene( CalterexTypes.SCENE_NETWORK_CONNECT ) as SceneNetworkConnect;
			if( netscene != null )
			{
				if( netscene.GetResult() != 0 )
				{
					CloseNetworkScene( gl );
				}
			}

		}
		
		//---------------------------------------------------------------------------
		private void dataload()
		{
			// Both textures are stored in the shared Data() object and are unloaded and cleared by
			// datarelease.
			Data().TexCompany = TextureLoader.Load( null, Game(), "floor_rogo.png" );
			Data().TexWhite   = TextureLoader.Load( null, Game(), "white.png" );
		}
		
		private void datarelease()
		{
			TextureLoader.Unload( null, Data().TexCompany );
			Data().TexCompany = null;
			TextureLoader.Unload( null, Data().TexWhite );
			Data().TexWhite = null;
		}
	}
}
