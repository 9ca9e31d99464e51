/*
 * Drives a game session from setup to end. Awake caches scene objects and hides ROOT.
 * PrepareGameSession then builds a fresh GameSession, picks the decoration texture, resets the
 * camera, map and weather, shows the preview UI and spawns the player cube. StartGameSession hands
 * that cube to CubeController, so it must follow PrepareGameSession. EndGameSession uses the
 * triedContinue flag to offer one continue per session before it finalizes, and CleanUpGameState
 * hides ROOT and clears the map and weather again.
 */
using UnityEngine;
using System;

public class GameManager : Singleton<GameManager> {
    GameObject ROOT;
	Map map;
	WeatherSystem weather;

	GameCamera gameCam;

    public GameSession session {
        get; set;
    }
    public bool gameRunning;
    GameObject playerCube;

    bool triedContinue;
    IntVec2 spawnPos;

    void Awake() {
        Application.targetFrameRate = 60;
        // These name lookups run before ROOT is deactivated, because GameObject.Find only returns
        // active objects.
        ROOT = GameObject.Find("ROOT");

        gameCam = Singleton<GameCamera>.Inst;
        map = GameObject.Find("Map").GetComponent<Map>();
        weather = GameObject.Find("WeatherSystem").GetComponent<WeatherSystem>();
        
        Singleton<GameEventManager>.Inst.Init();
        
        ROOT.SetActive(false);
    }

    public void PrepareGameSession(string cubeResId) {
        this.session = new GameSession();
        this.triedContinue = false;

        ROOT.SetActive(true);
        Singleton<GameEventManager>.Inst.Clear();

        var colorSchemeToUse = Singleton<ResKeeper>.Inst.defaultColorScheme;

        // A random scheme is used only from the third game onward and only when the setting is 1.
        // For example, gameCount 2 keeps the default scheme.
        if (Singleton<PlayerData>.Inst.gameCount.val >= 3 && Singleton<PlayerData>.Inst.useRandomColorScheme.val == 1) {
            colorSchemeToUse = Singleton<ResKeeper>.Inst.otherColorSchemes[UnityEngine.Random.Range(0, Singleton<ResKeeper>.Inst.otherColorSchemes.Length)];
        }
        // Resources.Load returns the shared material asset, so the texture change reaches every
        // renderer that uses these materials.
        Resources.Load<Material>("deco_mat").mainTexture = colorSchemeToUse;
        Resources.Load<Material>("deco_mat_noshadow").mainTexture = colorSchemeToUse;
        
        gameCam.Init();
        gameCam.FocusOnPosition(Global.startPos.ToVector3(0f));

        map.Init();
		weather.Init();

        PreviewUI previewUI = GameObject.Instantiate<GameObject>(Singleton<UIManager>.Inst.previewUI.gameObject).GetComponent<PreviewUI>();
        Singleton<UIStack>.Inst.Push(previewUI);
        Singleton<RecordingUI>.Inst.UpdateStatus();

        // The cube is kept here so StartGameSession can hand it to CubeController and ChangeCube
        // can replace it.
        playerCube = this.CreateCube(cubeResId);

        AnimLib.ScaleIn(playerCube.transform, 0.5f);
    }

    public void StartGameSession() {
        gameRunning = true;

        InGameUI hudUI = GameObject.Instantiate<InGameUI>(Singleton<UIManager>.Inst.hud).GetComponent<InGameUI>();
        Singleton<UIStack>.Inst.Push(hudUI);
        hudUI.Init(this.session);

        Singleton<RecordingUI>.Inst.OnGameSessionStart();

        AnimLib.CreateStartArrow(map.transform, Global.startPos.ToVector3(0f) + new Vector3(0f, 0.1f, 3f));

        Singleton<CubeController>.Inst.Init(map, playerCube.GetComponent<Cube>());
        Singleton<CubeController>.Inst.ClearMove();
    }

