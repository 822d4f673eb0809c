// Stand-in for the Math3d helper script: the vector math src/ calls.
using UnityEngine;

public class Math3d
{
    /// <summary>The point of the segment nearest to the point, clamped to the segment's ends.</summary>
    public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
    {
        Vector3 line = linePoint2 - linePoint1;
        float lengthSq = Vector3.Dot(line, line);
        if (lengthSq < 1e-12f) return linePoint1;
        float t = Vector3.Dot(point - linePoint1, line) / lengthSq;
        return linePoint1 + line * System.Math.Clamp(t, 0f, 1f);
    }
}
