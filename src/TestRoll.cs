using UnityEngine;

/// <summary>
/// Rolls its cube over and over in place, a quarter turn at a time with a pause between, for the
/// cube showcase.
/// </summary>
public class TestRoll : MonoBehaviour {
    float rollDuration = 0.25f;
    float pause = 0.25f;
    float time;
    Transform view;
    Quaternion rollStart;

    void Start() {
        view = transform.FindChild("default");
        if (view == null) {
            view = transform.FindChild("anchor/default");
        }
        rollStart = view.localRotation;
    }

    void Update() {
        time += Time.deltaTime;
        float t = Mathf.Min(time / rollDuration, 1);
        view.localRotation = Quaternion.AngleAxis(90f * t, Vector3.right) * rollStart;

        if (time >= rollDuration + pause) {
            rollStart = view.localRotation;
            time = 0;
        }
    }
}
