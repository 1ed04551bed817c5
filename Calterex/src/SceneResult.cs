/*
 * Holds the result scene's sprites, the score values and the touch result. Callers pass the score
 * data through the setters and read the choice afterwards. m_Touch 1 means mode select and 2 means
 * retry, as set by the two buttons in StateEndlessTouch.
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
        private SpriteBatch m_SprBatch;
        private SpriteObjEX m_SprLabel;
        private SpriteObjEX m_SprLogo;
        private SpriteObjEX m_SprHighText;
        private SpriteButton m_SprText1;
        private SpriteButton m_SprText2;
        private bool m_IsHighScore;
        private SpriteObjEX[] m_SprHighScore;
        private int m_HighScore;
        private SpriteObjEX[] m_SprScore;
        private int m_Score;

        private int m_Touch;

        public bool IsTouchModeSelect()
        {
            return (m_Touch == 1);
        }

        public bool IsTouchRetry()
        {
            return (m_Touch == 2);
        }
        
        public bool IsTouchNext()
        {
            return (m_Touch == 3);
        }

        public void Score(int value)
        {
            m_Score = value;
        }

        public void HighScore(int value)
        {
            m_HighScore = value;
        }

        public void IsHighScore(bool value)
        {
            m_IsHighScore = value;
        }

        /// <summary>
        /// QuestIsHiscore writes the same flag as IsHighScore, so whichever is called last decides
        /// whether the high score is replaced and blinks.
        /// </summary>
        public void QuestIsHiscore(bool value)
        {
            m_IsHighScore = value;
        }

        private int m_State;
        private int m_Cnt;
    }
}
