/*
 * Draws the scene graph with a small set of precompiled shader effects chosen per draw by feature
 * flags. Draw enables alpha blending and copies the current camera's view and projection into
 * every effect and into fields. It then walks the scene graph twice, first with Transparent false
 * and then true. Nodes set texture, skinning, world, diffuse and bone state on this object and
 * call CommitChanges. CommitChanges ends the previous effect, selects the effect matching the
 * flags, begins it and uploads the parameters. The last effect begun is ended when Draw finishes.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Hound.Graphics;

namespace Hound.SceneGraph
{
	public class BasicDrawEvent : DrawEvent
	{
		/// <summary>
		/// The flags combine into dictionary keys; for example, Color | Texture | Skin is 1 + 2 + 8
		/// = 11.
		/// </summary>
		[System.Flags]
		private enum EffectMask
		{
			Color = 1,
			Texture = 2,
			Light = 4,
			Skin = 8
		}
		
		/// <summary>
		/// Pairs the four feature switches; == and != compare all four flags one by one.
		/// </summary>
		private struct EffectInfo
		{
			private bool color;
			private bool textureEnabled;
			private bool lighting;
			private bool skinning;

			public bool Color
			{
				get { return color; }
				set { color = value; }
			}

			public bool Textured
			{
				get { return textureEnabled; }
				set { textureEnabled = value; }
			}

			public bool Lighting
			{
				get { return lighting; }
				set { lighting = value; }
			}

			public bool Skinning
			{
				get { return skinning; }
				set { skinning = value; }
			}

			public EffectInfo(bool color, bool texture, bool lighting, bool skinning)
			{
				this.color = color;
				this.textureEnabled = texture;
				this.lighting = lighting;
				this.skinning = skinning;
			}
			
			// suppress warnings on these
			public override bool Equals(object obj)
			{
				return base.Equals(obj);
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			
			public static bool operator == (EffectInfo r1, EffectInfo r2)
			{
				return  r1.Color == r2.Color &&
						r1.Textured == r2.Textured &&
						r1.Lighting == r2.Lighting &&
						r1.Skinning == r2.Skinning;
			}

			public static bool operator != (EffectInfo r1, EffectInfo r2)
			{
				return !(r1.Color == r2.Color &&
						 r1.Textured == r2.Textured &&
						 r1.Lighting == r2.Lighting &&
						 r1.Skinning == r2.Skinning);
			}
		}
		
		/// <summary>
		/// Keyed by combined EffectMask; the constructor registers four combinations, all of which
		/// include Color.
		/// </summary>
		private Dictionary<EffectMask, Effect> effects = new Dictionary<EffectMask, Effect>();
		private GraphicsDevice graphicsDevice;
		private Color diffuse = Color.White;
		private Matrix4 world = Matrix4.Identity;
		private bool textureEnabled = false;
		private Texture2D texture = null;
		private bool skinningEnabled = false;
		private bool lightEnabled = false;
		private Color lightDiffuse;
		private Vector3 lightDirection;
		private int boneCount = 0;
		/// <summary>
		/// The bone palette is split by matrix column, so bones[c][i] holds column c of bone i. The
		/// inner arrays are grown only when too short and are otherwise reused.
		/// </summary>
		private Vector4[][] bones = new Vector4[4][];
		/// <summary>
		/// This is the effect begun by the latest CommitChanges. It must be ended before another
		/// effect begins and when drawing finishes.
		/// </summary>
		private Effect lastEffect = null;
		/// <summary>
		/// Draw sets this to tell the nodes which pass is running.
		/// </summary>
		private bool transparent = false;
		/// <summary>
		/// Draw caches the current camera's view here, and projection below, so that CommitChanges
		/// can build the world-view-projection product.
		/// </summary>
		private Matrix4 view;
		private Matrix4 projection;

		public override bool TextureEnabled
		{
			get { return textureEnabled; }
			set { textureEnabled = value; }
		}

		public override Texture2D Texture
		{
			get { return texture; }
			set { texture = value; }
		}

		public override bool SkinningEnabled
		{
			get { return skinningEnabled; }
			set { skinningEnabled = value; }
		}
		
		private bool twoSided = false;
		public override bool TwoSided
		{
			get { return twoSided; }
			set { twoSided = value; }
		}		

		public bool LightEnabled
		{
			get { return lightEnabled; }
			set { lightEnabled = value; }
		}

		public Color LightDiffuse
		{
			get { return lightDiffuse; }
			set { lightDiffuse = value; }
		}

		public Vector3 LightDirection
		{
			get { return lightDirection; }
			set { lightDirection = value; }
		}

		public override Color Diffuse
		{
			get { return diffuse; }
			set { diffuse = value; }
		}

		public override Matrix4 World
		{
			get { return world; }
			set { world = value; }
		}

		public override bool Transparent
		{
			get { return transparent; }
		}

		public BasicDrawEvent(GraphicsDevice graphicsDevice)
		{
			this.graphicsDevice = graphicsDevice;

			// Each effect is created from a compiled shader binary embedded in the assembly under
			// the given manifest name.
			effects.Add(EffectMask.Color,
				new Effect (graphicsDevice, Resource.GetBinary("Hound.assets.BasicEffect_Col.cgx")));

			effects.Add(EffectMask.Color | EffectMask.Texture,
				new Effect (graphicsDevice, Resource.GetBinary("Hound.assets.BasicEffect_Col_Tex.cgx")));

			effects.Add(EffectMask.Color | EffectMask.Texture | EffectMask.Skin,
				new Effect (graphicsDevice, Resource.GetBinary("Hound.assets.BasicEffect_Col_Tex_Skin.cgx")));

			effects.Add(EffectMask.Color | EffectMask.Skin,
				new Effect (graphicsDevice, Resource.GetBinary("Hound.assets.BasicEffect_Col_Skin.cgx")));
		}

		public override void Dispose()
		{
			foreach (KeyValuePair<EffectMask, Effect> e in effects)
				e.Value.Dispose();
		}

		/// <summary>
		/// count must not exceed the length of bones, and boneCount records how many entries
		/// CommitChanges uploads. For example, a first call with 20 bones allocates four arrays of
		/// 20. A later call with 12 reuses them and sends only the first 12.
		/// </summary>
		public override void SetBonePallet(Matrix4[] bones, int count)
		{
			boneCount = count;

			// reallocate buffers for bone pallets when the buffer lacks the capacity to store.
			for (int i = 0; i < 4; i++)
			{
				if (this.bones[i] == null || this.bones[i].Length < count)
					this.bones[i] = new Vector4[count];
			}

			for (int i = 0; i < count; i++)
			{
				// shader supports row access rather than column access, so transpose the matrix in advance.
				this.bones[0][i] = bones[i].ColumnX;
				this.bones[1][i] = bones[i].ColumnY;
				this.bones[2][i] = bones[i].ColumnZ;
				this.bones[3][i] = bones[i].ColumnW;
			}
		}

		/// <summary>
		/// Ending the previous effect first keeps at most one effect begun at a time.
		/// </summary>
		public override void CommitChanges()
		{
			if (lastEffect != null)
			{
				lastEffect.End();
				lastEffect = null;
			}

			// Color is always part of the key, and each enabled feature adds its bit. Texture plus
			// skinning therefore selects the Col_Tex_Skin effect.
			EffectMask mask = EffectMask.Color;
			
			if (textureEnabled)
				mask |= EffectMask.Texture;

			if (lightEnabled)
				mask |= EffectMask.Light;

			if (skinningEnabled)
				mask |= EffectMask.Skin;

			Effect effect = effects[mask];

			effect.Begin ();
			// Parameters a shader lacks are skipped. The world-view-projection combines the view
			// and projection cached by Draw with this node's world matrix.
			if (effect.Parameters["u_World"] != null) effect.Parameters["u_World"].SetValue (world);
			if (effect.Parameters["u_WorldViewProjection"] != null) effect.Parameters["u_WorldViewProjection"].SetValue (projection * view * world);
			// u_Diffuse is set without a null check, so every effect in the table must declare it.
			effect.Parameters["u_Diffuse"].SetValue (diffuse.ToVector4 ());

			if (lightEnabled)
			{
				effect.Parameters["u_LightDiffuse"].SetValue (lightDiffuse.ToVector4 ());
				effect.Parameters["u_LightDirection"].SetValue (lightDirection);
			}

			if (skinningEnabled)
			{
				// bone allocation is still dangerous,
				// it's hardcoded every place
				effect.Parameters["u_BoneColumn1"].SetValue (bones[0], boneCount);
				effect.Parameters["u_BoneColumn2"].SetValue (bones[1], boneCount);
				effect.Parameters["u_BoneColumn3"].SetValue (bones[2], boneCount);
				effect.Parameters["u_BoneColumn4"].SetValue (bones[3], boneCount);
			}

			// texture is not affecting parameters so far...
			graphicsDevice.Context.SetTexture (0, texture);
			
			// fold for finally
			lastEffect = effect;
		}
		
		public override void Prepare(GameTime gameTime)
		{
			
		}

		public override void Draw(SceneGraphManager sceneGraph, GameTime gameTime)
		{
			// Blending is enabled with source-alpha over destination for both passes.
			graphicsDevice.Context.Enable (EnableMode.Blend, true);
			BlendFunc orgBlend = graphicsDevice.Context.GetBlendFunc ();
			graphicsDevice.Context.SetBlendFunc (BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);

			// update effects
			foreach (var e in effects)
			{
				// View and projection are read from CurrentCamera, so a camera must be set before
				// drawing.
				if (e.Value.Parameters["u_View"] != null) e.Value.Parameters["u_View"].SetValue (sceneGraph.CurrentCamera.LookAt);
				view = sceneGraph.CurrentCamera.LookAt;
				
				if (e.Value.Parameters["u_Projection"] != null) e.Value.Parameters["u_Projection"].SetValue (sceneGraph.CurrentCamera.Projection);
				projection = sceneGraph.CurrentCamera.Projection;
			}

			// drawing opaque nodes
			transparent = false;
			// Each pass hands this object to every node, and nodes see Transparent false here and
			// true in the second pass.
			sceneGraph.Draw (this, gameTime);

			// drawing transparent nodes
			transparent = true;
			sceneGraph.Draw (this, gameTime);

			// Closes the effect begun by the last CommitChanges of the transparent pass.
			if (lastEffect != null)
			{
				lastEffect.End();
				lastEffect = null;
			}
		}
	}
}
