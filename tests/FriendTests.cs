/*
 * One test checks the rule that a cube waiting on the map joins the leader's chain when the leader
 * reaches it, follows one row behind, doubles the points per row and takes over when the leader
 * dies.
 */
using UnityEngine;
using Xunit;

public class FriendTests
{
    [Fact]
    public void ACubeMetJoinsTheChainFollowsRaisesTheFactorAndLeadsWhenTheLeaderDies()
    {
        Play.StartRound();
        Play.Path(0, 31, 45);
        Cube friend = Play.SpawnCube("cat", 1, 31);
        // A HelpMe object is put under the waiting cube, and the test checks that the friend has
        // no TextBubble child once met.
        Object.Instantiate(Resources.Load<GameObject>("HelpMe")).transform.SetParent(friend.transform);

        Play.RunTo(31);
        Play.Wait(0.3f);
        Assert.Null(friend.GetComponentInChildren<TextBubble>());
        InGameUI hud = Play.Find<InGameUI>();
        Assert.True(hud.fontEffectMasks[0].activeSelf);
        Assert.Equal(1.04f, Singleton<AudioManager>.Inst.bgSource.pitch, 3);

        int score = Play.Session.score, y = Play.Leader.transform.position.RoundToInt().y;
        Play.RunTo(y + 3);
        int rows = Play.Leader.transform.position.RoundToInt().y - y;
        // After joining, each row run is worth 2 points: for 3 rows the score rises by 6.
        Assert.Equal(score + rows * 2, Play.Session.score);
        Assert.Equal(Play.Leader.transform.position.RoundToInt() - new IntVec2(0, 1), friend.transform.position.RoundToInt());

        // One point of damage kills the one-hp leader, and the follower becomes the leader.
        Play.Leader.Hurt(1);
        Assert.Same(friend, Play.Leader);
    }
}
