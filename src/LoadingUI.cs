/*
 * Loading screen shown between runs. On push it shows the background and a spinning random cube
 * model. TransitionToNewGame clears the game, and after two seconds pops this view and prepares a
 * session with the active cube.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class LoadingUI : StackableView
{
    public Transform center;
    public GameObject cube;
    public Text loadingText;
    float time = 0;

    public override void OnStackPush()
    {
        Singleton<UIManager>.Inst.ShowBackground();

        // Spawn the cube
        CubeSpec randCube = CubeSpec.table.ElementAt(UnityEngine.Random.Range(0, CubeSpec.table.Count)).Value;

        cube = Utils.MakeResObj<GameObject>("Cubes/" + randCube.resId);
        Destroy(cube.GetComponent<Cube>());

        cube.transform.SetParent(center);
        cube.transform.localPosition = Vector3.zero;

        cube.transform.forward = -cube.transform.forward;
        cube.transform.localScale *= 1.7f;
    }

    public override void OnStackPop()
    {
        Singleton<UIManager>.Inst.HideBackground();
    }

    void Update()
    {
        time += 0.5f * Time.deltaTime;
        // time grows at half speed, and ceil(time*3) % 3 + 1 cycles between 1 and 3 dots. For
        // example, time 0.5 gives ceil(1.5) = 2, which makes 3 dots.
        loadingText.text = string.Format("Loading{0}", new string('.', Mathf.CeilToInt(time * 3) % 3 + 1));

        cube.transform.Rotate(Vector3.up, Time.deltaTime * 360.0f);
    }

    public void TransitionToNewGame()
    {
        Singleton<GameManager>.Inst.CleanUpGameState();
        GC.Collect();

        Singleton<FuncRunner>.Inst.Run(2f, () => {

            // Popping this view hides the background through OnStackPop before the session is
            // prepared.
            Singleton<UIStack>.Inst.Pop();
            Singleton<GameManager>.Inst.PrepareGameSession(Singleton<PlayerData>.Inst.activeCubeResId.val);
        });
    }
}
