using UnityEngine;

public class Scorpion : MonoBehaviour {
    public bool HitOnce { get; set; }

    public void Die() {
        ParticleSystem particle = Instantiate(Singleton<ResKeeper>.Inst.ScorpionParticle).GetComponent<ParticleSystem>();
        particle.transform.position = transform.position;
        particle.Play();
        Destroy(particle.gameObject, particle.duration);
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
