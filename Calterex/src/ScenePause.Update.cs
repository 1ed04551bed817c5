/*
 * Shows a translucent black overlay and, on its first update, opens a message dialog asking about
 * going back to the menu. Later updates poll that dialog until it reports an action, then close it
 * and store the choice in m_Touch. Initialize has to run before Update so the overlay and counters
 * exist. Once a choice is stored, Update does nothing more, and callers read the result through
 * IsTouchResume and IsTouchBack.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
    public partial class ScenePause : SceneBase
    {
        GL10 g = null;
        public ScenePause(GameBase game) : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            m_Cnt = 0;
            m_Touch = 0;

            m_SprBatch = new SpriteBatch();
            m_SprBlack = new SpriteFill();

            m_SprBlack.Reset(Data().TexBlack);
            m_SprBlack.Dest = new Rectangle(0.0f, 0.0f, Game().GetViewWidth(), Game().GetViewHeight());
            // Alpha 192 of 255 leaves the scene underneath partly visible through the black fill.
            m_SprBlack.Color.A(192);

            AddChild(m_SprBatch);
            m_SprBatch.Add(m_SprBlack);
        }

        public override void Destroy()
        {
            RemoveChild(m_SprBatch, true);
            m_SprBatch.Clear();
            m_SprBatch = null;
            m_SprBlack = null;
        }

        public override void Update(int elapsedtime)
        {
            // A stored choice freezes the scene, and only Initialize resets m_Touch to 0.
            if (m_Touch != 0) return;

            // m_Cnt makes the dialog open only once, on the first frame; later frames go straight
            // to polling.
            if (m_Cnt == 0)
            {
                Message().text = StringTable.GetString("BACKMENU");
                Message().mode = 2;
                SceneManager().CallScene(g,CalterexTypes.DIALOG_MESSAGE);
                m_Cnt = 1;
            }

            DialogMessage d = (DialogMessage)SceneManager().SubScene(CalterexTypes.DIALOG_MESSAGE);
            int evt = d.EvtAction();
            if (evt != 0)
            {
                SceneManager().ExitScene(g,CalterexTypes.DIALOG_MESSAGE);
                // Event 2 maps to back (m_Touch 2), and any other nonzero event maps to resume
                // (m_Touch 1).
                if (evt == 2)
                {
                    m_Touch = 2;
                }else{
                    m_Touch = 1;
                }
            }
        }
    }
}
