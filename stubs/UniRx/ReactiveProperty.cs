// Stand-in for UniRx (reactive properties), not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public interface IReadOnlyReactiveProperty<T> : IObservable<T>
	{
		T Value { get; }
	}

	// Sends the current value on Subscribe, then each new value that differs from the last.
	[Serializable]
	public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>
	{
		[SerializeField] T value;
		[NonSerialized] Subject<T> changed;

		public ReactiveProperty()
		{
		}

		public ReactiveProperty(T initialValue)
		{
			value = initialValue;
		}

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value))
					return;
				this.value = value;
				if (changed != null)
					changed.OnNext(value);
			}
		}

		/// <summary>
		/// Unlike UniRx's ReactiveProperty, this one has no Dispose that completes its subscribers.
		/// </summary>
		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (changed == null)
				changed = new Subject<T>();
			observer.OnNext(value);
			return changed.Subscribe(observer);
		}
	}

	[Serializable]
	public class IntReactiveProperty : ReactiveProperty<int>
	{
		public IntReactiveProperty()
		{
		}

		public IntReactiveProperty(int initialValue) : base(initialValue)
		{
		}
	}

	[Serializable]
	public class FloatReactiveProperty : ReactiveProperty<float>
	{
		public FloatReactiveProperty()
		{
		}

		public FloatReactiveProperty(float initialValue) : base(initialValue)
		{
		}
	}

	[Serializable]
	public class BoolReactiveProperty : ReactiveProperty<bool>
	{
		public BoolReactiveProperty()
		{
		}

		public BoolReactiveProperty(bool initialValue) : base(initialValue)
		{
		}
	}
}
