// Stand-in for DOTween (settings, sequence building, control and shortcut extensions), not the real library.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tweener
		{
			t.ease = ease;
			t.curve = null;
			return t;
		}

		// The curve is read over its own time span, up to its last key.
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tweener
		{
			t.curve = animCurve;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		/// <summary>
		/// Both SetLoops overloads lack DOTween's guard that ignores new loops once a tween has
		/// started; Goto reads loops on every tick, so here a later change still takes effect.
		/// </summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		// The end value becomes start + end, the start being read when the tween starts.
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			t.relative = isRelative;
			return t;
		}

		/// <summary>
		/// DOTween ignores this once the tween has started, but this stub has no such check: Tick
		/// reads autoKill every frame, so a late change still decides whether the finished tween is
		/// dropped.
		/// </summary>
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.unscaled = isIndependentUpdate;
			return t;
		}

		// Sets the target to the given value now, then plays from it to the value it had.
		public static T From<T>(this T t) where T : Tweener
		{
			t.SetFrom();
			return t;
		}

		public static T OnStart<T>(this T t, Action action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, Action action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		public static T OnComplete<T>(this T t, Action action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			return s.Place(s.Duration, t, null);
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			return s.Place(atPosition, t, null);
		}

		public static Sequence AppendCallback(this Sequence s, Action callback)
		{
			return s.Place(s.Duration, null, callback);
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, Action callback)
		{
			return s.Place(atPosition, null, callback);
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.Extend(interval);
			return s;
		}
	}

	public static class TweenExtensions
	{
		// Tweens play on their own; this only returns the tween.
		public static T Play<T>(this T t) where T : Tween
		{
			return t;
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			if (t.killed)
				return;
			if (complete)
				t.Finish();
			t.killed = true;
		}

		public static bool IsPlaying(this Tween t)
		{
			return !t.killed && !t.completed;
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener Float(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			var t = DOTween.To(getter, setter, endValue, duration);
			t.target = target;
			return t;
		}

		static Tweener Vector(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e, (a, b) => a + b) { target = target };
		}

		// Kills the tweens made on that target.
		public static void DOKill(this Component target)
		{
			// DOTween's DOKill can complete the tweens before killing them; this stub has no such
			// option and only marks them killed.
			DOTween.Kill(target);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Vector(target, () => target.position, v => target.position = v, endValue, duration);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return Float(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return Float(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		// The scale swings around its start with shrinking swings (about ten a second) and ends there.
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration)
		{
			float swings = Math.Max(2, (int)(10 * duration));
			return new TweenerCore<Vector3>(() => target.localScale, v => target.localScale = v, punch, duration,
				(start, p, e) => start + p * ((float)Math.Sin(e * swings * Math.PI) * (1f - e)), (a, b) => b) { target = target };
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			return Float(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return Float(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return Float(target, () => target.volume, v => target.volume = v, endValue, duration);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return Float(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
		}
	}
}
