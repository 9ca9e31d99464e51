/*
 * Heads-up display for a play session, showing score, coins and keys from the GameSession given to
 * Init and reacting to game events it subscribes to when pushed on the UI stack. Friend-count
 * events set a score multiplier that also lights one font effect and raises the music pitch, and
 * each added point is multiplied by it. Two pause paths exist: one freezes time and pushes a
 * separate pause view, the other toggles pause in place by swapping the icon and hiding the leave
 * button and on-screen keys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using MovementEffects;

public class InGameUI : StackableView {
  GameSession session;
  public Text scoreText;
  public Text coinText;
  public Text keyText;
	public Image cleanPauseIcon;
	public GameObject leaveButton;
	public GameObject keyLeft;
	public GameObject  keyRight;

  public ParticleSystem[] fontEffectPars;
  public GameObject[] fontEffectMasks;

  bool punching;
  /// <summary>
  /// Multiplier for each score point; 1 means no effect is shown.
  /// </summary>
  int scoreFactor = 1;
  bool paused;

  public float oldTimeScale = 1f;

  public void Init(GameSession session) {
    this.session = session;
    UpdateCoin();
    UpdateScore();
    UpdateKeyCount();
    SetFontEffectEnabled(0, false);
    SetFontEffectEnabled(1, false);
    SetFontEffectEnabled(2, false);
    if (Singleton<PlayerData>.Inst.showControl.val == 0)
    {
      keyLeft.SetActive(false);
      keyRight.SetActive(false);
    }
    
  }

  void SetFontEffectEnabled(int index, bool val) {
    // Out-of-range indices are ignored, so factors above the effect count only change the pitch.
    if (index >= fontEffectPars.Length || index >= fontEffectMasks.Length) return;

    if (val) fontEffectPars[index].Play();
    else fontEffectPars[index].Stop();
    fontEffectPars[index].gameObject.SetActive(val);
    fontEffectMasks[index].SetActive(val);
  }

  void SetScoreEffect(int factor) {
    if (factor == scoreFactor) return;
    
    if (factor == 1) {
      SetFontEffectEnabled(0, false);
      SetFontEffectEnabled(1, false);
      SetFontEffectEnabled(2, false);
      Singleton<AudioManager>.Inst.SetMusicPitch(1f);
    }
    else {
      // Effect index is factor-2: factor 2 lights effect 0, 3 lights 1, 4 lights 2.
      SetFontEffectEnabled(factor-2, true);  
      // Pitch grows 0.04 per step, e.g. factor 3 gives 1.08.
      Singleton<AudioManager>.Inst.SetMusicPitch(1f + (factor-1) * 0.04f);
      // Turns off the previous factor's effect after lighting the new one; a previous factor of 1
      // has none.
      if (scoreFactor - 2 >= 0) SetFontEffectEnabled(scoreFactor-2, false);  
    }

    scoreFactor = factor;
  }

  public override IEnumerator OnStackPushAnimated() {
    SetScoreEffect(1);
    AnimLib.FlyIn(scoreText.gameObject, 1f, new Vector2(0f, 200f), null, Ease.Linear);
    AnimLib.FlyIn(coinText.gameObject, 1f, new Vector2(0f, 200f), null, Ease.Linear);
    AnimLib.FlyIn(keyText.gameObject, 1f, new Vector2(0f, 200f), null, Ease.Linear);

    Singleton<GameEventManager>.Inst.Subscribe(GE.ChangeCoin, (args) => {
      AddCoin((int)args["deltaCount"]);
    });
    Singleton<GameEventManager>.Inst.Subscribe(GE.AddScore, (args) => {
      AddScore(1);
    });
    Singleton<GameEventManager>.Inst.Subscribe(GE.FriendCountChanged, (args) => {
      int count = (int)args["count"];
      // Friends plus one become the multiplier, e.g. 2 friends give x3.
      SetScoreEffect(count+1);
    });

    Singleton<GameEventManager>.Inst.Subscribe(GE.KeyCountChanged, (args) => {
      UpdateKeyCount();
    });

    Singleton<GameEventManager>.Inst.Subscribe(GE.KeyFlyOverAnimation, (args) => {
      Key key = (Key)args["o"];
      Timing.RunCoroutine(MoveKeyToUI(key.gameObject));
    });

    yield return null;
  }

  public void AddCoin(int count) {
    session.coinCount += count;
    // punching keeps punch tweens from stacking while one runs; on completion the scale is reset
    // to one.
    if (!punching) {
      punching = true;
      coinText.transform.DOPunchScale(Vector3.one * 0.3f, 0.2f, 1, 1f).SetEase(Ease.OutExpo).OnComplete(()=>{
        punching = false;
        coinText.transform.localScale = Vector3.one;
      });
    }
    UpdateCoin();
  }
  
  public void AddScore(int count) {
    session.score += count * scoreFactor;
    UpdateScore();
  }

  /// <summary>
  /// Runs on the MovementEffects Timing scheduler, yielding once per frame.
  /// </summary>
  IEnumerator<float> MoveKeyToUI(GameObject key) {
    var progress = 0f;
    while(progress < 0.3f) {
      progress += Time.deltaTime;
      // Lerps from the current position with a growing t, so the key eases toward the counter and
      // is returned to the pool once about 0.3 s have accumulated.
      key.transform.position = Vector3.Lerp(key.transform.position, keyText.transform.position, progress);
      yield return 0f;
    }
    Singleton<MapPoolManager>.Inst.PoolDestroy(key);
  }

  public void UpdateCoin() {
    coinText.text = session.coinCount.ToString();
  }
  public void UpdateScore() {
    scoreText.text = session.score.ToString();
  }
  public void UpdateKeyCount() {
    keyText.text = session.keyCount.ToString();
  }

  public void OnClickPause() {
    // This local shadows the field; the pause view receives it to restore speed later.
    var oldTimeScale = Time.timeScale;
    Time.timeScale = 0f;
    PauseUI pauseUI = GameObject.Instantiate(Singleton<UIManager>.Inst.pauseUI).GetComponent<PauseUI>();
    Singleton<UIStack>.Inst.Push(pauseUI, false, null);
    pauseUI.Init(oldTimeScale);
  }

  public void OnClickPauseClean()
  {
    if (!paused)
    {
      // Stored in the field so the second press restores the speed from before the pause.
      oldTimeScale = Time.timeScale;
      Time.timeScale = 0f;
      cleanPauseIcon.sprite = Singleton<ResKeeper>.Inst.ContinueIcon;
      this.paused = true;
      leaveButton.SetActive(false);
      // On-screen keys are toggled only when the control setting is 1; Init hides them when it is
      // 0.
      if (Singleton<PlayerData>.Inst.showControl.val == 1)
      {
        keyLeft.SetActive(false);
        keyRight.SetActive(false);
      }
    }
    else
    {
      this.paused = false;
      Time.timeScale = oldTimeScale;
      cleanPauseIcon.sprite = Singleton<ResKeeper>.Inst.PauseIcon;
      if (Singleton<PlayerData>.Inst.showControl.val == 1)
      {
        keyLeft.SetActive(true);
        keyRight.SetActive(true);
      }
      leaveButton.SetActive(true);
    }
  }
}
