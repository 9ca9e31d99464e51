/*
 * Drives the end-of-run screen. Init records the session and fills in the score and coin texts. It
 * then chains fly-in animations: once the final score lands, offer bars are picked by priority,
 * and the banner and then the button row follow. Click handlers on those bars spend or grant coins
 * through PlayerData, show Heyzap interstitial or rewarded ads, or push further StackableViews
 * such as the gift, coin, config and loading screens. extraCoins is set in Init and paid out when
 * a rewarded video completes. freeCoinClick caps the free-coin button for the life of this view.
 */
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Heyzap;

public class EndGameUI : StackableView
{
    public Text finalScore;
    public Text highestScore;
    public Text finalCoin;
    public RectTransform buttonGroup;
    public Transform cubeForCoinsBar;
    public Transform videoForCoinsBar;
    public Transform freeCoinsBar;
    public Transform rateUsBar;
    public Transform purchaseBar;
    public Transform enoughCoins;
    public Transform notEnoughCoins;
    public Text cubeForCoinsBarText;
    public Text progressText;
    public RectTransform bannerLayout;

    private Transform configButton;
    private Transform shareButton;
    private Transform playButton;
    private Transform leaderboardButton;
    private GameSession session; 
    /// <summary>
    /// Reward for the video bar. It is set in Init when that bar is shown and paid out by
    /// OnVideoForCoinsCompletion.
    /// </summary>
    private int extraCoins;
    private int coinTweenVal;
    /// <summary>
    /// Counts free-coin clicks on this instance. When it reaches freeCoinMax, the free-coin button
    /// is disabled.
    /// </summary>
    private int freeCoinClick = 0;
    private int freeCoinMax = 20;

