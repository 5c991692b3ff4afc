/// <summary>
/// Static iOS local-push entry points that take an hour and a message.
/// </summary>
public static class LocalPushManager
{
	//--- Local Push
	public static void SetLocalPushiOS(int hour, string msg)
	{
	}
	
	public static void LocalPushScheduleIOS()
	{
	}
}
