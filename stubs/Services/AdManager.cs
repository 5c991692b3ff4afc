// Ad network stand-in (not an ad SDK): there is no ad network here, so no reward movie or
// interstitial is ever ready and no rectangle is in view; banner and rectangle calls do nothing.
using System;
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public bool IsRectView { get { return false; } }
	public void InitAdMovie() { }
	public bool IsPreparedMovieReward() { return false; }
	public bool OnPlayTrigger() { return false; }
	public bool DisplayInterstitial() { return false; }
	public void RequestInterstitial(Action<bool> onLoaded) { }
	public void ShowBanner() { }
	public void HideBanner() { }
	public void InitRectangle() { }
	public void ShowRectangle() { }
}
