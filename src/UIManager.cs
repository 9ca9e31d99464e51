/*
 * Holds scene references to the UI panels and two full-screen backgrounds. Awake deactivates the
 * backgrounds and every panel except recordingUI, so they stay hidden until something shows them.
 * ShowBackground2 clears both backgrounds before enabling the second, and HideBackground clears
 * both.
 */
using UnityEngine;

// all things relating to gui
public class UIManager : Singleton<UIManager> {
  public GameObject background;
  public GameObject background2;
  public SelectCubeUI selectCubeUI;
  public EndGameUI endGameUI;
  public ConfigUI configUI;
  public GiftUI giftUI;
  public CoinUI coinUI;
  public ContinueUI continueUI;
  public PreviewUI previewUI;
  public LoadingUI loadingUI;
  public InGameUI hud;
  public RecordingUI recordingUI;
  public PauseUI pauseUI;
    
  /// <summary>
  /// recordingUI is not deactivated here and keeps its scene state.
  /// </summary>
  void Awake() {
    background.SetActive(false);
    background2.SetActive(false);

    selectCubeUI.gameObject.SetActive(false);
    endGameUI.gameObject.SetActive(false);
    configUI.gameObject.SetActive(false);
    giftUI.gameObject.SetActive(false);
    coinUI.gameObject.SetActive(false);
    continueUI.gameObject.SetActive(false);
    previewUI.gameObject.SetActive(false);
    loadingUI.gameObject.SetActive(false);
    hud.gameObject.SetActive(false);
    pauseUI.gameObject.SetActive(false);
  }

  public void ShowBackground() {
    background.SetActive(true);
    // Each time a background is shown, it is re-centred on its anchor and moved to local z 300.
    background.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    background.transform.localPosition = background.transform.localPosition.withZ(300);
  }

  public void ShowBackground2() {
    HideBackground();
    background2.SetActive(true);
    background2.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    background2.transform.localPosition = background2.transform.localPosition.withZ(300);
  }

  public void HideBackground() {
    background.SetActive(false);
    background2.SetActive(false);
  }
}
