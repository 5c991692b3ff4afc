// DOTween stand-in (not the DOTween library): the tweens this game calls, run on the engine's
// frame clock by one kept object. A tween ends exactly on its end value (a punch or a shake
// where it began), then calls OnComplete. Tweens of a destroyed target are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Only three eases exist here, where DOTween's Ease has many more, such as Linear.
	/// </summary>
	public enum Ease { OutQuad, OutElastic, OutBounce }
	public delegate void TweenCallback();

	public class Tween
	{
		internal Transform target;
		internal float duration, delay, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal Action begin;
		internal Action<float> apply;
		bool begun;

		// Returns false once the tween is over.
		internal bool Step(float dt)
		{
			if (target == null) return false;
			elapsed += dt;
			if (elapsed < delay) return true;
			if (!begun) { begun = true; begin(); }
			float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
			apply(t >= 1f ? 1f : Eased(t));
			if (t < 1f) return true;
			if (onComplete != null) onComplete();
			return false;
		}
		float Eased(float t)
		{
			switch (ease) {
				case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
				case Ease.OutBounce:
					if (t < 1 / 2.75f) return 7.5625f * t * t;
					if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
				default: return 1 - (1 - t) * (1 - t);
			}
		}
	}
	public class Tweener : Tween { }

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static GameObject runner;

		internal static Tweener Add(Transform target, float duration, Action begin, Action<float> apply)
		{
			if (runner == null) {
				runner = new GameObject("[DOTween]");
				runner.AddComponent<DOTweenComponent>();
				UnityEngine.Object.DontDestroyOnLoad(runner);
			}
			Tweener t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
			tweens.Add(t);
			return t;
		}
		/// <summary>Kills every tween whose target is not one of those given.</summary>
		public static int KillAll(params object[] idsOrTargetsToExclude)
		{
			// Only targets are matched, as these tweens carry no id; DOTween also spares tweens
			// whose id is listed.
			return tweens.RemoveAll(t => Array.IndexOf(idsOrTargetsToExclude, t.target) < 0);
		}
	}

	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			foreach (Tween t in DOTween.tweens.ToArray()) {
				if (DOTween.tweens.Contains(t) && !t.Step(Time.deltaTime)) DOTween.tweens.Remove(t);
			}
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener Move(Transform t, int axis, bool local, float to, float duration)
		{
			float from = 0f;
			return DOTween.Add(t, duration, () => from = (local ? t.localPosition : t.position)[axis], e => {
				Vector3 p = local ? t.localPosition : t.position;
				p[axis] = from + (to - from) * e;
				if (local) t.localPosition = p;
				else t.position = p;
			});
		}
		public static Tweener DOMoveX(this Transform t, float endValue, float duration) { return Move(t, 0, false, endValue, duration); }
		public static Tweener DOMoveY(this Transform t, float endValue, float duration) { return Move(t, 1, false, endValue, duration); }
		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) { return Move(t, 0, true, endValue, duration); }
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) { return Move(t, 1, true, endValue, duration); }
		public static Tweener DOScale(this Transform t, float endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			return DOTween.Add(t, duration, () => from = t.localScale, e => t.localScale = from + (Vector3.one * endValue - from) * e);
		}
		public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
		{
			Quaternion from = Quaternion.identity;
			return DOTween.Add(t, duration, () => from = t.localRotation, e => t.localRotation = Quaternion.Slerp(from, Quaternion.Euler(endValue), e));
		}
		public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			// The elasticity argument is ignored here, unlike DOTween, where it sets how far the
			// punch swings back past the start; with vibrato 10 at e 0.05 the scale is the start
			// plus 0.95 of punch.
			Vector3 from = Vector3.zero;
			return DOTween.Add(t, duration, () => from = t.localScale,
				e => t.localScale = from + punch * ((1f - e) * Mathf.Sin(e * vibrato * Mathf.PI)));
		}
		public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false)
		{
			return DOShakePosition(t, duration, Vector3.one * strength, vibrato, randomness, snapping);
		}
		public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false)
		{
			// The randomness argument is ignored here, unlike DOTween, where it bounds how far
			// each shake direction turns from the last.
			Vector3 from = Vector3.zero;
			return DOTween.Add(t, duration, () => from = t.localPosition, e => {
				Vector3 r = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
				Vector3 p = from + Vector3.Scale(r, strength) * (1f - e);
				if (snapping) p = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), Mathf.RoundToInt(p.z));
				t.localPosition = e >= 1f ? from : p;
			});
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
	}
}