    public void Init(GameSession session)
    {
        configButton = transform.FindChild("ConfigButton");
        shareButton = transform.FindChild("ShareButton");
        playButton = transform.FindChild("PlayButton");
        leaderboardButton = transform.FindChild("LeaderboardButton");

        // Every offer bar starts hidden, and the finalScore fly-in callback turns on only the ones
        // it chooses.
        cubeForCoinsBar.gameObject.SetActive(false);
        videoForCoinsBar.gameObject.SetActive(false);
        freeCoinsBar.gameObject.SetActive(false);
        rateUsBar.gameObject.SetActive(false);
        purchaseBar.gameObject.SetActive(false);

        // Some preparation
        Singleton<PlayerData>.Inst.AddSessionResult(session);

        highestScore.text = "Top " + session.prevHighestScore.ToString();
        finalScore.text = session.score.ToString();
        finalCoin.text = session.coinCount.ToString();

        // Banner and buttons stay hidden until the chain below reveals them, banner first and then
        // buttons.
        bannerLayout.gameObject.SetActive(false);
        buttonGroup.gameObject.SetActive(false);

        // Both score texts fly in from 300 units up, but only the finalScore completion, at 0.4s,
        // continues the sequence.
        AnimLib.FlyIn(highestScore.gameObject, 0.6f, new Vector2(0, 300), null);
        AnimLib.FlyIn(finalScore.gameObject, 0.4f, new Vector2(0, 300), () =>
        {
            // The cube bar is shown in both branches below, so this is already 1 when the optional
            // bars are checked, and the < 2 limits let at most one of rate-us, free-coins and
            // video join it.
            int barsShownCount = 0;

            // Notificaion priority
            // 1. Enough coins for free cube
            if (Singleton<PlayerData>.Inst.coinCount.val >= Singleton<PlayerData>.Inst.freeCubePrice)
            {
                // Enough coins: shows the claim state, with the price filled into the localized
                // text. The button's listeners are not changed in this branch.
                cubeForCoinsBar.gameObject.SetActive(true);
                enoughCoins.gameObject.SetActive(true);
                notEnoughCoins.gameObject.SetActive(false);

                string cubeForCoinsText = ScriptLocalization.Get("cube_for_coins");
                string text =  string.Format(cubeForCoinsText, Singleton<PlayerData>.Inst.freeCubePrice);
                cubeForCoinsBarText.text = text;
                barsShownCount++;
            }
            else
            {
                cubeForCoinsBar.gameObject.SetActive(true);
                enoughCoins.gameObject.SetActive(false);
                notEnoughCoins.gameObject.SetActive(true);
                // Builds the progress text and fill ratio. For example, 30 coins against a price
                // of 100 gives "30/100" and a fill of 0.3. The float cast keeps the division from
                // truncating to 0.
                string progress = String.Format("{0}/{1}", Singleton<PlayerData>.Inst.coinCount.val, Singleton<PlayerData>.Inst.freeCubePrice);
                notEnoughCoins.GetComponentInChildren<Text>().text = progress;
                float fill = Singleton<PlayerData>.Inst.coinCount.val / (float)Singleton<PlayerData>.Inst.freeCubePrice;
                notEnoughCoins.FindChild("Fill").GetComponentInChildren<Image>().fillAmount = fill;
                string cubeForCoinsText =  ScriptLocalization.Get("coins_to_next_cube");
                cubeForCoinsBarText.text = cubeForCoinsText;
                barsShownCount++;

                // Runtime listeners are cleared before adding one, so repeated Init calls don't
                // stack handlers. In this state the button buys coin tier 0.
                cubeForCoinsBar.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                cubeForCoinsBar.GetComponentInChildren<Button>().onClick.AddListener(() => {
                    OnPurchaseCoins(0);
                });
            }
            
            // 2. Promotion to rateus
            if (Singleton<PlayerData>.Inst.effectiveGameCount.val % 10 == 0 && Singleton<PlayerData>.Inst.rated.val == 0)
            {
                // Shown on every tenth effective game (10, 20, ...) until the player has rated.
                // OnClickRateUs sets rated to 1, which stops it.
                rateUsBar.gameObject.SetActive(true);
                string rateUsText =  ScriptLocalization.Get("rate_us");
                rateUsBar.GetComponentInChildren<Text>().text = rateUsText;
                barsShownCount++;
            }
            
            // 3. For free coins
            if (barsShownCount < 2 && (Singleton<PlayerData>.Inst.effectiveGameCount.val + 5) % 7 == 0) 
            {
                // Shown when effectiveGameCount + 5 is a multiple of 7, i.e. on counts 2, 9, 16,
                // ..., and only if the cube bar is the only bar so far.
                freeCoinsBar.gameObject.SetActive(true);
                barsShownCount++;

                freeCoinsBar.GetComponentInChildren<Text>().text = ScriptLocalization.Get("get_free_coins");
            }

            // 4. Video for coins
            if (barsShownCount < 2 && HZIncentivizedAd.IsAvailable())
            {
                videoForCoinsBar.gameObject.SetActive(true);
                // The reward is half the coins gained this run, with a floor of 20. Gaining 60
                // gives 30; gaining 30 gives 15, raised to 20. The int cast truncates, so 45 gives
                // 22.
                int coinDifference = session.coinCount - session.prevCoinCount;
                extraCoins = (int)(coinDifference * 0.5);
                extraCoins = Mathf.Max(extraCoins, 20);
                
                string text = ScriptLocalization.Get("get_extra_coins");
                string displayText = string.Format(text, extraCoins);
                videoForCoinsBar.GetComponentInChildren<Text>().text = displayText;
                barsShownCount++;
            }

            // 5. Purchase coins
            if (barsShownCount <= 3 && Global.allowCoinPurchase)
            {
                purchaseBar.gameObject.SetActive(true);
            }

            // Motion

            bannerLayout.gameObject.SetActive(true);
            // Banner slides in from 600 units left. Only when it lands does the button group
            // become active and fly up from 200 units below.
            AnimLib.FlyIn(bannerLayout.gameObject, 0.4f, new Vector2(-600, 0), () =>
            {
                buttonGroup.gameObject.SetActive(true);
                AnimLib.FlyIn(buttonGroup.gameObject, 0.6f, new Vector2(0, -200), null);
            });
        });

        // Property inits
        GetComponent<Image>().DOColor(new Color32(0, 0, 0, 91), 0.6f);
        this.session = session;
    }

    public void VoidClick()
    {

    }

    /// <summary>
    /// Plays the "button_blink" state on the bar's child named Button, which must carry an
    /// Animator.
    /// </summary>
    void PlayBarButtonBlink(Transform bar)
    {
        bar.FindChild("Button").GetComponent<Animator>().Play("button_blink");
    }

