using UnityEngine;
using System.Collections.Generic;

namespace Lap {
	/// <summary>
	/// Added to the circuit's must-pass chips. Once the player has entered every one of them, a
	/// lap is done and GameManager records it; then the marks start over.
	/// </summary>
	public class Orbis : MonoBehaviour {
		static List<Orbis> orbits = new List<Orbis>();
		static int laps;
		bool passed;

		void Awake() {
			// 新しいコースの最初のチップで周回数をリセット
			if (orbits.Count == 0) {
				laps = 0;
			}
			orbits.Add(this);
		}

		void OnDestroy() {
			orbits.Remove(this);
		}

		void OnTriggerEnter(Collider collider) {
			if (passed || collider.tag != "Player") {
				return;
			}
			passed = true;
			if (orbits.Exists(o => !o.passed)) {
				return;
			}
			orbits.ForEach(o => o.passed = false);
			laps++;
			ControllerCenter.gameManager.RecordLapTime(laps);
		}
	}
}
