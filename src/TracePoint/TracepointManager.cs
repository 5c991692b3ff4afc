/*
 * Gathers the Map-tagged chips marked as checkpoints and sorts them by checkPointNo; every lookup
 * rebuilds that list from the scene, so no list is kept between calls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TracePoint {
	public class CheckPointInfo {
		public MapChip mapObj;
	}

	/// <summary>
	/// The circuit's checkpoints: the chips with checkPoint set, in checkPointNo order.
	/// </summary>
	public class TracepointManager : MonoBehaviour {
		List<CheckPointInfo> CheckPoints() {
			List<CheckPointInfo> points = new List<CheckPointInfo>();
			foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Map")) {
				MapChip chip = obj.GetComponent<MapChip>();
				if (chip != null && chip.checkPoint) {
					points.Add(new CheckPointInfo { mapObj = chip });
				}
			}
			points.Sort((a, b) => a.mapObj.checkPointNo.CompareTo(b.mapObj.checkPointNo));
			return points;
		}

		public CheckPointInfo SearchCheckPoint(int no) {
			// Gives null when no chip has that number.
			return CheckPoints().Find(p => (int)p.mapObj.checkPointNo == no);
		}

		// 次のチェックポイント（最後の次は最初）
		public CheckPointInfo GetNextTarget(CheckPointInfo current, GameObject car) {
			List<CheckPointInfo> points = CheckPoints();
			int now = points.FindIndex(p => p.mapObj == current.mapObj);
			// Wraps past the last: with 10 points, index 9 gives (9+1)%10 = 0, the first.
			return points[(now + 1) % points.Count];
		}
	}
}
