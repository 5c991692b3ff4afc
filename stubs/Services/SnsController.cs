// Share sheet stand-in (not the phone's share sheet): sharing prints the text; the screenshot
// icon only keeps its state.
using System;
using UnityEngine;

public class SnsController : MonoBehaviour
{
	bool iconShown;

	public void Share(string text) { Console.WriteLine("[share] " + text); }
	public void ShowScreenShotIcon() { iconShown = true; }
	public void HideScreenShotIcon() { iconShown = false; }
}
