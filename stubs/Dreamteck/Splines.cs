// Stand-in for the Dreamteck Splines library: a Catmull-Rom spline through its points, its users, a follower and the extruded road surface.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
    public struct SplinePoint
    {
        public Vector3 position;
        public Vector3 normal;
        public float size;
        public SplinePoint(Vector3 position) { this.position = position; normal = Vector3.up; size = 1f; }
    }

    public class SplineResult
    {
        public Vector3 position;
        internal Vector3 direction, normal = Vector3.up;
        public float size = 1f;
        public Quaternion rotation => direction == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(direction, normal);
    }

    public delegate void SplineReachHandler();

    public class SplineComputer : MonoBehaviour
    {
        public enum Space { World, Local }
        SplinePoint[] points = new SplinePoint[0];
        internal int version;

        public int pointCount => points.Length;

        public void SetPoints(SplinePoint[] points, Space setSpace = Space.World)
        {
            var copy = (SplinePoint[])points.Clone();
            if (setSpace == Space.World)
                for (int i = 0; i < copy.Length; i++)
                {
                    copy[i].position = transform.InverseTransformPoint(copy[i].position);
                    copy[i].normal = Quaternion.Inverse(transform.rotation) * copy[i].normal;
                }
            this.points = copy;
            version++;
        }

        public SplinePoint GetPoint(int index, Space getSpace = Space.World)
        {
            SplinePoint p = points[index];
            if (getSpace == Space.World)
            {
                p.position = transform.TransformPoint(p.position);
                p.normal = transform.rotation * p.normal;
            }
            return p;
        }

        public SplinePoint[] GetPoints(Space getSpace = Space.World)
        {
            var all = new SplinePoint[points.Length];
            for (int i = 0; i < all.Length; i++) all[i] = GetPoint(i, getSpace);
            return all;
        }

        public SplineResult Evaluate(double percent)
        {
            var result = new SplineResult();
            int n = points.Length;
            if (n == 0) { result.position = transform.position; return result; }
            if (n == 1) { var only = GetPoint(0); result.position = only.position; result.normal = only.normal; result.size = only.size; return result; }
            double p = Math.Clamp(percent, 0.0, 1.0) * (n - 1);
            int i = Math.Min((int)p, n - 2);
            float t = (float)(p - i);
            Vector3 p0 = GetPoint(Math.Max(i - 1, 0)).position, p3 = GetPoint(Math.Min(i + 2, n - 1)).position;
            SplinePoint a = GetPoint(i), b = GetPoint(i + 1);
            Vector3 p1 = a.position, p2 = b.position;
            result.position = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
            result.direction = (0.5f * ((p2 - p0) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * t) + (3f * p1 - p0 - 3f * p2 + p3) * (3f * t * t))).normalized;
            result.normal = Vector3.Lerp(a.normal, b.normal, t).normalized;
            result.size = a.size + (b.size - a.size) * t;
            return result;
        }

        public Vector3 EvaluatePosition(double percent) => Evaluate(percent).position;

        /// <summary>The percent of the nearest point between from and to: sampled, then refined around the best sample.</summary>
        public double Project(Vector3 point, int subdivide = 4, double from = 0.0, double to = 1.0)
        {
            int samples = Math.Max(2, (points.Length - 1) * Math.Max(1, subdivide) * 2);
            double step = (to - from) / samples, best = from;
            float bestD = float.PositiveInfinity;
            for (int i = 0; i <= samples; i++)
            {
                double pc = from + step * i;
                float d = (EvaluatePosition(pc) - point).magnitude;
                if (d < bestD) { bestD = d; best = pc; }
            }
            double lo = Math.Max(from, best - step), hi = Math.Min(to, best + step);
            for (int k = 0; k < 30; k++)
            {
                double m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if ((EvaluatePosition(m1) - point).magnitude < (EvaluatePosition(m2) - point).magnitude) hi = m2; else lo = m1;
            }
            return (lo + hi) / 2;
        }

        internal float Length()
        {
            float len = 0f;
            Vector3 prev = EvaluatePosition(0);
            for (int i = 1; i <= 100; i++) { Vector3 p = EvaluatePosition(i / 100.0); len += (p - prev).magnitude; prev = p; }
            return len;
        }
    }

    public class SplineUser : MonoBehaviour
    {
        public SplineComputer spline;
        int builtVersion = -1;

        protected virtual void LateRun() { }
        protected virtual void Build() { }
        protected virtual void PostBuild() { }

        void LateUpdate()
        {
            LateRun();
            if (spline != null && spline.version != builtVersion)
            {
                builtVersion = spline.version;
                Build();
                PostBuild();
            }
        }
    }

    public class SplineFollower : SplineUser
    {
        public bool autoFollow = true;
        public float followSpeed = 1f;
        public event SplineReachHandler onEndReached;
        double percent;
        bool ended;

        void Update()
        {
            if (!autoFollow || spline == null || ended) return;
            float length = spline.Length();
            // The follower advances its percent by speed over the curve's sampled length and, once
            // onEndReached fires, stays at the end for good; Dreamteck's follower also has wrap
            // modes such as Loop and PingPong, which this one lacks.
            percent = length > 0f ? Math.Min(1.0, percent + followSpeed * Time.deltaTime / length) : 1.0;
            SplineResult r = spline.Evaluate(percent);
            transform.position = r.position;
            transform.rotation = r.rotation;
            if (percent >= 1.0) { ended = true; onEndReached?.Invoke(); }
        }
    }

    /// <summary>Builds the road surface of its object's spline: width = point size x scale.x, thickness scale.y; the MeshCollider takes it.</summary>
    public class ExtrudeMesh : SplineUser
    {
        public Vector2 scale { get; set; } = new Vector2(1f, 1f);
        List<Vector3> triangles;
        (int, Vector3, Vector3, Vector3, float) builtFor;

        /// <summary>
        /// No Mesh is made here: Surface only returns a flat strip, two triangles per sample step,
        /// as a list of corner points in world space, while Dreamteck's mesh generators build an
        /// actual Mesh for the object.
        /// </summary>
        internal List<Vector3> Surface()
        {
            var sc = GetComponent<SplineComputer>();
            if (sc == null || sc.pointCount < 2) return null;
            var key = (sc.version, transform.position, transform.rotation * Vector3.forward, transform.rotation * Vector3.up, scale.x);
            if (triangles != null && key == builtFor) return triangles;
            builtFor = key;
            triangles = new List<Vector3>();
            int samples = (sc.pointCount - 1) * 6;
            Vector3 prevL = default, prevR = default;
            for (int i = 0; i <= samples; i++)
            {
                SplineResult r = sc.Evaluate((double)i / samples);
                Vector3 right = Vector3.Cross(r.normal, r.direction).normalized * (r.size * scale.x / 2f);
                Vector3 l = r.position - right, rr = r.position + right;
                if (i > 0) triangles.AddRange(new[] { prevL, prevR, rr, prevL, rr, l });
                prevL = l; prevR = rr;
            }
            return triangles;
        }
    }
}
