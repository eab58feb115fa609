// Stand-in for the LeanTween library: moves a local position along a spline over game time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeanTweenType { linear }

public class LTDescr
{
    internal GameObject target;
    internal Vector3[] points;
    internal float duration, delay, elapsed;
    internal bool fresh = true;

    internal LTDescr() { }

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }

    // Only the linear ease is used, which is what the move does.
    public LTDescr setEase(LeanTweenType ease) { return this; }

    // Returns true once the move has finished.
    internal bool Step(float dt)
    {
        elapsed += fresh ? 0f : dt;
        fresh = false;
        if (elapsed + 1e-5f < delay) return false;
        float p = duration > 0f ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
        if (elapsed - delay + 1e-5f >= duration) p = 1f;
        target.transform.localPosition = Point(p);
        return p >= 1f;
    }

    // A Catmull-Rom curve through points[1..n-2]; the first and last entries only shape the ends.
    // Progress is spread over the segments by their chord lengths.
    private Vector3 Point(float p)
    {
        int n = points.Length;
        if (n < 4) return points[Math.Min(1, n - 1)];
        int segments = n - 3;
        var lengths = new float[segments];
        for (int i = 0; i < segments; i++) lengths[i] = Vector3.Distance(points[i + 1], points[i + 2]);
        float total = lengths.Sum(), d = p * total;
        int s = 0;
        float u = p * segments;
        if (total > 0f)
        {
            while (s < segments - 1 && d > lengths[s]) d -= lengths[s++];
            u = lengths[s] > 0f ? d / lengths[s] : 1f;
        }
        else
        {
            s = Math.Min(segments - 1, (int)u);
            u -= s;
        }
        Vector3 p0 = points[s], p1 = points[s + 1], p2 = points[s + 2], p3 = points[s + 3];
        return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u) + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u)) * 0.5f;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> moves = new List<LTDescr>();

    static LeanTween()
    {
        Player.FrameUpdate += Update;
        Player.FrameReset += moves.Clear;
    }

    private static void Update(float dt)
    {
        foreach (LTDescr d in moves.ToList())
            if (d.target == null || d.Step(dt)) moves.Remove(d);
    }

    public static LTDescr moveSplineLocal(GameObject go, Vector3[] path, float time)
    {
        var d = new LTDescr { target = go, points = (Vector3[])path.Clone(), duration = time };
        moves.Add(d);
        return d;
    }

    public static void cancel(GameObject go) { moves.RemoveAll(d => ReferenceEquals(d.target, go)); }
}
