/*
 * Tags a prefab's root object with a string pool key.
 */
using UnityEngine;

public class PrefabRoot : MonoBehaviour {
    public string poolKey;
}
