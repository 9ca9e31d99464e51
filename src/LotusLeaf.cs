/*
 * Spawns frogs from a lily pad once the leader is within 8 tiles and the leaf's rounded y is
 * greater than the leader's, then every 1 to 3 seconds sends a frog toward the leader, limited per
 * leaf and by a session-wide frog count of 12.
 */
using UnityEngine;

public class LotusLeaf : MonoBehaviour {
  Map map;
  bool active;
  float frogTime;
  float frogInterval = 2f;
  int maxSpawn = 3;

  public void Init(Map map) {
    this.map = map;
    frogInterval = Random.Range(1f, 3f);
    frogTime = 0f;
    active = false;
    maxSpawn = 3;
  }
  void Update() {
    var leader = Singleton<CubeController>.Inst.leaderCube;
    if (leader == false) return;

    // maxSpawn starts at 3 and spawning stops only below 0, so spawns happen at 3, 2, 1 and 0:
    // four frogs per leaf.
    if (maxSpawn < 0 || Singleton<GameManager>.Inst.session.globalFrogCount >= 12) return;
    if (!active) {
      var leaderPos = leader.transform.position.RoundToInt();
      var leafPos = transform.position.RoundToInt();
      if (leafPos.RectDistance(leaderPos) <= 8 && (leafPos.y-leaderPos.y) > 0) {
        active = true;
      }
    }
    if (active) {
      frogTime += Time.deltaTime;
      if (frogTime > frogInterval) {
				var dir = leader.transform.position - transform.position;
				// Keeps only the dominant horizontal axis so the frog faces one grid direction; a
				// zero offset falls back to back.
				dir = Mathf.Abs(dir.x) > Mathf.Abs(dir.z) ? dir.withZ(0) : dir.withX(0);
				dir = dir.withY(0);
				dir.Normalize();
				if(dir == Vector3.zero) dir = Vector3.back;
        map.CreateFrog(transform.position.RoundToInt(), dir).GetComponent<Frog>().StartWithSpawn();
        frogTime = 0f;
        frogInterval = Random.Range(1f, 3f);
        maxSpawn--;
        Singleton<GameManager>.Inst.session.globalFrogCount++;
      }
    }
  }
}
