/*
 * Tests for tiles and creatures that stop, swallow or kill the leader. Most build a short path
 * with Play.Path and Play.SetTile on a fresh round and then run with Play.RunTo. Hazards that
 * appear on their own are looked for by CarryUntil, which moves the leader across stages and seeds
 * until the check passes. Death is read as Play.Leader == null, which relies on Unity's ==
 * treating a destroyed object as null.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HazardTests
{
    [Fact]
    public void WaterSwallowsTheCubeWhoseFloatingBodyMakesTheTileSolid()
    {
        Play.StartRound();
        // The hole sits two rows past the first path row, so the cube walks into it.
        Play.Path(0, 31, 40, (33, TileType.HOLE));
        Play.RunTo(33);

        Cube cube = Play.Find<Cube>();
        Assert.True(cube.IsFalling);
        // While the cube floats in it, the map treats the water cell as solid, not hollow.
        Assert.False(Play.Map.IsHollowAt(new IntVec2(0, 33)));
        Play.Wait(1f);
        // After a second the cube has sunk to −0.5 and the continue screen is offered.
        Assert.Equal(-0.5f, cube.transform.position.y, 2);
        Assert.Equal("ContinueUI", Play.Top);
    }

    [Fact]
    public void NailBoardsKillAOneHpCube()
    {
        Play.StartRound();
        Play.Path(0, 31, 40, (33, TileType.NAIL_BOARD));
        Play.RunTo(33);
        // A nail board kills a one-hp cube at once, and no Cube objects remain.
        Assert.True(Play.Leader == null);
        Assert.Empty(Object.FindObjectsOfType<Cube>());
    }

    [Fact]
    public void UnstableFloorShakesThenGivesWay()
    {
        Play.StartRound();
        // The tree right after the unstable floor stops the run with the leader standing on it.
        Play.Path(0, 31, 60, (50, TileType.UNSTABLE_FLOOR), (51, TileType.TREE));
        var logs = Play.Logs();
        Play.RunTo(50);
        // The log is checked for the error line the tile swap could print.
        Assert.DoesNotContain(logs, l => l.Contains("created tile is null"));
        Assert.Equal(TileType.UNSTABLE_FLOOR_SHAKING, Play.Map[new IntVec2(0, 50)].tileType);
        Assert.False(Play.Leader.IsFalling);

        // 1.5 seconds lets the shaking floor turn into a hole under the leader.
        Play.Wait(1.5f);
        Assert.Equal(TileType.HOLE, Play.Map[new IntVec2(0, 50)].tileType);
        Assert.True(Play.Leader.IsFalling);
    }

    [Fact]
    public void ABeeThatFliesIntoTheCubeHurtsItAndDies()
    {
        Play.StartRound();
        // The bee starts three rows ahead of the start tile and flies toward it, where the leader
        // waits without moving.
        Play.Map.CreateBee(new IntVec2(0, 33), new IntVec2(0, -1));
        Play.Wait(2f);
        Assert.True(Play.Leader == null);
        Assert.Null(Play.Find<Bee>());
    }

    /// <summary>Carries the leader on through the stages, a row every rowSeconds, until found.</summary>
    static void CarryUntil(System.Func<bool> found, string prefs = null, float rowSeconds = 0.5f)
    {
        // The first launch comes before the first look, so nothing is found in an earlier test's scene.
        for (int seed = 1; seed == 1 || seed < 20 && !found(); seed++)
        {
            // Each seed is a new launch, so stage contents differ between tries.
            Play.StartRound(seed, prefs);
            for (int y = 36; y < 400 && Play.Leader != null && !found(); y++)
            {
                // The leader is placed on row y directly, with row y on the z axis, so no input is
                // needed to move it.
                Play.Leader.transform.position = new Vector3(0, 0.5f, y);
                Play.Wait(rowSeconds);
            }
        }
        // The check fails if seeds 1 to 19 all end without the condition.
        Assert.True(found());
    }

    [Fact]
    public void BeesComeByTheStageInterval()
    {
        CarryUntil(() => Play.Find<Bee>() != null);
        Bee bee = Play.Find<Bee>();
        // A bee found this way flies at a speed of at least 1.5.
        Assert.True(bee.velocity.magnitude >= 1.5f);
    }

    [Fact]
    public void SnakesComeAheadOnAFreeTileFacingTheLeader()
    {
        CarryUntil(() => Play.Find<Snake>() != null);
        Snake snake = Play.Find<Snake>();
        // The snake appears 2 to 14 units ahead of the leader on z, on a cell the map does not
        // call hollow.
        Assert.InRange(snake.transform.position.z - Play.Leader.transform.position.z, 2, 14);
        Assert.False(Play.Map.IsHollowAt(snake.transform.position.RoundToInt()));
        Vector3 facing = snake.transform.forward;
        // Facing along x or z only means the snake never faces diagonally.
        Assert.True(Mathf.Abs(facing.x) < 0.01f || Mathf.Abs(facing.z) < 0.01f);
    }

    [Fact]
    public void ASnakeMetHurtsAndDies()
    {
        Play.StartRound();
        Play.Path(0, 31, 40);
        // The snake is made one row ahead, facing back toward the leader's way.
        GameObject snake = Play.Map.CreateSnake(new IntVec2(0, 32), new IntVec2(0, -1));
        Play.RunTo(32);
        Assert.True(Play.Leader == null);
        // The snake's GameObject was destroyed on contact, which Unity's == reports as null.
        Assert.True(snake == null);
    }

    [Fact]
    public void AShooterFlowerShootsAtTheLeaderInRange()
    {
        Play.StartRound();
        // A tree at row 31 keeps the leader on the start tile while the flower fires.
        Play.SetTile(0, 31, TileType.TREE);
        Play.Map.CreateShooterFlower(new IntVec2(0, 35));
        // The flower's bullet passes a bee on its way.
        GameObject bee = Play.Map.CreateBee(new IntVec2(0, 33), new IntVec2(0, 1));
        // The bee is stopped in place between the flower at row 35 and the leader at row 30.
        bee.GetComponent<Bee>().velocity = Vector3.zero;
        for (int i = 0; i < 300 && Play.Find<BulletStraight>() == null; i++) EngineLoop.Step();
        BulletStraight bullet = Play.Find<BulletStraight>();
        Assert.NotNull(bullet);
        Assert.Equal(LayerMask.NameToLayer("EnemyBullet"), bullet.gameObject.layer);
        Play.Wait(1f);
        // A second later the bullet is past row 32.5 and the bee is still active, so the bullet
        // went through it.
        Assert.True(bullet.transform.position.z < 32.5f && bee.activeInHierarchy);
        Play.Wait(1f);
        Assert.True(Play.Leader == null);
    }

    [Fact]
    public void ALotusLeafSendsFrogsAtTheLeader()
    {
        Play.StartRound();
        // The tree at row 35 stops the leader at row 34, two rows short of the leaf's row.
        Play.Path(0, 31, 34, (35, TileType.TREE));
        // The leaf lies five columns to the leader's left.
        Play.SetTile(-5, 36, TileType.LOTUS_LEAF);
        Play.Map.CreateLotusLeaf(new IntVec2(-5, 36));
        Play.RunTo(34);
        // The first frog faces the leader along the longer way, to its right.
        Frog first = null;
        for (int i = 0; i < 240 && first == null; i++) { EngineLoop.Step(); first = Play.Find<Frog>(); }
        // A forward x of 1 means the first frog faces the +x direction, toward the leader's
        // column.
        Assert.Equal(1f, first.transform.forward.x, 2);
        Play.Wait(4f);

        // Over those four seconds the session has counted between one and four frogs.
        Assert.InRange(Play.Session.globalFrogCount, 1, 4);
        // Off the leaf, hopping at the leader (or it got there).
        Assert.True(Play.Leader == null || Object.FindObjectsOfType<Frog>().Any(f => f.transform.position.RoundToInt() != new IntVec2(-5, 36)));
    }

    [Fact]
    public void TheGiantBunnyJumpsAtTheLeaderCutsTreesWhereItLandsAndKillsOnContact()
    {
        // Where it lands is random: clear of the leader on some seeds, on top of it on others.
        bool landedClear = false, landedOnLeader = false;
        // Each seed is tried until both landings have been seen, up to seed 9.
        for (int seed = 1; seed < 10 && !(landedClear && landedOnLeader); seed++)
        {
            Play.StartRound(seed);
            Play.Path(0, 31, 31, (32, TileType.TREE));
            Play.RunTo(31);
            // Trees fill columns −3 to 3 on rows 32 to 35, so wherever the bunny lands it lands on
            // trees.
            for (int x = -3; x <= 3; x++)
                for (int y = 32; y <= 35; y++) Play.SetTile(x, y, TileType.TREE);

            GameObject bunny = Play.Map.CreateBunnyKing(new IntVec2(0, 38), Vector3.back);
            bunny.GetComponent<BunnyKing>().StartWithAlert();
            Play.Wait(4f);

            // The jump toward the leader ends between rows 32 and 33.
            Assert.InRange(bunny.transform.position.z, 32, 33);
            if (Play.Leader != null)
            {
                landedClear = true;
                // Both the landing cell and its neighbour at (+1, +1) are floor, so the trees
                // under the bunny were cut.
                Assert.Equal(TileType.FLOOR, Play.Map[bunny.transform.position.RoundToInt()].tileType);
                Assert.Equal(TileType.FLOOR, Play.Map[bunny.transform.position.RoundToInt() + new IntVec2(1, 1)].tileType);
            }
            else landedOnLeader = true;
        }
        Assert.True(landedClear && landedOnLeader);
    }

    [Fact]
    public void FrogsRainInTheRainStagesWhileItRains()
    {
        string prefs = Play.NewPrefsFile();
        // The prefs are written as raw JSON with effectGameCount 9 for the rain stages.
        System.IO.File.WriteAllText(prefs, "{\"effectGameCount\": 9}");
        // Passing 0 for rowSeconds moves the leader on with no wait between rows.
        CarryUntil(() => Play.Find<WeatherSystem>() != null && Play.Find<WeatherSystem>().rain.gameObject.activeSelf, prefs, 0f);
        WeatherSystem weather = Play.Find<WeatherSystem>();
        Play.Wait(1.5f);
        Assert.NotEmpty(Object.FindObjectsOfType<Frog>());

        // Thirty seconds later the rain object has been switched off.
        Play.Wait(30f);
        Assert.False(weather.rain.gameObject.activeSelf);
    }
}
