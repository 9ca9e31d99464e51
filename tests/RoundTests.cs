/*
 * Exercises a round of play through the Play helper. Each test starts a round and edits tiles
 * around the leader cube, which starts at column 0, row 30. It then calls the cube controller's
 * input handlers by name, advances time with Play.Wait, and checks positions, score, HUD text and
 * map tiles. Positions are compared after rounding to grid cells, with z standing for the row.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    [Fact]
    public void StartingARoundShowsTheHudArrowAndMusicAndHandsTheCubeToTheController()
    {
        Play.StartRound();

        Assert.Equal("InGameUI", Play.Top);
        InGameUI hud = Play.Find<InGameUI>();
        Assert.Equal("0", hud.scoreText.text);
        Assert.Equal("0", hud.keyText.text);
        Assert.NotNull(GameObject.Find("arrow(Clone)"));
        Assert.True(Singleton<AudioManager>.Inst.bgSource.isPlaying);
        // The leader starts on cell (0, 30), and the later tests count rows and score from that
        // row.
        Assert.Equal(new IntVec2(0, 30), Play.Leader.transform.position.RoundToInt());
    }

    [Fact]
    public void ForwardRunsNorthAndScoresEachNewRowWhileSideKeysMoveWhileHeld()
    {
        Play.StartRound();
        // Column 0 is floored ahead of the start and column -1 alongside it, so the run north and
        // the later sidestep to x = -1 both have floor under them.
        for (int row = 31; row < 50; row++) Play.SetTile(0, row, TileType.FLOOR);
        for (int row = 30; row < 50; row++) Play.SetTile(-1, row, TileType.FLOOR);

        Play.Call("CubeController", "OnForwardDown");
        Play.Wait(1f);
        // Forward again toggles the run off; the roll under way ends. A point for each new row.
        Play.Call("CubeController", "OnForwardDown");
        Play.Wait(0.3f);
        int y = Play.Leader.transform.position.RoundToInt().y;
        // The roll under way when the run is toggled off still finishes, so after about a second
        // of running the leader stops on row 34 or 35.
        Assert.InRange(y, 34, 35);
        // Stopping on row 34, for example, gives 34 - 30 = 4 points.
        Assert.Equal(y - 30, Singleton<GameManager>.Inst.session.score);
        Assert.Equal((y - 30).ToString(), Play.Find<InGameUI>().scoreText.text);
        Play.Wait(1f);
        Assert.Equal(y, Play.Leader.transform.position.RoundToInt().y);

        // A side key moves while held, then the run goes on north; sideways scores nothing.
        Play.Call("CubeController", "OnLeftDown");
        Play.Wait(0.2f);
        Play.Call("CubeController", "OnLeftUp");
        Play.Wait(0.1f);
        Assert.Equal(-1, Play.Leader.transform.position.RoundToInt().x);
        Assert.Equal(y - 30, Singleton<GameManager>.Inst.session.score);
        Play.Wait(0.5f);
        Assert.Equal(-1, Play.Leader.transform.position.RoundToInt().x);
        // The run resumes once the side key is released, so the row grows while the column stays
        // at -1.
        Assert.True(Play.Leader.transform.position.RoundToInt().y > y);
    }

    [Fact]
    public void TreesAndTrunksBlockTheWay()
    {
        Play.StartRound();
        Play.SetTile(0, 31, TileType.FLOOR);
        Play.SetTile(0, 32, TileType.TREE);
        Play.Call("CubeController", "OnForwardDown");
        Play.Wait(1f);
        // The tree on row 32 stops the run on row 31 without killing the cube.
        Assert.Equal(new IntVec2(0, 31), Play.Leader.transform.position.RoundToInt());

        Play.SetTile(-1, 31, TileType.TRUNK);
        Play.Call("CubeController", "OnLeftDown");
        Play.Wait(0.5f);
        Assert.Equal(new IntVec2(0, 31), Play.Leader.transform.position.RoundToInt());
    }

    [Fact]
    public void TheMapShowsTheRowsAheadAndDropsTheRowsLeftBehind()
    {
        Play.StartRound();
        for (int y = 31; y < 60; y++) Play.SetTile(0, y, TileType.FLOOR);
        Play.Call("CubeController", "OnForwardDown");
        Play.Wait(3f);
        int y0 = Play.Leader.transform.position.RoundToInt().y;
        Assert.True(y0 > 40);

        // Rows up to 16 ahead are built; rows more than 7 behind fall away and turn to water.
        var trees = Object.FindObjectsOfType<Tree>().Select(t => Mathf.RoundToInt(t.transform.position.z)).ToArray();
        // Trees stand at their row as z, so a rounded z gives the row of each tree.
        Assert.Contains(trees, z => z > y0 + 10);
        Assert.DoesNotContain(trees, z => z > y0 + 16);
        Play.Wait(4f);
        // By now row 30 lies far more than 7 rows behind the leader, so its tile has become a
        // hole.
        Assert.Equal(TileType.HOLE, Play.Map[new IntVec2(0, 30)].tileType);
    }

    [Fact]
    public void TheFallingEdgeChasesAnIdleCube()
    {
        Play.StartRound();
        Play.SetTile(0, 31, TileType.TREE);
        Play.Call("CubeController", "OnForwardDown");
        Play.Wait(2f);
        // The tree at (0, 31) blocks the first roll, so the leader never leaves row 30 and goes
        // idle.
        Assert.True(Play.Leader.IsIdle);

        Play.Wait(8f);
        // The falling edge reaches the idle leader: its own row turns to a hole and it falls.
        Assert.True(Play.Leader.IsFallingOrDead);
        Assert.Equal(TileType.HOLE, Play.Map[new IntVec2(0, 30)].tileType);
    }
}
