using UnityEngine;

namespace StageGadget {
	/// <summary>
	/// A wall that may be hidden: Hide switches its renderer off, and it still blocks.
	/// </summary>
	public class InvisibleWall : MonoBehaviour {
		public void Hide() {
			GetComponent<Renderer>().enabled = false;
		}
	}
}
