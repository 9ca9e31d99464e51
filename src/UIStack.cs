/*
 * Manages a stack of full-screen views built on StackableView. Push parents the view under the
 * stack, shows it and hides the previous top unless keepPrev is set. It then calls OnStackPush and
 * runs OnStackPushAnimated as a coroutine before invoking done. Pop removes the top at once and
 * runs its pop coroutine; only when that finishes does it destroy the view and show the new top.
 * Init runs once, on a view's first Show.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class StackableView : MonoBehaviour {
  // invoked on first Show
  public virtual void Init() {}

  // Called before being pushed on to screen
  // calls Init on first Show
  public void Show() {
    // initDone guards Init, so repeated Show calls, such as the one Pop makes on the revealed
    // view, do not run it again.
    if (!initDone) {
      initDone = true;
      Init();
    }
    this.gameObject.SetActive(true);
  }
  private bool initDone = false;

  public void Hide() {
    this.gameObject.SetActive(false);
  }

  public virtual void OnStackPush() {
  }

  public virtual void OnStackPop() {
  }

  public virtual IEnumerator OnStackPushAnimated() {
    yield return null;
  }

  public virtual IEnumerator OnStackPopAnimated() {
    yield return null;
  }
}

public class UIStack : Singleton<UIStack> {
  List<StackableView> stack = new List<StackableView>();

  public void Push(StackableView o, bool keepPrev = false, Action done = null) {
    // SetParent with false keeps the local values, and the position is then zeroed so the view
    // sits at the stack origin.
    o.transform.SetParent(transform, false);
    o.Show();
    o.transform.localPosition = Vector3.zero;

    if (stack.Count > 0 && !keepPrev) {
      stack[stack.Count - 1].Hide();
    }

    stack.Add(o);
    o.OnStackPush();

    StartCoroutine(
        CallOnPushAnimated(o, () => { if (done != null) done(); }));
  }

  public void Pop(Action done = null) {
    // Popping an empty stack does nothing and never calls done.
    if (stack.Count == 0) return;

    var top = stack[stack.Count - 1];
    // Removal happens before the animation, so the stack reflects the new top immediately and a
    // second Pop during the animation takes the next view.
    stack.RemoveAt(stack.Count - 1);
    top.OnStackPop();

    StartCoroutine(
        CallOnPopAnimated(top, () => {
          Destroy(top.gameObject);
          // Shows whatever is on top when the animation ends. That may differ from the top at Pop
          // time if other pushes or pops ran meanwhile.
          if (stack.Count > 0) {
            stack[stack.Count - 1].Show();
          } 
          if (done != null) done();
        }));
  }

  IEnumerator CallOnPushAnimated(StackableView o, Action done) {
    yield return o.OnStackPushAnimated();
    if (done != null) done();
  }

  IEnumerator CallOnPopAnimated(StackableView o, Action done) {
    yield return o.OnStackPopAnimated();
    if (done != null) done();
  }

  /// <summary>
  /// Each Pop removes its view synchronously, so the loop ends in one pass. The destroy callbacks
  /// run later, when the stack is already empty, so no view is re-shown.
  /// </summary>
  public void PopAll() {
    while (stack.Count > 0) {
      Pop();
    }
  }

  public GameObject root {
    get {
      return stack.Count > 0 ? stack[0].gameObject : null;
    }
  }

  /// <summary>
  /// Expects at least one view on the stack; root instead returns null when the stack is empty.
  /// </summary>
  public GameObject top {
    get {
      return stack[stack.Count - 1].gameObject;
    }
  }
}
