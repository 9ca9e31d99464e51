/*
 * Schedules callbacks through MovementEffects Timing coroutines, either after a delay in seconds
 * or on the next frame, optionally under a tag so a group can be killed together. Both public
 * schedulers pass no target with needTarget false, so each action runs once its wait ends unless
 * it is killed first.
 */
using MovementEffects;
using System.Collections.Generic;
using System;
using UnityEngine;

public class FuncRunner : Singleton<FuncRunner> {
    public void Run(float time, Action action, string tag=null) {
        Timing.RunCoroutine(
            CoRun(null, false, time, action),
            tag
        );
    }
    public void RunInNextFrame(Action action, string tag=null) {
        Timing.RunCoroutine(
            CoRunInNextFrame(null, false, action),
            tag
        );
    }
    public void KillFuncs(string tag) {
        Timing.KillCoroutines(tag);
    }
    public void KillAllFuncs() {
        Timing.KillAllCoroutines();
    }
    IEnumerator<float> CoRun(GameObject target, bool needTarget, float time, Action action) {
        yield return Timing.WaitForSeconds(time);
        // With needTarget set, the action is skipped when the target has been destroyed, because
        // Unity objects convert to false once destroyed.
        if(needTarget && target) {
            action();
        } else if(!needTarget) {
            action();
        }
    }
    IEnumerator<float> CoRunInNextFrame(GameObject target, bool needTarget, Action action) {
        yield return 0f;
        if(needTarget && target) {
            action();
        } else if(!needTarget) {
            action();
        }
    }
}
