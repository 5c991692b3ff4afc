using UnityEngine;

/// <summary>
/// Keeps the camera above and behind the target, the view turned by lookAtAngle around it.
/// </summary>
public class SmoothFollow : MonoBehaviour {
	public Transform target;
	public float lookAtAngle;
	public float distance = 10f;
	public float height = 20f;

	void LateUpdate() {
		if (target == null) {
			return;
		}
		Quaternion turn = Quaternion.Euler(0f, lookAtAngle, 0f);
		transform.position = target.position + turn * new Vector3(0f, height, -distance);
		transform.LookAt(target);
	}
}
