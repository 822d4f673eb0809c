/*
 * Checks localized texts and fonts, both directly on the shared LocalizationManager and through a
 * host run started in Japanese.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs tests in one collection one after another, so the shared in-process boot and
/// LocalizationManager.instance are never used by two tests at once.
/// </summary>
[Collection("InProcess")]
public class LocalizationTests
{
    [Fact]
    public void AMissingKeyShowsThePlaceholderAndAnUnknownCodeReadsEnglish()
    {
        InProcess.Boot();
        var loc = LocalizationManager.instance;

        loc.LoadLocalizedText("de");
        Assert.Equal("Localized text not found - de", loc.GetLocalizedValue("no_such_key"));
        Assert.Equal("Sammle X Würfel", loc.GetLocalizedValue("collect_level"));

        // An unknown code, "xx", must read English texts and the default font.
        loc.LoadLocalizedText("xx");
        Assert.Equal("Collect X cubes", loc.GetLocalizedValue("collect_level"));
        Assert.Equal("NotoSans-Medium", loc.GetFontName());
        loc.LoadLocalizedText("jap");
        Assert.Equal("NotoSansCJKjp-Regular", loc.GetFontName());
        // Loading "en" last leaves the shared manager in English for the next tests in the
        // collection.
        loc.LoadLocalizedText("en");
    }

    [Fact]
    public void TheGameOverTextMeshAndTheLogoFollowTheLanguage()
    {
        var run = new HostRun().Run("--seed", "1", "--language", "Japanese", "PlayScene", "wait", "0.2", "show", "Logo", "tap", "Play", "wait", "8", "show", "ScoreText");
        Assert.Contains("ScoreText: ゲームオーバー (font Fonts/NotoSansCJKjp-Regular, material NotoFontMat-jap)", run.Output);
        Assert.Contains("sprite jap/logo", run.Output);
    }
}
