/*
 * Builds the game's object hierarchy in code and registers the prefabs that scripts load by path,
 * so the scripts run as they would in a loaded scene. Every object is made through Make, which
 * creates it inactive. Children are switched on under roots that are still inactive, and Build
 * then activates the roots one at a time in its array's order, so Awake runs root by root in that
 * order. After each view is built, Wire fills its component's empty object fields from children
 * whose names match the field names. Prefab objects go through Tile, which collects them in the
 * static tiles list, and RegisterPrefabs registers them under Floors/ at its end, once their
 * children and fields are set.
 */
using System;
using System.Linq;
using System.Reflection;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds what the game's Unity scene holds, as a scene load does: each root object is made
/// inactive, then they are activated in order, so each Awake finds what it looks for. Also
/// registers the prefabs that the scripts load by path. Art is left blank.
/// </summary>
public static class GameScene
{
    public static void Build()
    {
        // Prefabs are registered before any root exists, so a script that loads one by path during
        // Awake finds it.
        RegisterPrefabs();
        GameObject[] roots = {
            BuildRoot(), BuildCamera(), BuildUIStack(), BuildUIManager(), BuildRecordingUI(), BuildResKeeper(),
            BuildAudioManager(), BuildAnalytics(), Node("RecordingManager", null, typeof(RecordingManager)),
            Node("Localization", null, typeof(RegisterGlobalParameters)), BuildEntry(),
        };
        // Activating a root wakes its whole subtree. Roots later in the array wake after every
        // earlier root has run Awake, so GameSceneEntry, which is last, wakes last.
        foreach (GameObject root in roots) root.SetActive(true);
    }

