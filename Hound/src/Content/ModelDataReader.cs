/*
 * Loads a binary model file into a ModelData in three passes that follow the file layout: root
 * node indices, then the node hierarchy with transforms, then meshes with vertices, indices and
 * material parts. Each mesh's vertices are repacked into a 56-byte GPU layout and uploaded as a
 * Mesh on the GraphicsDevice given to the constructor. Diffuse textures are loaded through the
 * same ContentManager, relative to the model's own directory. Read stores that directory in a
 * field before the mesh pass uses it. Unused per-vertex channels and specular map names are read
 * and skipped to keep the stream in step.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.IO;
using Sce.PlayStation.Core.Graphics;
using Hound.Graphics;

namespace Hound.Content
{
	/// <summary>
	/// モデルデータ読み込みクラス
	/// </summary>
	public class ModelDataReader : ContentReader
	{
		/// <summary>
		/// 頂点フォーマット
		/// </summary>
		private struct Vertex
		{
			/// <summary>
			/// The VertexElement table in ReadMeshList describes these fields, in this declaration
			/// order, at offsets 0, 12, 28, 32, 44 and 48.
			/// </summary>
			private Vector3 position;
			private Vector4 weight;
			private byte index0;
			private byte index1;
			private byte index2;
			private byte index3;
			private Vector3 normal;
			private Color color;
			private Vector2 texcoord;

			/// <summary>
			/// 単一の頂点サイズを取得します。
			/// </summary>
			public static int Size
			{
				// This is the stride passed to SetVerticesAndIndices: 12 + 16 + 4 + 12 + 4 + 8
				// bytes, which is the texcoord element at offset 48 plus its 8 bytes.
				get { return 56; }
			}

			/// <summary>
			/// 座標を取得、設定します。
			/// </summary>
			public Vector3 Position
			{
				get { return this.position; }
				set { this.position = value; }
			}
			
			/// <summary>
			/// ウエイト 0 を取得、設定します。
			/// </summary>
			public float Weight0
			{
				// The four blend weights share one Vector4, and Weight0 to Weight3 map to its X,
				// Y, Z and W.
				get { return this.weight.X; }
				set { this.weight.X = value; }
			}

			/// <summary>
			/// ウエイト 1 を取得、設定します。
			/// </summary>
			public float Weight1
			{
				get { return this.weight.Y; }
				set { this.weight.Y = value; }
			}

			/// <summary>
			/// ウエイト 2 を取得、設定します。
			/// </summary>
			public float Weight2
			{
				get { return this.weight.Z; }
				set { this.weight.Z = value; }
			}

			/// <summary>
			/// ウエイト 3 を取得、設定します。
			/// </summary>
			public float Weight3
			{
				get { return this.weight.W; }
				set { this.weight.W = value; }
			}

			/// <summary>
			/// 影響を受けるボーン 0 を取得、設定します。
			/// </summary>
			public byte Index0
			{
				get { return this.index0; }
				set { this.index0 = value; }
			}

			/// <summary>
			/// 影響を受けるボーン 1 を取得、設定します。
			/// </summary>
			public byte Index1
			{
				get { return this.index1; }
				set { this.index1 = value; }
			}

			/// <summary>
			/// 影響を受けるボーン 2 を取得、設定します。
			/// </summary>
			public byte Index2
			{
				get { return this.index2; }
				set { this.index2 = value; }
			}

			/// <summary>
			/// 影響を受けるボーン 3 を取得、設定します。
			/// </summary>
			public byte Index3
			{
				get { return this.index3; }
				set { this.index3 = value; }
			}

			/// <summary>
			/// 法線を取得、設定します。
			/// </summary>
			public Vector3 Normal
			{
				get { return this.normal; }
				set { this.normal = value; }
			}

			/// <summary>
			/// 頂点色を取得、設定します。
			/// </summary>
			public Color Color
			{
				get { return this.color; }
				set { this.color = value; }
			}

			/// <summary>
			/// テクスチャ座標を取得、設定します。
			/// </summary>
			public Vector2 Texcoord
			{
				get { return this.texcoord; }
				set { this.texcoord = value; }
			}
		}

		private GraphicsDevice graphicsDevice;
		/// <summary>
		/// This is the directory of the model being read, relative to content.Root. Read sets it
		/// and ReadMeshList uses it to build texture paths, so it is meaningful only during a Read
		/// call.
		/// </summary>
		private string path;

		/// <summary>
		/// モデルデータリーダーを、所属する GraphicsDevice と共に初期化します。
		/// </summary>
		public ModelDataReader (GraphicsDevice graphicsDevice)
		{
			this.graphicsDevice = graphicsDevice;
		}

		/// <summary>
		/// データを ContentManager から読み込みます
		/// </summary>
		/// <returns>読み込んだデータ</returns>
		/// <param name='content'>このデータを読み込む ContentManager</param>
		/// <param name='file'>読み込むスクリプトファイルのパス</param>
		public override object Read (ContentManager content, File file)
		{
			// Example: with Root "/Application/" and Filename "/Application/models/hero.mdl",
			// removing the prefix gives "models/hero.mdl" and its directory "models". The prefix
			// is stripped only when it sits at index 0.
			path = file.Filename;
			if (path.IndexOf (content.Root) == 0)
				path = path.Remove (0, content.Root.Length);
			path = System.IO.Path.GetDirectoryName (path);

			byte[] buffer = new byte[file.Length];
			file.Read(buffer, (int)file.Length);

			var stream = new System.IO.MemoryStream(buffer);
			var br = new CompatibleEndianBinaryReader(stream);
			br.LittleEndian = true;	// iPHONE ですので

			var modelData = new ModelData();

			// The passes must run in this order because they consume consecutive sections of the
			// stream, and meshes look up nodes by index in NodeList.
			ReadRootNodeList(br, ref modelData);
			ReadNodeList(br, ref modelData);
			ReadMeshList(content, br, ref modelData);

			br.Dispose();
			stream.Dispose();
			return modelData;
		}

		/// <summary>
		/// このデータのタイプを表示させます。
		/// </summary>
		/// <returns>読み込んだデータのタイプ</returns>
		public override string GetName()
		{
			return typeof(ModelData).FullName;
		}

		/// <summary>
		/// ルートノードリストを読み込みます。
		/// </summary>
		/// <param name="br">バイナリデータリーダー</param>
		/// <param name="modelData">モデルデータバッファ</param>
		private void ReadRootNodeList(CompatibleEndianBinaryReader br, ref ModelData modelData)
		{
			// The root list is a uint count followed by that many uint node indices.
			var nodes = br.ReadUInt32();

			for (uint i = 0; i < nodes; ++i)
			{
				modelData.RootList.Add(br.ReadUInt32());
			}
		}

		/// <summary>
		/// 各ノードのデータを読み込みます。
		/// </summary>
		/// <param name="br">バイナリデータリーダー</param>
		/// <param name="modelData">モデルデータバッファ</param>
		private void ReadNodeList(CompatibleEndianBinaryReader br, ref ModelData modelData)
		{
			var nodeCount = br.ReadUInt32();

			for (uint i = 0; i < nodeCount; ++i)
			{
				// All nodes are created up front so that a child index can refer to a node that
				// appears later in the file.
				modelData.NodeList.Add(new ModelDataNode());
			}

			for (uint i = 0; i < nodeCount; ++i)
			{
				var node = modelData.NodeList[(int)i];

				var nameLength = br.ReadInt32();
				if (nameLength > 0)
				{
					node.Name = System.Text.Encoding.ASCII.GetString (br.ReadBytes (nameLength));
				}
				node.Index = br.ReadUInt32();

				// The 16 floats are stored in the order M11, M12 and so on through M44.
				Matrix4 mtx = new Matrix4();

				mtx.M11 = br.ReadSingle();
				mtx.M12 = br.ReadSingle();
				mtx.M13 = br.ReadSingle();
				mtx.M14 = br.ReadSingle();

				mtx.M21 = br.ReadSingle();
				mtx.M22 = br.ReadSingle();
				mtx.M23 = br.ReadSingle();
				mtx.M24 = br.ReadSingle();

				mtx.M31 = br.ReadSingle();
				mtx.M32 = br.ReadSingle();
				mtx.M33 = br.ReadSingle();
				mtx.M34 = br.ReadSingle();

				mtx.M41 = br.ReadSingle();
				mtx.M42 = br.ReadSingle();
				mtx.M43 = br.ReadSingle();
				mtx.M44 = br.ReadSingle();

				node.Transform = mtx;

				var children = br.ReadUInt32();
				for (uint j = 0; j < children; ++j)
				{
					// Child references are indices into NodeList. Linking sets both directions:
					// Children on the parent and Parent on the child.
					var no = br.ReadUInt32();
					var child = modelData.NodeList[(int)no];
					node.Children.Add(child);
					child.Parent = node;
				}
			}
		}

		/// <summary>
		/// メッシュデータを読み込みます。
		/// </summary>
		/// <param name="br">バイナリデータリーダー</param>
		/// <param name="modelData">モデルデータバッファ</param>
		private void ReadMeshList(ContentManager content, CompatibleEndianBinaryReader br, ref ModelData modelData)
		{
			Vector3 vmin = new Vector3 (float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 vmax = new Vector3 (float.MinValue, float.MinValue, float.MinValue);

			var meshCount = br.ReadUInt32();
			for (uint i = 0; i < meshCount; ++i)
			{
				var mesh = new ModelDataMesh();

				var index = br.ReadUInt32();
				// The mesh's node is resolved by index, so ReadNodeList must already have filled
				// NodeList.
				mesh.Node = modelData.NodeList[(int)index];
				mesh.WeightsPerVertex = br.ReadUInt16();

				var verticesCount = br.ReadUInt32();
				Vertex[] vertices = new Vertex[verticesCount];
				// Each vertex takes 88 bytes in the file: 12 for position, 16 for weights, 4 for
				// bone indices, 12 for the normal, 4 for color and 8 for texcoord. After these
				// come 32 bytes of second UV, tangent and binormal, which are skipped.
				for (uint j = 0; j < verticesCount; ++j)
				{
					var position = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
					vertices[j].Position = position;
					vmin = Vector3.Min (vmin, position);
					vmax = Vector3.Max (vmax, position);

					vertices[j].Weight0 = br.ReadSingle();
					vertices[j].Weight1 = br.ReadSingle();
					vertices[j].Weight2 = br.ReadSingle();
					vertices[j].Weight3 = br.ReadSingle();

					vertices[j].Index0 = br.ReadUInt8();
					vertices[j].Index1 = br.ReadUInt8();
					vertices[j].Index2 = br.ReadUInt8();
					vertices[j].Index3 = br.ReadUInt8();

					// Every normal component is negated as it is read, so a stored (0, 0, 1)
					// becomes (0, 0, -1).
					var normal = new Vector3(-br.ReadSingle(), -br.ReadSingle(), -br.ReadSingle());
					vertices[j].Normal = normal;
					// The vertex color comes from one packed 32-bit value.
					vertices[j].Color = new Color(br.ReadUInt32());

					var texcoord = new Vector2(br.ReadSingle(), br.ReadSingle());
					vertices[j].Texcoord = texcoord;

					/* 頂点 UV2 使用しないので飛ばす */
					br.ReadSingle();
					br.ReadSingle();

					/* 接線ベクトル 使用しない */
					br.ReadSingle();
					br.ReadSingle();
					br.ReadSingle();

					/* バイノーマルベクトルも使用しない */
					br.ReadSingle();
					br.ReadSingle();
					br.ReadSingle();
				}

				/* vertices 作った */

				var indicesCount = br.ReadUInt32();
				ushort[] indices = new ushort[indicesCount];
				for (uint j = 0; j < indicesCount; j += 3)
				{
					indices[j] = (ushort)br.ReadUInt32();
					indices[j + 1] = (ushort)br.ReadUInt32();
					indices[j + 2] = (ushort)br.ReadUInt32();
				}

				/* indices 作れた */

				// メッシュの頂点フォーマット
				VertexElement[] ve = new VertexElement[]
				{
					new VertexElement(0, 0, VertexElementType.Float3, VertexElementUsage.Position, 0),
					new VertexElement(0, 12, VertexElementType.Float4, VertexElementUsage.BlendWeight, 0),
					new VertexElement(0, 28, VertexElementType.UByte4, VertexElementUsage.BlendIndices, 0),
					new VertexElement(0, 32, VertexElementType.Float3, VertexElementUsage.Normal, 0),
					new VertexElement(0, 44, VertexElementType.UByte4, VertexElementUsage.Color, 0),
					new VertexElement(0, 48, VertexElementType.Float2, VertexElementUsage.TextureCoordinate, 0),
				};
				VertexDeclaration vd = new VertexDeclaration(ve);
				

				mesh.Mesh = new Mesh(graphicsDevice);
				// The vertex array is uploaded with stride Vertex.Size and a 16-bit index buffer.
				mesh.Mesh.SetVerticesAndIndices<Vertex, ushort>(vd, vertices, Vertex.Size, indices, IndexBit.Bit16);

				// マテリアルパート読み込みます
				/* adjacency とかは無視する。 */
				var matPartsCount = br.ReadUInt32();
				for (uint j = 0; j < matPartsCount; ++j)
				{
					var matParts = new ModelDataMaterialPart();

					// Each material part starts with four RGBA colors of four floats each, then a
					// specular power and a two-sided flag.
					matParts.Diffuse = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
					matParts.Ambient = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
					matParts.Emissive = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
					matParts.Specular = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
					matParts.SpecularPower = br.ReadSingle();
					matParts.TwoSided = br.ReadBoolean();

					// The diffuse map name is a length-prefixed ASCII string. For example,
					// "skin.png" in a model under "models" loads "models/skin.png".
					var diffuseMapLen = br.ReadInt32();
					if (diffuseMapLen > 0)
					{
						var buff = br.ReadBytes (diffuseMapLen);
						var fname = System.Text.Encoding.ASCII.GetString (buff);
						matParts.Texture.Texture = content.Load<Texture2D> (path + "/" + fname);
					}

					// The specular map name is read only to advance past it.
					var specularMapLen = br.ReadInt32();
					if (specularMapLen > 0)
					{
						var buff = br.ReadBytes (specularMapLen);
					}

					// メッシュパート
					var meshPartsCount = br.ReadUInt32();
					for (uint k = 0; k < meshPartsCount; ++k)
					{
						var meshParts = new ModelDataMeshPart();

						// Each mesh part gives a base vertex, a vertex count, and the start and
						// length of its index range. A count-prefixed list of uint bone indices
						// follows.
						meshParts.BaseVertex = br.ReadInt32();
						meshParts.NumVertices = br.ReadUInt32();
						meshParts.IndexStart = br.ReadUInt32();
						meshParts.IndexCount = br.ReadUInt32();

						var boneCount = br.ReadUInt32();
						meshParts.Boneindex = new uint[boneCount];
						for (uint n = 0; n < boneCount; ++n)
						{
							meshParts.Boneindex[n] = br.ReadUInt32();
						}

						matParts.MeshPartsList.Add(meshParts);
					}
					mesh.MaterialPartsList.Add(matParts);
				}

				modelData.MeshList.Add(mesh);
			}
		}
	}
}
