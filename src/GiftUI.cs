/*
 * Gift-opening screen. On push it picks a random cube spec, and Update spins the gift box at
 * angular degrees per second. Each tap on the view speeds up the spin until the fifth tap opens
 * the box, spawns that cube as a display model, and records it as owned and active. The play
 * button appears only then, and pressing it hands over to the loading screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using DG.Tweening;
using System.Linq;

public class GiftUI : StackableView, IPointerClickHandler
{
    public Transform giftBox;
    public GameObject playButton;
    public ParticleSystem openPars;

    private int clickCount;
    private CubeSpec giftCube;

    public override void OnStackPush()
    {
        // Reset on every push. Random.Range with ints excludes Count, so every table entry can be
        // picked.
        angular = 30;
        clickCount = 0;

        int index = Random.Range(0, CubeSpec.table.Count);
        giftCube = CubeSpec.table.ElementAt(index).Value;
    }

    public override IEnumerator OnStackPushAnimated()
    {
        playButton.SetActive(false);
        yield return null;
    }

    public override IEnumerator OnStackPopAnimated()
    {
        AnimLib.FlyOut(playButton, 0.2f, new Vector2(0, -200), null);
        yield return new WaitForSeconds(0.2f);
    }

    float angular = 30;
    void Update()
    {
        giftBox.localRotation = giftBox.localRotation * Quaternion.AngleAxis(angular * Time.deltaTime, Vector3.up);
    }

    public void OnClickStart()
    {
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.ClickClip);
        Singleton<UIStack>.Inst.Pop();

        LoadingUI instance = Instantiate(Singleton<UIManager>.Inst.loadingUI.gameObject).GetComponent<LoadingUI>();
        Singleton<UIStack>.Inst.Push(instance);
        instance.TransitionToNewGame();
    }

    public void OnPointerClick(PointerEventData data)
    {
        Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.ClickClip);
        // Each tap adds 60 degrees per second, capped at 720: the speed goes 30, 90, 150, ... and
        // reaches the cap on the twelfth tap.
        angular = Mathf.Min(angular + 60, 720);

        clickCount += 1;

        // Only the fifth tap opens the box; later taps just speed up the hidden box.
        if (clickCount == 5)
        {
            Singleton<AudioManager>.Inst.Play(Singleton<ResKeeper>.Inst.WoopClip);
            playButton.SetActive(true);
            openPars.Play();
            giftBox.gameObject.SetActive(false);

            // Spawn the cube
            var giftInst = Utils.MakeResObj<GameObject>("Cubes/" + giftCube.resId);
            giftInst.transform.SetParent(transform);
            giftInst.transform.position = giftBox.transform.position;

            Vector3 finalScale = giftInst.transform.localScale;
            giftInst.transform.localScale = Vector3.zero;
            giftInst.transform.rotation = Quaternion.AngleAxis(-160, Vector3.up);

            giftInst.transform.DOScale(finalScale * 2, 0.5f).SetEase(Ease.OutBack);
            // The Cube component is removed so the spawned model is only shown, growing from zero
            // to twice its prefab scale.
            Destroy(giftInst.GetComponent<Cube>());

            // Set user data
            Singleton<PlayerData>.Inst.MarkCubeOwned(giftCube.resId);
            Singleton<PlayerData>.Inst.activeCubeResId.val = giftCube.resId;
        }
    }
}
