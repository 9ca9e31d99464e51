/*
 * Builds the random tile layouts for map stages. Static generators write new Cell objects into a
 * caller-supplied Cell[,] grid of the given size. Some cover the whole area (FillGen, RandomGen);
 * others stamp patterns over what is already there, such as a dot lattice, wandering paths, blobs
 * or rectangles. Decorators then swap one FLOOR cell for an item. Each Stage holds a lambda that
 * runs a chosen sequence of these calls, and later calls overwrite earlier ones, so the order
 * inside each lambda decides which tiles survive. FindStage looks stages up by name across the
 * easy, medium and hard lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MapExt
{
	public class MapData
	{
        /// <summary>
        /// Chance that a stage lambda also turns one FLOOR cell into a booster item. It is compared
        /// against UnityEngine.Random.value, so 0.75 means about three generations in four get one,
        /// in the stages that check it.
        /// </summary>
        static float itemProb = 0.75f;

        /// <summary>
        /// Searches easyStage, then mediumStage, then hardStage, and returns the first Stage whose
        /// name matches exactly (string == is ordinal and case-sensitive). If a name appeared in
        /// two lists, the earlier list wins. Returns null when nothing matches. paddingStage and
        /// startingStage are not in these lists, so this lookup never returns them.
        /// </summary>
        public static Stage FindStage (string name) {
            foreach (var item in easyStage) {
                if (item.name == name ) {
                    return item;
                }
            }
            foreach (var item in mediumStage) {
                if (item.name == name ) {
                    return item;
                }
            }
            foreach (var item in hardStage) {
                if (item.name == name ) {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Offsets to the four edge neighbours of a cell, used by IslandGen. Diagonals are left
        /// out, so each new blob cell shares an edge with one already written.
        /// </summary>
        static IntVec2[] FourWay = new IntVec2[] {
            new IntVec2(+1, 0),
            new IntVec2(-1, 0),
            new IntVec2( 0,+1),
            new IntVec2( 0,-1),
        };

        /// <summary>
        /// Stamps a staggered lattice that touches only even rows, with the column parity flipping
        /// on every second even row via (j / 2) % 2. For j=0, columns 0,2,4… get a tile; for j=2,
        /// columns 1,3,5…; for j=4, even columns again. Odd rows and the skipped cells keep
        /// whatever the grid held, which is why both callers here run FillGen first.
        /// </summary>
        public static void DotGridGen (Cell[,] grid, IntVec2 size, 
                                                        List<KeyProb<TileType>> tileTable) {
            for (int j = 0; j < size.y; j++) {
                for (int i = 0; i < size.x; i++) {
                    int gridEven = ((j / 2) % 2);
                    if (j % 2 == 0 && (i+gridEven) % 2 == 0) {
                        // Each lattice cell gets its own draw, so one table mixes several tile
                        // types across the lattice.
                        var key = KeyProb<TileType>.FetchKeyByProb(tileTable, UnityEngine.Random.value);
                        grid[i,j] = new Cell(key);
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites every cell in the size rectangle with an independent draw from tileTable,
        /// discarding whatever the grid held. Stages built on it need no FillGen beforehand.
        /// </summary>
        public static void RandomGen (Cell[,] grid, IntVec2 size, 
                                                        List<KeyProb<TileType>> tileTable) {
            for (int i = 0; i < size.x; i++) {
                for (int j = 0; j < size.y; j++) {
                    var key = KeyProb<TileType>.FetchKeyByProb(tileTable, UnityEngine.Random.value);
                    grid[i,j] = new Cell(key);
                }
            }
        }

        /// <summary>
        /// Drops single tiles of one type along a random zigzag through the rows. Each step
        /// advances the row by yMin to yMax-1 and shifts the column by xMin to xMax-1 left or
        /// right, wrapping with PositiveMod. UnityEngine.Random.Range on ints excludes its max, so
        /// with the defaults a step is 2–4 rows and 2–3 columns. Cells between steps are untouched,
        /// and with yMin of 2, rows 0 and 1 are never written.
        /// </summary>
        public static void SparseGen (Cell[,] grid, IntVec2 size, 
                                                        TileType type,
                                                        int xMin = 2, int xMax = 4,
                                                        int yMin = 2, int yMax = 5) {
            // The row counter starts at 0 and is advanced before the first write, so the first
            // tile lands at row yMin or later.
            var col = UnityEngine.Random.Range(0, size.x);
            int j = 0;
            do {
                var newHeight = UnityEngine.Random.Range(yMin, yMax);
                var newDir = UnityEngine.Random.value < 0.5f ? UnityEngine.Random.Range(xMin, xMax) 
                                                             : UnityEngine.Random.Range(xMin, xMax) * -1;
                col = (col + newDir).PositiveMod(size.x);
                j += newHeight;
                // Example with size.y=10: heights 3, 4, 4 give j=3 (placed), j=7 (placed), then
                // j=11, which this check skips before the loop exits.
                if (col < size.x && j < size.y) {
                    grid[col, j] = new Cell(type); 
                }
            } while (j < size.y);
        }

        /// <summary>
        /// Traces a short path of 3–6 steps from a random start whose row is drawn below size.y-4.
        /// On every step, with even odds, it either moves one column in a side direction fixed for
        /// the whole call or moves one row on, then writes the tile at the new cell. The starting
        /// cell itself is never written.
        /// </summary>
        public static void FlowGen (Cell[,] grid, IntVec2 size, 
                                                        TileType type,
                                                        int length) {
            var col = UnityEngine.Random.Range(0, size.x);
            var row = UnityEngine.Random.Range(0, size.y-4);
            var shootLength = UnityEngine.Random.Range(3, 7);
            // The side direction is chosen once, so the path only ever drifts one way across the
            // columns.
            var sideDir = UnityEngine.Random.value < 0.5f ? 1 : -1; 
            for (int i = 0; i < shootLength; i++) {
                if (UnityEngine.Random.value < 0.5f) {
                    col = (col + sideDir).PositiveMod(size.x);
                } else {
                    row ++;
                }
                // Columns wrap but rows do not, so the path stops as soon as it runs past the last
                // row.
                if (row >= size.y) {
                    break;
                }
                if (col < size.x && row < size.y) {
                    grid[col, row] = new Cell(type); 
                }
            }
        }

        /// <summary>
        /// Works like SparseGen but tighter. Each step advances 1–2 rows, and Random.Range(1, 2)
        /// always returns 1, so the column moves exactly one left or right (wrapping). Every placed
        /// cell draws its own tile, giving a close diagonal chain whose first write lands on row 1
        /// or 2.
        /// </summary>
        public static void DenseGen (Cell[,] grid, IntVec2 size, 
                                                        List<KeyProb<TileType>> tileTable) {
            var col = UnityEngine.Random.Range(0, size.x);
            int j = 0;
            do {
                var newHeight = UnityEngine.Random.Range(1, 3);
                var newDir = UnityEngine.Random.value < 0.5f ? UnityEngine.Random.Range(1, 2) 
                                                             : UnityEngine.Random.Range(1, 2) * -1;
                col = (col + newDir).PositiveMod(size.x);
                j += newHeight;
                // Breaking before the write means the final step, which overshoots the last row,
                // places nothing.
                if (j >= size.y) {
                    break;
                }
                if (col < size.x && j < size.y) {
                    var key = KeyProb<TileType>.FetchKeyByProb(tileTable, UnityEngine.Random.value);
                    grid[col, j] = new Cell(key);
                }
            } while (j < size.y);
        }

        /// <summary>
        /// Grows a blob over iters rounds starting from a random seed cell. Each round writes a
        /// drawn tile at the current cell, marks it visited, queues its unvisited wrapped
        /// neighbours, then jumps to a random queued cell. The next cell is picked from the whole
        /// frontier rather than from the last cell's neighbours, so the blob spreads irregularly
        /// instead of forming a line.
        /// </summary>
        public static void IslandGen (Cell[,] grid, IntVec2 size, 
                                                        List<KeyProb<TileType>> tileTable) {
            var randSeed = new IntVec2(UnityEngine.Random.Range(0, size.x), UnityEngine.Random.Range(0, size.y));
            // Frontier of candidate cells. Being a HashSet, a neighbour shared by two written
            // cells is queued once.
            var buffer = new HashSet<IntVec2>();
            var visit = new HashSet<IntVec2>();
            int iters = 10;
            // Initialize seed
            var visitNext = randSeed;

            // After the last write, one more cell is still picked and removed from the frontier
            // but never written.
            for (int i = 0; i < iters; i++) {
                var newTile = KeyProb<TileType>.FetchKeyByProb(tileTable, UnityEngine.Random.value);
                grid[visitNext.x, visitNext.y] = new Cell(newTile);
                visit.Add(visitNext);
                for (int j = 0; j < 4; j++)
                {
                    var fourWayPos = visitNext+FourWay[j];
                    // Neighbours wrap across both edges, so a seed in column 0 can grow into the
                    // last column, and one in row 0 into the last row.
                    fourWayPos = new IntVec2(
                        fourWayPos.x.PositiveMod(size.x),
                        fourWayPos.y.PositiveMod(size.y)
                    );
                    if (!visit.Contains(fourWayPos)) {
                        buffer.Add(fourWayPos);
                    }
                }

                // Random.Range(0, Count) picks a uniform frontier index. Removing the chosen cell
                // stops it being picked again, and the visit check above keeps it from being
                // re-queued.
                visitNext = buffer.ElementAt(UnityEngine.Random.Range(0, buffer.Count));
                buffer.Remove(visitNext);
            }
        }

        /// <summary>
        /// Draws a connected path from row 0 through the last row. It writes the current cell, then
        /// either steps sideways within the row or moves to the next row. The first sideways step
        /// in a row has chance 0.5 and picks a random direction; each further step keeps that
        /// direction with chance 0.3. A row therefore holds one straight run that never doubles
        /// back, and the next row starts in the column where that run ended.
        /// </summary>
        public static void BridgeGen (Cell[,] grid, IntVec2 size, 
                                                        TileType type) {
            // 用于产生在每行都会生成, 只是列数有些许差异的瓦片
            var col = UnityEngine.Random.Range(0, size.x);
            var j = 0;
            var prevDirection = 0;
            while (j < size.y) {
                grid[col, j] = new Cell(type); 
                // Worked odds for one row: a run of one cell is 0.5, two cells is 0.5 × 0.7 =
                // 0.35, and three cells is 0.5 × 0.3 × 0.7 = 0.105.
                var sideChance = prevDirection == 0 ? 0.5f : 0.3f;
                if (UnityEngine.Random.value < sideChance) {
                    if (prevDirection == 1 || prevDirection == -1) {
                        // Sideways moves wrap through PositiveMod, so a long run can cross from
                        // the last column to column 0.
                        col = (col + prevDirection).PositiveMod(size.x);
                    } else {
                        prevDirection = UnityEngine.Random.value < 0.5f ? 1 : -1;
                        col = (col + prevDirection).PositiveMod(size.x);
                    }

                } else {
                    j+=1;
                    // Resetting the direction gives the next row's first side step the 0.5 chance
                    // and a freshly chosen direction.
                    prevDirection = 0;
                    continue;
                }
            }
        }
	
/*************************************************
                    Decorators
**************************************************/
        public static void RandomReplaceOne (Cell[,] grid, IntVec2 size, 
                                                        TileType tileType) {
            // Samples up to size.x*size.y random cells, repeats allowed, and turns the first
            // non-null FLOOR cell into tileType. Because sampling is with replacement, it can miss
            // FLOOR cells that do exist; if none is hit, the grid is left unchanged. Null cells
            // are skipped, so a cell no generator wrote is never filled here.
            var triedTimes = size.x * size.y;
            while (triedTimes > 0) {
                triedTimes--;
                var randCol = UnityEngine.Random.Range(0, size.x);
                var randRow = UnityEngine.Random.Range(0, size.y);
                var cell = grid[randCol, randRow];
                // Only a FLOOR cell is replaced, so a KEY placed after a CHEST can never overwrite
                // the CHEST, and a booster never replaces either.
                if (cell != null && cell.tileType == TileType.FLOOR) {
                    grid[randCol, randRow] = new Cell(tileType);
                    break;
                }
            }
        }

        /// <summary>
        /// Lays two overlapping rectangles of drawn tiles. The first has 3–4 cells per side and its
        /// corner at a random cell. The second, also 3–4 per side, is offset from it by
        /// Random.Range(2, 3), which is always 2, on each axis, multiplied by
        /// Utils.RandomSignInt(). Positions wrap with PositiveMod(size), so a rectangle near an
        /// edge continues on the opposite side.
        /// </summary>
        public static void JiggerRectGen (Cell[,] grid, IntVec2 size, 
                                                        List<KeyProb<TileType>> tileTable) {
            var minSize = new IntVec2(3,3); 
            var maxSize = new IntVec2(5,5); 

            // Random.Range(3, 5) yields 3 or 4, so maxSize itself is never reached.
            var sizeFrom = new IntVec2(
                                UnityEngine.Random.Range(minSize.x, maxSize.x),
                                UnityEngine.Random.Range(minSize.y, maxSize.y));
			var sizeTo = new IntVec2(
                                UnityEngine.Random.Range(minSize.x, maxSize.x),
                                UnityEngine.Random.Range(minSize.y, maxSize.y));
 
            var fromPos = new IntVec2(
                                UnityEngine.Random.Range(0, size.x),
                                UnityEngine.Random.Range(0, size.y));

            // Here j walks the x extent and i the y extent, the reverse of the other generators;
            // IntVec2(j, i) still keeps x first.
            for (int j = 0; j < sizeFrom.x; j++) {
                for (int i = 0; i < sizeFrom.y; i++) {
                    var pos = (fromPos + new IntVec2(j, i)).PositiveMod(size);
                    var key = KeyProb<TileType>.FetchKeyByProb(tileTable, UnityEngine.Random.value);
                    grid[pos.x, pos.y] = new Cell(key);
                }
            }

            var jitter = new IntVec2(
                UnityEngine.Random.Range(2, 3) * Utils.RandomSignInt(),
                UnityEngine.Random.Range(2, 3) * Utils.RandomSignInt()
            );
            for (int j = 0; j < sizeTo.x; j++) {
                for (int i = 0; i < sizeTo.y; i++) {
                    var pos = (fromPos + jitter + new IntVec2(j, i)).PositiveMod(size);
                    var key = KeyProb<TileType>.FetchKeyByProb(tileTable, UnityEngine.Random.value);
                    grid[pos.x, pos.y] = new Cell(key);
                }
            }
        }
        /// <summary>
        /// Overwrites every cell in the given size with a new Cell of one type. Passing a smaller
        /// size fills only the low-index corner; swampy_eater_flowers passes a height of 2 to
        /// refill just rows 0 and 1.
        /// </summary>
        public static void FillGen (Cell[,] grid,
                                IntVec2 size, 
                                TileType type) {
            for (int j = 0; j < size.y; j++) {
                for (int i = 0; i < size.x; i++) {
                    grid[i,j] = new Cell(type);
                }
            }
        }
        /// <summary>
        /// Rolls a 25% chance of a CHEST and, independently, a 12.5% chance of a KEY, each on a
        /// random FLOOR cell through RandomReplaceOne, so both, either or neither may appear. The
        /// CHEST is tried first, and since the KEY needs FLOOR, it can't land on the CHEST.
        /// </summary>
        public static void ChestAndKeySpawn (Cell[,] grid,
                                IntVec2 size, 
                                TileType type) {
            if (UnityEngine.Random.value < 0.25f) {
                RandomReplaceOne(grid, size, TileType.CHEST);
            }
            if (UnityEngine.Random.value < 0.125f) {
                RandomReplaceOne(grid, size, TileType.KEY);
            }
        }
        

		/// <summary>
		/// Uses RandomGen, so every cell of the grid is drawn from this four-entry table, with
		/// FLOOR weighted MANY and TREE weighted COVER. No decorator runs afterwards.
		/// </summary>
		public static Stage paddingStage = new Stage(
			"padding_forest",  
			26,
			FREQ.NONE, FREQ.NONE, FREQ.NONE, 0f, 1f, StageEvent.None,
			(Cell[,] grid, IntVec2 size) => {
                var tileTable = KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                    new KeyProb<TileType>(TileType.FLOOR,  TileFreq.MANY),
                    new KeyProb<TileType>(TileType.FLOWER, TileFreq.NONE),
                    new KeyProb<TileType>(TileType.HOLE,   TileFreq.NONE),
                    new KeyProb<TileType>(TileType.TREE,   TileFreq.COVER),
                });
				RandomGen(grid, size, tileTable);
			}
		);

		/// <summary>
		/// The table lists only FLOOR, and no decorator runs, so this stage never adds a chest, key
		/// or booster.
		/// </summary>
		public static Stage startingStage = new Stage(
			"starting_area", 10,
			FREQ.NONE, FREQ.NONE, FREQ.NONE, 0f, 1f, StageEvent.None,
			(Cell[,] grid, IntVec2 size) => {
                var tileTable = KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                    new KeyProb<TileType>(TileType.FLOOR,  TileFreq.MANY)
                });
				RandomGen(grid, size, tileTable);
			}
		);

		/// <summary>
		/// Each easy stage fills the whole grid with one RandomGen pass and runs no decorators, so
		/// these stages never get a chest, key or booster.
		/// </summary>
		public static List<Stage> easyStage = new List<Stage>() {
			new Stage(
				"easy_flat", 20,
				FREQ.FEW, FREQ.NONE, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
                    var tileTable = KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOOR,  TileFreq.COVER),
                        new KeyProb<TileType>(TileType.TREE,   TileFreq.MANY),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.RARE)});
					RandomGen(grid, size, tileTable);
				}
			),
			new Stage(
				"easy_water", 20,
				FREQ.RARE, FREQ.NONE, FREQ.FEW, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
                    var tileTable = KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOOR,  TileFreq.COVER),
                        new KeyProb<TileType>(TileType.HOLE,   TileFreq.SOME),
                        new KeyProb<TileType>(TileType.LOTUS_LEAF,   TileFreq.RARE),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.RARE)});
					RandomGen(grid, size, tileTable);
				}
			),
			new Stage(
				"easy_barren", 20,
				FREQ.NONE, FREQ.RARE, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
                    var tileTable = KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOOR,  TileFreq.COVER),
                        new KeyProb<TileType>(TileType.NAIL_BOARD,  TileFreq.FEW),
                        new KeyProb<TileType>(TileType.TRUNK,  TileFreq.SOME),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.RARE)});
					RandomGen(grid, size, tileTable);
				}
			),
			
		};
		/// <summary>
		/// Medium stages mostly layer several SparseGen or DenseGen tracks, then make the chest/key
		/// roll. Every stage except the first also makes a booster roll against itemProb. Where
		/// tracks cross, later calls overwrite earlier ones.
		/// </summary>
		public static List<Stage> mediumStage = new List<Stage>() {
			new Stage(
				"medium_forest_swamp", 25,
				FREQ.FEW, FREQ.NONE, FREQ.RARE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					// No FillGen runs first, so cells between the tracks keep whatever the grid
					// held when the lambda was called.
					SparseGen(grid, size, TileType.HOLE);
					SparseGen(grid, size, TileType.HOLE);
					SparseGen(grid, size, TileType.LOTUS_LEAF);
					SparseGen(grid, size, TileType.TREE);
					SparseGen(grid, size, TileType.TREE);
					SparseGen(grid, size, TileType.FLOWER);
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
				}
			),
			new Stage(
				"medium_swamp", 25,
				FREQ.NONE, FREQ.NONE, FREQ.MANY , 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					// These explicit bounds equal SparseGen's defaults: 2–3 columns and 2–4 rows
					// per step.
					SparseGen(grid, size, TileType.HOLE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.LOTUS_LEAF, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.LOTUS_LEAF, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.NAIL_BOARD, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TRUNK, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.FLOWER, 2, 4, 2, 5);
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    // Rolled once per generation. On success, one FLOOR cell becomes a BOOSTER_LOG
                    // if RandomReplaceOne manages to hit one.
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_LOG);
                    }
				}
			),
			new Stage(
				"medium_forest", 25,
				FREQ.LOTS, FREQ.NONE, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.NAIL_BOARD, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.FLOWER, 2, 4, 2, 5);
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_AXE);
                    }
				}
			),
			new Stage(
				"medium_barren_land", 30,
				FREQ.NONE, FREQ.MANY, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					// The FLOOR background is laid first, so the sparse tracks sit on it and the
					// chest, key and booster rolls have FLOOR cells to pick from.
					FillGen (grid, size, TileType.FLOOR);
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TRUNK, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TRUNK, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.NAIL_BOARD, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.NAIL_BOARD, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.FLOWER, 2, 4, 2, 5);
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_AXE);
                    }
				}
			),
			new Stage(
				"medium_eater_forest", 30,
				FREQ.MANY, FREQ.NONE, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					FillGen (grid, size, TileType.FLOOR);
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.TREE, 2, 4, 2, 5);
					SparseGen(grid, size, TileType.SHOOTER_FLOWER, 2, 4, 2, 5);
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_AXE);
                    }
				}
			),
			new Stage(
				"medium_swamp_mixed", 30,
				FREQ.FEW, FREQ.NONE, FREQ.FEW, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					FillGen (grid, size, TileType.FLOOR);
					SparseGen(grid, size, TileType.HOLE);
					SparseGen(grid, size, TileType.HOLE);
					SparseGen(grid, size, TileType.LOTUS_LEAF);
					SparseGen(grid, size, TileType.TRUNK);
					SparseGen(grid, size, TileType.SHOOTER_FLOWER);
					SparseGen(grid, size, TileType.FLOWER);
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_LOG);
                    }
				}
			),
			new Stage(
				"snake_park", 30,
				FREQ.NONE, FREQ.MANY, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					FillGen(grid, size, TileType.FLOOR);
					// Two DenseGen chains, one from TRUNK and TREE and one from TRUNK alone, form
					// close diagonal lines over the floor, with a sparse FLOWER track laid on top
					// afterwards.
					DenseGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.TRUNK, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.TREE, TileFreq.SOME)}));
					DenseGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.TRUNK, TileFreq.COVER)}));
					SparseGen(grid, size, TileType.FLOWER, 2, 4, 2, 5);
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_AXE);
                    }
				}
			),
			new Stage(
				"frog_land", 25,
				FREQ.NONE, FREQ.NONE, FREQ.MANY, 0.0f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					// FillGen runs first so the odd rows and lattice gaps stay FLOOR, which the
					// later chest, key and booster rolls need.
					FillGen(grid, size, TileType.FLOOR);
					DotGridGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.HOLE, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.FLOAT_LOG, TileFreq.TONS),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.SOME),
                        new KeyProb<TileType>(TileType.LOTUS_LEAF, TileFreq.SOME)}));
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_LOG);
                    }
				}
			),
		};
		
		/// <summary>
		/// Hard stages use either a single RandomGen pass or a FillGen background overlaid with
		/// lattice, island or bridge generators. Every one makes the chest/key roll; nail_land,
		/// trunk_land and meh_land skip the booster roll.
		/// </summary>
		public static List<Stage> hardStage = new List<Stage>() {
			new Stage(
				"hard_mix", 40,
				FREQ.MANY, FREQ.MANY, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					// A single RandomGen pass covers the whole grid, so no FillGen is needed
					// before the decorators.
					RandomGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOOR, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.HOLE, TileFreq.RARE),
                        new KeyProb<TileType>(TileType.NAIL_BOARD, TileFreq.SOME),
                        new KeyProb<TileType>(TileType.TREE, TileFreq.SOME),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.FEW)}));
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_AXE);
                    }
				}
			),
			new Stage(
				"hard_swamp", 40,
				FREQ.RARE, FREQ.NONE, FREQ.RARE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					RandomGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOOR, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.HOLE, TileFreq.SOME),
                        new KeyProb<TileType>(TileType.TREE, TileFreq.FEW),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.FEW),
                        new KeyProb<TileType>(TileType.SHOOTER_FLOWER, TileFreq.FEW),
                        new KeyProb<TileType>(TileType.LOTUS_LEAF, TileFreq.RARE)}));
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_LOG);
                    }
				}
			),
			new Stage(
				"hard_bee_forest", 40,
				FREQ.LOTS, FREQ.RARE, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
					RandomGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOOR, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.TRUNK, TileFreq.SOME),
                        new KeyProb<TileType>(TileType.TREE, TileFreq.SOME),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.FEW),
                        new KeyProb<TileType>(TileType.SHOOTER_FLOWER, TileFreq.RARE),
                    }));
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_AXE);
                    }
				}
			),
			new Stage(
				"rainny_swamp", 40,
				FREQ.RARE, FREQ.NONE, FREQ.LOTS, 0.002f, 1f, StageEvent.FrogRain,
				(Cell[,] grid, IntVec2 size) => {
					RandomGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOOR, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.HOLE, TileFreq.LOTS),
                        new KeyProb<TileType>(TileType.TREE, TileFreq.FEW),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.SOME),
                        new KeyProb<TileType>(TileType.LOTUS_LEAF, TileFreq.MANY)
                    }));
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_LOG);
                    }
				}
			),
			new Stage(
				"bunny_king_land", 50,
				FREQ.RARE, FREQ.NONE, FREQ.NONE, 0.5f, 1f, StageEvent.BunnyGiant,
				(Cell[,] grid, IntVec2 size) => {
					RandomGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOOR, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.TREE, TileFreq.LOTS),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.SOME)
                    }));
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_AXE);
                    }
				}
			),
			new Stage(
				"nail_land", 20,
				FREQ.MANY, FREQ.NONE, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
                    // The NAIL_BOARD and TRUNK lattice sits on a FLOOR fill, leaving every odd row
                    // as FLOOR.
                    FillGen(grid, size, TileType.FLOOR);
					DotGridGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.NAIL_BOARD, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.TRUNK, TileFreq.LOTS)
                    }));
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
				}
			),
			new Stage(
				"trunk_land", 20,
				FREQ.LOTS, FREQ.FEW, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
                    FillGen(grid, size, TileType.FLOOR);
					DotGridGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.TRUNK, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.MANY)
                    }));
					// The three IslandGen blobs run after the lattice, so each of their 10 writes
					// overwrites any TRUNK, FLOWER or FLOOR cell it lands on.
					IslandGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.SHOOTER_FLOWER, TileFreq.LOTS)
                    }));
					IslandGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.SHOOTER_FLOWER, TileFreq.LOTS)
                    }));
					IslandGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.SHOOTER_FLOWER, TileFreq.LOTS)
                    }));
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
				}
			),
			new Stage(
				"meh_land", 20,
				FREQ.LOTS, FREQ.FEW, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
                    FillGen(grid, size, TileType.FLOOR);
					// The same three blobs as trunk_land, laid straight onto the FLOOR background
					// with no lattice underneath.
					IslandGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.SHOOTER_FLOWER, TileFreq.LOTS)
                    }));
					IslandGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.SHOOTER_FLOWER, TileFreq.LOTS)
                    }));
					IslandGen(grid, size, KeyProb<TileType>.ToAdditive(new List<KeyProb<TileType>>() {
                        new KeyProb<TileType>(TileType.FLOWER, TileFreq.COVER),
                        new KeyProb<TileType>(TileType.SHOOTER_FLOWER, TileFreq.LOTS)
                    }));
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
				}
			),
			new Stage(
				"swampy_eater_flowers", 30,
				FREQ.NONE, FREQ.NONE, FREQ.NONE, 0.5f, 1f, StageEvent.None,
				(Cell[,] grid, IntVec2 size) => {
                    // Starts from all HOLE, so only cells that a later call writes become anything
                    // else. Each BridgeGen path touches every row.
                    FillGen(grid, size, TileType.HOLE);
					BridgeGen(grid, size, TileType.TREE);
					BridgeGen(grid, size, TileType.TREE);
					SparseGen(grid, size, TileType.SHOOTER_FLOWER, 2, 4, 2, 5);
					// The FLOOR bridges run after the TREE bridges and the SHOOTER_FLOWER track,
					// so FLOOR wins wherever they cross.
					BridgeGen(grid, size, TileType.FLOOR); 
					BridgeGen(grid, size, TileType.FLOOR);
					BridgeGen(grid, size, TileType.FLOOR);
					// A height of 2 overwrites only rows 0 and 1 across the full width, leaving a
					// FLOOR band there whatever the bridges put.
					FillGen  (grid, new IntVec2(size.x, 2), TileType.FLOOR);
                    // The chest/key and booster rolls can only hit FLOOR, so they land on the
                    // FLOOR bridges or the two refilled rows.
                    ChestAndKeySpawn(grid, size, TileType.CHEST);
                    if (UnityEngine.Random.value < itemProb) {
                        RandomReplaceOne(grid, size, TileType.BOOSTER_AXE);
                    }
				}
			)
		};
	}
}
