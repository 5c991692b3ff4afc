// uTools stand-in (not the uTools library): tweens its object's localPosition from one value to
// another over a duration, after a delay, on the engine's frame clock.
using UnityEngine;

namespace uTools
{
	public class uTweenPosition : MonoBehaviour
	{
		Vector3 from, to;
		float duration, delay, elapsed;

		public static uTweenPosition Begin(GameObject go, Vector3 from, Vector3 to, float duration = 1f, float delay = 0f)
		{
			uTweenPosition tween = go.GetComponent<uTweenPosition>();
			if (tween == null) tween = go.AddComponent<uTweenPosition>();
			tween.from = from;
			tween.to = to;
			tween.duration = duration;
			tween.delay = delay;
			tween.elapsed = 0f;
			tween.enabled = true;
			return tween;
		}

		void Update()
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay) return;
			float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
			transform.localPosition = Vector3.Lerp(from, to, t);
			if (t >= 1f) enabled = false;
		}
	}
}
