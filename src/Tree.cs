using UnityEngine;

/// <summary>
/// Marks a tree tile's object, which the map cuts and bullets, hedgehogs and the snake spawner
/// look for.
/// </summary>
public class Tree : MonoBehaviour {
}
