using System;
using System.IO;
using Xunit;

/// <summary>Rules of challenges, purchases and levels, called directly on the booted game.</summary>
[Collection("InProcess")]
public class RuleTests
{
    public RuleTests() => InProcess.Boot();

    [Fact]
    public void ARoundsStatsReachTheirUnlocks()
    {
        ChallengeManager.BeginRound();
        ChallengeManager.EndRound(20);
        Assert.False(ChallengeManager.GetUnlockIsUnlocked("play_2_games"));
        Assert.False(ChallengeManager.GetUnlockIsUnlocked("score_21"));
        Assert.False(ChallengeManager.GetUnlockIsUnlocked("skip_1_times_in_round"));

        ChallengeManager.BeginRound();
        ChallengeManager.Skipped();
        ChallengeManager.EndRound(21);
        Assert.True(ChallengeManager.GetUnlockIsUnlocked("play_2_games"));
        Assert.True(ChallengeManager.GetUnlockIsUnlocked("score_21"));
        Assert.True(ChallengeManager.GetUnlockIsUnlocked("skip_1_times_in_round"));
        Assert.True(File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, "score_21.gd")));
    }

    [Fact]
    public void CoinSkinsAreRefusedWhenShortAndPaidOnce()
    {
        var skin = ChallengeManager.FindByID("currency_road_1");
        GameManager.Currency = 99;
        ChallengeManager.UnlockCurrencyChallenge(skin);
        Assert.False(skin.isUnlocked);
        Assert.Equal(99, GameManager.Currency);

        GameManager.Currency = 150;
        ChallengeManager.UnlockCurrencyChallenge(skin);
        ChallengeManager.UnlockCurrencyChallenge(skin);
        Assert.True(skin.isUnlocked);
        Assert.Equal(50, GameManager.Currency);
        Assert.Equal(50, DataManager.GetCurrency());
    }

    [Fact]
    public void PremiumUnlocksOnlyThroughThePurchaseCallback()
    {
        VoodooSauce.Purchase("twistyroad.spiky");
        Assert.False(ChallengeManager.GetUnlockIsUnlocked("twistyroad.spiky"));

        Purchaser.Instance.OnPurchaseComplete("twistyroad.spiky");
        Assert.True(ChallengeManager.GetUnlockIsUnlocked("twistyroad.spiky"));
        Assert.False(VoodooSauce.IsPremium());
        Purchaser.Instance.OnPurchaseComplete("TwistyRoad.RemoveAds");
        Assert.True(VoodooSauce.IsPremium());
    }

    [Fact]
    public void LevelProgressIsSavedPerLevelAndAnUnknownIdIsTheNullLevel()
    {
        LevelManager.instance.CompleteLevel("level2");
        var again = new Level("level2", "3", "reach_end_level", LevelType.ReachEnd);
        Assert.True(again.isCompleted);
        Assert.False(again.hasPlayed);
        Assert.Equal(1f / 25f, LevelManager.instance.GetCompletedPercent(), 4);
        Assert.Equal("null", LevelManager.instance.GetLevel("no-such-level").id);
        Assert.Equal(LevelType.Null, LevelManager.instance.GetLevel("no-such-level").levelType);
    }
}
