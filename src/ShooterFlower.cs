using UnityEngine;

/// <summary>
/// Now and then, while the leader is within shootRange, shoots a bullet straight at it on the
/// EnemyBullet layer.
/// </summary>
public class ShooterFlower : MonoBehaviour {
    public GameObject bulletPrefab;
    public bool HitOnce { get; set; }

    Map map;
    float shootRange = 8f;
    float bulletSpeed = 3f;
    int bulletDuration = 4;
    float shootTimer;
    float shootInterval;

    public void Init(Map map) {
        this.map = map;
        HitOnce = false;
        shootTimer = 0f;
        shootInterval = Random.Range(2f, 4f);
    }

    void Update() {
        Cube leader = Singleton<CubeController>.Inst.leaderCube;
        if (leader == null) return;

        shootTimer += Time.deltaTime;
        if (shootTimer < shootInterval) return;
        shootTimer = 0f;
        shootInterval = Random.Range(2f, 4f);

        Vector3 toLeader = (leader.transform.position - transform.position).withY(0);
        if (toLeader.magnitude > shootRange) return;

        GameObject bullet = Instantiate(bulletPrefab);
        bullet.transform.SetParent(map.transform);
        bullet.AddComponent<BulletStraight>().Init(transform.position.withY(0.5f), toLeader.normalized, bulletSpeed, bulletDuration, "EnemyBullet");
    }

    public void Die() {
        ParticleSystem particle = Instantiate(Singleton<ResKeeper>.Inst.GrassParticle).GetComponent<ParticleSystem>();
        particle.transform.position = transform.position;
        particle.Play();
        Destroy(particle.gameObject, particle.duration);
        map[transform.position.RoundToInt()].tileType = TileType.FLOOR;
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
