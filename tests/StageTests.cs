using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
    [Fact]
    public void MapInitHoldsTheStartTilesAndThePaddingBehindThem()
    {
        Play.Launch(seed: 7);
        Play.Wait(2.5f);
        Map map = Play.Map;

        for (int i = 0; i < 4; i++) Assert.Equal(TileType.FLOOR, map[new IntVec2(0, 30 + i)].tileType);
        Assert.Equal(TileType.FLOWER, map[new IntVec2(1, 34)].tileType);
        Assert.Equal(TileType.TRUNK, map[new IntVec2(2, 34)].tileType);
        Assert.Equal(TileType.TRUNK, map[new IntVec2(11, 34)].tileType);
        // Padding (26 rows of grass and trees), then the starting area (10 rows of grass).
        var padding = Enumerable.Range(0, 26).SelectMany(y => Enumerable.Range(0, 12).Select(x => map[new IntVec2(x, y)].tileType));
        Assert.All(padding, t => Assert.Contains(t, new[] { TileType.FLOOR, TileType.TREE }));
        Assert.Contains(TileType.TREE, padding);
        var start = Enumerable.Range(26, 10).SelectMany(y => Enumerable.Range(0, 12).Select(x => map[new IntVec2(x, y)].tileType));
        Assert.All(start, t => Assert.Contains(t, new[] { TileType.FLOOR, TileType.FLOWER, TileType.TRUNK }));
        // Rows behind the start read as holes.
        Assert.Equal(TileType.HOLE, map[new IntVec2(0, -1)].tileType);
    }

    [Fact]
    public void TheGridGrowsWhenTheLeaderEntersTheLastStage()
    {
        Play.StartRound(seed: 7);
        Assert.Null(Play.Map[new IntVec2(0, 130)]);

        // Carried along row by row: the grid is extended once the leader is in the last stage.
        int y = 36;
        for (; y < 120 && Play.Map[new IntVec2(0, 130)] == null; y++)
        {
            Play.Leader.transform.position = new Vector3(0, 0.5f, y);
            EngineLoop.Step();
        }

        Assert.InRange(y, 70, 119);
        Assert.NotNull(Play.Map[new IntVec2(0, 130)]);
        // On the way, a stage put a cube waiting ahead with its HelpMe bubble.
        TextBubble bubble = Play.Find<TextBubble>();
        Assert.NotNull(bubble);
        Assert.Equal(0.5f, bubble.GetComponentInParent<Cube>().transform.position.y, 2);
    }

    [Fact]
    public void ANewPlayerMeetsNoGiantBunnyOrFrogRainStage()
    {
        // Seed 3 draws a special stage for the fresh player: it is drawn again.
        var logs = Play.Logs();
        Play.StartRound(seed: 3);
        for (int y = 36; y < 400; y++)
        {
            Play.Leader.transform.position = new Vector3(0, 0.5f, y);
            EngineLoop.Step();
            Assert.False(Play.Find<WeatherSystem>().rain.gameObject.activeSelf);
            Assert.Null(Play.Find<BunnyKing>());
        }
        Assert.Contains("Not enough games played, skipping special levels.", logs);
    }
}
