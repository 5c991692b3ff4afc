// Screen fade stand-in (not the fade script): there is nothing to draw, so a fade only waits its
// delay and duration of game time, then calls back. Its object belongs to the scene.
using System;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	Action onFadeFinish;

	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration, float fadeDelay, Action OnFadeFinish)
	{
		CameraFade fade = new GameObject("CameraFade").AddComponent<CameraFade>();
		fade.onFadeFinish = OnFadeFinish;
		fade.Invoke("Finish", fadeDelay + fadeDuration);
	}

	void Finish()
	{
		Destroy(gameObject);
		if (onFadeFinish != null) onFadeFinish();
	}
}
