using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>Runs the host as a user does, as a child process with its own save folder, and keeps what it printed.</summary>
class HostRun
{
    public string Data { get; }
    public string Output { get; private set; } = "";

    public HostRun() => Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>A save folder that starts with these PlayerPrefs, as a JSON object's body.</summary>
    public HostRun(string prefs) : this()
    {
        Directory.CreateDirectory(Data);
        File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), "{" + prefs + "}");
    }

    public HostRun Run(params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        info.ArgumentList.Add("--data");
        info.ArgumentList.Add(Data);
        foreach (var a in args) info.ArgumentList.Add(a);
        using var p = Process.Start(info);
        var err = p.StandardError.ReadToEndAsync();
        Output = p.StandardOutput.ReadToEnd() + err.Result;
        p.WaitForExit();
        if (p.ExitCode != 0) throw new Exception("host exited " + p.ExitCode + ":\n" + Output);
        return this;
    }

    public string Prefs => File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json"));

    /// <summary>The value of a closing state line, such as "stage".</summary>
    public string State(string key) => Output.Split('\n').Last(l => l.StartsWith(key + ": ")).Substring(key.Length + 2).Trim();
}