    /// <summary>
    /// Counts a Text from fromVal to toVal over duration at a linear rate, writing each
    /// intermediate integer. The tween reads and writes the captured local val, and done, if given,
    /// runs on completion.
    /// </summary>
    void AnimateText(Text text, int fromVal, int toVal, float duration, Action done = null)
    {
        int val = fromVal; // this will be modified

        DOTween.To(() => val, x => 
        {
            val = x; text.text = x.ToString();
        }, toVal, duration)
        .SetEase(Ease.Linear)
        .OnComplete(() => 
        {
            if (done != null) done();
        });
    }

    public void OnClickConfig()
    {
        GameObject instance = Instantiate(Singleton<UIManager>.Inst.configUI.gameObject);
        Singleton<UIStack>.Inst.Push(instance.GetComponent<StackableView>());
    }

    public void OnClickShare()
    {
        Singleton<NativeShare>.Inst.ShareScreenshotWithText("Cute Runner is awesome. Check it out!");
    }

    public void OnClickPlay()
    {
        // The loading screen is pushed and starts the new-game transition, and the ad logic below
        // then runs on the same click.
        LoadingUI instance = Instantiate(Singleton<UIManager>.Inst.loadingUI.gameObject).GetComponent<LoadingUI>();
        Singleton<UIStack>.Inst.Push(instance);
        instance.TransitionToNewGame();


        // adScore counts plays since the last ad. An interstitial also needs a loaded ad and a
        // game count of 5 or more that is a multiple of 4. For example, game 8 with adScore 4
        // shows one, but game 9 does not. After showing, the next ad is fetched and adScore
        // resets.
        Singleton<PlayerData>.Inst.adScore += 1;
        if (HZInterstitialAd.IsAvailable())
        {
            if (Singleton<PlayerData>.Inst.gameCount.val >= 5
                && Singleton<PlayerData>.Inst.gameCount.val % 4 == 0 && Singleton<PlayerData>.Inst.adScore >= 4)
            {
                HZInterstitialAd.Show();
                HZInterstitialAd.Fetch();
                Singleton<PlayerData>.Inst.adScore = 0;
            }    
        }
        else
        {
            // No ad is loaded, so one is requested for a later play.
            HZInterstitialAd.Fetch();
        }
        
    }

    public void OnClickLeaderboard()
    {
        GoogleGameCenter.Inst.ShowLeaderboardUI();
    }

    public void OnClickFreeCoins()
    {
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.ClickClip);
        // Each click grants one coin directly to PlayerData and refreshes the coin text.
        freeCoinClick += 1;
        Singleton<PlayerData>.Inst.coinCount.val += 1;
        finalCoin.text = Singleton<PlayerData>.Inst.coinCount.val.ToString();
        
