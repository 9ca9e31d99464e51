/*
 * Credits the purse at once, then tweens the label from 0 to the count; closing pops the view, and
 * popping hides the background.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Pays coins into the player's purse and counts them up on screen.
/// </summary>
public class CoinUI : StackableView {
    public Text coinText;

    public void StartCoins(int count) {
        // The full count is paid before the count-up starts, so closing early loses no coins.
        Singleton<PlayerData>.Inst.coinCount.val += count;
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.CubePickupClip);

        int shown = 0;
        coinText.text = "0";
        // Linear over one second: for 500 coins the label reads about 250 at half a second.
        DOTween.To(() => shown, x => {
            shown = x;
            coinText.text = x.ToString();
        }, count, 1f).SetEase(Ease.Linear);
    }

    public override void OnStackPop() {
        Singleton<UIManager>.Inst.HideBackground();
    }

    public void OnClickClose() {
        Singleton<UIStack>.Inst.Pop();
    }
}
