/*
 * Shows one stored child tree at a time, so a picture is built from whole sprite trees rather than
 * from one texture. Frames are kept in a private list apart from the child list. SetSpriteFrame
 * empties the children and makes the chosen frame the only child, and the inherited update and
 * draw walks then process it. A timeline's Parts command calls SetSpriteFrame to switch frames.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{
    //スプライトを画像とみなさず、スプライトの集合で絵を表示するコンテナ
    /*
     * 
     * ※一部パラメータ継承時に親の影響を受けません、絶対値です、-> !注意!
     * 
     * */
    public class SpriteFrameNode : SpriteNode
    {
        //コンストラクタはベース参照

        private List<SpriteNode> m_Frames = new List<SpriteNode>();

        //複製(シリアライズシの代替リアル実行時複製のためのアレ)
        public override SpriteNode Clone()
        {
            SpriteFrameNode ret = (SpriteFrameNode)base.Clone();
            if (ret != null)
            {
                // The base clone already holds a copy of the current child, so the clone's visible
                // child is a separate object from the entries of its own frame list until
                // SetSpriteFrame is called again.
                ret.m_Frames = new List<SpriteNode>();
                //orign node copy to list node.
                foreach (SpriteNode node in m_Frames)
                {
                    SpriteNode work = node.Clone();
                    if (work != null)
                    {
                        ret.AddSpriteFrame(work);
                    }
                }
            }
            return ret;
        }

        //更新
        public override void Update(GameTime gametimer)
        {
            base.Update(gametimer);
        }

        //描画コマンド・・・？ラムダ式の利用を...?キモいので却下
        public override void Draw(SpriteBatch sprite, GameTime gametimer)
        {
            base.Draw(sprite, gametimer);
        }

        //スプライトのセット
        public void AddSpriteFrame(SpriteNode frame)
        {
            m_Frames.Add(frame);
        }
        public void SetSpriteFrame(uint index)
        {
            // Every child is detached first, including any not added as a frame. An index at or
            // past the frame count leaves the node with no children, so nothing under it draws.
            RemoveAllNode();
            if (m_Frames.Count > index)
            {
                // AddNode resets the frame, so switching to it restarts its play time from 0.
                AddNode(m_Frames[(int)index]);
            }
        }
        public uint GetSpriteFrameNum()
        {
            return (uint)m_Frames.Count;
        }
        public void ClearSpriteFrames()
        {
            m_Frames.Clear();
        }



    }
}
