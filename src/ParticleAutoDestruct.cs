using UnityEngine;

public class ParticleAutoDestruct : MonoBehaviour {
    private ParticleSystem pars;

	// Use this for initialization
	void Start () {
        pars = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
        // IsAlive() includes child systems by default, so the children must also finish first.
        if (!pars.IsAlive())
            Destroy(gameObject);
	}
}
