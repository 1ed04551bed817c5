using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Hound.SceneGraph
{
	/// <summary>
	/// ボーンのように非再帰的に構築されるため、親のTransformだけ作っておいてくれというフラグを立てられる。
	/// </summary>
	public class Node : IDisposable
	{
		#region DATAOBJECT
		/// <summary>
		/// 座標
		/// </summary>
		private Vector3 position;

		/// <summary>
		/// 拡縮率
		/// </summary>
		private Vector3 scale = Vector3.One;

		/// <summary>
		/// 回転量
		/// </summary>
		private Quaternion rotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);

		/// <summary>
		/// 座標、回転、拡縮よりあらかじめ計算しておく行列
		/// </summary>
		private Matrix4 absoluteTransform;
		#endregion

		#region HIERARCHY

		/// <summary>
		/// 親
		/// </summary>
		public Node Parent { get; set; }

		/// <summary>
		/// 描画する場合にtrue
		/// </summary>
		public bool Enable { get; set; }

		/// <summary>
		/// 子
		/// </summary>
		private List<Node> children = new List<Node>();

		#endregion

		#region JOINT
		/// <summary>
		/// その親ノードが持っているノードのうち、このノードが属すると考えられるノードの添え字
		/// (node.Childrenのインデックス、ジョイントの添え字は除く)
		/// </summary>
		public int JointParentNodeIndex { get; set; }
		#endregion

		#region PROPERTYS
		/// <summary>
		/// 座標
		/// </summary>
		public Vector3 Position { get { return this.position; } set { this.position = value; } }

		/// <summary>
		/// 拡縮率
		/// </summary>
		public Vector3 Scale { get { return this.scale; } set { this.scale = value; } }

		/// <summary>
		/// 回転量
		/// </summary>
		public Quaternion Rotation { get { return this.rotation; } set { this.rotation = value; } }

		/// <summary>
		/// 親ノードの変換を加味したあらかじめ計算しておく行列
		/// </summary>
		public Matrix4 AbsoluteTransform { get { return this.absoluteTransform; } set { this.absoluteTransform = value; } }

		/// <summary>
		/// 子
		/// </summary>
		public List<Node> Children { get { return this.children; } }

		#endregion

		#region CONSTRUCTOR

		/// <summary>
		/// 生成されてすぐは描画を許可する
		/// </summary>
		public Node()
		{
			this.Enable = true;
			// -1 means no joint index, so Update uses only the parent's transform.
			this.JointParentNodeIndex = -1;
		}

		/// <summary>
		/// 解放
		/// </summary>
		public virtual void Dispose()
		{
			// 親がいるなら登録解除をする
			if (this.Parent != null)
			{
				this.Parent.RemoveChild(this);
				this.Parent = null;
			}

			// Runs backwards because each child's Dispose calls RemoveChild on this node, which
			// shrinks the list.
			for (int i = this.children.Count - 1; i >= 0; --i)
			{
				this.children[i].Dispose();
			}
			this.children.Clear();
		}

		#endregion

		#region FUNCTION
		/// <summary>
		/// ノードの更新
		/// </summary>
		public virtual void Update(GameTime gameTime)
		{
			// 表示対象でなければ親も子も更新しない
			if (!this.Enable)
			{
				// A disabled node keeps its last transform, and its children are not updated
				// either.
				return;
			}
			// ワールド座標は親がいるかどうかによって計算が異なる
			if (this.Parent != null)
			{
				// Read right to left: scale, then rotation, then translation, then the parent's
				// transform.
				this.absoluteTransform = Parent.AbsoluteTransform * Matrix4.Translation(this.Position) * this.Rotation.ToMatrix4() * Matrix4.Scale(this.Scale);

				// ジョイント情報に親ノード情報のチェックが入っていたら
				if (this.JointParentNodeIndex >= 0)
				{
					// Replaces the result above; the base GetCalcedNodeTransforms returns the
					// parent's own transform, and a derived parent can return one per index.
					this.absoluteTransform = Parent.AbsoluteTransform * Parent.GetCalcedNodeTransforms(JointParentNodeIndex) * Matrix4.Translation(this.Position) * this.Rotation.ToMatrix4() * Matrix4.Scale(this.Scale);
				}

			}
			else
			{
				this.absoluteTransform = Matrix4.Translation(this.Position) * this.Rotation.ToMatrix4() * Matrix4.Scale(this.Scale);
			}

			// 子の更新を行う
			foreach (var child in this.Children)
			{
				// Children run after this node's transform is set, so they read this frame's
				// value; changing Children while this loop runs throws.
				child.Update(gameTime);
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		public virtual void Draw(DrawEvent drawEvent, GameTime gameTime)
		{
			// 表示対象でなければ子も表示しない
			if (!this.Enable)
			{
				return;
			}

			foreach (var child in this.Children)
			{
				// The base node draws nothing itself; children are drawn in list order.
				child.Draw(drawEvent, gameTime);
			}
		}

		/// <summary>
		/// 子供の登録
		/// </summary>
		public void AddChild(Node node)
		{
			// A node already under another parent stays in that parent's list as well, so call
			// RemoveChild there first.
			node.Parent = this;
			this.children.Add(node);
		}

		/// <summary>
		/// 親子関係の解除
		/// </summary>
		/// <param name="node"></param>
		public void RemoveChild(Node node)
		{
			// Removes only the first occurrence, and clears Parent even if the node was not a
			// child.
			this.children.Remove(node);
			node.Parent = null;
		}

		/// <summary>
		/// 指定した時点のボーン変換情報を取得する
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public virtual Matrix4 GetCalcedNodeTransforms(int index)
		{
			// The base version ignores index and returns this node's absolute transform.
			return this.absoluteTransform;
		}

		#endregion
	}
}
