/*
 * Drives the host through the level menu, the skin shop, the store and the demo scene. It checks
 * how device language, model, screen size and the haptic pref change what is shown and logged.
 * Most tests start a new HostRun, and some pass a prefs entry such as currency or haptic. The
 * first test reuses one run so that the second pass sees the first pass's saved level.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TheLevelMenuSnapsToTheFirstUnfinishedLevelAndPlaysIt()
    {
        var run = new HostRun().Run("--seed", "3", "StagesPlayScene", "tap", "Levels", "wait", "0.5", "show", "LevelMenuController.descriptionText",
            "tap", "PlayLevel", "wait", "0.5", "tap", "Play", "steer", "20");
        Assert.Contains("LevelMenuController.descriptionText: Reach the end", run.Output);
        Assert.Equal("level1 won", run.State("level"));
        // Completion is checked in the level file written under run.Data, not only in the reported
        // state.
        Assert.Contains("\"isCompleted\":true", File.ReadAllText(Path.Combine(run.Data, "level1.gd")));
        Assert.Contains("Saved unlock ID:complete_1_level", run.Output);

        // This reuses the same run, so level1 is already completed and the menu must open on the
        // next level.
        run.Run("StagesPlayScene", "tap", "Levels", "wait", "0.5", "show", "LevelMenuController.descriptionText");
        Assert.Contains("belrovio-mario", run.Output);
        Assert.Contains("LevelMenuController.descriptionText: Collect 5 cubes", run.Output);
    }

    [Fact]
    public void LevelTextsComeInTheDeviceLanguageWithTheTarget()
    {
        var run = new HostRun().Run("--language", "French", "StagesPlayScene", "tap", "Levels", "wait", "0.5", "drag", "1", "show", "LevelMenuController.descriptionText");
        Assert.Contains("LevelMenuController.descriptionText: Ramasse 5 cubes", run.Output);
        // The device language is saved as the short code "fr" in the prefs.
        Assert.Equal("fr", (string)JObject.Parse(run.Prefs)["lang"]);

        var other = new HostRun().Run("--language", "Dutch", "StagesPlayScene", "tap", "Levels", "wait", "0.5", "drag", "1", "show", "LevelMenuController.descriptionText");
        // Dutch has no text for this key, so it falls back to English.
        Assert.Contains("LevelMenuController.descriptionText: Collect 5 cubes", other.Output);
    }

    [Fact]
    public void SkinsAreUsedBoughtWhenAffordableAndPremiumStaysUnpaid()
    {
        // Starting with 60 coins, buying the 50-coin skin leaves 10. Dragging by 22 then reaches
        // the premium skin, whose purchase fails.
        var run = new HostRun("\"currency\": 60").Run("StagesPlayScene", "wait", "0.2", "tap", "Skins", "wait", "0.5", "drag", "1",
            "show", "SkinMenuController.descriptionText", "tap", "Buy", "tap", "Use", "drag", "22", "tap", "BuyPremium");
        Assert.Contains("SkinMenuController.descriptionText: Unlock for 50 coins", run.Output);
        Assert.Equal("10", run.State("currency"));
        Assert.StartsWith("currency_ball_1,", run.State("selected"));
        Assert.Equal("currency_ball_1", (string)JObject.Parse(run.Prefs)["SelectedBall"]);
        Assert.Contains("purchase failed: PurchasingUnavailable", run.Output);

        // With 30 coins, below the price of 50, Buy is not interactable, so currency and unlocked
        // skins stay unchanged.
        var shortRun = new HostRun("\"currency\": 30").Run("StagesPlayScene", "wait", "0.2", "tap", "Skins", "wait", "0.5", "drag", "1", "tap", "Buy");
        Assert.Contains("host: button Buy is not interactable", shortRun.Output);
        Assert.Equal("30", shortRun.State("currency"));
        Assert.Equal("3", shortRun.State("unlocked skins"));
    }

    [Fact]
    public void RemoveAdsGoesToTheStoreWhichAnswersUnpaid()
    {
        // Both the store start-up and the purchase report PurchasingUnavailable, and the player
        // stays not premium.
        var run = new HostRun().Run("StagesPlayScene", "wait", "0.2", "tap", "RemoveAdsButton", "tap", "RestorePurchases");
        Assert.Contains("IAP init failed: PurchasingUnavailable", run.Output);
        Assert.Contains("purchase failed: PurchasingUnavailable", run.Output);
        Assert.Contains("is NOT premium", run.Output);
    }

    [Fact]
    public void TheHapticDemoTriggersFeedbackAndTheTweenDemosMove()
    {
        var run = new HostRun().Run("Demos", "wait", "0.5", "show", "CubeA", "show", "SequenceCube", "wait", "0.5", "show", "CubeA", "show", "SequenceCube",
            "tap", "Trigger ImpactLight");
        Assert.Contains("Haptic: ImpactLight", run.Output);
        // CubeA is shown twice, 0.5 s apart: first mid-move at (-1.53, 1.53), then at rest at (-2,
        // 2).
        Assert.Contains("CubeA: active at (-1.53, 1.53, 0.00)", run.Output);
        Assert.Contains("CubeA: active at (-2.00, 2.00, 0.00)", run.Output);
        Assert.Contains("SequenceCube: active at (3.03, 2.00, 0.00) scale (1.00, 0.97, 1.00)", run.Output);
    }

    [Fact]
    public void SkipsGiveFeedbackOnlyOnSupportedDevicesWithTheSettingOn()
    {
        string[] play = { "--seed", "3", "PlayScene", "wait", "0.2", "tap", "Play", "steer", "20" };
        Assert.Contains("Haptic: ImpactLight", new HostRun().Run(play).Output);
        // The same play on an "iPhone8,1" device model, or with the haptic pref at 0, must log no
        // Haptic line.
        Assert.DoesNotContain("Haptic:", new HostRun().Run(new[] { "--device", "iPhone8,1" }.Concat(play).ToArray()).Output);
        Assert.DoesNotContain("Haptic:", new HostRun("\"haptic\": 0").Run(play).Output);
    }

    [Fact]
    public void ButtonsFollowTheScreenShapeAndTheAndroidObjectsTheirScripts()
    {
        string[] show = { "StagesPlayScene", "wait", "0.2", "show", "ButtonManager.tabletButtons", "show", "AndroidEnabler", "show", "AndroidDisabler", "show", "AndroidPrivacy" };
        // A 1024x768 screen must show the tablet buttons, while 1920x1080 must hide them. In this
        // run AndroidEnabler is active and the other two Android objects are inactive.
        var tablet = new HostRun().Run(new[] { "--screen", "1024x768" }.Concat(show).ToArray());
        Assert.Contains("ButtonManager.tabletButtons: active", tablet.Output);
        Assert.Contains("AndroidEnabler: active", tablet.Output);
        Assert.Contains("AndroidDisabler: inactive", tablet.Output);
        Assert.Contains("AndroidPrivacy: inactive", tablet.Output);
        Assert.Contains("ButtonManager.tabletButtons: inactive", new HostRun().Run(new[] { "--screen", "1920x1080" }.Concat(show).ToArray()).Output);
    }

    [Fact]
    public void LiveStatsShowTheChallengeCounters()
    {
        var run = new HostRun().Run("--seed", "3", "StagesPlayScene", "wait", "0.2", "tap", "Play", "steer", "10", "show", "LiveStats.gamesTotal", "show", "LiveStats.rolledRound");
        Assert.Contains("LiveStats.gamesTotal: GamesPlayedTotal: 0", run.Output);
        // After 10 of steering, GamesPlayedTotal still reads 0, while RolledRound must show a
        // number from 1 to 9.
        Assert.Matches(@"LiveStats.rolledRound: RolledRound: [1-9]", run.Output);
    }
}
