// Stand-in for the UniRate plug-in: prints the store page it would open.
using UnityEngine;

public class UniRate : MonoBehaviour
{
    static UniRate instance;

    public static UniRate Instance
    {
        get
        {
            if (!instance) instance = new GameObject("UniRate").AddComponent<UniRate>();
            return instance;
        }
    }

    public void OpenRatePage() { Debug.Log("[UniRate] opening the store's rate page"); }
}
