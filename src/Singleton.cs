using UnityEngine;

/// <summary>
/// Base of the behaviours the scene holds once, reached as Singleton&lt;T&gt;.Inst or T.Inst. The
/// active instance in the scene is found on first use, or a GameObject holding a new one is made;
/// an instance that was destroyed is looked up again.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    static T inst;

    public static T Inst {
        get {
            if (inst == null) {
                inst = FindObjectOfType<T>();
                if (inst == null) {
                    inst = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return inst;
        }
    }
}
