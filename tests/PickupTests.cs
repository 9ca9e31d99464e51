/*
 * Tests for things the leader picks up on its way: coins, keys, chests and boosters. Each starts a
 * fresh round on seed 1, lays out tiles with Play.Path and runs north with Play.RunTo, then checks
 * map tiles, the session, PlayerData and the HUD.
 */
using UnityEngine;
using Xunit;

public class PickupTests
{
    [Fact]
    public void AFlowerGivesOneOrTwoCoinsToTheHudAndThePlayer()
    {
        Play.StartRound();
        // Holding right for 0.2 seconds moves the leader one column over. The seed-1 map is
        // expected to have a flower there, and the tile it stood on becomes floor.
        Play.Call("CubeController", "OnRightDown");
        Play.Wait(0.2f);
        Play.Call("CubeController", "OnRightUp");
        Play.Wait(1.2f);

        Assert.True(Play.Leader.transform.position.z > 34);
        Assert.Equal(TileType.FLOOR, Play.Map[new IntVec2(1, 34)].tileType);
        int coins = Singleton<PlayerData>.Inst.coinCount.val;
        Assert.InRange(coins, 1, 2);
        Assert.Equal(coins.ToString(), Play.Find<InGameUI>().coinText.text);
    }

    [Fact]
    public void AChestWithoutAKeyShowsNeedKeyAndWithOneOpensAndPoursCoins()
    {
        Play.StartRound();
        // A chest comes before the key and another after it, so the same path checks both cases.
        Play.Path(0, 31, 56, (46, TileType.CHEST), (49, TileType.KEY), (52, TileType.CHEST));

        Play.RunTo(47);
        // Without a key the first chest shows a NeedKey object and stays a chest.
        Assert.NotNull(GameObject.Find("NeedKey(Clone)"));
        Assert.Equal(TileType.CHEST, Play.Map[new IntVec2(0, 46)].tileType);

        Play.RunTo(50);
        Assert.Equal(1, Play.Session.keyCount);
        Assert.Equal("1", Play.Find<InGameUI>().keyText.text);

        Play.RunTo(53);
        Play.Wait(2f);
        Assert.Equal(0, Play.Session.keyCount);
        Assert.Equal(TileType.FLOOR, Play.Map[new IntVec2(0, 52)].tileType);
        // Opening the second chest uses up the key and pays 25 to 49 coins.
        Assert.InRange(Singleton<PlayerData>.Inst.coinCount.val, 25, 49);
    }

    [Fact]
    public void TheAxeCutsTreesInTheWayUntilItExpires()
    {
        Play.StartRound();
        Play.Path(0, 31, 60, (48, TileType.BOOSTER_AXE), (50, TileType.TREE));

        Play.RunTo(51);
        Assert.Equal(TileType.FLOOR, Play.Map[new IntVec2(0, 50)].tileType);
        Booster axe = Play.Find<Booster>();
        Assert.Equal(CubeSkill.TreeStomper, axe.boosterSkill);
        // The axe booster carries the TreeStomper skill and floats at height 1.8.
        Assert.Equal(1.8f, axe.transform.position.y, 2);

        Play.Wait(7f);
        // Seven seconds later the booster is gone.
        Assert.Null(Play.Find<Booster>());
        Play.SetTile(0, 53, TileType.TREE);
        Play.RunTo(53, 2f);
        // Without the axe, the tree at row 53 stops the leader at row 52.
        Assert.Equal(52, Play.Leader.transform.position.RoundToInt().y);
    }

    [Fact]
    public void TheLogBridgesWater()
    {
        Play.StartRound();
        Play.Path(0, 31, 60, (48, TileType.BOOSTER_LOG), (50, TileType.HOLE));

        Play.RunTo(52);
        // The log booster turns the hole into a floating log that the leader crosses without
        // falling.
        Assert.Equal(TileType.FLOAT_LOG, Play.Map[new IntVec2(0, 50)].tileType);
        Assert.False(Play.Leader.IsFallingOrDead);
        Assert.True(Play.Leader.transform.position.z >= 52);
    }
}
