/*
 * Keeps an ordered list of top-level nodes and runs their update and draw walks in the order they
 * were added. Adding a node detaches it from any parent node and restarts its animation.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;


namespace Hound.Graphics
{
    //レイヤー
    public class SpriteLayer
    {
        private List<SpriteNode> m_NodeList = new List<SpriteNode>();

        //コンストラクタ
        public SpriteLayer()
        {

        }

        //更新
        public void Update(GameTime gametimer)
        {
            // Each call walks a whole tree; a disabled node still refreshes its absolute values
            // but skips its children.
            foreach (SpriteNode node in m_NodeList)
            {
                node.internalUpdate(gametimer);
            }
        }

        //描画
        public void Draw(SpriteBatch sprite, GameTime gametimer)
        {
            foreach (SpriteNode node in m_NodeList)
            {
                node.internalDraw(sprite, gametimer);
            }
        }

        //ノードのセット
        public void AddNode(SpriteNode pNode)
        {
            // Only a parent node is cleared here; the layer does not check for duplicates, so a
            // node added twice is updated and drawn twice.
            if (pNode.GetParent() != null)
            {
                pNode.GetParent().RemoveNode(pNode);
            }
            // Reset sets play time to 0 and marks the node as playing.
            pNode.Reset();//state reset
            m_NodeList.Add(pNode);
        }

        public void RemoveNode(SpriteNode pNode)
        {
            // Returning right after Remove ends the loop before the enumerator advances, so
            // changing the list inside foreach does not throw. The node's parent fields are left
            // as they were.
            foreach (SpriteNode node in m_NodeList)
            {
                if (node == pNode)
                {
                    m_NodeList.Remove(node);
                    return;
                }
            }
        }

        public void RemoveAllNode()
        {
            m_NodeList.Clear();
        }
    }
}
