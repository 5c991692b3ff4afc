// Share sheet stand-in (not the phone's share sheet): sharing prints the text; there is no
// screenshot icon to show.
using System;
using UnityEngine;

public class SnsController : MonoBehaviour
{
	public void Share(string text) { Console.WriteLine("[share] " + text); }
	public void ShowScreenShotIcon() { }
	public void HideScreenShotIcon() { }
}
