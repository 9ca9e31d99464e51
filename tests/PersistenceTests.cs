/*
 * One round on one prefs file changes coins, score, cubes and settings, then a new launch with
 * another seed on that same file must read them all back.
 */
using UnityEngine;
using Xunit;

public class PersistenceTests
{
    [Fact]
    public void CoinsBestScoreCubesAndSettingsOutliveALaunch()
    {
        string prefs = Play.Prefs(("coinCount", 5), ("effectGameCount", 2), ("rated", 1));
        Play.EndRound(score: 4, prefsFile: prefs);
        // Twenty taps add 20 coins, making 25. The gift below costs 20, so 5 remain.
        for (int i = 0; i < 20; i++) Play.Click("EndGameUI/freeCoinsBar/Button");
        Play.Click("EndGameUI/ConfigButton");
        Play.Click("ConfigUI/soundToggle");
        Play.Click("ConfigUI/Korean");
        Play.Click("ConfigUI/CloseButton");
        Play.Wait(0.1f);
        Play.Click("EndGameUI/cubeForCoinsBar/Button");
        for (int i = 0; i < 5; i++) Play.Click("GiftUI");
        string won = Singleton<PlayerData>.Inst.activeCubeResId.val;

        Play.Launch(seed: 2, prefsFile: prefs);
        PlayerData data = Singleton<PlayerData>.Inst;
        Assert.Equal(5, data.coinCount.val);
        Assert.Equal(4, data.highestScore.val);
        Assert.Equal(1, data.gameCount.val);
        Assert.True(data.HasCube(won));
        Assert.True(data.HasCube("box"));
        Assert.False(data.sound);
        // The sound setting is read back as a sound volume of 0.
        Assert.Equal(0f, Singleton<AudioManager>.Inst.soundVolume);
        Assert.Equal("Korean", I2.Loc.LocalizationManager.CurrentLanguage);
        Play.Wait(2.5f);
        // After loading, the won cube is the one placed for the next round.
        Assert.Equal(won, Play.Find<Cube>().spec.resId);
    }
}
