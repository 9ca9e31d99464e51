/*
 * Checks each cube skill by starting a round with one named cube as leader, laying tiles ahead of
 * it, and then stepping the engine, waiting or running to a row. Row reads the leader's grid row,
 * and EnemyBulletAt builds a hostile straight bullet that a test can aim at the leader. Results
 * are read from positions, hit points, coin counts, map tiles and the objects left in the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SkillTests
{
    /// <summary>
    /// Rounds the leader's position to a grid cell and returns its y, which is taken from the z
    /// coordinate, the row.
    /// </summary>
    static int Row { get { return Play.Leader.transform.position.RoundToInt().y; } }

    /// <summary>
    /// Loads the flower bullet object, adds a BulletStraight, and starts it at the given cell at
    /// height 0.5 moving along direction. The two numbers and the "EnemyBullet" name are passed
    /// straight to Init.
    /// </summary>
    static BulletStraight EnemyBulletAt(int x, int y, Vector3 direction)
    {
        GameObject o = Utils.MakeResObj<GameObject>("Floors/flower_bullet");
        BulletStraight bullet = o.AddComponent<BulletStraight>();
        bullet.Init(new Vector3(x, 0.5f, y), direction, 3, 4, "EnemyBullet");
        return bullet;
    }

    [Fact]
    public void CastleShootsArrowsAndBronmanAFistEveryFourthStepAndTheyKillTheEnemiesTheyHit()
    {
        Play.StartRoundWith("castle");
        Play.SetTile(0, 31, TileType.TREE);
        var arrows = new System.Collections.Generic.HashSet<BulletStraight>();
        // With the way blocked by a tree, 210 engine steps collect every straight bullet seen. The
        // castle fires 3 or 4 arrows in that time, all on the PlayerBullet layer.
        for (int i = 0; i < 210; i++)
        {
            EngineLoop.Step();
            arrows.UnionWith(Object.FindObjectsOfType<BulletStraight>());
        }
        Assert.InRange(arrows.Count, 3, 4);
        Assert.All(arrows, a => Assert.Equal(LayerMask.NameToLayer("PlayerBullet"), a.gameObject.layer));
        // An arrow kills the bee in its way.
        BulletStraight arrow = null;
        while ((arrow = Object.FindObjectsOfType<BulletStraight>().FirstOrDefault(a => !arrows.Contains(a))) == null) EngineLoop.Step();
        GameObject bee = Play.Map.CreateBee(new IntVec2(0, 33), new IntVec2(0, 1));
        bee.GetComponent<Bee>().velocity = Vector3.zero;
        // The bee is stopped and set 2 units ahead along the arrow's flight, so the arrow must
        // reach it.
        bee.transform.position = arrow.transform.position + arrow.transform.forward * 2;
        Play.Wait(0.5f);
        Assert.True(bee == null || !bee.activeInHierarchy);

        Play.StartRoundWith("bronman");
        Play.Path(0, 31, 40);
        Play.Call("CubeController", "OnForwardDown");
        while (Play.Leader.transform.position.z < 33) EngineLoop.Step();
        Assert.Null(GameObject.Find("bullet_fist(Clone)"));
        while (Play.Leader.transform.position.z < 34) EngineLoop.Step();
        Assert.NotNull(GameObject.Find("bullet_fist(Clone)"));
        // The fist kills the shooter flower ahead.
        Play.Call("CubeController", "OnForwardDown");
        Play.SetTile(0, 38, TileType.SHOOTER_FLOWER);
        ShooterFlower flower = Play.Map.CreateShooterFlower(new IntVec2(0, 38)).GetComponentInChildren<ShooterFlower>();
        Play.Wait(0.7f);
        Assert.True(flower == null || !flower.gameObject.activeInHierarchy);
        // Killing the flower turns its tile back into floor.
        Assert.Equal(TileType.FLOOR, Play.Map[new IntVec2(0, 38)].tileType);

        // Five fists in the chain shoot on every step.
        Play.StartRoundWith("bronman");
        Play.Path(0, 31, 40);
        // Four more bronman cubes are spawned beside the leader on rows 31 and 32. After RunTo(32)
        // all five chain members have FistShooter and a fist is already flying.
        foreach (var (x, y) in new[] { (1, 31), (-1, 31), (1, 32), (-1, 32) }) Play.SpawnCube("bronman", x, y);
        Play.RunTo(32);
        Assert.Equal(5, Singleton<CubeController>.Inst.CountMemberSkill(CubeSkill.FistShooter));
        Assert.NotNull(GameObject.Find("bullet_fist(Clone)"));
    }

    [Fact]
    public void CatTakesOneHitAndRecoversInFiveSeconds()
    {
        Play.StartRoundWith("cat");
        // The cat starts with 2 hp. The bee coming down column 0 takes one, and within 5 s it is
        // back to 2.
        Assert.Equal(2, Play.Leader.hp);
        Play.Map.CreateBee(new IntVec2(0, 33), new IntVec2(0, -1));
        Play.Wait(2f);
        Assert.Equal(1, Play.Leader.hp);
        Play.Wait(4f);
        Assert.Equal(2, Play.Leader.hp);
        // Its ripple goes with it.
        Assert.NotNull(GameObject.Find("QuantumRippleParticle(Clone)"));
        // Hurt(2) takes both hit points, and the ripple that goes with the cat is gone within 0.1
        // s.
        Play.Leader.Hurt(2);
        Play.Wait(0.1f);
        Assert.Null(GameObject.Find("QuantumRippleParticle(Clone)"));
    }

    [Fact]
    public void ChickenEatsShooterFlowersForCoins()
    {
        Play.StartRoundWith("chicken");
        Play.Path(0, 31, 40);
        Play.Map.CreateShooterFlower(new IntVec2(0, 32));
        Play.RunTo(33);
        Assert.False(Play.Leader == null);
        // Eating the flower gives 1 or 2 coins, and the chicken survives it.
        Assert.InRange(Singleton<PlayerData>.Inst.coinCount.val, 1, 2);
    }

    [Fact]
    public void GhostPassesTreesAndTrunksWhilePanzerCutsTheTreeAhead()
    {
        Play.StartRoundWith("ghost");
        Play.Path(0, 31, 40, (32, TileType.TREE), (34, TileType.TRUNK));
        Play.RunTo(35);
        Assert.True(Row >= 35);
        // The ghost passes the tree, which stays standing, while the panzer's run turns the tree
        // on row 32 into floor.
        Assert.Equal(TileType.TREE, Play.Map[new IntVec2(0, 32)].tileType);

        Play.StartRoundWith("panzer");
        Play.Path(0, 31, 40, (32, TileType.TREE));
        Play.RunTo(33);
        Assert.True(Row >= 33);
        Assert.Equal(TileType.FLOOR, Play.Map[new IntVec2(0, 32)].tileType);
    }

    [Fact]
    public void TwinsComeInPairs()
    {
        Play.StartRoundWith("gou01");
        Cube twin = Object.FindObjectsOfType<Cube>().Single(c => c != Play.Leader);
        // Starting with gou01 puts a second cube at (2, 30), two columns right of the leader, and
        // the leader itself has no skill.
        Assert.Equal(new IntVec2(2, 30), twin.transform.position.RoundToInt());
        Assert.Equal(CubeSkill.None, Play.Leader.skill);
    }

    [Fact]
    public void TurtleStompsBeesUnhurt()
    {
        Play.StartRoundWith("turtle");
        Play.Map.CreateBee(new IntVec2(0, 33), new IntVec2(0, -1));
        Play.Wait(2f);
        // The turtle keeps its single hit point and the bee is gone.
        Assert.Equal(1, Play.Leader.hp);
        Assert.Null(Play.Find<Bee>());
    }

    [Fact]
    public void PenguinCollectsUpToFiveCoinsAFlower()
    {
        Play.StartRoundWith("penguin");
        Play.Path(0, 31, 58, (48, TileType.FLOWER), (50, TileType.FLOWER), (52, TileType.FLOWER), (54, TileType.FLOWER), (56, TileType.FLOWER));
        Play.RunTo(57);
        // Five flowers give at most 10 coins to any other cube.
        Assert.InRange(Singleton<PlayerData>.Inst.coinCount.val, 11, 25);
    }

    [Fact]
    public void AlienWarpsTimeWhenItDies()
    {
        Play.StartRoundWith("alien");
        Play.Path(0, 31, 31, (32, TileType.NAIL_BOARD));
        Material shock = Play.Find<EffectRunner>().shockMat;
        Play.RunTo(32);
        Play.Wait(0.5f);
        // Half a second after the death on the nail board, time runs at about two thirds speed,
        // the camera's size has dropped from 7 to 6.5, and the shock material's _StartTime is set.
        // Five seconds later both time and camera are back near normal.
        Assert.InRange(Time.timeScale, 0.65f, 0.67f);
        Assert.Equal(6.5f, Camera.main.orthographicSize, 1);
        Assert.True(shock.GetFloat("_StartTime") > 0);

        Play.Wait(5f);
        Assert.InRange(Time.timeScale, 0.98f, 1f);
        Assert.Equal(7f, Camera.main.orthographicSize, 1);
    }

    [Fact]
    public void PrincessTurnsHarmlessFrogsToGold()
    {
        Play.StartRoundWith("princess");
        Play.Path(0, 31, 40);
        // StartWithRain drops the frog at row 33 on the path. 0.7 s later it is harmless, so
        // running into it gives 1 or 2 coins and the leader lives.
        Frog frog = Play.Map.CreateFrog(new IntVec2(0, 33), Vector3.back).GetComponent<Frog>();
        frog.StartWithRain(new Vector3(0, 0.5f, 33));
        Play.Wait(0.7f);
        Assert.True(frog.IsHarmless);
        Play.RunTo(33);
        Play.Wait(0.3f);
        Assert.False(Play.Leader == null);
        Assert.InRange(Singleton<PlayerData>.Inst.coinCount.val, 1, 2);
    }

    [Fact]
    public void TreantPlantsTreesBehindTheChain()
    {
        Play.StartRoundWith("treant");
        Play.Path(0, 31, 40);
        Play.RunTo(33);
        Assert.Equal(TileType.TREE, Play.Map[new IntVec2(0, 31)].tileType);
        // After the run to row 33, rows 31 and 32 behind the chain have become trees.
        Assert.Equal(TileType.TREE, Play.Map[new IntVec2(0, 32)].tileType);
    }

    [Fact]
    public void LionsDyingScreamKillsEveryEnemy()
    {
        Play.StartRoundWith("lion");
        Play.Path(0, 31, 31, (32, TileType.NAIL_BOARD));
        // The bee and snake sit off the path. When the lion dies on the nail board at row 32, it
        // sends out a BarWave that removes both.
        Play.Map.CreateBee(new IntVec2(-5, 40), new IntVec2(1, 0));
        Play.Map.CreateSnake(new IntVec2(3, 38), new IntVec2(0, -1));
        Play.RunTo(32);
        Assert.NotNull(Play.Find<BarWave>());
        Assert.Null(Play.Find<Bee>());
        Assert.Null(Play.Find<Snake>());
    }

    [Fact]
    public void OwlRollsFaster()
    {
        Play.StartRoundWith("owl");
        Play.Path(0, 31, 60);
        Play.Call("CubeController", "OnForwardDown");
        Play.Wait(2f);
        // 0.25 s a roll for others (about 8 rows in 2 s); 0.1875 s for the owl.
        Assert.True(Row >= 40);
    }

    [Fact]
    public void KnightTakesNoHarmFromEnemyBulletsThatBoxWouldFeel()
    {
        Play.StartRoundWith("knight");
        EnemyBulletAt(0, 33, Vector3.back);
        Play.Wait(1.5f);
        // The same enemy bullet that leaves the knight alive kills the default cube started by
        // StartRound.
        Assert.False(Play.Leader == null);

        Play.StartRound();
        EnemyBulletAt(0, 33, Vector3.back);
        Play.Wait(1.5f);
        Assert.True(Play.Leader == null);
    }

    [Fact]
    public void GodzillaCrushesNailsAndBeaverBridgesWater()
    {
        Play.StartRoundWith("godzilla");
        Play.Path(0, 31, 40, (32, TileType.NAIL_BOARD));
        Play.RunTo(33);
        // Godzilla crushes the nail board on row 32 and lives. The beaver's run turns the hole on
        // row 48 into a floating log, and it does not fall.
        Assert.Equal(TileType.NAIL_BOARD_CRUSHED, Play.Map[new IntVec2(0, 32)].tileType);
        Assert.False(Play.Leader == null);

        Play.StartRoundWith("beaver");
        Play.Path(0, 31, 60, (48, TileType.HOLE));
        Play.RunTo(49);
        Assert.Equal(TileType.FLOAT_LOG, Play.Map[new IntVec2(0, 48)].tileType);
        Assert.False(Play.Leader.IsFallingOrDead);
    }
}
