/*
 * Draws one textured rectangle per node and hands its placement to the sprite batch. Update turns
 * the node's own fields, or a controller if one is set, plus the flip flags and an optional view
 * rectangle into m_Absolute. It then lets the base class apply the parent's transform and finally
 * derives a destination rectangle from the result. Draw reads only m_Absolute, so Update must run
 * in the same frame for current values. Parts registered with AddSpriteParts are switched in by
 * index, which replaces texture, source rectangle and origin together.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{
    //画像スプライトは、レンダリングを担当するのみで、
    //複雑なUIなどで利用する場合はジャブ感覚でFrameNodeを作ってどうぞ
    /*
     * 絵はぱっとみ重くないけど、実測値が大きい時は見直し、
     * パーツ全部を等配した方が軽い場合もあるよ
     * */
    //スプライトは、パーツをもってりゅ
    //参考はまずSpriteNode
    public class SpriteImageNode : SpriteNode
    {
        private GraphicsDevice m_pDevice;
        //----本体の実体パラメータ参照
        //コンストラクタで、graph デバイスが必要って、ライブラリが言うから
        private Texture2D m_pTexture;
        private CRectI32 m_SrcRect;
        /// <summary>
        /// Offset and size taken inside the source rectangle; when empty, the whole source
        /// rectangle is used.
        /// </summary>
        private CRectI32 m_ViewRect;//レンダリングするとき、Acsutaleで切れ目確認
        private bool m_FlipH;
        private bool m_FlipV;

        //---バックアップ
        private uint m_ActiveIndex;
        /// <summary>
        /// Parts chosen by index through SetSpriteParts, typically from a timeline's Parts command.
        /// </summary>
        private List<SpriteParts> m_Parts = new List<SpriteParts>();

        //コンストラクタ
        public SpriteImageNode(GraphicsDevice pGraphicsDevice)
        {
            m_pDevice = pGraphicsDevice;
            //参照宣言
            m_pTexture = null;

            m_FlipH = false;
            m_FlipV = false;
            m_ActiveIndex = 6000;
        }

        //複製(シリアライズシの代替リアル実行時複製のためのアレ)
        public override SpriteNode Clone()
        {
            // The base uses MemberwiseClone, so the clone refers to the same parts list and
            // texture as this node.
            SpriteNode ret = base.Clone();

            return ret;
        }
        //更新
        public override void Update(GameTime gametimer)
        {
            // Source rectangle and effects are set before the controller runs, so a timeline
            // Effect command replaces what the flip flags set here.
            m_Absolute.SourceRectangle = m_SrcRect;
            if (m_FlipV && m_FlipH)
            {
                m_Absolute.Effects = SpriteEffect.FlipVertically | SpriteEffect.FlipHorizontally;
            }
            else if (m_FlipH)
            {
                m_Absolute.Effects = SpriteEffect.FlipHorizontally;
            }
            else if (m_FlipV)
            {
                m_Absolute.Effects = SpriteEffect.FlipVertically;
            }
            else
            {
                m_Absolute.Effects = SpriteEffect.None;
            }

            if (m_pController != null)
            {
                //コントローラーがあるとき(割り込み型UIフレームなど）コントローラーを利用してスプライトをコントロールする
                m_pController.Update(this, gametimer, m_Absolute);
            }
            else
            {
                //ない場合は、手本のパラメータを直接利用してAbsoluteをコントロールする
                m_Absolute.Position = m_Position;
                m_Absolute.Scale = m_Scale;
                m_Absolute.Rotation = m_Angle;
                m_Absolute.LayerDepth = m_Priority;
                m_Absolute.Origin = m_Origin;
                m_Absolute.Color = m_Color;
            }

            // Example: a source at Left 10, Top 20, size 64x32 with a view of Left 8, Top 4, size
            // 100x10 gives Left 18, Top 24. Since 8 + 100 exceeds 64, the width is cut to 64 - 8 =
            // 56, while 4 + 10 fits in 32, so the height stays 10.
            if (!m_ViewRect.IsEmpty())
            {
                CRectI32 rect = new CRectI32();

                rect.Left = m_Absolute.SourceRectangle.Left + m_ViewRect.Left;
                rect.Top = m_Absolute.SourceRectangle.Top + m_ViewRect.Top;
                if (m_ViewRect.Left + m_ViewRect.Width > m_Absolute.SourceRectangle.Width)
                {
                    rect.Width = m_Absolute.SourceRectangle.Width - m_ViewRect.Left;
                }
                else
                {
                    rect.Width = m_ViewRect.Width;
                }

                if (m_ViewRect.Top + m_ViewRect.Height > m_Absolute.SourceRectangle.Height)
                {
                    rect.Height = m_Absolute.SourceRectangle.Height - m_ViewRect.Top;
                }
                else
                {
                    rect.Height = m_ViewRect.Height;
                }

                m_Absolute.SourceRectangle = rect;
            }

            // The base applies the parent's position, scale and rotation to m_Absolute, so the
            // destination rectangle below is built from inherited values.
            base.Update(gametimer);

            CRectI32 rectD = new CRectI32();
            if (!m_ViewRect.IsEmpty())
            {
                // The view offset shifts the drawn rectangle by the same amount it shifted into
                // the source, so the visible piece stays where it sat in the full image.
                rectD.Left = (int)m_Absolute.Position.X + m_ViewRect.Left;
                rectD.Top = (int)m_Absolute.Position.Y + m_ViewRect.Top;
            }
            else
            {
                rectD.Left = (int)m_Absolute.Position.X;
                rectD.Top = (int)m_Absolute.Position.Y;
            }
            // Example: a source width of 56 at absolute scale 2 gives 112; the int casts truncate
            // positions and sizes to whole pixels.
            rectD.Width = (int)(m_Absolute.SourceRectangle.Width * m_Absolute.Scale.X);
            rectD.Height = (int)(m_Absolute.SourceRectangle.Height * m_Absolute.Scale.Y);


            //もしもらっていれば
            m_Absolute.DestinationRectangle = rectD;
        }

        //描画コマンド
        public override void Draw(SpriteBatch sprite, GameTime gametimer)
        {

            //C# > C++ Convert Miss -> a + 256 に注意
            if (m_pTexture != null)
            {
                byte r = (byte)m_Absolute.Color.R;
                byte g = (byte)m_Absolute.Color.G;
                byte b = (byte)m_Absolute.Color.B;
                byte a = (byte)m_Absolute.Color.A;

                //半端な数に対応
                CRectI32 src = new CRectI32(
                    m_Absolute.SourceRectangle.Left,
                    m_Absolute.SourceRectangle.Top,
                    m_Absolute.SourceRectangle.Right,
                    m_Absolute.SourceRectangle.Bottom);

                // Dividing destination size by source size turns the rectangle from Update back
                // into a scale factor: 112 / 56 gives 2 again, slightly less when the width was
                // truncated.
                Vector2 scale = new Vector2(
                    (float)m_Absolute.DestinationRectangle.Width / (float)m_Absolute.SourceRectangle.Width,
                    (float)m_Absolute.DestinationRectangle.Height / (float)m_Absolute.SourceRectangle.Height);

                Vector2 origin = new Vector2(
                    m_Absolute.Origin.X,
                    m_Absolute.Origin.Y);

                //親子での反転をxorして求める
                SpriteEffect effect = m_Absolute.Effects;
                // Flips are combined by XOR with each ancestor's absolute effects up to the root.
                // A horizontal flip under a horizontally flipped parent draws unflipped.
                SpriteNode pNode = GetParent();
                while (pNode != null)
                {
                    effect ^= pNode.GetAbsoluteCommand().Effects;
                    pNode = pNode.GetParent();
                }

                Vector2 pos = new Vector2(
                    (float)m_Absolute.DestinationRectangle.Left,
                    (float)m_Absolute.DestinationRectangle.Top);

                // The color bytes come from the absolute command, so a timeline's alpha scaling is
                // already included.
                Color color = new Color((int)r, (int)g, (int)b, (int)a);

                // The depth argument passed below is 0, not m_Absolute.LayerDepth. Begin and End
                // are called once by SpriteManager.Draw around all layers, not here. Children are
                // drawn by internalDraw after this method returns.
                Sce.PlayStation.Core.Rectangle r2 = new Sce.PlayStation.Core.Rectangle(src.Left, src.Top, src.Width, src.Height);

                //Begin終了はより外で、連続呼び出しが大きらしいから・・効いてみるけど
                sprite.Draw(
                    m_pTexture,
                    pos,
                    r2,
                    color,
                    m_Absolute.Rotation,
                    origin,
                    scale,
                    effect,
                    0.0f
                    );
            }

            //スプライトなのでノード描画はない
            //子がいればその絶対メトリックを利用したコマンドを送る
            base.Draw(sprite, gametimer);
        }

        //セットパーツ
        public void AddSpriteParts(SpriteParts part)
        {
            m_Parts.Add(part);
        }
        public void SetSpriteParts(uint index)
        {
            m_ActiveIndex = index;

            // The index is not range-checked, so an index outside the parts list throws from the
            // list indexer. Texture, rectangle and origin are replaced together, so they always
            // come from one part.
            m_pTexture = m_Parts[(int)index].Texture;
            m_SrcRect = m_Parts[(int)index].Rectangle;
            m_Origin = m_Parts[(int)index].Origin;
        }
        public uint GetSpritePartsNum()
        {
            return (uint)m_Parts.Count;
        }
        public void ClearSpriteParts()
        {
            // Clearing does not undo the texture, rectangle or origin already taken from a part.
            m_Parts.Clear();
        }

        public void SetTexture(Texture2D pTexture)
        {
            // Setting a texture directly keeps the current source rectangle and origin.
            m_pTexture = pTexture;
        }
        public Texture2D GetTexture()
        {
            return m_pTexture;
        }

        //NamedFrame指定をし直すために
        public void SetSourceRectangle(CRectI32 rect)
        {
            // m_SrcRect is copied into the command at each Update, so a new rectangle shows from
            // the next update on.
            m_SrcRect = rect;
        }
        public CRectI32 GetSourceRectangle()
        {
            return m_SrcRect;
        }

        //NamedFrame指定をし直すために
        public void SetViewRectangle(CRectI32 rect)
        {
            m_ViewRect = rect;
        }
        public CRectI32 GetViewRectangle()
        {
            return m_ViewRect;
        }

        public void SetFlipH(bool value)
        {
            m_FlipH = value;
        }
        public bool GetFlipH()
        {
            return m_FlipH;
        }
        public void SetFlipV(bool value)
        {
            m_FlipV = value;
        }
        public bool GetFlipV()
        {
            return m_FlipV;
        }

        public void SetViewText()
        {
        }
    }
}
