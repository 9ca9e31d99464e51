using UnityEngine;

/// <summary>
/// Marks the HelpMe bubble over a cube that waits to be met; the cube controller removes it when
/// the cube joins.
/// </summary>
public class TextBubble : MonoBehaviour {
}
