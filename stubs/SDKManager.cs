// Stand-in for the billing SDK (SDKManager): the coin packs on sale, and purchases that the store
// answers unpaid, as a store does for a player who does not pay. Only a test's own call may make
// it answer paid.
using System;
using UnityEngine;

public class SDKManager : Singleton<SDKManager>
{
    public class CoinTier
    {
        public string productId;
        public int coinCount;
    }

    public static CoinTier[] ProductCoinTiers = new CoinTier[] {
        new CoinTier { productId = "coins_500", coinCount = 500 },
        new CoinTier { productId = "coins_1000", coinCount = 1000 },
        new CoinTier { productId = "coins_2000", coinCount = 2000 },
    };

    internal static bool answerPaidForTests;

    public void BuyCoin(int index, Action<bool> done)
    {
        Debug.Log("[Billing] purchase " + ProductCoinTiers[index].productId + ": " + (answerPaidForTests ? "paid" : "not paid"));
        done(answerPaidForTests);
    }

    public void BuyCube(string resId, Action<bool> done)
    {
        Debug.Log("[Billing] purchase cube_" + resId + ": " + (answerPaidForTests ? "paid" : "not paid"));
        done(answerPaidForTests);
    }
}
