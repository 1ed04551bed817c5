/*
 * Runs one current Sequence and swaps in a queued one at the start of the next Update, so a screen
 * that asks for a change still finishes its current frame. The new sequence gets Initialize after
 * the old one's Destroy and is updated in that same frame. Only the last ChangeSequence call
 * before an Update takes effect.
 */
namespace Hound.Sequence
{
	public class SequenceManager
	{
		protected Game m_Game;
		protected Sequence m_Current;
		protected Sequence m_Change;

		public SequenceManager (Game game) {
			this.m_Game = game;
		}

		public virtual void Initialize() {
			this.m_Current = null;
			this.m_Change = null;
		}

		public virtual void Destroy() {
			if (this.m_Current != null) {
				this.m_Current.Destroy();
				this.m_Current = null;
			}
		}

		public virtual void Update(GameTime gameTime) {
			if (this.m_Change != null) {
				if (this.m_Current != null) {
					this.m_Current.Destroy();
					this.m_Current = null;
				}
				this.m_Change.Initialize();
				this.m_Current = this.m_Change;
				this.m_Change = null;
			}
			if (this.m_Current != null) {
				this.m_Current.Update(gameTime);
			}
		}

		public virtual void Draw(GameTime gameTime) {
			if (this.m_Current != null) {
				this.m_Current.Draw(gameTime);
			}
		}

		public virtual void ChangeSequence(Sequence sequence) {
			if (sequence == null) {
				return;
			}
			// A later call overwrites this field. The earlier sequence has already had Awake but
			// never gets Initialize or Destroy.
			this.m_Change = sequence;
			((ISetManager)this.m_Change).SetManager(this);
			this.m_Change.Awake();
		}

		protected internal interface ISetManager
		{
			void SetManager(SequenceManager seqmgr);
		}
	}
}
