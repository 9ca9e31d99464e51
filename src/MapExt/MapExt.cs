/*
 * Defines the data that describes a map stage: the one-off event it can fire, two tables of named
 * frequency constants, a grid cell, and a stage's settings bundle. A Stage carries spawn
 * intervals, a friend probability, a speed factor and a generator delegate that fills a Cell grid
 * given an IntVec2. Clone copies every setting into a new Stage, so a copy can be changed without
 * touching the original.
 */
using System;
using UnityEngine;
using System.Collections;

namespace MapExt
{
    /// <summary>
    /// A stage's one-off event, fired by Map.Update when the leader enters the stage.
    /// </summary>
    public enum StageEvent
    {
        None,
        BunnyGiant,
        FrogRain
    }

    /// <summary>
    /// Named fractions from full coverage (COVER = 1) down to VERY_RARE = 0.001; NONE is never
    /// assigned, so it keeps the float default of 0.
    /// </summary>
    class TileFreq
    {
        public static float COVER = 1f;
        public static float TONS = 0.4f;
        public static float LOTS = 0.2f;
        public static float MANY = 0.1f;
        public static float SOME = 0.05f;
        public static float FEW = 0.02f;
        public static float RARE = 0.005f;
        public static float VERY_RARE = 0.001f;
        public static float NONE;
    }
    /// <summary>
    /// Runs opposite to TileFreq: RARE holds the largest value (3) and LOTS the smallest nonzero
    /// one (0.25). NONE defaults to 0.
    /// </summary>
    class FREQ
    {
        public static float RARE = 3f;
        public static float FEW = 1.5f;
        public static float MANY = 0.5f;
        public static float LOTS = 0.25f;
        public static float NONE;
    }
    

    public class Cell
    {
        public TileType tileType;
        /// <summary>
        /// Never set by the constructor, so it stays null until a caller assigns a table.
        /// </summary>
        public Hashtable attrs;
        public Cell(TileType tileType)
        {
            this.tileType = tileType;
        }
    }

    public class Stage
    {
        public float beeInterval { get; private set; }
        public float scorpionInterval { get; private set; }
        public float frogInterval { get; private set; }
        /// <summary>
        /// Takes the cell grid to fill plus an IntVec2 argument; Clone hands the same delegate to
        /// the copy.
        /// </summary>
        public Action<Cell[,], IntVec2> genFunc { get; private set; }
        public float friendProb { get; private set; }
        public float speedFactor { get; private set; }
        public string name;
        public int length;
        public StageEvent randomEvent;
        /// <summary>
        /// The bee, scorpion, frog and friend arguments come in that order, which is not the order
        /// of the assignments below; Clone must pass them the same way.
        /// </summary>
        public Stage(string name, int length, float bee, float scorpion, float frog, float friend, float speedFactor, StageEvent randomEvent, Action<Cell[,], IntVec2> genFunc)
        {
            this.name = name;
            this.length = length;
            this.beeInterval = bee;
            this.scorpionInterval = scorpion;
            this.friendProb = friend;
            this.frogInterval = frog;
            this.speedFactor = speedFactor;
            this.randomEvent = randomEvent;
            this.genFunc = genFunc;
        }

        public Stage Clone()
        {
            // The argument order matches the constructor signature, so each setting lands back in
            // its own property.
            return new Stage(name, length, beeInterval, scorpionInterval, frogInterval, friendProb, speedFactor, randomEvent, genFunc);
        }
    }
}
