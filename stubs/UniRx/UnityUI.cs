// Stand-in for UniRx (UI component helpers and UniRx.Triggers), not the real library.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx
{
	public static class UnityUIComponentExtensions
	{
		public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector)
		{
			return source.Subscribe(x => text.text = selector(x));
		}

		public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
		{
			return ValueAndChanges(() => slider.value, slider.onValueChanged);
		}

		public static IObservable<string> OnValueChangedAsObservable(this InputField inputField)
		{
			return ValueAndChanges(() => inputField.text, inputField.onValueChanged);
		}

		// The current value, then each change; the listener goes quiet on Dispose.
		static IObservable<T> ValueAndChanges<T>(Func<T> current, UnityEvent<T> changed)
		{
			return new AnonymousObservable<T>(o =>
			{
				var sink = new Sink();
				o.OnNext(current());
				changed.AddListener(v => { if (!sink.IsDisposed) o.OnNext(v); });
				return sink;
			});
		}
	}
}

namespace UniRx.Triggers
{
	public static class ObservableTriggerExtensions
	{
		public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component)
		{
			return Trigger(component).down;
		}

		public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component)
		{
			return Trigger(component).up;
		}

		static ObservablePointerTrigger Trigger(Component component)
		{
			return component.GetComponent<ObservablePointerTrigger>() ?? component.gameObject.AddComponent<ObservablePointerTrigger>();
		}
	}

	// Added to the object, as UniRx's trigger components are: it hears the pointer presses the UI sends it.
	public class ObservablePointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		internal readonly Subject<PointerEventData> down = new Subject<PointerEventData>();
		internal readonly Subject<PointerEventData> up = new Subject<PointerEventData>();

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			down.OnNext(eventData);
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
			up.OnNext(eventData);
		}
	}
}
