/*
 * Runs iterator-based coroutines one step per Run call. StartCoroutine queues an enumerator, and
 * Run moves queued ones into the active list up to ParallelCount, then advances each active fiber
 * once unless it is stopped or waiting. A yielded int skips that many Run calls, and a yielded
 * ICoroutine is polled until Wait returns false. A yielded enumerator becomes a child fiber that
 * the parent waits on. Finished and stopped fibers are removed at the end of each Run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Hound.Sequence
{
	public class CoroutineManager
	{
		private class Fiber
		{
			public System.Collections.IEnumerator method;
			public string name;
			public bool stop;
			public System.Collections.IEnumerator waitmethod;
			public ICoroutine waitcoroutine;
			public int waitcnt;
			public static Fiber Create(System.Collections.IEnumerator e)
			{
				Fiber p = new Fiber();
				p.method = e;
				string methodname = e.ToString();
				// The name is the text between the first '<' and the last '>' of the enumerator's
				// ToString, so "A+<Walk>x" gives "Walk"; a ToString without '>' makes Substring
				// throw.
				int start = methodname.IndexOf("<") + 1;
				int end = methodname.LastIndexOf(">");
				p.name = methodname.Substring(start, end - start);
				return p;
			}
		}
		private List<Fiber> m_List;
		private Queue<System.Collections.IEnumerator> m_Add;
		private Queue<System.Collections.IEnumerator> m_Waits;
		public int Works
		{
			get { return m_List.Count + m_Add.Count; }
		}
		/// <summary>
		/// 並行処理数 0で制限なし
		/// </summary>
		public int ParallelCount { get; set; }

		public CoroutineManager()
		{
			m_List = new List<Fiber>();
			m_Add = new Queue<System.Collections.IEnumerator>();
			m_Waits = new Queue<System.Collections.IEnumerator>();
			this.ParallelCount = 0;
		}
		public void Run()
		{
			System.Collections.IEnumerator e;
			while (m_Add.Count > 0)
			{
				if (this.ParallelCount > 0)
				{
					if (m_List.Count >= this.ParallelCount)
					{
						break;
					}
				}
				e = m_Add.Dequeue();
				m_List.Add(Fiber.Create(e));
			}
			object current;
			foreach (Fiber fiber in m_List)
			{
				if (fiber.stop)
				{
					fiber.method = null;
					continue;
				}
				if (fiber.waitcnt > 0)
				{
					fiber.waitcnt--;
					continue;
				}
				if (fiber.waitcoroutine != null)
				{
					if (fiber.waitcoroutine.Wait())
					{
						continue;
					}
					fiber.waitcoroutine = null;
				}
				if (fiber.waitmethod != null)
				{
					// The child counts as finished once Run has removed it from m_List, so the
					// parent resumes on the first Run after that removal.
					if (m_List.Find(obj => obj.method == fiber.waitmethod) != null)
					{
						continue;
					}
					fiber.waitmethod = null;
				}
				if (fiber.method.MoveNext())
				{
					current = fiber.method.Current;
					if (current is int)
					{
						fiber.waitcnt = (int)current;
					}
					else if (current is ICoroutine)
					{
						fiber.waitcoroutine = (ICoroutine)current;
					}
					else if (current is System.Collections.IEnumerator)
					{
						fiber.waitmethod = (System.Collections.IEnumerator)current;
						// Children are collected in m_Waits and added after the loop because
						// m_List cannot change during foreach; they are not held back by
						// ParallelCount.
						m_Waits.Enqueue(fiber.waitmethod);
					}
				}
				else
				{
					fiber.method = null;
				}
			}
			while (m_Waits.Count > 0)
			{
				e = m_Waits.Dequeue();
				m_List.Add(Fiber.Create(e));
			}
			m_List.RemoveAll(obj => obj.method == null);
		}
		public void StartCoroutine(System.Collections.IEnumerator coroutine)
		{
			m_Add.Enqueue(coroutine);
		}
		public void StopCoroutine(string coroutinename)
		{
			Fiber fiber = m_List.Find(obj => obj.name == coroutinename);
			if (fiber != null)
			{
				fiber.stop = true;
			}
		}
		public void StopAll()
		{
			// Coroutines still queued in m_Add are kept and start on the next Run.
			m_List.Clear();
		}
	}
	//コルーチン
	public class WaitForSeconds : ICoroutine
	{
		private Stopwatch stopwatch;
		private float waitseconds;
		public WaitForSeconds(float seconds)
		{
			waitseconds = seconds;
			stopwatch = new Stopwatch();
			stopwatch.Start();
		}
		/// <summary>
		/// The stopwatch starts at construction, so the wait counts from when the object is
		/// created, not from when it is yielded.
		/// </summary>
		public virtual bool Wait()
		{
			float seconds = stopwatch.ElapsedMilliseconds / 1000f;
			if (seconds >= waitseconds)
			{
				return false;
			}
			return true;
		}
	}
}
