using UnityEngine;

/// <summary>
/// The one continue offered after the first death: continue with a new cube of the same kind, or
/// decline and go to the end screen.
/// </summary>
public class ContinueUI : StackableView {
    string cubeResId;

    public void Init(string cubeResId) {
        this.cubeResId = cubeResId;
    }

    public void OnClickContinue() {
        Singleton<UIStack>.Inst.Pop();
        Singleton<GameManager>.Inst.ContinueSession(cubeResId);
    }

    public void OnClickDecline() {
        Singleton<UIStack>.Inst.Pop();
        Singleton<GameManager>.Inst.EndGameSession(cubeResId, new IntVec2(), forceDirectExit: true);
    }
}
