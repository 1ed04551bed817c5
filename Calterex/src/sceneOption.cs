/*
 * Runs the sound options screen. Two pairs of buttons set the BGM and sound-effect flags in the
 * save data, and a focus marker sits on the chosen button of each pair. Initialize first loads an
 * extra board texture through dataload, then builds every sprite into one batch and places the
 * markers from the saved flags. Destroy empties the batch and calls datarelease to free that
 * texture, so the two calls must stay paired. Update only polls buttons: each choice is saved at
 * once and passed to the sound system, and the back button returns to the news scene.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using SG = Sce.PlayStation.HighLevel.GameEngine2D;

namespace Calterex
{
	public class SceneOption : SceneBase
	{
		private SpriteBatch  m_SprBatch;
		private SpriteObjEX[] m_SprLogo;
		/// <summary>
		/// Slot 0 marks the BGM choice and slot 1 the sound-effect choice. Each marker is moved
		/// onto the position of the chosen button.
		/// </summary>
		private SpriteObjEX[] m_SprFocus;
		/// <summary>
		/// 0 is back, 1 and 2 set BGM on and off, and 3 and 4 set sound effects on and off.
		/// </summary>
		private SpriteButton[] m_SprButton;
		private int m_State;
		private int m_Cnt;

		private GL10 g = null;

		public SceneOption(GameBase game) : base(game)
		{
		}

		public override void Initialize()
		{
			// Must run before the sprites are built, because SpdBoard[7], used by m_SprLogo[2],
			// takes its texture from the one loaded here.
			dataload();
			
			InstanceBackGround(g);
			InstanceLabo(g);

			m_SprBatch = new SpriteBatch();
			m_SprLogo = new SpriteObjEX[7];
			m_SprFocus = new SpriteObjEX[2];
			m_SprButton = new SpriteButton[5];

			m_SprLogo[0] = new SpriteObjEX();
			m_SprLogo[0].Reset(Data().SpdLabel[1]);
			m_SprLogo[0].Position = new Vector2(320.0f,  50.0f);
			
			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset(Data().SpdFont[44]);
			m_SprLogo[1].Position = m_SprLogo[0].Position;
			
			m_SprLogo[2] = new SpriteObjEX();
			m_SprLogo[2].Reset(Data().SpdBoard[7]);
			m_SprLogo[2].Position = new Vector2(320.0f, 460.0f);
			
			m_SprLogo[3] = new SpriteObjEX();
			m_SprLogo[3].Reset(Data().SpdLabel[3]);
			m_SprLogo[3].Position = new Vector2(320.0f, 330.0f);
			
			m_SprLogo[4] = new SpriteObjEX();
			m_SprLogo[4].Reset(Data().SpdFont[88]);
			m_SprLogo[4].Position = m_SprLogo[3].Position;

			// back
			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset(Data().SpdButton[1]);
			m_SprButton[0].Position(new Vector2( 70.0f,  80.0f));
			m_SprButton[0].Reserve(new Vector2( 20.0f,  20.0f));

			m_SprButton[1] = new SpriteButton();
			m_SprButton[1].Reset(Data().SpdButton[2], Data().SpdFont[36]);
			m_SprButton[1].Position(new Vector2(210.0f, 470.0f));
			
			m_SprButton[2] = new SpriteButton();
			m_SprButton[2].Reset(Data().SpdButton[2], Data().SpdFont[37]);
			m_SprButton[2].Position(new Vector2(450.0f, 470.0f));
			
			m_SprButton[3] = new SpriteButton();
			m_SprButton[3].Reset(Data().SpdButton[2], Data().SpdFont[36]);
			m_SprButton[3].Position(new Vector2(210.0f, 600.0f));
			
			m_SprButton[4] = new SpriteButton();
			m_SprButton[4].Reset(Data().SpdButton[2], Data().SpdFont[37]);
			m_SprButton[4].Position(new Vector2(450.0f, 600.0f));
			
			m_SprFocus[0] = new SpriteObjEX();
			m_SprFocus[0].Reset(Data().SpdLabel[6]);
			// The origin is moved 95 units in X from the label's own origin. A marker placed at a
			// button's position is therefore drawn offset along X from that position.
			m_SprFocus[0].Origin = new Vector2(Data().SpdLabel[6].org.X+95.0f, Data().SpdLabel[6].org.Y);
			// A saved BGM flag of true picks button 1, and false picks button 2. The sound-effect
			// marker below does the same with buttons 3 and 4.
			m_SprFocus[0].Position = m_SprButton[SaveData().GetSoundBGM() ? 1 : 2].Position();
			
			m_SprFocus[1] = new SpriteObjEX();
			m_SprFocus[1].Reset(Data().SpdLabel[6]);
			m_SprFocus[1].Origin = new Vector2(Data().SpdLabel[6].org.X+95.0f, Data().SpdLabel[6].org.Y);
			m_SprFocus[1].Position = m_SprButton[SaveData().GetSoundSE() ? 3 : 4].Position();
			
			AddChild(m_SprBatch);
			m_SprBatch.Add(m_SprLogo);
			// Markers go into the batch after the logos and before the buttons.
			m_SprBatch.Add(m_SprFocus);
			m_SprBatch.Add(m_SprButton);

			m_State = 0;
			m_Cnt = 0;

			Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_menu, true);
		}
		
		public override void Destroy()
		{
			RemoveChild(m_SprBatch, true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprLogo = null;
			m_SprFocus = null;
			m_SprButton = null;
			
			datarelease();
		}
		
		public override void Update(int elapsedtime)
		{
			if (m_State == 0) {
				if (m_Cnt == 0) {
					m_Cnt = 1;
				}
				
				// ボタンチェック
				for (int i = 0; i < m_SprButton.Length; i++) {
					if (m_SprButton[i] == null) {
						continue;
					}
					m_SprButton[i].Update(this);
					
					// 解放
					if (m_SprButton[i].EvtRelease()) {
						// The back button leaves without saving, since the flags were already
						// saved when each was chosen.
						if (i == 0) {
							Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
							SceneManager().NextScene(CalterexTypes.SCENE_NEWS);
						} else if (i == 1) {
							SaveData().SetSoundBGM(true);
							m_SprFocus[0].Position = m_SprButton[1].Position();
						} else if (i == 2) {
							SaveData().SetSoundBGM(false);
							m_SprFocus[0].Position = m_SprButton[2].Position();
						} else if (i == 3) {
							SaveData().SetSoundSE(true);
							m_SprFocus[1].Position = m_SprButton[3].Position();
						} else if (i == 4) {
							SaveData().SetSoundSE(false);
							m_SprFocus[1].Position = m_SprButton[4].Position();
						}
						// All four option buttons share this tail. The new flags are written to
						// storage, both current flags are passed to SoundFlag, and only then does
						// the OK sound play.
						if (1 <= i && i <= 4) {
							SaveData().Save();
							Sound().SoundFlag(SaveData().GetSoundBGM(), SaveData().GetSoundSE());
							Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Loads board11.png through TextureLoader.LoadLocale into TexBoard[5] and binds it to
		/// SpdBoard[7].
		/// </summary>
		private void dataload()
		{
			Data().TexBoard[5] = TextureLoader.LoadLocale(null, Game(), "board11.png");
			
			Data().SpdBoard[7].tex = Data().TexBoard[5];
		}
		
		/// <summary>
		/// Undoes dataload: the texture is unloaded, TexBoard[5] is cleared, and that null is
		/// copied into SpdBoard[7].tex so the sprite data holds no reference to the freed texture.
		/// </summary>
		private void datarelease()
		{
			TextureLoader.Unload(null, Data().TexBoard[5]);
			Data().TexBoard[5] = null;
			
			Data().SpdBoard[7].tex = Data().TexBoard[5];
		}
	}
}
