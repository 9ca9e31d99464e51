// Stand-in for the Google Analytics V4 plug-in: prints each hit it would send.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public bool enableAdId;

    public void LogScreen(string title) { Debug.Log("[GoogleAnalyticsV4] screen: " + title); }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[GoogleAnalyticsV4] event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }
}
