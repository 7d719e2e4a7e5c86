// Replacement of DOTween (Demigiant's tween engine): the tweens the game uses, eased on engine time by Engine.Frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// Only two eases exist here, against DOTween's many. OutQuad, which DOTween also uses by
    /// default, is computed in Step as t*(2-t).
    /// </summary>
    public enum Ease { OutQuad, Linear }
    public enum RotateMode { Fast, FastBeyond360 }

    // Reads its start when it starts, sets the eased value each frame, ends exactly on the end value, then calls OnComplete.
    public class Tweener
    {
        internal Object target;
        internal Func<Vector4> get;
        internal Action<Vector4> set;
        internal Func<Vector4, Vector4> endFromStart;
        internal Vector4 start, end;
        internal float duration, elapsed;
        internal int loops = 1, loopsDone;
        internal bool started, killed;
        internal Ease ease;
        internal Action onComplete;

        public Tweener SetEase(Ease e) { ease = e; return this; }
        public Tweener SetLoops(int count) { loops = count; return this; }
        public Tweener OnComplete(Action action) { onComplete = action; return this; }
        /// <summary>
        /// Kill here takes no argument and stops the tween where it stands. DOTween's Kill(true)
        /// would first complete the tween.
        /// </summary>
        public void Kill() => killed = true;

        internal bool Step(float dt)
        {
            if (killed || !target) return false;
            if (!started) { started = true; start = get(); if (endFromStart != null) end = endFromStart(start); }
            elapsed += dt;
            if (elapsed >= duration && (loops < 0 || ++loopsDone < loops)) elapsed = duration > 0 ? elapsed % duration : 0;
            if (elapsed >= duration) { set(end); onComplete?.Invoke(); return false; }
            var t = elapsed / duration;
            set(start + (end - start) * (ease == Ease.Linear ? t : t * (2 - t)));
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Tick()
        {
            foreach (var t in tweens.ToArray())
            {
                bool running = false;
                Engine.Catch(() => running = t.Step(Time.deltaTime));
                if (!running) tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Vector4 F(float f) => new Vector4(f, 0, 0, 0);

        static Tweener To(Object target, Func<Vector4> get, Action<Vector4> set, Vector4 end, float duration)
        {
            var t = new Tweener { target = target, get = get, set = set, end = end, duration = duration };
            DOTween.tweens.Add(t);
            return t;
        }

        public static Tweener DOFade(this CanvasGroup g, float end, float duration) => To(g, () => F(g.alpha), v => g.alpha = v.x, F(end), duration);
        public static Tweener DOFade(this Graphic g, float end, float duration) => To(g, () => F(g.color.a), v => g.color = new Color(g.color.r, g.color.g, g.color.b, v.x), F(end), duration);
        public static Tweener DOFillAmount(this Image i, float end, float duration) => To(i, () => F(i.fillAmount), v => i.fillAmount = v.x, F(end), duration);
        public static Tweener DOMove(this Transform t, Vector3 end, float duration) => To(t, () => t.position, v => t.position = v, end, duration);
        public static Tweener DOMoveX(this Transform t, float end, float duration) => To(t, () => F(t.position.x), v => t.position = new Vector3(v.x, t.position.y, t.position.z), F(end), duration);
        public static Tweener DOMoveY(this Transform t, float end, float duration) => To(t, () => F(t.position.y), v => t.position = new Vector3(t.position.x, v.x, t.position.z), F(end), duration);
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) => To(t, () => F(t.localPosition.x), v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z), F(end), duration);
        public static Tweener DOScale(this Transform t, float end, float duration) => To(t, () => t.localScale, v => t.localScale = v, Vector3.one * end, duration);
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration) => To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration);
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration) => To(t, () => F(t.anchoredPosition.x), v => t.anchoredPosition = new Vector2(v.x, t.anchoredPosition.y), F(end), duration);
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration) => To(t, () => F(t.anchoredPosition.y), v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v.x), F(end), duration);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float duration) => To(t, () => t.sizeDelta, v => t.sizeDelta = v, end, duration);
        /// <summary>
        /// DORotate here takes no RotateMode and always turns the short way, unlike DOTween's,
        /// which accepts one.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration) => Rotate(t, () => t.rotation, q => t.rotation = q, end, RotateMode.Fast, duration);
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, () => t.localRotation, q => t.localRotation = q, end, mode, duration);

        // Eases Euler angles: the short way round, or the full angle with FastBeyond360.
        static Tweener Rotate(Transform t, Func<Quaternion> get, Action<Quaternion> set, Vector3 end, RotateMode mode, float duration)
        {
            var tween = To(t, () => get().eulerAngles, v => set(Quaternion.Euler(v)), end, duration);
            if (mode == RotateMode.Fast)
                tween.endFromStart = s => new Vector3(s.x + Mathf.DeltaAngle(s.x, end.x), s.y + Mathf.DeltaAngle(s.y, end.y), s.z + Mathf.DeltaAngle(s.z, end.z));
            return tween;
        }
    }
}
