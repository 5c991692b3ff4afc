using UnityEngine;
using System.Collections.Generic;

namespace Lap {
	/// <summary>
	/// Added to the circuit's must-pass chips. The first one the player enters is the start; back
	/// there having entered every other one, a lap is done and GameManager records it; then the
	/// marks start over.
	/// </summary>
	public class Orbis : MonoBehaviour {
		static List<Orbis> orbits = new List<Orbis>();
		static Orbis start;
		static int laps;
		bool passed;

		void Awake() {
			// 新しいコースの最初のチップで周回数をリセット
			if (orbits.Count == 0) {
				laps = 0;
				start = null;
			}
			orbits.Add(this);
		}

		void OnDestroy() {
			orbits.Remove(this);
		}

		void OnTriggerEnter(Collider collider) {
			if (collider.tag != "Player") {
				return;
			}
			if (start == null) {
				start = this;
			}
			passed = true;
			if (this != start || orbits.Exists(o => !o.passed)) {
				return;
			}
			orbits.ForEach(o => o.passed = false);
			laps++;
			ControllerCenter.gameManager.RecordLapTime(laps);
		}
	}
}
