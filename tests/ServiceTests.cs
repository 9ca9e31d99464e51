/*
 * Checks the game's links to outside services: screen recording and sharing, Play Games sign-in,
 * achievements and leaderboards, analytics events, and localized texts. Most checks read the lines
 * these services write to the list returned by Play.Logs. Several tests reach methods by object
 * and method name through Play.Call, as UI events do.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using I2.Loc;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void TheRecordingToggleRecordsTheRoundAndTheEndStopsItAndOffersSharing()
    {
        // The list is taken before the round starts and collects every log line written
        // afterwards, which the assertions below search.
        List<string> logs = Play.Logs();
        Play.StartRound();
        RecordingUI ui = Singleton<RecordingUI>.Inst;
        Play.Click("RecordingUI/toggle");
        Assert.Equal(RecordingManager.Status.Recording, Singleton<RecordingManager>.Inst.status);
        Assert.True(Everyplay.IsRecording());
        // While recording, the indicator shows the dot object and no rec object.
        Assert.True(GameObject.Find("dotTransform") != null && GameObject.Find("recTransform") == null);

        Play.Call("InGameUI", "OnClickPause");
        // Choosing the pause screen's no bar ends the recording and brings up the sharing modal.
        // The toggle is then usable again but off.
        Play.Click("PauseUI/noBar");
        Assert.False(Everyplay.IsRecording());
        Assert.Contains("[Everyplay] sharing modal", logs);
        Assert.Equal(RecordingManager.Status.Ready, Singleton<RecordingManager>.Inst.status);
        UnityEngine.UI.Toggle toggle = GameObject.Find("toggle").GetComponent<UnityEngine.UI.Toggle>();
        Assert.True(toggle.interactable && !toggle.isOn);
    }

    [Fact]
    public void PlayGamesSignsInPostsScoresKeepsAchievementsAndSignsOut()
    {
        List<string> logs = Play.Logs();
        Play.Launch();
        GoogleGameCenter center = GoogleGameCenter.Inst;
        center.UnlockAchievement("first");
        center.IncrementAchievement("steps", 2);
        center.PostToLeaderboard(5);
        // Calls made before sign-in are kept. The 2 steps added here and 3 more after sign-in show
        // as 5%.
        Assert.False(center.Authenticated);

        Play.Call("GoogleGameCenter", "Authenticate");
        Assert.True(center.Authenticated);
        Play.Call("GoogleGameCenter", "Authenticate");
        // A second Authenticate is ignored with a warning, and the log entries are matched with a
        // "Warning: " prefix added to each.
        Assert.Contains("Warning: Ignoring repeated call to Authenticate().", logs.Select(l => "Warning: " + l));

        center.IncrementAchievement("steps", 3);
        // Unlocking "first" a second time still lists it once, at 100%.
        center.FlushAchievements();
        center.UnlockAchievement("first");
        center.ShowAchievementsUI();
        Assert.Contains("[Achievements] steps 5%, first 100%", logs);

        center.PostToLeaderboard(12);
        // Only the best score stays on the board: 12 is kept over the lower 9 posted after it.
        center.PostToLeaderboard(9);
        IScore[] scores = null;
        PlayGamesPlatform.Instance.LoadScores("LEADERBOARD_ID_PLACEHOLDER", s => scores = s);
        Assert.Equal(12, scores.Single().value);
        // Clearing the list leaves only the lines that ShowLeaderboardUI writes for the next
        // assertions.
        logs.Clear();
        center.ShowLeaderboardUI();
        Assert.Contains("Local User", logs);
        Assert.Contains("[Leaderboard LEADERBOARD_ID_PLACEHOLDER] 1. 0 12", logs);

        Play.Call("GoogleGameCenter", "SignOut");
        Assert.False(center.Authenticated);
    }

    [Fact]
    public void AnalyticsSendsTheLaunchScreenAndEachEvent()
    {
        List<string> logs = Play.Logs();
        Play.Launch();
        Assert.Contains("[GoogleAnalyticsV4] screen: Launch game", logs);
        Play.Call("MyGoogleAnalytics", "GameStart");
        Play.Call("MyGoogleAnalytics", "ShowDoubleCoins");
        // The score goes in as the string "42". The check only looks for a log line ending in a
        // JSON "score" field with that value.
        Play.Call("MyGoogleAnalytics", "ReportScore", "42");
        Assert.Contains("[GoogleAnalyticsV4] event: Game event / Game start / Game start / 1", logs);
        Assert.Contains("[GoogleAnalyticsV4] event: Game event / Show double coins / Show double coins / 1", logs);
        Assert.Contains(logs, l => l.EndsWith("\"score\":\"42\"}"));
    }

    [Fact]
    public void TextsComeFromTheTermsFileAndGlobalParametersRegisterThemselves()
    {
        Play.Launch();
        foreach (CubeSpec spec in CubeSpec.table.Values)
        {
            // Each cube spec's name and desc are term keys, and every one must resolve to
            // non-empty text.
            Assert.False(string.IsNullOrEmpty(ScriptLocalization.Get(spec.name)));
            Assert.False(string.IsNullOrEmpty(ScriptLocalization.Get(spec.desc)));
        }
        foreach (string term in new[] { "coins_to_next_cube", "rate_us", "get_free_coins", "title_continue", "confirm_continue", "confirm_leave" })
            Assert.False(string.IsNullOrEmpty(ScriptLocalization.Get(term)));
        // The cube_for_coins term holds a format placeholder that string.Format fills with the
        // coin count.
        Assert.Equal("Get a new cube for 150 coins!", string.Format(ScriptLocalization.Get("cube_for_coins"), 150));
        // An unknown term yields null rather than an empty string.
        Assert.Null(ScriptLocalization.Get("no_such_term"));

        var global = Play.Find<RegisterGlobalParameters>();
        Assert.Contains(global, LocalizationManager.ParamManagers);
        int refreshed = 0;
        LocalizationManager.OnLocalizeEvent += () => refreshed++;
        // Disabling the object removes it from the parameter managers and enabling adds it back.
        // The counter shows that enabling also raises exactly one localize event.
        global.gameObject.SetActive(false);
        Assert.DoesNotContain(global, LocalizationManager.ParamManagers);
        global.gameObject.SetActive(true);
        Assert.Contains(global, LocalizationManager.ParamManagers);
        Assert.Equal(1, refreshed);
    }
}
