/*
 * Runs several sequences side by side, calling their Update and Draw in ascending order and,
 * within one order, in the order they were started. Starting a sequence calls SetManager and Awake
 * at once, but only queues it in m_Add with state 1. The next Update first removes entries marked
 * -1 and calls Destroy on them, then moves the queued entries into m_Run, calling Initialize on
 * the new ones, and re-sorts. Stopping or changing a sequence only marks entries with -1, so they
 * are destroyed on a later Update.
 */
namespace Hound.Sequence
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// このシーケンスマネージャでは複数シーケンスの同時実行が可能です
	/// 
	/// Mgr.StartSequence(SeqA, 0);
	/// Mgr.StartSequence(SeqB, 1);
	/// Mgr.StartSequence(SeqC, 2);
	/// 
	/// 上記の指定でSeqAとSeqBとSeqCは同時に実行されます
	/// 
	/// orderで指定できる順番は0から小さい順に平行して実行されています
	/// </summary>
	public class SequenceMultiple : SequenceManager
	{
		// ※ このクラスをそのまま継承して作る場合は他のOrder値と重複しないように気をつける
		//    GameSequenceで0と1使ってるからねー

		protected class Running
		{
			public Sequence instance;
			public int order;
			public int timing;
			/// <summary>
			/// 1 means queued and not yet initialized, 0 means running, and -1 means marked for
			/// removal on the next Update.
			/// </summary>
			public int state;
		}

		protected List<Running> m_Run;
		/// <summary>
		/// Entries are moved out of this list into m_Run at the start of Update, so it is normally
		/// empty while sequences are being updated.
		/// </summary>
		protected List<Running> m_Add;

		public SequenceMultiple(Game game) : base(game) {
		}

		public override void Initialize() {
			m_Run = new List<Running>();
			m_Add = new List<Running>();
		}

		/// <summary>
		/// Calls Destroy on every queued and running sequence, whether or not it was ever
		/// initialized, and leaves both lists empty.
		/// </summary>
		public override void Destroy() {
			foreach(Running run in m_Add) {
				run.instance.Destroy();
				run.instance = null;
			}
			m_Add.Clear();
			foreach(Running run in m_Run) {
				run.instance.Destroy();
				run.instance = null;
			}
			m_Run.Clear();
		}

		public override void Update(GameTime gameTime) {
			// State == -1 のRunningをリストから削除します
			m_Run.RemoveAll(obj => {
				// Entries with a null instance are dropped without calling Destroy.
				if(obj.instance == null) {
					// 追加リストに登録されていたRunningが
					// ChangeSequenceの呼び出しで消されている場合もあります
					return true;
				} else if(obj.state == -1) {
					// 破棄
					obj.instance.Destroy();
					return true;
				}
				return false;
			});

			// 新しく始めるシーケンスをリストに追加して
			// orderに従って再ソートをします
			if(m_Add.Count > 0) {
				// Queued entries enter m_Run in the order they were added, and the sort below then
				// places them.
				while(m_Add.Count > 0) {
					Running run = m_Add[0];
					m_Add.RemoveAt(0);
					if(run.state == 1) { // 初めて登録される場合
						// 初期化を呼んで
						run.instance.Initialize();
						// 状態を初期化状態にしておきます
						run.state = 0;
					}
					// 実行中リストに追加しておきます
					m_Run.Add(run);
				}
				m_Add.Clear();
				// オーダーによってソートしておきます
				m_Run.Sort((x, y) => {
					// Sorts by order and then by timing, so within one order a sequence started
					// earlier is updated and drawn first.
					if(x.order < y.order) return -1;
					if(x.order > y.order) return  1;
					if(x.order == y.order) {
						if(x.timing < y.timing) return -1;
						if(x.timing > y.timing) return 1;
					}
					return 0;
				});
			}

			// 呼び出し順を考慮しないといけない
			foreach(Running run in m_Run) {
				run.instance.Update(gameTime);
			}
		}

		public override void Draw(GameTime gameTime) {
			// 呼び出し順を考慮しないといけない
			foreach(Running run in m_Run) {
				run.instance.Draw(gameTime);
			}
		}

		/// <summary>
		/// Replaces everything running with one sequence at order 0, but does nothing if the same
		/// object is already queued.
		/// </summary>
		public override void ChangeSequence(Sequence sequence) {
			if(sequence == null) {
				return;
			}

			// すでに終了していても削除してから新しいのを追加する
			foreach(var run in m_Add) {
				if(run.state == 1 && run.instance == sequence) {
					// 予約してるシーケンスと同じなら拒絶する
					return;
				}
			}
			// 予約に入ってたらキャンセルする
			foreach(var run in m_Run) {
				// Only entries already in m_Run are marked; entries still waiting in m_Add are
				// left as they are and will still start.
				run.state = -1;
			}
			AddRunning(sequence, 0);
		}

		public virtual void StartSequence(Sequence sequence) {
			StartSequence(sequence, 0);
		}

		public virtual void StartSequence(Sequence sequence, int order) {
			// A sequence that is queued or running is ignored, so the same object is not added
			// twice; one already marked -1 can be started again.
			if(sequence == null || AlreadyRunning(sequence)) {
				return;
			}
			AddRunning(sequence, order);
		}

		public virtual void StopSequence(Sequence sequence) {
			// ソートされる前に終了させられちゃうことがある
			// 予約に入ってたらキャンセルする
			m_Add.RemoveAll(obj => obj.instance == sequence);
			// 実行中だったら終了
			foreach(var run in m_Run) {
				// Only marks the entry; Destroy is called on the next Update.
				if(run.state != -1 && run.instance == sequence) {
					run.state = -1;
				}
			}
		}

		public virtual Sequence FindSequence(Type type) {
			foreach(Running run in m_Add) {
				// Compares exact runtime types, so a subclass of type does not match; queued
				// sequences are checked before running ones.
				if(run.state == 1 && run.instance.GetType() == type) {
					return run.instance;
				}
			}
			foreach(Running run in m_Run) {
				if(run.state == 0 && run.instance.GetType() == type) {
					return run.instance;
				}
			}
			return null;
		}

		private bool AlreadyRunning(Sequence sequence) {
			foreach(Running run in m_Add) {
				if(run.state == 1 && run.instance == sequence) {
					return true;
				}
			}
			foreach(Running run in m_Run) {
				if(run.state == 0 && run.instance == sequence) {
					return true;
				}
			}
			return false;
		}

		private void AddRunning(Sequence sequence, int order) {
			int timing = 0;

			// addのリストに含まれているかどうか
			foreach(Running r in m_Add) {
				// 終了していない
				if(r.state == 1 && r.order == order) {
					// Only live entries with the same order count: with timings 1 and 2 already
					// present at order 0, the new entry gets 3.
					timing = Math.Max(r.timing, timing);
				}
			}

			// 実行リストに含まれているかどうか
			foreach(Running r in m_Run) {
				// 終了していない
				if(r.state == 0 && r.order == order) {
					timing = Math.Max(r.timing, timing);
				}
			}

			((SequenceManager.ISetManager)sequence).SetManager(this);
			// Awake is called when the sequence is queued, while Initialize waits until the next
			// Update.
			sequence.Awake();

			Running run = new Running();
			// 新しいのを実行リストに登録しておく
			run.instance = sequence;
			run.order = order;
			run.timing = timing + 1;
			run.state = 1;
			m_Add.Add(run);
		}
	}
}
