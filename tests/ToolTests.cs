/*
 * Covers development tools: the showcase scene that rolls cubes one after another, the map preview
 * built and cleared through Map's editor methods, the memory log lines, and the pattern
 * background's material values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolTests
{
    [Fact]
    public void TheShowcaseRollsEachCubeInTurn()
    {
        EngineLoop.ClearScene();
        GameScene.BuildShowcase();
        // Nothing rolls before 5 s. By 5.2 s the box, which has no Cube component, turns its
        // anchor/default model, and about 5 s later it is gone and the castle rolls instead.
        Play.Wait(4.9f);
        Assert.Null(Play.Find<TestRoll>());

        Play.Wait(0.3f);
        TestRoll box = Play.Find<TestRoll>();
        Assert.Equal("box(Clone)", box.name);
        Assert.Null(box.GetComponent<Cube>());
        Quaternion before = box.transform.Find("anchor/default").localRotation;
        Play.Wait(0.3f);
        Assert.NotEqual(before, box.transform.Find("anchor/default").localRotation);

        Play.Wait(5f);
        Assert.True(box == null);
        Assert.Equal("castle(Clone)", Play.Find<TestRoll>().name);
    }

    [Fact]
    public void TheEditorMapPreviewShowsAWholeBlockAndClearsIt()
    {
        Play.Launch();
        Play.Wait(2.5f);
        Map map = Play.Map;
        Play.Call("Map", "InEditorInit");
        // Every cell of the block's stages (they fill all but its last rows) gets its tile.
        int rows = Enumerable.Range(0, 120).Count(y => map[new IntVec2(0, y)] != null);
        // The preview fills between 70 and 119 of the first 120 rows, and each filled row adds 12
        // tile children, one per column.
        Assert.InRange(rows, 70, 119);
        Assert.Equal(rows * 12, map.transform.childCount);
        Assert.Equal(TileType.FLOWER, map[new IntVec2(1, 34)].tileType);

        Play.Call("Map", "InEditorClear");
        Assert.Equal(0, map.transform.childCount);
    }

    [Fact]
    public void MemoryFiguresArePrintedAndThePatternBackgroundFitsItsRect()
    {
        var logs = Play.Logs();
        Play.Launch();
        Play.Wait(0.1f);
        Play.Call("Utils", "DumpMemoryStats");
        Assert.Contains(logs, l => l.StartsWith("mono heap used: "));
        // The memory dump writes five lines starting with "mono heap" or "total ".
        Assert.Equal(5, logs.Count(l => l.StartsWith("mono heap") || l.StartsWith("total ")));

        PatternBackground background = Play.Find<PatternBackground>();
        Material material = background.GetComponent<Image>().material;
        // Aspect is 1920/1080. SetAlpha sets the w of both colors to 0.25 and leaves the x of
        // _BGColor at 0.45.
        Assert.Equal(1920f / 1080f, material.GetFloat("Aspect"), 3);
        background.SetAlpha(0.25f);
        Assert.Equal(0.25f, material.GetVector("_BGColor").w);
        Assert.Equal(0.25f, material.GetVector("_FrontColor").w);
        Assert.Equal(0.45f, material.GetVector("_BGColor").x);
    }
}
