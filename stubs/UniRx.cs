// Replacement of UniRx (Reactive Extensions for Unity) over System.Reactive: the types, operators, triggers and UI streams
// that the game uses. Time runs on the engine's clock (a HistoricalScheduler advanced by Engine.Frame), frame streams on its loop.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit { public static readonly Unit Default = new Unit(); }

    public struct Pair<T>
    {
        public T Previous { get; }
        public T Current { get; }
        public Pair(T previous, T current) { Previous = previous; Current = current; }
    }

    public interface ISubject<T> : IObserver<T>, IObservable<T> { }

    public class Subject<T> : ISubject<T>
    {
        readonly System.Reactive.Subjects.Subject<T> subject = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => subject.OnNext(value);
        public void OnError(Exception error) => subject.OnError(error);
        public void OnCompleted() => subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
    }

    // A subscriber gets the current value, then each change.
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        T value;
        readonly Subject<T> changed = new Subject<T>();
        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set { if (EqualityComparer<T>.Default.Equals(this.value, value)) return; this.value = value; changed.OnNext(value); }
        }

        public IDisposable Subscribe(IObserver<T> observer) { observer.OnNext(value); return changed.Subscribe(observer); }
    }

    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool v) : base(v) { } }
    /// <summary>
    /// Unlike UniRx's, these three have no constructor that takes a starting value, so they start
    /// at the type's default.
    /// </summary>
    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { }
    [Serializable] public class Vector3ReactiveProperty : ReactiveProperty<Vector3> { }

    public class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> list = new List<IDisposable>();
        public void Add(IDisposable item) => list.Add(item);
        /// <summary>
        /// Here Dispose is only Clear and the container stays open, so an item added after Dispose
        /// is kept until the next Clear. UniRx would dispose such an item at once.
        /// </summary>
        public void Clear() { var items = list.ToArray(); list.Clear(); foreach (var d in items) d.Dispose(); }
        public void Dispose() => Clear();
    }

    // Observers called once a frame; one that throws is reported and the others still run.
    class FrameStream : IObservable<long>
    {
        readonly List<IObserver<long>> observers = new List<IObserver<long>>();
        public IDisposable Subscribe(IObserver<long> o) { observers.Add(o); return Disposable.Create(() => observers.Remove(o)); }
        public void Pump(long frame) { foreach (var o in observers.ToArray()) if (observers.Contains(o)) Engine.Catch(() => o.OnNext(frame)); }
        public void Clear() => observers.Clear();
    }

    public static class Observable
    {
        static HistoricalScheduler clock = new HistoricalScheduler();
        static readonly FrameStream update = new FrameStream(), endOfFrame = new FrameStream();
        static long frame;

        internal static void Tick()
        {
            var now = DateTimeOffset.MinValue + TimeSpan.FromSeconds(Time.time);
            for (bool done = false; !done;)
                try { clock.AdvanceTo(now); done = true; } catch (Exception e) { clock.Stop(); Debug.LogException(e); }
            update.Pump(++frame);
        }

        internal static void EndOfFrame() => endOfFrame.Pump(frame);
        internal static void Reset() { clock = new HistoricalScheduler(); update.Clear(); endOfFrame.Clear(); }

        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, clock);
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, clock);
        public static IObservable<long> EveryUpdate() => update;
        public static IObservable<long> EveryEndOfFrame() => endOfFrame;
        public static IObservable<long> TimerFrame(int frames) => Rx.Select(Rx.Take(Rx.Skip(update, frames - 1), 1), _ => 0L);
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<R> Zip<A, B, R>(IObservable<A> left, IObservable<B> right, Func<A, B, R> selector) => Rx.Zip(left, right, selector);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) => Rx.Defer(() => { onSubscribe(); return source; });
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) => Rx.TakeUntil(source, target.OnDisableAsObservable());

        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source) =>
            Rx.Select(Rx.Where(Rx.Buffer(source, 2, 1), b => b.Count == 2), b => new Pair<T>(b[0], b[1]));

        // Checked each frame: the first value, then each change.
        public static IObservable<R> ObserveEveryValueChanged<T, R>(this T source, Func<T, R> property) where T : class =>
            Rx.DistinctUntilChanged(Rx.Select(Rx.StartWith(update, 0L), _ => property(source)));

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable { container.Add(disposable); return disposable; }

        // Disposed when the component's object is destroyed.
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            component.gameObject.Trigger<ObservableDestroyTrigger>().disposables.Add(disposable);
            return disposable;
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button) =>
            Rx.Create<Unit>(o => { Action call = () => o.OnNext(Unit.Default); button.onClick.AddListener(call); return () => button.onClick.RemoveListener(call); });

        public static IObservable<float> OnValueChangedAsObservable(this Slider slider) => Rx.Defer(() => Rx.StartWith(Listen(slider.onValueChanged), slider.value));
        public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect) => Listen(scrollRect.onValueChanged);

        static IObservable<T> Listen<T>(UnityEvent<T> e) => Rx.Create<T>(o => { Action<T> call = o.OnNext; e.AddListener(call); return () => e.RemoveListener(call); });
    }
}

namespace UniRx.Triggers
{
    public class ObservableEnableTrigger : MonoBehaviour
    {
        internal readonly Subject<Unit> enable = new Subject<Unit>(), disable = new Subject<Unit>();
        void OnEnable() => enable.OnNext(Unit.Default);
        void OnDisable() => disable.OnNext(Unit.Default);
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly CompositeDisposable disposables = new CompositeDisposable();
        void OnDestroy() => disposables.Dispose();
    }

    // The host's pointer events reach it like any handler.
    public class ObservablePointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        internal readonly Subject<PointerEventData> down = new Subject<PointerEventData>(), up = new Subject<PointerEventData>(), drag = new Subject<PointerEventData>();
        public void OnPointerDown(PointerEventData eventData) => down.OnNext(eventData);
        public void OnPointerUp(PointerEventData eventData) => up.OnNext(eventData);
        public void OnDrag(PointerEventData eventData) => drag.OnNext(eventData);
    }

    public static class ObservableTriggerExtensions
    {
        internal static T Trigger<T>(this GameObject g) where T : Component => g.GetComponent<T>() ?? g.AddComponent<T>();
        public static IObservable<Unit> OnEnableAsObservable(this GameObject g) => g.Trigger<ObservableEnableTrigger>().enable;
        public static IObservable<Unit> OnDisableAsObservable(this Component c) => c.gameObject.Trigger<ObservableEnableTrigger>().disable;
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component c) => c.gameObject.Trigger<ObservablePointerTrigger>().down;
        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component c) => c.gameObject.Trigger<ObservablePointerTrigger>().up;
        public static IObservable<PointerEventData> OnDragAsObservable(this Component c) => c.gameObject.Trigger<ObservablePointerTrigger>().drag;
    }
}
