/*
 * Top of the sprite system: owns one SpriteBatch and an ordered list of layers. Update walks every
 * layer so each node's m_Absolute is current. Draw then opens the batch once, lets each layer draw
 * in list order and closes it. Update should run before Draw in a frame, because drawing reads
 * only the values Update computed.
 */
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{
    public class SpriteManager
    {
        //パラメータ参照
        private GraphicsDevice m_pGraphicsDevice;
        private List<SpriteLayer> m_LayerList;
        private SpriteBatch m_pSpriteBatch;

        //コンストラクタ
        public SpriteManager(GraphicsDevice pGraphicsDevice)
        {
            //GraphicsDevice
            m_pGraphicsDevice = pGraphicsDevice;
            //レイヤーリスト
            m_LayerList = new List<SpriteLayer>();
            m_pSpriteBatch = new SpriteBatch(pGraphicsDevice);
        }

        //更新
        public void Update(GameTime gametimer)
        {
            // Layers update in list order; no layer reads another's results.
            foreach (SpriteLayer layer in m_LayerList)
            {
                layer.Update(gametimer);
            }
        }

        //描画
        public void Draw(GameTime gametimer)
        {
            // One Begin/End pair wraps all layers, so nodes do not call Begin or End themselves.
            m_pSpriteBatch.Begin();
            foreach (SpriteLayer layer in m_LayerList)
            {
                layer.Draw(m_pSpriteBatch,gametimer);
            }
            m_pSpriteBatch.End();
        }

        //レイヤーの追加
        public void AddLayer(SpriteLayer pLayer)
        {
            m_LayerList.Add(pLayer);
        }

        //レイヤーの吸い出し
        public void RemoveLayer(SpriteLayer pLayer)
        {
            // List.Remove drops only the first occurrence of a layer added more than once.
            m_LayerList.Remove(pLayer);
        }
        public void RemoveAllLayer()
        {
            m_LayerList.Clear();
        }

    }
}
