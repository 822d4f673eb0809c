// The autopilot of the steer step: holds the screen half (or nothing) that turns the ball toward the road just ahead.
using System;
using System.Linq;
using Dreamteck.Splines;
using UnityEngine;

static class Autopilot
{
    /// <summary>
    /// Furthest projection (0 to 1) reached on lastRoad; the fallback search starts there, so
    /// points behind the ball are skipped.
    /// </summary>
    static double progress;
    static SplineComputer lastRoad;

    internal static void Steer()
    {
        Transform ball;
        float angle;
        if (StagePlayerController.instance != null) { ball = StagePlayerController.instance.transform; angle = StagePlayerController.instance.rotationAngle; }
        else if (LevelsPlayerController.instance != null) { ball = LevelsPlayerController.instance.transform; angle = LevelsPlayerController.instance.rotationAngle; }
        else if (PlayerController.instance != null) { ball = PlayerController.instance.transform; angle = PlayerController.instance.rotationAngle; }
        else return;

        // Candidates for the fallback search: live, non-asset scene objects whose SplineComputer
        // has at least two points.
        var roads = EngineLoop.allObjects.Where(g => !g.destroyed && g.activeInHierarchy && !g.IsAsset).Select(g => g.GetComponent<SplineComputer>())
            .Where(s => s != null && s.pointCount > 1).ToList();
        Vector3 target = default;
        if (Physics.SphereCast(ball.position, 0.3f, Vector3.down, out RaycastHit hit, 200f, LayerMask.GetMask("spline")) && hit.collider.GetComponent<SplineComputer>() is SplineComputer road)
        {
            // Above a road: a point a little ahead along it.
            double p = road.Project(hit.point);
            // Switching roads restarts progress, because a projection on one road says nothing
            // about another.
            if (road != lastRoad) { lastRoad = road; progress = 0; }
            progress = Math.Max(progress, p);
            // Aims 4 units ahead: on a 100-unit road, p 0.5 gives 0.54, clamped to 1; Max(1,
            // length) keeps a zero-length road from dividing by zero.
            target = road.EvaluatePosition(Math.Min(1.0, p + 4.0 / Math.Max(1f, road.Length())));
        }
        else
        {
            // Over nothing: the nearest point, seen from above, of a road below the ball and not behind it.
            float best = float.PositiveInfinity;
            foreach (var r in roads)
                for (int i = r == lastRoad ? (int)(progress * 400) : 0; i <= 400; i++)
                {
                    Vector3 q = r.EvaluatePosition(i / 400.0);
                    float d = new Vector2(q.x - ball.position.x, q.z - ball.position.z).magnitudeXZ();
                    // Only points at least 1 unit below the ball can become the target.
                    if (q.y < ball.position.y - 1f && d < best) { best = d; target = q; }
                }
            if (float.IsPositiveInfinity(best)) return;
        }
        Vector3 to = target - ball.position;
        // Within 0.5 units horizontally of the target, no turn is pressed.
        if (new Vector2(to.x, to.z).magnitudeXZ() < 0.5f) return;
        float desired = (float)(Math.Atan2(to.x, to.z) * 180.0 / Math.PI);
        // Wraps the difference into -180..180: desired 170 with angle -170 gives (340 + 540) % 360
        // - 180 = -20, a short turn that lowers the angle.
        float diff = ((desired - angle) % 360f + 540f) % 360f - 180f;
        // A 3-degree dead band. A press at the right edge raises rotationAngle and one at x 0
        // lowers it, as the screen halves in PlayerController do.
        if (diff > 3f) Program.Press(Screen.width - 1f);
        else if (diff < -3f) Program.Press(0f);
    }

    /// <summary>
    /// The Vector2 holds x and z, so this is the horizontal distance.
    /// </summary>
    static float magnitudeXZ(this Vector2 v) => (float)Math.Sqrt(v.x * v.x + v.y * v.y);
}
