// Stand-in for DOTween's ShortcutExtensions: tweens of a Transform's position, rotation and scale, of a
// material's float, of a light's colour, paths and a rotation shake, and killing a component's tweens. Each tween's
// target is its object, so the tween ends when that object is destroyed.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration) =>
            new ValueTweener<float>(target, getter, setter, end, duration, Lerp.Float, Lerp.FloatDistance);

        private static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration) =>
            new ValueTweener<Vector3>(target, getter, setter, end, duration, Lerp.Vector, Vector3.Distance);

        private static Tweener Rotation(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Quaternion end, float duration) =>
            new ValueTweener<Quaternion>(target, getter, setter, end, duration, Lerp.Rotation, Quaternion.Angle);

        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, () => target.position,
                v => target.position = snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v,
                endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localPosition.x, v => { var p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localPosition.z, v => { var p = target.localPosition; p.z = v; target.localPosition = p; }, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localScale.x, v => { var s = target.localScale; s.x = v; target.localScale = s; }, endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localScale.y, v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration);

        // Fast mode: the shortest turn to the end rotation.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            DORotateQuaternion(target, Quaternion.Euler(endValue), duration);

        /// <summary>
        /// The mode argument is ignored here, so every mode turns the short way to the end
        /// rotation; in DOTween, modes such as FastBeyond360 or LocalAxisAdd can turn past 360
        /// degrees or add to the current rotation.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOLocalRotateQuaternion(target, Quaternion.Euler(endValue), duration);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);

        // Turns the forward axis toward a point; with the Y constraint only the turn about Y changes.
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None)
        {
            Quaternion end = target.rotation;
            Vector3 dir = towards - target.position;
            if (dir != Vector3.zero)
            {
                end = Quaternion.LookRotation(dir);
                if (axisConstraint == AxisConstraint.Y)
                {
                    Vector3 now = target.rotation.eulerAngles;
                    end = Quaternion.Euler(now.x, end.eulerAngles.y, now.z);
                }
            }
            return DORotateQuaternion(target, end, duration);
        }

        // Moves through the waypoints from the current position at even speed along the path.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            // pathMode is never read in this stub; in DOTween it sets how the target is oriented
            // along the path when it is made to look ahead.
            Path built = null;
            Path Build(Vector3 start) => built ??= new Path(start, path, pathType, resolution);
            return new ValueTweener<Vector3>(target, () => target.position, v => target.position = v, path[path.Length - 1], duration,
                (start, end, p) => Build(start).At(p), (start, end) => Build(start).length);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            Float(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);

        public static Tweener DOColor(this Light target, Color endValue, float duration) =>
            new ValueTweener<Color>(target, () => target.color, c => target.color = c, endValue, duration, Lerp.Color, Lerp.ColorDistance);

        // Shakes the local rotation about its start by random angles up to strength on each axis, ten shakes a second
        // that fade out, and ends at the start rotation.
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength)
        {
            int count = Math.Max(2, (int)(10 * duration));
            var offsets = new Vector3[count + 1];
            for (int i = 1; i < count; i++)
                offsets[i] = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))
                    * (strength * (1 - (float)i / count));
            return new ValueTweener<Vector3>(target, () => target.localEulerAngles, e => target.localRotation = Quaternion.Euler(e),
                Vector3.zero, duration, (start, end, p) =>
                {
                    float f = Mathf.Clamp01(p) * count;
                    int i = Math.Min((int)f, count - 1);
                    return start + Lerp.Vector(offsets[i], offsets[i + 1], f - i);
                }, Vector3.Distance).SetEase(Ease.Linear);
        }
    }

    // A path from a start point through waypoints, as a polyline (Catmull-Rom curves sampled at the resolution).
    internal sealed class Path
    {
        private readonly List<Vector3> points = new List<Vector3>();
        private readonly List<float> distances = new List<float>();
        internal readonly float length;

        internal Path(Vector3 start, Vector3[] waypoints, PathType type, int resolution)
        {
            var nodes = new List<Vector3> { start };
            nodes.AddRange(waypoints);
            points.Add(start);
            for (int i = 0; i < nodes.Count - 1; i++)
            {
                if (type == PathType.Linear)
                {
                    points.Add(nodes[i + 1]);
                    continue;
                }
                // Every path type but Linear is drawn as a Catmull-Rom curve here; in DOTween,
                // CubicBezier instead reads the waypoints in groups of three, as a point and its
                // two control points.
                Vector3 p0 = nodes[Math.Max(i - 1, 0)], p1 = nodes[i], p2 = nodes[i + 1], p3 = nodes[Math.Min(i + 2, nodes.Count - 1)];
                int steps = Math.Max(1, resolution);
                for (int k = 1; k <= steps; k++)
                {
                    float t = (float)k / steps;
                    points.Add(0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (t * t)
                        + (3 * p1 - p0 - 3 * p2 + p3) * (t * t * t)));
                }
            }
            distances.Add(0);
            for (int i = 1; i < points.Count; i++)
                distances.Add(length += Vector3.Distance(points[i - 1], points[i]));
        }

        internal Vector3 At(float p)
        {
            float d = Mathf.Clamp01(p) * length;
            for (int i = 1; i < points.Count; i++)
            {
                if (d > distances[i] && i < points.Count - 1) continue;
                float seg = distances[i] - distances[i - 1];
                return seg <= 0 ? points[i] : Lerp.Vector(points[i - 1], points[i], (d - distances[i - 1]) / seg);
            }
            return points[0];
        }
    }
}
