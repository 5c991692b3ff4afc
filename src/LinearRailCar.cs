/*
 * Moves the train object back and forth between the StartPosition and EndPosition children at
 * constant speed. The two ends swap at each arrival, and movement stops after one leg when oneShot
 * is set.
 */
using UnityEngine;

public class LinearRailCar : MonoBehaviour {
	GameObject startPos;
	GameObject endPos;
	public GameObject train;
	Vector3 pos;
	public bool oneShot;

	/// <summary>
	/// 列車が最初に到着した直後のStart Pointの位置
	/// </summary>
	[SerializeField][Header("初期位置")][Range(0, 1.0f)]
	public float percent = 0.0f;

	float duration;
	float t;

	public float speed = 14f;
	public bool move = true;


	void Start () {
		startPos = transform.FindChild("StartPosition").gameObject;
		endPos = transform.FindChild("EndPosition").gameObject;

		pos = startPos.transform.position;
		train.transform.position = pos;
		train.transform.LookAt (endPos.transform);

		duration = Vector3.Distance (pos, endPos.transform.position) / speed;
		// percent sets how far into the first leg the train starts. For example, 20 units at speed
		// 14 gives a duration of about 1.43 s, and percent 0.5 starts t at about 0.71 s.
		t = duration * percent;
	}
	

	void Update () {
		if (move) {
			t += Time.deltaTime;

			// Leg progress; Vector3.Lerp clamps it to 1, so an overshoot on the last frame lands
			// exactly on the end.
			float t2 = t / duration;

			pos = Vector3.Lerp(startPos.transform.position, endPos.transform.position, t2 );
			train.transform.position = pos;

			if (t2 >= 1.0f) {
				// Swapping the ends reverses direction; duration is reused because both legs have
				// the same length.
				var tmp = startPos;
				startPos = endPos;
				endPos = tmp;

				t = 0.0f;

				if (oneShot) {
					move = false;

				}
			}
		}

	}

}
