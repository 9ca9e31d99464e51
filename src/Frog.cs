/*
 * Drives one frog enemy through a finite-state machine of nested states: it either spawns in place
 * or rains down, then alternates between hopping toward the leader cube and waiting in alert,
 * until it dies, falls into a hollow or is crushed. Init must run first, because it sets the map
 * and the squash loop that later states read or kill. Update ticks the FSM only while a leader
 * cube exists. Collisions in OnTriggerEnter reach the states only through Die and Crush, and
 * IsHarmless and IsInAir read the running state's name to decide which of the two applies.
 */
using UnityEngine;
using DG.Tweening;

public class Frog : MonoBehaviour
{
	public AudioClip defaultSound;
	public AudioClip crushSound;
	private Transform view;

    public float speed = 2f;

    public float alertRadius = 6f;
    public float destructRadius = 10f;
    private float alertDuration = 2.1f;

    /// <summary>
    /// Auto-property that nothing shown here reads or writes.
    /// </summary>
    public bool HitOnce{ get;set;}

    /// <summary>
    /// True while the frog can be hurt by touch: when alerting, raining, already dying, or in the
    /// first 20% of a hop. A hop lasts 1.2s, so only its first 0.24s counts.
    /// </summary>
    public bool IsHarmless
    {
        get
        {
            if (fsm.runningState != null)
            {
                if (fsm.runningState.name() == "AlertState" || fsm.runningState.name() == "RainState" 
                    || fsm.runningState.name() == "CrushedState" || fsm.runningState.name() == "DieState")
                {
                    return true;
                }
                else if (fsm.runningState.name() == "MoveState" && (fsm.runningState as MoveState).jumpPercentage() < 0.2f)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Treats both the rain drop and the whole hop as airborne, so a cube touching a harmless frog
    /// in either state kills it instead of crushing it.
    /// </summary>
    public bool IsInAir
    {
        get
        {
            if (fsm.runningState != null)
            {
                if (fsm.runningState.name() == "RainState" || fsm.runningState.name() == "MoveState")
                {
                    return true;
                }
            }
            return false;
        }
    }

    private Map map;
    private FSM<Frog> fsm = new FSM<Frog>();

    public void Init(Map map)
    {
        this.map = map;
        view = transform.FindChild("anchor");
        // Squashes the anchor child to 0.7 height over 0.25s and back over 0.25s, repeating
        // forever with loop count -1. CrushedState later kills this tween.
        scaleTween = Utils
            .Make(DOTween.Sequence(), 
                view.DOScaleY(0.7f, 0.25f),
                view.DOScaleY(1.0f, 0.25f))
            .SetLoops(-1, LoopType.Restart)
            .SetEase(Ease.Linear);
    }

    private void Update()
    {
        // Skips the FSM without a leader; MoveState.Enter and AlertState.Update both read the
        // leader's position.
        if (Singleton<CubeController>.Inst.leaderCube == null)
        {
            return;
        }

        fsm.Update(this);
    }

	public void PlayFrogSound()
	{
		if (Utils.IsInsideScreen (this.transform.position)) 
		{
			float frogSoundChance = UnityEngine.Random.value;
			// Croaks on half of the calls, and only while on screen.
			if(frogSoundChance < 0.5f)
			{
				Singleton<AudioManager>.Inst.Play (defaultSound);
			}
		}
	}

	public void PlayFrogCrushedSound()
	{
		if (Utils.IsInsideScreen (this.transform.position)) 
		{
			Singleton<AudioManager>.Inst.Play (crushSound);
		}
	}

    #region Run once

    /// <summary>
    /// Only one of the two start methods should be called, and only once, because each hands the
    /// FSM a first state.
    /// </summary>
    public void StartWithSpawn()
    {
        this.fsm.Run(this, new EnterState());
    }

    public void StartWithRain(Vector3 fromPos)
    {
        transform.position = fromPos;
        this.fsm.Run(this, new RainState());
    }

    #endregion

	#region Passive

	public void Die()
    {
        if (this.fsm.runningState == null)
            return;
        
        // FallState is excluded as well, so a frog already falling cannot also decrement the
        // global count through DieState.
        if (this.fsm.runningState.name() != "DieState" && this.fsm.runningState.name() != "CrushedState" && this.fsm.runningState.name() != "FallState")
        {
            // if the current state is not this state, change it. if the current state is this state and run a second time, pass it.
            fsm.ChangeState(this, new DieState());
        }
    }


    public void Crush()
    {
        if (this.fsm.runningState == null)
            return;


        // Unlike Die, this does not exclude FallState.
        if (this.fsm.runningState.name() != "DieState" && this.fsm.runningState.name() != "CrushedState")
        {
            // if the current state is not this state, change it. if the current state is this state and run a second time, pass it.
            fsm.ChangeState(this, new CrushedState());
        }
    }

    #endregion

	private Tween scaleTween;

    private class EnterState : FSM<Frog>.State
    {
        private float timer;

        public override FSM<Frog>.State Enter(Frog self)
        {
            this.timer = 0;
            // The collider stays off while the cell is checked, so a frog that is about to be
            // destroyed triggers nothing.
            self.GetComponent<Collider>().enabled = false;
            self.transform.localScale = Vector3.zero;

            IntVec2 posOnMap = self.transform.position.RoundToInt();
            if (!self.map.IsHollowAt(posOnMap)) {
                // can't spawn here
                Destroy(self.gameObject);

                return null;
            }

            self.GetComponent<Collider>().enabled = true;
            self.transform.DOScale(Vector3.one, 0.35f);

            return null;
        }

        public override FSM<Frog>.State Update(Frog self)
        {
            this.timer += Time.deltaTime;
            if (this.timer > 1f)
            {
                // After one second of grow-in, the first hop starts.
                return new MoveState();
            }

            return null;
        }

        public override string name()
        {
            return "EnterState";
        }
    }

    private class MoveState : FSM<Frog>.State
    {
        private bool jumpDone;
        private Tween jumpTween;

        public override FSM<Frog>.State Enter(Frog self)
        {
            jumpDone = false;

            Vector3? destPos = null;
            // Tries up to five targets; if all of them land on a tree or trunk, no hop is made.
            for (int i = 0; i < 5; i++) // retry 5 times to find a pos
            {
                // gen random around
                Vector3 randomOffset = new Vector3(Random.Range(-1, 1), 0, Random.Range(0, 4));
                Vector3 fallbackDest = Singleton<CubeController>.Inst.leaderCube.transform.position + randomOffset;

                // clamp distance of destination
                Vector3 moveOffset = fallbackDest - self.transform.position;
                // Caps a hop at 5 units while keeping its direction: an offset of (6,0,8) has
                // length 10 and becomes (3,0,4).
                if (moveOffset.magnitude >= 5)
                {
                    moveOffset = moveOffset.normalized * 5;
                }

                fallbackDest = self.transform.position + moveOffset;

                // check bound
                IntVec2 destOnMap = (self.transform.position + moveOffset).RoundToInt();
                MapExt.Cell tile = self.map[destOnMap];
                if (tile.tileType == TileType.TREE || tile.tileType == TileType.TRUNK)
                {
                    continue;
                }

                // The hop always ends on the ground plane at y 0.
                destPos = fallbackDest.withY(0);
                break;
            }

            if (destPos != null) // can found destination
            {
                // Face
                Vector3 moveDir = (destPos.Value - self.transform.position).normalized;
                self.transform.forward = moveDir;

                // Jump power 2, one arc, 1.2s with linear ease; jumpPercentage reads this tween's
                // progress for IsHarmless.
                jumpTween = self.transform
                    .DOJump(destPos.Value, 2, 1, 1.2f)
                    .SetEase(Ease.Linear)
                    .OnComplete(() => 
                    {
						// The landing is only flagged here and handled in Update on the next tick.
						self.PlayFrogSound();
                        jumpDone = true;
                    });
                    

                return null;
            }
            else // can't find destination
            {
                // With no target found, the frog goes straight to alert without moving.
                return new AlertState();
            }
        }

        public override FSM<Frog>.State Update(Frog self)
        {
            if (jumpDone)
            {
                IntVec2 posOnMap = self.transform.position.RoundToInt();
                // A frog that lands on a hollow cell falls; otherwise it waits in alert.
                if (self.map.IsHollowAt(posOnMap))
                {
                    return new FallState();
                }

                return new AlertState();
            }
                
            return null;
        }

        public float jumpPercentage()
        {
            return jumpTween.ElapsedPercentage();
        }

        public override string name()
        {
            return "MoveState";
        }
    }

    private class RainState : FSM<Frog>.State
    {
        bool dropComplete;

        public override FSM<Frog>.State Enter(Frog self)
        {
            dropComplete = false;

            // Drops to the ground over 0.65s from the position StartWithRain set.
            self.transform.DOMoveY(0, 0.65f)
                .SetEase(Ease.Linear)
                .OnComplete(() => { dropComplete = true; });

            return null;
        }

        public override FSM<Frog>.State Update(Frog self)
        {
            if (dropComplete)
            {
                return new AlertState();
            }

            return null;
        }

        public override string name()
        {
            return "RainState";
        }
    }

    private class AlertState : FSM<Frog>.State
    {
        private float timer;
        public override FSM<Frog>.State Enter(Frog self)
        {
            timer = 0;

            IntVec2 posOnMap = self.transform.position.RoundToInt();
            // A frog that lands on unstable floor makes that floor fall, and the following Update
            // then sees the hollow cell.
            if (self.map[posOnMap].tileType == TileType.UNSTABLE_FLOOR)
            {
                self.map.FallUnstableFloor(posOnMap);
            }

            return null;
        }

        public override FSM<Frog>.State Update(Frog self)
        {
            Cube cube = Singleton<CubeController>.Inst.leaderCube;
            if (cube == null)
            {
                return null;
            }
            timer += Time.deltaTime;

            IntVec2 posOnMap = self.transform.position.RoundToInt();
            // The hazard and hollow checks run on every tick, including the alert wait, so a frog
            // dies or falls as soon as its cell changes.
            if (self.map[posOnMap].tileType == TileType.NAIL_BOARD || self.map[posOnMap].tileType == TileType.TREE || self.map[posOnMap].tileType == TileType.TRUNK)
            {
                return new DieState();
            }
            else if (self.map.IsHollowAt(posOnMap))
            {
                return new FallState();
            }

            // The frog waits 2.1s in alert before it checks its distance to the leader.
            if (timer < self.alertDuration)
            {
                return null;
            }

            float distanceToPlayer = Vector3.Distance(cube.transform.position, self.transform.position);
            // With the default radii of 10 and 6, a destroyed frog is also outside the alert
            // radius, so the method still returns null below.
            if (distanceToPlayer > self.destructRadius)
            {
                Destroy(self.gameObject);
            }

            // A leader within 6 units triggers another hop; between 6 and 10 units the frog keeps
            // waiting.
            if (distanceToPlayer <= self.alertRadius)
            {
                return new MoveState();
            }

            return null;
        }

        public override string name()
        {
            return "AlertState";
        }
    }

    private class DieState : FSM<Frog>.State
    {
        public override FSM<Frog>.State Enter(Frog self)
        {
			// Both DieState and FallState decrement the global count. Die refuses to enter DieState
			// twice or after FallState.
			Singleton<GameManager>.Inst.session.globalFrogCount--;

            var deathParticle = GameObject.Instantiate(Singleton<ResKeeper>.Inst.FrogDeathParticle)
                                   .GetComponent<ParticleSystem>();

            // The particles appear at height 0.5 above the frog's ground position and are
            // destroyed after one duration.
            deathParticle.transform.position = self.transform.position.withY(0.5f);
            deathParticle.Play();
            Destroy(self.gameObject);
            Destroy(deathParticle.gameObject, deathParticle.duration);
            return null;
        }

        public override string name()
        {
            return "DieState";
        }
    }

    private class FallState : FSM<Frog>.State
    {
        private float delay;

        /// <summary>
        /// The delay only postpones the sink tween; the count decrement and splash happen at once.
        /// </summary>
        public FallState(float delay=0)
        {
            this.delay = delay;
        }

        public override FSM<Frog>.State Enter(Frog self)
        {
			Singleton<GameManager>.Inst.session.globalFrogCount--;

            var waterParticle = GameObject.Instantiate(Singleton<ResKeeper>.Inst.WaterParticle)
                .GetComponent<ParticleSystem>();

            waterParticle.transform.position = self.transform.position.withY(0.5f);
            waterParticle.Play();
            // The splash is kept for three times its duration, which outlasts the 0.5s sink.
            Destroy(waterParticle.gameObject, waterParticle.duration*3);

			self.transform.DOMoveY(-2, 0.5f)
                .SetDelay(delay)
                .OnComplete(() => 
                {
                    // Unity's overloaded bool check is false for a destroyed object, so the frog
                    // is destroyed only if nothing else has already done it.
                    if (self)
                    {
                        Destroy(self.gameObject);
                    }
                });
            return null;
        }

        public override string name()
        {
            return "FallState";
        }
    }

    private class CrushedState : FSM<Frog>.State
    {
        public override FSM<Frog>.State Enter(Frog self)
        {
            // Stops the squash loop and every tween on the transform, including a hop in progress,
            // before flattening the frog to 0.1 height.
            self.scaleTween.Kill();
            self.transform.DOKill();
            self.transform.DOScaleY(0.1f, 0.2f).SetEase(Ease.OutExpo);
            // With the collider off, no more triggers reach the frog during the 3 seconds before
            // it is destroyed.
            self.GetComponent<Collider>().enabled = false;
            Destroy(self.gameObject, 3);
            return null;
        }

        public override string name()
        {
            return "CrushedState";
        }
    }

	void OnTriggerEnter(Collider col)
    {
        if (col.GetComponent<Bee>() != null)
        {
            Die();
        }
        else if (col.GetComponent<Scorpion>() != null)
        {
            Die();
        }
        else if (col.GetComponent<Frog>() != null)
        {
            if (IsHarmless)
            {
                // When two frogs touch, only the lower frog is crushed, and only if it is harmless
                // at that moment.
                if (this.transform.position.y < col.transform.position.y)
                {
                    Crush();
                }
            }
        }
        else if (col.GetComponent<Cube>() != null)
        {
            if (IsHarmless)
            {
                // A harmless frog that the cube touches in the air dies with particles; one
                // touched on the ground is flattened.
                if (IsInAir)
                {
                    Die();
                }
                else
                {
                    Crush();
                }
            }
        }
        else if (col.gameObject.GetComponent<BulletStraight>() != null)
        {
            // Only bullets on the PlayerBullet layer kill frogs.
            if (col.gameObject.layer == LayerMask.NameToLayer("PlayerBullet"))
            {
                Die();
            }
        }
    }


}
