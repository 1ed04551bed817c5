/*
 * Owns the GameEngine2D scene tree and the UI layer, and switches scenes by integer id. Initialize
 * builds a director scene holding a root scene and a WindowBox, both rotated a quarter-turn and
 * fitted to the virtual screen, and sets up UISystem with a clipped panel exposed as RootWidget.
 * An id maps to a registered SceneBase instance or to a type created on demand with the game as
 * constructor argument. One current scene is swapped through NextScene, while sub-scenes run
 * beside it through CallScene and ExitScene. Update passes touch to the UI, updates sub-scenes
 * with negative order, performs a queued switch, updates the current scene and the director, and
 * then updates sub-scenes with order zero or more.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;

namespace Calterex
{
	public class SceneManager
	{
		private GameBase m_Game;
		/// <summary>
		/// A registered instance takes precedence over a registered type for the same id.
		/// </summary>
		private Dictionary<int, SceneBase> m_SceneList;
		private Dictionary<int, Type> m_SceneType;
		private Sce.PlayStation.HighLevel.GameEngine2D.Scene m_RootScene;
		private WindowBox m_WindowBox;
		public ContainerWidget RootWidget { get; private set; }
		
		private SceneBase m_CurrentScene;
		private SceneBase m_NextScene;

		// 同時に複数のシーンを起動できる
		private List<int> SubSceneIdx;
		/// <summary>
		/// SubSceneIdx keeps activation order for updating, and SubSceneList maps the same ids to
		/// their instances. The two are always changed together.
		/// </summary>
		private Dictionary<int,SceneBase> SubSceneList;
		
		private Vector2 virtualScreenSize;


		public void Initialize(GameBase game, Vector2 virtualScreenSize)
		{
			m_Game = game;
			this.virtualScreenSize = virtualScreenSize;

			m_SceneList = new Dictionary<int, SceneBase>();
			m_SceneList.Clear();
			
			m_SceneType = new Dictionary<int, Type>();
			m_SceneType.Clear();

			SubSceneIdx = new List<int>();
			SubSceneList = new Dictionary<int, SceneBase>();
			SubSceneList.Clear();
			
			
			var scene = new Sce.PlayStation.HighLevel.GameEngine2D.Scene();
			m_RootScene = new Sce.PlayStation.HighLevel.GameEngine2D.Scene();
			m_WindowBox = new WindowBox(game, m_RootScene);
			// (cos 90°, sin 90°) is roughly the unit vector (0, 1), a quarter-turn given to both
			// the root scene and the WindowBox.
			m_RootScene.Rotation = new Vector2(
					FMath.Cos(FMath.Radians(90)),
					FMath.Sin(FMath.Radians(90)));
			m_WindowBox.Rotation = new Vector2(
					FMath.Cos(FMath.Radians(90)),
					FMath.Sin(FMath.Radians(90)));
			
			// アスペクトを崩さす，横方向を実モニタに合わせる場合
			float literalviewWidth = Director.Instance.GL.Context.Screen.Width;
			float literalviewHeight = Director.Instance.GL.Context.Screen.Height;
			// The smaller ratio decides which axis fills the screen without distortion. For
			// example, a 960x544 screen with a 960x640 virtual size gives propW 1.0 and propH
			// 0.85, so the else branch fits the 640-unit height.
			float propW = Director.Instance.GL.Context.Screen.Width / virtualScreenSize.X;
			float propH = Director.Instance.GL.Context.Screen.Height / virtualScreenSize.Y;
			
			if( propW <= propH ) {
				//横方向から比較し幅を仮想スクリーンに合わせる
				m_RootScene.Camera2D.SetViewFromWidthAndCenter(virtualScreenSize.X,virtualScreenSize/2);
				// The WindowBox camera uses real screen pixels, while the root scene uses virtual
				// units.
				m_WindowBox.Camera2D.SetViewFromWidthAndCenter(literalviewWidth,new Vector2(literalviewWidth,literalviewHeight)/2);
			} else {
				//縦方向から比較し高さを仮想スクリーンに合わせる
				m_RootScene.Camera2D.SetViewFromHeightAndCenter(virtualScreenSize.Y,virtualScreenSize/2);
				m_WindowBox.Camera2D.SetViewFromHeightAndCenter(literalviewHeight,new Vector2(literalviewWidth,literalviewHeight)/2);						
			}
			
			Director.Instance.RunWithScene(scene, true);
			scene.AddChild(m_RootScene);
			scene.AddChild(m_WindowBox);
			this.m_WindowBox.ResetBox ();
			
			
			// UIシステムの初期化 UISystemを使用するには他の使用GLリソースより先に初期化すべし
			UISystem.Initialize(Director.Instance.GL.Context);
			var uiscene = new Sce.PlayStation.HighLevel.UI.Scene();
			UISystem.SetScene(uiscene, null);
			
			// UIの初期化
			Rectangle rc = InitializeSceneRect();
			// The panel's Y is set to the rectangle's Y plus its height and its size takes the
			// negated height. It therefore spans the rectangle's vertical range measured from the
			// other edge.
			Panel panel = new Panel();
			panel.Clip = true;	// クリッピングを行う
			panel.SetPosition(rc.X, rc.Y + rc.Height);
			panel.SetSize(rc.Width, -rc.Height);	// 高さのがマイナス値
			uiscene.RootWidget.AddChildLast(panel);
			
			RootWidget = panel;
			
		}
		
		/// <summary>
		/// Holds the first touch of the latest frame that had touches, or null.
		/// </summary>
		Sce.PlayStation.Core.Input.TouchData? touchData;
		
		public void Update(int elapsedtime)
		{
			var touchdata = Sce.PlayStation.Core.Input.Touch.GetData(0);
			// Only the first touch point is remembered. When touches vanish while that touch was
			// Down or Move, a copy marked Up is appended, so the UI sees a release. The stored
			// touch is then cleared, so this happens once.
			if (touchdata.Count > 0) {
				touchData = touchdata[0];
			} else if (touchData != null) {
				if (touchData.Value.Status == Sce.PlayStation.Core.Input.TouchStatus.Down ||
					touchData.Value.Status == Sce.PlayStation.Core.Input.TouchStatus.Move) {
					var td = (Sce.PlayStation.Core.Input.TouchData)touchData;
					td.Status = Sce.PlayStation.Core.Input.TouchStatus.Up;
					touchdata.Add(td);
				}
				touchData = null;
			}

			// Exceptions from UISystem.Update are swallowed so the scene updates below still run
			// this frame.
			try {
				UISystem.Update(touchdata);
			} catch(Exception) {
				// なぜか例外が
			}
			
			// サブシーンの更新
			for (int no=0; no<SubSceneIdx.Count; no++) {
				SceneBase subscene = SubSceneList[SubSceneIdx[no]];
				if (subscene.Order() < 0) {
					subscene.Update(elapsedtime);
				}
			}
			
			// The old scene is removed with cleanup and destroyed. The new one is added, its
			// camera fitted and its Initialize called before its first Update in this same frame.
			// A scene must have been queued before the first Update, since m_CurrentScene is
			// updated unconditionally.
			if (m_NextScene != null) {
				if (m_CurrentScene != null) {
					m_RootScene.RemoveChild(m_CurrentScene, true);
					m_CurrentScene.Destroy();
					m_CurrentScene = null;
					GC.Collect();
				}

				m_RootScene.AddChild(m_NextScene);

				m_CurrentScene = m_NextScene;
				InitializeSceneCustom(m_CurrentScene);
				m_CurrentScene.Initialize();
				m_NextScene = null;
				GC.Collect();
			}
			m_CurrentScene.Update(elapsedtime);
			
			Director.Instance.Update();
			
			// サブシーンは別途
			for (int no=0; no<SubSceneIdx.Count; no++) {
				SceneBase subscene = SubSceneList[SubSceneIdx[no]];
				if (subscene.Order() >= 0) {
					subscene.Update(elapsedtime);
				}
			}
		}
		
		public void Draw()
		{
			// The 2D scenes render first and the UI is drawn over them before the buffers swap.
			Director.Instance.Render();
			UISystem.Render();
			Director.Instance.GL.Context.SwapBuffers();
			Director.Instance.PostSwap();
		}
		
		/// <summary>
		/// Dictionary.Add throws on a duplicate id. A registered instance is reused on every call,
		/// while a registered type yields a new object each time.
		/// </summary>
		public void EntryScene(int no, SceneBase scene)
		{
			m_SceneList.Add(no, scene);
		}
		
		public void EntryScene(int no, Type scenetype)
		{
			m_SceneType.Add(no, scenetype);
		}
		
		/// <summary>
		/// Only queues the scene. The type form runs the constructor immediately, and if this is
		/// called twice before Update, the later scene is the one that becomes current.
		/// </summary>
		public void NextScene(int no)
		{
			if (!m_SceneList.ContainsKey(no)) {
				m_NextScene = (SceneBase)Activator.CreateInstance(m_SceneType[no], m_Game);
			} else
				m_NextScene = m_SceneList[no];
		}
		
		/// <summary>
		/// Ignored while the id is already active. order is stored on the scene and used as its
		/// child order in the root scene, and sub-scenes below 0 update before the current scene.
		/// </summary>
		public void CallScene(object g, int no, int order)
		{
			if (!SubSceneIdx.Contains(no)) {
				SceneBase subscene = null;
				if (m_SceneList.ContainsKey(no)) {
					subscene = m_SceneList[no];
				} else {
					subscene = (SceneBase)Activator.CreateInstance(m_SceneType[no], m_Game);
				}
				subscene.Order(order);
				m_RootScene.AddChild(subscene, order);
				InitializeSceneCustom(subscene); // initialize camera
				subscene.Initialize();
				SubSceneIdx.Add(no);
				SubSceneList.Add(no, subscene);
			}
		}

		public void CallScene(object g, int no)
		{
			if (!SubSceneIdx.Contains(no)) {
				SceneBase subscene = null;
				if (m_SceneList.ContainsKey(no)) {
					subscene = m_SceneList[no];
				} else {
					subscene = (SceneBase)Activator.CreateInstance(m_SceneType[no], m_Game);
				}
				// Without an explicit order, the scene's own Order() value is used.
				m_RootScene.AddChild(subscene, subscene.Order());
				InitializeSceneCustom(subscene); // initialize camera
				subscene.Initialize();
				SubSceneIdx.Add(no);
				SubSceneList.Add(no, subscene);
			}
		}
		
		/// <summary>
		/// A no-op when the id is not active. Destroy runs before the scene is removed from the
		/// root.
		/// </summary>
		public void ExitScene(object g, int no)
		{
			if (SubSceneIdx.Contains(no)) {
				SceneBase subscene = SubSceneList[no];
				subscene.Destroy();
				m_RootScene.RemoveChild(subscene, true);
				SubSceneIdx.Remove(no);
				
				SubSceneList.Remove(no);
				GC.Collect();
			}
		}

		public SceneBase CurrentScene()
		{
			return m_CurrentScene;
		}

		/// <summary>
		/// Returns null unless the id is currently active.
		/// </summary>
		public SceneBase SubScene(int no)
		{
			if (SubSceneIdx.Contains(no))
				return SubSceneList[no];
			else
				return null;
		}

		public void Pause()
		{
			Director.Instance.Pause();
		}

		/// <summary>
		/// Applies the same fit rule Initialize uses for the root scene to each scene as it is
		/// activated.
		/// </summary>
		private void InitializeSceneCustom(SceneBase scene)
		{
			// アスペクトを崩さす，横方向を実モニタに合わせる場合
			float propW = Director.Instance.GL.Context.Screen.Width / virtualScreenSize.X;
			float propH = Director.Instance.GL.Context.Screen.Height / virtualScreenSize.Y;
			
			if( propW <= propH ) {
				//横方向から比較し幅を仮想スクリーンに合わせる
				scene.Camera2D.SetViewFromWidthAndCenter(virtualScreenSize.X,virtualScreenSize/2);
			} else {
				//縦方向から比較し高さを仮想スクリーンに合わせる
				scene.Camera2D.SetViewFromHeightAndCenter(virtualScreenSize.Y,virtualScreenSize/2);
			}
			
		}

		/// <summary>
		/// Passes the screen size and the virtual corners (0,0) and (640,960) through
		/// LocalScreen.Point. Width and height are plain differences, so they may be negative.
		/// </summary>
		private Rectangle InitializeSceneRect()
		{
			Vector2 leftbottom = new Vector2(Director.Instance.GL.Context.Screen.Width, Director.Instance.GL.Context.Screen.Height);
			Vector2 p1 = LocalScreen.Point(m_RootScene, leftbottom, new Vector2(0,0));
			Vector2 p2 = LocalScreen.Point(m_RootScene, leftbottom, new Vector2(640,960));
			return new Rectangle(p1.X, p1.Y, p2.X-p1.X, p2.Y-p1.Y);
		}

	}
}
