/*
 * Modal hint with a localized title. Continue sets Time.timeScale back to the value passed to
 * Init, then pops the view.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;

public class ModalHintUI : StackableView
{
    public GameObject titleBar;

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
        titleBar.GetComponentInChildren<UnityEngine.UI.Text>().text = ScriptLocalization.Get("title_continue");

        yield return null;
    }

    public void OnClickContinue()
    {
        Time.timeScale = oldTimeScale;
        Singleton<UIStack>.Inst.Pop();
    }
}
