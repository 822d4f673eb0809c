/*
 * Boots the host twice on the same HostRun. The first boot must log the default cohort and
 * challenge setup, report 3 unlocked skins and 0/25 levels, and save the cohort. The second boot
 * must log no newCohort and leave the saved firstlogin value unchanged.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootBuildsLevelsAndUnlocksAndKeepsTheFirstLogin()
    {
        var run = new HostRun().Run("wait", "1");
        Assert.Contains("cohort: default", run.Output);
        Assert.Contains("Challenge Manager Setup Done", run.Output);
        Assert.Equal("3", run.State("unlocked skins"));
        Assert.Equal("0/25", run.State("levels completed"));
        var prefs = JObject.Parse(run.Prefs);
        Assert.Equal("default", (string)prefs["savedCohort"]);
        string firstLogin = (string)prefs["firstlogin"];

        run.Run("wait", "1");
        Assert.DoesNotContain("newCohort", run.Output);
        Assert.Equal(firstLogin, (string)JObject.Parse(run.Prefs)["firstlogin"]);
    }
}
