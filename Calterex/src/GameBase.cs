/*
 * Abstract base for the game loop. Run creates the game clock, calls Initialize once, then loops
 * without an exit condition, each pass checking system events, advancing the clock, and calling
 * Update then Draw. Subclasses supply those three hooks, assign the audio manager returned by
 * Sound, and may expose a UI container through GetLayout.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

using Hound;
using Hound.Input;
using Sce.PlayStation.HighLevel.UI;

namespace Calterex
{
	public abstract class GameBase : global::System.IDisposable
	{
		protected GameTime m_GameTime;
		protected AudioManager<CalterexTypes.Bgm, CalterexTypes.Se> m_AudioManager;

		public abstract void Initialize();
		public abstract void Update();
		public abstract void Draw();

		public AudioManager<CalterexTypes.Bgm, CalterexTypes.Se> Sound()
		{
			return m_AudioManager;
		}

		public Vector2 ScreenSize
		{
			get {
				return new Vector2(Director.Instance.GL.Context.Screen.Width, Director.Instance.GL.Context.Screen.Height); 
			}
		}

		public Vector2 VirtualScreenSize
		{
			get { return new Vector2(960, 640); }
		}
		
		/// <summary>
		/// GetViewWidth and GetViewHeight give 640 by 960, the virtual size's dimensions swapped.
		/// This matches the 640x960 corner SceneManager.InitializeSceneRect uses.
		/// </summary>
		public int GetViewWidth()
		{
			return 640;
		}

		public int GetViewHeight()
		{
			return 960;
		}

		public virtual ContainerWidget GetLayout()
		{
			return null;
		}
		
		public void Dispose() {}
		
		public void Run()
		{
			m_GameTime = new GameTime();

			Initialize();

			// Update always runs before Draw within a pass, so a subclass can create in its first
			// Update what Draw needs.
			while (true)
			{
				Sce.PlayStation.Core.Environment.SystemEvents.CheckEvents();
				
				// Frames are 20 ms apart (GameTime.Update takes frames per second).
				m_GameTime.Update(1000 / 20);
				Update();
				Draw();
			}
		}
	}
}
