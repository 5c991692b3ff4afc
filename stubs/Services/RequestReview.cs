// Store review prompt stand-in (not the store): it prints that the prompt was asked. No review
// happens, so the game's key isRate is left as it is.
using System;

public static class RequestReview
{
	public static void remind() { Console.WriteLine("[review] the store's review prompt was asked"); }
}
