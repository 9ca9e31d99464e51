/*
 * Drives a hedgehog enemy through a small state machine ticked each frame while a leader cube
 * exists. It waits in an alert state, then hops three units along the dominant axis toward the
 * leader, stopping short of trees, trunks or scorpions, and returns to alert. The tile under it
 * decides its end: nail boards, trees or trunks kill it with a particle burst, while hollow or
 * empty tiles make it sink and be destroyed. Alert also breaks unstable floor it stands on and
 * removes the hedgehog when the leader is beyond destructRadius.
 */
using UnityEngine;
using DG.Tweening;

public class Hedgehog : MonoBehaviour {
  // params
  float speed = 2f;
  /// <summary>
  /// Tile grid the states index by the hedgehog's rounded position.
  /// </summary>
  Map map;
  float alertRadius = 6f;
  float alertDuration = 1f;
  float destructRadius = 10f;

  Transform view;
  FSM<Hedgehog> fsm = new FSM<Hedgehog>();
  Tween scaleTween;
  int moveCount;

  public void Init() {
    view = transform.FindChild("anchor");
    // Squash loop: scale Y to 0.7 and back to 1 over 0.5 s in total, restarting forever.
    scaleTween = Utils.Make(DOTween.Sequence(), new Tween[] { view.DOScaleY(0.7f, 0.25f), view.DOScaleY(1.0f, 0.25f) }).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
  }
  void Update() {
    // Without a leader cube the state machine is frozen, which lets MoveState.Enter read the
    // leader's transform.
    if (Singleton<CubeController>.Inst.leaderCube == null) return;
    fsm.Update(this);
  }

  class FallState : FSM<Hedgehog>.State {
    float delay;
    public FallState(float delay = 0f) {
      this.delay = delay;
    }
    public override FSM<Hedgehog>.State Enter(Hedgehog self) {
      // Lowers the session-wide counter that LotusLeaf checks before spawning.
      Singleton<GameManager>.Inst.session.globalFrogCount--;
      var particle = GameObject.Instantiate(Singleton<ResKeeper>.Inst.WaterParticle).GetComponent<ParticleSystem>();
      particle.transform.position = self.transform.position.withY(0.5f);
      particle.Play();
      // The splash object is kept for three times the particle duration.
      GameObject.Destroy(particle.gameObject, particle.duration*3);

      // Sinks to y -2 over 0.5 s after the optional delay; the null test skips Destroy if the
      // object is already gone.
      self.transform.DOMoveY(-2f, 0.5f).SetDelay(delay).OnComplete(()=>{
        if(self) GameObject.Destroy(self.gameObject);
      });
      // Returning null from Enter means no immediate transition.
      return null;
    }
    public override string name() { return "FallState"; }
  }
  class DieState : FSM<Hedgehog>.State {
    public override FSM<Hedgehog>.State Enter(Hedgehog self) {
      var particle = GameObject.Instantiate(Singleton<ResKeeper>.Inst.FrogDeathParticle).GetComponent<ParticleSystem>();
      particle.transform.position = self.transform.position.withY(0.5f);
      particle.Play();
      GameObject.Destroy(self.gameObject);
      GameObject.Destroy(particle.gameObject, particle.duration);
			return null;
    }
    public override string name() { return "DieState"; }
  }
  class AlertState : FSM<Hedgehog>.State {
    float timer;

    public override FSM<Hedgehog>.State Enter(Hedgehog self) {
      timer = 0f;

      var coords = self.transform.position.RoundToInt();
      if (self.map[coords].tileType == TileType.UNSTABLE_FLOOR) {
        self.map.FallUnstableFloor(coords);
      }
			return null;
    }

