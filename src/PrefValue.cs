/*
 * Wraps one PlayerPrefs key per instance, with typed subclasses for int, float and string. Each
 * getter reads the pref once and then returns the cached copy. Each setter writes through to the
 * pref and saves at once.
 */
using UnityEngine;

public class PrefBackedValue<T> {
    protected string key;
    protected T defaultVal;

    protected T _val;
    /// <summary>
    /// Set only by the getters; until then _val does not reflect the stored pref.
    /// </summary>
    protected bool cached;

    public PrefBackedValue(string key, T defaultVal)
    {
        this.key = key;
        this.defaultVal = defaultVal;
    }
}

public class PrefIntValue :  PrefBackedValue<int> {
    public PrefIntValue(string key, int defaultVal) : base(key, defaultVal)
    {

    }

    public int val
    {
        get
        {
            if (cached)
                return _val;
            _val = PlayerPrefs.GetInt(key, defaultVal);
            cached = true;
            return _val;
        }
        set{
            // The setter refreshes _val but leaves cached unchanged, so an uncached value is read
            // again next time from the pref that was just written.
            _val = value;
            PlayerPrefs.SetInt(key, _val);
            // Save flushes to storage on every assignment, so frequent writes each pay that cost.
            PlayerPrefs.Save();
        }
    }
}

public class PrefFloatValue : PrefBackedValue<float>
{
    public PrefFloatValue(string key, float defaultVal) : base(key, defaultVal)
    {

    }

    public float val
    {
        get
        {
            if (cached)
                return _val;
            _val = PlayerPrefs.GetFloat(key, defaultVal);
            cached = true;
            return _val;
        }
        set
        {
            _val = value;
            PlayerPrefs.SetFloat(key, _val);
            PlayerPrefs.Save();
        }
    }
}

public class PrefStrValue : PrefBackedValue<string>
{
    public PrefStrValue(string key, string defaultVal) : base(key, defaultVal){}

    public string val
    {
        get
        {
            if (cached)
                return _val;
            _val = PlayerPrefs.GetString(key, defaultVal);
            cached = true;
            return _val;
        }
        set
        {
            _val = value;
            PlayerPrefs.SetString(key, _val);
            PlayerPrefs.Save();
        }
    }
}
