/*
 * Base class for one game screen, with empty virtual hooks that SequenceManager calls: Awake when
 * it is queued, Initialize when it becomes current, Update and Draw each frame, and Destroy when
 * it is replaced.
 */
namespace Hound.Sequence
{
	public class Sequence : SequenceManager.ISetManager
	{
		public Game Game { get; private set; }
		public Graphics.GraphicsDevice GraphicsDevice {
			get { return this.Game.GraphicsDevice; }
		}
		public SequenceManager SequenceManager { get; private set; }

		public Sequence (Game game) {
			this.Game = game;
		}

		public virtual void Awake() {
		}
		public virtual void Initialize() {
		}
		public virtual void Destroy() {
		}
		public virtual void Update(GameTime gameTime) {
		}
		public virtual void Draw(GameTime gameTime) {
		}

		void SequenceManager.ISetManager.SetManager(SequenceManager seqmgr) {
			this.SequenceManager = seqmgr;
		}
	}
}
