/*
 * Pause dialog with a localized title and yes/no bars. Both choices restore the time scale given
 * to Init and pop the view. Exit also ends the session with the active cube, a default IntVec2 and
 * forceDirectExit.
 */
using System.Collections;
using UnityEngine;

public class PauseUI : StackableView
{
    public GameObject titleBar;
    public GameObject yesBar;
    public GameObject noBar;

    /// <summary>
    /// Stays 1 if Init is never called.
    /// </summary>
    float oldTimeScale = 1f;

    public void Init(float oldTimeScale)
    {
        this.oldTimeScale = oldTimeScale;
    }

    public override IEnumerator OnStackPushAnimated()
    {
        titleBar.GetComponentInChildren<UnityEngine.UI.Text>().text = I2.Loc.ScriptLocalization.Get("title_continue");
        yesBar.GetComponentInChildren<UnityEngine.UI.Text>().text = I2.Loc.ScriptLocalization.Get("confirm_continue");
        noBar.GetComponentInChildren<UnityEngine.UI.Text>().text = I2.Loc.ScriptLocalization.Get("confirm_leave");

        yield return null;
    }

    public void OnClickContinue()
    {
        Time.timeScale = oldTimeScale;
        Singleton<UIStack>.Inst.Pop();
    }

    public void OnClickExit()
    {
        Time.timeScale = oldTimeScale;
        Singleton<UIStack>.Inst.Pop();
        Singleton<GameManager>.Inst.EndGameSession(Singleton<PlayerData>.Inst.activeCubeResId.val, new IntVec2(), forceDirectExit: true);
    }
}
