/*
 * Shows fixed logo sprites, one back button and a scroll panel filled with rule text from the mod
 * string tables. Update runs state 0 (UpdateInit) for one frame to build the UI and start a
 * coroutine. It then runs state 1 (UpdateMain), which advances that coroutine each frame and polls
 * the button. The coroutine adds one label per non-empty line while a busy indicator spins, then
 * stops the indicator. Releasing button 0 moves to the news scene, and Destroy removes the sprites
 * and UI tree and stops the coroutine.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Hound.Sequence;
using Sce.PlayStation.HighLevel.UI;
using System.Timers;
using LabelUI = Sce.PlayStation.HighLevel.UI.Label;
using Collections = System.Collections.Generic;
using IO = System.IO;
using Sound = Sce.PlayStation.Core.Audio.Sound;
using SoundPlayer = Sce.PlayStation.Core.Audio.SoundPlayer;
using Text = System.Text;
using Touch = Sce.PlayStation.Core.Input.Touch;
using TouchData = Sce.PlayStation.Core.Input.TouchData;
using Texture2D = Sce.PlayStation.Core.Graphics.Texture2D;
using Math = System.Math;
using Rectangle = Sce.PlayStation.Core.Rectangle;
using Timer = System.Timers.Timer;
using Zip = ICSharpCode.SharpZipLib.Zip;

namespace Calterex
{
	public class SceneCopylight : SceneBase
	{
		private SpriteBatch		m_SprBatch;
		private SpriteObjEX[]	m_SprLogo;
		private SpriteButton[]	m_SprButton;

		private ContainerWidget		m_UIScene;
		private ScrollPanel			m_UIScrlPanel;
		private ContainerWidget		m_UIScrlInner;
		private BusyIndicator		m_UIBusy;
		private Collections.List<LabelUI> m_UIInfomation;

		private CoroutineManager	m_Coroutine;

		private int				m_State;
		private int				m_Cnt;

		private object g = null;

		/////////////////////////////////////////////////////////////////////////
		//

		public SceneCopylight(GameBase game): base(game) {
		}

		public override void Initialize ()
		{
			InstanceBackGround(g);
			InstanceLabo(g);

			m_SprBatch = new SpriteBatch();
			m_SprLogo = new SpriteObjEX[5];
			m_SprButton = new SpriteButton[1];

			m_SprLogo[0] = new SpriteObjEX();
			m_SprLogo[0].Reset(Data().SpdLabel[1]);
			m_SprLogo[0].Position = new Vector2(320,50);

			m_SprLogo[1] = new SpriteObjEX();
			m_SprLogo[1].Reset(Data().SpdFont[44]);
			// Logo 1 sits on logo 0's position and logo 4 on logo 3's, so a font sprite is layered
			// over each label sprite.
			m_SprLogo[1].Position = m_SprLogo[0].Position;

			m_SprLogo[2] = new SpriteObjEX();
			m_SprLogo[2].Reset(Data().SpdBoard[6]);
			m_SprLogo[2].Position = new Vector2(320,480);

			m_SprLogo[3] = new SpriteObjEX();
			m_SprLogo[3].Reset(Data().SpdLabel[3]);
			m_SprLogo[3].Position = new Vector2(320,245);

			m_SprLogo[4] = new SpriteObjEX();
			m_SprLogo[4].Reset(Data().SpdFont[35]);
			m_SprLogo[4].Position = m_SprLogo[3].Position;

			m_SprButton[0] = new SpriteButton();
			m_SprButton[0].Reset(Data().SpdButton[1]);
			m_SprButton[0].Position(new Vector2(70,80));
			m_SprButton[0].Reserve(new Vector2(20,20));

			AddChild(m_SprBatch);

			m_SprBatch.Add(m_SprLogo);
			m_SprBatch.Add(m_SprButton);

			m_Coroutine = new CoroutineManager();

			m_State = 0;
			m_Cnt = 0;

			Sound().PlayBGM((int)CalterexTypes.Bgm.bgm_menu,true);
		}

		public override void Destroy ()
		{
			RemoveChild(m_SprBatch,true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprLogo = null;
			m_SprButton = null;

			Main().GetLayout().RemoveChild(m_UIScene);
			m_UIScene.Dispose();
			m_UIScene = null;
			m_UIScrlPanel = null;
			m_UIScrlInner = null;
			m_UIBusy = null;
			m_UIInfomation = null;
			
			m_Coroutine.StopAll();
			m_Coroutine = null;
		}

		public override void Update (int elapsedtime)
		{
			switch (m_State)
			{
			case 0:	UpdateInit(g,elapsedtime);	break;
			case 1:	UpdateMain(g,elapsedtime);	break;
			}
		}
		
		public void UpdateInit(object g,int elapsedtime)
		{
			if (m_Cnt==0)
			{
				// Setting 3 makes the next call take the branch below into state 1, so this build
				// runs once.
				m_Cnt = 3;

				m_UIScene = PSMUIView(Game().GetLayout());
				m_UIScrlPanel = PSMUIScrollView(
					m_UIScene,
					LocalScreen.Rect(this,50,330,540,380));
				
				Vector2 go = LocalScreen.Zero(this);
				Vector2 p = LocalScreen.Point(this,320,530);
				m_UIBusy = new BusyIndicator(true);
				m_UIBusy.SetSize(48.0f, 48.0f);
				// Placed at screen point (320, 530) less half the 48-unit size, with the same -90
				// degree rotation used for the text labels.
				m_UIBusy.Transform3D
					= Matrix4.Translation(p.X-24-go.X,m_UIScene.Height+(p.Y+24-go.Y),0.0f)
					* Matrix4.RotationZ(FMath.Radians(-90.0f));
				m_UIScene.AddChildLast(m_UIBusy);

				// Only started here; it advances when UpdateMain calls Run.
				m_Coroutine.StartCoroutine(_Load_Coroutine());
			}
			else if (m_Cnt==3)
			{
				m_State = 1;
				m_Cnt = 0;
			}
			else if (m_Cnt==4)
			{
				m_State = 1;
				m_Cnt = 0;
			}
		}

		private System.Collections.IEnumerator _Load_Coroutine()
		{
			// Uses entry 1 of the rule string table; a missing key throws from inside the
			// coroutine when it is advanced.
			string str = Data().Mods.LoadString(Game(),Server.STRINGS_RULE)[1];
			// Splits on CR LF; empty entries, such as those between two consecutive breaks, add
			// only a margin of space.
			string[] strs = str.Split(new string[]{"\r\n"},StringSplitOptions.None);
			float fontsize = LocalScreen.FontSize(this,21);

			int y = 0;
			m_UIScrlInner = PSMUIView(m_UIScrlPanel,
				LocalScreen.Rect(this,0,0,540,3048));

			m_UIInfomation = new Collections.List<LabelUI>(strs.Length);
			for (int i=0;i<strs.Length;i++)
			{
				int margin = (int)(24*LocalScreen.MinScale(this));
				
				if (string.IsNullOrEmpty(strs[i]))
				{
					y+=margin;
					continue;
				}

				LabelUI label = PSMUITextView(m_UIScrlInner,
					LocalScreen.Rect(this,0,y,540,1000));
				label.Text  = strs[i];
				label.TextColor = new UIColor(0f,0f,0f,1f);
				label.Font.Size = (int)fontsize;
				label.HorizontalAlignment = HorizontalAlignment.Left;
				label.VerticalAlignment = VerticalAlignment.Top;
					m_UIInfomation.Add(label);

				Vector2 p = LocalScreen.Zero(this);
				// The label starts 1000 tall and shrinks to its text height, so the offset below
				// advances by the real text size.
				label.Height = label.TextHeight;
				label.Transform3D
					= Matrix4.Translation(y,m_UIScrlInner.Height+(p.Y-p.Y),0.0f)
					* Matrix4.RotationZ(FMath.Radians(-90.0f));
				y += (int)(label.TextHeight + margin);
				// Panel and inner widths follow y, so the scrollable extent grows with each added
				// line.
				m_UIScrlPanel.PanelWidth = m_UIScrlInner.Width = y;

				// Pauses after each non-empty line, so labels appear one per Run call.
				yield return 3;
			}
			m_UIScrlInner.Visible = true;
			m_UIBusy.Stop();
			yield return 0;
		}

		public void UpdateMain(object g,int elapsedtime)
		{
			// The coroutine advances only from here, once per frame in state 1.
			m_Coroutine.Run();

			if (m_Cnt==0)
			{
				m_Cnt = 1;
			}

			for (int i=0;i<m_SprButton.Length;i++)
			{
				if (m_SprButton[i]==null) {
					continue;
				}
				m_SprButton[i].Update(this);

				if (m_SprButton[i].EvtRelease())
				{
					// Button index 0 is the only one handled.
					if (i == 0)
					{
						// Cancel
						Sound().PlaySE((int)CalterexTypes.Se.se_button_ok);
						SceneManager().NextScene(CalterexTypes.SCENE_NEWS);
					}
				}
			}
		}
	}
}
