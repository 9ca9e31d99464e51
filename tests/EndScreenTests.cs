/*
 * Each test drives a fresh launch to the end screen through Play.EndRound, which starts the round
 * on a prefs file built by Play.Prefs and loses it on a nail board with the continue declined.
 * Prefs values therefore stand for what earlier launches left behind. The tests then tap the
 * screen's buttons by path and read the EndGameUI texts, the shown bars and
 * Singleton<PlayerData>.Inst. Time moves only through Play.Wait, so waits must cover screen
 * changes before Play.Top is read.
 */
using Heyzap;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndScreenTests
{
    /// <summary>
    /// activeInHierarchy is false when the bar or any of its parents is inactive, so a bar under a
    /// hidden panel counts as not shown.
    /// </summary>
    static bool Shown(Transform bar) { return bar.gameObject.activeInHierarchy; }

    [Fact]
    public void TheEndScreenShowsScoreTheBestBeforeTheRoundAndCoins()
    {
        // Score 4 beats the stored best of 2. The label still shows the best from before the
        // round, while PlayerData already holds 4. gameCount has no stored value, so this round
        // makes it 1.
        EndGameUI end = Play.EndRound(score: 4, prefsFile: Play.Prefs(("highest", 2), ("coinCount", 7)));
        Assert.Equal("4", end.finalScore.text);
        Assert.Equal("Top 2", end.highestScore.text);
        Assert.Equal("7", end.finalCoin.text);
        Assert.Equal(4, Singleton<PlayerData>.Inst.highestScore.val);
        Assert.Equal(1, Singleton<PlayerData>.Inst.gameCount.val);
    }

    [Fact]
    public void TheOfferBarsFollowTheirRules()
    {
        // First game: too few coins for a cube (progress shown), rate us (0 effective games), purchase.
        EndGameUI end = Play.EndRound();
        Assert.True(Shown(end.cubeForCoinsBar) && Shown(end.notEnoughCoins) && !Shown(end.enoughCoins));
        // With no stored coins the progress reads 0 against a price of 20, the same price the gift
        // cube tests pay.
        Assert.Equal("0/20", end.notEnoughCoins.GetComponentInChildren<Text>().text);
        Assert.Equal("Coins to the next cube", end.cubeForCoinsBarText.text);
        Assert.True(Shown(end.rateUsBar) && Shown(end.purchaseBar));
        Assert.False(Shown(end.freeCoinsBar) || Shown(end.videoForCoinsBar));

        // Enough coins: the cube for coins at the next price; rated: no rate us; (2 + 5) % 7 == 0: free coins.
        end = Play.EndRound(prefsFile: Play.Prefs(("coinCount", 70), ("freeCubeCount", 1), ("rated", 1), ("effectGameCount", 2)));
        Assert.True(Shown(end.enoughCoins) && !Shown(end.notEnoughCoins));
        Assert.Equal("Get a new cube for 60 coins!", end.cubeForCoinsBarText.text);
        Assert.False(Shown(end.rateUsBar));
        Assert.True(Shown(end.freeCoinsBar));
        Assert.Equal("Tap for free coins", end.freeCoinsBar.GetComponentInChildren<Text>().text);

        // The video ready from launch: offered while fewer than two bars show, for half the round's coins, at least 20.
        end = Play.EndRound(prefsFile: Play.Prefs(("rated", 1)));
        Assert.True(Shown(end.videoForCoinsBar));
        // Half of this round's coins is under the floor, so the offer shows the minimum of 20.
        Assert.Equal("Watch a video for 20 extra coins", end.videoForCoinsBar.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void FreeCoinsGiveACoinATapUpToTwenty()
    {
        // effectGameCount 2 brings up the free coins bar, as in the offer test, and rated 1 keeps
        // rate us away.
        EndGameUI end = Play.EndRound(prefsFile: Play.Prefs(("effectGameCount", 2), ("rated", 1)));
        // Twenty-five taps, five past the cap, check that coins stop at 20 and the button is then
        // disabled.
        for (int i = 0; i < 25; i++) Play.Click("EndGameUI/freeCoinsBar/Button");
        Assert.Equal(20, Singleton<PlayerData>.Inst.coinCount.val);
        Assert.Equal("20", end.finalCoin.text);
        Assert.False(end.freeCoinsBar.GetComponentInChildren<Button>().interactable);
    }

    [Fact]
    public void RateUsMarksRatedAndShareLeaderboardAndSettingsOpen()
    {
        // The list fills as messages arrive, so it is taken before the round to catch the rate and
        // share log lines written by the clicks below.
        var logs = Play.Logs();
        Play.EndRound();
        Play.Click("EndGameUI/rateUsBar/Button");
        Assert.Equal(1, Singleton<PlayerData>.Inst.rated.val);
        Play.Click("EndGameUI/ShareButton");
        Assert.Contains(logs, l => l.StartsWith("[UniRate]"));
        Assert.Contains(logs, l => l.StartsWith("[NativeShare]"));
        Play.Click("EndGameUI/ConfigButton");
        Assert.Equal("ConfigUI", Play.Top);
    }

    [Fact]
    public void PlayAgainLoadsANewRoundAndShowsAnInterstitialByItsRule()
    {
        // The eighth game, adScore 4: the ad ready from launch is shown, the next is fetched, and
        // adScore starts again.
        var logs = Play.Logs();
        // With gameCount 7 this round is the eighth game, and adScore 3 reaches 4 on the replay.
        Play.EndRound(prefsFile: Play.Prefs(("gameCount", 7), ("adScore", 3)));
        Play.Click("EndGameUI/PlayButton");
        Assert.Contains("[Heyzap] interstitial shown", logs);
        Assert.Equal(0, Singleton<PlayerData>.Inst.adScore);
        Assert.True(HZInterstitialAd.IsAvailable());
        // 2.5 seconds covers the new launch's loading screen before the preview.
        Play.Wait(2.5f);
        Assert.Equal("PreviewUI", Play.Top);
        Assert.NotNull(Play.Find<Cube>());

        // The seventh game: not shown, and adScore counts the replay.
        Play.EndRound(prefsFile: Play.Prefs(("gameCount", 6), ("adScore", 9)));
        Play.Click("EndGameUI/PlayButton");
        Assert.Equal(10, Singleton<PlayerData>.Inst.adScore);
    }

    [Fact]
    public void AGiftCubeForCoinsOpensOnTheFifthTapAndIsPlayedNext()
    {
        // Too few coins: refused.
        Play.EndRound(prefsFile: Play.Prefs(("coinCount", 19)));
        // 19 coins is one short of the 20 price, so the tap leaves the end screen on top.
        Play.Click("EndGameUI/cubeForCoinsBar/Button");
        Assert.Equal("EndGameUI", Play.Top);

        Play.EndRound(prefsFile: Play.Prefs(("coinCount", 25)));
        Play.Click("EndGameUI/cubeForCoinsBar/Button");
        Assert.Equal("GiftUI", Play.Top);
        // 25 − 20 = 5 coins remain, and the bought cube is counted in freeCubeCount.
        Assert.Equal(5, Singleton<PlayerData>.Inst.coinCount.val);
        Assert.Equal(1, Singleton<PlayerData>.Inst.freeCubeCount.val);

        // Four taps leave the gift closed with no play button, and the fifth opens it.
        for (int i = 0; i < 4; i++) Play.Click("GiftUI");
        Assert.False(Play.Find<GiftUI>().playButton.activeSelf);
        Play.Click("GiftUI");
        // The opened cube becomes the active cube and is owned.
        string won = Singleton<PlayerData>.Inst.activeCubeResId.val;
        Assert.True(Singleton<PlayerData>.Inst.HasCube(won));
        Assert.True(Play.Find<GiftUI>().playButton.activeSelf);

        Play.Click("GiftUI/playButton");
        // 2.7 seconds lets the new launch pass loading to the preview, where the won cube is the
        // one placed.
        Play.Wait(2.7f);
        Assert.Equal("PreviewUI", Play.Top);
        Assert.Equal(won, Play.Find<Cube>().spec.resId);
    }

    [Fact]
    public void TheVideoPaysItsExtraCoinsThroughCoinUI()
    {
        // Starting from 5 coins makes the payment visible: 5 + 20 = 25 right after the tap.
        EndGameUI end = Play.EndRound(prefsFile: Play.Prefs(("rated", 1), ("coinCount", 5)));
        Play.Click("EndGameUI/videoForCoinsBar/Button");
        Assert.Equal("CoinUI", Play.Top);
        Assert.Equal(25, Singleton<PlayerData>.Inst.coinCount.val);
        // CoinUI shows the amount paid out; 1.2 seconds lets its text reach 20.
        Play.Wait(1.2f);
        Assert.Equal("20", Play.Find<CoinUI>().coinText.text);
        Play.Click("CoinUI/CloseButton");
        Play.Wait(0.1f);
        Assert.Equal("EndGameUI", Play.Top);
        // Once the video is used, the bar stays hidden on this end screen.
        Assert.False(Shown(end.videoForCoinsBar));

        // The next ad is offered at a later end screen.
        Play.Click("EndGameUI/PlayButton");
        // A second round on the same launch is lost through LoseRound, and the bar shows there
        // again.
        Play.StartFromPreview();
        Assert.True(Shown(Play.LoseRound().videoForCoinsBar));
    }

    [Fact]
    public void BuyingCoinsChangesNothingUnlessTheStoreSaysPaid()
    {
        EndGameUI end = Play.EndRound(prefsFile: Play.Prefs(("coinCount", 5)));
        // answerPaidForTests is still false here, so the tap leaves the 5 coins as they were.
        Play.Click("EndGameUI/purchaseBar/Button");
        Assert.Equal(5, Singleton<PlayerData>.Inst.coinCount.val);

        SDKManager.answerPaidForTests = true;
        Play.Click("EndGameUI/purchaseBar/Button");
        // A paid purchase adds 1000: 5 + 1000 = 1005, and the end screen's coin text is refreshed.
        Assert.Equal(1005, Singleton<PlayerData>.Inst.coinCount.val);
        Assert.Equal("1005", end.finalCoin.text);
    }
}
