using UnityEngine;

public class Flower : MonoBehaviour {
    /// <summary>
    /// The picked flower leaves the tile and goes back to its pool.
    /// </summary>
    public void SetPicked() {
        Singleton<MapPoolManager>.Inst.PoolDestroy(gameObject);
    }
}
