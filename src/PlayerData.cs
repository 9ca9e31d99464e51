/*
 * Keeps the player's persistent state as values backed by PlayerPrefs, with properties that turn
 * stored ints into bools, a language enum and a clamped ad score. Cube ownership is one JSON map
 * in a single pref; it loads on first use and is rewritten whole on each change. AddSessionResult
 * folds a finished game into the best score and the game counts.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class PlayerData : Singleton<PlayerData> {
    public PrefIntValue coinCount = new PrefIntValue("coinCount", 0);
    public PrefIntValue highestScore = new PrefIntValue("highest", 0);

    public PrefIntValue freeCubeCount = new PrefIntValue("freeCubeCount", 0);
    public PrefIntValue rated = new PrefIntValue("rated", 0);
    public PrefIntValue gameCount = new PrefIntValue("gameCount", 0);
    public PrefIntValue effectiveGameCount = new PrefIntValue("effectGameCount", 0);
    public PrefStrValue activeCubeResId = new PrefStrValue("activeCubeResId", "box");
    public PrefIntValue useRandomColorScheme = new PrefIntValue("useRandomColorScheme", 1);

    // maps cube resource id to ownership
    private Dictionary<string, bool> cubeOwnership;

    /// <summary>
    /// With no stored value, reads fall back to the system language captured when PlayerData is
    /// built.
    /// </summary>
    private PrefIntValue userLanguage = new PrefIntValue("userLanguage", (int)Application.systemLanguage);
    public PrefIntValue userLanguageSet = new PrefIntValue("userLanguageSet", 0);

    private PrefIntValue soundConfig = new PrefIntValue("sound", 1), musicConfig = new PrefIntValue("music", 1);
    public PrefIntValue showControl = new PrefIntValue("showControl", 1);

    private PrefIntValue _adScore = new PrefIntValue("adScore", 0);

    private int[] freeCubePriceList = new int[] {20, 60, 150, 300, 600, 1200};

    public int freeCubePrice
    {
        get
        {
            // The index is clamped to the last entry: 2 free cubes gives 150, while 6 or more
            // gives 1200.
            return freeCubePriceList[Mathf.Min(freeCubeCount.val, freeCubePriceList.Length - 1)];
        }
    }

    public SystemLanguage lang
    {
        get
        {
            return (SystemLanguage) userLanguage.val;
        }
        set
        {
            userLanguage.val = (int) value;
        }
    }

    public bool sound
    {
        get
        {
            return soundConfig.val == 1;
        }
        set
        {
            soundConfig.val = value ? 1 : 0;
            // Also passes the new volume to AudioManager so the change is heard at once.
            Singleton<AudioManager>.Inst.soundVolume = value ? 1f : 0f;
        }
    }

    public bool music
    {
        get
        {
            return musicConfig.val == 1;
        }
        set
        {
            musicConfig.val = value ? 1 : 0;
            Singleton<AudioManager>.Inst.musicVolume = value ? 1f : 0f;
        }
    }

    public bool HasCube(string resId)
    {
        LazyCubeOwnershipInit();
        // Ids absent from the stored map count as not owned.
        return cubeOwnership.ContainsKey(resId) && cubeOwnership[resId];
    }

    public void MarkCubeOwned(string resId)
    {
        LazyCubeOwnershipInit();
        cubeOwnership[resId] = true;
        // Writes the whole map, so the pref mirrors the in-memory ownership.
        PlayerPrefs.SetString("cubeOwnership", Json.Serialize(cubeOwnership));
        PlayerPrefs.Save();
    }

    public void LazyCubeOwnershipInit()
    {
        if (cubeOwnership == null)
        {
            Debug.Log("cube ownership string: " + PlayerPrefs.GetString("cubeOwnership", "{}"));
            var map = Json.Deserialize(PlayerPrefs.GetString("cubeOwnership", "{}")) as Dictionary<string, object>;
            cubeOwnership = new Dictionary<string, bool>();
            foreach(var m in map)
            {
                cubeOwnership[m.Key] = (bool) m.Value;
            }

            // The default box cube counts as owned even when the pref is missing or empty.
            if (!cubeOwnership.ContainsKey("box"))
                cubeOwnership["box"] = true;
        }
    }

    public int adScore
    {
        get
        {
            return _adScore.val;
        }
        set
        {
            // Negative values clamp to zero, e.g. setting -5 stores 0.
            _adScore.val = Mathf.Max(0, value);
        }
    }

    public void AddSessionResult(GameSession session)
    {
        // Only a strictly higher score replaces the record; gameCount grows on every call,
        // effectiveGameCount only for effective sessions.
        if (highestScore.val < session.score)
            highestScore.val = session.score;
        if (session.isEffectiveGame)
            effectiveGameCount.val ++;
        gameCount.val ++;
    }
}