    /// <summary>The cube showcase: a camera and PlayAllCubeMovements.</summary>
    public static void BuildShowcase()
    {
        RegisterPrefabs();
        GameObject camera = Node("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        // PlayAllCubeMovements is activated before the camera, so its Awake runs while the camera
        // object is still inactive.
        Node("PlayAllCubeMovements", null, typeof(PlayAllCubeMovements)).SetActive(true);
        camera.SetActive(true);
    }

    static GameObject BuildRoot()
    {
        // Map gets children sea1 and sea2, and WeatherSystem gets a rain ParticleSystem, before
        // Wire runs, so fields with those names (in any case) can be filled from them.
        GameObject root = Node("ROOT", null);
        GameObject map = Node("Map", root.transform, typeof(Map));
        Node("sea1", map.transform);
        Node("sea2", map.transform);
        Wire(map.GetComponent<Map>());
        GameObject weather = Node("WeatherSystem", root.transform, typeof(WeatherSystem));
        Node("rain", weather.transform, typeof(ParticleSystem));
        Wire(weather.GetComponent<WeatherSystem>());
        return root;
    }

    static GameObject BuildCamera()
    {
        // The rig holds GameCamera. Its child holds Camera and EffectRunner, is tagged MainCamera,
        // has orthographic size 7 and gets a material named shockwave as shockMat. Wire then lets
        // GameCamera's empty fields find that child by name or by type.
        GameObject rig = Node("GameCamera", null, typeof(GameCamera));
        GameObject camera = Node("camera", rig.transform, typeof(Camera), typeof(EffectRunner));
        camera.SetActive(true);
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographicSize = 7f;
        camera.GetComponent<EffectRunner>().shockMat = new Material { name = "shockwave" };
        Wire(rig.GetComponent<GameCamera>());
        return rig;
    }

    static GameObject BuildUIStack()
    {
        // A bare UI root holding only UIStack. It comes before UIManager in Build's array, so it
        // wakes first.
        return UI("UIStack", null, typeof(UIStack));
    }

    static GameObject BuildUIManager()
    {
        // Every view becomes a child of the UIManager object in the order built here, starting
        // with the two backgrounds. Wire runs last, so UIManager's fields can find each view by
        // its child name or, failing that, by type.
        GameObject manager = UI("UIManager", null, typeof(UIManager));
        Transform t = manager.transform;
        Background("background", t);
        Background("background2", t);
        BuildLoading(t);
        BuildPreview(t);
        BuildHud(t);
        BuildPause(t);
        BuildContinue(t);
        BuildEndGame(t);
        BuildConfig(t);
        BuildGift(t);
        BuildCoin(t);
        BuildSelectCube(t);
        Wire(manager.GetComponent<UIManager>());
        return manager;
    }

    static void Background(string name, Transform parent)
    {
        // Each background is a 1080 by 1920 Image with PatternBackground and a new material of its
        // own, so the colour vectors set below are not shared between the two backgrounds.
        GameObject bg = UI(name, parent, typeof(Image), typeof(PatternBackground));
        bg.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        var material = new Material { name = name + "_pattern" };
        material.SetVector("_BGColor", new Vector4(0.45f, 0.75f, 0.95f, 1f));
        material.SetVector("_FrontColor", new Vector4(0.55f, 0.85f, 1f, 1f));
        bg.GetComponent<Image>().material = material;
    }

    static void BuildLoading(Transform parent)
    {
        GameObject view = UI("LoadingUI", parent, typeof(LoadingUI));
        UI("center", view.transform);
        Label("loadingText", view.transform, "Loading");
        Wire(view.GetComponent<LoadingUI>());
    }

    static void BuildPreview(Transform parent)
    {
        GameObject view = UI("PreviewUI", parent, typeof(PreviewUI));
        // Each button's onClick gets a persistent listener for the named PreviewUI method, so a
        // click sent through the Button reaches the same method a tap would.
        Button("StartButton", view.transform, view.GetComponent<PreviewUI>(), "OnClickStart");
        Button("SelectCubeButton", view.transform, view.GetComponent<PreviewUI>(), "OnClickSelectCube");
        Button("getKeyBar", view.transform, view.GetComponent<PreviewUI>(), "OnClickGetKeys");
        Wire(view.GetComponent<PreviewUI>());
    }

    static void BuildHud(Transform parent)
    {
        GameObject view = UI("InGameUI", parent, typeof(InGameUI));
        InGameUI hud = view.GetComponent<InGameUI>();
        Label("scoreText", view.transform, "0");
        Label("coinText", view.transform, "0");
        Label("keyText", view.transform, "0");
        // cleanPauseIcon carries an Image as well as its Button, so Wire can fill a field of
        // either type named cleanPauseIcon from it.
        Button("cleanPauseIcon", view.transform, hud, "OnClickPauseClean").gameObject.AddComponent<Image>();
        Button("leaveButton", view.transform, hud, "OnClickPause");
        // The on-screen keys: pressed and released with `call CubeController OnLeftDown` and so on.
        UI("keyLeft", view.transform, typeof(Button));
        UI("keyRight", view.transform, typeof(Button));
        // The effect arrays are filled here rather than by Wire, which only fills single fields of
        // UnityEngine.Object types. The three slots are named from 2: i = 0 gives fontEffect2 and
        // fontMask2, and i = 2 gives fontEffect4 and fontMask4.
        hud.fontEffectPars = new ParticleSystem[3];
        hud.fontEffectMasks = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            hud.fontEffectPars[i] = UI("fontEffect" + (i + 2), view.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            hud.fontEffectMasks[i] = UI("fontMask" + (i + 2), view.transform);
        }
        Wire(hud);
    }

    static void BuildPause(Transform parent)
    {
        GameObject view = UI("PauseUI", parent, typeof(PauseUI));
        PauseUI pause = view.GetComponent<PauseUI>();
        // The title and both answer bars each hold a Text child named Text. Wire takes the first
        // name match in hierarchy order, so a field named Text would get the title's Text.
        Label("Text", UI("titleBar", view.transform).transform);
        Label("Text", Button("yesBar", view.transform, pause, "OnClickContinue").transform);
        Label("Text", Button("noBar", view.transform, pause, "OnClickExit").transform);
        Wire(pause);
    }

    static void BuildContinue(Transform parent)
    {
        GameObject view = UI("ContinueUI", parent, typeof(ContinueUI));
        // ContinueUI's buttons call OnClickContinue and OnClickDecline. No Wire call follows, so
        // its fields are left as they are.
        Button("ContinueButton", view.transform, view.GetComponent<ContinueUI>(), "OnClickContinue");
        Button("DeclineButton", view.transform, view.GetComponent<ContinueUI>(), "OnClickDecline");
    }

    static void BuildEndGame(Transform parent)
    {
        GameObject view = UI("EndGameUI", parent, typeof(EndGameUI), typeof(Image));
        EndGameUI end = view.GetComponent<EndGameUI>();
        Transform t = view.transform;
        Label("finalScore", t);
        Label("highestScore", t);
        Label("finalCoin", t);
        Button("ConfigButton", t, end, "OnClickConfig");
        Button("ShareButton", t, end, "OnClickShare");
        Button("PlayButton", t, end, "OnClickPlay");
        Button("LeaderboardButton", t, end, "OnClickLeaderboard");
        UI("buttonGroup", t);
        UI("bannerLayout", t);

        // Each offer bar comes from Bar, whose inner button is named Button. The coins bar also
        // holds a label, an enoughCoins child, and a notEnoughCoins child with progress text and a
        // Fill image that starts empty (fillAmount 0).
        Transform cubeBar = Bar("cubeForCoinsBar", t, end, "OnClickGiftForCoins");
        Label("cubeForCoinsBarText", cubeBar);
        UI("enoughCoins", cubeBar);
        Transform notEnough = UI("notEnoughCoins", cubeBar).transform;
        Label("progress", notEnough);
        UI("Fill", notEnough, typeof(Image)).GetComponent<Image>().fillAmount = 0f;
        Bar("videoForCoinsBar", t, end, "OnClickVideoForCoins");
        Bar("freeCoinsBar", t, end, "OnClickFreeCoins");
        Bar("rateUsBar", t, end, "OnClickRateUs");
        // purchaseBar's button passes the argument 1 to OnPurchaseCoins. The other bars call their
        // methods with no argument.
        Bar("purchaseBar", t, end, "OnPurchaseCoins", 1);
        Wire(end);
    }

    /// <summary>An offer bar: its label, then a Button named Button that blinks through an Animator.</summary>
    static Transform Bar(string name, Transform parent, Object target, string method, object argument = null)
    {
        Transform bar = UI(name, parent).transform;
        Label("label", bar);
        // The Animator goes on the button's object, next to its Button. The bar's Transform is
        // returned so callers can add children under it.
        Button("Button", bar, target, method, argument).gameObject.AddComponent<Animator>();
        return bar;
    }

    static void BuildConfig(Transform parent)
    {
        GameObject view = UI("ConfigUI", parent, typeof(ConfigUI));
        ConfigUI config = view.GetComponent<ConfigUI>();
        Toggle("soundToggle", view.transform, config, "OnSoundChanged");
        Toggle("musicToggle", view.transform, config, "OnMusicChanged");
        Toggle("controlToggle", view.transform, config, "OnControlChanged");
        Toggle("colorSchemeToggle", view.transform, config, "OnColorSchemeChanged");
        // Each language button is named after its language, sets SetLanguage._Language to that
        // name and calls ApplyLanguage on click. A click on ConfigUI/Korean therefore runs
        // ApplyLanguage with Korean.
        foreach (string language in new[] { "English", "Korean", "Chinese" })
        {
            GameObject button = UI(language, view.transform, typeof(Button), typeof(SetLanguage));
            button.GetComponent<SetLanguage>()._Language = language;
            button.GetComponent<Button>().onClick.AddPersistentListener(button.GetComponent<SetLanguage>(), "ApplyLanguage");
        }
        Button("CloseButton", view.transform, config, "OnClickClose");
        Wire(config);
    }

    static void BuildGift(Transform parent)
    {
        GameObject view = UI("GiftUI", parent, typeof(GiftUI));
        UI("giftBox", view.transform);
        Button("playButton", view.transform, view.GetComponent<GiftUI>(), "OnClickStart");
        UI("openPars", view.transform, typeof(ParticleSystem));
        Wire(view.GetComponent<GiftUI>());
    }

    static void BuildCoin(Transform parent)
    {
        GameObject view = UI("CoinUI", parent, typeof(CoinUI));
        Label("coinText", view.transform);
        Button("CloseButton", view.transform, view.GetComponent<CoinUI>(), "OnClickClose");
        Wire(view.GetComponent<CoinUI>());
    }

    static void BuildSelectCube(Transform parent)
    {
        GameObject view = UI("SelectCubeUI", parent, typeof(SelectCubeUI));
        SelectCubeUI select = view.GetComponent<SelectCubeUI>();
        GameObject scroll = UI("scroll", view.transform, typeof(ScrollRect));
        // Scrolling calls OnScrollValueChange on SelectCubeUI through a persistent listener. The
        // content child's RectTransform is what the ScrollRect moves.
        scroll.GetComponent<ScrollRect>().onValueChanged.AddPersistentListener(select, "OnScrollValueChange");
        scroll.GetComponent<ScrollRect>().content = UI("content", scroll.transform).GetComponent<RectTransform>();
        Label("cubeTitle", view.transform);
        Label("cubeDesc", view.transform);
        Button("buyButton", view.transform, select, "BuySelectedCube");
        Button("playButton", view.transform, select, "PlayWithSelectedCube");
        // The shaders are set before Wire, which skips fields that already hold an object, so they
        // are kept.
        select.grayscale = new Shader { name = "grayscale" };
        select.diffuse = new Shader { name = "diffuse" };
        Wire(select);
    }

    static GameObject BuildRecordingUI()
    {
        // RecordingUI is a root of its own rather than a view under UIManager. Its toggle calls
        // OnToggleValueChanged when flipped.
        GameObject view = UI("RecordingUI", null, typeof(RecordingUI));
        UI("recTransform", view.transform);
        UI("dotTransform", view.transform);
        Toggle("toggle", view.transform, view.GetComponent<RecordingUI>(), "OnToggleValueChanged");
        Wire(view.GetComponent<RecordingUI>());
        return view;
    }

    static GameObject BuildResKeeper()
    {
        GameObject keeper = Node("ResKeeper", null, typeof(ResKeeper));
        ResKeeper res = keeper.GetComponent<ResKeeper>();
        // Every public GameObject field of ResKeeper gets a new ParticleSystem object named after
        // the field, registered under Effects/ plus that name, and assigned to the field. The
        // field named BarWave also gets the BarWave component. These objects are roots left
        // inactive here, since they are not in Build's array.
        foreach (FieldInfo f in typeof(ResKeeper).GetFields().Where(f => f.FieldType == typeof(GameObject)))
        {
            GameObject particle = Node(f.Name, null, typeof(ParticleSystem));
            if (f.Name == "BarWave") particle.AddComponent<BarWave>();
            Resources.Register("Effects/" + f.Name, particle);
            f.SetValue(res, particle);
        }
        foreach (FieldInfo f in typeof(ResKeeper).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            f.SetValue(res, Resources.Load<AudioClip>("Sound/" + f.Name));
        res.CubeHitMaterial = Resources.Load<Material>("cube_hit");
        res.defaultColorScheme = Resources.Load<Texture2D>("ColorSchemes/default");
        // otherColorSchemes holds scheme1, scheme2 and scheme3, in that order.
        res.otherColorSchemes = new[] { 1, 2, 3 }.Select(i => Resources.Load<Texture2D>("ColorSchemes/scheme" + i)).ToArray();
        res.PauseIcon = Resources.Load<Sprite>("Icons/pause");
        res.ContinueIcon = Resources.Load<Sprite>("Icons/continue");
        return keeper;
    }

    static GameObject BuildAudioManager()
    {
        GameObject audio = Node("AudioManager", null, typeof(AudioManager));
        AudioSource music = Node("bgSource", audio.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        // The music source is a child, so it wakes with AudioManager. It loops the clip at
        // Sound/bgm.
        music.clip = Resources.Load<AudioClip>("Sound/bgm");
        music.loop = true;
        Wire(audio.GetComponent<AudioManager>());
        return audio;
    }

    static GameObject BuildAnalytics()
    {
        // GoogleAnalyticsV4 and MyGoogleAnalytics share one object. A MyGoogleAnalytics field of
        // type GoogleAnalyticsV4 with no matching child is filled by Wire's type fallback with
        // this sibling.
        GameObject analytics = Node("MyGoogleAnalytics", null, typeof(GoogleAnalyticsV4), typeof(MyGoogleAnalytics));
        Wire(analytics.GetComponent<MyGoogleAnalytics>());
        return analytics;
    }

    static GameObject BuildEntry()
    {
        GameObject entry = Node("GameSceneEntry", null, typeof(GameSceneEntry));
        // trialNode is added before Wire, so a field named trialNode on GameSceneEntry can find it
        // by name.
        UI("trialNode", entry.transform);
        Wire(entry.GetComponent<GameSceneEntry>());
        return entry;
    }

    /// <summary>The prefabs the scripts load by path, each with what the scripts get from it.</summary>
    static void RegisterPrefabs()
    {
        // tiles is static, so it is cleared first. Otherwise tiles from an earlier call would be
        // registered again at the end.
        tiles.Clear();
        // One cube prefab is made for each key of CubeSpec.table, plus gou02, and registered as
        // Cubes/ plus the id. Each has a Cube, a BoxCollider and the child path anchor/default,
        // which holds a MeshRenderer with the material Materials/ plus the id. Screen reads the
        // rotation of anchor/default.
        foreach (string id in CubeSpec.table.Keys.Concat(new[] { "gou02" }))
        {
            GameObject cube = Node(id, null, typeof(Cube), typeof(BoxCollider));
            GameObject view = Node("default", Node("anchor", cube.transform).transform, typeof(MeshRenderer));
            view.GetComponent<MeshRenderer>().material = Resources.Load<Material>("Materials/" + id);
            Resources.Register("Cubes/" + id, cube);
        }
        foreach (string name in new[] { "tree_01", "tree_02", "tree_03", "tree_04" })
            Tile(name, typeof(Tree), typeof(BoxCollider));
        // These plain mesh objects are registered at once: under Floors/, except NeedKey, which
        // goes under its bare name. They do not go through Tile, so they get no box.
        foreach (string name in new[] { "grass_01", "grass_02", "grass_03", "grass_04", "log", "cloud_02", "arrow", "NeedKey" })
            Resources.Register(name == "NeedKey" ? name : "Floors/" + name, Node(name, null, typeof(MeshRenderer)));
        Tile("flower_01_full", typeof(Flower));
        Tile("lotus_leaf", typeof(LotusLeaf));
        Tile("trunk_01", typeof(Trunk), typeof(BoxCollider));
        // Tile has already raised the box centre to 0.5, so this 0.6 box spans heights 0.2 to 0.8.
        Tile("key", typeof(Key), typeof(BoxCollider)).GetComponent<BoxCollider>().size = Vector3.one * 0.6f;
        Node("top", Tile("chest", typeof(Chest), typeof(BoxCollider)).transform);
        // flower_bullet is built first so that ShooterFlower's bulletPrefab can point at it. As a
        // Flying tile, it is also registered under Floors/.
        GameObject bullet = Flying("flower_bullet", 0.3f);
        Tile("shooter_flower_animated", typeof(ShooterFlower), typeof(BoxCollider)).GetComponent<ShooterFlower>().bulletPrefab = bullet;
        Flying("castle_arrow", 0.3f);
        Flying("bullet_fist", 0.4f);
        Flying("bee", 0.6f, typeof(Bee));
        GameObject frog = Tile("frog", typeof(Frog), typeof(BoxCollider));
        frog.GetComponent<BoxCollider>().size = Vector3.one * 0.8f;
        Node("anchor", frog.transform);
        frog.GetComponent<Frog>().defaultSound = Resources.Load<AudioClip>("Sound/frog");
        frog.GetComponent<Frog>().crushSound = Resources.Load<AudioClip>("Sound/frog_crushed");
        GameObject snake = Tile("snake", typeof(Snake), typeof(BoxCollider));
        snake.GetComponent<BoxCollider>().size = Vector3.one * 0.8f;
        snake.GetComponent<Snake>().tail = Node("snake_tail", snake.transform).transform;
        GameObject nails = Tile("nail_board", typeof(NailBoard), typeof(BoxCollider));
        Node("nails", nails.transform, typeof(MeshFilter));
        nails.GetComponent<NailBoard>().upright = Resources.Load<Mesh>("Meshes/nails_upright");
        nails.GetComponent<NailBoard>().crushed = Resources.Load<Mesh>("Meshes/nails_crushed");
        // Each booster pairs a prefab name with a BoosterType: BoosterAxe with Axe, and BoosterLog
        // with Bridge. Both get a 0.6 box and a model child with a MeshRenderer.
        foreach (var booster in new[] { ("BoosterAxe", BoosterType.Axe), ("BoosterLog", BoosterType.Bridge) })
        {
            GameObject o = Tile(booster.Item1, typeof(Booster), typeof(BoxCollider));
            o.GetComponent<Booster>().boosterType = booster.Item2;
            o.GetComponent<BoxCollider>().size = Vector3.one * 0.6f;
            Node("model", o.transform, typeof(MeshRenderer));
        }
        GameObject bunny = Tile("bunny_king", typeof(BunnyKing), typeof(BoxCollider));
        // With the centre at height 0.5, this 2 by 2 by 2 box spans heights -0.5 to 1.5.
        bunny.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        Node("anchor", bunny.transform);
        // gold_coin is built with Node, not Tile, so it has no box and is registered directly
        // rather than through the tiles list.
        GameObject coin = Node("gold_coin", null, typeof(Rigidbody), typeof(ParticleSystem));
        Node("coin", coin.transform, typeof(MeshRenderer));
        Resources.Register("Floors/gold_coin", coin);
        Resources.Register("HelpMe", Node("HelpMe", null, typeof(TextBubble)));
        // Registration comes last, so every tile is registered with its children and fields
        // already set. The path is Floors/ plus the object's name, such as Floors/frog.
        foreach (GameObject tile in tiles) Resources.Register("Floors/" + tile.name, tile);
    }

    /// <summary>
    /// Shared by RegisterPrefabs and Tile. It holds only the current call's tiles, because
    /// RegisterPrefabs clears it first.
    /// </summary>
    static readonly System.Collections.Generic.List<GameObject> tiles = new System.Collections.Generic.List<GameObject>();

    /// <summary>A map object that flies at its own height (bullets, bees): its box is centred on it.</summary>
    static GameObject Flying(string name, float size, params Type[] components)
    {
        // BoxCollider is appended to the given types, and Tile raises its centre to (0, 0.5, 0).
        // The next line moves the centre back to zero, so a bee's 0.6 box spans -0.3 to 0.3 around
        // its position.
        GameObject o = Tile(name, components.Append(typeof(BoxCollider)).ToArray());
        o.GetComponent<BoxCollider>().center = Vector3.zero;
        o.GetComponent<BoxCollider>().size = Vector3.one * size;
        return o;
    }

    /// <summary>A map object prefab under Floors/ (registered once built), its box standing on the floor.</summary>
    static GameObject Tile(string name, params Type[] components)
    {
        GameObject o = Node(name, null, components);
        BoxCollider box = o.GetComponent<BoxCollider>();
        // Only objects given a BoxCollider get the raised centre. With the default size of 1, the
        // box then spans heights 0 to 1.
        if (box != null) box.center = new Vector3(0, 0.5f, 0);
        tiles.Add(o);
        return o;
    }

    /// <summary>A new object, made inactive; under a parent it is activated with the parent.</summary>
    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        return Make(new GameObject(name), parent, components);
    }

    /// <summary>A UI object: the same with a RectTransform.</summary>
    static GameObject UI(string name, Transform parent, params Type[] components)
    {
        return Make(new GameObject(name, typeof(RectTransform)), parent, components);
    }

    static GameObject Make(GameObject o, Transform parent, Type[] components)
    {
        // Deactivating before AddComponent keeps Awake and OnEnable from running as components are
        // added. A child is switched on at once, but it stays inactive in the hierarchy until its
        // root is activated.
        o.SetActive(false);
        foreach (Type t in components) o.AddComponent(t);
        if (parent != null)
        {
            // Passing false keeps the child's local position, rotation and scale, instead of
            // preserving its world ones.
            o.transform.SetParent(parent, false);
            o.SetActive(true);
        }
        return o;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        // The text defaults to empty, and Screen lists only Texts with non-empty text.
        Text label = UI(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, Object target, string method, object argument = null)
    {
        Button button = UI(name, parent, typeof(Button)).GetComponent<Button>();
        // A null argument means the listener calls the method with no argument.
        button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    static Toggle Toggle(string name, Transform parent, Object target, string method)
    {
        Toggle toggle = UI(name, parent, typeof(Toggle)).GetComponent<Toggle>();
        toggle.onValueChanged.AddPersistentListener(target, method);
        return toggle;
    }

    /// <summary>
    /// Fills a component's empty inspector fields (public or [SerializeField]) of object types from
    /// the children named after them, else with the first component of the field's type in its own
    /// object or its children.
    /// </summary>
    static void Wire(Component component)
    {
        // Instance fields of any visibility are read here. The checks below keep only public
        // fields or those marked SerializeField.
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (FieldInfo f in component.GetType().GetFields(all))
        {
            // Only fields of a UnityEngine.Object type that are still null are considered, so
            // values set before Wire are kept.
            if (!typeof(Object).IsAssignableFrom(f.FieldType) || (Object)f.GetValue(component) != null) continue;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
            // The search includes the component's own Transform and inactive children, compares
            // names ignoring case, and takes the first match in hierarchy order. For example, a
            // Label named scoreText fills a field named scoreText or ScoreText.
            Transform child = component.GetComponentsInChildren<Transform>(true).FirstOrDefault(c => string.Equals(c.name, f.Name, StringComparison.OrdinalIgnoreCase));
            // A GameObject field takes the matching child's object, or stays null. Any other type
            // is taken from the named child even if that child lacks it; only when no child
            // matches does the field fall back to the first component of its type in the object or
            // its children.
            if (f.FieldType == typeof(GameObject)) f.SetValue(component, child?.gameObject);
            else if (child != null) f.SetValue(component, child.GetComponent(f.FieldType));
            else f.SetValue(component, component.GetComponentsInChildren<Component>(true).FirstOrDefault(f.FieldType.IsInstanceOfType));
        }
    }
}
