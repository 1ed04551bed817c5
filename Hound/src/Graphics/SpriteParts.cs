/*
 * Holds one drawable piece for an image node, namely a texture, source rectangle and origin, which
 * SpriteImageNode.SetSpriteParts copies into the node.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Hound.Graphics
{
    public class SpriteParts
    {
        public Texture2D Texture;
        public CRectI32 Rectangle;
        public Vector2 Origin;

        //コンストラクタ
        public SpriteParts()
        {
            // Rectangle and Origin keep their default values.
            Texture = null;
        }

        //コンストラクタ
        public SpriteParts(Texture2D pTex)
        {
            Set(pTex);
        }
        //既存のリストもたらデータを参考すれば・・
        public SpriteParts(Texture2D pTex,CRectI32 rect,Vector2 vec)
        {
            Set(pTex, rect, vec);
        }

        //セット
        public void Set(Texture2D pTex)
        {
            Texture = pTex;
            // This reads the texture's size, so pTex must not be null. The rectangle covers the
            // whole texture, and Origin keeps its previous value.
            Rectangle = new CRectI32(0,0,Texture.Width, Texture.Height);
        }
        public void Set(Texture2D pTex, CRectI32 rect, Vector2 vec)
        {
            Texture = pTex;
            Rectangle = rect;
            Origin = vec;
        }
    }
}
