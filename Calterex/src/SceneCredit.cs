/*
 * Shows a credits screen in which two tall credit images scroll upward between two wallpaper
 * strips, under a title and a back button. Initialize calls dataload first, because the credit
 * sprites read the SpriteData that dataload stores in Data(), and only then builds the sprites
 * into one SpriteBatch and starts the menu BGM. Update polls the button, which moves to SCENE_NEWS
 * when released, and scrolls the credits while nothing touches the screen. Destroy removes and
 * clears the batch before datarelease unloads the textures that its sprites used.
 */
namespace Calterex
{
	public class SceneCredit : SceneBase
	{
		private SpriteBatch m_SprBatch;
		private SpriteObjEX[] m_SprLogo;
		private SpriteButton[] m_SprButton;
		private SpriteObjEX[] m_SprCredit;
		private SpriteObjEX[] m_SprMask;
		/// <summary>
		/// Total scroll offset applied to the credit sprites: it starts at 0, only decreases, and
		/// stops at -3250.
		/// </summary>
		private int m_Move;

		private object g;
		public SceneCredit(GameBase game) : base(game)
		{
			g = null;
		}

		public override void Initialize()
		{
			base.Initialize();

			// Must come before the sprite setup, since m_SprCredit reads Data().SpdCredit, which
			// only this call creates.
			dataload();

			//UI
			InstanceBackGround(g);
			ResetLabo(g);

			m_SprBatch = new SpriteBatch();
			m_SprLogo = new SpriteObjEX[4];
			m_SprButton = new SpriteButton[1];
			m_SprCredit = new SpriteObjEX[2];
			m_SprMask = new SpriteObjEX[2];

			m_SprLogo[0] = new SpriteObjEX();
			m_SprLogo[0].Reset(Data().SpdLabel[1]);
			m_SprLogo[0].Position = new Sce.PlayStation.Core.Vector2(320, 50);
			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset(Data().SpdFont[44]);
			m_SprLogo[1].Position = m_SprLogo[0].Position;
			m_SprLogo[2] = new SpriteObjEX();
			m_SprLogo[2].Reset(Data().SpdLabel[3]);
			m_SprLogo[2].Position = new Sce.PlayStation.Core.Vector2(320, 160);
			m_SprLogo[3] = new SpriteObjEX();
			m_SprLogo[3].Reset(Data().SpdFont[89]);
			m_SprLogo[3].Position = m_SprLogo[2].Position;
			
			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset(Data().SpdButton[1]);
			m_SprButton[0].Position(new Sce.PlayStation.Core.Vector2(70, 80));
			m_SprButton[0].Reserve(new Sce.PlayStation.Core.Vector2(20, 20));

			m_SprCredit[0] = new SpriteObjEX();
			m_SprCredit[0].Reset(Data().SpdCredit[0]);
			m_SprCredit[0].Position = new Sce.PlayStation.Core.Vector2(320, 960);
			m_SprCredit[0].Scale = new Sce.PlayStation.Core.Vector2(1.875f, 1.875f);
			m_SprCredit[1] = new SpriteObjEX();
			m_SprCredit[1].Reset(Data().SpdCredit[1]);
			// Places the second image directly below the first: its Y is the first's Y plus the
			// scaled texture height, so a texture 820 high gives 960 + 820 × 1.875 = 2497.5.
			m_SprCredit[1].Position = new Sce.PlayStation.Core.Vector2(320, m_SprCredit[0].Position.Y + m_SprCredit[0].Texture.Height * m_SprCredit[0].Scale.Y);
			m_SprCredit[1].Scale = m_SprCredit[0].Scale;
			
			// With a top-left origin and scale 2, the 320×105 source covers screen Y 0 to 210, and
			// the strip below, at Y 765 with 98 source rows, covers 765 to 961.
			m_SprMask[0] = new SpriteObjEX();
			m_SprMask[0].Reset(Data().TexWallpaper);
			m_SprMask[0].Origin = new Sce.PlayStation.Core.Vector2(0, 0);
			m_SprMask[0].Position = new Sce.PlayStation.Core.Vector2(0, 0);
			m_SprMask[0].Scale = new Sce.PlayStation.Core.Vector2(2, 2);
			m_SprMask[0].Source =  new Sce.PlayStation.Core.Rectangle(0, 0, 320, 105);
			m_SprMask[1] = new SpriteObjEX();
			m_SprMask[1].Reset(Data().TexWallpaper);
			m_SprMask[1].Origin = new Sce.PlayStation.Core.Vector2(0, 0);
			m_SprMask[1].Position = new Sce.PlayStation.Core.Vector2(0, 765);
			m_SprMask[1].Scale = new Sce.PlayStation.Core.Vector2(2, 2);
			m_SprMask[1].Source =  new Sce.PlayStation.Core.Rectangle(0, 382, 320, 98);

			// Sprites are added in the order credits, masks, logos, button.
			AddChild(m_SprBatch);
			m_SprBatch.Add(m_SprCredit);
			m_SprBatch.Add(m_SprMask);
			m_SprBatch.Add(m_SprLogo);
			m_SprBatch.Add(m_SprButton);

			m_Move = 0;

			Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_menu, true);
		}

