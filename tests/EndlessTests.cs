/*
 * Plays endless runs in PlayScene and checks the score and prefs left behind. It also checks that
 * the GameMode button switches modes and switches back while staying in PlayScene.
 */
using Newtonsoft.Json.Linq;
using Xunit;

public class EndlessTests
{
    [Fact]
    public void GatesScoreTheirNumbersAndTheRunEndsWithTheBestKept()
    {
        var run = new HostRun().Run("--seed", "3", "PlayScene", "wait", "0.2", "tap", "Play", "steer", "60");
        var prefs = JObject.Parse(run.Prefs);
        int best = (int)prefs["best"];
        // With seed 3 and 60 of steering, the run must pass more than five gates.
        Assert.True(best > 5, "the road went on past its first chunk's five gates");
        // Score and best match, and PointsScoredTotal equals best, because exactly one game was
        // played from empty prefs.
        Assert.Equal(best + ", best: " + best, run.State("score"));
        Assert.Equal(best, (int)prefs["PointsScoredTotal"]);
        Assert.Contains("Button animation called end", run.Output);
        Assert.Equal("1", run.State("games played"));
    }

    [Fact]
    public void TheGameModeButtonTogglesBetweenEndlessAndStages()
    {
        var run = new HostRun().Run("PlayScene", "wait", "0.2", "tap", "GameMode", "wait", "0.2", "show", "StageGameManager.scoreText", "tap", "GameMode", "wait", "0.2");
        Assert.Contains("StageGameManager.scoreText: 0", run.Output);
        Assert.Equal("PlayScene", run.State("scene"));
    }
}
