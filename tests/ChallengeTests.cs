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
        Assert.Contains("host: no button PopupOk", run.Output);
        Assert.Equal("4", run.State("unlocked skins"));
    }
}
