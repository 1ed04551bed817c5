/*
 * Holds the fields shared by the ranking scene's partial class: sprites, the UI widget tree,
 * network results, and the m_State and m_Cnt pair that Update dispatches on. UISCRL_HEIGHT is both
 * each row's height and the spacing between rows.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
    public partial class SceneRanking : SceneBase
    {
        private ModCache m_Mods;
        private SpriteBatch m_SprBatch;
        private SpriteObjEX[] m_SprLogo;
        private SpriteButton[] m_SprButton;

        private SceneBase m_UIParent;
        private ContainerWidget m_UIScene;
        private ScrollPanel m_UIScrlPanel;
        private ContainerWidget m_UIScrlInner;
        private ImageButtonView[] m_UIUserInfo;

        private Ranker m_MyRank;
        private Ranker[] m_Rankers;
        private int m_Mode;
        private int m_Info;
        private int m_State;
        private int m_Cnt;

        private const int STATE_CONNECT = 0;
        private const int STATE_RANKING = 1;
        private const int STATE_ERROR = 2;

        private const int UISCRL_HEIGHT = 85;
    }
}
