using UnityEngine;

/// <summary>
/// Edit-time helper that snaps placed chips; the game only removes it (MapChip.DetachEditScript).
/// </summary>
public class ObjectSnapper : MonoBehaviour {
}
