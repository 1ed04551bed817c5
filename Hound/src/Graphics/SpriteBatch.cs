/*
 * Draws textured sprites and text by reusing one four-vertex unit square, drawn as a two-triangle
 * strip. Before every draw it sends the sprite's placement matrix, tint color and
 * texture-coordinate rectangle to the shader. Begin starts the effect, enables blending, applies
 * the chosen blend mode through SpriteBlendFunc and binds the quad buffer. Every Draw is skipped
 * unless Begin has run, and End closes the effect. Text is measured with a SpriteFont, walked text
 * element by text element, and drawn as one Draw per glyph from the font's atlas texture.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using System;
using System.Globalization;
using Cg = Sce.PlayStation.Core.Graphics;
using System.Text;

namespace Hound.Graphics
{
    public class SpriteBatch : IDisposable
    {
        private GraphicsDevice graphicsDevice;
        private Effect effect;
        private VertexBuffer vertexBuffer;
        private EffectParameter prmTransform;
        private EffectParameter prmColor;
        private EffectParameter prmTexcoord;

        /// <summary>
        /// Set by Begin and cleared by End; it blocks a nested Begin and makes InternalDraw return
        /// early outside a Begin/End pair.
        /// </summary>
        private bool isBegan = false;

        /// <summary>
        /// Builds a new Effect from the binary fetched under the named resource; each call produces
        /// a separate Effect.
        /// </summary>
        public static Effect ShaderEffect(GraphicsDevice graphicsDevice)
        {
            byte[] binary = Resource.GetBinary("Hound.assets.SpriteBatch.cgx");

            return new Effect(graphicsDevice, binary);
        }

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;

            effect = ShaderEffect(graphicsDevice);
            // Parameter handles are fetched once here, so each draw only sets values on them.
            prmTransform = this.effect.Parameters["u_Transform"];
            prmColor = this.effect.Parameters["u_Color"];
            prmTexcoord = this.effect.Parameters["u_Texcoord"];

            // Layout matches Vertex: three position floats at byte 0, then two texture-coordinate
            // floats at byte 12 (3 × 4 bytes), within a 20-byte stride.
            VertexElement[] vtxElm = { new VertexElement(0, 0, VertexElementType.Float3, VertexElementUsage.Position, 0),
                                       new VertexElement(0, 12, VertexElementType.Float2, VertexElementUsage.TextureCoordinate, 0)};
            var vtxDec = new VertexDeclaration(vtxElm);

            // With corners 0=(0,0), 1=(1,0), 2=(0,1), 3=(1,1), the strip 0,2,1,3 forms triangles
            // (0,2,1) and (2,1,3), which together cover the unit square.
            var idxBuf = new IndexBuffer(4, IndexBit.Bit16);
            var idxLst = idxBuf.Lock<ushort>();
            idxLst[0] = 0;
            idxLst[1] = 2;
            idxLst[2] = 1;
            idxLst[3] = 3;
            idxBuf.Unlock();

            vertexBuffer = new VertexBuffer(vtxDec, 4, 
                                            idxBuf,
                                            Vertex.Stride());

            // A unit square whose UVs equal its positions; InternalDraw's final scale by the
            // destination width and height turns it into a pixel-sized rectangle.
            Vertex[] vertices = vertexBuffer.Lock<Vertex>();
            vertices[0] = new Vertex(0.0f, 0.0f, 0.0f,      0.0f, 0.0f);
            vertices[1] = new Vertex(1.0f, 0.0f, 0.0f,      1.0f, 0.0f);
            vertices[2] = new Vertex(0.0f, 1.0f, 0.0f,      0.0f, 1.0f);
            vertices[3] = new Vertex(1.0f, 1.0f, 0.0f,      1.0f, 1.0f);
            vertexBuffer.Unlock();
        }

        ~SpriteBatch()
        {
            Dispose();
        }

        /// <summary>
        /// Releases only the effect and nulls it, so a later call, such as the finalizer's after an
        /// explicit Dispose, does nothing.
        /// </summary>
        public void Dispose()
        {
            if (effect != null)
            {
                effect.Dispose();
                effect = null;
            }
        }

        public void Begin()
        {
            Begin( SpriteBlend.AlphaBlend );
        }
        public void Begin(SpriteBlend blend)
        {
            // A second Begin before End returns here, so its blend mode is not applied and the
            // earlier state stays.
            if (isBegan) return;
            isBegan = true;

            effect.Begin();
            graphicsDevice.Context.Enable(Sce.PlayStation.Core.Graphics.EnableMode.Blend, true);

            var func = graphicsDevice.Context.GetBlendFunc();
            SpriteBlendFunc.Applied(graphicsDevice.Context, blend);

            graphicsDevice.SetVertexBuffer(vertexBuffer);
        }
        /// <summary>
        /// Clearing the flag makes later Draw and DrawString calls no-ops until the next Begin; the
        /// blend settings made by Begin are left in place.
        /// </summary>
        public void End()
        {
            effect.End();
            isBegan = false;
        }

        public void Draw(Texture2D texture, Vector2 position)
        {
            // Draws the whole texture at its own pixel size, with its top-left corner at position.
            Rectangle destinationRectangle = new Rectangle(position.X, position.Y, texture.Width, texture.Height);
            Rectangle textureFrame = new Rectangle(0, 0, texture.Width, texture.Height);

            InternalDraw(texture, destinationRectangle, textureFrame, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffect.None, 0.0f);
        }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            InternalDraw(texture, destinationRectangle, sourceRectangle, color, 0.0f, Vector2.Zero, Vector2.One, SpriteEffect.None, 0.0f);
        }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffect effect, float layerDepth)
        {
            InternalDraw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, Vector2.One, effect, layerDepth);
        }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            // The drawn size equals the source rectangle's size when one is given, else the
            // texture's; a 32×16 source therefore covers 32×16 pixels before any scale.
            Rectangle destinationRectangle = new Rectangle(position.X, position.Y,  sourceRectangle.HasValue? sourceRectangle.Value.Width : texture.Width,
                                                                                    sourceRectangle.HasValue? sourceRectangle.Value.Height : texture.Height);

            InternalDraw(texture, destinationRectangle, sourceRectangle, color, 0.0f, Vector2.Zero, Vector2.One, SpriteEffect.None, 0.0f);
        }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, 
                         float rotation, Vector2 origin, float scale, SpriteEffect effect, float layerDepth)
        {
            Rectangle destinationRectangle = new Rectangle(position.X, position.Y, sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width,
                                                                                    sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height);

            // The single scale factor is applied to both axes through the transform, not folded
            // into the rectangle.
            InternalDraw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, new Vector2(scale,scale), effect, layerDepth);
        }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color,
                         float rotation, Vector2 origin, Vector2 scale, SpriteEffect effect, float layerDepth)
        {
            Rectangle destinationRectangle = new Rectangle(position.X, position.Y, sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width,
                                                                                    sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height);

            InternalDraw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, scale, effect, layerDepth);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            InternalDrawString(spriteFont, text, position, color, 0.0f, Vector2.Zero, Vector2.One, SpriteEffect.None, 0.0f);
        }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, 
                               float scale, SpriteEffect effect, float layerDepth)
        {
            InternalDrawString(spriteFont, text, position, color, rotation, origin, new Vector2(scale), effect, layerDepth);
        }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, 
                               Vector2 scale, SpriteEffect effect, float layerDepth)
        {
            InternalDrawString(spriteFont, text, position, color, rotation, origin, scale, effect, layerDepth);
        }

        // *** internal fuctions ****
        private struct Vertex
        {
            public Vector3 Position;
            public Vector2 Texcoord;

            public Vertex(float x, float y, float z, float u, float v)
            {
                Position = new Vector3(x, y, z);
                Texcoord = new Vector2(u, v);
            }

            /// <summary>
            /// (3 + 2) × 4 = 20 bytes: three position floats and two texture floats of four bytes
            /// each.
            /// </summary>
            public static int Stride()
            {
                return (3 + 2) * 4;
            }
        };

        /// <summary>
        /// Reading the product from the right, the unit quad is scaled to the destination size,
        /// shifted by minus origin, scaled by scale, rotated about Z, moved to the destination X,Y,
        /// and mapped by an orthographic projection whose y axis points down the view. Origin is
        /// therefore in destination pixels: a 64×32 sprite at (100,50) with origin (32,16) and no
        /// rotation spans (68,34) to (132,66), centered on its position.
        /// </summary>
        void InternalDraw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, 
                          float rotation, Vector2 origin, Vector2 scale, SpriteEffect effect, float layerDepth)
        {
            if (isBegan == false) return;

            GraphicsContext context = graphicsDevice.Context;
            float width = graphicsDevice.ViewWidth;
            float height = graphicsDevice.ViewHeight;

            Matrix4 transform;
            transform = Matrix4.Ortho(0, width, height, 0, 0, 1) * 
                                Matrix4.Translation(new Vector3(destinationRectangle.X, destinationRectangle.Y, 0)) *
                                Matrix4.RotationZ(rotation) * Matrix4.Scale(new Vector3(scale.X, scale.Y, 1)) *
                                Matrix4.Translation(new Vector3(-origin.X, -origin.Y, 0)) *
                                Matrix4.Scale(destinationRectangle.Width, destinationRectangle.Height, 1);

            context.SetTexture(0, texture);

            Vector4 texcoord = new Vector4(0.0f, 0.0f, 1.0f, 1.0f);

            //  u0, v0, u1,v1
            if (sourceRectangle.HasValue)
            {
                // Pixel coordinates become fractions of the texture size, stored as u0, v0, u1,
                // v1: source (32,0,32,32) in a 128×64 texture gives (0.25, 0, 0.5, 0.5).
                texcoord.X = sourceRectangle.Value.X / texture.Width;
                texcoord.Y = sourceRectangle.Value.Y / texture.Height;
                texcoord.Z = (sourceRectangle.Value.X + sourceRectangle.Value.Width) / texture.Width;
                texcoord.W = (sourceRectangle.Value.Y + sourceRectangle.Value.Height) / texture.Height;
            }

            // Flipping swaps the two U (or V) bounds, mirroring the image while the quad's
            // geometry stays the same.
            if ((effect & SpriteEffect.FlipHorizontally) != 0)
            {
                float temp = texcoord.X;
                texcoord.X = texcoord.Z;
                texcoord.Z = temp;
            }
            if ((effect & SpriteEffect.FlipVertically) != 0)
            {
                float temp = texcoord.Y;
                texcoord.Y = texcoord.W;
                texcoord.W = temp;
            }

            prmTransform.SetValue(transform);
            prmColor.SetValue(color.ToVector4());
            prmTexcoord.SetValue(texcoord);

            // One draw call per sprite: two triangles of the strip starting at vertex 0, using the
            // parameter values just set.
            graphicsDevice.DrawIndexedPrimitive(PrimitiveType.TriangleStrip, 0, 2);
        }
        void InternalDrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, 
                                float rotation, Vector2 origin, Vector2 scale, SpriteEffect effect, float layerDepth)
        {
            // Origin is rotated once and subtracted from every glyph position. Right and down are
            // directions for the rotation scaled by scale.X and scale.Y, so every pen move follows
            // the rotated, scaled baseline.
            var originR = Vector2.Rotate(origin, rotation);
            var right = Vector2.Rotation(rotation) * scale.X;
            var down = Vector2.Rotation(rotation + (float)(Math.PI/2)) * scale.Y;

            Vector2 textSize = spriteFont.MeasureString(text);
            // When flipped, the pen starts at the far edge of the measured text and moves
            // backward, so the string is mirrored as a whole as well as glyph by glyph.
            if ((effect & SpriteEffect.FlipHorizontally) != 0)
            {
                position += right * textSize.X;
                right = -right;
            }
            if ((effect & SpriteEffect.FlipVertically) != 0)
            {
                position += down * textSize.Y;
                down = -down;
            }

            Vector2 oldTop = position;
            TextElementEnumerator textEletor = StringInfo.GetTextElementEnumerator(text);
            while (textEletor.MoveNext())
            {
                // A newline moves the line start one font height along down and puts the pen back
                // there; it draws nothing.
                if ((string)(textEletor.Current) == "\n")
                {
                    oldTop += down* spriteFont.FontHeight;
                    position = oldTop;
                    continue;
                }

                // Encoding.Unicode is UTF-16 little-endian, so this reads the first code unit of
                // the text element; an element of several units, such as a surrogate pair, is
                // looked up by that first unit only.
                byte[] c = System.Text.Encoding.Unicode.GetBytes((string)(textEletor.Current));
                UInt16 character = BitConverter.ToUInt16(c,0);
                GlyphAttribute attr = spriteFont.GetGlyphAttribute(character);
                // This mirrors the normal case below: advance, draw, then offset, instead of
                // offset, draw, advance. With offset 1 and advance 8, the pen moves 9 per glyph
                // either way.
                if ((effect & SpriteEffect.FlipHorizontally) != 0)
                {
                    position += right * attr.Advance;
                    // Origin is already applied through originR, so each glyph is drawn with a
                    // zero origin; the effect passed on also flips each glyph's UVs.
                    Draw(spriteFont.Texture, position - originR,
                         new Rectangle(attr.U1, attr.V1, attr.U2 - attr.U1, attr.V2 - attr.V1), color, rotation, Vector2.Zero,
                         scale, effect, 0.0f);
                    position += right * attr.Offset;
                }
                else
                {
                    position += right * attr.Offset;
                    Draw(spriteFont.Texture, position - originR,
                         new Rectangle(attr.U1, attr.V1, attr.U2 - attr.U1, attr.V2 - attr.V1), color, rotation, Vector2.Zero,
                         scale, effect, 0.0f);
                    position += right * attr.Advance;
                }
            }
        }
    }

    public static class SpriteBlendFunc
    {
        /// <summary>
        /// Blend factors per mode: AlphaBlend gives src·srcAlpha + dst·(1 − srcAlpha), Additive
        /// gives src·srcAlpha + dst, and Premultiplied gives src + dst·(1 − srcAlpha). Any other
        /// value falls back to AlphaBlend.
        /// </summary>
        public static void Applied(Sce.PlayStation.Core.Graphics.GraphicsContext context, SpriteBlend blend)
        {
            switch (blend)
            {
                case SpriteBlend.AlphaBlend:
                    context.SetBlendFunc(Sce.PlayStation.Core.Graphics.BlendFuncMode.Add, Sce.PlayStation.Core.Graphics.BlendFuncFactor.SrcAlpha,
                                                                        Sce.PlayStation.Core.Graphics.BlendFuncFactor.OneMinusSrcAlpha);
                    break;

                case SpriteBlend.Additive:
                    context.SetBlendFunc(Sce.PlayStation.Core.Graphics.BlendFuncMode.Add, Sce.PlayStation.Core.Graphics.BlendFuncFactor.SrcAlpha,
                                                                        Sce.PlayStation.Core.Graphics.BlendFuncFactor.One);
                    break;

                case SpriteBlend.Premultiplied:
                    context.SetBlendFunc(Sce.PlayStation.Core.Graphics.BlendFuncMode.Add, Sce.PlayStation.Core.Graphics.BlendFuncFactor.One,
                                                                        Sce.PlayStation.Core.Graphics.BlendFuncFactor.OneMinusSrcAlpha);
                    break;

                default:
                    context.SetBlendFunc(Sce.PlayStation.Core.Graphics.BlendFuncMode.Add, Sce.PlayStation.Core.Graphics.BlendFuncFactor.SrcAlpha,
                                                                        Sce.PlayStation.Core.Graphics.BlendFuncFactor.OneMinusSrcAlpha);
                    break;
            }
        }
    }
}
