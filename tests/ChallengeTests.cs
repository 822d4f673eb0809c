/*
 * Drives host runs, some started with a prefs entry, through challenge unlocks, login-streak
 * timing and the end of a level. Each test checks the logged output and the reported state.
 */
using System.Linq;
using Xunit;

public class ChallengeTests
{
    [Fact]
    public void AnUnlockEarnedBeforeItsFileShowsItsPopupWhichFadesOut()
    {
        var run = new HostRun("\"GamesPlayedTotal\": 2").Run("StagesPlayScene", "wait", "0.2", "show", "SkinMenuController.popupChallengeText",
            "tap", "PopupOk", "wait", "0.5", "tap", "PopupOk");
        Assert.Contains("Analytics: ChallengeComplete {id=play_2_games", run.Output);
        Assert.Contains("SkinMenuController.popupChallengeText: Play 2 games", run.Output);
        // The second PopupOk tap must find no button, which shows the popup closed after the first
        // tap and the 0.5 s wait.
        Assert.Contains("host: no button PopupOk", run.Output);
        Assert.Equal("4", run.State("unlocked skins"));
    }

    [Fact]
    public void ACorruptUnlockFileIsRecheckedFromTheStatsAndGrantedSilently()
    {
        var run = new HostRun("\"GamesPlayedTotal\": 2");
        // The unlock file is overwritten with unreadable text before the run, so loading it fails.
        // The unlock count still reaches 4, while no ChallengeComplete event is logged.
        System.IO.File.WriteAllText(System.IO.Path.Combine(run.Data, "play_2_games.gd"), "not a save file");
        run.Run("StagesPlayScene", "wait", "0.2");
        Assert.Contains("ERROR! Loading unlock with ID: play_2_games failed!", run.Output);
        Assert.DoesNotContain("ChallengeComplete", run.Output);
        Assert.Equal("4", run.State("unlocked skins"));
    }

    [Fact]
    public void TheLoginStreakUnlocksFromTheNextCalendarDay()
    {
        // DateTime.ToBinary gives a long, which is written as a string. A firstlogin one day back
        // gives 4 unlocked skins, while one from now keeps 3.
        string yesterday = System.DateTime.Now.AddDays(-1).ToBinary().ToString();
        Assert.Equal("4", new HostRun("\"firstlogin\": \"" + yesterday + "\"").Run("wait", "0.1").State("unlocked skins"));
        string now = System.DateTime.Now.ToBinary().ToString();
        Assert.Equal("3", new HostRun("\"firstlogin\": \"" + now + "\"").Run("wait", "0.1").State("unlocked skins"));
    }

    [Fact]
    public void ALevelsGoalDecidesItsEnd()
    {
        // The drag amount picks the level: with seed 3, dragging 3 reaches a level that is won,
        // and dragging 11 reaches one that is lost.
        string[] Play(string items) => new[] { "--seed", "3", "StagesPlayScene", "tap", "Levels", "wait", "0.5", "drag", items, "tap", "PlayLevel", "wait", "0.5", "tap", "Play", "steer", "20" };
        Assert.Equal("testlevel-wigglereverse won", new HostRun().Run(Play("3")).State("level"));
        var lost = new HostRun().Run(Play("11"));
        Assert.Equal("belrovio-skip2 lost", lost.State("level"));
        // A lost level leaves the completed count at 0/25.
        Assert.Equal("0/25", lost.State("levels completed"));
    }

    [Fact]
    public void TheObstacleStopsTheBallAndTheTimedPieceDropsItWhileOff()
    {
        string[] Play(string wait, params string[] input) => new[] { "StagesPlayScene", "tap", "Levels", "wait", "0.5", "tap", "PlayLevel", "wait", wait, "tap", "Play" }.Concat(input).ToArray();
        var hit = new HostRun().Run(Play("0.5", "wait", "2.8", "hold", "right", "0.1", "wait", "6", "show", "Player"));
        Assert.Equal("level1 lost", hit.State("level"));
        // These exact coordinates depend on the fixed waits and the 0.1 s hold, so changing any of
        // them moves the expected position.
        Assert.Contains("Player: active at (1.04, -13.13, 59.24)", hit.Output);
        Assert.Equal("level1 lost", new HostRun().Run(Play("3", "steer", "20")).State("level"));
    }
}
