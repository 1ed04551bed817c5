/*
 * Holds a loaded model as plain containers: a flat node list, the indices of its root nodes, and
 * meshes that nest material parts, which in turn nest mesh parts. Nodes form a tree through Parent
 * and Children, and each node carries its own Index into NodeList. The animation player in this
 * document builds a depth-first table by walking RootList and then Children. It sizes its matrix
 * array by NodeList.Count and reads each mesh part's Boneindex to gather skinning matrices. The
 * list-valued members are created up front and have no setters, so loaders fill them in place.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Hound.Graphics
{
	/// <summary>
	/// モデル情報を格納するクラス
	/// </summary>
	public class ModelData
	{
		/// <summary>
		/// ボーン情報
		/// </summary>
		private List<ModelDataNode> nodes = new List<ModelDataNode>();
		
		/// <summary>
		/// ノード情報.
		/// </summary>
		/// <value>ノード情報.</value>
		public List<ModelDataNode> NodeList { get { return this.nodes; } }
		
		/// <summary>
		/// ルートノード情報
		/// </summary>
		private List<uint> roots = new List<uint>();

		/// <summary>
		/// ルートノード情報を取得.
		/// </summary>
		/// <value>ルートノード情報.</value>
		public List<uint> RootList { get { return this.roots; } }
		
		/// <summary>
		/// メッシュ情報.
		/// </summary>
		private List<ModelDataMesh> meshes = new List<ModelDataMesh>();

		/// <summary>
		/// メッシュ情報を取得.
		/// </summary>
		/// <value>メッシュ情報.</value>
		public List<ModelDataMesh> MeshList { get { return this.meshes; } }
	}
		
	/// <summary>
	/// マテリアルパーツ情報.
	/// </summary>
	public class ModelDataMaterialPart
	{
		private uint gBufId;
		private Color diffuse;
		private Color ambient;
		private Color emissive;
		private Color specular;
		private float specularPower;
		private bool twoSided;
		private ModelDataTexture texture = new ModelDataTexture();
		/// <summary>
		/// Read-only like Texture, so mesh parts are added to this list rather than the list being
		/// replaced.
		/// </summary>
		private List<ModelDataMeshPart> meshParts = new List<ModelDataMeshPart>();

		public uint GBufId { get { return this.gBufId; } set { this.gBufId = value; } }
		public Color Diffuse { get { return this.diffuse; } set { this.diffuse = value; } }
		public Color Ambient { get { return this.ambient; } set { this.ambient = value; } }
		public Color Emissive { get { return this.emissive; } set { this.emissive = value; } }
		public Color Specular { get { return this.specular; } set { this.specular = value; } }
		public float SpecularPower { get { return this.specularPower; } set { this.specularPower = value; } }
		public bool TwoSided { get { return this.twoSided; } set { this.twoSided = value; } }
		public ModelDataTexture Texture { get { return this.texture; } }
		public List<ModelDataMeshPart> MeshPartsList { get { return this.meshParts; } }
	}
	
	/// <summary>
	/// メッシュ情報.
	/// </summary>
	public class ModelDataMesh
	{
		private ModelDataNode node;
		private ushort weightsPerVertex;
		private Mesh mesh;
		private List<ModelDataMaterialPart> materials = new List<ModelDataMaterialPart>();

		/// <summary>
		/// ノード情報を取得/設定する.
		/// </summary>
		/// <value>ノード情報.</value>
		public ModelDataNode Node { get { return this.node; } set { this.node = value; } }
		
		/// <summary>
		/// 頂点数ウェイトを取得/設定する.
		/// </summary>
		/// <value>頂点数ウェイト.</value>
		public ushort WeightsPerVertex { get { return this.weightsPerVertex; } set { this.weightsPerVertex = value; } }

		/// <summary>
		/// メッシュ情報を取得/設定する.
		/// </summary>
		/// <value>メッシュ情報.</value>
		public Mesh Mesh { get { return this.mesh; } set { this.mesh = value; } }

		/// <summary>
		/// マテリアル格納情報を取得する.
		/// </summary>
		/// <value>マテリアル格納情報.</value>
		public List<ModelDataMaterialPart> MaterialPartsList { get { return this.materials; } }
	}

	/// <summary>
	/// メッシュパーツ情報.
	/// </summary>
	public class ModelDataMeshPart
	{
		public int BaseVertex;
		public uint NumVertices;
		public uint IndexStart;
		public uint IndexCount;
		/// <summary>
		/// Each entry is a node Index whose animated matrix is copied into slot i of the player's
		/// shared bone buffer. That buffer is sized by the longest Boneindex across all mesh parts,
		/// so every part must have a non-null array.
		/// </summary>
		public uint[] Boneindex;
	}
	
	/// <summary>
	/// ノード情報.
	/// </summary>
	public class ModelDataNode
	{
		/// <summary>
		/// Matched against the KeySetMap keys of each attached animation. A node whose name matches
		/// no key set keeps its rest Transform.
		/// </summary>
		private string name;
		/// <summary>
		/// Addresses the player's matrix array, so it must lie in 0 to NodeList.Count-1. It should
		/// also match this node's position in NodeList.
		/// </summary>
		private uint index;
		/// <summary>
		/// Local rest pose relative to the parent. The player uses it when no weighted animation
		/// contributes to this node, then left-multiplies it by the parent's computed matrix.
		/// </summary>
		private Matrix4 transform;
		/// <summary>
		/// A null Parent makes the player take the node's own matrix without a parent product.
		/// Parent is read by the player while Children drives its traversal, so the two links must
		/// agree.
		/// </summary>
		private ModelDataNode parent;
		private List<ModelDataNode> children = new List<ModelDataNode>();

		public string Name { get { return this.name; } set { this.name = value; } }
		public uint Index { get { return this.index; } set { this.index = value; } }
		public Matrix4 Transform { get { return this.transform; } set { this.transform = value; } }
		public ModelDataNode Parent { get { return this.parent; } set { this.parent = value; } }
		public List<ModelDataNode> Children { get { return this.children; } }
	}

	/// <summary>
	/// テクスチャ情報.
	/// </summary>
	public class ModelDataTexture
	{
		private Sce.PlayStation.Core.Graphics.Texture2D texture;

		public Sce.PlayStation.Core.Graphics.Texture2D Texture { get { return this.texture; } set { this.texture = value; } }
	}
}
