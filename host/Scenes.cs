// The scene builders: what each scene holds, made as a scene file would make it.
using System;
using UnityEngine;

static class Scenes
{
    internal static void Register()
    {
    }

    internal static void ReportScore()
    {
    }
}
