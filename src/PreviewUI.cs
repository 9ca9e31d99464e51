/*
 * Pre-run screen. Start pops every view and begins the session and music, and the cube picker is
 * pushed on top. A key bar, offered after more than 10 games, adds 3 keys to the current session.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PreviewUI : StackableView
{
    public GameObject getKeyBar;
    Action<string> onCubeChange;

    public override void OnStackPush()
    {
        if (Singleton<PlayerData>.Inst.gameCount.val > 10)
        {
            getKeyBar.SetActive(true);
        }
        else
        {
            getKeyBar.SetActive(false);
        }
    }

    public void OnClickSelectCube()
    {
        Singleton<UIManager>.Inst.ShowBackground();

        SelectCubeUI instance = Instantiate(Singleton<UIManager>.Inst.selectCubeUI.gameObject).GetComponent<SelectCubeUI>();
        Singleton<UIStack>.Inst.Push(instance);
    }

    public void OnClickStart()
    {
        Singleton<UIStack>.Inst.PopAll();
        Singleton<GameManager>.Inst.StartGameSession();
        Singleton<AudioManager>.Inst.StartMusic();
    }

    public void OnClickGetKeys()
    {
        // The bar hides after one use, and OnStackPush decides again on the next push.
        Singleton<GameManager>.Inst.session.keyCount += 3;
        getKeyBar.SetActive(false);
    }
}
