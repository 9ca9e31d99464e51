/*
 * Tests for the pause, the preview, the cube select screen and the settings screen, each starting
 * from a fresh launch or a lost round. Buttons are reached by path with Play.Click or through
 * named handlers with Play.Call. Most tests read what a setting or choice changes in another part
 * of the game, such as Time.timeScale, PlayerData, textures, audio or the HUD keys.
 */
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PauseStopsTimeAndContinueGivesItBack()
    {
        Play.StartRound();
        Play.Path(0, 31, 45);
        // Forward is held before the pause so the leader is moving when time stops.
        Play.Call("CubeController", "OnForwardDown");
        Play.Call("InGameUI", "OnClickPause");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("PauseUI", Play.Top);
        PauseUI pause = Play.Find<PauseUI>();
        Assert.Equal("Continue?", pause.titleBar.GetComponentInChildren<Text>().text);
        Assert.Equal("Continue", pause.yesBar.GetComponentInChildren<Text>().text);
        Assert.Equal("Leave", pause.noBar.GetComponentInChildren<Text>().text);
        Vector3 at = Play.Leader.transform.position;
        // With timeScale at 0, a second of waiting leaves the leader where it was.
        Play.Wait(1f);
        Assert.Equal(at, Play.Leader.transform.position);

        Play.Click("PauseUI/yesBar");
        Assert.Equal(1f, Time.timeScale);
        Play.Wait(1f);
        // After continuing, one second moves the leader more than two rows.
        Assert.True(Play.Leader.transform.position.z > at.z + 2);
        Assert.Equal("InGameUI", Play.Top);
    }

    [Fact]
    public void LeavingFromPauseGivesTimeBackAndGoesStraightToTheEndScreen()
    {
        Play.StartRound();
        Play.Path(0, 31, 33);
        // Running rows 31 to 33 earns at least 3 points before the pause.
        Play.RunTo(33);
        Play.Call("InGameUI", "OnClickPause");
        // Leaving skips the continue screen, goes straight to the end screen and sets time back to
        // 1.
        Play.Click("PauseUI/noBar");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("EndGameUI", Play.Top);
        Play.Wait(2f);
        Assert.True(Play.Session.score >= 3);
        Assert.Equal(Play.Session.score.ToString(), Play.Find<EndGameUI>().finalScore.text);
    }

    [Fact]
    public void TheCleanPauseStopsAndRestartsTimeInPlace()
    {
        Play.StartRound();
        InGameUI hud = Play.Find<InGameUI>();
        // The clean pause stops time, shows the continue icon and hides the leave button and side
        // keys, and a second tap restores them.
        Play.Click("InGameUI/cleanPauseIcon");
        Assert.Equal(0f, Time.timeScale);
        Assert.Same(Singleton<ResKeeper>.Inst.ContinueIcon, hud.cleanPauseIcon.sprite);
        Assert.False(hud.leaveButton.activeSelf || hud.keyLeft.activeSelf || hud.keyRight.activeSelf);

        Play.Click("InGameUI/cleanPauseIcon");
        Assert.Equal(1f, Time.timeScale);
        Assert.Same(Singleton<ResKeeper>.Inst.PauseIcon, hud.cleanPauseIcon.sprite);
        Assert.True(hud.leaveButton.activeSelf && hud.keyLeft.activeSelf && hud.keyRight.activeSelf);
    }

    [Fact]
    public void ThreeKeysAreOfferedAfterTenGames()
    {
        Play.Launch();
        Play.Wait(2.5f);
        // With no stored games the key offer is not shown.
        Assert.False(Play.Find<PreviewUI>().getKeyBar.activeSelf);

        // gameCount 11 is past ten games, so the preview offers the keys.
        Play.Launch(prefsFile: Play.Prefs(("gameCount", 11)));
        Play.Wait(2.5f);
        // Taking the offer hides the bar, and the next round starts with 3 keys.
        Play.Click("PreviewUI/getKeyBar");
        Assert.False(Play.Find<PreviewUI>().getKeyBar.activeSelf);
        Play.Call("PreviewUI", "OnClickStart");
        Assert.Equal(3, Play.Session.keyCount);
        Assert.Equal("3", Play.Find<InGameUI>().keyText.text);
    }

    [Fact]
    public void TheSelectScreenListsTheCubesPlaysAnOwnedOneAndCannotBuyUnpaid()
    {
        Play.Launch();
        Play.Wait(2.5f);
        // The owl is marked owned before the list opens, so the list draws it as owned.
        Singleton<PlayerData>.Inst.MarkCubeOwned("owl");
        Play.Click("PreviewUI/SelectCubeButton");
        Play.Wait(0.6f);
        SelectCubeUI select = Play.Find<SelectCubeUI>();
        // The list has one child per entry in CubeSpec.table.
        Assert.Equal(CubeSpec.table.Count, select.content.childCount);
        Transform box = select.content.GetChild(0), castle = select.content.GetChild(1);
        // The unowned castle is drawn grayscale and the owned box uses the normal diffuse shader.
        Assert.Equal("grayscale", castle.GetComponentInChildren<MeshRenderer>().material.shader.name);
        Assert.Equal("diffuse", box.GetComponentInChildren<MeshRenderer>().material.shader.name);
        Assert.Equal("Box", select.cubeTitle.text);

        // Scrolling picks the nearest cube.
        select.scroll.horizontalNormalizedPosition = 1.02f / (CubeSpec.table.Count - 1);
        EngineLoop.Step();
        Assert.Equal("Castle", select.cubeTitle.text);
        Assert.Equal("Shoots an arrow every second.", select.cubeDesc.text);
        // An unowned cube offers buy, not play, and an unpaid tap leaves it unowned.
        Assert.True(select.buyButton.gameObject.activeSelf && !select.playButton.gameObject.activeSelf);
        Play.Click("SelectCubeUI/buyButton");
        Assert.False(Singleton<PlayerData>.Inst.HasCube("castle"));

        // 13/(n−1) picks the fourteenth cube, the owl.
        select.scroll.horizontalNormalizedPosition = 13f / (CubeSpec.table.Count - 1);
        EngineLoop.Step();
        Assert.Equal("Owl", select.cubeTitle.text);
        Play.Click("SelectCubeUI/playButton");
        Play.Wait(0.5f);
        Assert.Equal("owl", Singleton<PlayerData>.Inst.activeCubeResId.val);
        Assert.Equal("owl", Play.Find<Cube>().spec.resId);
        Assert.Equal("PreviewUI", Play.Top);
    }

    [Fact]
    public void SettingsAreKeptAndReadWhereTheGameUsesThem()
    {
        // gameCount 3 makes this round the fourth game, so the replay below is the fifth.
        Play.EndRound(prefsFile: Play.Prefs(("gameCount", 3)));
        Play.Click("EndGameUI/ConfigButton");
        ConfigUI config = Play.Find<ConfigUI>();
        // Each of the four toggles starts on.
        Assert.True(config.soundToggle.isOn && config.musicToggle.isOn && config.controlToggle.isOn && config.colorSchemeToggle.isOn);
        Play.Click("ConfigUI/soundToggle");
        Play.Click("ConfigUI/musicToggle");
        Play.Click("ConfigUI/controlToggle");
        Play.Click("ConfigUI/colorSchemeToggle");
        PlayerData data = Singleton<PlayerData>.Inst;
        // Sound and music are read as booleans, the other two settings as 0 or 1.
        Assert.False(data.sound || data.music);
        Assert.Equal(0, data.showControl.val);
        Assert.Equal(0, data.useRandomColorScheme.val);

        Play.Click("ConfigUI/CloseButton");
        Play.Wait(0.1f);
        Play.Click("EndGameUI/PlayButton");
        Play.Wait(2.5f);
        // The fifth game would take a random colour scheme; it is switched off.
        Assert.Same(Singleton<ResKeeper>.Inst.defaultColorScheme, Resources.Load<Material>("deco_mat").mainTexture);
        Play.Call("PreviewUI", "OnClickStart");
        // With music off the background track does not play when the round starts.
        Assert.False(Singleton<AudioManager>.Inst.bgSource.isPlaying);
        InGameUI hud = Play.Find<InGameUI>();
        // showControl 0 hides the side keys in the HUD.
        Assert.False(hud.keyLeft.activeSelf || hud.keyRight.activeSelf);
    }

    [Fact]
    public void LanguageButtonsSwitchTheTextsAndALanguageTheFileLacksIsIgnored()
    {
        Play.EndRound();
        Play.Click("EndGameUI/ConfigButton");
        // The Korean button switches the current language at once.
        Play.Click("ConfigUI/Korean");
        Assert.Equal("Korean", LocalizationManager.CurrentLanguage);
        Play.Click("ConfigUI/CloseButton");
        Play.Wait(0.1f);
        Play.Click("EndGameUI/PlayButton");
        Play.StartFromPreview();
        Play.Call("InGameUI", "OnClickPause");
        // After a new launch the pause screen's leave label is in Korean.
        Assert.Equal("나가기", Play.Find<PauseUI>().noBar.GetComponentInChildren<Text>().text);

        // A SetLanguage for a language the file lacks leaves the current language unchanged.
        SetLanguage unknown = new GameObject("Japanese").AddComponent<SetLanguage>();
        unknown._Language = "Japanese";
        unknown.ApplyLanguage();
        Assert.Equal("Korean", LocalizationManager.CurrentLanguage);
        Assert.True(LocalizationManager.HasLanguage("English (Canada)"));
        // A kept language that the file lacks: the first column.
        Play.Launch(prefsFile: Play.Prefs(("I2Language", "Japanese")));
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
    }
}
