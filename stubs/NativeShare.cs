// Stand-in for the NativeShare plug-in: prints what the share sheet would share.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void ShareScreenshotWithText(string text) { Debug.Log("[NativeShare] screenshot with text: " + text); }
}
