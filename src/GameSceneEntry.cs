/*
 * Runs once when the scene starts. It hides the trial node and records the system language only
 * when no language has been saved (userLanguageSet 0 becomes 1). It then pushes a loading UI that
 * moves into a new game.
 */
using UnityEngine;

public class GameSceneEntry : MonoBehaviour {
    public GameObject trialNode;
    void Awake() {
        trialNode.SetActive(false);
    }
    void Start() {
        if(Singleton<PlayerData>.Inst.userLanguageSet.val == 0) {
            Singleton<PlayerData>.Inst.userLanguageSet.val = 1;
            Singleton<PlayerData>.Inst.lang = Application.systemLanguage;
        }

        LoadingUI loadingUI = GameObject.Instantiate<GameObject>(Singleton<UIManager>.Inst.loadingUI.gameObject).GetComponent<LoadingUI>();
        Singleton<UIStack>.Inst.Push(loadingUI);
        loadingUI.TransitionToNewGame();
    }
}
