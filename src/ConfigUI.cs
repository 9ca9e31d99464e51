/*
 * Copies settings from the PlayerData singleton onto four toggles each time the view is pushed,
 * and writes every toggle change straight back; the two int settings count as on only when they
 * equal 1 and are written back as 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings: sound, music, on-screen keys and random colour schemes, kept in PlayerData. The
/// language buttons carry I2's SetLanguage.
/// </summary>
public class ConfigUI : StackableView {
    public Toggle soundToggle;
    public Toggle musicToggle;
    public Toggle controlToggle;
    public Toggle colorSchemeToggle;

    public override void OnStackPush() {
        // Setting isOn fires a toggle's onValueChanged when the value changes, so any handler
        // below that is wired to it just writes the same value back to PlayerData.
        soundToggle.isOn = Singleton<PlayerData>.Inst.sound;
        musicToggle.isOn = Singleton<PlayerData>.Inst.music;
        controlToggle.isOn = Singleton<PlayerData>.Inst.showControl.val == 1;
        colorSchemeToggle.isOn = Singleton<PlayerData>.Inst.useRandomColorScheme.val == 1;
    }

    public void OnSoundChanged(bool on) {
        Singleton<PlayerData>.Inst.sound = on;
    }

    public void OnMusicChanged(bool on) {
        Singleton<PlayerData>.Inst.music = on;
    }

    public void OnControlChanged(bool on) {
        Singleton<PlayerData>.Inst.showControl.val = on ? 1 : 0;
    }

    public void OnColorSchemeChanged(bool on) {
        Singleton<PlayerData>.Inst.useRandomColorScheme.val = on ? 1 : 0;
    }

    public void OnClickClose() {
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.ClickClip);
        Singleton<UIStack>.Inst.Pop();
    }
}
