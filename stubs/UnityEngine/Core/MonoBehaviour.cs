// Stand-in for UnityEngine (MonoBehaviour, coroutines), not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// As in the engine, the routine runs up to its first yield at once.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + go.objName + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			EngineLoop.coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in EngineLoop.coroutines.ToArray())
				if (ReferenceEquals(co.owner, this))
					co.Stop();
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	// A running routine with the stack of the IEnumerators it yielded. It waits on one thing at a
	// time: the next frame (null or any other value), the end of the frame, another Coroutine, or
	// an AsyncOperation.
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly List<Coroutine> waiters = new List<Coroutine>();
		internal object wait;
		internal int resumeFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool DueAfterUpdate
		{
			get { return !done && (wait == null ? resumeFrame <= Time.frameCount : wait is AsyncOperation op && op.isDone); }
		}

		internal void Stop()
		{
			done = true;
			EngineLoop.coroutines.Remove(this);
		}

		internal void Step()
		{
			wait = null;
			while (!done)
			{
				if (stack.Count == 0)
				{
					Finish();
					return;
				}
				IEnumerator e = stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					Finish();
					return;
				}
				if (done)
					return;
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (y is Coroutine child)
				{
					if (child.done)
						continue;
					wait = child;
					child.waiters.Add(this);
					return;
				}
				if (y is AsyncOperation op)
				{
					if (op.isDone)
						continue;
					wait = op;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					wait = y;
					return;
				}
				resumeFrame = Time.frameCount + 1;
				return;
			}
		}

		void Finish()
		{
			Stop();
			foreach (Coroutine w in waiters.ToArray())
				if (!w.done && ReferenceEquals(w.wait, this))
					w.Step();
			waiters.Clear();
		}
	}
}
