/*
 * Sends game milestones to the GoogleAnalyticsV4 component set in the inspector. Start enables the
 * advertising id and logs the launch screen, and each other public method logs one fixed screen or
 * event. ReportScore only formats a string for the debug log.
 */
using System;
using UnityEngine;

public class MyGoogleAnalytics : Singleton<MyGoogleAnalytics> {
    /// <summary>
    /// Set in the inspector; every method dereferences it, so an unassigned field throws as soon as
    /// Start runs.
    /// </summary>
    [SerializeField]
    private GoogleAnalyticsV4 m_GoogleAnalytics;

	// Use this for initialization
	void Start () {
        m_GoogleAnalytics.enableAdId = true;
        m_GoogleAnalytics.LogScreen("Launch game");

        Debug.Log("Analytics start!");
	}

    public void InGameScene() {
        m_GoogleAnalytics.LogScreen("In game scene");
    }

    public void GameStart() {
        // Every event shares the category "Game event" and a value of 1; only the action and label
        // change from method to method.
        m_GoogleAnalytics.LogEvent("Game event", "Game start", "Game start", 1);
    }

    public void GameContinue() {
        m_GoogleAnalytics.LogEvent("Game event", "Game continue", "Coin continue and AD continue", 1);
    }

    public void CoinContinue() {
        m_GoogleAnalytics.LogEvent("Game event", "Coin Continue", "Coin continue", 1);
    }

    public void ADContinue() {
        m_GoogleAnalytics.LogEvent("Game event", "AD Continue", "AD continue", 1);
    }

    public void StorePanelShow() {
        m_GoogleAnalytics.LogEvent("Game event", "Store show", "store show", 1);
    }

    public void CubeSelectShow() {
        m_GoogleAnalytics.LogEvent("Game event", "Cube select panel show", "Cube select panel show", 1);
    }

    public void ShowDoubleCoins() {
        m_GoogleAnalytics.LogEvent("Game event", "Show double coins", "Show double coins", 1);
    }

    public void ClickDoubleCoins() {
        m_GoogleAnalytics.LogEvent("Game event", "Click double coins", "Click double coins", 1);
    }

    public void ShowNativeSharePanel() {
        m_GoogleAnalytics.LogEvent("Game event", "NativeShare - Show native share panel", "NativeShare - Show native share panel", 1);
    }

    public void ShareImageThroughNativeShare() {
        m_GoogleAnalytics.LogEvent("Game event", "NativeShare - Share image", "NativeShare - Share image", 1);
    }

    public void ReportScore(int score) {
        // Builds a JSON-shaped string from the local time and the score, with the score quoted as
        // a string, e.g. score 42 gives "score":"42".
        string analyticsString = "{\"time\":\"" + DateTime.Now + "\",\"score\":\""+score+"\"}";
        Debug.Log(analyticsString);
    }
}
