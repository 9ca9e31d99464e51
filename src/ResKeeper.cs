/*
 * Holds inspector-assigned particles, materials, color schemes, clips and icons in one place. At
 * Awake it builds a table from each cube resource id to its voice clip, loaded from
 * Resources/Sound.
 */
using UnityEngine;
using System.Collections.Generic;

/// Keeps references to game resources not necessarily loaded by Resources.*
public class ResKeeper : Singleton<ResKeeper> {
    /// <summary>
    /// Prefab and material references are assigned in the inspector, not loaded at runtime.
    /// </summary>
    public GameObject CubeDeathParticle;
    public GameObject CubeHitParticle;
    public Material CubeHitMaterial;
    public GameObject WaterParticle;
    public GameObject BeeDeathParticle;
    public GameObject FrogDeathParticle;
    public GameObject GrassParticle;
    public GameObject ScorpionParticle;
    public GameObject RippleParticle;
    public GameObject QuantumRippleParticle;
    public GameObject BarWave;
    public Texture2D defaultColorScheme;
    public Texture2D[] otherColorSchemes;

    public AudioClip SnakeSpawnClip;
    public AudioClip CubeStepClip;
    public AudioClip CubePickupClip;
    public AudioClip WaterClip;
    public AudioClip ClickClip;
    public AudioClip RocketClip;
    public AudioClip WoopClip;
    public AudioClip BlinkClip;

    /// <summary>
    /// Keyed by the same resource ids PlayerData uses, such as the default box; filled in Awake so
    /// it exists before any Start reads it.
    /// </summary>
    public Dictionary<string, AudioClip> CubeAudioClipTable;

    //Icons
    public Sprite PauseIcon, ContinueIcon;

    // Use this for initialization
    void Awake () {
        CubeAudioClipTable = new Dictionary<string, AudioClip>();
        // Add throws on a repeated key, so each id may appear only once; a path with no asset
        // stores a null clip without error.
        CubeAudioClipTable.Add("box", Resources.Load<AudioClip>("Sound/Box Guy"));
        CubeAudioClipTable.Add("castle", Resources.Load<AudioClip>("Sound/Castle"));
        CubeAudioClipTable.Add("cat", Resources.Load<AudioClip>("Sound/Cat"));
        CubeAudioClipTable.Add("chicken", Resources.Load<AudioClip>("Sound/Chicken"));
        CubeAudioClipTable.Add("ghost", Resources.Load<AudioClip>("Sound/Ghost"));
        // Both twin ids share one clip, and the id need not match the asset name, as panzer and
        // bronman show.
        CubeAudioClipTable.Add("gou01", Resources.Load<AudioClip>("Sound/Twins"));
        CubeAudioClipTable.Add("gou02", Resources.Load<AudioClip>("Sound/Twins"));
        CubeAudioClipTable.Add("turtle", Resources.Load<AudioClip>("Sound/Turtle"));
        CubeAudioClipTable.Add("penguin", Resources.Load<AudioClip>("Sound/Penguin"));
        CubeAudioClipTable.Add("alien", Resources.Load<AudioClip>("Sound/Alien"));
        CubeAudioClipTable.Add("princess", Resources.Load<AudioClip>("Sound/Princess"));
        CubeAudioClipTable.Add("panzer", Resources.Load<AudioClip>("Sound/Tank"));
        CubeAudioClipTable.Add("treant", Resources.Load<AudioClip>("Sound/Treant"));
        CubeAudioClipTable.Add("lion", Resources.Load<AudioClip>("Sound/Lion"));
        CubeAudioClipTable.Add("owl", Resources.Load<AudioClip>("Sound/Owl"));
        CubeAudioClipTable.Add("knight", Resources.Load<AudioClip>("Sound/Knight"));
        CubeAudioClipTable.Add("bronman", Resources.Load<AudioClip>("Sound/Iron Cube"));
        CubeAudioClipTable.Add("godzilla", Resources.Load<AudioClip>("Sound/Godzilla"));
        CubeAudioClipTable.Add("beaver", Resources.Load<AudioClip>("Sound/Beaver"));
	}
}
