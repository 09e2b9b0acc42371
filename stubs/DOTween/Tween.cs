// Stand-in for DOTween (tweens, sequences and their ticking), not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum LoopType
	{
		Restart,
		Yoyo
	}

	// Tweens start on the first tick after they were made, each frame in creation order, with
	// Time.deltaTime (unscaled after SetUpdate(true)); finished tweens are dropped (auto kill).
	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		static DOTween()
		{
			EngineLoop.OnTick += Tick;
			EngineLoop.OnReset += () =>
			{
				foreach (var t in tweens)
					t.killed = true;
				tweens.Clear();
			};
		}

		internal static void Add(Tween t)
		{
			tweens.Add(t);
		}

		internal static void Kill(UnityEngine.Object target)
		{
			foreach (var t in tweens)
				if ((object)t.target == target)
					t.killed = true;
		}

		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e, (a, b) => a + b);
		}

		static void Tick()
		{
			int count = tweens.Count;
			for (int i = 0; i < count && i < tweens.Count; i++)
			{
				var t = tweens[i];
				if (t.killed || t.parent != null)
					continue;
				if (t.TargetGone)
				{
					t.killed = true;
					continue;
				}
				t.elapsed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
				try
				{
					t.Goto((float)t.elapsed);
				}
				catch (Exception e)
				{
					t.killed = true;
					Debug.LogException(e);
				}
				if (t.completed && t.autoKill)
					t.killed = true;
			}
			tweens.RemoveAll(t => t.killed || t.parent != null);
		}

		internal static void Call(Action callback)
		{
			if (callback == null)
				return;
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	public abstract class Tween
	{
		internal float delay;
		internal double elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool unscaled, relative, autoKill = true, started, completed, killed;
		internal Sequence parent;
		internal UnityEngine.Object target;
		internal Action onStart, onUpdate, onComplete;

		internal Tween()
		{
			DOTween.Add(this);
		}

		internal abstract float Duration { get; }

		// Infinite loops count once when placed in a sequence.
		internal float FullDuration { get { return delay + Duration * Math.Max(loops, 1); } }

		internal bool TargetGone { get { return (object)target != null && target == null; } }

		internal abstract void Begin();

		internal abstract void Step(int loop, float time);

		internal abstract void Rewind();

		internal abstract void FinishContent();

		// t: time since the tween was placed, its delay included.
		internal void Goto(float t)
		{
			if (completed || t < delay)
				return;
			if (!started)
			{
				started = true;
				Begin();
				DOTween.Call(onStart);
			}
			float d = Duration, tt = t - delay;
			bool done = loops >= 0 && tt >= d * Math.Max(loops, 1);
			int n = done ? Math.Max(loops, 1) - 1 : d > 0f ? (int)(tt / d) : 0;
			Step(n, done ? d : tt - n * d);
			DOTween.Call(onUpdate);
			if (done)
			{
				completed = true;
				DOTween.Call(onComplete);
			}
		}

		// Jumps to the end: no OnStart, no sequence callbacks, but OnComplete (nested ones too).
		internal void Finish()
		{
			if (completed)
				return;
			if (!started)
			{
				started = true;
				Begin();
			}
			FinishContent();
			completed = true;
			DOTween.Call(onComplete);
		}
	}

	public abstract class Tweener : Tween
	{
		internal Ease ease = Ease.Unset;
		internal AnimationCurve curve;
		internal float duration;

		internal override float Duration { get { return duration; } }

		internal abstract void Apply(float eased);

		internal abstract void SetFrom();

		float Eased(float p)
		{
			if (curve == null)
				return Easing.Evaluate(ease, p);
			var keys = curve.keys;
			return keys.Length == 0 ? p : curve.Evaluate(p * keys[keys.Length - 1].time);
		}

		internal override void Step(int loop, float time)
		{
			float p = duration > 0f ? time / duration : 1f;
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				p = 1f - p;
			Apply(Eased(p));
		}

		/// <summary>
		/// Rewinding leaves the target as it is. On a sequence's next loop, a tween placed later
		/// keeps its end value until its position comes round again, whereas DOTween sets it back
		/// to its start.
		/// </summary>
		internal override void Rewind()
		{
		}

		internal override void FinishContent()
		{
			Apply(Eased(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f));
		}
	}

	internal sealed class TweenerCore<T> : Tweener
	{
		readonly Func<T> getter;
		readonly Action<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		T start, end;
		bool from;

		internal TweenerCore(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.getter = getter;
			this.setter = setter;
			this.end = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
		}

		internal override void Begin()
		{
			if (from)
				return;
			start = getter();
			if (relative)
				end = add(start, end);
		}

		internal override void Apply(float eased)
		{
			setter(lerp(start, end, eased));
		}

		internal override void SetFrom()
		{
			T current = getter();
			setter(end);
			start = end;
			end = current;
			from = true;
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			internal float position;
			internal Tween tween;
			internal Action callback;
			internal bool fired;
		}

		readonly List<Item> items = new List<Item>();
		float length;
		int loop;

		internal Sequence()
		{
		}

		internal override float Duration { get { return length; } }

		internal Sequence Place(float position, Tween tween, Action callback)
		{
			if (tween != null)
			{
				tween.parent = this;
				length = Math.Max(length, position + tween.FullDuration);
			}
			else
				length = Math.Max(length, position);
			items.Add(new Item { position = position, tween = tween, callback = callback });
			return this;
		}

		internal void Extend(float interval)
		{
			length += interval;
		}

		internal override void Begin()
		{
		}

		/// <summary>
		/// The loop type is never read here, so every loop of a sequence runs forward, whereas
		/// DOTween plays the odd Yoyo loops of a sequence backward.
		/// </summary>
		internal override void Step(int n, float time)
		{
			if (n != loop)
			{
				Render(length);
				Rewind();
				loop = n;
			}
			Render(time);
		}

		// Items are visited in the order they were added (callbacks may add more).
		void Render(float time)
		{
			for (int i = 0; i < items.Count; i++)
			{
				var item = items[i];
				if (time < item.position)
					continue;
				if (item.tween == null)
				{
					if (!item.fired)
					{
						item.fired = true;
						DOTween.Call(item.callback);
					}
				}
				else if (!item.tween.killed && !item.tween.TargetGone)
					item.tween.Goto(time - item.position);
			}
		}

		internal override void Rewind()
		{
			loop = 0;
			foreach (var item in items)
			{
				item.fired = false;
				if (item.tween != null)
				{
					item.tween.completed = false;
					item.tween.Rewind();
				}
			}
		}

		internal override void FinishContent()
		{
			foreach (var item in items)
				if (item.tween != null && !item.tween.killed && !item.tween.TargetGone)
					item.tween.Finish();
		}
	}
}
