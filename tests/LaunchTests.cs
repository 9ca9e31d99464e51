/*
 * A fresh launch shows the loading screen, then after 2.5 seconds the preview with the default box
 * cube on the start tile.
 */
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LoadingScreenGivesWayToThePreviewWithTheActiveCubeOnTheStartTile()
    {
        Play.Launch();
        Assert.Equal("LoadingUI", Play.Top);
        Assert.StartsWith("Loading", Play.Find<LoadingUI>().loadingText.text);

        Play.Wait(2.5f);

        Assert.Equal("PreviewUI", Play.Top);
        Assert.Null(Play.Find<LoadingUI>());
        Cube cube = Play.Find<Cube>();
        Assert.Equal("box", cube.spec.resId);
        // RoundToInt maps the position's z to the IntVec2 y, so the cube is on row 30.
        Assert.Equal(new IntVec2(0, 30), cube.transform.position.RoundToInt());
    }
}