        // Anim head
        Vector3 worldPos = Camera.main.transform.position + Camera.main.transform.forward * 4.0f;
        // Integer Random.Range excludes its upper bound. So the coin spawns 4 units ahead, with a
        // right offset of -2 to 1 and an up offset of -1 to 0.
        worldPos += UnityEngine.Random.Range(-2, 2) * Camera.main.transform.right;
        worldPos += UnityEngine.Random.Range(-1, 1) * Camera.main.transform.up;
        AnimLib.CreateCoin(worldPos, new Vector2(0, 180), new Vector2(3, 4));
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.CubePickupClip);

        // After freeCoinMax (20) clicks the button is disabled. The counter lives on this
        // instance, so a new end screen starts again from 0.
        if (freeCoinClick >= freeCoinMax)
        {
            freeCoinsBar.GetComponentInChildren<Button>().interactable = false;
        }
    }

    public void OnPurchaseCoins(int index)
    {
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.ClickClip);

        // Coins are credited only in the success callback, using the tier at the same index.
        Singleton<SDKManager>.Inst.BuyCoin(
            index, 
            (bool success) =>
            {
                if (success)
                {
                    int coinCount = SDKManager.ProductCoinTiers[index].coinCount;
                    Singleton<PlayerData>.Inst.coinCount.val += coinCount;
                    finalCoin.text = Singleton<PlayerData>.Inst.coinCount.val.ToString();

                    // Celebration length scales with the pack: 2000+ coins gives 3s, 1000+ gives
                    // 2s, 500+ gives 1s, and anything less gives 0.5s. For example, 1200 coins
                    // gives 2s.
                    if (coinCount >= 2000)
                    {
                        StartCoroutine(AnimateGetCoin(3f));
                    }
                    else if (coinCount >= 1000)
                    {
                        StartCoroutine(AnimateGetCoin(2.0f));
                    }
                    else if (coinCount >= 500)
                    {
                        StartCoroutine(AnimateGetCoin(1.0f));   
                    }
                    else
                    {
                        StartCoroutine(AnimateGetCoin(0.5f));
                    }
                }
            });
    }

    /// <summary>
    /// On each pass, spawns one coin with a pickup sound at a random point in front of the camera.
    /// It waits about a frame between passes and stops once the accumulated frame time reaches
    /// secs.
    /// </summary>
    IEnumerator AnimateGetCoin(float secs)
    {
        float time = 0.0f;
        while (time < secs)
        {
            // Anim head
            Vector3 worldPos = Camera.main.transform.position + Camera.main.transform.forward * 4.0f;
            worldPos += UnityEngine.Random.Range(-3, 3) * Camera.main.transform.right;
            worldPos += UnityEngine.Random.Range(-6f, 6f) * Camera.main.transform.up;
            AnimLib.CreateCoin(worldPos, new Vector2(0, 360), new Vector2(3, 6));
            Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.CubePickupClip);

            time += Time.deltaTime;

            yield return new WaitForSeconds(Time.deltaTime);
        }
    } 

    public void OnClickVideoForCoins()
    {
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.ClickClip);
        // The bar hides at once, so the video can't be started twice from this screen. adScore
        // also resets, so a rewarded view delays the next interstitial.
        videoForCoinsBar.gameObject.SetActive(false);
        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.SetDisplayListener(OnVideoComplete);
            HZIncentivizedAd.Show();
            Singleton<PlayerData>.Inst.adScore = 0;
        }
        else
        {
             // No ad is loaded: one is requested and nothing is granted.
             HZIncentivizedAd.Fetch();
        }
    }

    void OnVideoComplete(string adState, string adTag)
    {
        Debug.Log("INCENTIVIZED: " + adState +" Tag : "+adTag);
        // Only a completed view pays out; any other state is just logged. A new ad is fetched in
        // every case.
        if (adState.Equals("incentivized_result_complete"))
        {
            OnVideoForCoinsCompletion();
        }
        // Cache a new ad
        HZIncentivizedAd.Fetch();
    }

    public void OnClickGiftForCoins()
    {
        // Does nothing without enough coins. Otherwise it clears the game state and pushes the
        // gift screen, then deducts the price and adds one to the free cube count.
        if (Singleton<PlayerData>.Inst.coinCount.val < Singleton<PlayerData>.Inst.freeCubePrice)
        {
            return;
        }

        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.ClickClip);
        Singleton<GameManager>.Inst.CleanUpGameState();
        Singleton<UIManager>.Inst.ShowBackground();

        GameObject instance = Instantiate(Singleton<UIManager>.Inst.giftUI.gameObject);
        Singleton<UIStack>.Inst.Push(instance.GetComponent<StackableView>());
        Singleton<PlayerData>.Inst.coinCount.val -= Singleton<PlayerData>.Inst.freeCubePrice;
        Singleton<PlayerData>.Inst.freeCubeCount.val += 1;
    }

    public void OnClickRateUs()
    {
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.ClickClip);
        // Setting rated to 1 stops Init from offering the rate-us bar again.
        Singleton<PlayerData>.Inst.rated.val = 1;

        // Open page
        UniRate.Instance.OpenRatePage();
    }

    public void OnVideoForCoinsCompletion()
    {
        // Pushes the coin screen and hands it extraCoins, the amount Init showed on the video bar.
        Singleton<UIManager>.Inst.ShowBackground();
        StackableView instance = Instantiate(Singleton<UIManager>.Inst.coinUI.gameObject).GetComponent<StackableView>();
        Singleton<UIStack>.Inst.Push(instance);
        instance.GetComponent<CoinUI>().StartCoins(extraCoins);
    }
}
