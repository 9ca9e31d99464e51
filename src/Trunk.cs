using UnityEngine;

/// <summary>
/// Marks a trunk tile's object, which bullets, hedgehogs and the snake spawner look for.
/// </summary>
public class Trunk : MonoBehaviour {
}
