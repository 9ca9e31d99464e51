/*
 * Collectible key: Init re-enables its collider, and it spins 180 degrees per second.
 */
using UnityEngine;

public class Key : MonoBehaviour {
  public void Init() {
    this.GetComponent<Collider>().enabled = true;
  }

  void Update() {
    transform.Rotate(Vector3.up, Time.deltaTime * 180f);
  }
}
