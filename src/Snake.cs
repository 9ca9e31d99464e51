using UnityEngine;

/// <summary>
/// Lies in wait where the map spawned it, facing the leader. Its tail is set apart from it on
/// spawning, so it keeps the tail in a field.
/// </summary>
public class Snake : MonoBehaviour {
    public Transform tail;
    public bool HitOnce { get; set; }

    public void Init(Map map) {
        HitOnce = false;
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.SnakeSpawnClip);
    }

    /// <summary>
    /// Destroyed rather than pooled: without its tail it could not be spawned again.
    /// </summary>
    public void Die() {
        ParticleSystem particle = Instantiate(Singleton<ResKeeper>.Inst.ScorpionParticle).GetComponent<ParticleSystem>();
        particle.transform.position = transform.position.withY(0.5f);
        particle.Play();
        Destroy(particle.gameObject, particle.duration);
        Destroy(tail.gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Dies when a player's bullet enters it, as Frog does; enemy bullets pass.
    /// </summary>
    void OnTriggerEnter(Collider col) {
        if (BulletStraight.IsPlayerBullet(col)) {
            Die();
        }
    }
}