    public override FSM<Hedgehog>.State Update(Hedgehog self) {
      var leader = Singleton<CubeController>.Inst.leaderCube;
      if(leader == null) return null;

      timer += Time.deltaTime;
      var coords = self.transform.position.RoundToInt();
      if(self.map[coords].tileType == TileType.NAIL_BOARD || 
		  			self.map[coords].tileType == TileType.TREE || 
          self.map[coords].tileType == TileType.TRUNK
			) {
				return new DieState();
			}

      if(self.map.IsHollowAt(coords)) {
        return new FallState();
      }

      // Hazard and hollow checks run every frame; the distance checks wait until alertDuration (1
      // s) has passed.
      if (timer < self.alertDuration) return null;

      var dist = Vector3.Distance(leader.transform.position, self.transform.position);
      if (dist > self.destructRadius) {
        // Destroy is deferred to the end of the frame; with radii 6 and 10 the move check below
        // cannot also pass.
        GameObject.Destroy(self.gameObject);
      }

      if (dist <= self.alertRadius) {
        return new MoveState();
      }

      return null;
    }
    public override string name() { return "AlertState"; }
  }
  class MoveState : FSM<Hedgehog>.State {
    bool moveDone = false;
    Sequence moveSeq;
    public override FSM<Hedgehog>.State Enter(Hedgehog self) {
      moveDone = false;
      var leader = Singleton<CubeController>.Inst.leaderCube.transform;

      var dirToLeader = leader.position - self.transform.position;
      var distance = 0f;
      // Picks the axis with the larger offset, ties going to z. Example: offset (4, 0, -2) gives a
      // step of +3 along x.
      if (Mathf.Abs(dirToLeader.x) > Mathf.Abs(dirToLeader.z)) {
        distance = 3f;
        dirToLeader = new Vector3(Mathf.Sign(dirToLeader.x), 0, 0);
      } else {
        distance = 3f;
        dirToLeader = new Vector3(0, 0, Mathf.Sign(dirToLeader.z));
      }
      var dest = self.transform.position + dirToLeader * distance;
      // Casts at height 0.5 along the whole 3-unit path.
      RaycastHit[] hits = Physics.RaycastAll(self.transform.position.withY(0.5f), dirToLeader, distance);
      foreach (var hit in hits) {
        if (hit.transform.GetComponent<Tree>() != null ||
            hit.transform.GetComponent<Trunk>() != null ||
            hit.transform.GetComponent<Scorpion>() != null) {
          // Stops one unit before the first blocker in the hit array, on the ground plane;
          // distance is recomputed so the walking speed stays the same.
          dest = new Vector3(hit.transform.position.x, 0, hit.transform.position.z) - dirToLeader;
          distance = Vector3.Distance(self.transform.position, dest);
          break;
        }
      }

      moveSeq = DOTween.Sequence();
      moveSeq.Append(self.transform.DOLookAt(dest, 0.5f));
      // Duration is distance / speed, e.g. 3 / 2 = 1.5 s, after a 0.5 s turn.
      moveSeq.Append(self.transform.DOMove(dest, distance / self.speed, false).SetEase(Ease.Linear, 0.1f, 1));
      moveSeq.AppendCallback(() => {
        moveDone = true;
      });
      return null;
    }
    public override FSM<Hedgehog>.State Update(Hedgehog self) {
      if (moveDone) {
        // moveCount counts finished hops; nothing in this file reads it.
        self.moveCount++;
        return new AlertState();
      }

      var p = self.transform.position.RoundToInt();
      // Checked each frame during the hop, so crossing a nail board or empty tile ends the move
      // midway.
      if (self.map[p].tileType == TileType.NAIL_BOARD) {
        return new DieState();
      }
      if (self.map[p].tileType == TileType.EMPTY) {
        return new FallState();
      }

      return null;
    }
    /// <summary>
    /// Kills the sequence without completing it, so a hedgehog leaving mid-hop stays where it is.
    /// </summary>
    public override void Exit(Hedgehog self) {
      if (moveSeq != null) {
        moveSeq.Kill(false);
        moveSeq = null;
      }
    }
  }
}
