/*
 * Plays one round through the Play helper: the first death shows ContinueUI and stops the music,
 * continuing removes the bee and puts a new box cube on a floor tile at row 33, and a second death
 * shows EndGameUI with the round's score on the leaderboard.
 */
using GooglePlayGames;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class DeathTests
{
    [Fact]
    public void TheFirstDeathOffersAContinueThatBringsANewCubeAheadTheSecondEndsTheRound()
    {
        Play.StartRound();
        GoogleGameCenter.Inst.Authenticate();
        Play.Path(0, 31, 31, (32, TileType.NAIL_BOARD));
        Play.Map.CreateBee(new IntVec2(-6, 45), new IntVec2(1, 0));
        Play.RunTo(32);
        Play.Wait(1.1f);
        Assert.Equal("ContinueUI", Play.Top);
        Assert.False(Singleton<AudioManager>.Inst.bgSource.isPlaying);

        Play.Call("ContinueUI", "OnClickContinue");
        Assert.Null(Play.Find<Bee>());
        Play.Wait(0.6f);
        Cube cube = Play.Leader;
        Assert.Equal("box", cube.spec.resId);
        IntVec2 spawn = cube.transform.position.RoundToInt();
        Assert.Equal(33, spawn.y);
        Assert.Equal(TileType.FLOOR, Play.Map[spawn].tileType);
        Assert.True(Singleton<AudioManager>.Inst.bgSource.isPlaying);
        Assert.Equal("InGameUI", Play.Top);

        // The score is read before the second hit, so the check below shows that the posted value
        // is the score the round had then.
        int score = Play.Session.score;
        cube.Hurt(1);
        Play.Wait(1.1f);
        Assert.Equal("EndGameUI", Play.Top);
        IScore[] posted = null;
        PlayGamesPlatform.Instance.LoadScores("LEADERBOARD_ID_PLACEHOLDER", scores => posted = scores);
        Assert.Equal(score, posted.Single().value);
    }
}
