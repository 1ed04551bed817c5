/*
 * Renders short-lived textured effect quads in batches. PlaySequence starts a sequence player, and
 * players push EffectElement instances through AddEffectElement. Update ages and drops expired
 * elements and finished players, sorts the rest by texture, and writes up to 100 quads into one
 * shared vertex buffer while recording a draw list of runs that share a texture. Draw sets the
 * matrices and issues one indexed draw per run. Initialize must run before Update or Draw because
 * it creates the effect program and the buffers, and Update must run before Draw so the buffer and
 * draw list match the current elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Hound.Graphics;
using VertexBuffer = Hound.Graphics.VertexBuffer;

namespace Hound
{
	public class EffectManager : IDisposable
	{
		/// <summary>
		/// Caps the quads held in the buffer; 100 quads need 400 vertices and 600 indices, so every
		/// vertex index fits in the 16-bit index buffer.
		/// </summary>
		private const int MaxEffect = 100;
		/// <summary>
		/// Layout of one quad corner, matching the declaration built in Initialize: position at
		/// byte 0, Texcoord at 12, Texcoord1 at 20.
		/// </summary>
		private struct Vertex
		{
			public Vector3 Position;
			public Vector2 Texcoord;
			public Vector4 Texcoord1;

			public static int Stride
			{
				// 3 + 2 + 4 floats of 4 bytes each give a 36-byte stride.
				get { return sizeof(float) * 3 + sizeof(float) * 2 + sizeof(float) * 4; }
			}

		}
		//描画サーフェス
		private GraphicsDevice graphicsDevice;
		//エフェクトリスト
		private EffectList effectList;
		//エフェクトシーケンスプレイヤー
		private List<EffectSequencePlayer> sequencePlayers = new List<EffectSequencePlayer>();
		//エフェクトエレメント
		private List<EffectElement> elements = new List<EffectElement>();
		//グラフィックエフェクト
		private Effect effect;
		//バーテックスバッファ
		private VertexBuffer vertexBuffer;
		//エフェクトの数
		private int effectCount;
		//描画リストの数
		private int drawListCount = 0;
		/// <summary>
		/// One batch: Start is the index of the first quad in the vertex buffer and Count the
		/// number of consecutive quads, all drawn with Texture.
		/// </summary>
		private class EffectDrawList
		{
			public Texture2D Texture { get; set; }
			public int Start { get; set; }
			public int Count { get; set; }
		}
		//描画リスト
		private List<EffectDrawList> drawList = new List<EffectDrawList>();
		public Matrix4 World { get; set; }
		public Matrix4 LookAt { get; set; }
		public Matrix4 Projection { get; set; }
		/// <summary>
		/// Only World gets a default (identity); LookAt and Projection must be set before Draw.
		/// </summary>
		public EffectManager(GraphicsDevice graphicsDevice, EffectList effectList)
		{
			this.graphicsDevice = graphicsDevice;
			this.effectList = effectList;
			this.World = Matrix4.Identity;
		}

		public void Initialize()
		{
			effect = new Effect(graphicsDevice, Hound.Resource.GetBinary("Hound.assets.Effect.cgx"));
			//バーテックスエレメントを準備
			VertexElement[] vertexElements = new VertexElement[] { 
				new VertexElement(0, 0, VertexElementType.Float3, VertexElementUsage.Position, 0),
				new VertexElement(0, 12, VertexElementType.Float2, VertexElementUsage.TextureCoordinate, 0),
				new VertexElement(0, 20, VertexElementType.Float4, VertexElementUsage.TextureCoordinate, 1),
			};
			VertexDeclaration vertexDeclaration = new VertexDeclaration(vertexElements);
			//インデックス
			IndexBuffer indexBuffer = new IndexBuffer(MaxEffect * 6, IndexBit.Bit16);
			ushort[] indexList = indexBuffer.Lock<ushort>();
			int vertexIndex = 0;
			ushort index1 = 0;
			// Each quad uses four vertices and six indices, with corners 0,1,2,3 forming triangles
			// (0,1,3) and (0,3,2); for the third quad (i = 2) the indices start at 12 and refer to
			// vertices 8 to 11.
			for (int i = 0; i < MaxEffect; i++)
			{
				indexList[vertexIndex] = (ushort)(index1 + 0);
				indexList[vertexIndex + 1] = (ushort)(index1 + 1);
				indexList[vertexIndex + 2] = (ushort)(index1 + 3);

				indexList[vertexIndex + 3] = (ushort)(index1 + 0);
				indexList[vertexIndex + 4] = (ushort)(index1 + 3);
				indexList[vertexIndex + 5] = (ushort)(index1 + 2);
				vertexIndex += 6;
				index1 += 4;
			}
			indexBuffer.Unlock();
			//バーテックスバッファ
			vertexBuffer = new VertexBuffer(vertexDeclaration, MaxEffect * 4, indexBuffer, Vertex.Stride);
		}

		public void Dispose()
		{
			effect.Dispose();
			return;
		}

		public void Update(GameTime gameTime)
		{
			//エフェクトの更新
			for (int i = elements.Count - 1; i >= 0; i--)
			{
				// Iterating backwards keeps the indices of elements not yet visited valid when one
				// is removed.
				EffectElement effectElement = elements[i];
				if (!effectElement.Update(gameTime))
				{
					elements.Remove(effectElement);
				}
			}
			//シーケンスの更新
			for (int i = sequencePlayers.Count - 1; i >= 0; i--)
			{
				EffectSequencePlayer player = sequencePlayers[i];
				// Players update after elements, so elements a player adds here go into this
				// frame's buffer without having aged yet.
				if (!player.Update(gameTime))
				{
					sequencePlayers.Remove(player);
				}
			}
			//テクスチャー毎にソートします
			elements.Sort((e1, e2) =>
			{
				// Ordering by descending texture hash puts elements that share a texture next to
				// each other, so each texture forms one contiguous run below.
				return Math.Sign(e2.Texture.GetHashCode() - e1.Texture.GetHashCode());
			});
			//バーテックスバッファへパーツ情報を更新
			Vertex[] vertex = vertexBuffer.Lock<Vertex>();
			this.effectCount = 0;
			this.drawListCount = 0;
			Texture2D currentTexture = null;
			EffectDrawList currentDrawList = null;
			int countIndex = 0;
			foreach (EffectElement effectElement in elements)
			{
				// A new texture opens the next draw-list entry; entries are reused across frames,
				// and drawListCount, not drawList.Count, says how many are valid.
				if (currentTexture == null || effectElement.Texture != currentTexture)
				{
					if (drawList.Count <= drawListCount)
					{
						drawList.Add(new EffectDrawList());
					}
					currentTexture = effectElement.Texture;
					currentDrawList = drawList[drawListCount];
					currentDrawList.Texture = effectElement.Texture;
					currentDrawList.Start = countIndex;
					currentDrawList.Count = 0;
					drawListCount++;
				}
				// Elements past the 100th are not written this frame; they stay in the list and
				// keep aging.
				if (effectCount >= MaxEffect)
				{
					break;
				}
				//パーツのバーテックスを入力
				vertex[effectCount * 4 + 0].Position = effectElement.Position;
				vertex[effectCount * 4 + 0].Texcoord = new Vector2(0.0f, 0.0f);
				vertex[effectCount * 4 + 0].Texcoord1 = effectElement.Cut;

				vertex[effectCount * 4 + 1].Position = effectElement.Position;
				vertex[effectCount * 4 + 1].Texcoord = new Vector2(0.0f, 1.0f);
				vertex[effectCount * 4 + 1].Texcoord1 = effectElement.Cut;

				vertex[effectCount * 4 + 2].Position = effectElement.Position;
				vertex[effectCount * 4 + 2].Texcoord = new Vector2(1.0f, 0.0f);
				vertex[effectCount * 4 + 2].Texcoord1 = effectElement.Cut;

				vertex[effectCount * 4 + 3].Position = effectElement.Position;
				vertex[effectCount * 4 + 3].Texcoord = new Vector2(1.0f, 1.0f);
				vertex[effectCount * 4 + 3].Texcoord1 = effectElement.Cut;

				effectCount++;
				currentDrawList.Count += 1;
				countIndex++;
			}
			vertexBuffer.Unlock(false);
		}
		public void PlaySequence(string name, Vector3 position)
		{
			// The player adds its first frame's elements at once, in its constructor.
			EffectSequencePlayer player = new EffectSequencePlayer(this, this.effectList, this.effectList.SequenceList[name], position);
			sequencePlayers.Add(player);
		}

		public void AddEffectElement(EffectElement element)
		{
			elements.Add(element);
		}

		public void Draw(GameTime gameTime)
		{
			effect.Begin();
			//バーテックスバッファをセット
			graphicsDevice.SetVertexBuffer(vertexBuffer);
			// Each matrix is set only if the effect program declares that parameter; the combined
			// matrix is Projection * LookAt * World.
			if (effect.Parameters["u_World"] != null) effect.Parameters["u_World"].SetValue(World);
			if (effect.Parameters["u_View"] != null) effect.Parameters["u_View"].SetValue(LookAt);
			if (effect.Parameters["u_Projection"] != null) effect.Parameters["u_Projection"].SetValue(Projection);
			if (effect.Parameters["u_WorldViewProjection"] != null) effect.Parameters["u_WorldViewProjection"].SetValue(Projection * LookAt * World);
			//描画
			for (int i = 0; i < drawListCount; i++)
			{
				EffectDrawList dl = drawList[i];
				graphicsDevice.Context.SetTexture(0, dl.Texture);
				// Start and Count are in quads, so the index offset is Start * 6 and the triangle
				// count is Count * 2; a run starting at quad 3 with 2 quads draws 4 triangles from
				// index 18.
				graphicsDevice.DrawIndexedPrimitive(PrimitiveType.TriangleList, dl.Start * 6, dl.Count * 2);
			}
			effect.End();
		}
	}
}
