/*
 * Holds per-session state. Score, keys and frog count are local to the session, while coinCount
 * reads and writes the persistent PlayerData coin value directly. The constructor captures the
 * current coins and highest score, so later code can compare against them.
 */
using UnityEngine;

public class GameSession {
    public int score;
    int _coinCount;
	public int coinCount {
        get {
            return Singleton<PlayerData>.Inst.coinCount.val;
        }
        set {
            Singleton<PlayerData>.Inst.coinCount.val = value;
        }
    }
    public int prevCoinCount;
    public bool isEffectiveGame {
        get { return score >= 15; }
    }
    public int prevHighestScore;
    int _keyCount;
    public int keyCount {
        get { return _keyCount; }
        set {
            // Dispatches KeyCountChanged only on a real change, so assigning the same value fires
            // no event.
            if(_keyCount != value) {
                _keyCount = value;
                Singleton<GameEventManager>.Inst.Dispatch(GE.KeyCountChanged);
            }
        }
    }
    int _globalFrogCount;
    public int globalFrogCount {
        get { return _globalFrogCount; }
        set {
            // Clamps the count at zero, so setting -2 stores 0.
            _globalFrogCount = Mathf.Max(0, value);
        }
    }
    public GameSession() {
        this._keyCount = 0;
        this.score = 0;
        this.globalFrogCount = 0;
        this.prevCoinCount = this.coinCount;
        this.prevHighestScore = Singleton<PlayerData>.Inst.highestScore.val;
    }
}
