using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class CubeBase : MonoBehaviour {
	public Vector3 pivot;

	public bool alignToGrid = true;
}
