/*
 * Draws a model as a scene-graph node, in its animated pose when animation is on. AttachModelData
 * must come before AttachAnimationData, since the animation player is built from the model
 * attached at that time. It must also come before animation calls such as PlayAnimation, which
 * need a player. Each Update advances the animation, rebuilds the static per-node transforms from
 * the roots down, then runs the base update. Draw uses animated transforms or skinning only while
 * Animated is on and the player reports a total weight above zero, and the static transforms
 * otherwise.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Hound.Graphics;

namespace Hound.SceneGraph
{
	public class ModelNode : Node
	{
		private ModelData modelData = null;
		private ModelAnimationPlayer animationPlayer = null;
		private Matrix4[] calcedNodeTransforms = null;
		private bool animated = false;

		public bool Animated {
			get { return animated; }
			// Copied into the player when one exists. AttachAnimationData copies it into a player
			// created later.
			set {
				animated = value;
				if (animationPlayer != null) {
					animationPlayer.Enabled = value;
				}
			}
		}

		public bool AnimationEnd {
			get { return animationPlayer.AnimationEnd; }
		}

		public ModelData ModelData {
			get { return modelData; }
		}

		private Color _Color;
		public Color Color {
			get { return _Color; }
			set { _Color = value; }
		}

		public ModelNode() : base() {
			this.Color = Color.White;
		}

		public override void Dispose() {

			base.Dispose ();
		}

		public void AttachModelData(ModelData modelData) {
			this.modelData = modelData;
			// Sized to the node count so that node.Index can address it directly.
			this.calcedNodeTransforms = new Sce.PlayStation.Core.Matrix4[this.modelData.NodeList.Count];
		}

		public void AttachAnimationData(string id, ModelAnimationData animData) {
			if (this.animationPlayer == null) {
				animationPlayer = new ModelAnimationPlayer(modelData);
				animationPlayer.Enabled = animated;
			}
			ModelAnimationAdapter adapter = new ModelAnimationAdapter(animData);
			animationPlayer.Attach(id, adapter);
		}

		public void PlayAnimation(string id, bool loop, float startWeight, float addWeight, bool change) {
			animationPlayer.Play(id, loop, startWeight, addWeight, change);
		}

		public override void Update(GameTime gameTime) {
			if (modelData != null) {
				if (animationPlayer != null) {
					animationPlayer.Update(gameTime);
				}
				foreach (var rootindex in modelData.RootList) {
					UpdateNode(modelData.NodeList[(int)rootindex]);
				}
			}
			base.Update (gameTime);
		}

		public override void Draw(DrawEvent drawEvent, GameTime gameTime) {

			// Meshes are drawn only in the pass marked Transparent. In other passes the node goes
			// straight to the base draw.
			if (drawEvent.Transparent) {
				if (modelData != null) {
					foreach (var mesh in modelData.MeshList) {
						// Skinning needs active animation and per-vertex weights. Meshes without
						// weights fall back to a single node matrix.
						drawEvent.SkinningEnabled = (animated && animationPlayer != null && animationPlayer.LastTotalWeight > 0f && mesh.WeightsPerVertex > 0);
						mesh.Mesh.Apply ();
						foreach (var matpart in mesh.MaterialPartsList) {
							drawEvent.TwoSided = matpart.TwoSided;
							drawEvent.TextureEnabled = (matpart.Texture.Texture != null);
							drawEvent.Texture = matpart.Texture.Texture;
							// Tints the material by Color, each channel scaled by its Color value
							// over 255, so the default white leaves it unchanged.
							drawEvent.Diffuse = new Color(matpart.Diffuse.R * this.Color.R / 255, matpart.Diffuse.G * this.Color.G / 255, matpart.Diffuse.B * this.Color.B / 255, matpart.Diffuse.A * this.Color.A / 255);
							if (drawEvent.SkinningEnabled) {
								drawEvent.World = AbsoluteTransform;
							}
							else {
								// The static node matrix is replaced by the animated one whenever
								// animation is active.
								drawEvent.World = AbsoluteTransform * calcedNodeTransforms[mesh.Node.Index];
								if (animated && animationPlayer != null && animationPlayer.LastTotalWeight > 0f) {
									drawEvent.World = AbsoluteTransform * animationPlayer.GetTransformedMatrix(mesh.Node.Index);
								}
							}
							foreach (var part in matpart.MeshPartsList) {
								if (drawEvent.SkinningEnabled) {
									Sce.PlayStation.Core.Matrix4[] bonepallet = animationPlayer.GetTransformedBoneMatrix(part);
									drawEvent.SetBonePallet(bonepallet, part.Boneindex.Length);
								}
								drawEvent.CommitChanges ();
								// The count is in triangles, e.g. 36 indices draw 12.
								mesh.Mesh.DrawIndexedPrimitive(PrimitiveType.TriangleList, (int)part.IndexStart, (int)part.IndexCount / 3);
							}
						}
					}
				}
			}
			base.Draw (drawEvent, gameTime);
		}

		public uint GetAnimationPlayTime(string id) {
			return this.animationPlayer.GetAnimationPlayTime(id);
		}

		public uint GetAnimationEndTime(string id) {
			return this.animationPlayer.GetAnimationEndTime(id);
		}

		private void UpdateNode(ModelDataNode node) {
			if (node.Parent != null) {
				// Parents are visited before their children, so the parent's entry is already
				// current when it is multiplied here.
				this.calcedNodeTransforms[node.Index] = this.calcedNodeTransforms[node.Parent.Index] * node.Transform;
			}
			else if (this.JointParentNodeIndex >= 0) {
				this.calcedNodeTransforms[node.Index] = Matrix4.Identity;
			}
			else {
				this.calcedNodeTransforms[node.Index] = node.Transform;
			}

			foreach (var child in node.Children) {
				UpdateNode(child);
			}
		}

		public override Matrix4 GetCalcedNodeTransforms(int index) {
			// Follows the same rule as Draw, returning the animated matrix while animation is
			// active and the static one otherwise.
			if (animated && animationPlayer != null && animationPlayer.LastTotalWeight > 0f) {
				return animationPlayer.GetTransformedMatrix((uint)index);
			}
			else {
				return this.calcedNodeTransforms[index];
			}
		}

		public bool CheckAnimationEntry(string id) {
			return this.animationPlayer.CheckAnimationEntry(id);
		}
	}
}
