// Stand-in for DG.Tweening.ShortcutExtensions and the DOTween modules (DOTween): the DO* shortcuts on Transform,
// SpriteRenderer, Material, AudioSource and UI Graphic, each one tween over a getter/setter pair targeting the
// object it was called on; paths, jumps, shakes and punches are computed here.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 L(Vector3 a, Vector3 b, float f) => new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
        static float L(float a, float b, float f) => a + (b - a) * f;
        static Color L(Color a, Color b, float f) => new Color(L(a.r, b.r, f), L(a.g, b.g, f), L(a.b, b.b, f), L(a.a, b.a, f));
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        static Color Alpha(Color c, float a) { c.a = a; return c; }

        static TweenerCore<Vector3, Vector3, VectorOptions> V3(object target, Func<Vector3> get, Action<Vector3> set, Func<Vector3, float, Vector3> eval, float duration)
            => DOTween.To<Vector3, Vector3, VectorOptions>(target, get, set, eval, duration);
        static TweenerCore<Color, Color, ColorOptions> Col(object target, Func<Color> get, Action<Color> set, Func<Color, float, Color> eval, float duration)
            => DOTween.To<Color, Color, ColorOptions>(target, get, set, eval, duration);

        // One axis of position or localPosition; the other axes stay live, so concurrent tweens on them don't clash.
        static TweenerCore<Vector3, Vector3, VectorOptions> Axis(Transform t, bool local, int axis, float end, float duration, bool snapping)
            => V3(t, () => local ? t.localPosition : t.position, v =>
            {
                Vector3 p = local ? t.localPosition : t.position;
                if (axis == 0) p.x = v.x; else p.y = v.y;
                if (local) t.localPosition = p; else t.position = p;
            }, (s, f) => Snap(axis == 0 ? new Vector3(L(s.x, end, f), s.y, s.z) : new Vector3(s.x, L(s.y, end, f), s.z), snapping), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V3(target, () => target.position, v => target.position = v, (s, f) => Snap(L(s, endValue, f), snapping), duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, false, 0, endValue, duration, snapping);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, false, 1, endValue, duration, snapping);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, true, 0, endValue, duration, snapping);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, true, 1, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.localScale, v => target.localScale = v, (s, f) => L(s, endValue, f), duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.To<Quaternion, Vector3, QuaternionOptions>(target, () => target.rotation, q => target.rotation = q, (s, f) =>
            {
                if (mode == RotateMode.LocalAxisAdd) return s * Quaternion.Euler(endValue * f);
                Vector3 e = s.eulerAngles;
                return Quaternion.Euler(e + new Vector3(Delta(e.x, endValue.x), Delta(e.y, endValue.y), Delta(e.z, endValue.z)) * f);
            }, duration);
        static float Delta(float from, float to) { float d = (to - from) % 360f; if (d > 180f) d -= 360f; if (d < -180f) d += 360f; return d; }

        // Jumps: the position goes straight from start to end while the height follows numJumps parabolas
        // (an OutQuad rise and InQuad fall each); the Sequence carries the default ease, as DOTween's does.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            var move = V3(target, () => target.position, v => target.position = v, (s, f) =>
            {
                float u = Math.Clamp(f, 0f, 1f) * jumps; u -= MathF.Floor(u);
                return Snap(L(s, endValue, f) + new Vector3(0f, jumpPower * 4f * u * (1f - u), 0f), snapping);
            }, duration).SetEase(Ease.Linear);
            return DOTween.Sequence().Append(move).SetTarget(target).SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// This stub ignores pathMode and gizmoColor. In DOTween the mode decides how a look-at
        /// orientation along the path is computed, and the color draws the path as a gizmo in the
        /// editor.
        /// </summary>
        public static TweenerCore<Vector3, Vector3[], PathOptions> DOPath(this Transform target, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            PathShape shape = null;
            return DOTween.To<Vector3, Vector3[], PathOptions>(target, () => target.position, v => target.position = v,
                (s, f) => (shape ??= new PathShape(s, path, pathType == PathType.CatmullRom, Math.Max(1, resolution))).At(f), duration);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var pts = Shake(duration, strength, vibrato, randomness, fadeOut);
            return V3(target, () => target.position, v => target.position = v, (s, f) => Snap(s + Sample(pts, f), snapping), duration);
        }
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            var pts = Shake(duration, strength, vibrato, randomness, fadeOut);
            return V3(target, () => target.localScale, v => target.localScale = v, (s, f) => s + Sample(pts, f), duration);
        }
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var pts = Punch(punch, duration, vibrato, elasticity);
            return V3(target, () => target.localScale, v => target.localScale = v, (s, f) => s + Sample(pts, f), duration);
        }
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var pts = Punch(punch, duration, vibrato, elasticity);
            return DOTween.To<Quaternion, Vector3, QuaternionOptions>(target, () => target.localRotation, q => target.localRotation = q,
                (s, f) => s * Quaternion.Euler(Sample(pts, f)), duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
            => Col(target, () => target.color, c => target.color = Alpha(target.color, c.a), (s, f) => Alpha(s, L(s.a, endValue, f)), duration);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
            => Col(target, () => target.color, c => target.color = c, (s, f) => L(s, endValue, f), duration);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
            => Col(target, () => target.color, c => target.color = Alpha(target.color, c.a), (s, f) => Alpha(s, L(s.a, endValue, f)), duration);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this UnityEngine.UI.Graphic target, Color endValue, float duration)
            => Col(target, () => target.color, c => target.color = c, (s, f) => L(s, endValue, f), duration);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
            => Col(target, () => target.color, c => target.color = c, (s, f) => L(s, endValue, f), duration);
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
            => DOTween.To<float, float, FloatOptions>(target, () => target.volume, v => target.volume = v, (s, f) => L(s, Math.Clamp(endValue, 0f, 1f), f), duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static bool DOIsTweening(this Component target, bool alsoCheckIfIsPlaying = false) => DOTween.IsTweening(target, alsoCheckIfIsPlaying);

        /// <summary>
        /// Because of the fixed seed, each run of this stub shakes in the same sequence of
        /// directions. DOTween draws its shake angles from UnityEngine.Random instead.
        /// </summary>
        static readonly System.Random _rng = new System.Random(12345);

        // Offsets of a shake: about vibrato points a second in changing directions (randomness in degrees), shrinking
        // to nothing when fadeOut, ending at zero.
        static Vector3[] Shake(float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var pts = new Vector3[n + 1];
            float angle = (float)(_rng.NextDouble() * 360.0);
            for (int i = 1; i < n; i++)
            {
                float amp = strength * (fadeOut ? 1f - i / (float)n : 1f);
                angle += 180f + (float)(_rng.NextDouble() * 2.0 - 1.0) * randomness;
                float rad = angle * MathF.PI / 180f;
                pts[i] = new Vector3(MathF.Cos(rad) * amp, MathF.Sin(rad) * amp, 0f);
            }
            return pts;
        }

        // Offsets of a punch: out to punch, then back and forth (the backswing scaled by elasticity), dying out.
        static Vector3[] Punch(Vector3 punch, float duration, int vibrato, float elasticity)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var pts = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
                pts[i] = punch * ((n - i + 1) / (float)n * ((i & 1) == 1 ? 1f : -Math.Clamp(elasticity, 0f, 1f)));
            return pts;
        }

        static Vector3 Sample(Vector3[] pts, float f)
        {
            float x = Math.Clamp(f, 0f, 1f) * (pts.Length - 1);
            int i = Math.Min((int)x, pts.Length - 2);
            return L(pts[i], pts[i + 1], x - i);
        }

        // A path from the start position through the waypoints, straight or Catmull-Rom, walked at constant speed.
        sealed class PathShape
        {
            readonly List<Vector3> _pts = new List<Vector3>();
            readonly List<float> _len = new List<float>();

            public PathShape(Vector3 start, Vector3[] waypoints, bool curved, int resolution)
            {
                var p = new List<Vector3> { start };
                if (waypoints != null) p.AddRange(waypoints);
                _pts.Add(start);
                for (int i = 0; i + 1 < p.Count; i++)
                {
                    if (!curved) { _pts.Add(p[i + 1]); continue; }
                    Vector3 a = p[Math.Max(0, i - 1)], b = p[i], c = p[i + 1], d = p[Math.Min(p.Count - 1, i + 2)];
                    for (int j = 1; j <= resolution; j++)
                    {
                        float t = j / (float)resolution, t2 = t * t, t3 = t2 * t;
                        _pts.Add(0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * t2 + (3f * b - a - 3f * c + d) * t3));
                    }
                }
                _len.Add(0f);
                for (int i = 1; i < _pts.Count; i++) _len.Add(_len[i - 1] + (_pts[i] - _pts[i - 1]).magnitude);
            }

            public Vector3 At(float f)
            {
                float total = _len[_len.Count - 1];
                if (total <= 0f) return _pts[_pts.Count - 1];
                float dist = Math.Clamp(f, 0f, 1f) * total;
                int i = 1;
                while (i < _len.Count - 1 && _len[i] < dist) i++;
                float seg = _len[i] - _len[i - 1];
                return seg <= 0f ? _pts[i] : L(_pts[i - 1], _pts[i], (dist - _len[i - 1]) / seg);
            }
        }
    }
}
