/*
 * An enemy driven by a state machine that starts in AlertState and updates only while a leader
 * cube exists. After an alert delay it jumps toward a point near the leader. It then cuts trees
 * and crushes nail boards in the 3 by 3 tiles around its landing spot. If every one of those tiles
 * is hollow it sinks with a water splash; otherwise it goes back to alerting. Init starts an
 * endless vertical squash loop on the child named anchor.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class BunnyKing : MonoBehaviour
{
	private Transform view;

	public bool HitOnce { get; set; }
	private float alertRadius = 10f;
	private float destructRadius = 20f;
	private float alertDuration = 1.8f;

	private int moveCount;
	private Map map;

	private FSM<BunnyKing> fsm = new FSM<BunnyKing> ();

	public void Init (Map map)
	{
		this.map = map;

		view = transform.FindChild ("anchor");
		DOTween.Sequence ().Make (
			view.DOScaleY (0.85f, 0.35f),
			view.DOScaleY (1f, 0.35f)
		).SetLoops (-1).SetEase (Ease.Linear);
	}

	void Update ()
	{
		if (Singleton<CubeController>.Inst.leaderCube == null)
			return;

		fsm.Update (this);
	}

	public void StartWithAlert ()
	{
		fsm.Run (this, new AlertState ());
	}

	void OnTriggerEnter (Collider col)
	{
	}

	class MoveState : FSM<BunnyKing>.State
	{
		private bool jumpDone;

		public override FSM<BunnyKing>.State Enter (BunnyKing self)
		{
			// Once moveCount reaches five, entering this state returns AlertState instead of
			// jumping.
			if (self.moveCount >= 5)
				return new AlertState ();

			++self.moveCount;
			jumpDone = false;

			// Integer Random.Range excludes its upper bound, so the landing offset from the leader
			// is -2 to 1 on x and 1 to 2 on z.
			var landing = Singleton<CubeController>.Inst.leaderCube.transform.position + new Vector3 (UnityEngine.Random.Range (-2, 2), 0f, UnityEngine.Random.Range (1, 3));
			var targetPos = landing.withY (0);

			var boxCol = self.GetComponent<BoxCollider> ();
			boxCol.enabled = true;
			self.transform.DOLookAt (targetPos, 0.5f);
			self.transform.DOJump (targetPos, 4f, 1, 1.2f).SetEase (Ease.InCubic).OnComplete (() => {
				jumpDone = true;
				boxCol.enabled = true;
				Singleton<GameCamera>.Inst.Shake ();
				Singleton<AudioManager>.Inst.Play (Resources.Load<AudioClip> ("Sound/heavy_fall"), 1f);
			});

			return null;
		}

		public override FSM<BunnyKing>.State Update (BunnyKing self)
		{
			if (jumpDone) {
				// hollowHit starts true and is combined with each tile's result by AND, so a
				// single non-hollow tile among the nine sends the bunny back to AlertState.
				bool hollowHit = true;
				IntVec2 pos = self.transform.position.RoundToInt ();
				for (int y = -1; y <= 1; y++) {
					for (int x = -1; x <= 1; x++) {
						IntVec2 p = pos + new IntVec2 (y, x);

						hollowHit = self.map.IsHollowAt (p) && hollowHit;

						if (self.map [p].tileType == TileType.TREE)
							self.map.CutTree (p);
						else if (self.map [p].tileType == TileType.NAIL_BOARD)
							self.map.CrushNail (p);
					}
				}

				if (hollowHit)
					return new FallState ();
				else
					return new AlertState ();
			}

			return null;
		}

		public override string name ()
		{
			return "MoveState";
		}
	}

	class AlertState : FSM<BunnyKing>.State
	{
		private float timer;

		public override FSM<BunnyKing>.State Enter (BunnyKing self)
		{
			timer = 0f;

			IntVec2 pos = self.transform.position.RoundToInt ();
			// Landing on unstable floor makes that floor fall as soon as the alert begins.
			if (self.map [pos].tileType == TileType.UNSTABLE_FLOOR)
				self.map.FallUnstableFloor (pos);

			return null;
		}

		public override FSM<BunnyKing>.State Update (BunnyKing self)
		{
			var leader = Singleton<CubeController>.Inst.leaderCube;
			if (leader == null)
				return null;

			timer += Time.deltaTime;
			if (timer < self.alertDuration)
				return null;

			float dist = Vector3.Distance (leader.transform.position, self.transform.position);
			// More than 20 units from the leader the bunny destroys itself; within 10 it jumps
			// again; between 10 and 20 it keeps waiting.
			if (dist > self.destructRadius) {
				Destroy (self.gameObject);
				return null;
			} else if (dist <= self.alertRadius)
				return new MoveState ();

			return null;
		}

		public override string name ()
		{
			return "AlertState";
		}
	}

	class FallState : FSM<BunnyKing>.State
	{
		private float delay;

		public FallState (float delay = 0f)
		{
			this.delay = delay;
		}

		public override FSM<BunnyKing>.State Enter (BunnyKing self)
		{
			ParticleSystem particle = Instantiate (Singleton<ResKeeper>.Inst.WaterParticle).GetComponent<ParticleSystem> ();
			particle.transform.position = self.transform.position;
			particle.Play ();
			Destroy (particle.gameObject, particle.duration);

			// The bunny sinks to y -2 after the optional delay and is destroyed when that tween
			// completes.
			self.transform.DOMoveY (-2f, 0.5f).SetDelay (delay).OnComplete (() => {
				Destroy (self.gameObject);
			});
			return null;
		}

		public override string name ()
		{
			return "FallState";
		}
	}
}
