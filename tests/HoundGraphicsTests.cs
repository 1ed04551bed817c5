/*
 * Checks the engine's 2D and 3D drawing by reading back the state it leaves behind. That state
 * covers vertex data in private buffers, the context's blend, cull, depth, viewport and
 * framebuffer settings, the commands of sprite nodes, and pixel bytes, read through Peek where
 * they are private. Helpers write small sprite and model files field by field into temp folders
 * and load them through a ContentManager with the matching reader, so each test covers parsing and
 * playback together. Each test makes its own GraphicsDevice, so no context settings carry over
 * between tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Hound;
using Hound.Content;
using Hound.Graphics;
using Hound.SceneGraph;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;
using Xunit;
using Color = Hound.Color;

namespace Tests
{
	/// <summary>
	/// Hound's drawing: sprite batches, the sprite animation tree, the scene graph, the device
	/// wrapper, render to texture, effects and image/text to texture. What Hound computes is read
	/// from the state it keeps (the stand-in context keeps no draws).
	/// </summary>
	[Collection("game")]
	public class HoundGraphicsTests
	{
		private static Vector4 V4(object vertex, string field)
		{
			return (Vector4)Peek.Field(vertex, field);
		}

		/// <summary>
		/// The translator table maps characters to glyph indexes, 'A' to 1 and 'B' to 2, leaving
		/// glyph 0 empty; 67 entries reach 'B', code 66. FontHeight 12 is the line step, so the
		/// second line sits at y 212.
		/// </summary>
		private static SpriteFont SmallFont(Texture2D texture)
		{
			var table = new ushort[67];
			table['A'] = 1;
			table['B'] = 2;
			return new SpriteFont
			{
				FontHeight = 12,
				Texture = texture,
				TranslatorTable = table,
				Glyphs = new[]
				{
					new GlyphAttribute(),
					new GlyphAttribute { U1 = 0, V1 = 0, U2 = 6, V2 = 8, Offset = 1, Width = 6, Advance = 7 },
					new GlyphAttribute { U1 = 6, V1 = 0, U2 = 14, V2 = 8, Offset = 0, Width = 8, Advance = 9 },
				},
			};
		}

		[Fact]
		public void SpriteBatchesPackEachSpriteAndLeaveTheirBlend()
		{
			var device = new GraphicsDevice();
			var sheet = new Texture2D(64, 32, false, PixelFormat.Rgba);
			var batch = new FastSpriteBatch(device);

			batch.Begin(true);
			// Texcoord0 holds position, depth and rotation, and Texcoord1 the scaled size 32x16
			// and scaled origin (16,8). Texcoord2 holds the UVs over the 64x32 sheet, 16/64 = 0.25
			// and 8/32 = 0.25 wide, starting at u 0.5 because the horizontal flip begins at the
			// part's right edge, (16 + 16)/64.
			batch.Draw(sheet, new Vector2(10, 20), new Rectangle(16, 0, 16, 8), new Color(255, 0, 0, 255), 0.5f, new Vector2(8, 4), 2f, SpriteEffect.FlipHorizontally, 0.25f);
			batch.Draw(sheet, new Rectangle(100, 50, 30, 40), null, Color.White, 0.75f);
			batch.End();

			// Sorted by depth, deepest first: the 0.75 sprite fills vertices 0-3.
			IList v = Peek.Vertices(Peek.Field(batch, "vertexBuffer"));
			Assert.Equal(new Vector4(100, 50, 0.75f, 0), V4(v[0], "Texcoord0"));
			Assert.Equal(new Vector4(30, 40, 0, 0), V4(v[3], "Texcoord1"));
			Assert.Equal(new Vector4(0, 0, 1, 1), V4(v[3], "Texcoord2"));
			Assert.Equal(new Vector4(10, 20, 0.25f, 0.5f), V4(v[4], "Texcoord0"));
			Assert.Equal(new Vector4(32, 16, 16, 8), V4(v[7], "Texcoord1"));
			Assert.Equal(new Vector4(0.5f, 0, 0.25f, 0.25f), V4(v[7], "Texcoord2"));
			Assert.Equal(new Color(255, 0, 0, 255), Peek.Field(v[5], "Color"));
			Assert.Equal(BlendFuncFactor.OneMinusSrcAlpha, device.Context.GetBlendFunc().DstRgb);
			Assert.Null(device.Context.GetShaderProgram());

			batch.Begin();
			// A lands at 101 after its offset of 1, and B at 108, which is 100 + 1 + A's advance
			// 7. The newline restarts A at 101, one font height lower at 212.
			batch.DrawString(SmallFont(sheet), "AB\nA", new Vector2(100, 200), Color.White);
			batch.End();
			// Matched with Contains since glyph order in the buffer is not asserted; positions are
			// rounded and u values are scaled back by the 64-pixel sheet width.
			var glyphs = new List<Vector4>();
			for (int i = 0; i < 3; i++)
			{
				Vector4 at = V4(v[i * 4], "Texcoord0");
				Vector4 uv = V4(v[i * 4], "Texcoord2");
				glyphs.Add(new Vector4((float)Math.Round(at.X, 3), (float)Math.Round(at.Y, 3), uv.X * 64, uv.Z * 64));
			}
			Assert.Contains(new Vector4(101, 200, 0, 6), glyphs);
			Assert.Contains(new Vector4(108, 200, 6, 14), glyphs);
			Assert.Contains(new Vector4(101, 212, 0, 6), glyphs);

			var plain = new SpriteBatch(device);
			// Unlike FastSpriteBatch, this batch binds its shader in Begin. Additive blend sets
			// destination RGB to One, and after End blending stays on while the shader is unbound.
			plain.Begin(SpriteBlend.Additive);
			Assert.NotNull(device.Context.GetShaderProgram());
			plain.Draw(sheet, new Vector2(0, 0));
			plain.DrawString(SmallFont(sheet), "AB", new Vector2(0, 0), Color.White);
			plain.End();
			Assert.Equal(BlendFuncFactor.One, device.Context.GetBlendFunc().DstRgb);
			Assert.True(device.Context.IsEnabled(EnableMode.Blend));
			Assert.Null(device.Context.GetShaderProgram());
		}

		/// <summary>
		/// A sprite file as SpriteDataReader reads it: a 32x16 sheet, part 1 (0,0,16,8) and part 2
		/// (16,0,16,8) with origin (8,4); node 10 shows part 1 at (4,6) scaled 2, node 11 part 2 at
		/// (0,0); "walk" shows node 10 from 0 ms and node 11 from 100 ms, "idle" loops node 10.
		/// </summary>
		private static SpriteData LoadSprites(GraphicsDevice device)
		{
			string dir = HoundFiles.TempDir("sprite");
			System.IO.File.WriteAllBytes(Path.Combine(dir, "sheet.png"), HoundFiles.Png(32, 16, 255, 255, 255, 255));
			using (var w = new BinaryWriter(System.IO.File.Create(Path.Combine(dir, "anim.dat"))))
			{
				w.Write(1u);
				w.Write(7u);
				HoundFiles.ShortString(w, "sheet.png");
				w.Write(2u);
				// Each part row carries its ID and, after one fixed field, x, y, width, height and
				// origin.
				foreach (int[] part in new[] { new[] { 1, 0, 0, 16, 8, 0, 0 }, new[] { 2, 16, 0, 16, 8, 8, 4 } })
				{
					w.Write((uint)part[0]);
					w.Write(7u);
					for (int i = 1; i < part.Length; i++)
					{
						w.Write(part[i]);
					}
				}
				w.Write(2u);
				// Node rows are node ID, a fixed field, part ID, position, scale and angle, so
				// node 10 shows part 1 at (4,6) scaled 2 and node 11 shows part 2 at the origin.
				w.Write(10u); w.Write(1u); w.Write(1u); w.Write(4); w.Write(6); w.Write(2f); w.Write(2f); w.Write(0f);
				w.Write(11u); w.Write(1u); w.Write(2u); w.Write(0); w.Write(0); w.Write(1f); w.Write(1f); w.Write(0f);
				w.Write(2u);
				HoundFiles.ShortString(w, "walk");
				// The byte after each sequence name is its loop flag, 0 for walk and 1 for idle;
				// the key rows that follow give node ID and start time in ms.
				w.Write((byte)0);
				w.Write(2u);
				w.Write(10u); w.Write(0u);
				w.Write(11u); w.Write(100u);
				HoundFiles.ShortString(w, "idle");
				w.Write((byte)1);
				w.Write(1u);
				w.Write(10u); w.Write(0u);
			}
			var content = new ContentManager();
			content.Add(new SpriteDataReader(device));
			return content.Load<SpriteData>(dir + "/anim.dat");
		}

		/// <summary>
		/// A sprite manager with one layer, and the sprites of LoadSprites.
		/// </summary>
		private static SpriteLayer NewLayer(out SpriteManager manager, out SpriteData data)
		{
			var device = new GraphicsDevice();
			data = LoadSprites(device);
			manager = new SpriteManager(device);
			var layer = new SpriteLayer();
			manager.AddLayer(layer);
			return layer;
		}

		private static SpriteImageNode Shown(SpriteNode sequence)
		{
			// The image node sits two levels down and changes when the frame changes, so callers
			// fetch it again after each update.
			return (SpriteImageNode)sequence.GetChiledNode(0).GetChiledNode(0);
		}

		[Fact]
		public void SpriteDataFromItsFilePlaysThroughTheSpriteManager()
		{
			SpriteManager manager;
			SpriteData data;
			SpriteLayer layer = NewLayer(out manager, out data);
			SpriteNode walk = data.Sequences["walk"];
			layer.AddNode(walk);
			// Three 60 ms updates: node 10's image stays through the second, and node 11's shows
			// by the third, past its 100 ms key.
			var time = new GameTime { Elapsed = 60 };

			manager.Update(time);
			SpriteImageNode first = Shown(walk);
			Assert.Same(data.Textures[0], first.GetTexture());
			// Part 1's 16x8 scaled 2 is 32x16, placed at (4,6), so right 36 and bottom 22.
			Assert.Equal(new CRectI32(4, 6, 36, 22), first.GetAbsoluteCommand().DestinationRectangle);
			manager.Update(time);
			Assert.Same(first, Shown(walk));
			manager.Update(time);
			SpriteImageNode second = Shown(walk);
			manager.Draw(time);

			Assert.NotSame(first, second);
			Assert.Equal(new CRectI32(16, 0, 32, 8), second.GetAbsoluteCommand().SourceRectangle);
			Assert.Equal(new Vector2(8, 4), second.GetAbsoluteCommand().Origin);
			Assert.False(walk.GetIsPlay());
		}

		[Fact]
		public void LoopingSequenceOfOneFramePlays()
		{
			SpriteManager manager;
			SpriteData data;
			SpriteLayer layer = NewLayer(out manager, out data);
			SpriteNode idle = data.Sequences["idle"];
			layer.AddNode(idle);

			manager.Update(new GameTime { Elapsed = 60 });
			// idle loops its single key, so it still plays and keeps node 10's rectangle.
			manager.Update(new GameTime { Elapsed = 60 });

			Assert.Equal(new CRectI32(4, 6, 36, 22), Shown(idle).GetAbsoluteCommand().DestinationRectangle);
			Assert.True(idle.GetIsPlay());
		}

		[Fact]
		public void ChildOfATurnedSpriteTurnsAboutItsParent()
		{
			SpriteManager manager;
			SpriteData data;
			SpriteLayer layer = NewLayer(out manager, out data);
			SpriteNode walk = data.Sequences["walk"];
			walk.SetPosition(new Vector2(100, 100));
			walk.SetAngle((float)Math.PI / 2);
			layer.AddNode(walk);

			manager.Update(new GameTime { Elapsed = 60 });

			// The image's offset (4,6) turned a quarter: (-6,4) from its parent at (100,100).
			SpriteCommand image = Shown(walk).GetAbsoluteCommand();
			Assert.Equal(94f, image.Position.X, 3);
			Assert.Equal(104f, image.Position.Y, 3);
			Assert.Equal(Math.PI / 2, image.Rotation, 3);
		}

		[Fact]
		public void ViewRectangleShowsPartOfASpriteImage()
		{
			SpriteManager manager;
			SpriteData data;
			SpriteLayer layer = NewLayer(out manager, out data);
			SpriteNode walk = data.Sequences["walk"];
			layer.AddNode(walk);
			manager.Update(new GameTime { Elapsed = 30 });

			SpriteImageNode image = Shown(walk);
			// The 8x4 window (2,1)-(10,5) scaled 2 spans 16x8, and its destination moves by the
			// window's corner from (4,6) to (6,7), giving (6,7,22,15).
			image.SetViewRectangle(new CRectI32(2, 1, 10, 5));
			manager.Update(new GameTime { Elapsed = 30 });

			Assert.Equal(new CRectI32(2, 1, 10, 5), image.GetAbsoluteCommand().SourceRectangle);
			Assert.Equal(new CRectI32(6, 7, 22, 15), image.GetAbsoluteCommand().DestinationRectangle);
		}

		[Fact]
		public void ClonedSequencePlaysApartFromItsSource()
		{
			SpriteManager manager;
			SpriteData data;
			SpriteLayer layer = NewLayer(out manager, out data);
			var walk = (SpriteFrameNode)data.Sequences["walk"];

			// Clone gives the copy its own nodes, so only its image moves by (200,0): left 4
			// becomes 204, and both keep two frames.
			var copy = (SpriteFrameNode)walk.Clone();
			copy.SetPosition(new Vector2(200, 0));
			layer.AddNode(walk);
			layer.AddNode(copy);
			manager.Update(new GameTime { Elapsed = 60 });

			Assert.Equal(2u, walk.GetSpriteFrameNum());
			Assert.Equal(2u, copy.GetSpriteFrameNum());
			Assert.NotSame(Shown(walk), Shown(copy));
			Assert.Equal(4, Shown(walk).GetAbsoluteCommand().DestinationRectangle.Left);
			Assert.Equal(204, Shown(copy).GetAbsoluteCommand().DestinationRectangle.Left);
		}

		private static void WriteMatrix(BinaryWriter w, Matrix4 m)
		{
			foreach (float f in new[] { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 })
			{
				w.Write(f);
			}
		}

		/// <summary>
		/// A model file as ModelDataReader reads it: node 0 "root" with child 1 "arm" at (0,1,0),
		/// one triangle on the arm with an orange material; and an animation "walk" moving the arm
		/// to x = 0, 10, 20 at 0, 10, 20 ms.
		/// </summary>
		private static void WriteModel(string dir)
		{
			using (var w = new BinaryWriter(System.IO.File.Create(Path.Combine(dir, "robot.mdl"))))
			{
				w.Write(1u); w.Write(0u);
				w.Write(2u);
				// Node rows read as name, index, local matrix, then a child count with child
				// indexes: root has the one child 1, and arm is translated to (0,1,0) with no
				// children.
				HoundFiles.IntString(w, "root"); w.Write(0u); WriteMatrix(w, Matrix4.Identity); w.Write(1u); w.Write(1u);
				HoundFiles.IntString(w, "arm"); w.Write(1u); WriteMatrix(w, Matrix4.Translation(0, 1, 0)); w.Write(0u);
				w.Write(1u);
				w.Write(1u); w.Write((ushort)0); w.Write(3u);
				// Three vertices at x 0, 1 and 2 with y and z 0; the rest of each vertex is
				// written as fixed values.
				for (int i = 0; i < 3; i++)
				{
					w.Write((float)i); w.Write(0f); w.Write(0f);
					w.Write(0f); w.Write(0f); w.Write(0f); w.Write(0f);
					w.Write(0);
					w.Write(0f); w.Write(0f); w.Write(1f);
					w.Write(0xFFFFFFFFu);
					for (int k = 0; k < 10; k++)
					{
						w.Write(0f);
					}
				}
				w.Write(3u); w.Write(0u); w.Write(1u); w.Write(2u);
				w.Write(1u);
				// Diffuse colour as floats 1, 0.5, 0, 1, which the draw reports as (255,128,0)
				// combined with the node's alpha 128.
				foreach (float f in new[] { 1f, 0.5f, 0f, 1f })
				{
					w.Write(f);
				}
				for (int k = 0; k < 12; k++)
				{
					w.Write(0f);
				}
				w.Write(0f); w.Write(false);
				w.Write(0); w.Write(0);
				w.Write(1u); w.Write(0); w.Write(3u); w.Write(0u); w.Write(3u); w.Write(0u);
			}
			using (var w = new BinaryWriter(System.IO.File.Create(Path.Combine(dir, "walk.anim"))))
			{
				HoundFiles.IntString(w, "walk");
				w.Write(1u);
				HoundFiles.IntString(w, "arm");
				w.Write(3u);
				// Keys at 0, 10 and 20 ms translate the arm to x 0, 10 and 20, keeping its y of 1.
				foreach (int t in new[] { 0, 10, 20 })
				{
					w.Write((uint)t);
					WriteMatrix(w, Matrix4.Translation(t, 1, 0));
				}
				w.Write(0u); w.Write(0u); w.Write(0u); w.Write(0u);
			}
		}

		[Fact]
		public void ModelFileAnimatesAndDrawsThroughTheSceneGraph()
		{
			var device = new GraphicsDevice();
			string dir = HoundFiles.TempDir("model");
			WriteModel(dir);
			var content = new ContentManager();
			content.Add(new ModelDataReader(device));
			content.Add(new ModelAnimationDataReader());
			var model = content.Load<ModelData>(dir + "/robot.mdl");
			var walk = content.Load<ModelAnimationData>(dir + "/walk.anim");
			// Position (1,2,3) plus the arm's key (t,1,0) gives the world translation (t+1,3,3).
			var robot = new ModelNode { Position = new Vector3(1, 2, 3), Color = new Color(255, 255, 255, 128) };
			robot.AttachModelData(model);
			robot.AttachAnimationData("walk", walk);
			robot.Animated = true;
			// Played once without looping, so reaching the 20 ms key sets AnimationEnd.
			robot.PlayAnimation("walk", false, 1f, 0f, false);
			var camera = new CameraNode { Position = new Vector3(0, 0, 10), Target = Vector3.Zero, Up = Vector3.UnitY, Fovy = 1f, Aspect = 1.5f, NearClip = 0.1f, FarClip = 100f };
			var scene = new SceneGraphManager();
			scene.AddNode(camera);
			scene.AddNode(robot);
			scene.CurrentCamera = camera;
			var draw = new BasicDrawEvent(device);
			scene.AddDrawEvent(draw);
			var time = new GameTime { Elapsed = 10 };

			Assert.Same(model.NodeList[0], model.NodeList[1].Parent);
			scene.Update(time);
			scene.Draw(time);
			// After one 10 ms update the arm is at the 10 ms key: 10 + 1 = 11.
			Assert.Equal(new Vector3(11, 3, 3), new Vector3(draw.World.M41, draw.World.M42, draw.World.M43));
			scene.Update(time);
			scene.Draw(time);

			// The last key, at 20 ms.
			Assert.Equal(new Vector3(21, 3, 3), new Vector3(draw.World.M41, draw.World.M42, draw.World.M43));
			Assert.True(robot.AnimationEnd);
			Assert.Equal(new Color(255, 128, 0, 128), draw.Diffuse);
			Assert.False(draw.TextureEnabled);
			Assert.Null(device.Context.GetShaderProgram());
		}

		[Fact]
		public void GraphicsDeviceFitsTheViewAndMapsCullingToTheContext()
		{
			var device = new GraphicsDevice();
			GraphicsContext context = device.Context;

			// AspectInside fits 640x480 to the 544-pixel height: 640 x 544 / 480 is about 725
			// wide, centred at x (960 - 725) / 2, about 117. The density 1.5 is 960 / 640.
			device.SetViewport(new ImageRect(0, 0, 640, 480), ViewType.AspectInside);
			Assert.Equal(new ImageRect(117, 0, 725, 544), context.GetViewport());
			Assert.Equal(640, device.ViewWidth);
			Assert.Equal(1.5f, device.ViewDensity.X);
			// NoStretch keeps the size and counts y from the bottom: 544 - 20 - 200 = 324.
			device.SetViewport(new ImageRect(10, 20, 300, 200), ViewType.NoStretch);
			Assert.Equal(new ImageRect(10, 324, 300, 200), context.GetViewport());

			// The context stores the opposite face direction: the device's CW becomes CCW there
			// and CCW becomes CW, while None turns culling off.
			Assert.Equal(CullMode.CW, device.RenderState.CullMode);
			Assert.Equal(CullFaceDirection.CCW, context.GetCullFace().Direction);
			device.RenderState.CullMode = CullMode.CCW;
			Assert.Equal(CullFaceDirection.CW, context.GetCullFace().Direction);
			Assert.Equal(CullMode.CCW, device.RenderState.CullMode);
			device.RenderState.CullMode = CullMode.None;
			Assert.False(context.IsEnabled(EnableMode.CullFace));
			Assert.Equal(CullMode.None, device.RenderState.CullMode);

			device.RenderState.ZWriteEnabled = false;
			device.RenderState.ZEnabled = false;
			Assert.False(context.GetDepthFunc().WriteMask);
			Assert.False(context.IsEnabled(EnableMode.DepthTest));
			Assert.Equal(CompFunc.LessEqual, device.RenderState.ZFunc);
		}

		[Fact]
		public void RenderStateDepthFunctionReadsBackWhatWasSet()
		{
			var device = new GraphicsDevice();

			foreach (CompFunc func in new[] { CompFunc.Never, CompFunc.LessEqual, CompFunc.Always })
			{
				device.RenderState.ZFunc = func;
				Assert.Equal(func, device.RenderState.ZFunc);
			}
			device.RenderState.ZFunc = CompFunc.Always;
			Assert.Equal(DepthFuncMode.Always, device.Context.GetDepthFunc().Mode);
		}

		[Fact]
		public void OffscreenRenderTargetsItsTextureAndRestoresTheScreen()
		{
			var device = new GraphicsDevice();
			device.RenderState.CullMode = CullMode.CCW;
			// A 100x50 target gets a 128x64 texture, the next powers of two, while Width stays
			// 100.
			var target = new OffscreenRender2D(100, 50);

			// Between Begin and End the context draws into the target's framebuffer with a 100x50
			// viewport and culling off. End restores the screen, the 960x544 viewport and the CCW
			// culling set before.
			target.Begin(device);
			FrameBuffer during = device.Context.GetFrameBuffer();
			ImageRect viewport = device.Context.GetViewport();
			CullMode culling = device.RenderState.CullMode;
			Image picture = target.ResolveImage();
			target.End();

			Assert.Equal(128, target.GetTarget().Width);
			Assert.Equal(64, target.GetTarget().Height);
			Assert.Equal(100, target.Width);
			Assert.NotSame(device.Context.Screen, during);
			Assert.Equal(128, during.Width);
			Assert.Equal(new ImageRect(0, 0, 100, 50), viewport);
			Assert.Equal(CullMode.None, culling);
			Assert.Equal(100, picture.Size.Width);
			Assert.Equal(50, picture.Size.Height);
			Assert.Same(device.Context.Screen, device.Context.GetFrameBuffer());
			Assert.Equal(new ImageRect(0, 0, 960, 544), device.Context.GetViewport());
			Assert.Equal(CullMode.CCW, device.RenderState.CullMode);
			Assert.Null(target.ResolveImage());
		}

		[Fact]
		public void EffectManagerPlaysEachFrameOfASequence()
		{
			var device = new GraphicsDevice();
			var list = new EffectList();
			// One 64x32 texture is cut into two 16x16 parts side by side; frame i shows part i,
			// and hit shows frames 0 and 1 with times 100 and 200.
			list.AssetList.Add(new EffectAsset { Texture = new Texture2D(64, 32, false, PixelFormat.Rgba) });
			for (int i = 0; i < 2; i++)
			{
				list.PartsList.Add(new EffectParts { AssetID = 0, X = 16 * i, Y = 0, Width = 16, Height = 16 });
				var frame = new EffectFrame();
				frame.FrameList.Add(new EffectFrameParts { PartsID = i });
				list.FrameList.Add(frame);
			}
			var hit = new EffectSequence();
			hit.FrameList.Add(new EffectSequenceFrame { FrameID = 0, Time = 100 });
			hit.FrameList.Add(new EffectSequenceFrame { FrameID = 1, Time = 200 });
			list.SequenceList["hit"] = hit;
			var effects = new EffectManager(device, list);
			effects.Initialize();
			var elements = (IList)Peek.Field(effects, "elements");
			IList v = null;

			effects.PlaySequence("hit", new Vector3(1, 2, 3));
			effects.Update(new GameTime { Elapsed = 0 });
			v = Peek.Vertices(Peek.Field(effects, "vertexBuffer"));
			Assert.Single(elements);
			Assert.Equal(new Vector3(1, 2, 3), Peek.Field(v[0], "Position"));
			// Texcoord1 is the part's UV rectangle: part 0 spans (0,0) to (0.25,0.5), as 16/64 =
			// 0.25 and 16/32 = 0.5; part 1 starts at u 0.25.
			Assert.Equal(new Vector4(0, 0, 0.25f, 0.5f), V4(v[3], "Texcoord1"));
			effects.Update(new GameTime { Elapsed = 150 });
			v = Peek.Vertices(Peek.Field(effects, "vertexBuffer"));
			Assert.Single(elements);
			Assert.Equal(new Vector4(0.25f, 0, 0.5f, 0.5f), V4(v[0], "Texcoord1"));
			effects.Draw(new GameTime());
			// At 250 ms in total the sequence is past its last time, 200, so its element is gone
			// and the draw list is empty.
			effects.Update(new GameTime { Elapsed = 100 });

			Assert.Empty(elements);
			Assert.Equal(0, Peek.Field(effects, "drawListCount"));
		}

		[Fact]
		public void ResolveGraphicsPremultipliesClipsScalesAndRendersText()
		{
			// Four RGBA pixels: half-alpha (200,100,50), fully transparent (10,20,30), opaque blue
			// and opaque (7,8,9).
			byte[] colours = HoundFiles.Png(4, 1, new byte[] { 200, 100, 50, 128, 10, 20, 30, 0, 0, 0, 255, 255, 7, 8, 9, 255 });

			Texture2D premultiplied = ResolveGraphics.PremultipliedRendering(colours);
			Texture2D clipped = ResolveGraphics.ClippedRendering(colours, new Rectangle(2, 0, 2, 1));
			ImageAsset clippedAsset = ResolveGraphics.ClippedImaging(colours, new Rectangle(2, 0, 2, 1));
			Texture2D scaled = ResolveGraphics.ScaledRendering(colours, 2, 3);
			var font = new Font(FontAlias.System, 20, FontStyle.Regular);
			// Two text lines of size 20 give height 40; the first pixel is opaque blue, the colour
			// passed after white.
			Texture2D text = ResolveGraphics.FontRendering(font, "ab\ncde", Color.White, new Color(0, 0, 255, 255), Anchor.CenterTop);

			// Premultiplying scales colour by alpha / 255: 200 x 128 / 255 = 100.4 gives 100, then
			// 50 and 25. Alpha 0 zeroes its pixel, and opaque pixels stay as they are.
			Assert.Equal(new byte[] { 100, 50, 25, 128, 0, 0, 0, 0, 0, 0, 255, 255, 7, 8, 9, 255 }, Peek.Pixels(premultiplied));
			Assert.Equal(new byte[] { 0, 0, 255, 255, 7, 8, 9, 255 }, Peek.Pixels(clipped));
			Assert.Equal(2, clippedAsset.Width);
			Assert.Equal(8, scaled.Width);
			Assert.Equal(3, scaled.Height);
			Assert.Equal(30, text.Width);
			Assert.Equal(40, text.Height);
			Assert.Equal(new byte[] { 0, 0, 255, 255 }, new ArraySegment<byte>(Peek.Pixels(text), 0, 4).ToArray());
		}
	}
}
