/*
 * Drives one grid cube: Init copies its spec, builds a height curve and spawns particle objects
 * under the map, and Move starts the Roll coroutine, which tips the view 90 degrees while sliding
 * the body one unit. When a roll ends, and on every frame while idle, ReactToCurrentTile reads the
 * map cell under the cube to pick flowers, sink into hollows, or trigger unstable floors, chests
 * and nail boards. Trigger contacts and nail boards deal damage through Hurt, which either flashes
 * the hit material or calls Die; Fall and Die both fire OnDeath. Listeners attach through the
 * optional EventHandler, and each callback is null-checked before it fires. Init must run before
 * Move, Hurt or Update, because they use the map, view, renderer and particles that Init sets up.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;
using MovementEffects;

public class Cube : MonoBehaviour
{
	/// <summary>
	/// Each callback is optional; the private On* wrappers below skip a null eventHandler and any
	/// unset field.
	/// </summary>
	public class EventHandler {
		public Action<Cube> OnDeath;
		public Action<Cube> OnIdle;
		public Action<Cube> OnMoveBegin;
		public Action<Cube, Vector3> OnMoveEnd; // from what position moved
		public Action<Cube> OnHurt;
		public Action<Cube, IntVec2> OnGiftPickup; // position
		public Action<Cube, Collider> OnAnyTriggerEnter;
	}

	/// <summary>
	/// Roll sets Rolling and restores Idle at the end of a roll; only Fall sets Falling and only
	/// Die sets Dead.
	/// </summary>
	CubeState state = CubeState.Idle;
	ParticleSystem deathParticle;
	ParticleSystem waterParticle;
	ParticleSystem hitParticle;
	ParticleSystem grassParticle;

	Material defaultMaterial;

	/// <summary>
	/// True while the hit material is shown; Hurt skips a new flash and hit particle until
	/// SetNotHurting clears it.
	/// </summary>
	bool isHurting = false;
	Transform anchor;
	Transform view;
	MeshRenderer cubeRenderer;

	public CubeSkill skill { get { return spec.skill; } }

	public CubeSpec spec { get; set; }
	public bool isPlayer { get; set; }

	public int maxHp { get; set; }
	public int hp { get; set; }

	public float rollFactor { get; set; }
	/// <summary>
	/// Read on every frame of Roll through a smoothed copy, and reset to 1 when a roll finishes, so
	/// a change lasts only for the current roll.
	/// </summary>
	public float modifierRollFactor { get; set; }

	/// <summary>
	/// Maps each MapDir to a unit world vector, with North on +z and East on +x; Roll indexes it
	/// with the requested direction.
	/// </summary>
	[NonSerialized] public static Dictionary<MapDir, Vector3> DirectionTable = new Dictionary<MapDir, Vector3> {
		{ MapDir.None,  Vector3.zero },
		{ MapDir.North, Vector3.forward },
		{ MapDir.South, -Vector3.forward },
		{ MapDir.West,  -Vector3.right },
		{ MapDir.East,  Vector3.right },
	};
	/// <summary>
	/// Unit grid offsets to directions, with grid y on world z as in DirectionTable; there is no
	/// entry for (0,0) or for diagonals.
	/// </summary>
	[NonSerialized] public static Dictionary<IntVec2, MapDir> VecToMapDirTable = new Dictionary<IntVec2, MapDir> {
		{ new IntVec2(1, 0), MapDir.East },
		{ new IntVec2(0, 1), MapDir.North },
		{ new IntVec2(-1, 0), MapDir.West },
		{ new IntVec2(0, -1), MapDir.South },
	};
	public Vector3 moveDir { get; protected set; }
	public MapDir moveDirAlt { get; protected set; }

	/// <summary>
	/// Base seconds per roll before scaling, e.g. 0.25 * 0.75 = 0.1875 s for FastMover when the
	/// other factors are 1.
	/// </summary>
	float rollDuration = 0.25f;

	AnimationCurve jumpCurve;
	AnimationCurve linearCurveY;
	AnimationCurve scaleCurveY;
	Map map;

	public EventHandler eventHandler { get; set; }

	public bool IsFalling {
		get { return state == CubeState.Falling; }
	}

	public bool IsRolling {
		get { return state == CubeState.Rolling; }
	}

	public bool IsIdle {
		get { return state == CubeState.Idle; }
	}

	public bool IsDead {
		get { return state == CubeState.Dead; }
	}

	public bool IsFallingOrDead {
		get { return IsFalling || IsDead; }
	}

	public void Init(Map map,
	                 CubeSpec spec)
	{
		this.map = map;
		this.hp = 1;
		this.maxHp = 1;
		this.rollFactor = 1;
		this.modifierRollFactor = 1;

		// Stores a new CubeSpec built from the argument rather than the caller's object.
		this.spec = new CubeSpec(spec);

		// Quantum cubes start with two hit points; the ripple shows the shield, Hurt hides it, and
		// Update restores it after 5 s.
		if (this.spec.skill == CubeSkill.Quantum) {
			this.hp = 2;
			this.maxHp = 2;
			this.quantumRipple = Instantiate(Singleton<ResKeeper>.Inst.QuantumRippleParticle);
			this.quantumRipple.transform.SetParent(this.map.transform, false);
			this.quantumRipple.transform.position = this.transform.position;
		}

		jumpCurve = new AnimationCurve();
		jumpCurve.AddKey(new Keyframe(0, 0));
		jumpCurve.AddKey(new Keyframe(0.5f, 0.5f));
		jumpCurve.AddKey(new Keyframe(1, 0));

		// a is half the cube's edge (its resting centre height), and b = sqrt(0.5) ≈ 0.707 is the
		// centre height while the cube balances on an edge halfway through a roll.
		float a = 0.5f;
		float b = Mathf.Sqrt(a * a * 2);

		linearCurveY = new AnimationCurve();
		linearCurveY.AddKey(new Keyframe(0, a));
		linearCurveY.AddKey(new Keyframe(0.5f, b));
		linearCurveY.AddKey(new Keyframe(1, a));

		scaleCurveY = new AnimationCurve();
		scaleCurveY.AddKey(new Keyframe(0, 1));
		scaleCurveY.AddKey(new Keyframe(0.5f, 1.05f));
		scaleCurveY.AddKey(new Keyframe(1, 1));

		deathParticle = Instantiate<GameObject>(Singleton<ResKeeper>.Inst.CubeDeathParticle).GetComponent<ParticleSystem>();
		waterParticle = Instantiate<GameObject>(Singleton<ResKeeper>.Inst.WaterParticle).GetComponent<ParticleSystem>();
		hitParticle = Instantiate<GameObject>(Singleton<ResKeeper>.Inst.CubeHitParticle).GetComponent<ParticleSystem>();
		grassParticle = Instantiate<GameObject>(Singleton<ResKeeper>.Inst.GrassParticle).GetComponent<ParticleSystem>();
		// Parented to the map, not the cube, so Die's zero scale does not shrink them; DestroySelf
		// removes them explicitly.
		deathParticle.transform.SetParent(map.transform);
		waterParticle.transform.SetParent(map.transform);
		hitParticle.transform.SetParent(map.transform);
		grassParticle.transform.SetParent(map.transform);

		grassParticle.Play();

		anchor = transform.FindChild("anchor");
		if(anchor != null) {
			// Loops forever: anchor's Y scale goes to 1.1 and back over 0.5 s in total. This runs
			// only when the model has a child named anchor.
			Utils.Make(DOTween.Sequence(),
				anchor.DOScaleY(1.1f, 0.25f),
				anchor.DOScaleY(1, 0.25f)
			).SetLoops(-1).SetEase(Ease.Linear);
		}

		// The view is the mesh that Roll rotates, found either directly or under anchor; Roll
		// reads view.rotation.
		view = transform.FindChild("default");
		if(view == null) {
			view = transform.FindChild("anchor/default");
		}
		cubeRenderer = GetComponentInChildren<MeshRenderer>();
		// Saved so that SetNotHurting can restore it after the hit flash.
		defaultMaterial = cubeRenderer.material;
	}

	/// <summary>
	/// A MovementEffects coroutine in which yield return 0 waits one frame. Progress is t = elapsed
	/// / (duration * rollFactor * smoothedModifier), clamped to 1. For example, with a 0.25 s
	/// duration and factors of 1, after 0.1 s t = 0.4, the view is tipped 36 degrees and the body
	/// sits 0.4 units along moveDir.
	/// </summary>
	IEnumerator<float> Roll(MapDir dir)
	{
		// Returns before OnMoveBegin, so a None move fires no events and leaves the state
		// unchanged.
		if (dir == MapDir.None) {
			yield break;
		}

		OnMoveBegin();

		Vector3 fromPos = transform.position;

		moveDirAlt = dir;
		moveDir = DirectionTable[dir];
		state = CubeState.Rolling;
		float duration = rollDuration;
		float time = 0;
		float maxAngle = 90f;

		Vector3 refPos = transform.position;
		Quaternion refRot = view.rotation;

		// Recomputed at the start of every roll from the controller's three factors; the FastMover
		// skill, as reported by the controller, cuts the roll time to 75%.
		this.rollFactor = Singleton<CubeController>.Inst.cubeRollFactor * Singleton<CubeController>.Inst.stageRollFactor * Singleton<CubeController>.Inst.timeRollFactor;
		if (Singleton<CubeController>.Inst.HasMemberSkill(CubeSkill.FastMover)) {
			this.rollFactor = this.rollFactor * 0.75f;
		}

		// This is the horizontal axis the cube tips over; for North, Cross(forward, up) gives -x.
		Vector3 perpDir = Vector3.Cross(moveDir, Vector3.up);

		float smoothedModifier = 1;

		while(true) {
			time += Time.deltaTime;
			// Moves 40% of the remaining gap toward modifierRollFactor on each frame, so a change
			// eases in over a few frames instead of jumping.
			smoothedModifier = Mathf.Lerp(smoothedModifier, this.modifierRollFactor, 0.4f);
			// Mathf.Min returns exactly 1 once time runs out, so the equality test below reliably
			// ends the loop.
			float t = Mathf.Min(time / (duration * this.rollFactor * smoothedModifier), 1);

			float angle = Mathf.LerpAngle(0, maxAngle, t);
			view.rotation = Quaternion.AngleAxis(-angle, perpDir) * refRot;

			transform.position = refPos + Mathf.Lerp(0, 1, t) * moveDir;
			transform.SetY(linearCurveY.Evaluate(t));

			if (t == 1) {
				break;
			}
			yield return 0;
		}

		// Order matters: OnMoveEnd fires while the state is still Rolling, and only then does the
		// cube go Idle, fire OnIdle and react to its new tile.
		modifierRollFactor = 1;
		moveDirAlt = MapDir.None;

		this.OnMoveEnd(fromPos);
		state = CubeState.Idle;
		this.OnIdle();
		ReactToCurrentTile();
	}

	/// <summary>
	/// Holds the handle of the most recent Move, so DestroySelf can kill that roll.
	/// </summary>
	IEnumerator<float> coroRoll;

	public void Move(MapDir dir)
	{
		coroRoll = Timing.RunCoroutine(Roll(dir));
	}

	/// <summary>
	/// The re-entry guard makes repeated calls harmless. The cube sinks to y = -1, settles at -0.5,
	/// and is handed to the map as a corpse. Its collider and component are disabled, which ends
	/// trigger events and Update without destroying the object.
	/// </summary>
	void Fall()
	{
		if (IsFalling) {
			return;
		}

		Singleton<GameEventManager>.Inst.Dispatch(GE.StartingFalling, new Hashtable { { "obj", this }, { "p", this.transform.position.RoundToInt() } });
		this.state = CubeState.Falling;

		grassParticle.Stop();
		Utils.Make(DOTween.Sequence(),
			this.transform.DOMoveY(-1, 0.4f).SetEase(Ease.Linear),
			this.transform.DOMoveY(-0.5f, 0.4f).SetEase(Ease.Linear)
		);

		map.AddFloatingCorpse(this.transform);

		OnDeath();

		var box = GetComponent<BoxCollider>();
		box.enabled = false;
		enabled = false;
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so the cube picks 1 to 2 crystals, or 1
	/// to 5 with GoldCollector.
	/// </summary>
	public void PickFlower(IntVec2 coords)
	{
		// pick a flower
		int crystalCount = UnityEngine.Random.Range(1, 3);
		if (skill == CubeSkill.GoldCollector) {
			crystalCount = UnityEngine.Random.Range(1, 6);
		}
		map.PickFlower(coords, crystalCount);
		Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.CubePickupClip, 1);
	}

	/// <summary>
	/// Called at the end of each roll and on every idle frame, so a tile's effect repeats as long
	/// as the cube stays on it and the tile is unchanged.
	/// </summary>
	public void ReactToCurrentTile()
	{
		IntVec2 coords = transform.position.RoundToInt();
		MapExt.Cell cell = map[coords];

		// Scans the 3x3 block of cells around the cube, its own cell included.
		if (skill == CubeSkill.LargePickupRadius) {
			for(int i = -1; i < 2; ++i) {
				for(int j = -1; j < 2; ++j) {
					IntVec2 o = coords + new IntVec2(i, j);
					if (map[o].tileType == TileType.FLOWER) {
						PickFlower(o);
					}
				}
			}
		}

		if(cell.tileType == TileType.FLOWER) {
			PickFlower(coords);
		}

		// The hollow check comes first, so it outranks the tile type; debugDoNotFall keeps the
		// splash and sound but skips Fall.
		if(map.IsHollowAt(coords)) {
			waterParticle.transform.position = this.transform.position;
			waterParticle.Play();
			Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.WaterClip, 1);
			if (Global.debugDoNotFall == false) {
				Fall();
			}
		} else if (cell.tileType == TileType.UNSTABLE_FLOOR) {
			map.FallUnstableFloor(coords);
		} else if (cell.tileType == TileType.CHEST) {
			OnGiftPickup(coords);
		} else if (cell.tileType == TileType.NAIL_BOARD) {
			Hurt(1); // by nail
		}
	}

	void Update()
	{
		if (state == CubeState.Idle) {
			ReactToCurrentTile();
		} else if (state == CubeState.Rolling) {
			grassParticle.transform.position = transform.position;
		}

		if (skill == CubeSkill.Shooter) {
			shooterTimer += Time.deltaTime;
			// Subtracting 1 keeps the leftover time. While no leader exists the timer keeps
			// growing; after 3.5 s without a leader, one arrow fires on each of the next three
			// frames.
			if (shooterTimer > 1) {
				if (Singleton<CubeController>.Inst.leaderCube != null) {
					Vector3 dir = Utils.RandomPlanarDir(Vector3.forward, -90, 90);
					GameObject obj = Utils.MakeResObj<GameObject>("Floors/castle_arrow");
					obj.transform.SetParent(map.transform);
					obj.AddComponent<BulletStraight>().Init(transform.position.withY(0.5f), dir, 8, 4, "PlayerBullet");

					shooterTimer -= 1;
				}
			}
		}
		// Once 5 s have passed since a surviving hit, the shield returns: hp resets to 2 and the
		// ripple shows again.
		if (inQuantumState) {
			quantumTimer += Time.deltaTime;
			if (quantumTimer > 5) {
				quantumRipple.SetActive(true);
				quantumTimer = 0;
				inQuantumState = false;
				hp = 2;
			}
		}
		if (quantumRipple != null) {
			quantumRipple.transform.position = transform.position.withY(0.1f);
		}
	}

	float shooterTimer = 0;

	/// <summary>
	/// OnHurt fires before the damage is applied, even for a killing blow, and hp is clamped at 0.
	/// A Quantum cube hit twice within 5 s goes 2, 1, dead.
	/// </summary>
	public void Hurt(int damage, bool animate = true)
	{
		if (state == CubeState.Dead) {
			return;
		}

		OnHurt();
		hp = Mathf.Max(0, hp - damage);
		if (hp <= 0) {
			Die();
		} else {
			if (skill == CubeSkill.Quantum) {
				inQuantumState = true;
				quantumRipple.SetActive(false);
			}

			if (isHurting == false) {
				SetHurting(0.05f);
				hitParticle.transform.position = transform.position.withY(0.411f);
				hitParticle.Play();
			}
		}
	}

	void SetHurting(float duration)
	{
		isHurting = true;
		cubeRenderer.material = Singleton<ResKeeper>.Inst.CubeHitMaterial;
		// Invoke looks the method up by name, so renaming SetNotHurting would silently stop the
		// material from being restored.
		Invoke("SetNotHurting", duration);
	}

	void SetNotHurting()
	{
		isHurting = false;
		cubeRenderer.material = defaultMaterial;
	}

	/// <summary>
	/// With debugInvincible set, this returns at once and a cube at 0 hp stays alive. Setting the
	/// Dead state first makes later Hurt and trigger calls return early. OnDeath fires before
	/// destruction, so listeners still reach the cube.
	/// </summary>
	public void Die()
	{
		if (Global.debugInvincible) {
			return;
		}

		// spec.resId must be a key in the clip table.
		AudioClip deathClip = Singleton<ResKeeper>.Inst.CubeAudioClipTable[spec.resId];
		Singleton<AudioManager>.Inst.Play(deathClip, 1);

		state = CubeState.Dead;
		grassParticle.Stop();
		deathParticle.transform.position = transform.position.withY(0.411f);
		deathParticle.Play();
		transform.localScale = Vector3.zero;

		this.OnDeath();
		DestroySelf();
	}

	void DestroySelf()
	{
		Timing.KillCoroutines(coroRoll);

		// The death particle is left to finish and remove itself; the other particles are
		// destroyed at once.
		deathParticle.gameObject.AddComponent<ParticleAutoDestruct>();
		Destroy(grassParticle.gameObject);
		Destroy(waterParticle.gameObject);
		Destroy(hitParticle.gameObject);
		if (quantumRipple) Destroy(quantumRipple);
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Defaults to false. Until it is set, enemy contacts kill the enemy without hurting the cube;
	/// enemy bullets ignore this flag, and BunnyKing kills the cube only when it is set.
	/// </summary>
	public bool allowEnemyCollisionDamage { get; set; }

	/// <summary>
	/// Only the first matching component in this chain is handled. An enemy's HitOnce flag stops a
	/// second contact from damaging or killing it again.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (state == CubeState.Dead) {
			return;
		}

		OnAnyTriggerEnter(other);

		if (other.GetComponent<Bee>() != null) {
			Bee bee = other.GetComponent<Bee>();

			// A BeeStomper kills the bee whatever its HitOnce state, without taking damage.
			if (skill == CubeSkill.BeeStomper) {
				bee.HitOnce = true;
				bee.Die();
			} else {
				if (bee.HitOnce == false) {
					if (allowEnemyCollisionDamage) {
						Hurt(1);
					}
					bee.HitOnce = true;
					bee.Die();
				}
			}
		} else if (other.GetComponent<Scorpion>() != null) {
			Scorpion scorpion = other.GetComponent<Scorpion>();
			if (scorpion.HitOnce == false) {
				if (allowEnemyCollisionDamage) {
					Hurt(1);
				}
				scorpion.HitOnce = true;
				scorpion.Die();
			}
		} else if (other.GetComponent<Snake>() != null) {
			Snake snake = other.GetComponent<Snake>();
			if (snake.HitOnce == false) {
				if (allowEnemyCollisionDamage) {
					Hurt(1);
				}
				snake.HitOnce = true;
				snake.Die();
			}
		} else if (other.GetComponent<Frog>() != null) {
			Frog frog = other.GetComponent<Frog>();
			// Harmless frogs survive; with FrogToGold, every contact grants 1 to 2 coins.
			if (frog.IsHarmless) {
				if (skill == CubeSkill.FrogToGold) {
					this.map.GetCoins(UnityEngine.Random.Range(1, 3), this.transform.position.withY(1.5f));
				}
			} else {
				if (frog.HitOnce == false) {
					if (allowEnemyCollisionDamage) {
						Hurt(1);
					}
					frog.HitOnce = true;
					frog.Die();
				}
			}
		} else if (other.GetComponent<ShooterFlower>() != null) {
			if (skill == CubeSkill.Herbivore) {
				ShooterFlower shooter = other.GetComponent<ShooterFlower>();
				shooter.HitOnce = true;
				shooter.Die();
				this.map.GetCoins(UnityEngine.Random.Range(1, 3), this.transform.position);
			} else {
				ShooterFlower shooter = other.GetComponent<ShooterFlower>();
				if (shooter.HitOnce == false) {
					if (allowEnemyCollisionDamage) {
						Hurt(1);
					}
					shooter.HitOnce = true;
					shooter.Die();
				}
			}
		} else if (other.GetComponent<BulletStraight>() != null) {
			// A bounced bullet is reflected off whatever its forward raycast hits and moved to the
			// PlayerBullet layer, so later contacts fail this layer check. If the raycast misses,
			// the bullet passes without harm.
			if (other.gameObject.layer == LayerMask.NameToLayer("EnemyBullet")) {
				if (skill == CubeSkill.BulletBouncer) {
					var bullet = other.GetComponent<BulletStraight>();

					RaycastHit hitInfo = new RaycastHit();
					if (Physics.Raycast(bullet.transform.position, bullet.transform.up, out hitInfo) == true) {
						Vector3 newDir = Vector3.Reflect(bullet.transform.up, hitInfo.normal);
						bullet.MoveInDir(newDir);
						bullet.gameObject.layer = LayerMask.NameToLayer("PlayerBullet");
					}
				} else {
					Hurt(1);
				}
			}
		} else if (other.GetComponent<BunnyKing>() != null) {
			if (allowEnemyCollisionDamage) {
				Die();
			}
		} else if (other.GetComponent<Key>() != null) {
			Debug.Log("key picking: " + other.transform.position.RoundToInt());
			map.PickKey(other.transform.position.RoundToInt());
		} else if (other.GetComponent<Booster>() != null) {
			Singleton<CubeController>.Inst.OnBoosterPickup(this, other.GetComponent<Booster>());
		}
	}

	void OnIdle()
	{
		if (eventHandler != null) {
			if (eventHandler.OnIdle != null) {
				eventHandler.OnIdle(this);
			}
		}
	}

	void OnMoveBegin()
	{
		if (eventHandler != null) {
			if (eventHandler.OnMoveBegin != null) {
				eventHandler.OnMoveBegin(this);
			}
		}
	}

	void OnMoveEnd(Vector3 from)
	{
		if (eventHandler != null) {
			if (eventHandler.OnMoveEnd != null) {
				eventHandler.OnMoveEnd(this, from);
			}
		}
	}

	void OnDeath()
	{
		if (eventHandler != null) {
			if (eventHandler.OnDeath != null) {
				eventHandler.OnDeath(this);
			}
		}
	}

	void OnHurt()
	{
		if (eventHandler != null) {
			if (eventHandler.OnHurt != null) {
				eventHandler.OnHurt(this);
			}
		}
	}

	void OnAnyTriggerEnter(Collider other)
	{
		if (eventHandler != null) {
			if (eventHandler.OnAnyTriggerEnter != null) {
				eventHandler.OnAnyTriggerEnter(this, other);
			}
		}
	}

	void OnGiftPickup(IntVec2 p)
	{
		if (eventHandler != null) {
			if (eventHandler.OnGiftPickup != null) {
				eventHandler.OnGiftPickup(this, p);
			}
		}
	}

	/// <summary>
	/// Idle allows tile reactions in Update. Rolling means a Roll coroutine is moving the cube.
	/// Falling and Dead are terminal.
	/// </summary>
	public enum CubeState {
		Idle,
		Rolling,
		Falling,
		Dead
	}

    // Quantum state
    bool inQuantumState = false;
    float quantumTimer = 0;

    /// <summary>
    /// Null unless the skill is Quantum; Update and DestroySelf check it before use.
    /// </summary>
    GameObject quantumRipple;
}
