/*
 * Plays the stage scene through HostRun command scripts: a seed, a scene name, then timed taps,
 * waits, steering, drags and holds. Each test checks the run's log output and its saved state
 * values. Runs with the same seed are expected to play out the same way, so values from one run
 * can predict another.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

public class StageTests
{
    [Fact]
    public void SteeringDownTheRoadWinsTheStageAndSavesIt()
    {
        var run = new HostRun().Run("--seed", "3", "StagesPlayScene", "wait", "0.2", "tap", "Play", "steer", "60");
        Assert.Contains("Reported score and ended game", run.Output);
        // Exactly one "game finished" line, so the win ends the game once.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Output, "game finished"));
        Assert.Equal("1", run.State("stage"));
        Assert.Equal("1", run.State("games played"));
    }

    [Fact]
    public void FallingEndsInTheContinuePromptAndTheContinueRevivesOnce()
    {
        // Waiting 10 seconds without steering lets the ball fall. The rewarded continue must then
        // revive it, and the revive unlock is saved.
        var run = new HostRun().Run("--seed", "3", "StagesPlayScene", "wait", "0.2", "tap", "Play", "wait", "10",
            "show", "StageGameManager.completedPercentText", "tap", "Continue", "tap", "ContinueGame", "steer", "60");
        Assert.Contains("kill", run.Output);
        Assert.Contains("rvcallback: True", run.Output);
        Assert.Matches(@"completedPercentText: \d+% completed", run.Output);
        Assert.Contains("Saved unlock ID:revive_1_time_total", run.Output);
        Assert.Equal("1", run.State("games played"));
    }

    [Fact]
    public void TheCountdownEndsTheRunOnceAndRetryReloads()
    {
        // The extra 7-second wait lets the countdown run out. The score must be reported only
        // once, and Retry must reload the scene so "start" is logged twice.
        var run = new HostRun().Run("--seed", "3", "StagesPlayScene", "wait", "0.2", "tap", "Play", "wait", "10", "wait", "7", "tap", "Retry", "wait", "0.5");
        Assert.Contains("Button animation called end", run.Output);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Output, "Reported score and ended game"));
        Assert.Equal("1", run.State("games played"));
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(run.Output, "\nstart\r?\n").Count);
    }

    [Fact]
    public void CoinsPickedUpAreSavedAndASkinBoughtStaysPaid()
    {
        var plain = new HostRun("\"currency\": 60").Run("--seed", "3", "StagesPlayScene", "wait", "0.2", "tap", "Play", "steer", "60");
        // The plain run's pickups are its final currency minus the starting 60.
        int pickups = int.Parse(plain.State("currency")) - 60;
        Assert.True(pickups > 0);

        var bought = new HostRun("\"currency\": 60").Run("--seed", "3", "StagesPlayScene", "wait", "0.2", "tap", "Skins", "wait", "0.5", "drag", "1",
            "tap", "Buy", "tap", "SkinsClose", "wait", "0.5", "tap", "Play", "steer", "60");
        // The bought skin costs 50, and the same seed picks up the same coins. For example, 4
        // pickups gives 60 − 50 + 4 = 14.
        Assert.Equal((60 - 50 + pickups).ToString(), bought.State("currency"));
    }

    [Fact]
    public void HoldingLeftBanksTheCamera()
    {
        // No seed is given, since only the camera roll after holding left for 0.5 seconds is
        // checked.
        var run = new HostRun().Run("StagesPlayScene", "wait", "0.2", "tap", "Play", "hold", "left", "0.5");
        Assert.Equal("6.0", run.State("camera roll"));
    }
}
