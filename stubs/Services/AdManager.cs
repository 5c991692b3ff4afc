// Ad network stand-in (not an ad SDK): there is no ad network here, so no reward movie or
// interstitial is ever ready and no rectangle is in view; banner and rectangle calls only keep
// their state.
using System;
using UnityEngine;

public class AdManager : MonoBehaviour
{
	bool bannerShown, rectangleShown, movieRequested;

	public bool IsRectView { get { return false; } }
	public void InitAdMovie() { movieRequested = true; }
	public bool IsPreparedMovieReward() { return false; }
	public bool OnPlayTrigger() { return false; }
	public bool DisplayInterstitial() { return false; }
	public void RequestInterstitial(Action<bool> onLoaded) { }
	public void ShowBanner() { bannerShown = true; }
	public void HideBanner() { bannerShown = false; }
	public void InitRectangle() { rectangleShown = false; }
	public void ShowRectangle() { rectangleShown = true; }
}
