// Rectangle ad stand-in (not an ad SDK): there is no rectangle ad to show; the panel that would
// hold it keeps its own close button, which the scene wires.
using UnityEngine;

public class RectAdController : MonoBehaviour
{
	public void Init() { }
}
