/*
 * A scene subclass that keeps a root Scene reference and two sprite fields. The constructor only
 * stores the root and Initialize defers to the base class, while Update, Destroy and ResetBox do
 * nothing, so no sprite is created or drawn here.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
namespace Calterex
{
    // アイテムかなんかを表示するための枠
    public class WindowBox : SceneBase
    {
        Scene rootscene;
        SpriteUV m_SprWindow1 = null;
        SpriteUV m_SprWindow2 = null;
        public WindowBox(GameBase game, Scene root)
            : base(game)
        {
                rootscene = root;
        }

        public void ResetBox()
        {

        }


        public override void Initialize()
        {
                base.Initialize();
        }

        public override void Destroy()
        {
        }

        public override void Update(int elapsedtime)
        {
        }
}
}
