/*
 * Collects textured quads and text glyphs between Begin and End, then draws them with a few
 * indexed draw calls. Each queued quad is stored as a pooled Sprite whose placement, size, origin,
 * rotation and texture rectangle are packed into three Vector4 values. End copies these into a
 * prebuilt vertex buffer of unit quads, sorts the sprites, and issues one draw per run of sprites
 * that share a texture and blend mode. The vertex and index buffers are filled once in the
 * constructor, so only colors and the three per-sprite attributes change per frame. DrawString
 * breaks text into glyphs and queues each one as a sprite through Draw.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using System.Runtime.InteropServices;

namespace Hound.Graphics
{
	/// <summary>
	/// Batches sprites into a fixed pool of MaxSpriteCount quads; calls must be bracketed as Begin,
	/// any number of Draw or DrawString, then End.
	/// </summary>
	public class FastSpriteBatch : IDisposable
	{
		public int MaxSpriteCount
		{
			get;
			private set;
		}

		private GraphicsDevice graphicsDevice;
		private Effect effect;
		/// <summary>
		/// True only when this instance created the effect itself, in which case Dispose also
		/// disposes it.
		/// </summary>
		private bool effectOwner;
		private VertexBuffer vertexBuffer;
		/// <summary>
		/// Pooled Sprite objects reused across frames; entries past spriteCount are leftovers from
		/// earlier frames until End trims them.
		/// </summary>
		private List<Sprite> sprites = new List<Sprite>();
		private EffectParameter prmTransform;
		private EffectParameter prmColor;
		private EffectParameter prmTexcoord;
		private bool isBegan = false;
		private bool isSort = false;
		/// <summary>
		/// Number of sprites queued since Begin; it is also the slot the next Draw writes into.
		/// </summary>
		private int spriteCount;

		public static Effect ShaderEffect(GraphicsDevice graphicsDevice)
		{
			var gxtshader = Resource.GetBinary("Hound.assets.FastSpriteBatch.cgx");
			return new Effect(graphicsDevice, gxtshader);
		}
		/// <summary>
		/// The chained constructor runs first and sets effectOwner to false, so this body must set
		/// it to true afterwards for the shader it loaded to be disposed.
		/// </summary>
		public FastSpriteBatch(GraphicsDevice graphicsDevice) : this(graphicsDevice, 1024, ShaderEffect(graphicsDevice))
		{
			effectOwner = true;
		}

		public FastSpriteBatch(GraphicsDevice graphicsDevice, int maxspritecount, Effect fastspritebatchShader)
		{
			this.graphicsDevice = graphicsDevice;
			this.MaxSpriteCount = maxspritecount;
			
			effect = fastspritebatchShader;
			effectOwner = false;
			
			prmTransform = effect.Parameters["u_Transform"];
			prmColor = effect.Parameters["u_Color"];
			prmTexcoord = effect.Parameters["u_Texcoord"];

			// Offsets 0, 12, 16, 32 and 48 follow the Vertex struct field order, and the last
			// Float4 ends at byte 64, which is Vertex.Stride.
			var decl = new VertexDeclaration(
					new VertexElement(0, 0, VertexElementType.Float3, VertexElementUsage.Position, 0),
					new VertexElement(0, 12, VertexElementType.UByte4, VertexElementUsage.Color, 0),
					new VertexElement(0, 16, VertexElementType.Float4, VertexElementUsage.TextureCoordinate, 0),
					new VertexElement(0, 32, VertexElementType.Float4, VertexElementUsage.TextureCoordinate, 1),
					new VertexElement(0, 48, VertexElementType.Float4, VertexElementUsage.TextureCoordinate, 2)
				);

			//Topology MaxSpriteCount * 2 triangles.
			var indices = new IndexBuffer(6 * MaxSpriteCount, IndexBit.Bit16);
			// Each sprite uses vertices 4i to 4i+3 and indices 6i to 6i+5; with 16-bit indices the
			// highest vertex number 4*MaxSpriteCount-1 must stay below 65536, so at most 16384
			// sprites fit.
			var ind = indices.Lock<ushort>();
			for (int i = 0; i < MaxSpriteCount; i++)
			{
				// Vertices are (0,0), (1,0), (0,1), (1,1), so the order 0,2,3 and 0,3,1 gives the
				// triangles (0,0),(0,1),(1,1) and (0,0),(1,1),(1,0), covering the unit square.
				ind[i * 6 + 0] = (ushort)(i * 4 + 0);
				ind[i * 6 + 1] = (ushort)(i * 4 + 2);
				ind[i * 6 + 2] = (ushort)(i * 4 + 3);
				ind[i * 6 + 3] = (ushort)(i * 4 + 0);
				ind[i * 6 + 4] = (ushort)(i * 4 + 3);
				ind[i * 6 + 5] = (ushort)(i * 4 + 1);
			}
			indices.Unlock();

			vertexBuffer = new VertexBuffer(decl, 4 * MaxSpriteCount, indices, Vertex.Stride);
			var v = vertexBuffer.Lock<Vertex>();
			// Every quad keeps these unit-square corner positions; where each sprite lands on
			// screen comes from the Texcoord attributes that End rewrites per frame.
			for (int i = 0; i < MaxSpriteCount; i++)
			{
				v[i * 4 + 0].Position = Vector3.Zero;
				v[i * 4 + 1].Position = Vector3.UnitX;
				v[i * 4 + 2].Position = Vector3.UnitY;
				v[i * 4 + 3].Position = Vector3.UnitX + Vector3.UnitY;

				v[i * 4 + 0].Color = Color.White;
				v[i * 4 + 1].Color = Color.White;
				v[i * 4 + 2].Color = Color.White;
				v[i * 4 + 3].Color = Color.White;

				v[i * 4 + 0].Texcoord0 = new Vector4(0, 0, 0, 0);
				v[i * 4 + 1].Texcoord0 = new Vector4(0, 0, 0, 0);
				v[i * 4 + 2].Texcoord0 = new Vector4(0, 0, 0, 0);
				v[i * 4 + 3].Texcoord0 = new Vector4(0, 0, 0, 0);

				v[i * 4 + 0].Texcoord1 = new Vector4(100, 100, 0, 0);
				v[i * 4 + 1].Texcoord1 = new Vector4(100, 100, 0, 0);
				v[i * 4 + 2].Texcoord1 = new Vector4(100, 100, 0, 0);
				v[i * 4 + 3].Texcoord1 = new Vector4(100, 100, 0, 0);

				v[i * 4 + 0].Texcoord2 = new Vector4(0, 0, 1, 1);
				v[i * 4 + 1].Texcoord2 = new Vector4(0, 0, 1, 1);
				v[i * 4 + 2].Texcoord2 = new Vector4(0, 0, 1, 1);
				v[i * 4 + 3].Texcoord2 = new Vector4(0, 0, 1, 1);
			}
			vertexBuffer.Unlock(false);
		}

		~FastSpriteBatch()
		{
			Dispose();
		}

		/// <summary>
		/// Releases only the effect, and only when owned; calling it again does nothing because
		/// effect is set to null.
		/// </summary>
		public void Dispose()
		{
			if (effect != null)
			{
				if (effectOwner)
				{
					effect.Dispose();
				}
				effect = null;
				effectOwner = false;
			}
		}

		public void Begin()
		{
			Begin(false);
		}

		/// <summary>
		/// A second Begin before End is ignored and keeps the first sort mode; otherwise the count
		/// is reset so earlier pooled sprites are overwritten.
		/// </summary>
		public void Begin(bool sort)
		{
			if (isBegan)
				return;

			isBegan = true;
			isSort = sort;
			spriteCount = 0;
		}

		public void End()
		{
			var w = graphicsDevice.ViewWidth;
			var h = graphicsDevice.ViewHeight;
			// Left 0, right w, bottom h, top 0 maps pixel coordinates with y growing downward; for
			// a 960 by 544 view, (0,0) is the top-left corner and (960,544) the bottom-right.
			var mtx = Matrix4.Ortho(0, w, h, 0, 0, -1);
			End(mtx);
		}

		public void End(Matrix4 unitScreenMatrix)
		{
			// Drops stale pooled sprites past spriteCount so the sort and the draw loop see only
			// this frame's sprites; afterwards sprites.Count equals spriteCount.
			if (sprites.Count > spriteCount)
				sprites.RemoveRange(spriteCount, sprites.Count - spriteCount);

			if (isSort)
			{
				// Depth sort puts larger Z first, so sprites with a higher layerDepth are drawn
				// before lower ones; texture runs are not grouped in this mode, so more draw calls
				// may result.
				sprites.Sort((s1, s2) =>
				{
					if (s1.Z > s2.Z) return -1;
					if (s2.Z > s1.Z) return 1;
					return 0;
				});
			}
			else
			{
				// Orders by texture hash, then blend, both descending, so sprites sharing a
				// texture and blend sit next to each other and fall into one draw run.
				sprites.Sort((s1, s2) =>
				{
					if (s2.TextureHash == s1.TextureHash)
					{
						return Math.Sign((int)s2.Blend - (int)s1.Blend);
					}
					return Math.Sign(s2.TextureHash - s1.TextureHash);
				});
			}

			effect.Begin();

			graphicsDevice.Context.Enable(EnableMode.Blend, true);
			var _blend = graphicsDevice.Context.GetBlendFunc();
			
			prmTransform.SetValue(unitScreenMatrix);

			// Only color and the three Vector4 attributes are rewritten; the four corners of a
			// quad all receive the same values, the per-sprite data the shader reads.
			var vertices = vertexBuffer.Lock<Vertex>();
			for (int i = 0; i < spriteCount; i++)
			{
				var s = sprites[i];
				vertices[i * 4 + 0].Color = s.Color;
				vertices[i * 4 + 1].Color = s.Color;
				vertices[i * 4 + 2].Color = s.Color;
				vertices[i * 4 + 3].Color = s.Color;

				vertices[i * 4 + 0].Texcoord0 = s.Texcoord0;
				vertices[i * 4 + 1].Texcoord0 = s.Texcoord0;
				vertices[i * 4 + 2].Texcoord0 = s.Texcoord0;
				vertices[i * 4 + 3].Texcoord0 = s.Texcoord0;

				vertices[i * 4 + 0].Texcoord1 = s.Texcoord1;
				vertices[i * 4 + 1].Texcoord1 = s.Texcoord1;
				vertices[i * 4 + 2].Texcoord1 = s.Texcoord1;
				vertices[i * 4 + 3].Texcoord1 = s.Texcoord1;

				vertices[i * 4 + 0].Texcoord2 = s.Texcoord2;
				vertices[i * 4 + 1].Texcoord2 = s.Texcoord2;
				vertices[i * 4 + 2].Texcoord2 = s.Texcoord2;
				vertices[i * 4 + 3].Texcoord2 = s.Texcoord2;
			}
			vertexBuffer.Unlock(false);

			graphicsDevice.SetVertexBuffer(vertexBuffer);

			if (sprites.Count > 0)
			{
				// Starting from a value no real blend has ensures the first run always applies its
				// blend mode.
				SpriteBlend nowBlend = (SpriteBlend)(-1);	//Invalid blend
				SpriteBlend lastBlend = (SpriteBlend)(sprites[0].Blend);
				Texture2D lastTex = sprites[0].Texture;
				int lastCount = 0;
				// Scans for the end of each run of equal texture and blend; at a change it draws
				// the run that just ended. Example with sprites A,A,B,B,B: at i=2 it draws from
				// index 0 with 4 triangles, and the final call after the loop draws from index 12
				// with 6 triangles.
				for (int i = 0; i < spriteCount; i++)
				{
					if ((sprites[i].Texture != lastTex) || (lastBlend != sprites[i].Blend))
					{
						// The blend function is set only when it differs from the one last
						// applied, skipping redundant state changes between runs that only change
						// texture.
						if (nowBlend != lastBlend)
						{
							SpriteBlendFunc.Applied(graphicsDevice.Context, lastBlend);
							nowBlend = lastBlend;
						}
						graphicsDevice.Context.SetTexture(0, lastTex);
						// lastCount*6 is the first index of the run and (i-lastCount)*2 its
						// triangle count, two triangles per sprite.
						graphicsDevice.DrawIndexedPrimitive(PrimitiveType.TriangleList, lastCount * 6, (i - lastCount) * 2);
						lastBlend = sprites[i].Blend;
						lastTex = sprites[i].Texture;
						lastCount = i;
					}
				}
				// The last run never meets a change inside the loop, so it is drawn here.
				if (nowBlend != lastBlend)
				{
					SpriteBlendFunc.Applied(graphicsDevice.Context, lastBlend);
					nowBlend = lastBlend;
				}
				graphicsDevice.Context.SetTexture(0, lastTex);
				graphicsDevice.DrawIndexedPrimitive(PrimitiveType.TriangleList, lastCount * 6, (spriteCount - lastCount) * 2);
			}

			effect.End();

			// Ends the batch so a new Begin is accepted; the pooled Sprite objects stay in the
			// list for reuse.
			spriteCount = 0;
			isBegan = false;
		}

		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
		{
			InternalDraw(texture, destinationRectangle, sourceRectangle, color, 0, Vector2.Zero, Vector2.One, SpriteEffect.None, SpriteBlend.AlphaBlend, 0);
		}

		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float layerDepth)
		{
			InternalDraw(texture, destinationRectangle, sourceRectangle, color, 0, Vector2.Zero, Vector2.One, SpriteEffect.None, SpriteBlend.AlphaBlend, layerDepth);
		}

		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffect effect, float layerDepth)
		{
			InternalDraw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, Vector2.One, effect, SpriteBlend.AlphaBlend, layerDepth);
		}

		public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffect effect, SpriteBlend blend, float layerDepth)
		{
			InternalDraw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, Vector2.One, effect, blend, layerDepth);
		}

		/// <summary>
		/// Position-based overloads size the destination from the source rectangle, or from the
		/// whole texture when none is given.
		/// </summary>
		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
		{
			Rectangle destinationRectangle = new Rectangle(position.X, position.Y,
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width,
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height);
			InternalDraw(texture, destinationRectangle, sourceRectangle, color, 0, Vector2.Zero, Vector2.One, SpriteEffect.None, SpriteBlend.AlphaBlend, 0);
		}

		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float layerDepth)
		{
			Rectangle destinationRectangle = new Rectangle(position.X, position.Y,
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width,
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height);
			InternalDraw(texture, destinationRectangle, sourceRectangle, color, 0, Vector2.Zero, Vector2.One, SpriteEffect.None, SpriteBlend.AlphaBlend, layerDepth);
		}

		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffect effect, float layerDepth)
		{
			Rectangle destinationRectangle = new Rectangle(position.X, position.Y,
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width,
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height);
			InternalDraw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, new Vector2(scale), effect, SpriteBlend.AlphaBlend, layerDepth);
		}

		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffect effect, float layerDepth)
		{
			Rectangle destinationRectangle = new Rectangle(position.X, position.Y, 
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width,
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height);
			InternalDraw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, scale, effect, SpriteBlend.AlphaBlend, layerDepth);
		}

		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffect effect, SpriteBlend blend, float layerDepth)
		{
			Rectangle destinationRectangle = new Rectangle(position.X, position.Y,
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width,
                                                           sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height);
			InternalDraw(texture, destinationRectangle, sourceRectangle, color, rotation, origin, scale, effect, blend, layerDepth);
		}

		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
		{
			InternalDrawString(spriteFont, text, position, color, 0, Vector2.Zero, Vector2.One, SpriteEffect.None, 0);
		}
		
		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffect effect, float layerDepth)
		{
			InternalDrawString(spriteFont, text, position, color, rotation, origin, new Vector2(scale), effect, layerDepth);
		}

		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffect effect, float layerDepth)
		{
			InternalDrawString(spriteFont, text, position, color, rotation, origin, scale, effect, layerDepth);
		}

		private void InternalDraw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffect effect, SpriteBlend blend, float layerDepth)
		{
			// Draws outside Begin and End are silently dropped.
			if (!isBegan)
			{
				return;
			}

			// Default covers the whole texture; a source rectangle is turned into normalized
			// corners, e.g. (32,0,32,32) on a 128 by 64 texture gives (0.25, 0, 0.5, 0.5).
			var texcoord = new Vector4(0f, 0f, 1f, 1f);
            if (sourceRectangle.HasValue)
            {
				texcoord.X = sourceRectangle.Value.X / texture.Width;
				texcoord.Y = sourceRectangle.Value.Y / texture.Height;
				texcoord.Z = (sourceRectangle.Value.X + sourceRectangle.Value.Width) / texture.Width;
				texcoord.W = (sourceRectangle.Value.Y + sourceRectangle.Value.Height) / texture.Height;
			}

			// Swapping the left and right texture coordinates mirrors the image without moving the
			// quad; the vertical flip swaps top and bottom the same way.
			if ((effect & SpriteEffect.FlipHorizontally) != 0)
			{
				float temp;
				temp = texcoord.X;
				texcoord.X = texcoord.Z;
				texcoord.Z = temp;
			}
			if ((effect & SpriteEffect.FlipVertically) != 0)
			{
				float temp;
					temp = texcoord.Y;
					texcoord.Y = texcoord.W;
					texcoord.W = temp;
			}
			// Reuses the Sprite already in this slot and allocates only when the pool is shorter
			// than the count.
			if (spriteCount >= sprites.Count)
				sprites.Add(new Sprite());

			var sprite = sprites[spriteCount];
			// Z carries layerDepth, which the depth sort in End reads back through Sprite.Z.
			sprite.Position = new Vector3(destinationRectangle.X, destinationRectangle.Y, layerDepth);
				sprite.Texcoord = texcoord;
				sprite.Texture = texture;
			// Both size and origin are multiplied by scale, so a 32 by 32 rectangle with scale 2
			// and origin (16,16) becomes 64 by 64 with origin (32,32).
			sprite.Size = new Vector2(destinationRectangle.Width * scale.X, destinationRectangle.Height * scale.Y);
				sprite.Color = color;
				sprite.Rotation = rotation;
			sprite.Origin = new Vector2(origin.X * scale.X, origin.Y * scale.Y);
			sprite.Blend = blend;
			spriteCount++;
		}

		private void InternalDrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffect effect, float layerDepth)
		{
			// dirX is the rotated text direction scaled by scale.X and dirY the perpendicular line
			// direction scaled by scale.Y; glyphs advance along dirX and lines along dirY.
			var o = Vector2.Rotate(origin, rotation);
			var dirX = Vector2.Rotation(rotation) * scale.X;
			var dirY = Vector2.Rotation(rotation + (float)Math.PI / 2) * scale.Y;
			var size = spriteFont.MeasureString(text);
			// For a horizontal flip the pen starts at the far end of the measured text and walks
			// back by reversing dirX; the vertical flip does the same with dirY and the text
			// height.
			if ((effect & SpriteEffect.FlipHorizontally) != 0)
			{
				position += dirX * size.X;
				dirX = -dirX;
			}
			if ((effect & SpriteEffect.FlipVertically) != 0)
			{
				position += dirY * size.Y;
				dirY = -dirY;
			}

			var lineStartPosition = position;

			ushort unicode;
			// Foreach Unicode TextElement.
			var elements = StringInfo.GetTextElementEnumerator(text);
			while (elements.MoveNext())
			{
				// A newline moves the line start one FontHeight along dirY and returns the pen
				// there.
				if ((string)elements.Current == "\n")
				{
					lineStartPosition += dirY * spriteFont.FontHeight;
					position = lineStartPosition;
					continue;
				}
				
				// Encoding.Unicode yields little-endian UTF-16, so this reads the first 16-bit
				// code unit of the text element; only that value is looked up as the glyph.
				var bytes = System.Text.Encoding.Unicode.GetBytes((string)elements.Current);
				unicode = BitConverter.ToUInt16(bytes, 0);

				var al = spriteFont.GetGlyphAttribute(unicode);

				// When flipped the pen advances before the glyph is queued and applies the offset
				// after, so each glyph lands at the mirrored spot; the glyph texture is flipped
				// too because effect is passed on to Draw.
				if ((effect & SpriteEffect.FlipHorizontally) != 0)
				{
					position += dirX * al.Advance;	//To Right End
					Draw(spriteFont.Texture, position - o, new Rectangle(al.U1, al.V1, al.U2 - al.U1, al.V2 - al.V1), color, rotation, Vector2.Zero, scale, effect, 0);
					position += dirX * al.Offset;	//To Right
				}
				else
				{
					position += dirX * al.Offset;			//Forward
					// Origin is already applied by subtracting o from the pen position, so each
					// glyph is queued with a zero origin.
					Draw(spriteFont.Texture, position - o, new Rectangle(al.U1, al.V1, al.U2 - al.U1, al.V2 - al.V1), color, rotation, Vector2.Zero, scale, effect, 0);
					position += dirX * al.Advance;		//Next
				}
			}
		}

		/// <summary>
		/// Sequential layout keeps the fields in the order the vertex declaration expects.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct Vertex
		{
			public Vector3 Position;
			public Color Color;
			public Vector4 Texcoord0;
			public Vector4 Texcoord1;
			public Vector4 Texcoord2;

			/// <summary>
			/// Same defaults the constructor writes into every vertex of the buffer.
			/// </summary>
			public Vertex(float x, float y, float z)
			{
				this.Position = new Vector3(x, y, z);
				this.Color = new Color(255, 255, 255, 255);
				this.Texcoord0 = new Vector4(0, 0, 0, 0);
				this.Texcoord1 = new Vector4(100, 100, 0, 0);
				this.Texcoord2 = new Vector4(0, 0, 1, 1);
			}

			public static int Stride
			{
				get { return 64; }
			}
		}
	}

	/// <summary>
	/// Holds one queued quad with its data packed to match the vertex attributes: texcoord0 is x,
	/// y, depth and rotation; texcoord1 is width, height, origin x and origin y; texcoord2 is the
	/// texture rectangle.
	/// </summary>
	class Sprite
	{
		public Vector4 texcoord0;
		Vector4 texcoord1;
		Vector4 texcoord2;
		Texture2D texture;
		int textureHash;
		Color color;
		SpriteBlend blend;
		public Vector3 Position { set { texcoord0.X = value.X; texcoord0.Y = value.Y; texcoord0.Z = value.Z; } }
		public float Z { get { return texcoord0.Z; } }
		public float Rotation { set { texcoord0.W = value; } }
		public Vector2 Size { set { texcoord1.X = value.X; texcoord1.Y = value.Y; } }
		public Vector2 Origin { set { texcoord1.Z = value.X; texcoord1.W = value.Y; } }
		public Vector4 Texcoord { set { texcoord2 = value; } }
		public Vector4 Texcoord0 { get { return texcoord0; } }
		public Vector4 Texcoord1 { get { return texcoord1; } }
		public Vector4 Texcoord2 { get { return texcoord2; } }
		/// <summary>
		/// The hash is cached when the texture is set so sorting does not call GetHashCode per
		/// comparison; setting a null texture throws here.
		/// </summary>
		public Texture2D Texture { get { return texture; } set { texture = value; textureHash = texture.GetHashCode(); } }
		public int TextureHash { get { return textureHash; } }
		public Color Color { get { return color; } set { color = value; } }
		public SpriteBlend Blend { get { return blend; } set { blend = value; } }
	}
}
