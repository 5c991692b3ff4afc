using UnityEngine;

namespace StageGadget {
	/// <summary>
	/// The player entering it comes out at exitWarpZone. The exit lets the arriving player pass
	/// until it has left, so it is not sent straight back.
	/// </summary>
	public class WarpZone : MonoBehaviour {
		public int id;
		public int id_jumpTo;
		public GameObject exitWarpZone;
		bool arriving;

		void OnTriggerEnter(Collider collider) {
			if (arriving || exitWarpZone == null || collider.tag != "Player") {
				return;
			}
			exitWarpZone.GetComponent<WarpZone>().arriving = true;
			Vector3 exit = exitWarpZone.transform.position;
			Transform car = collider.transform;
			car.position = new Vector3(exit.x, car.position.y, exit.z);
		}

		void OnTriggerExit(Collider collider) {
			if (collider.tag == "Player") {
				arriving = false;
			}
		}
	}
}
