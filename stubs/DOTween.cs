// Stand-in for DOTween (DG.Tweening): a small working replacement, not the library, with the members that MenuManager
// calls. After its delay, each tween takes its value from where it is then to the target over its duration, on its
// ease; the engine stand-in's frame loop advances the tweens through DOTween.ManualUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public enum Ease { OutQuad, InOutCubic }

    /// <summary>Yoyo, the only loop type called: a loop goes there and back.</summary>
    public enum LoopType { Yoyo }

    public delegate void TweenCallback();

    public class Tween {
        private readonly float _duration;
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;
        private float _delay, _played;
        private int _loops = 1;
        private Ease _ease = Ease.OutQuad;
        private TweenCallback _onComplete;

        /// <summary>begin takes the start value when the delay has run out, and gives what sets the value at a progress.</summary>
        internal Tween(float duration, Func<Action<float>> begin) {
            _duration = duration;
            _begin = begin;
        }

        public Tween SetDelay(float delay) { _delay = delay; return this; }
        public Tween SetEase(Ease ease) { _ease = ease; return this; }
        /// <summary>-1 loops for ever.</summary>
        public Tween SetLoops(int loops, LoopType loopType) { _loops = loops; return this; }
        public Tween OnComplete(TweenCallback action) { _onComplete = action; return this; }

        /// <summary>Moves the tween on by deltaTime; true once it has ended.</summary>
        internal bool Advance(float deltaTime) {
            _played += deltaTime;
            float time = _played - _delay;
            if (time < 0) return false;
            if (_apply == null) _apply = _begin();

            bool ended = _loops >= 0 && time >= _duration * _loops;
            float loops = ended ? _loops : time / _duration;
            int loop = ended ? _loops - 1 : (int)loops;
            float progress = ended ? 1 : loops - loop;
            _apply(Eased(loop % 2 == 1 ? 1 - progress : progress));
            if (ended) _onComplete?.Invoke();
            return ended;
        }

        private float Eased(float t) {
            if (_ease == Ease.InOutCubic) return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) / 2;
            return 1 - (1 - t) * (1 - t);
        }
    }

    public static class DOTween {
        private static readonly List<Tween> _tweens = new List<Tween>();

        internal static Tween To<T>(Func<T> getter, Action<T> setter, Func<T, float, T> between, float duration) {
            var tween = new Tween(duration, () => {
                T from = getter();
                return progress => setter(between(from, progress));
            });
            _tweens.Add(tween);
            return tween;
        }

        internal static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            To(getter, setter, (from, t) => Mathf.Lerp(from, endValue, t), duration);

        /// <summary>Advances every tween by deltaTime.</summary>
        public static void ManualUpdate(float deltaTime) {
            foreach (Tween tween in _tweens.ToArray())
                if (tween.Advance(deltaTime)) _tweens.Remove(tween);
        }

        public static void KillAll() { _tweens.Clear(); }
    }

    public static class ShortcutExtensions {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.position, value => target.position = value, (from, t) => Vector3.Lerp(from, endValue, t), duration);

        public static Tween DOMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.position.y, value => target.position.y = value, endValue, duration);

        public static Tween DOMoveZ(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.position.z, value => target.position.z = value, endValue, duration);

        public static Tween DORotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.eulerAngles, value => target.eulerAngles = value, (from, t) => Vector3.Lerp(from, endValue, t), duration);

        public static Tween DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.To(() => target.color, value => target.color = value, (from, t) => Color.Lerp(from, endValue, t), duration);

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, value => target.color.a = value, endValue, duration);

        /// <summary>Fades a UI Text, an Image or a TextMeshPro.</summary>
        public static Tween DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, value => target.color.a = value, endValue, duration);
    }
}