    GameObject CreateCube(string cubeResId) {
        CubeSpec creatingCubeSpec = CubeSpec.table[cubeResId];

        GameObject obj = Utils.MakeResObj<GameObject>("Cubes/" + creatingCubeSpec.resId);
        obj.transform.SetParent(map.transform);
        
        obj.GetComponent<Cube>().Init(map, creatingCubeSpec);
        obj.transform.position = Global.startPos.ToVector3(0.5f);
        
        return obj;
    }
    
    /// <summary>
    /// Destroys the previous cube first, so only one player cube from this path sits under the map.
    /// </summary>
    public void ChangeCube(string cubeResId) {
        if(playerCube != null) {
            GameObject.Destroy(playerCube);
        }
        playerCube = CreateCube(cubeResId);
    }

    public void EndGameSession(string cubeResId, IntVec2 spawnPos, bool forceDirectExit = false) {
        // Once the session is finalized, further calls do nothing. The continue branch leaves
        // gameRunning true, so a second call still gets through.
        if(!this.gameRunning) return;

        Singleton<AudioManager>.Inst.StopMusic();

        // In this branch, the first end of a session that is not forced offers a continue and
        // stores spawnPos for ContinueSession. A second end, or any forced end, finalizes the
        // session instead. For example, if a player dies, continues and dies again, the second
        // death reaches the else branch.
        if(!triedContinue && !forceDirectExit) {
            this.spawnPos = spawnPos;
            triedContinue = true;
            ContinueUI continueUI = GameObject.Instantiate<GameObject>(Singleton<UIManager>.Inst.continueUI.gameObject).GetComponent<ContinueUI>();
            Singleton<UIStack>.Inst.Push(continueUI);
            continueUI.Init(cubeResId);
        } else {
            gameRunning = false;

            // Cancels every pending FuncRunner callback, including a continue respawn that is
            // still waiting.
            Singleton<FuncRunner>.Inst.KillAllFuncs();

            Singleton<WeatherSystem>.Inst.ChangeWeather(WeatherSystem.Weather.Sunny);
            
            Singleton<RecordingUI>.Inst.OnGameSessionEnd();

            EndGameUI endGameUI = GameObject.Instantiate<GameObject>(Singleton<UIManager>.Inst.endGameUI.gameObject).GetComponent<EndGameUI>();
            Singleton<UIStack>.Inst.Push(endGameUI);
            endGameUI.Init(this.session);

            GoogleGameCenter.Inst.PostToLeaderboard(this.session.score);
        }
    }

    public void ContinueSession(string cubeResId) {
        AnimLib.CreateCubicWave(null, spawnPos.ToVector3(0f));
        Singleton<CubeController>.Inst.DyingScream();

        // The respawn waits 0.5 s while the wave and scream play. It is queued without a tag, so
        // KillAllFuncs also cancels it.
        Singleton<FuncRunner>.Inst.Run(0.5f, delegate{
            Singleton<AudioManager>.Inst.StartMusic();

            CubeSpec creatingCubeSpec = CubeSpec.table[cubeResId];
            
            GameObject obj = Utils.MakeResObj<GameObject>("Cubes/" + creatingCubeSpec.resId);
            obj.GetComponent<Cube>().Init(map, creatingCubeSpec);
            obj.transform.SetParent(map.transform);
            obj.transform.position = spawnPos.ToVector3(0.5f);
            AnimLib.ScaleIn(obj.transform, 0.5f);
            Singleton<CubeController>.Inst.SetCubeAsLeader(obj.GetComponent<Cube>());
            Singleton<CubeController>.Inst.ClearMove();
        });
    }

    /// <summary>
    /// Returns the scene to the hidden state Awake leaves it in, so the next PrepareGameSession
    /// starts from an empty map and weather.
    /// </summary>
    public void CleanUpGameState() {
        ROOT.SetActive(false);
        map.Clear();
        weather.Clear();
    }
}
