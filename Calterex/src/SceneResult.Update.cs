/*
 * Shows the end-of-run score screen in three states. The first sets up the label and digit
 * sprites. The second is a 30-frame count that builds the score digits at frame 0 and the high
 * score at frame 20. The third blinks a new high score and, from frame 20, polls two buttons whose
 * release sets m_Touch. Initialize resets the score fields, so values given through the setters
 * before Initialize are lost.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
    public partial class SceneResult : SceneBase
    {
        GL10 g = null;
        public SceneResult(GameBase game) : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // The high score defaults to 1000 until HighScore supplies a value.
            m_HighScore = 1000;
            m_IsHighScore = false;
            m_Score = 0;
            m_Touch = 0;

            m_State = 0;
            m_Cnt = 0;
            
            m_SprBatch = new SpriteBatch();
            m_SprLabel = new SpriteObjEX();
            m_SprLogo = new SpriteObjEX();
            m_SprHighText = new SpriteObjEX();
            m_SprText1 = new SpriteButton();
            m_SprText2 = new SpriteButton();
            // Each number gets seven digit sprites, and BuildScoreSpriteCENTER is passed the same
            // count of 7.
            m_SprHighScore = new SpriteObjEX[7];
            m_SprScore = new SpriteObjEX[7];

            for (int i = 0; i< 7; i++)
            {
                m_SprScore[i] = new SpriteObjEX();
            }
            for (int i = 0; i< 7; i++)
            {
                m_SprHighScore[i] = new SpriteObjEX();
            }
            // Both buttons start hidden. StateEndlessTouch accepts a release only while Visible()
            // reports true.
            m_SprText1.Reset();
            m_SprText1.Visible(false);
            m_SprText2.Reset();
            m_SprText2.Visible(false);

            AddChild(m_SprBatch);
            m_SprBatch.Add(m_SprLabel);
            m_SprBatch.Add(m_SprLogo);
            m_SprBatch.Add(m_SprText1);
            m_SprBatch.Add(m_SprText2);
            m_SprBatch.Add(m_SprHighScore);
            m_SprBatch.Add(m_SprHighText);
            m_SprBatch.Add(m_SprScore);
        }

        public override void Destroy()
        {
            RemoveChild(m_SprBatch, true);
            m_SprBatch.Clear();
            m_SprBatch = null;
            m_SprLabel = null;
            m_SprLogo = null;
            m_SprText1 = null;
            m_SprText2 = null;
            m_SprHighScore = null;
            m_SprHighText = null;
            m_SprScore = null;
        }

        public override void Update(int elapsedtime)
        {
            UpdateEndless(elapsedtime);
        }

        public void UpdateEndless(int elapsedtime)
        {
            switch (m_State)
            {
                // State 0 runs setup and then the first count step in the same frame, so the score
                // digits are built on the very first update. Setup moves m_State to 1.
                case 0:
                    StateEndlessStartup(g,elapsedtime);
                    StateEndlessCount(g,elapsedtime);
                    break;
                case 1:
                    StateEndlessCount(g,elapsedtime);
                    break;
                case 2:
                    StateEndlessTouch(g,elapsedtime);
                    break;
            }
        }

        private void StateEndlessStartup(GL10 g, int elapsedtime)
        {
            m_SprLabel.Reset(Data().SpdFont[68]);
            m_SprLabel.Position = new Vector2(320.0f,240.0f);
            m_SprLogo.Reset(Data().SpdFont[73]);
            m_SprLogo.Position = new Vector2(320.0f,320.0f);

            for (int i = 0; i< 7; i++)
            {
                m_SprScore[i].Reset(Data().SpdNums2[0]);
                m_SprScore[i].Visible = false;
            }
            m_SprHighText.Reset(Data().SpdFont[74]);
            m_SprHighText.Position = new Vector2(320.0f,475.0f);
            for (int i = 0; i< 7; i++)
            {
                m_SprHighScore[i].Reset(Data().SpdNums2[0]);
                m_SprHighScore[i].Visible = false;
            }
            m_State++;
            m_Cnt = 0;
        }

        private void StateEndlessCount(GL10 g, int elapsedtime)
        {
            if (m_Cnt == 0)
            {
                BuildScoreSpriteCENTER(180,360, m_SprScore, 7, m_Score, Data().SpdNums2,0,1.0f);
            }
            // At count 20 a new high score replaces the stored one. With Score 1500 and
            // IsHighScore true, the high-score row shows 1500.
            if (m_Cnt == 20)
            {
                if (m_IsHighScore) {
                    m_HighScore = m_Score;
                }
                BuildScoreSpriteCENTER(180,520, m_SprHighScore, 7, m_HighScore, Data().SpdNums2,0,1.0f);
            }
            m_Cnt ++;
            // After 30 calls (counts 0 to 29) the state moves on to touch, with m_Cnt reset to 0.
            if (m_Cnt >= 30)
            {
                m_State++;
                m_Cnt = 0;
            }
        }

        private void StateEndlessTouch(GL10 g, int elapsedtime)
        {
            m_Cnt ++;
            if (m_IsHighScore)
            {
                // Every 12 frames the high-score digits flip between alpha 0 and 255, based on
                // digit 0. Any alpha other than 255 becomes 255.
                if (m_Cnt % 12 == 0)
                {
                    int alpha = (m_SprHighScore[0].Color.A()==255)?0:255;
                    for ( int i = 0; i < 7; i++ )
                    {
                        m_SprHighScore[i].Color.A(alpha);
                    }
                }
            }
            // The buttons get their graphics at frame 20 and are polled on every frame from then
            // on.
            if (m_Cnt == 20)
            {
                m_SprText1.Reset(Data().SpdButton[2],Data().SpdFont[71]);
                m_SprText1.Position(new Vector2(125.0f,710.0f));
                m_SprText2.Reset(Data().SpdButton[2],Data().SpdFont[72]);
                m_SprText2.Position(new Vector2(500.0f,710.0f));
            }
            if (m_Cnt >= 20)
            {
                m_SprText1.Update(this);
                m_SprText2.Update(this);
                if ((m_SprText1.Visible())&&(m_SprText1.EvtRelease()))
                {
                    m_Touch = 1;
                }
                // Button 2 is checked after button 1, so if both are released in one frame,
                // m_Touch ends at 2.
                if ((m_SprText2.Visible())&&(m_SprText2.EvtRelease()))
                {
                    m_Touch = 2;
                }
            }
        }
    }
}
