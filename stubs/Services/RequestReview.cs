// Store review prompt stand-in (not the store): it records that it was asked. No review happens,
// so the game's key isRate is left as it is.
using UnityEngine;

public static class RequestReview
{
	static int asked;

	public static void remind()
	{
		asked++;
		Debug.Log("[review] prompt asked " + asked);
	}
}
