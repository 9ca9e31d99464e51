/*
 * Moves the player's leader cube and the chain of follower cubes behind it, and handles the
 * leader's pickups, skills and death. Button callbacks set flags. Update turns those flags into a
 * move direction each frame, steps the leader once it is idle, then rebuilds the follower chain
 * and pulls each follower into the tile just left by the cube ahead of it. Init must run first,
 * because it creates the shared leader and follower event handlers that SetCubeAsLeader and
 * AddToFriendQueue assign. The cube callbacks and Update share the friends list, the step counter,
 * the booster skill and the time-warp flag.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using DG.Tweening;

//플레이어와 일행을 제어
public class CubeController: Singleton<CubeController> {
    //레퍼런스
    private Map map;

    //팔로워들 (또는 군중들)
    private List<Cube> friends = new List<Cube>();

    //리더 큐브
    private Cube leader;

    /// <summary>
    /// One handler instance is shared by whichever cube currently leads. It is created in Init
    /// before SetCubeAsLeader so that the first leader receives it.
    /// </summary>
    public Cube.EventHandler leaderEventHandler;
    /// <summary>
    /// Shared by every follower added through AddToFriendQueue.
    /// </summary>
    public Cube.EventHandler friendEventHandler;

    public float stageRollFactor = 1.0f;
    /// <summary>
    /// Recomputed in every Update as 1 minus 0.09 per follower, floored at 0.5. Five followers give
    /// 0.55, and six or more give 0.5.
    /// </summary>
    public float cubeRollFactor = 1.0f;
    /// <summary>
    /// Stays at 1 except while ActivateTimeWarp eases it down to 0.65 and back.
    /// </summary>
    public float timeRollFactor = 1.0f;

    /// <summary>
    /// Four cardinal offsets that LookForNewFriends probes around the leader to recruit cubes.
    /// </summary>
    private static Vector3[] LookDirs = new Vector3[] {
        Cube.DirectionTable[MapDir.North],
        Cube.DirectionTable[MapDir.South],
        Cube.DirectionTable[MapDir.West],
        Cube.DirectionTable[MapDir.East]
    };

    public Cube leaderCube { get { return leader; } }

    private Booster booster;
    private CubeSkill boosterSkill;

    /// <summary>
    /// Counts leader moves. Even values play the footstep sound, and it paces FistShooter shots.
    /// </summary>
    private int step;

    /// <summary>
    /// Set for the whole time-warp coroutine, so a second TimeWarp death during it starts nothing.
    /// </summary>
    private bool timeWarpActive;

    private bool controlStarted = false;
    public bool isControlStarted { get { return controlStarted; } }

    /// <summary>
    /// Direction Update will try to move the leader in; None means stand still.
    /// </summary>
    private MapDir joystickMoveDir;
    private bool leftPressed;
    private bool rightPressed;
    /// <summary>
    /// False from a side-button press until Update executes a move. A tap shorter than a roll still
    /// gives one sideways step, because joystickMoveDir keeps West or East until the idle branch
    /// sets this back to true; after that, movement reverts to North.
    /// </summary>
    private bool nextTouchExecuted = true;

    public void Init(Map map, Cube playerCube) {
        this.map = map;

        leaderEventHandler = new Cube.EventHandler();
        leaderEventHandler.OnMoveEnd = OnLeaderMoveEnd;
        leaderEventHandler.OnGiftPickup = OnLeaderGiftPickup;
        leaderEventHandler.OnDeath = OnLeaderDeath;

        SetCubeAsLeader(playerCube);

        leader.transform.position = Global.startPos.ToVector3(0.5f);

        friendEventHandler = new Cube.EventHandler();
        friendEventHandler.OnMoveEnd = OnFriendMoveEnd;
        friendEventHandler.OnDeath = OnFriendDeath;

        Singleton<GameCamera>.Inst.FocusOnPlayer();

        // The Twins skill is consumed here: a second cube spawns two units east of the start,
        // turned 180 degrees. It gets no skill, so it never spawns another twin, and it is not
        // added to friends here.
        if (leader.skill == CubeSkill.Twins) {
            leader.spec.skill = CubeSkill.None;
            GameObject twin = Utils.MakeResObj<GameObject>("Cubes/gou02");
            twin.transform.SetParent(map.transform);
            twin.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
            twin.transform.position = Utils.withY(Global.startPos.ToVector3(0), 0.5f) + new Vector3(2, 0);
            twin.GetComponent<Cube>().Init(map, new CubeSpec("gou01", "Twins", string.Empty, CubeSkill.None));
        }
    }

    /// <summary>
    /// Used both for the first leader and when a follower is promoted. It marks the cube as the
    /// player, enables enemy contact damage and routes its events to the leader callbacks.
    /// </summary>
    public void SetCubeAsLeader(Cube cube) {
        leader = cube;
        leader.isPlayer = true;
        leader.allowEnemyCollisionDamage = true;
        leader.eventHandler = leaderEventHandler;
    }

    private void OnLeaderMoveEnd(Cube self, Vector3 fromPos) {
        IntVec2 tileCoords = leader.transform.position.RoundToInt();
        map.ShowMapAt(tileCoords);

        if (step % 2 == 0) Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.CubeStepClip, 1f);

        // A score event fires when the y component of the tile coordinates rose by at least one
        // over the tile the move started from.
        var height = tileCoords.y - fromPos.RoundToInt().y;
        if (height >= 1) {
            Singleton<GameEventManager>.Inst.Dispatch(GE.AddScore);
        }

        LookForNewFriends();

        // With no followers, the leader plants a tree on the tile it left. With followers,
        // OnFriendMoveEnd plants behind the last one instead.
        if (self.skill == CubeSkill.PlantTrees && friends.Count == 0) {
            map.PlantTree(fromPos.RoundToInt());
        }

        if (self.skill == CubeSkill.NailStomper && map[tileCoords].tileType == TileType.NAIL_BOARD) {
            map.CrushNail(tileCoords);
        }

        step++;
        if (HasMemberSkill(CubeSkill.FistShooter)) {
            int skillCount = CountMemberSkill(CubeSkill.FistShooter);
            skillCount = Mathf.Clamp(skillCount, 1, 4);
            // More FistShooter members mean fewer steps between shots: one member fires every 4th
            // step, two every 3rd, three every 2nd, four or more every step. step has already been
            // advanced here, so with one member the first shot comes on the fourth move.
            if (step % (5 - skillCount) == 0) {
                GameObject straightBullet = Utils.MakeResObj<GameObject>("Floors/bullet_fist");
                BulletStraight bulletStraight = straightBullet.AddComponent<BulletStraight>();
                // The shot starts at the leader's position at height 0.5 and flies along
                // Vector3.forward on the PlayerBullet layer.
                bulletStraight.Init(position: self.transform.position.withY(0.5f), direction: Vector3.forward, speed: 8, duration: 6, layerName: "PlayerBullet");
            }
        }
    }

    /// <summary>
    /// Only one booster is held at a time: the previous one is force-expired before the new one is
    /// stored. Its skill is copied into boosterSkill, which MoveLeaderCube checks alongside the
    /// leader's own skill for TreeStomper and BridgeBuilder.
    /// </summary>
    public void OnBoosterPickup(Cube self, Booster newBooster) {
        if (booster) booster.ForceExpire();

        booster = newBooster;
        booster.transform.SetParent(map.transform);
        booster.OnBoosterExpired += OnBoosterExpired;
        booster.FollowLeaderAsStatus(self);
        map.PickBooster(self.transform.position.RoundToInt());

        boosterSkill = newBooster.boosterSkill;
    }

    private void OnBoosterExpired() {
        booster = null;
        boosterSkill = CubeSkill.None;
    }

    /// <summary>
    /// With a key, the chest opens with 25 to 49 coins (the integer Random.Range upper bound is
    /// exclusive) and one key is spent. Without a key, a NeedKey marker is attached one unit above
    /// the chest at that tile and nothing is spent.
    /// </summary>
    private void OnLeaderGiftPickup(Cube self, IntVec2 tileCoords) {
        var coin = UnityEngine.Random.Range(25, 50);

        if (Singleton<GameManager>.Inst.session.keyCount > 0) {
            map.OpenChest(coin, tileCoords);

            Singleton<GameManager>.Inst.session.keyCount--;
        } else {
            GameObject[] found = MapUtils.Get(tileCoords.ToVector3(0));
            Chest chest = MapUtils.GetObj<Chest>(found);
            var needKey = Utils.MakeResObj<GameObject>("NeedKey");
            needKey.transform.SetParent(chest.transform, false);
            needKey.transform.localPosition = Vector3.up;
        }
    }

    private void OnLeaderDeath(Cube self) {
        // A death while falling leaves the input state alone; any other death stops movement until
        // the next button press.
        if (!self.IsFalling) {
            ClearMove();
        }

        if (self.skill == CubeSkill.TimeWarp && !timeWarpActive) {
            Timing.RunCoroutine(ActivateTimeWarp(self));
        }

        if (self.skill == CubeSkill.DyingScream && !self.IsFalling) {
            AnimLib.CreateCubicWave(null, self.transform.position.withY(0));
            DyingScream();
        }

        // The resource id and the next spawn tile are taken from the dead cube before promotion,
        // and the delayed delegate captures them. If a follower exists it becomes leader and play
        // continues; otherwise the session ends one second later.
        string cubeResId = self.spec.resId;
        IntVec2 nextSpawn = FindNextSpawnPosition(self.transform.position.RoundToInt());
        //1초 후에 게임오버 처리
        if (!SetNextCubeAsPlayer()) {
            Singleton<FuncRunner>.Inst.Run(1.0f,
                delegate {
                    Singleton<GameManager>.Inst.EndGameSession(cubeResId, nextSpawn, forceDirectExit: false);
                });
        }
    }

    private void OnFriendMoveEnd(Cube self, Vector3 fromPos) {
        // Only the last cube in the chain plants, so a tree never lands on a tile another follower
        // is about to enter.
        if (self.skill == CubeSkill.PlantTrees && friends.IndexOf(self) == friends.Count - 1) {
            map.PlantTree(fromPos.RoundToInt());
        }
    }

    private void OnFriendDeath(Cube self) {
        if (self.skill == CubeSkill.TimeWarp && !timeWarpActive) {
            Timing.RunCoroutine(ActivateTimeWarp(self));
        }

        if (self.skill == CubeSkill.DyingScream && !self.IsFalling) {
            AnimLib.CreateCubicWave(null, self.transform.position.withY(0));
            DyingScream();
        }

        friends.Remove(self);
        DispatchFriendCountChanged();
    }

    /// <summary>
    /// Scans rows 1 to 29 ahead, trying x offsets -1, 0, 1 in that order, and returns the first
    /// FLOOR tile. From (5,10), a floor at (4,11) wins over (5,11). If nothing is found, it falls
    /// back to the tile directly ahead.
    /// </summary>
    private IntVec2 FindNextSpawnPosition(IntVec2 p) {
        for (int r = 1; r < 30; r++) {
            for (int x = -1; x <= 1; x++) {
                var coords = p + new IntVec2(x, r);
                if (map[coords].tileType == TileType.FLOOR) {
                    return coords;
                }
            }
        }

        return p + new IntVec2(0, 1);
    }

    /// <summary>
    /// Eases in over 0.25 s in 0.02 s ticks (about 13 ticks) to time scale 0.65, camera size 6.5
    /// and roll factor 0.65. It then holds for 2.5 s and eases back over another 0.25 s.
    /// </summary>
    private IEnumerator<float> ActivateTimeWarp(Cube self) {
        if (timeWarpActive) yield break;

        timeWarpActive = true;

        const float transitionTime = 0.25f;
        const float duration = 2.5f;
        Singleton<EffectRunner>.Inst.RunShockwaveEffect(self.transform.position, duration);

        // Saved so the ease-out returns to whatever the values were before, not to fixed defaults.
        float refTimeScale = Time.timeScale;
        float refOrthoSize = Camera.main.orthographicSize;

        float i = 0;
        while (i < transitionTime) {
            Time.timeScale = Mathf.Lerp(refTimeScale, 0.65f, i / transitionTime);
            Camera.main.orthographicSize = Mathf.Lerp(refOrthoSize, 6.5f, i / transitionTime);
            timeRollFactor = Mathf.Lerp(1.0f, 0.65f, i / transitionTime);
            yield return Timing.WaitForSeconds(0.020f);
            i += 0.020f;
        }

        yield return Timing.WaitForSeconds(duration);

        i = 0;
        while (i < transitionTime) {
            // Each tick lerps from the current value toward the saved one with a growing fraction,
            // closing a larger share of the remaining gap each time.
            Time.timeScale = Mathf.Lerp(Time.timeScale, refTimeScale, i / transitionTime);
            Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, refOrthoSize, i / transitionTime);
            timeRollFactor = Mathf.Lerp(0.65f, 1.0f, i / transitionTime);
            yield return Timing.WaitForSeconds(0.020f);
            i += 0.020f;
        }

        // The lerp fraction stays below 1 inside the loop, so the roll factor is set to exactly 1
        // here.
        timeRollFactor = 1.0f;
        timeWarpActive = false;
    }

    /// <summary>
    /// Calls Die on every Frog, Bee, Scorpion, Snake and ShooterFlower in the scene. It destroys
    /// every BulletStraight, including the player's fist shots, and every BunnyKing object
    /// outright.
    /// </summary>
    public void DyingScream() {
        Frog[] frogs = FindObjectsOfType<Frog>();
        foreach (Frog frog in frogs) {
            frog.Die();
        }

        Bee[] bees = FindObjectsOfType<Bee>();
        foreach (Bee bee in bees) {
            bee.Die();
        }

        Scorpion[] scorpions = FindObjectsOfType<Scorpion>();
        foreach (Scorpion scorpion in scorpions) {
            scorpion.Die();
        }

        Snake[] snakes = FindObjectsOfType<Snake>();
        foreach (Snake snake in snakes) {
            snake.Die();
        }

        ShooterFlower[] flowers = FindObjectsOfType<ShooterFlower>();
        foreach (ShooterFlower flower in flowers) {
            flower.Die();
        }

        BulletStraight[] bullets = FindObjectsOfType<BulletStraight>();
        foreach (BulletStraight bullet in bullets) {
            Destroy(bullet.gameObject);
        }

        BunnyKing[] bunnykings = FindObjectsOfType<BunnyKing>();
        foreach (BunnyKing bunnyking in bunnykings) {
            Destroy(bunnyking.gameObject);
        }
    }

    /// <summary>
    /// Drops up to 50 coins from 8 units above the leader, within ±4 horizontally, each falling at
    /// 3 units/s and spinning. Coins are spaced by random 0 to 0.2 s waits, and the loop stops
    /// early if the leader is gone.
    /// </summary>
    private IEnumerator RainCoins() {
        for (int i = 0; i < 50; i++) {
            if (leader == null) break;

            Action work = delegate {
                var basePos = leader.transform.position;
                GameObject coinObj = Utils.MakeResObj<GameObject>("Floors/gold_coin");
                Rigidbody coinRb = coinObj.GetComponent<Rigidbody>();
                coinRb.name = "gcoin" + UnityEngine.Random.Range(0, 999999);
                coinRb.position = basePos + new Vector3(UnityEngine.Random.Range(-4f, 4f), 8, UnityEngine.Random.Range(-4f, 4f));
                coinRb.rotation = Quaternion.Euler(0, UnityEngine.Random.value * 360, 0);
                coinRb.velocity = new Vector3(0, -3, 0);
                Vector3 torque = new Vector3(0, UnityEngine.Random.Range(0.5f, 1.0f) * Utils.RandomSign(), 0) * 800;
                coinRb.AddTorque(torque, ForceMode.Acceleration);
                Singleton<FuncRunner>.Inst.Run(1.5f,
                    delegate {
                        // The coin may already be destroyed by the time the 1.5 s delay runs.
                        if (coinRb) {
                            coinRb.detectCollisions = false;
                            coinRb.isKinematic = true;
                        }
                    });

            };

            work();

            yield return new WaitForSeconds(UnityEngine.Random.Range(0, 0.2f));
        }
    }

    /// <summary>
    /// Checks followers first and then the leader, so the leader must be set.
    /// </summary>
    public bool HasMemberSkill(CubeSkill skill) {
        for (int i = 0; i < friends.Count; i++) {
            if (friends[i].skill == skill) return true;
        }
        return leader.skill == skill;
    }

    public int CountMemberSkill(CubeSkill skill) {
        int count = 0;
        for (int i = 0; i < friends.Count; i++) {
            if (friends[i].skill == skill) count++;
        }
        if (leader.skill == skill) count++;
        return count;
    }

    /// <summary>
    /// friends[0] is the follower first reached from the leader in the last chain rebuild, so it
    /// takes over the front.
    /// </summary>
    private bool SetNextCubeAsPlayer() {
        if (friends.Count > 0) {
            Cube nextCube = friends[0];
            friends.RemoveAt(0);
            DispatchFriendCountChanged();

            SetCubeAsLeader(nextCube);
            return true;
        }

        return false;
    }

    private void LookForNewFriends() {
        for (int i = 0; i < LookDirs.Length; i++) {
            // Probes the point 1.1 units away in each of the four directions. It skips cubes
            // already in the chain and falling or dead ones.
            var newFriend = MapUtils.GetObj<Cube>(leader.transform.position + LookDirs[i] * 1.1f);
            if (newFriend != null && !friends.Contains(newFriend) && !newFriend.IsFallingOrDead) {
                AddToFriendQueue(newFriend);

                //말풍선을 삭제
                TextBubble bubble = newFriend.GetComponentInChildren<TextBubble>();
                if (bubble && bubble.gameObject) Destroy(bubble.gameObject);
            }
        }
    }

    /// <summary>
    /// New members join at the end of the list. Update's sort later reorders them by chain
    /// position.
    /// </summary>
    private void AddToFriendQueue(Cube cube) {
        cube.isPlayer = false;
        cube.eventHandler = friendEventHandler;
        cube.allowEnemyCollisionDamage = true;

        friends.Add(cube);

        //--- sounds ---
        AudioClip audioClip = Singleton<ResKeeper>.Inst.CubeAudioClipTable[cube.spec.resId];
        Singleton<AudioManager>.Inst.Play(audioClip, pitch: UnityEngine.Random.Range(0.95f, 1.05f));

        DispatchFriendCountChanged();
    }

    private void DispatchFriendCountChanged() {
        var data = new Hashtable();
        data.Add("count", friends.Count);
        Singleton<GameEventManager>.Inst.Dispatch(GE.FriendCountChanged, data);
    }

    /// <summary>
    /// Rebuilds the chain by a depth-first walk from the leader through cubes whose tile
    /// RectDistance is at most 1. It works on a copy, so cubes not reached are left out of the
    /// result and Update drops them from friends. Example: leader at (0,0) with A (0,-1), B (0,-2)
    /// and C (3,3) gives [A, B].
    /// </summary>
    private class CubeSorter {
        public static List<Cube> Sort(List<Cube> queue, Cube root) {
            List<Cube> freshQueue = new List<Cube>();
            SearchBody(queue.ToList(), root, freshQueue);
            return freshQueue;
        }

        private static void SearchBody(List<Cube> queue, Cube root, List<Cube> freshQueue) {
            if (IsLeaf(queue, root)) return;

            var adjacents = GetAdjacent(queue, root);
            foreach (Cube friend in adjacents) {
                // The IndexOf check is needed because a deeper recursion may already have taken a
                // cube listed in this adjacents snapshot.
                if (queue.IndexOf(friend) != -1 && !friend.IsFallingOrDead) {
                    freshQueue.Add(friend);
                    queue.Remove(friend);
                    SearchBody(queue, friend, freshQueue);
                }
            }
        }

        private static bool IsLeaf(List<Cube> queue, Cube root) {
            return GetAdjacent(queue, root).Count == 0;
        }

        private static List<Cube> GetAdjacent(List<Cube> queue, Cube root) {
            return queue.FindAll(x => x.transform.position.RoundToInt().RectDistance(root.transform.position.RoundToInt()) <= 1.1f);
        }
    }

    /// <summary>
    /// Checks run in order. A tree is cut if the leader or the booster has TreeStomper; otherwise
    /// it blocks unless the cube is a Ghost. A hollow gets a log with BridgeBuilder. A trunk blocks
    /// non-ghosts, and any live cube on the target blocks. Returns true only when Move was issued.
    /// </summary>
    private bool MoveLeaderCube(Cube cube, MapDir dir) {
        var moveVec = Cube.DirectionTable[dir];
        Vector3 nextPos = cube.transform.position + moveVec;
        IntVec2 nextCoords = nextPos.RoundToInt();

        if (map[nextCoords].tileType == TileType.TREE) {
            if (leader.skill == CubeSkill.TreeStomper || boosterSkill == CubeSkill.TreeStomper) {
                map.CutTree(nextCoords);
                Singleton<AudioManager>.Inst.RandomPlay(new[] { Resources.Load<AudioClip>("Sound/Treant") });
            } else if (cube.skill != CubeSkill.Ghost) {
                return false;
            }
        }

        if (map.IsHollowAt(nextCoords)) {
            if (leader.skill == CubeSkill.BridgeBuilder || boosterSkill == CubeSkill.BridgeBuilder) {
                map.PutLogInWater(nextCoords);
            }
        }

        if (map[nextCoords].tileType == TileType.TRUNK && cube.skill != CubeSkill.Ghost) {
            return false;
        }

        Cube obstacle = MapUtils.GetObj<Cube>(nextPos);
        if (obstacle && !obstacle.IsFallingOrDead)
            return false;

        cube.Move(dir);
        return true;
    }

    /// <summary>
    /// Update calls this only when the target is one tile away, so the difference maps to a
    /// direction in VecToMapDirTable.
    /// </summary>
    private void MoveFriendCube(Cube cube, Vector3 nextPos) {
        IntVec2 nextCoords = nextPos.RoundToInt();
        IntVec2 curCoords = cube.transform.position.RoundToInt();

        MapDir dir = Cube.VecToMapDirTable[nextCoords - curCoords];
        cube.Move(dir);
    }

    /// <summary>
    /// Also turns auto-forward off, so nothing moves until a button sets controlStarted again.
    /// </summary>
    public void ClearMove() {
        joystickMoveDir = MapDir.None;
        nextTouchExecuted = true;
        controlStarted = false;
    }

    public void ReactToTile() {
        leader.ReactToCurrentTile();
        // Iterates a copy because a tile reaction can kill a follower, and OnFriendDeath removes
        // it from friends mid-loop.
        foreach (Cube friend in friends.ToArray()) {
            if (friend != null && friend.gameObject != null)
                friend.ReactToCurrentTile();
        }
    }

    private void Update() {
        if (leader == null) return;

        if (!controlStarted) return;

        if (leftPressed) {
            joystickMoveDir = MapDir.West;
        } else if (rightPressed) {
            joystickMoveDir = MapDir.East;
        } else if (nextTouchExecuted) {
            joystickMoveDir = MapDir.North;
        }

        cubeRollFactor = Mathf.Max(0.5f, 1 - friends.Count * 0.09f);

        //만약 꾹 누르고 있으면 굴러가는 모션을 줄여줌
        if (leader.IsRolling && joystickMoveDir != MapDir.None) {
            var holdDir = joystickMoveDir;
            // Only a held direction differing from the current roll shortens the roll, and it
            // applies to the whole group at once.
            if (holdDir != leader.moveDirAlt) {
                float newRollFactor = 0.75f;
                leader.modifierRollFactor = newRollFactor;
                for (int i = 0; i < friends.Count; i++) {
                    friends[i].modifierRollFactor = newRollFactor;
                }
            }
        }

        //레퍼런스 좌표를 받아둠 (map global coordinates)
        if (leader.IsIdle && joystickMoveDir != MapDir.None) {
            var holdDir = joystickMoveDir;

            //prepare for next touch
            nextTouchExecuted = true;

            //기준(리더)이 되는 큐브의 위치
            Vector3 leaderPos = leaderCube.transform.position;
            bool leaderMoved = MoveLeaderCube(leaderCube, holdDir);
            if (leaderMoved) {
                // 리더 큐브의 이동이 완료되었으면, 팔로워 큐브들(friends)중 끊어진 연쇄를 복원시킨다.

                int oldFriendsCount = friends.Count;

                //Null이 되어버린 개체(파괴된거야)는 삭제
                friends.RemoveAll(x => x == null);

                //리더와 가까운 순서대로 sort
                friends = CubeSorter.Sort(friends, leader);

                // targets[i] is the pre-move position of the cube ahead of friend i. Example:
                // leader moves from (0,0) to (0,1) with A at (0,-1) and B at (0,-2); targets
                // become [(0,0),(0,-1),(0,-2)], so A steps to (0,0) and B to (0,-1).
                List<Vector3> targets = friends.ConvertAll(x => x.transform.position);
                targets.Insert(0, leaderPos);

                // 주변셀을 찾아 큐에서 남아있는 첫번째 친구를 순서대로 당겨옴
                for (int i = 0; i < friends.Count; i++) {
                    Cube friend = friends[i];
                    IntVec2 thisTileCoords = friend.transform.position.RoundToInt();

                    // A follower not exactly one tile from its target stays where it is this step.
                    if (thisTileCoords.RectDistance(targets[i].RoundToInt()) == 1) {
                        MoveFriendCube(friend, targets[i]);
                    }
                }

                // The count changes when destroyed cubes or cubes cut off from the chain were
                // dropped.
                if (oldFriendsCount != friends.Count) DispatchFriendCountChanged();
            }
        }
    }

    #region [[ Controller signals ]]

    /// <summary>
    /// A side press also starts control and clears nextTouchExecuted, which guarantees at least one
    /// sideways step.
    /// </summary>
    public void OnLeftDown() {
        controlStarted = true;
        nextTouchExecuted = false;
        leftPressed = true;
    }

    public void OnLeftUp() {
        leftPressed = false;
    }

    public void OnRightDown() {
        controlStarted = true;
        nextTouchExecuted = false;
        rightPressed = true;
    }

    public void OnRightUp() {
        rightPressed = false;
    }

    public void OnForwardDown() {
        // Toggles automatic forward movement; turning it off stops Update from moving anything.
        controlStarted = !controlStarted;
    }

    public void OnForwardUp() {
    }

    #endregion
}
