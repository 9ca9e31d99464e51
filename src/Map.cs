/*
 * Builds and runs an endless scrolling tile map for a Unity game: stage templates are chained into
 * a 12-column cell grid, and only cells inside a window around the leading cube get pooled tile
 * objects. Init or InEditorInit must run first, since they create the grid and the stage list that
 * Update, the indexer and the tile edits read. Each frame, Update finds the leader's stage and
 * appends new stages when the leader reaches the last one. It also moves the window, spawns
 * enemies and fires one-shot stage events. The cell grid holds the gameplay state and activeTiles
 * holds the visuals, so edits such as cutting, picking or planting change the cell and, when the
 * spot is on screen, its tile object too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;
using MovementEffects;

#pragma warning disable 414
/// <summary>
/// Component that owns the cell grid and the tile, enemy and pickup objects parented under its
/// transform. Warning 414 (private field assigned but its value never used) is silenced above it.
/// </summary>
public class Map : MonoBehaviour
{
    /// <summary>
    /// Rows in one generated block; the grid is allocated with twice this many rows (240), and Init
    /// fills fewer than 120 of them.
    /// </summary>
    private static int mapBlockLength = 120;
    /// <summary>
    /// Columns of the map; GenerateInitialFixtures wraps x with PositiveMod against this width.
    /// </summary>
    private static int mapBlockWidth = 12;

    /// <summary>
    /// World row where the first entry of mapStage begins; GetStage, GetStageIndex and ExpandMap
    /// measure stage boundaries from it.
    /// </summary>
    private int basePosOffset = 0;

	public GameObject sea1;
    public GameObject sea2;

    /// <summary>
    /// Returned by the indexer for every row below 0, so all negative rows read as a hole and share
    /// this one Cell instance.
    /// </summary>
    private static readonly MapExt.Cell edgeCell = new MapExt.Cell(TileType.HOLE);

    /// <summary>
    /// Stages currently mapped onto the grid, in row order starting at basePosOffset; ExpandMap
    /// replaces it with the last stage followed by newly generated ones.
    /// </summary>
    private List<MapExt.Stage> mapStage;
    /// <summary>
    /// Result of Clone on the stage the leader was last seen in; its randomEvent is set to None
    /// after firing so the event does not repeat every frame.
    /// </summary>
    private MapExt.Stage currentStage;
    private CircularArray2D<MapExt.Cell> grid = null;

    /// <summary>
    /// Window offsets relative to the leader's tile, inclusive at both ends: x from -10 to 9 and y
    /// from -7 to 16. UpdateFloors rewrites visibleRectMin.y to pull the rear edge forward.
    /// </summary>
    private IntVec2 visibleRectMin = new IntVec2 (-10, -7);
    private IntVec2 visibleRectMax = new IntVec2 (9, 16);

    private float cloudSpawnInterval = 1f;


    // graphical grid, incomplete, undeterministic.
    private Dictionary<IntVec2, Transform> activeTiles = new Dictionary<IntVec2, Transform> ();
    // incomplete, undeterministic.
    private Dictionary<IntVec2, Transform> corpseTable = new Dictionary<IntVec2, Transform> ();
    /// <summary>
    /// Window shown by the last ShowMapAt call; it starts as the single point (0,0), so the first
    /// call treats that point as already shown and creates no tile there.
    /// </summary>
    private IntRect activeVisibleRect = new IntRect(new IntVec2(0, 0), new IntVec2(0, 0));


    /// <summary>
    /// Tree models picked uniformly by CreateTree.
    /// </summary>
    private string[] trees = new string[]{
        "tree_01",
        "tree_02",
        "tree_03",
        "tree_04"
    };

    private string[] trunks = new string[]{
        "trunk_01",
    };

    /// <summary>
    /// Floor variants with weights 10, 0.3 and 0.8, passed through ToAdditive; CreateFloor draws
    /// from it with Random.value.
    /// </summary>
    private static List<KeyProb<string>> floorTable = KeyProb<string>.ToAdditive(new List<KeyProb<string>> {
        new KeyProb<string> ("grass_01", 10),
        new KeyProb<string> ("grass_03", 0.3f),
        new KeyProb<string> ("grass_04", 0.8f),
    });

    /// <summary>
    /// Builds the first block: stages are generated from padding onward, rendered into a cell array
    /// and copied cell by cell into the grid from row 0. The fixtures go in after the copy because
    /// they overwrite cells near the start position, and ShowMapAt comes last so the tiles it
    /// creates reflect them.
    /// </summary>
    public void Init()
    {
        grid = new CircularArray2D<MapExt.Cell> (mapBlockWidth, mapBlockLength * 2);
        mapStage = GenerateStages (mapBlockLength, -1);
        MapExt.Cell[,] arrGrid = GenerateMap (mapStage, mapBlockWidth);
        for (int i = 0; i < arrGrid.GetLength (0); i ++) {
            for (int j = 0; j < arrGrid.GetLength (1); j ++) {
                grid [i, j] = arrGrid [i, j];
            }
        }
        // Falling events carry the object and its tile; OnStartFallingInTile sinks a lotus leaf at
        // that tile.
        Singleton<GameEventManager>.Inst.Subscribe(GE.StartingFalling, args=>{
            OnStartFallingInTile(args["obj"] as GameObject, args["p"] as IntVec2?);
        });
        GenerateInitialFixtures ();
        ShowMapAt (Global.startPos, false);
    }

    /// <summary>
    /// Editor-time counterpart of Init: clears existing children first, skips the event
    /// subscription and renders the whole first block with ShowFullMap instead of a window.
    /// </summary>
    public void InEditorInit()
    {
        InEditorClear ();
        grid = new CircularArray2D<MapExt.Cell> (mapBlockWidth, mapBlockLength * 2);
        mapStage = GenerateStages (mapBlockLength, -1);
        MapExt.Cell[,] arrGrid = GenerateMap (mapStage, mapBlockWidth);
        for (int i = 0; i < arrGrid.GetLength (0); i ++) {
            for (int j = 0; j < arrGrid.GetLength (1); j ++) {
                grid [i, j] = arrGrid [i, j];
            }
        }
        GenerateInitialFixtures ();
        ShowFullMap ();
    }

    public void InEditorClear()
    {
        // A while loop over child 0 works here because DestroyImmediate detaches the child at
        // once; with the deferred Destroy the count would not drop and the loop would not end.
        while (transform.childCount > 0)
        {
            Transform child = transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }
    }

	public void Clear()
    {
        // The child count is read once; Destroy is deferred to the end of the frame, so indices
        // stay valid during the loop. Running functions and DOTween tweens on each child are
        // stopped first.
        for (int i = 0, ni = transform.childCount; i < ni; i ++) {
            GameObject child = transform.GetChild(i).gameObject;
            child.StopRunningFuncs();
            child.transform.DOKill ();
            Destroy(child);
        }

        beeTime = 0f;
        scorpionTime = 0f;
        frogTime = 0f;
        cloudSpawnTimer = 0f;
        // The rear edge restarts 7 rows behind the start position, matching the default
        // visibleRectMin.y of -7.
        edgeLine = Global.startPos.y - 7;
        basePosOffset = 0;

        corpseTable.Clear();
        activeTiles.Clear();
        // With the grid set to null, Init must run again before Update or the indexer touches the
        // map.
        grid = null;
        this.visibleRectMin = new IntVec2(-10, -7);
        this.visibleRectMax = new IntVec2(9, 16);
        this.activeVisibleRect = new IntRect(new IntVec2(0, 0), new IntVec2(0, 0));
    }

	/// <summary>
	/// Static count of stages added by GenerateStages across all calls; Clear does not reset it. It
	/// limits the early-game difficulty cap to the first six stages.
	/// </summary>
	private static int generatedStageCount = 0;

	/// <summary>
	/// Regenerates the rows after the stage the leader has just entered. New stages, seeded at
	/// difficulty 1 or 2 (the int Random.Range excludes 3), fill less than mapBlockLength minus the
	/// last stage's length. basePosOffset moves to the start of the kept last stage and the new
	/// cells are written right after it. Example: stages totalling 110 rows ending with a 20-row
	/// stage, at offset 0, give basePosOffset 90 and new rows from y 110.
	/// </summary>
	private void ExpandMap()
	{
        MapExt.Stage lastStage = mapStage.Last ();
        List<MapExt.Stage> lastStages = GenerateStages (mapBlockLength - lastStage.length, UnityEngine.Random.Range (1, 3));
        MapExt.Cell[,] tailMap = GenerateMap (lastStages, mapBlockWidth);
        basePosOffset += CountStagesLength(mapStage) - lastStage.length;
        int lastStageStartingY = basePosOffset + lastStage.length;
        for (int i = 0; i < tailMap.GetLength (0); i ++) {
            for (int j = 0; j < tailMap.GetLength (1); j++) {
                grid [i, lastStageStartingY + j] = tailMap [i, j];
            }
        }
        lastStages.Insert (0, lastStage);
        mapStage = lastStages;
	}

	/// <summary>
	/// Forces a straight floor path of four rows from the start position, then on the fifth row a
	/// flower one column right and trunks two columns right and one column left. Only the left
	/// column is wrapped with PositiveMod.
	/// </summary>
	void GenerateInitialFixtures()
    {
        for (int i = 0; i < 4; i ++) {
            grid [Global.startPos.x, Global.startPos.y + i].tileType = TileType.FLOOR;
        }
        grid [Global.startPos.x + 1, Global.startPos.y + 4].tileType = TileType.FLOWER;
        grid [Global.startPos.x + 2, Global.startPos.y + 4].tileType = TileType.TRUNK;
        grid [Utils.PositiveMod(Global.startPos.x - 1, mapBlockWidth), Global.startPos.y + 4].tileType = TileType.TRUNK;
    }

    static int CountStagesLength (List<MapExt.Stage> stages)
    {
        int n = 0;
        foreach (var stage in stages) {
            n += stage.length;
        }
        return n;
    }


    /// <summary>
    /// Chains stages starting from difficultySeed: -1 padding, 0 starting, then 1 easy, 2 medium
    /// and 3 hard, each picked at random from its list. Generation stops at the first stage that
    /// would bring the total to maxSize or more, so the returned length is always below maxSize.
    /// </summary>
    static List<MapExt.Stage> GenerateStages (int maxSize, int difficultySeed = -1)
    {
        int length = 0;
        int seed = difficultySeed;
        List<MapExt.Stage> stages = new List<MapExt.Stage> ();
        bool toInsertTest = false;
        MapExt.Stage prevStage = null;
        MapExt.Stage stage = null;
        while (true) {
            do {
                // Any seed outside -1..3 leaves stage as it was from the previous pass.
                switch (seed)
                {
                    default:
                        break;
                    case -1:
                        stage = MapExt.MapData.paddingStage;
                        break;
                    case 0:
                        stage = MapExt.MapData.startingStage;
                        break;
                    case 1:
                        stage = MapExt.MapData.easyStage [UnityEngine.Random.Range (0, MapExt.MapData.easyStage.Count)];
                        break;
                    case 2:
                        stage = MapExt.MapData.mediumStage [UnityEngine.Random.Range (0, MapExt.MapData.mediumStage.Count)];
                        break;
                    case 3:
                        stage = MapExt.MapData.hardStage [UnityEngine.Random.Range (0, MapExt.MapData.hardStage.Count)];
                        break;
                }
                // BunnyGiant and FrogRain stages are refused while effectiveGameCount is 8 or
                // less.
                if (stage.randomEvent == MapExt.StageEvent.BunnyGiant || stage.randomEvent == MapExt.StageEvent.FrogRain) {
                    if (Singleton<PlayerData>.Inst.effectiveGameCount.val <= 8) {
                        Debug.Log ("Not enough games played, skipping special levels.");
                        // Setting stage back to prevStage makes the do-while condition true,
                        // forcing another draw.
                        stage = prevStage;
                    }
                }
            } while (stage == prevStage);
            prevStage = stage;
            if (seed != -1 && seed != 0 && toInsertTest) {
                stage = MapExt.MapData.FindStage ("test_level");
                toInsertTest = false;
            }
            // The stage that would overflow is discarded rather than truncated.
            if (length + stage.length >= maxSize) {
                break;
            }
            stages.Add (stage);
            length += stage.length;
			seed = NextStageDifficulty (seed);
            generatedStageCount ++;
            // While fewer than 5 effective games have been played, difficulty is held at easy for
            // the first six stages generated since startup. Example: seed 1 advances to 2, but
            // with 3 games played and generatedStageCount 4 it is set back to 1.
            if (Singleton<PlayerData>.Inst.effectiveGameCount.val < 5 &&
				seed > 1 && generatedStageCount <= 6)
            {
                seed = 1;
            }
        }
        return stages;
    }

    /// <summary>
    /// Difficulty steps -1 to 0 to 1 to 2 in fixed order; from 2 it stays at 2 with 30% chance and
    /// otherwise goes to 3, and from 3 it drops to 2 with 70% chance and otherwise stays at 3.
    /// Other values are returned unchanged.
    /// </summary>
    static int NextStageDifficulty (int seed)
    {
        if (seed == -1) {
            return 0;
        }
        if (seed == 0) {
            return 1;
        }
        if (seed == 1) {
            return 2;
        }
        if (seed == 2) {
            return (UnityEngine.Random.value < 0.3f ? 2 : 3);
        }
        if (seed == 3) {
            return (UnityEngine.Random.value < 0.7f ? 2 : 3);
        }
        return seed;
    }

    /// <summary>
    /// Stacks each stage's cells along y in list order into one array blockWidth wide and as tall
    /// as the summed stage lengths; each stage starts at the sum of the lengths before it.
    /// </summary>
    static MapExt.Cell[,] GenerateMap(List<MapExt.Stage> stages, int blockWidth)
    {
        IntVec2 dim = new IntVec2 (blockWidth, CountStagesLength (stages));
        MapExt.Cell[,] map = new MapExt.Cell[dim.x, dim.y];
        int offset = 0;
        foreach (MapExt.Stage stage in stages)
        {
            MapExt.Cell[,] stageMap = GenerateStageCell (stage, new IntVec2 (dim.x, stage.length));
            Utils.CopyArray2D (stageMap, map, 0, offset);
            offset += stage.length;
        }
        return map;
    }

	/// <summary>
	/// Every cell starts as FLOOR and the stage's genFunc then overwrites what it needs, so cells
	/// it does not touch stay floor.
	/// </summary>
	static MapExt.Cell[,] GenerateStageCell(MapExt.Stage stage, IntVec2 size)
	{
		var grid = new MapExt.Cell[size.x, size.y];
		MapExt.MapData.FillGen (grid, size, TileType.FLOOR);
        stage.genFunc.Invoke (grid, size);
		return grid;
    }

    /// <summary>
    /// Walks stages from basePosOffset adding up lengths and returns the first whose end row is
    /// past y; rows below basePosOffset map to the first stage, and rows past the last stage give
    /// null.
    /// </summary>
    MapExt.Stage GetStage (int y)
    {
        int subBaseOffset = basePosOffset;
        foreach (var stage in mapStage) {
            subBaseOffset += stage.length;
            if (y < subBaseOffset) {
                return stage;
            }
        }
        return null;
    }

    /// <summary>
    /// Same walk as GetStage but returns the index, or -1 past the end. Example: basePosOffset 90
    /// and lengths 20 and 30 give 0 for y 95, 1 for y 115 and -1 for y 140.
    /// </summary>
    int GetStageIndex(int y)
    {
        int subBaseOffset = basePosOffset;
        for (int i = 0; i < mapStage.Count; i ++) {
            subBaseOffset += mapStage[i].length;
            if (y < subBaseOffset) {
                return i;
            }
        }
        return -1;
    }

    // as row vector, want y subscript be more (slower), and x subscript be less (faster)
	public MapExt.Cell this[IntVec2 key] {
        // Rows below 0 never reach the grid; all other keys, including x outside 0..11 from the
        // display window, are passed to the grid unchanged.
        get {
            if (key.y < 0) {
                return edgeCell;
            }
            return grid[key.x, key.y];
        }
	}

	/// <summary>
	/// Coroutine run for the FrogRain event: switches to rain and drops up to 65 frogs from 16
	/// units up, at -5..4 columns and 0..15 rows ahead of the leader. It waits 0.3 to 0.5 s between
	/// drops, so a full rain lasts about 20 to 33 seconds. If the leader disappears the loop stops
	/// early, and the weather returns to sunny either way.
	/// </summary>
	IEnumerator<float> RainFrogs()
    {
		Singleton<WeatherSystem>.Inst.ChangeWeather (WeatherSystem.Weather.Rainy);
        for (int i = 0; i < 65; i ++) {
			Cube leader = Singleton<CubeController>.Inst.leaderCube;
			if (leader == null) {
				break;
			}
            Vector3 position = leader.transform.position
				+ new Vector3 (UnityEngine.Random.Range (-5, 5), 16, UnityEngine.Random.Range (0, 16));
            Vector3 facing = Utils.RandomFacing ();
			GameObject o = CreateFrog (Utils.RoundToInt (position), facing);
            o.GetComponent<Frog> ().StartWithRain (position);
            yield return Timing.WaitForSeconds (UnityEngine.Random.Range (0.3f, 0.5f));
        }
	    Singleton<WeatherSystem>.Inst.ChangeWeather (WeatherSystem.Weather.Sunny);
	}

    /// <summary>
    /// Moves the display window to o plus the visibleRect offsets and handles only the difference
    /// from the previous window. Tiles left behind the new rear edge fall after a random delay,
    /// while tiles leaving at the sides or front go straight back to the pool. Cells entering the
    /// window get a new tile object registered in activeTiles.
    /// </summary>
    public void ShowMapAt(IntVec2 o, bool immediate = false)
    {
        var old = activeVisibleRect;
        activeVisibleRect = new IntRect (o + visibleRectMin, o + visibleRectMax);

        for (int y = old.min.y; y <= old.max.y; ++y) {
            for (int x = old.min.x; x <= old.max.x; ++x) {
                var key = new IntVec2 (x, y);

                bool isStillVisible = activeVisibleRect.ContainsPoint (key);

                if (isStillVisible) {
                    continue;
                }

                if (activeTiles.ContainsKey (key)) {
                    Transform trans = activeTiles [key];
                    // A destroyed Transform compares equal to null in Unity, so a tile destroyed
                    // elsewhere is logged and dropped from the table.
                    if (trans == null) {
                        Debug.LogError ("invalid active old transform: " + key);
                        activeTiles.Remove (key);
                    } else {
                        // Rows behind the window crumble away with a 0 to 2.5 s delay per tile,
                        // giving a staggered collapse.
                        if (key.y < activeVisibleRect.min.y) {
                            float delay = UnityEngine.Random.Range (0f, 2.5f);
                            Timing.RunCoroutine (RandomDelayThenDropTile (delay, key, trans));
                        } else {
                            Singleton<MapPoolManager>.Inst.PoolDestroy (trans.gameObject);
                        }
                        // The entry is removed right away even while the drop coroutine still
                        // holds the transform.
                        activeTiles.Remove (key);
                    }
                }
            }
        }

        for (int y = activeVisibleRect.min.y; y <= activeVisibleRect.max.y; ++y) {
            for (int x = activeVisibleRect.min.x; x <= activeVisibleRect.max.x; ++x) {
                var key = new IntVec2 (x, y);

                bool wasVisible = old.ContainsPoint (key);

                if (wasVisible) {
                    continue;
                }
                var cell = this [key];

                var tile = CreateTileFromCell (key, cell);
                // Sets the tile's height: 0 for most tiles, or the floating-log level.
                LiftTile (key, tile.transform, 0);
                activeTiles[key] = tile.transform;
            }
        }
    }


    /// <summary>
    /// Waits, then, if the tile still exists and is active, turns the cell into a HOLE and sinks
    /// the tile to y -2.5 over 1.5 s before returning it to the pool. The cell change is what
    /// IsHollowAt and other cell reads see; the tween is only visual.
    /// </summary>
    IEnumerator<float> RandomDelayThenDropTile(float delay, IntVec2 key, Transform trans)
    {
        yield return Timing.WaitForSeconds (delay);
        if (trans && trans.gameObject.activeSelf) {
            this [key].tileType = TileType.HOLE;
            trans.DOKill ();
            trans.DOMoveY (-2.5f, 1.5f);
            yield return Timing.WaitForSeconds (1.5f);
            Singleton<MapPoolManager>.Inst.PoolDestroy (trans.gameObject);
        }
    }

    /// <summary>
    /// Maps a cell type to the matching builder. Both unstable floor states render as plain floor,
    /// and their difference lives only in the cell. Most builders return the floor object with the
    /// feature parented under it, and that returned object is what activeTiles stores.
    /// </summary>
    public GameObject CreateTileFromCell(IntVec2 key, MapExt.Cell cell)
    {
        GameObject tile = null;
        switch (cell.tileType) {
            case TileType.FLOOR:
                tile = CreateFloor (key);
                break;
            case TileType.HOLE:
                tile = CreateHole (key);
                break;
            case TileType.FLOWER:
                tile = CreateFlower (key);
                break;
            case TileType.SHOOTER_FLOWER:
                tile = CreateShooterFlower (key);
                break;
            case TileType.NAIL_BOARD:
                tile = CreateNailBoard(key, false);
                break;
            case TileType.NAIL_BOARD_CRUSHED:
                tile = CreateNailBoard(key, true);
                break;
            case TileType.TREE:
            	tile = CreateTree(key);
                break;
            case TileType.TRUNK:
                tile = CreateTrunk(key);
                break;
            case TileType.CHEST:
                tile = CreateChest (key);
                break;
            case TileType.KEY:
                tile = CreateKey (key);
                break;
            case TileType.FLOAT_LOG:
                tile = CreateFloatLog(key);
                break;
            case TileType.LOTUS_LEAF:
                tile = CreateLotusLeaf(key);
                break;
            case TileType.BOOSTER_AXE:
                tile = CreateBoosterAxe(key);
                break;
            case TileType.BOOSTER_LOG:
                tile = CreateBoosterLog(key);
                break;
            case TileType.UNSTABLE_FLOOR:
            case TileType.UNSTABLE_FLOOR_SHAKING:
                tile = CreateFloor (key);
                break;
            default:
                break;
        }

        // An unhandled tile type pauses the editor and returns null.
        if (tile == null) {
            Debug.LogError ("created tile is null, expected type is " + cell.tileType);
            Debug.Break ();
            return tile;
        }
        return tile;
    }

    /// <summary>
    /// Editor preview: creates a tile for every cell in rows 0..119 and columns 0..11 without
    /// recording them in activeTiles, and stops at the first null cell.
    /// </summary>
    public void ShowFullMap()
    {
        for (int y = 0; y < mapBlockLength; ++y) {
            for (int x = 0; x < mapBlockWidth; ++x) {
                var key = new IntVec2 (x, y);
                var cell = this [key];
                if (cell == null) {
                    Debug.Log ("cell key is " + key);
                    return;
                }
                CreateTileFromCell (key, cell);
            }
        }
    }

    private void DropTile(Transform o, DG.Tweening.TweenCallback onDone)
    {
        o.DOKill ();
        o.DOMoveY (-2.5f, 1.5f).OnComplete(onDone);
    }

    /// <summary>
    /// FLOAT_LOG cells get their object at y -0.4 with the bobbing loop; all other cells use the
    /// given y.
    /// </summary>
    private void LiftTile(IntVec2 key, Transform o, float y)
    {
        if (this [key].tileType == TileType.FLOAT_LOG) {
            o.SetY (-0.4f);
            AnimateFloatLog (o);
        } else {
            o.SetY (y);
        }
    }

    /// <summary>
    /// Pulls the rear edge of the window forward. While the leader is idle and control has started,
    /// edgeLine rises 2 rows per second but never stays more than 7 rows behind the leader.
    /// visibleRectMin.y becomes edgeLine minus the leader row, truncated toward zero. Example:
    /// leader at row 50 and edgeLine 43 give -7; after 2 idle seconds edgeLine is 47 and the offset
    /// -3, so rows 43..46 start falling. The window moves and ReactToTile runs only in this branch.
    /// </summary>
    private void UpdateFloors(Cube leader)
    {
        if (leader.IsIdle && Singleton<CubeController>.Inst.isControlStarted) {
            float edgePos = Utils.RoundToInt (leader.transform.position).y;
            edgeLine += Time.deltaTime * 2f;
            edgeLine = Mathf.Max (edgeLine, edgePos - 7);
            float distance = edgeLine - edgePos;
            visibleRectMin.y = (int)distance;
            ShowMapAt (Utils.RoundToInt (leader.transform.position));
            Singleton<CubeController>.Inst.ReactToTile();
        } else {
            // While the leader is moving, edgeLine is frozen and the offset is only recomputed,
            // kept at -7 or above.
            float edgePos = Utils.RoundToInt (leader.transform.position).y;
            float distance = Mathf.Max(-7, edgeLine - edgePos);
            visibleRectMin.y = (int)distance;
        }
    }

    private float beeTime = 0;
    /// <summary>
    /// When the stage has a positive beeInterval, spawns one bee each time the timer passes it; the
    /// timer restarts at 0, dropping any overshoot. Half the bees cross sideways 2..15 rows ahead,
    /// entering 6 columns right moving left or 8 columns left moving right. The rest enter 17 rows
    /// ahead at -4..3 columns and fly backward along y.
    /// </summary>
    private void UpdateBeeSpawn(Cube leader, int leaderPosZ, MapExt.Stage stage)
    {
        if (stage.beeInterval > 0) {
            beeTime += Time.deltaTime;
            if (beeTime > stage.beeInterval) {
                beeTime = 0;

                IntVec2 pos = Utils.RoundToInt(Singleton<CubeController>.Inst.leaderCube.transform.position);
                
                bool isHorizonal = UnityEngine.Random.value < 0.5f;
                if (isHorizonal) {
                    int offsetY = UnityEngine.Random.Range (2, visibleRectMax.y);
                    if (UnityEngine.Random.value < 0.5f) {
                        int offsetX = 6;
                        CreateBee (pos + new IntVec2(offsetX, offsetY), new IntVec2 (-1, 0));
                    } else {
                        int offsetX = -8;
                        CreateBee (pos + new IntVec2(offsetX, offsetY), new IntVec2 (1, 0));
                    }
                } else {
                    int rangeX = UnityEngine.Random.Range (-4, 4);
                    int dy = visibleRectMax.y + 1;
                    CreateBee (pos + new IntVec2 (rangeX, dy), new IntVec2 (0, -1));
                }
            }        
        }
    }

    private float scorpionTime = 0;
    private float frogTime = 0;
    /// <summary>
    /// Uses a timer that keeps its leftover (the interval is subtracted) and makes up to five
    /// attempts to place one snake ahead of and beside the leader. A spot is rejected if it holds a
    /// cube, trunk, tree, nail board, shooter flower, chest, snake, frog or bee, or is hollow; each
    /// rejection uses up one attempt.
    /// </summary>
    private void UpdateScorpionSpawn(Cube leader, int leaderPosZ, MapExt.Stage stage)
    {
        float interval = stage.scorpionInterval;
        if (interval > 0) {
            scorpionTime += Time.deltaTime;
            if (scorpionTime > interval) {
                scorpionTime -= interval;
                int n = 5;
                while (n > 0) {
                    // Int overloads of Random.Range give 3..13 rows ahead and 2 or 3 columns to
                    // the side, upper bounds excluded.
                    float height = UnityEngine.Random.Range (3, 14);
                    float offsetX = UnityEngine.Random.Range (2, 4) * Utils.RandomSign ();
                    Vector3 snakePos = new Vector3 (leader.transform.position.x + offsetX, 0, leader.transform.position.z + height);
                    GameObject[] objects = MapUtils.Get (snakePos);
                    if (MapUtils.HasObj<Cube>(objects) || MapUtils.HasObj<Trunk>(objects) || MapUtils.HasObj<Tree>(objects)
                        || IsHollowAt(Utils.RoundToInt(snakePos))
                        || MapUtils.HasObj<NailBoard>(objects) || MapUtils.HasObj<ShooterFlower>(objects)
                        || MapUtils.HasObj<Chest>(objects)
                        || MapUtils.HasObj<Snake>(objects) || MapUtils.HasObj<Frog>(objects)
                        || MapUtils.HasObj<Bee>(objects) || MapUtils.HasObj<ShooterFlower>(objects))
                    {
                        n --;
                        continue;
                    }
                    Vector3 facing = leader.transform.position - snakePos;
                    // Keeps one axis of the direction to the leader. Example: a snake 2 right and
                    // 5 ahead gives (-2, -5); x -2 is greater than z -5, so x is zeroed and the
                    // snake faces -z toward the leader's row.
                    facing = facing.x > facing.z ? facing.withX (0) : facing.withZ (0);

                    CreateSnake (Utils.RoundToInt (snakePos), Utils.RoundToInt(facing.normalized));
                    break;
                }   
            }
        }
    }

    private void UpdateCloudSpawn()
    {
        cloudSpawnTimer += Time.deltaTime;
        if (cloudSpawnTimer > cloudSpawnInterval) {
            cloudSpawnTimer -= cloudSpawnInterval;
            CreateCloud ();
        }
    }

    /// <summary>
    /// Scans rows p.y+1 to p.y+3, each from column p.x-4 to p.x+4, and returns the first FLOOR
    /// cell, or null if none.
    /// </summary>
    IntVec2? FindFriendSpawnPosition(IntVec2 p)
    {
        for (int i = 1; i < 4; i ++) {
            for (int j = -4; j < 5; j ++) {
                IntVec2 key = p + new IntVec2 (j, i);
                if (this [key].tileType == TileType.FLOOR) {
                    return key;
                }
            }
        }
        return null;
    }



    /// <summary>
    /// Row of the rear edge that UpdateFloors advances; Clear resets it to 7 rows behind the start
    /// position.
    /// </summary>
    private float edgeLine;
    /// <summary>
    /// Returns visible lotus-leaf cells within range (by RectDistance) of the rounded position and
    /// strictly ahead of it in y; only keys in activeTiles are checked.
    /// </summary>
    public List<IntVec2> FindAllActiveTiles(TileType type, Vector3 position, float range = 5)
    {
        List<IntVec2> matches = new List<IntVec2> ();
        foreach (var key in activeTiles.Keys) {
            if (this [key].tileType == TileType.LOTUS_LEAF) {
                IntVec2 iposition = Utils.RoundToInt (position);
                if (key.RectDistance (iposition) <= range && key.y - iposition.y > 0) {
                    matches.Add (key);
                }
            }
        }
        return matches;
    }

    /// <summary>
    /// Per-frame driver, skipped while there is no leader. Expansion happens as soon as the
    /// leader's row falls in the last stage, so new rows exist before the leader reaches them.
    /// </summary>
    void Update ()
	{
        Cube leader = Singleton<CubeController>.Inst.leaderCube;
        if (leader != null && leader.gameObject != null) {
            IntVec2 leaderPos = Utils.RoundToInt (leader.transform.position);
            int stageIndex = GetStageIndex (leaderPos.y);
            MapExt.Stage stage = mapStage [stageIndex];
            if (stageIndex == mapStage.Count - 1) {
                ExpandMap ();
            }
            // Stages are compared by name, so entering another stage with the same name does not
            // count as a change. A friend spawns with chance friendProb / 1.1, e.g. 0.55 gives
            // 50%, searched from 14 rows ahead and -3..2 columns to the side.
            if (currentStage == null || stage.name != currentStage.name) {
                currentStage = stage.Clone ();
                if (UnityEngine.Random.value * 1.1f < currentStage.friendProb) {
                    IntVec2? spawnPosition = FindFriendSpawnPosition (leaderPos + new IntVec2 (UnityEngine.Random.Range (-3, 3), 14));
                    if (spawnPosition != null) {
                        int friendIndex = UnityEngine.Random.Range (0, CubeSpec.table.Count);
                        CubeSpec spec = CubeSpec.table.ElementAt (friendIndex).Value;
                        GameObject friend = Utils.MakeResObj<GameObject>("Cubes/" + spec.resId);
                        friend.transform.SetParent(transform);
                        friend.transform.position = spawnPosition.Value.ToVector3 (-2f);
                        friend.transform.rotation = Quaternion.AngleAxis (180, Vector3.up);
                        friend.GetComponent<Cube> ().Init (this, spec);
                        // The friend is placed at -2 and then raised to 0.5; its spot is always a
                        // FLOOR cell, so the floating-log branch of LiftTile is not taken.
                        LiftTile (spawnPosition.Value, friend.transform, 0.5f);
                        GameObject helpText = Utils.MakeResObj<GameObject>("HelpMe");
                        helpText.transform.SetParent(friend.transform);
                        helpText.transform.localPosition = Vector3.up;
                    }
                }
            }

            // Two sea objects leapfrog every 1000 rows: the one matching the parity of leaderPos.y
            // / 1000 moves to the start of the next thousand. Example: row 1500 gives depth 1, so
            // sea1 moves to z 2000 while sea2 stays at 1000.
            int depth = leaderPos.y / 1000;
            if (depth % 2 == 0) {
                sea2.transform.position = new Vector3 (0, -0.4f, (depth + 1) * 1000);
            } else {
                sea1.transform.position = new Vector3 (0, -0.4f, (depth + 1) * 1000);
            }

            Singleton<CubeController>.Inst.stageRollFactor = currentStage.speedFactor;
            UpdateFloors (leader);
            UpdateBeeSpawn (leader, leaderPos.y, currentStage);
            UpdateScorpionSpawn (leader, leaderPos.y, currentStage);
            // Each event fires once per stage entry because it is set to None on currentStage
            // right after it starts; the bunny appears 16 rows ahead facing back.
            if (currentStage.randomEvent == MapExt.StageEvent.BunnyGiant) {
                GameObject o = CreateBunnyKing (new IntVec2(Utils.RoundToInt (leader.transform.position).x, leaderPos.y + 16), Vector3.back);
                o.GetComponent<BunnyKing> ().Init (this);
                o.GetComponent<BunnyKing> ().StartWithAlert ();
                currentStage.randomEvent = MapExt.StageEvent.None;
            } else if (currentStage.randomEvent == MapExt.StageEvent.FrogRain) {
                currentStage.randomEvent = MapExt.StageEvent.None;
                Timing.RunCoroutine (RainFrogs ());
            }
		}
	}

    private float cloudSpawnTimer = 0;

    /// <summary>
    /// Starts a 1.5 s shake for an UNSTABLE_FLOOR cell, then turns it into a HOLE and sinks its
    /// tile to y -2 if the tile is still visible. The SHAKING state makes repeat calls during the
    /// shake do nothing.
    /// </summary>
    public void FallUnstableFloor(IntVec2 p)
    {
        if (this [p].tileType == TileType.UNSTABLE_FLOOR) {
            this [p].tileType = TileType.UNSTABLE_FLOOR_SHAKING;
            float delay = 1.5f;
            if (activeTiles.ContainsKey (p)) {
                activeTiles [p].DOShakePosition (delay, 0.17f, 10).SetEase (Ease.Linear);
            }
            Singleton<FuncRunner>.Inst.Run (delay, () => {
                this [p].tileType = TileType.HOLE;
                if (activeTiles.ContainsKey (p)) {
                    activeTiles [p].transform.DOMoveY (-2, 0.7f);
                }
            });
        }
    }

	/// <summary>
	/// Only acts on a visible tree: the cell becomes floor at once, and the tree alone tips 90
	/// degrees about its right axis over 0.6 s before going back to the pool, leaving the floor
	/// tile in place.
	/// </summary>
	public void CutTree(IntVec2 p)
	{
		if (activeTiles.ContainsKey (p)) {
			this [p].tileType = TileType.FLOOR;
			Tree tree = activeTiles [p].GetComponentInChildren<Tree> ();
			Quaternion newRot = tree.transform.rotation * Quaternion.AngleAxis (90, tree.transform.right);
			tree.transform.DORotate (newRot.eulerAngles, 0.6f).OnComplete (() => {
				Singleton<MapPoolManager>.Inst.PoolDestroy(tree.gameObject);
			});
		}
	}

    /// <summary>
    /// The cell is changed even off screen, so a later CreateTileFromCell builds the board already
    /// crushed.
    /// </summary>
    public void CrushNail(IntVec2 p)
    {
        this [p].tileType = TileType.NAIL_BOARD_CRUSHED;
        if (activeTiles.ContainsKey (p)) {
            activeTiles [p].GetComponentInChildren<NailBoard> ().SetCrushed (true);
        }
    }

    /// <summary>
    /// Only on a visible tile: swaps the tile for a floating log at -0.4 that bobs, and stores the
    /// new object in activeTiles.
    /// </summary>
    public void PutLogInWater(IntVec2 p)
    {
        if (activeTiles.ContainsKey (p)) {
            this [p].tileType = TileType.FLOAT_LOG;
            Singleton<MapPoolManager>.Inst.PoolDestroy (activeTiles [p].gameObject);
            activeTiles [p] = CreateFloatLog (p).transform;
            AnimateFloatLog (activeTiles [p]);
        }
    }

	/// <summary>
	/// Opens a visible chest, makes its cell floor and releases count coins one at a time from 1
	/// unit above it.
	/// </summary>
	public void OpenChest(int count, IntVec2 p)
	{
		if (activeTiles.ContainsKey (p)) {
			Chest chest = activeTiles [p].GetComponentInChildren<Chest> ();
			chest.Open ();
            chest.transform.DOShakePosition (0.5f, 0.1f, 10).SetEase (Ease.Linear);
			this [p].tileType = TileType.FLOOR;
			Timing.RunCoroutine (SpawnChestCoin (count, chest.transform.position.withY (1)));
		}
	}

	/// <summary>
	/// One pickup sound and one coin event per coin, 0.03 s apart, so 10 coins take about 0.3 s.
	/// </summary>
	IEnumerator<float> SpawnChestCoin(int count, Vector3 position)
	{
        for (int i = 0; i < count; i ++) {
            Singleton<AudioManager>.Inst.Play (Singleton<ResKeeper>.Inst.CubePickupClip, 1f);
            GetCoins (1, position);
            yield return Timing.WaitForSeconds(0.03f);
        }
	}

    /// <summary>
    /// Marks a visible flower picked, makes the cell floor and grants count coins 1.5 units above
    /// the tile.
    /// </summary>
    public void PickFlower(IntVec2 p, int count)
    {
        if (activeTiles.ContainsKey (p)) {
            Flower flower = activeTiles [p].GetComponentInChildren<Flower> ();
            flower.SetPicked ();
            this [p].tileType = TileType.FLOOR;
            GetCoins (count, p.ToVector3(0) + new Vector3(0, 1.5f, 0));
        }
    }

	/// <summary>
	/// Reparenting the key to the map stops it moving with its floor tile during the fly-over
	/// animation, and disabling the collider stops it being touched again.
	/// </summary>
	public void PickKey(IntVec2 p)
	{
		if (activeTiles.ContainsKey (p)) {
            Singleton<GameManager>.Inst.session.keyCount ++;
			this [p].tileType = TileType.FLOOR;
			Key key = activeTiles [p].GetComponentInChildren<Key> ();
			key.transform.SetParent (this.transform);
			key.GetComponent<Collider> ().enabled = false;
		    Singleton<GameEventManager>.Inst.Dispatch(GE.KeyFlyOverAnimation, new Hashtable { { "o", key } });
		}
	}

	/// <summary>
	/// Only the cell is changed; the booster's object is left as it is.
	/// </summary>
	public void PickBooster(IntVec2 p)
	{
		if (activeTiles.ContainsKey (p)) {
			this [p].tileType = TileType.FLOOR;
		}
	}

    /// <summary>
    /// Spawns count coin animations but dispatches a single ChangeCoin event carrying the whole
    /// count.
    /// </summary>
    public void GetCoins(int count, Vector3 position)
    {
        for (int i = 0; i < count; i ++) {
            AnimLib.CreateCoin (position, new Vector2 (0, 360), new Vector2 (3, 4));
        }
        Singleton<GameEventManager>.Inst.Dispatch(GE.ChangeCoin, new Hashtable { { "deltaCount", count } });
    }


    /// <summary>
    /// The cell becomes TREE even off screen; a visible tile is replaced by a new tree that grows
    /// from zero scale with an overshoot ease.
    /// </summary>
    public void PlantTree(IntVec2 p)
    {
        this [p].tileType = TileType.TREE;
        if (activeTiles.ContainsKey (p)) {
            Singleton<MapPoolManager>.Inst.PoolDestroy (activeTiles [p].gameObject);
            activeTiles [p] = CreateTree (p).transform;
            GameObject treeObj = activeTiles[p].GetComponentInChildren<Tree> ().gameObject;
        	Vector3 scale = treeObj.transform.localScale;
        	treeObj.transform.localScale = Vector3.zero;
            treeObj.transform.DOScale(scale, 0.5f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// position must have a value, since Value throws otherwise. A visible lotus leaf under a
    /// falling object becomes a HOLE and sinks over 0.6 s before pooling.
    /// </summary>
    public void OnStartFallingInTile(GameObject o, IntVec2? position)
    {
        IntVec2 p = position.Value;
        if (this [p].tileType == TileType.LOTUS_LEAF) {
            if (activeTiles.ContainsKey (p)) {
                this [p].tileType = TileType.HOLE;
                LotusLeaf lotusleaf = activeTiles [p].GetComponentInChildren<LotusLeaf> ();
                lotusleaf.transform.DOMoveY (-2, 0.6f).OnComplete (() => {
                    Singleton<MapPoolManager>.Inst.PoolDestroy (lotusleaf.gameObject);
                });
            }
        }
    }



    /// <summary>
    /// Keyed by the corpse's rounded position; Dictionary.Add throws if a corpse is already
    /// recorded there. Only Clear removes entries.
    /// </summary>
    public void AddFloatingCorpse(Transform corpse)
    {
        corpseTable.Add (Utils.RoundToInt(corpse.position), corpse);
    }

    private bool HasCorpseAt(IntVec2 p)
    {
        return corpseTable.ContainsKey (p);
    }

    /// <summary>
    /// A hole or lotus leaf counts as hollow unless a floating corpse fills it.
    /// </summary>
    public bool IsHollowAt(IntVec2 p)
    {
        return (this [p].tileType == TileType.HOLE || this [p].tileType == TileType.LOTUS_LEAF) && !HasCorpseAt (p);
    }

    public GameObject CreateFloor(IntVec2 p)
    {
        var floorKind = KeyProb<string>.FetchKeyByProb (floorTable, UnityEngine.Random.value);
        GameObject o = Singleton<MapPoolManager>.Inst.Get (floorKind);
        o.transform.SetParent(this.transform, false);
        o.transform.position = p.ToVector3();
        // Random quarter turn for variety; Random.Range(0, 3) yields 0, 90 or 180 degrees.
        o.transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 3) * 90f, Vector3.up);
        return o;
    }

    public GameObject CreateHole(IntVec2 p)
    {
        GameObject o = Singleton<MapPoolManager>.Inst.Get("hole");
        o.transform.SetParent(this.transform, false);
        o.transform.position = p.ToVector3();
        return o;
    }

    /// <summary>
    /// Each feature builder from here creates a floor first, parents the feature to it and returns
    /// the floor.
    /// </summary>
    public GameObject CreateFlower(IntVec2 p)
    {
        GameObject floor = CreateFloor(p);
        GameObject o = Singleton<MapPoolManager>.Inst.Get("flower_01_full");
        o.transform.SetParent(floor.transform, false);
        o.transform.localPosition = Vector3.zero;
        o.transform.rotation = Quaternion.AngleAxis (90, Vector3.up);
        return floor;
    }

    public GameObject CreateShooterFlower(IntVec2 p)
    {
        GameObject floor = CreateFloor(p);
        GameObject o = Singleton<MapPoolManager>.Inst.Get("shooter_flower_animated");
        o.transform.SetParent(floor.transform, false);
        o.transform.localPosition = Vector3.zero;
        o.transform.rotation = Quaternion.AngleAxis (90 * UnityEngine.Random.Range(0, 0), Vector3.up);
        o.GetComponentInChildren<ShooterFlower> ().Init (this);
        return floor;
    }

    public GameObject CreateBee(IntVec2 p, IntVec2 facing)
    {
        GameObject o = Singleton<MapPoolManager>.Inst.Get("bee");
        o.transform.SetParent(this.transform, false);
        o.transform.position = p.ToVector3(0.5f);
        o.transform.rotation = Quaternion.LookRotation (facing.ToVector3 ());
        o.GetComponent<Bee> ().Init (this);
        // Bees fly at height 0.5 with a speed between 1.5 and 3 along the facing.
        o.GetComponent<Bee> ().velocity = facing.ToVector3 () * (1.5f + 1.5f * UnityEngine.Random.value);
        return o;
    }

    public GameObject CreateSnake(IntVec2 p, IntVec2 facing)
    {
        GameObject o = Singleton<MapPoolManager>.Inst.Get("snake");
        o.transform.SetParent(this.transform, false);
        o.transform.position = p.ToVector3();
        o.transform.rotation = Quaternion.LookRotation (facing.ToVector3 ());
        // The tail is moved from under the head onto the map so it is positioned on its own; head
        // and tail both scale up from zero in 0.15 s.
        Transform tail = o.transform.FindChild("snake_tail");
        tail.SetParent (this.transform);
        o.transform.localScale = Vector3.zero;
        o.transform.DOScale (Vector3.one, 0.15f);
        tail.transform.localScale = Vector3.zero;
        tail.transform.DOScale (Vector3.one, 0.15f);
        o.GetComponent<Snake> ().Init (this);
        return o;
    }

    public GameObject CreateFrog(IntVec2 p, Vector3 facing)
    {
        GameObject o = Singleton<MapPoolManager>.Inst.Get("frog");
        o.transform.SetParent(this.transform, false);
        o.transform.position = p.ToVector3();
        o.transform.rotation = Quaternion.LookRotation (facing, Vector3.up);
        o.GetComponent<Frog> ().Init (this);
        // Frog speed is 4 to 5.5.
        o.GetComponent<Frog> ().speed = 4 + 1.5f * UnityEngine.Random.value;
        return o;
    }

    public GameObject CreateBunnyKing(IntVec2 p, Vector3 facing)
    {
        // Loaded from resources rather than taken from the pool.
        GameObject o = Utils.MakeResObj<GameObject> ("Floors/bunny_king");
        o.transform.SetParent(this.transform, false);
        o.transform.position = p.ToVector3();
        o.transform.rotation = Quaternion.LookRotation (facing);
        o.GetComponent<BunnyKing> ().Init (this);
        return o;
    }



    public GameObject CreateNailBoard(IntVec2 p, bool crushed = false)
    {
        GameObject floor = CreateFloor(p);
        GameObject o = Singleton<MapPoolManager>.Inst.Get("nail_board");
        o.transform.SetParent(floor.transform, false);
        o.transform.localPosition = Vector3.zero;
        o.transform.rotation = Quaternion.identity;
        if (crushed) {
            o.GetComponent<NailBoard> ().SetCrushed (true);
        } else {
            o.GetComponent<NailBoard> ().SetCrushed (false);
        }
        return floor;
    }

	public GameObject CreateTree(IntVec2 p)
	{
        GameObject floor = CreateFloor(p);
        string path = trees[UnityEngine.Random.Range(0, trees.Length)];
		GameObject o = Singleton<MapPoolManager>.Inst.Get(path);
		o.transform.SetParent(floor.transform, false);
        o.transform.localPosition = Vector3.zero;
		o.transform.localRotation = Quaternion.identity;
        // Fixed 0.86 width and depth, height scaled 0.7 to 1.3.
        o.transform.localScale = new Vector3 (0.86f, 1.0f + UnityEngine.Random.Range(-0.3f, 0.3f), 0.86f);
		return floor;
	}

	public GameObject CreateTrunk(IntVec2 p)
	{
		var floor = CreateFloor(p);
		string path = trunks[UnityEngine.Random.Range(0, trunks.Length)];
		GameObject o = Singleton<MapPoolManager>.Inst.Get(path);
		o.transform.SetParent(floor.transform, false);
		o.transform.localPosition = Vector3.zero;
		return floor;
	}

	public GameObject CreateChest(IntVec2 p)
	{
		var floor = CreateFloor (p);
        GameObject o = Utils.MakeResObj<GameObject>("Floors/chest");
        // Chest and booster builders load a resource instance and make sure it has a PrefabRoot
        // component.
        Utils.EnsureComp<PrefabRoot> (o);
		o.transform.SetParent(floor.transform, false);
		o.transform.localPosition = Vector3.zero;
        o.transform.rotation = Quaternion.AngleAxis (180, Vector3.up);
		return floor;
	}

	public GameObject CreateKey(IntVec2 p)
	{
		var floor = CreateFloor (p);
		var o = Singleton<MapPoolManager>.Inst.Get("key");
		o.transform.SetParent (floor.transform, false);
        // The key floats 0.5 above its floor.
        o.transform.localPosition = new Vector3(0, 0.5f, 0);
        o.transform.rotation = Quaternion.identity;
        o.GetComponent<Key> ().Init ();
        return floor;
    } 

    public GameObject CreateBoosterAxe(IntVec2 p)
    {
        var floor = CreateFloor (p);
        var o = Utils.MakeResObj<GameObject>("Floors/BoosterAxe");
        Utils.EnsureComp<PrefabRoot> (o);
        o.transform.SetParent (floor.transform, false);
        o.transform.localPosition = new Vector3(0, 0.5f, 0);
        o.transform.rotation = Quaternion.identity;
        o.GetComponent<Booster> ().Init ();
        return floor;
    }

    public GameObject CreateBoosterLog(IntVec2 p)
    {
        var floor = CreateFloor (p);
        var o = Utils.MakeResObj<GameObject>("Floors/BoosterLog");
        Utils.EnsureComp<PrefabRoot> (o);
        o.transform.SetParent (floor.transform, false);
        o.transform.localPosition = new Vector3(0, 0.5f, 0);
        o.transform.rotation = Quaternion.identity;
        o.GetComponent<Booster> ().Init ();
        return floor;
    }

    /// <summary>
    /// Floating logs have no floor under them and sit at -0.4, the same level LiftTile uses.
    /// </summary>
    public GameObject CreateFloatLog(IntVec2 p)
    {
		var o = Singleton<MapPoolManager>.Inst.Get("log");
        o.transform.SetParent(this.transform);
        o.transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 1) * 90, Vector3.up);
        o.transform.position = new Vector3 (p.x, -0.4f, p.y);
        return o;
    }
    /// <summary>
    /// The leaf sits just above the water at 0.05 with no floor beneath; IsHollowAt still treats
    /// its cell as hollow.
    /// </summary>
    public GameObject CreateLotusLeaf(IntVec2 p)
    {
        GameObject o = Singleton<MapPoolManager>.Inst.Get("lotus_leaf");
        o.transform.SetParent(this.transform, false);
        o.transform.rotation = Quaternion.identity;
        o.transform.position = new Vector3(p.x, 0.05f, p.y);
        o.GetComponent<LotusLeaf> ().Init (this);
        return o;
    }

    /// <summary>
    /// Endless bob: 0.2 up and back, 0.4 s each way, around the current local y.
    /// </summary>
    public static void AnimateFloatLog(Transform o)
    {
        float oldY = o.localPosition.y;
        Utils.Make(DOTween.Sequence(),
                        o.DOLocalMoveY(oldY + 0.2f, 0.4f),
                        o.DOLocalMoveY(oldY, 0.4f))
                    .SetLoops(-1);
    }

    /// <summary>
    /// Each axis is scaled 2 to 2.4 separately, and the cloud is placed 4 to 5 high, 5 to 18 ahead
    /// and 5 to 10 right of the leader; it is not parented to the map, so Clear does not remove it.
    /// </summary>
    public GameObject CreateCloud()
    {
        GameObject o = Utils.MakeResObj<GameObject>("Floors/cloud_02");
        o.transform.localScale = new Vector3(UnityEngine.Random.Range(2, 2.4f), UnityEngine.Random.Range(2, 2.4f), UnityEngine.Random.Range(2, 2.4f));
        o.transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 3) * 90, Vector3.up);
        Vector3 leaderPos = Singleton<CubeController>.Inst.leaderCube.transform.position;
        o.transform.position = new Vector3(leaderPos.x, 4 + UnityEngine.Random.value, leaderPos.z) + Vector3.forward * UnityEngine.Random.Range(5f, 18f)
            + Vector3.right * UnityEngine.Random.Range(5f, 10f);
        return o;
    }
}