		public override void Destroy()
		{
			// The batch leaves the scene before it is cleared, and textures are unloaded only
			// after that, in datarelease.
			RemoveChild(m_SprBatch, true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprLogo = null;
			m_SprButton = null;
			m_SprCredit = null;

			datarelease();
		}

		public override void Update(int elapsedtime)
		{
			for (int i=0; i < m_SprButton.Length; i++)
			{
				if (m_SprButton[i] == null)
					continue;
				m_SprButton[i].Update(this);

				// Only button 0 exists; its release plays the OK sound and moves to the news
				// scene.
				if (m_SprButton[i].EvtRelease())
				{
					if (i == 0)
					{
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						SceneManager().NextScene(CalterexTypes.SCENE_NEWS);
					}
				}
			}

			// Scrolling pauses while the screen is touched. Starting from 0 it moves 4 per update,
			// so the 813th update is clamped: -3248 - 4 gives -3252, Max returns -3250, and the
			// step is only -2.
			if (IsTouchFree())
			{
				int bef = m_Move;
				m_Move = System.Math.Max(m_Move - 4, -3250);
				// add is the step after clamping, so once m_Move sits at -3250 it is 0 and the
				// sprites stay put.
				int add = m_Move - bef;
				m_SprCredit[0].Position = new Sce.PlayStation.Core.Vector2(m_SprCredit[0].Position.X, m_SprCredit[0].Position.Y + add);
				m_SprCredit[1].Position = new Sce.PlayStation.Core.Vector2(m_SprCredit[1].Position.X, m_SprCredit[1].Position.Y + add);
			}
		}

		/// <summary>
		/// Loads the two credit textures and wraps each in a SpriteData; index 0 and index 1 of the
		/// two arrays pair up.
		/// </summary>
		private void dataload()
		{
			Data().TexCredit = new Sce.PlayStation.Core.Graphics.Texture2D[2];
			Data().TexCredit[0] = TextureLoader.Load(null, Game(), "hzob0091.png");
			Data().TexCredit[1] = TextureLoader.Load(null, Game(), "hzob0092.png");

			Data().SpdCredit = new SpriteData[2];
			Data().SpdCredit[0] = new SpriteData(Data().TexCredit[0],   0, 0, 189, 820, 94, 0);
			Data().SpdCredit[1] = new SpriteData(Data().TexCredit[1],   0, 0, 320, 820, 160, 0);
		}

		/// <summary>
		/// Unloads both textures and drops the arrays, so Data().SpdCredit is null until dataload
		/// runs again.
		/// </summary>
		private void datarelease()
		{
			TextureLoader.Unload(null, Data().TexCredit[0]);
			TextureLoader.Unload(null, Data().TexCredit[1]);

			Data().TexCredit = null;
			Data().SpdCredit = null;
		}
	}
}
