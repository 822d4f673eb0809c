// The autopilot of the steer step: holds the screen half that turns the ball toward the road ahead.
using UnityEngine;

static class Autopilot
{
    internal static void Steer()
    {
    }
}
