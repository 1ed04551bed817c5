/*
 * Draws a lab sprite plus three icon-and-digits groups (kabu, eiyou, coin) through one
 * SpriteBatch. Initialize creates every sprite and fills them through Refresh before adding them
 * to the batch and the scene, so Refresh and Show work only after Initialize. Refresh shows the
 * player's own lab from saved data, and Show replaces it with another lab built from the given
 * icon and avatar values, clearing the three groups. Update animates only the lab sprite.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Calterex
{
	public class SceneLabo : SceneBase
	{
		SpriteBatch m_SprBatch;
		MyLabo m_SprLabo;
		SpriteObjEX m_SprKabu;
		/// <summary>
		/// Digit sprites for each counter; their lengths (2, 2, 3) match the digit counts
		/// RefreshValue passes to BuildScoreSpriteLEFT.
		/// </summary>
		SpriteObjEX[] m_SprKabuCount;
		SpriteObjEX m_SprCoin;
		SpriteObjEX[] m_SprCoinCount;
		SpriteObjEX m_SprEiyou;
		SpriteObjEX[] m_SprEiyouCount;
		/// <summary>
		/// Never assigned here, so null is passed through to the lab sprite.
		/// </summary>
		System.Object g = null;

		#region Constructor, Initialize, Destroy
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SceneLabo(GameBase game) : base(game ,-1)
		{
		}

		/// <summary>
		/// シーンの初期化を行います
		/// </summary>
		public override void Initialize()
		{
			m_SprBatch = new SpriteBatch();

			m_SprLabo = new MyLabo();
			m_SprKabu = new SpriteObjEX();
			m_SprKabuCount = new SpriteObjEX[2];
			m_SprEiyou = new SpriteObjEX();
			m_SprEiyouCount = new SpriteObjEX[2];
			m_SprCoin = new SpriteObjEX();
			m_SprCoinCount = new SpriteObjEX[3];

			// Every array element must exist before Refresh resets it.
			for (int i = 0; i < m_SprKabuCount.Length; i++)
			{
				m_SprKabuCount[i] = new SpriteObjEX();
			}

			for (int i = 0; i < m_SprEiyouCount.Length; i++)
			{
				m_SprEiyouCount[i] = new SpriteObjEX();
			}

			for (int i = 0; i < m_SprCoinCount.Length; i++)
			{
				m_SprCoinCount[i] = new SpriteObjEX();
			}


			// Filled before being added, so the first drawn frame already shows the current
			// values.
			Refresh(g);

			base.AddChild(m_SprBatch);
			m_SprBatch.Add(m_SprLabo);
			m_SprBatch.Add(m_SprKabu);
			m_SprBatch.Add(m_SprKabuCount);
			m_SprBatch.Add(m_SprEiyou);
			m_SprBatch.Add(m_SprEiyouCount);
			m_SprBatch.Add(m_SprCoin);
			m_SprBatch.Add(m_SprCoinCount);
		}

		/// <summary>
		/// シーンの終了処理を行います
		/// </summary>
		public override void Destroy()
		{
			base.RemoveChild(m_SprBatch, true);
			m_SprBatch.Clear();
			m_SprBatch = null;

			m_SprLabo=null;
			m_SprKabu = null;
			m_SprKabuCount = null;
			m_SprEiyou = null;
			m_SprEiyouCount = null;
			m_SprCoin = null;
			m_SprCoinCount = null;

		}

		public override void Update(int elapsedtime)
		{
			// The counters change only when RefreshValue or Show is called.
			m_SprLabo.Update(g, elapsedtime);
		}

		#endregion

		#region メソッド

		public void Refresh(System.Object g)
		{
			m_SprLabo.Reset(g, Game(), Data(), Data().LaboOwn,SaveData().GetIcon(),SaveData().GetAvatar1(), SaveData().GetAvatar2(), SaveData().GetAvatar3(),true);
			m_SprLabo.Position(new Vector2(320, 880));

			m_SprKabu.Reset(Data().SpdGmLbKabu);
			m_SprKabu.Position = new Vector2(30,935);
			for (int i = 0; i < m_SprKabuCount.Length; i++)
			{
				m_SprKabuCount[i].Reset();
			}

			m_SprEiyou.Reset(Data().SpdGmLbEiyou);
			m_SprEiyou.Position = new Vector2(145, 935);
			for (int i = 0; i < m_SprEiyouCount.Length; i++)
			{
				m_SprEiyouCount[i].Reset();
			}

			m_SprCoin.Reset(Data().SpdGmLbCoin);
			m_SprCoin.Position = new Vector2(260, 935);
			for (int i = 0; i < m_SprCoinCount.Length; i++)
			{
				m_SprCoinCount[i].Reset();
			}

			RefreshValue();
		}

		public void RefreshValue()
		{
			// Digits start 40 pixels right of their icon at y 920, for example kabu at 30+40=70
			// and coin at 260+40=300.
			this.BuildScoreSpriteLEFT((int)(m_SprKabu.Position.X+40), 920, m_SprKabuCount, 2, SaveData().GetContinueKabu(), Data().SpdNums4, 0, 1f);
			this.BuildScoreSpriteLEFT((int)(m_SprEiyou.Position.X + 40), 920, m_SprEiyouCount, 2, SaveData().GetBattleStock(), Data().SpdNums4, 0, 1f);

			int coin = SaveData().GetCoin();
			// Coin values of 999 or more show as 999, the most three digits hold.
			if (!(999 >coin))
				coin = 999;
			this.BuildScoreSpriteLEFT((int)(m_SprCoin.Position.X + 40), 920, m_SprCoinCount, 3, coin, Data().SpdNums4, 0, 1f);

		}

		/// <summary>
		/// Uses Data().LaboOpp instead of LaboOwn and resets every icon and digit with no source
		/// and without RefreshValue, so no counts appear; Refresh brings back the player's own
		/// view.
		/// </summary>
		public void Show(GL10 g, int icon, int avatar1, int avatar2, int avatar3)
		{
			m_SprLabo.Reset(g, Game(), Data(), Data().LaboOpp,icon,avatar1, avatar2, avatar3,true);
			m_SprLabo.Position(new Vector2(320, 880));

			m_SprKabu.Reset();
			for (int i = 0; i < m_SprKabuCount.Length; i++)
			{
				m_SprKabuCount[i].Reset();
			}

			m_SprEiyou.Reset();
			for (int i = 0; i < m_SprEiyouCount.Length; i++)
			{
				m_SprEiyouCount[i].Reset();
			}

			m_SprCoin.Reset();
			for (int i = 0; i < m_SprCoinCount.Length; i++)
			{
				m_SprCoinCount[i].Reset();
			}

		}
		#endregion
	}
}
