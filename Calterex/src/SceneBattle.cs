/*
 * Plays the animated result of one battle round between the player (own) and the opponent. The
 * board and both avatars slide in and two score gauges fill to the starting scores. The gauges
 * then grow by the added scores and settle on the end scores with win and lose animations. Update
 * drives m_State: 0 for the intro, 1 for the gauge sequence and 2 for finished, as IsEnd reports.
 * m_Timer sums elapsedtime in milliseconds and m_Cnt holds the sub-step; both return to 0 at each
 * change of m_State. Each frame CalcWakutinScale first resizes the avatars from the current gauge
 * widths.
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
	public class SceneBattle : SceneBase
	{
		private const float	BASESCALE = 1.25f;

		/// <summary>
		/// Score fields share units with scoremax, the value at which a gauge is full; round and
		/// result only decide whether CalcWakutinAnimation swaps in the win and lose frames.
		/// </summary>
		public class SceneBattleArgument
		{
			public SceneBattleArgument() {
			}
			public int		ownstone;
			public string	ownname;
			public int		ownstartscore;
			public int		ownaddscore;
			public int		ownendscore;
			public int		oppstone;
			public string	oppname;
			public int		oppstartscore;
			public int		oppaddscore;
			public int		oppendscore;
			public int		scoremax;
			public int		round;
			public int		result;
		}

		private SceneBattleArgument		m_Arg;

		private SpriteBatch				m_SprBatch;

		private SpriteObjEX				m_SprBoard;
		private SpriteObjEX				m_SprTaiketu;
		private SpriteObjEX				m_SprGauge1;
		private SpriteObjEX				m_SprGauge2;
		private SpriteObjEX				m_SprOwn;
		private SpriteObjEX				m_SprOpp;

		private ContainerWidget			m_UIBattle;
		private LabelUI					m_UIBtlNameOwn;
		private LabelUI					m_UIBtlNameOpp;

		private int						m_Anim = 0;
		/// <summary>
		/// Gauge values recorded when own plus opp first goes over scoremax; the tussle step starts
		/// the leading gauge from here.
		/// </summary>
		private int						m_OwnVal;
		private int						m_OppVal;

		private int						m_State;
		private int						m_Timer;
		private int						m_Cnt;

		private object g = null;
		public SceneBattleArgument Argument() {return m_Arg;}
		public bool IsEnd() {return (m_State == 2);}

		/////////////////////////////////////////////////////////////////////////
		//

		public SceneBattle(GameBase game): base(game) {
			m_Arg = new SceneBattleArgument();
		}

		/////////////////////////////////////////////////////////////////////////
		//

		public override void Initialize ()
		{
			InstanceBackGround(g);
			CloseLabo(g);
			
			m_SprBatch = new SpriteBatch();
			m_SprBoard = new SpriteObjEX();
			m_SprTaiketu = new SpriteObjEX();
			m_SprGauge1 = new SpriteObjEX();
			m_SprGauge2 = new SpriteObjEX();
			m_SprOwn = new SpriteObjEX();
			m_SprOpp = new SpriteObjEX();

			m_SprBoard.Reset(Data().SpdGmBGs1[3]);
			m_SprBoard.Position = new Vector2(320,510);
			m_SprBoard.Scale = new Vector2(BASESCALE,BASESCALE);
			m_SprTaiketu.Reset(Data().SpdGmBGs1[4]);
			m_SprTaiketu.Position = new Vector2(320,530);

			m_SprGauge1.Reset(Data().SpdGmBattle[1]);
			m_SprGauge1.Origin = new Vector2(0,0);
			m_SprGauge1.Position = new Vector2(54,454.5f);
			// Gauges start with zero X scale, i.e. empty; CalcGauge later sets X to BASESCALE
			// times the filled fraction.
			m_SprGauge1.Scale = new Vector2(0,BASESCALE);
			m_SprGauge1.Color.ARGB(255,229,81,92);
	
			m_SprGauge2.Reset(Data().SpdGmBattle[2]);
			// Origin X 426 anchors this gauge at x 586, so its width changes about that point,
			// while the own gauge grows from its left edge at x 54.
			m_SprGauge2.Origin = new Vector2(426,0);
			m_SprGauge2.Position = new Vector2(586,454.5f);
			m_SprGauge2.Scale = new Vector2(0,BASESCALE);
			m_SprGauge2.Color.ARGB(255,69,169,255);

			m_SprOwn.Reset(Data().LaboOwn.GetAvatarKabu());
			m_SprOwn.Origin = new Vector2(m_SprOwn.Origin.X,128);
			m_SprOwn.Position = new Vector2(100,420);
			m_SprOwn.Scale = new Vector2(BASESCALE,BASESCALE);

			m_SprOpp.Reset(Data().LaboOpp.GetAvatarKabu());
			m_SprOpp.Origin = new Vector2(m_SprOpp.Origin.X,128);
			m_SprOpp.Position = new Vector2(540,420);
			m_SprOpp.Scale = new Vector2(BASESCALE,BASESCALE);

			AddChild(m_SprBatch);
			m_SprBatch.Add(m_SprBoard);
			m_SprBatch.Add(m_SprGauge1);
			m_SprBatch.Add(m_SprGauge2);
			m_SprBatch.Add(m_SprTaiketu);
			m_SprBatch.Add(m_SprOwn);
			m_SprBatch.Add(m_SprOpp);

			m_State = 0;
			m_Timer = 0;
			m_Cnt = 0;
		}
		
		public override void Destroy ()
		{
			RemoveChild(m_SprBatch,true);
			m_SprBatch.Clear();
			m_SprBatch = null;
			m_SprBoard = null;
			m_SprGauge1 = null;
			m_SprGauge2 = null;
			m_SprOwn = null;
			m_SprOpp = null;

			// m_UIBattle exists only once state 0 has reached 700 ms, where UpdateAllin creates
			// it.
			Main().GetLayout().RemoveChild(m_UIBattle);
			m_UIBattle.Dispose();
			m_UIBattle = null;
			m_UIBtlNameOwn = null;
			m_UIBtlNameOpp = null;
		}

		/////////////////////////////////////////////////////////////////////////
		//

		public override void Update (int elapsedtime)
		{
			// Runs before the state step, so the shake factors applied in UpdateGauge last only
			// for this frame and are replaced on the next.
			CalcWakutinScale();

			switch (m_State)
			{
			case 0:  UpdateAllin(g,elapsedtime);	break;
			case 1:  UpdateGauge(g,elapsedtime);	break;
			}
		}
		
		private void CalcWakutinScale()
		{
			// Avatar scale is BASESCALE plus the gauge fraction: an empty gauge gives 1.25, a
			// half-full one 1.75 and a full one (Scale.X 1.25) 2.25.
			float size1 = m_SprGauge1.Scale.X/BASESCALE;
			m_SprOwn.Scale = new Vector2(BASESCALE+size1,BASESCALE+size1);

			float size2 = m_SprGauge2.Scale.X/BASESCALE;
			m_SprOpp.Scale = new Vector2(BASESCALE+size2,BASESCALE+size2);
		}

		private void CalcGauge(int own,int opp)
		{
			// Fraction of scoremax clamped to 0..1; e.g. scoremax 1000 and own 250 give 0.25, so
			// Scale.X becomes 0.3125. The opponent fraction is multiplied by 1.01 first, so opp
			// 500 gives 0.505.
			float m = m_Arg.scoremax;
			float ownscale = Clamp((own/m)*1f ,0,1);
			m_SprGauge1.Scale = new Vector2(BASESCALE*ownscale,m_SprGauge1.Scale.Y);
			float oppscale = Clamp((opp/m)*1.01f,0,1);
			m_SprGauge2.Scale = new Vector2(BASESCALE*oppscale,m_SprGauge1.Scale.Y);
		}

		private void CalcWakutinAnimation(int timer, int own, int opp)
		{
			// Win and lose frames play only from round 3 on or when result is non-zero, and equal
			// scores leave both textures unchanged.
			if (m_Arg.round>=3 || m_Arg.result!=0)
			{
				if (own>opp)
				{
					// Cycles three 128-pixel rows every 375 ms: timer 300 gives 300 % 375 = 300
					// and idx 2, so the source row starts at y 257.
					timer = timer % (125*3);
					int	idx = timer/125;

					if (!(idx<2)) { idx = 2; }
					if (idx<0) { idx = 0;}
					m_SprOwn.Texture = Data().LaboOwn.GetAvatarAnimeWin();
					m_SprOwn.Source = new Rectangle(0,1+128*idx,128,128);

					m_SprOpp.Texture = Data().LaboOpp.GetAvatarAnimeLose();
					m_SprOpp.Source = new Rectangle(0,1+128*idx,128,128);
				}
				else if (own<opp)
				{
					timer = timer % (125*3);
					int	idx = timer/125;

					if (!(idx<2)) { idx = 2; }
					if (idx<0) { idx = 0;}

					m_SprOwn.Texture = Data().LaboOwn.GetAvatarAnimeLose();
					m_SprOwn.Source = new Rectangle(0,1+128*idx,128,128);

					m_SprOpp.Texture = Data().LaboOpp.GetAvatarAnimeWin();
					m_SprOpp.Source = new Rectangle(0,1+128*idx,128,128);
				}
			}
		}
		private void CalcGaugeColor()
		{
		}

		/////////////////////////////////////////////////////////////////////////
		//

		private void UpdateAllin(object g,int elapsedtime)
		{
			// 初回
			if (m_Cnt==0)
			{
				// Set start position
				m_SprOwn.Position = new Vector2(100,420);
				m_SprOpp.Position = new Vector2(540,420);

				// ゲージ画像を初期化して非表示
				m_SprGauge1.Visible = false;
				// Gauges stay hidden during the 400 ms slide, until the count-up below shows them.
				m_SprGauge2.Visible = false;
				CalcGaugeColor();

				m_Timer = 0;
				m_Cnt = 1;
			}
			m_Timer += elapsedtime;

			// slide
			float a0 = Amount01(m_Timer,0,400);
			// a0 runs from 0 at 0 ms to 1 at 400 ms, moving the own avatar from x -400 to 100 and
			// the opponent from 1040 to 540, so they enter from opposite sides.
			float a1 = Lerp(a0,-400,100);
			float a2 = Lerp(a0,1040,540);
			m_SprOwn.Position = new Vector2(a1,m_SprOwn.Position.Y);
			m_SprOpp.Position = new Vector2(a2,m_SprOpp.Position.Y);

			// expansion
			m_SprBoard.Color.A(a0);
			// Alpha follows a0 while the board and the Taiketu sprite shrink from twice their size
			// to normal, e.g. board scale 2.5 down to 1.25.
			m_SprTaiketu.Color.A(a0);
			float sc = Lerp(a0,2,1);
			m_SprBoard.Scale = new Vector2(BASESCALE*sc,BASESCALE*sc);
			m_SprTaiketu.Scale = new Vector2(1*sc,1*sc);
			
			// スコア更新
			if (m_Timer>=400)
			{
				// Between 400 and 600 ms both gauges count from 0 up to their start scores, then
				// hold until 700 ms.
				float b0 = Amount01(m_Timer,400,600);
				float own = Lerp(b0,0,m_Arg.ownstartscore);
				float opp = Lerp(b0,0,m_Arg.oppstartscore);
				
				// ゲージを表示
				m_SprGauge1.Visible = true;
				m_SprGauge2.Visible = true;
				CalcGauge((int)own,(int)opp);
			}
			if (m_Timer>=700)
			{
				// At 700 ms the intro ends and state 1 begins with a zero timer and sub-step. The
				// name labels are created once here and removed by Destroy.
				m_State++;
				m_Timer = 0;
				m_Cnt = 0;

				// 新たにラベルを作成
				m_UIBattle = PSMUIView(Game().GetLayout());
				m_UIBtlNameOwn = PSMUITextView(m_UIBattle,LocalScreen.Rect(this,16,487,240,40));
				m_UIBtlNameOwn.Text  = m_Arg.ownname;
				m_UIBtlNameOwn.TextColor = new UIColor(0f,0f,0f,1f);
				m_UIBtlNameOwn.Font.Size = LocalScreen.FontSize(this,13);
				m_UIBtlNameOwn.HorizontalAlignment = HorizontalAlignment.Center;
				m_UIBtlNameOwn.VerticalAlignment = VerticalAlignment.Middle;
				m_UIBtlNameOpp = PSMUITextView(m_UIBattle,LocalScreen.Rect(this,384,487,240,40));
				m_UIBtlNameOpp.Text  = m_Arg.oppname;
				m_UIBtlNameOpp.TextColor = new UIColor(0f,0f,0f,1f);
				m_UIBtlNameOpp.Font.Size = LocalScreen.FontSize(this,13);
				m_UIBtlNameOpp.HorizontalAlignment = HorizontalAlignment.Center;
				m_UIBtlNameOpp.VerticalAlignment = VerticalAlignment.Middle;
			}
		}

		private void UpdateGauge(object g,int elapsedtime)
		{
			// 初回
			if (m_Cnt==0)
			{
				// m_Anim restarts the shake cycle each time the gauge state begins.
				m_Anim = 0;

				m_Cnt = 1;
			}

			float a0, own, opp;

			// [1-X] 数秒かけてゲージ演出
			if (m_Cnt==1)
			{
				// Over 3000 ms each gauge grows from its start score by its added score.
				a0 = Amount01(m_Timer,0,3000);
				own = m_Arg.ownstartscore + Lerp(a0,0,m_Arg.ownaddscore);
				opp = m_Arg.oppstartscore + Lerp(a0,0,m_Arg.oppaddscore);
				CalcGauge((int)own,(int)opp);

				// Over Max Value. 
				if (own+opp>m_Arg.scoremax)
				{
					// The sum passing scoremax means the bars have met, so the tussle step begins
					// with a fresh timer; the reset keeps the 3000 ms check below from firing in
					// the same frame.
					m_OwnVal = (int)own;
					m_OppVal = (int)opp;
					m_Cnt = 2;
					m_Timer = 0;
				}
				// Terminated
				if (m_Timer>=3000)
				{
					// Reached without overflow, m_Timer is not reset here, so the 5000 ms limit in
					// step 3 leaves about 2000 ms of ending.
					m_Cnt = 3;
				}
			}

			// [2-X] オーバー到達-結末まで
			if (m_Cnt==2)
			{
				a0 = Amount01(m_Timer,0,3000);

				// Jitter from -25 to 24 when Random returns a non-negative value, drawn again
				// every frame.
				int rnd = (Random() % 50) - 25;
				// Only the leading side is animated and the other gauge gets scoremax minus it, so
				// the two bars meet; a tie takes the opponent branch.
				if (m_Arg.ownendscore>m_Arg.oppendscore)
				{
					// The target is capped 50 below scoremax: scoremax 1000 and end score 980 give
					// 950, leaving the other gauge near 50.
					float ownend = Math.Min(m_Arg.ownendscore,m_Arg.scoremax-50);
					own = Lerp(a0,m_OwnVal,ownend) + rnd;
					CalcGauge((int)own,(int)(m_Arg.scoremax-own));
				}
				else
				{
					float oppend = Math.Min(m_Arg.oppendscore,m_Arg.scoremax-50);
					opp = Lerp(a0,m_OppVal,oppend) + rnd;
					CalcGauge((int)(m_Arg.scoremax-opp),(int)opp);
				}
				// Terminated
				if (m_Timer>=3000)
				{
					m_Cnt = 3;
				}
			}

			// [3-X] 結末演出
			if (m_Cnt==3)
			{
				// Gauges snap to the end scores, and m_Timer also paces the win and lose frame
				// cycle.
				CalcGauge(m_Arg.ownendscore,m_Arg.oppendscore);
				CalcWakutinAnimation(m_Timer,m_Arg.ownendscore,m_Arg.oppendscore);
				
				// Terminated
				if (m_Timer>=3000+2000)
				{
					// State 2 makes IsEnd true, and Update has no case for it, so nothing more
					// moves.
					m_State++;
					m_Timer = 0;
					m_Cnt = 0;
				}
				m_Timer += elapsedtime;
			}
			else
			{
				m_Timer += elapsedtime;

				// キャラ振り待ち
				m_Anim += 1;
				// Shake factors cycle per frame, not per millisecond: 1.0, 1.1, 0.8 and 0.9 times
				// the scale CalcWakutinScale set this frame.
				int a =  m_Anim % 4;
				if (a==0) {
					m_SprOwn.Scale = new Vector2(m_SprOwn.Scale.X*1.0f,m_SprOwn.Scale.Y*1.0f);
					m_SprOpp.Scale = new Vector2(m_SprOpp.Scale.X*1.0f,m_SprOpp.Scale.Y*1.0f);
				}
				else if (a==1) {
					m_SprOwn.Scale = new Vector2(m_SprOwn.Scale.X*1.1f,m_SprOwn.Scale.Y*1.1f);
					m_SprOpp.Scale = new Vector2(m_SprOpp.Scale.X*1.1f,m_SprOpp.Scale.Y*1.1f);
				}
				else if (a==2) {
					m_SprOwn.Scale = new Vector2(m_SprOwn.Scale.X*0.8f,m_SprOwn.Scale.Y*0.8f);
					m_SprOpp.Scale = new Vector2(m_SprOpp.Scale.X*0.8f,m_SprOpp.Scale.Y*0.8f);
				}
				else if (a==3) {
					m_SprOwn.Scale = new Vector2(m_SprOwn.Scale.X*0.9f,m_SprOwn.Scale.Y*0.9f);
					m_SprOpp.Scale = new Vector2(m_SprOpp.Scale.X*0.9f,m_SprOpp.Scale.Y*0.9f);
				}
			}
		}
	}
}
