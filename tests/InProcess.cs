using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The boot objects made once in this process, for the rule tests that call the game's classes directly.</summary>
static class InProcess
{
    static bool booted;

    public static void Boot()
    {
        if (booted) return;
        booted = true;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-rules-" + Guid.NewGuid().ToString("N"));
        EngineLoop.Build(Program.Boot);
        EngineLoop.Frame();
    }
}

[CollectionDefinition("InProcess", DisableParallelization = true)]
public class InProcessCollection { }
