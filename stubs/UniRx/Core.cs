// Stand-in for UniRx (core types and engine-loop scheduling), not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	/// <summary>
	/// Unlike UniRx's observer, this one has no OnError, so errors never travel through these
	/// streams.
	/// </summary>
	public interface IObserver<T>
	{
		void OnNext(T value);
		void OnCompleted();
	}

	public interface IObservable<T>
	{
		IDisposable Subscribe(IObserver<T> observer);
	}

	public struct Unit
	{
	}

	public enum FrameCountType
	{
		Update
	}

	// Set once the subscription that handed it out is disposed.
	public struct CancellationToken
	{
		readonly Sink source;

		internal CancellationToken(Sink source)
		{
			this.source = source;
		}

		public bool IsCancellationRequested { get { return source != null && source.IsDisposed; } }
	}

	public class Subject<T> : IObservable<T>, IObserver<T>
	{
		readonly List<IObserver<T>> observers = new List<IObserver<T>>();
		bool completed;

		public void OnNext(T value)
		{
			if (completed)
				return;
			foreach (var o in observers.ToArray())
				o.OnNext(value);
		}

		public void OnCompleted()
		{
			if (completed)
				return;
			completed = true;
			var all = observers.ToArray();
			observers.Clear();
			foreach (var o in all)
				o.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (completed)
			{
				observer.OnCompleted();
				return new Sink();
			}
			observers.Add(observer);
			return new Sink(() => observers.Remove(observer));
		}
	}

	internal sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;

		internal AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
		{
			this.subscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return subscribe(observer);
		}
	}

	internal sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> next;
		readonly Action completed;

		internal AnonymousObserver(Action<T> next, Action completed)
		{
			this.next = next;
			this.completed = completed;
		}

		public void OnNext(T value)
		{
			if (next != null)
				next(value);
		}

		public void OnCompleted()
		{
			if (completed != null)
				completed();
		}
	}

	// Disposes what it holds once; anything added after that is disposed at once.
	internal sealed class Sink : IDisposable
	{
		List<IDisposable> parts;
		Action onDispose;

		internal Sink(Action onDispose = null)
		{
			this.onDispose = onDispose;
		}

		internal bool IsDisposed { get; private set; }

		internal void Add(IDisposable part)
		{
			if (IsDisposed)
			{
				part.Dispose();
				return;
			}
			if (parts == null)
				parts = new List<IDisposable>();
			parts.Add(part);
		}

		public void Dispose()
		{
			if (IsDisposed)
				return;
			IsDisposed = true;
			if (onDispose != null)
				onDispose();
			if (parts != null)
				foreach (var p in parts)
					p.Dispose();
			parts = null;
		}
	}

	// Steps run once a frame at the engine's UniRx point, from the frame after they were added.
	internal static class FrameLoop
	{
		sealed class Step : IDisposable
		{
			internal Action action;
			internal int frame;
			internal bool removed;

			public void Dispose()
			{
				removed = true;
			}
		}

		static readonly List<Step> steps = new List<Step>();

		static FrameLoop()
		{
			EngineLoop.OnTick += Tick;
			EngineLoop.OnReset += () =>
			{
				foreach (var s in steps)
					s.removed = true;
				steps.Clear();
			};
		}

		internal static IDisposable Every(Action action)
		{
			var step = new Step { action = action, frame = Time.frameCount };
			steps.Add(step);
			return step;
		}

		static void Tick()
		{
			int count = steps.Count;
			for (int i = 0; i < count && i < steps.Count; i++)
			{
				var s = steps[i];
				if (s.removed || s.frame == Time.frameCount)
					continue;
				try
				{
					s.action();
				}
				catch (Exception e)
				{
					s.removed = true;
					Debug.LogException(e);
				}
			}
			steps.RemoveAll(s => s.removed);
		}
	}
}
