/*
 * Builds a horizontally scrolling row of cube previews, one per entry of CubeSpec.table in
 * enumeration order, and turns the scroll position into a selected index. Entries sit at
 * windowPadding plus unitPadding per index along the content, so SelectionIndex, SetSelectionIndex
 * and indexScale all convert between normalized scroll position and index with the same
 * arithmetic. Every scroll change re-runs UpdateCubeStatus, which enlarges cubes near the selected
 * spot and swaps the title, description and play or buy button. UIStack drives the view: the push
 * coroutine builds the content before restoring the active cube's position, and the pop coroutine
 * shrinks the cubes before the stack destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SelectCubeUI : StackableView {
  public RectTransform content;
  public ScrollRect scroll;
  public Shader grayscale;
  public Shader diffuse;
  public Text cubeTitle;
  public Text cubeDesc;
  public Button buyButton;
  public Button playButton;

  /// <summary>
  /// Layout constants in content units: unitPadding is the distance between neighbouring cubes, and
  /// windowPadding is the margin before the first cube and after the last.
  /// </summary>
  float unitPadding = 300;
  float windowPadding = 400;
  Vector3 cubeScale = Vector3.one * 120;
  /// <summary>
  /// Preview transforms in the same order as CubeSpec.table, so an index here matches
  /// ElementAt(index) on the table.
  /// </summary>
  List<Transform> cubes = new List<Transform>();


  /// <summary>
  /// SetContent has to run before SetSelectionCube, because the selection position is computed from
  /// the content width that SetContent sets.
  /// </summary>
  public override IEnumerator OnStackPushAnimated() {
    UIManager.Inst.ShowBackground();

    RecordingUI.Inst.gameObject.SetActive(false);

    SetContent();

    AnimLib.FlyIn(scroll.gameObject, 0.5f, new Vector2(0, -600),
      null, Ease.OutBack);
    AnimLib.FlyIn(playButton.gameObject, 0.3f, new Vector2(0, -200),
      null, Ease.Linear);

    // 初始停在当前选择的方块处
    SetSelectionCube(PlayerData.Inst.activeCubeResId.val);

    yield return null;
  }

  /// <summary>
  /// Scrolling is disabled first so that no scroll change re-runs UpdateCubeStatus and overwrites
  /// the shrinking cube scales. The 0.3 second wait matches the scale and fly-out tweens, and
  /// UIStack destroys this object once the coroutine ends.
  /// </summary>
  public override IEnumerator OnStackPopAnimated() {
    scroll.enabled = false;
    foreach (Transform t in cubes) {
      t.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);
    }
    AnimLib.FlyOut(playButton.gameObject, 0.3f, new Vector2(0, -200),
      null, Ease.Linear);

    // 等待退场动画
    yield return new WaitForSeconds(0.3f);

    RecordingUI.Inst.gameObject.SetActive(true);

    UIManager.Inst.HideBackground();
  }

  /// <summary>
  /// Instantiates each preview from Cubes/&lt;resId&gt; and strips its Cube component. It then
  /// hangs a grass platform half a unit below the preview. Unowned cubes get a grayscale material
  /// copy, and owned ones get the looping purchase animation.
  /// </summary>
  void SetContent() {
    int count = 0;
    foreach (KeyValuePair<string, CubeSpec> item in CubeSpec.table) {
      // create cube
      GameObject go = Utils.MakeResObj<GameObject>("Cubes/" + item.Value.resId);
      Object.Destroy(go.GetComponent<Cube>());
      go.transform.SetParent(content);
      go.transform.localPosition = new Vector3(windowPadding + count * unitPadding, 0, 0);
      go.transform.rotation = Quaternion.AngleAxis(-160, Vector3.up);
      go.transform.localScale = cubeScale;
      cubes.Add(go.transform);

      // create platform
      GameObject platform = Utils.MakeResObj<GameObject>("Floors/grass_01");
      platform.transform.SetParent(go.transform);
      platform.transform.localPosition = new Vector3(0, -0.5f, 0);
      platform.transform.localScale = Vector3.one;
      platform.transform.localRotation = Quaternion.identity;

      if (!PlayerData.Inst.HasCube(item.Value.resId)) {
        // gray
        Material mat = new Material(go.GetComponentInChildren<MeshRenderer>().material);
        mat.shader = grayscale;
        go.GetComponentInChildren<MeshRenderer>().material = mat;
      } else {
        AnimateCubePurchase(go);
      }

      // 每次创建方块, 宽度+1
      count++;
    }

    // 调整宽度
    var size = content.GetComponent<RectTransform>().sizeDelta;
    // The width holds count-1 gaps plus both margins; with 5 cubes that is 300*4 + 400*2 = 2000.
    content.sizeDelta = new Vector2(unitPadding * (count - 1) + windowPadding * 2, size.y);

    // 设置初始选择
    SetSelectionIndex(0);
  }

  /// <summary>
  /// Wired as the ScrollRect change handler; the delta is ignored because the status is recomputed
  /// from the absolute position.
  /// </summary>
  public void OnScrollValueChange(Vector2 valDelta) {
    UpdateCubeStatus();
  }

  void UpdateCubeStatus() {
    // 根据位置调整scale
    int index = SelectionIndex();

    for (int i = 0; i != cubes.Count; ++i) {
      Transform t = cubes[i];
      t.localScale = cubeScale * indexScale(i);
    }

    // 更新方块名字
    var spec = CubeSpec.table.ElementAt(index).Value;
    cubeTitle.text = I2.Loc.ScriptLocalization.Get(spec.name);
    cubeDesc.text = I2.Loc.ScriptLocalization.Get(spec.desc);

    // 如果已解锁，显示“开始游戏”
    if (PlayerData.Inst.HasCube(spec.resId)) {
      playButton.gameObject.SetActive(true);
      buyButton.gameObject.SetActive(false);
    } else {
      playButton.gameObject.SetActive(false);
      // When purchases are disabled, the buy button is left in whatever state it already had.
      if (Global.allowCubePurchase)
        buyButton.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Switches the preview to a diffuse material copy. It then starts an endless sequence on the
  /// child named anchor that stretches Y to 1.1 and back, taking one second per loop. The prefab is
  /// expected to have that child.
  /// </summary>
  void AnimateCubePurchase(GameObject o) {
    Material mat = new Material(o.GetComponentInChildren<MeshRenderer>().material);
    mat.shader = diffuse;
    o.GetComponentInChildren<MeshRenderer>().material = mat;

    // update scale
    var anchor = o.transform.FindChild("anchor");
    DOTween.Sequence().Make(
      anchor.DOScaleY(1.1f, 0.5f),
      anchor.DOScaleY(1.0f, 0.5f)
      ).SetLoops(-1).SetEase(Ease.Linear);
  }

  /// <summary>
  /// Maps the normalized position back to an index. With a content width of 2000, position 0.5
  /// gives posX (2000-800)*0.5 = 600, and 600/300 rounds to index 2. Clamping keeps overscroll
  /// inside the list.
  /// </summary>
  public int SelectionIndex() {
    float percent = scroll.horizontalNormalizedPosition;
    float posX = (content.sizeDelta.x - 2 * windowPadding) * percent;
    int index = (int)Mathf.Round(posX / unitPadding);
    index = Mathf.Clamp(index, 0, cubes.Count - 1);
    return index;
  }

  /// <summary>
  /// Gives 1.6 at the selected spot, falling linearly to 1 at one table-fraction away. With 5 cubes
  /// at position 0.5, cube 2 sits at 600/1200 = 0.5 and gets 1.6. Cube 3 sits at 0.75, where
  /// 0.25/0.2 is capped at 1, so it gets 1.
  /// </summary>
  float indexScale(int index) {
    float percent = scroll.horizontalNormalizedPosition;
    float scrollWidth = content.sizeDelta.x - 2 * windowPadding;
    float indexPercent = index * unitPadding / scrollWidth;
    float percentOfUnit = 1.0f / CubeSpec.table.Count;

    float ratio = Mathf.Abs(indexPercent - percent) / percentOfUnit;
    ratio = Mathf.Min(1, ratio);
    return 1 + (1 - ratio) * 0.6f;
  }

  /// <summary>
  /// Inverse of SelectionIndex: index 2 over a 1200-wide scroll range gives 600/1200 = 0.5.
  /// </summary>
  public void SetSelectionIndex(int index) {
    float scrollWidth = content.sizeDelta.x - 2 * windowPadding;
    scroll.horizontalNormalizedPosition = index * unitPadding / scrollWidth;
  }

  public void SetSelectionCube(string resId) {
    // An id missing from the table gives -1, which sets a negative position that SelectionIndex
    // clamps to 0.
    var index = CubeSpec.table.Keys.ToList().IndexOf(resId);
    SetSelectionIndex(index);
  }
    
  /// <summary>
  /// Stores the choice, pops this view, and then tells the game to switch cubes.
  /// </summary>
  public void PlayWithSelectedCube() {
    var index = SelectionIndex();
    var resId = CubeSpec.table.ElementAt(index).Value.resId;
    PlayerData.Inst.activeCubeResId.val = resId;
    UIStack.Inst.Pop();
    GameManager.Inst.ChangeCube(resId);
  }

  public void BuySelectedCube() {
    var index = SelectionIndex();
    var spec = CubeSpec.table.ElementAt(index).Value;

    // index is captured before the asynchronous purchase, so the callback updates the cube that
    // was selected when buying started, even if the player has scrolled since. On failure nothing
    // changes.
    SDKManager.Inst.BuyCube(spec.resId, success => {
      if (success) {
        PlayerData.Inst.MarkCubeOwned(spec.resId);
        AnimateCubePurchase(cubes[index].gameObject);
        UpdateCubeStatus();
      }
    });
  }
}
