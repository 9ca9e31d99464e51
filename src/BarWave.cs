using UnityEngine;
using DG.Tweening;

/// <summary>
/// The ring of bars that spreads from a cube's dying scream or a continue.
/// </summary>
public class BarWave : MonoBehaviour {
    float spread = 8f;
    float duration = 0.6f;

    /// <summary>
    /// Grows from nothing to its full spread, then removes itself.
    /// </summary>
    public void Animate() {
        Vector3 finalScale = transform.localScale * spread;
        transform.localScale = Vector3.zero;
        transform.DOScale(finalScale, duration).SetEase(Ease.OutExpo).OnComplete(() => {
            Destroy(gameObject);
        });
    }
}
