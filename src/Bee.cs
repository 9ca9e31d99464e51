using UnityEngine;

/// <summary>
/// Flies straight on at its velocity, and goes back to its pool once it is out of play: more than
/// outOfPlayDistance from the leader, or no leader left.
/// </summary>
public class Bee : MonoBehaviour {
    public Vector3 velocity;
    public bool HitOnce { get; set; }

    float outOfPlayDistance = 20f;

    public void Init(Map map) {
        // Bees come back from the pool, so each flight starts unhit.
        HitOnce = false;
    }

    void Update() {
        transform.position += velocity * Time.deltaTime;

        Cube leader = Singleton<CubeController>.Inst.leaderCube;
        if (leader == null || Vector3.Distance(leader.transform.position, transform.position) > outOfPlayDistance) {
            Singleton<MapPoolManager>.Inst.PoolDestroy(gameObject);
        }
    }

    public void Die() {
        ParticleSystem particle = Instantiate(Singleton<ResKeeper>.Inst.BeeDeathParticle).GetComponent<ParticleSystem>();
        particle.transform.position = transform.position;
        particle.Play();
        Destroy(particle.gameObject, particle.duration);
        Singleton<MapPoolManager>.Inst.PoolDestroy(gameObject);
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
