// Stand-in for UniRx (Observable factories and operators), not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public static class Observable
	{
		static IObservable<T> Make<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return new AnonymousObservable<T>(subscribe);
		}

		static IObserver<T> Observer<T>(Action<T> next, Action completed)
		{
			return new AnonymousObserver<T>(next, completed);
		}

		// Coroutines run on the engine's hidden runner; the first step runs inside Subscribe.
		// Disposing stops the coroutine at its next step and drops what it still sends.
		static IObservable<T> Coroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine, bool sendUnitAtEnd)
		{
			return Make<T>(o =>
			{
				var sink = new Sink();
				var guarded = Observer<T>(x => { if (!sink.IsDisposed) o.OnNext(x); }, () => { if (!sink.IsDisposed) o.OnCompleted(); });
				EngineLoop.Runner.StartCoroutine(Run(coroutine(guarded, new CancellationToken(sink)), sink, sendUnitAtEnd ? guarded : null));
				return sink;
			});
		}

		static IEnumerator Run<T>(IEnumerator body, Sink sink, IObserver<T> atEnd)
		{
			while (!sink.IsDisposed && body.MoveNext())
				yield return body.Current;
			if (atEnd != null)
			{
				atEnd.OnNext(default(T));
				atEnd.OnCompleted();
			}
		}

		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
		{
			return Coroutine<Unit>((o, c) => coroutine(), true);
		}

		public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine)
		{
			return Coroutine<Unit>((o, c) => coroutine(c), true);
		}

		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
		{
			return Coroutine<T>((o, c) => coroutine(o), false);
		}

		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
		{
			return Coroutine<T>(coroutine, false);
		}

		// Steps once a frame from the next tick on; only `yield return null` is meant.
		public static IObservable<T> FromMicroCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
		{
			return Make<T>(o =>
			{
				var sink = new Sink();
				var body = coroutine(Observer<T>(x => { if (!sink.IsDisposed) o.OnNext(x); }, () => { if (!sink.IsDisposed) o.OnCompleted(); }));
				sink.Add(FrameLoop.Every(() =>
				{
					if (!body.MoveNext())
						sink.Dispose();
				}));
				return sink;
			});
		}

		public static IObservable<TArgs> FromEvent<TDelegate, TArgs>(Func<Action<TArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
		{
			return Make<TArgs>(o =>
			{
				var handler = conversion(o.OnNext);
				addHandler(handler);
				return new Sink(() => removeHandler(handler));
			});
		}

		// One Unit once every source has completed.
		public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
		{
			return Make<Unit>(o =>
			{
				var sink = new Sink();
				int left = sources.Length;
				foreach (var source in sources)
					sink.Add(source.Subscribe(Observer<Unit>(null, () =>
					{
						if (--left == 0 && !sink.IsDisposed)
						{
							o.OnNext(new Unit());
							o.OnCompleted();
						}
					})));
				return sink;
			});
		}

		// Counts scaled time from the frame after Subscribe; a due time of zero or less fires then.
		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return Make<long>(o =>
			{
				double left = dueTime.TotalSeconds;
				var sink = new Sink();
				sink.Add(FrameLoop.Every(() =>
				{
					left -= Time.deltaTime;
					if (left > 0)
						return;
					sink.Dispose();
					o.OnNext(0L);
					o.OnCompleted();
				}));
				return sink;
			});
		}

		public static IObservable<long> Interval(TimeSpan period)
		{
			return Make<long>(o =>
			{
				double seconds = period.TotalSeconds, elapsed = 0;
				long count = 0;
				return FrameLoop.Every(() =>
				{
					elapsed += Time.deltaTime;
					if (elapsed < seconds)
						return;
					elapsed = 0;
					o.OnNext(count++);
				});
			});
		}

		public static IObservable<long> TimerFrame(int dueTimeFrameCount)
		{
			return Make<long>(o =>
			{
				int left = dueTimeFrameCount;
				var sink = new Sink();
				sink.Add(FrameLoop.Every(() =>
				{
					if (--left > 0)
						return;
					sink.Dispose();
					o.OnNext(0L);
					o.OnCompleted();
				}));
				return sink;
			});
		}

		public static IObservable<Unit> NextFrame()
		{
			return Make<Unit>(o => TimerFrame(1).Subscribe(Observer<long>(x => o.OnNext(new Unit()), o.OnCompleted)));
		}

		public static IObservable<long> EveryUpdate()
		{
			return Make<long>(o =>
			{
				long count = 0;
				return FrameLoop.Every(() => o.OnNext(count++));
			});
		}

		// Sends the current value at once, then each change seen once a frame; completes when a
		// UnityEngine.Object source is destroyed.
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false) where TSource : class
		{
			var unityObject = source as UnityEngine.Object;
			bool isUnityObject = source is UnityEngine.Object;
			return Make<TProperty>(o =>
			{
				var sink = new Sink();
				var last = propertySelector(source);
				o.OnNext(last);
				sink.Add(FrameLoop.Every(() =>
				{
					if (isUnityObject && unityObject == null)
					{
						sink.Dispose();
						o.OnCompleted();
						return;
					}
					var current = propertySelector(source);
					if (EqualityComparer<TProperty>.Default.Equals(last, current))
						return;
					last = current;
					o.OnNext(current);
				}));
				return sink;
			});
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source)
		{
			return source.Subscribe(Observer<T>(null, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(Observer<T>(onNext, null));
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Make<T>(o => source.Subscribe(Observer<T>(x => { if (predicate(x)) o.OnNext(x); }, o.OnCompleted)));
		}

		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Make<T>(o =>
			{
				var sink = new Sink();
				Action end = () => { if (sink.IsDisposed) return; sink.Dispose(); o.OnCompleted(); };
				sink.Add(source.Subscribe(Observer<T>(x =>
				{
					if (sink.IsDisposed)
						return;
					if (predicate(x))
						o.OnNext(x);
					else
						end();
				}, end)));
				return sink;
			});
		}

		public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
		{
			return Make<T>(o => source.Subscribe(Observer<T>(o.OnNext, () => { onCompleted(); o.OnCompleted(); })));
		}

		// Completes (and drops the source) once the target is destroyed: checked before each value
		// and once a frame.
		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, UnityEngine.Object target)
		{
			return Make<T>(o =>
			{
				var sink = new Sink();
				Action end = () => { if (sink.IsDisposed) return; sink.Dispose(); o.OnCompleted(); };
				if (target == null)
				{
					end();
					return sink;
				}
				// Destruction is found by checking once a frame, so completion can come a frame
				// after the target is destroyed; the real operator completes from the target's
				// OnDestroy callback.
				sink.Add(FrameLoop.Every(() => { if (target == null) end(); }));
				sink.Add(source.Subscribe(Observer<T>(x =>
				{
					if (target == null)
						end();
					else if (!sink.IsDisposed)
						o.OnNext(x);
				}, end)));
				return sink;
			});
		}

		// One run of the source for all subscribers; a subscriber that comes after the run ended
		// gets its values replayed, then OnCompleted. The run is dropped when every subscriber left.
		public static IObservable<T> Share<T>(this IObservable<T> source)
		{
			var subject = new Subject<T>();
			var seen = new List<T>();
			Sink run = null;
			bool done = false;
			int count = 0;
			return Make<T>(o =>
			{
				// A subscriber that comes after the run has ended gets every value that run sent,
				// then OnCompleted. In UniRx, Share is Publish().RefCount(), and a late subscriber
				// there gets only OnCompleted.
				if (done)
				{
					foreach (var x in seen)
						o.OnNext(x);
					o.OnCompleted();
					return new Sink();
				}
				count++;
				var inner = subject.Subscribe(o);
				if (run == null)
				{
					run = new Sink();
					run.Add(source.Subscribe(Observer<T>(x => { seen.Add(x); subject.OnNext(x); }, () => { done = true; subject.OnCompleted(); })));
				}
				return new Sink(() =>
				{
					inner.Dispose();
					if (--count == 0 && !done)
					{
						run.Dispose();
						run = null;
						seen.Clear();
					}
				});
			});
		}

		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
		{
			return new ObservableYieldInstruction<T>(source);
		}
	}

	// Yielded from a coroutine: waits until the source completes.
	public class ObservableYieldInstruction<T> : IEnumerator
	{
		bool done;

		internal ObservableYieldInstruction(IObservable<T> source)
		{
			// Only completion is watched here; the real yield instruction also keeps the last
			// value as Result and reports errors.
			source.Subscribe(new AnonymousObserver<T>(null, () => done = true));
		}

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return !done;
		}

		public void Reset()
		{
		}
	}
}
