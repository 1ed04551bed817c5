/*
 * Holds the pause scene's sprites, its dialog step flag and the player's choice, which
 * IsTouchResume and IsTouchBack report as m_Touch 1 and 2.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
    public partial class ScenePause : SceneBase
    {
        private SpriteBatch m_SprBatch;
        private SpriteFill m_SprBlack;

        private int m_Cnt;
        private int m_Touch;

        public bool IsTouchResume()
        {
            return (m_Touch == 1);
        }

        public bool IsTouchBack()
        {
            return (m_Touch == 2);
        }
    }
}
