using UnityEngine;

public class Scorpion : MonoBehaviour {
    public bool HitOnce { get; set; }

    public void Die() {
        GameObject particle = Instantiate(Singleton<ResKeeper>.Inst.ScorpionParticle);
        particle.transform.position = transform.position;
        particle.GetComponent<ParticleSystem>().Play();
        particle.AddComponent<ParticleAutoDestruct>();
        Destroy(gameObject);
    }
}
