/*
 * Drives the game's rule code in-process: each test boots the game, calls the challenge, purchase
 * and level managers directly, then checks unlock flags, currency and saved files. A fresh class
 * instance is built for every test, so the constructor reboots before each one. Tests share the
 * "InProcess" collection, so xUnit runs them one at a time and never in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Rules of challenges, purchases and levels, called directly on the booted game.</summary>
[Collection("InProcess")]
public class RuleTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so this boot runs before every test and each test
    /// starts from a booted game.
    /// </summary>
    public RuleTests() => InProcess.Boot();

    [Fact]
    public void ARoundsStatsReachTheirUnlocks()
    {
        // A round scoring 20 with no skip is one short of every goal, so all three unlocks must
        // stay locked.
        ChallengeManager.BeginRound();
        ChallengeManager.EndRound(20);
        Assert.False(ChallengeManager.GetUnlockIsUnlocked("play_2_games"));
        Assert.False(ChallengeManager.GetUnlockIsUnlocked("score_21"));
        Assert.False(ChallengeManager.GetUnlockIsUnlocked("skip_1_times_in_round"));

        // The second round brings games played to 2, adds one skip and scores 21, so each of the
        // three goals is reached exactly.
        ChallengeManager.BeginRound();
        ChallengeManager.Skipped();
        ChallengeManager.EndRound(21);
        Assert.True(ChallengeManager.GetUnlockIsUnlocked("play_2_games"));
        Assert.True(ChallengeManager.GetUnlockIsUnlocked("score_21"));
        Assert.True(ChallengeManager.GetUnlockIsUnlocked("skip_1_times_in_round"));
        // The unlock must also be written as its own file under the persistent data path, named
        // after the unlock ID.
        Assert.True(File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, "score_21.gd")));
    }

    [Fact]
    public void CoinSkinsAreRefusedWhenShortAndPaidOnce()
    {
        var skin = ChallengeManager.FindByID("currency_road_1");
        // With 99 coins the buy is refused and no coins are taken.
        GameManager.Currency = 99;
        ChallengeManager.UnlockCurrencyChallenge(skin);
        Assert.False(skin.isUnlocked);
        Assert.Equal(99, GameManager.Currency);

        GameManager.Currency = 150;
        // The second call must not charge again: 150 − 100 = 50 shows the skin cost 100 and was
        // paid once. The saved value must match the in-memory value.
        ChallengeManager.UnlockCurrencyChallenge(skin);
        ChallengeManager.UnlockCurrencyChallenge(skin);
        Assert.True(skin.isUnlocked);
        Assert.Equal(50, GameManager.Currency);
        Assert.Equal(50, DataManager.GetCurrency());
    }

    [Fact]
    public void PremiumUnlocksOnlyThroughThePurchaseCallback()
    {
        // Takes the first Premium ball skin; calling Purchase alone must not unlock it.
        string skin = ChallengeManager.GetBallUnlockables().Find(u => u.type == Unlockable.Challenge.Premium).ID;
        VoodooSauce.Purchase(skin);
        Assert.False(ChallengeManager.GetUnlockIsUnlocked(skin));

        Purchaser.Instance.OnPurchaseComplete(skin);
        Assert.True(ChallengeManager.GetUnlockIsUnlocked(skin));

        // A recording delegate briefly replaces the Purchaser to capture the product ID that
        // RemoveAds asks for. The Purchaser is put back before that ID is completed, so premium is
        // granted only through its callback.
        var asked = new AskedIds();
        VoodooSauce.RegisterPurchaseDelegate(asked);
        new UnityEngine.GameObject("RemoveAds").AddComponent<RemoveAds>().PurchaseRemoveAds();
        VoodooSauce.RegisterPurchaseDelegate(Purchaser.Instance);
        Assert.False(VoodooSauce.IsPremium());
        // Single() also checks that exactly one product was requested.
        Purchaser.Instance.OnPurchaseComplete(asked.Ids.Single());
        Assert.True(VoodooSauce.IsPremium());
    }

    /// <summary>
    /// Records the ID from both the success and the failure callbacks, so any outcome of a request
    /// is captured.
    /// </summary>
    class AskedIds : IPurchaseDelegate
    {
        public List<string> Ids = new List<string>();
        public void OnInitializeSuccess() { }
        public void OnInitializeFailure(UnityEngine.Purchasing.InitializationFailureReason reason) { }
        public void OnPurchaseComplete(string productId) => Ids.Add(productId);
        public void OnPurchaseFailure(string productId, UnityEngine.Purchasing.PurchaseFailureReason reason) => Ids.Add(productId);
    }

    [Fact]
    public void EachKindsCompletionCountsItsOwnSkinsAndASecondManagerAddsNoneTwice()
    {
        var balls = ChallengeManager.GetBallUnlockables();
        var roads = ChallengeManager.GetRoadUnlockables();
        var gates = ChallengeManager.GetGlassUnlockables();
        // Each kind's percent must equal its unlocked count over its total count, as a float
        // fraction.
        Assert.Equal(balls.Count(u => u.isUnlocked) / (float)balls.Count, ChallengeManager.GetCompletePercentBall());
        Assert.Equal(roads.Count(u => u.isUnlocked) / (float)roads.Count, ChallengeManager.GetCompletePercentRoad());
        Assert.Equal(gates.Count(u => u.isUnlocked) / (float)gates.Count, ChallengeManager.GetCompletePercentGlass());

        // A second manager plus one engine frame must leave every list the same length, so
        // start-up adds no duplicates.
        new UnityEngine.GameObject("ChallengeManager").AddComponent<ChallengeManager>();
        UnityEngine.EngineLoop.Frame();
        Assert.Equal(balls.Count, ChallengeManager.GetBallUnlockables().Count);
        Assert.Equal(roads.Count + gates.Count, ChallengeManager.GetRoadUnlockables().Count + ChallengeManager.GetGlassUnlockables().Count);
    }

    [Fact]
    public void LevelProgressIsSavedPerLevelAndAnUnknownIdIsTheNullLevel()
    {
        LevelManager.instance.CompleteLevel("level2");
        // A fresh Level with the same ID reads as completed, so completion is saved per ID.
        // hasPlayed stays false.
        var again = new Level("level2", "3", "reach_end_level", LevelType.ReachEnd);
        Assert.True(again.isCompleted);
        Assert.False(again.hasPlayed);
        // One completed level out of 25 gives 0.04, compared to 4 decimal places.
        Assert.Equal(1f / 25f, LevelManager.instance.GetCompletedPercent(), 4);
        // An unknown ID yields a level whose id is "null" and whose type is Null.
        Assert.Equal("null", LevelManager.instance.GetLevel("no-such-level").id);
        Assert.Equal(LevelType.Null, LevelManager.instance.GetLevel("no-such-level").levelType);
    }
}
