// Stand-in for the tween library's shortcuts (DG.Tweening): DO* tweens on transforms and UI graphics.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // The UI stand-in's Outline keeps no effect colour, so its faded alpha is kept here.
        private static readonly ConditionalWeakTable<Outline, float[]> outlineAlpha = new ConditionalWeakTable<Outline, float[]>();

        // setup runs when the tween starts: it reads the start value and returns the setter for an eased progress.
        private static Tweener To(object target, float duration, Func<Action<float>> setup)
        {
            return new Tweener { target = target, duration = duration, setup = setup };
        }

        private static float L(float a, float b, float p, bool snap = false)
        {
            float v = a + (b - a) * p;
            return snap ? MathF.Round(v) : v;
        }

        private static Vector3 L(Vector3 a, Vector3 b, float p, bool snap = false)
        {
            return new Vector3(L(a.x, b.x, p, snap), L(a.y, b.y, p, snap), L(a.z, b.z, p, snap));
        }

        public static Tweener DOColor(this Graphic g, Color to, float duration)
        {
            return To(g, duration, () =>
            {
                Color s = g.color;
                return p => g.color = new Color(L(s.r, to.r, p), L(s.g, to.g, p), L(s.b, to.b, p), L(s.a, to.a, p));
            });
        }

        public static Tweener DOFade(this Graphic g, float to, float duration)
        {
            return To(g, duration, () =>
            {
                float s = g.color.a;
                return p => { Color c = g.color; c.a = L(s, to, p); g.color = c; };
            });
        }

        public static Tweener DOFade(this Outline o, float to, float duration)
        {
            // Unlike DOTween, which fades the outline's effect colour, this tween only changes the
            // stored alpha, which starts at 1 and is drawn by nothing.
            float[] alpha = outlineAlpha.GetValue(o, _ => new[] { 1f });
            return To(o, duration, () =>
            {
                float s = alpha[0];
                return p => alpha[0] = L(s, to, p);
            });
        }

        public static Tweener DOFillAmount(this Image i, float to, float duration)
        {
            return To(i, duration, () =>
            {
                float s = i.fillAmount;
                return p => i.fillAmount = L(s, to, p);
            });
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration, bool snapping = false)
        {
            return To(t, duration, () =>
            {
                Vector3 s = t.localPosition;
                return p => t.localPosition = L(s, to, p, snapping);
            });
        }

        public static Tweener DOLocalMoveX(this Transform t, float to, float duration, bool snapping = false)
        {
            return To(t, duration, () =>
            {
                float s = t.localPosition.x;
                return p => { Vector3 v = t.localPosition; v.x = L(s, to, p, snapping); t.localPosition = v; };
            });
        }

        public static Tweener DOLocalMoveY(this Transform t, float to, float duration, bool snapping = false)
        {
            return To(t, duration, () =>
            {
                float s = t.localPosition.y;
                return p => { Vector3 v = t.localPosition; v.y = L(s, to, p, snapping); t.localPosition = v; };
            });
        }

        public static Tweener DOMove(this Transform t, Vector3 to, float duration, bool snapping = false)
        {
            return To(t, duration, () =>
            {
                Vector3 s = t.position;
                return p => t.position = L(s, to, p, snapping);
            });
        }

        // Swings around the start value with a fading amplitude (backward swings scaled by elasticity) and ends on it.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return To(t, duration, () =>
            {
                Vector3 s = t.localScale;
                return p =>
                {
                    // This stub's sine curve: with vibrato 10 at p = 0.05, w = sin(0.55π) ≈ 0.988,
                    // so the scale is s plus about 0.94 times punch.
                    float w = MathF.Sin(p * MathF.PI * (vibrato + 1));
                    if (w < 0f) w *= elasticity;
                    t.localScale = p >= 1f ? s : s + punch * (w * (1f - p));
                };
            });
        }

        public static Tweener DORotate(this Transform t, Vector3 to, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(t, duration, () =>
            {
                Quaternion q = t.rotation;
                Vector3 s = q.eulerAngles;
                switch (mode)
                {
                    case RotateMode.WorldAxisAdd: return p => t.rotation = Quaternion.Euler(to * p) * q;
                    case RotateMode.LocalAxisAdd: return p => t.rotation = q * Quaternion.Euler(to * p);
                    case RotateMode.Fast: to = s + new Vector3(Delta(s.x, to.x), Delta(s.y, to.y), Delta(s.z, to.z)); break;
                }
                return p => t.rotation = Quaternion.Euler(L(s, to, p));
            });
        }

        private static float Delta(float from, float to) { return ((to - from) % 360f + 540f) % 360f - 180f; }

        public static Tweener DOScale(this Transform t, Vector3 to, float duration)
        {
            return To(t, duration, () =>
            {
                Vector3 s = t.localScale;
                return p => t.localScale = L(s, to, p);
            });
        }

        public static Tweener DOScale(this Transform t, float to, float duration) { return t.DOScale(new Vector3(to, to, to), duration); }

        public static Tweener DOScaleX(this Transform t, float to, float duration)
        {
            return To(t, duration, () =>
            {
                float s = t.localScale.x;
                return p => { Vector3 v = t.localScale; v.x = L(s, to, p); t.localScale = v; };
            });
        }

        public static Tweener DOScaleY(this Transform t, float to, float duration)
        {
            return To(t, duration, () =>
            {
                float s = t.localScale.y;
                return p => { Vector3 v = t.localScale; v.y = L(s, to, p); t.localScale = v; };
            });
        }

        public static Tweener DOSizeDelta(this RectTransform r, Vector2 to, float duration)
        {
            return To(r, duration, () =>
            {
                Vector2 s = r.sizeDelta;
                return p => r.sizeDelta = new Vector2(L(s.x, to.x, p), L(s.y, to.y, p));
            });
        }
    }
}
