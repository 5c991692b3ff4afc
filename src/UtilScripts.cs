/*
 * OSDependUtil builds per-platform folder paths ending in a slash: iOS Raw, Android's jar: asset
 * URL, or streamingAssetsPath on other platforms. TimeUtil counts whole seconds since a fixed UTC
 * epoch and formats durations as minutes and seconds.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class OSDependUtil
{
	//--- 実行できるプラットフォームのStreamingAssetsパス
	public static string GetStreamingAssetsPath()
	{
		string path = string.Empty;
		switch (Application.platform) {
		case RuntimePlatform.IPhonePlayer:
			path = Application.dataPath + "/Raw/";
			break;
		case RuntimePlatform.Android:
			path = "jar:file://" + Application.dataPath + "!/assets/";
			break;
		default:
			path = Application.streamingAssetsPath +"/";
			break;
		}
		return path;
	}

	public static string GetPersistentDataPath()
	{
		string path = string.Empty;
		switch (Application.platform) {
			case RuntimePlatform.IPhonePlayer:
				path = Application.persistentDataPath + "/";
				break;
			case RuntimePlatform.Android:
				path = Application.persistentDataPath + "/";
				break;
		default:
			// Platforms other than iOS and Android get an empty string, not a folder.
			path = string.Empty;
			break;
		}
		return path;
	}

}

//----------------------------------------------
public class TimeUtil
{
	public readonly DateTime theEpoch = new DateTime (2015, 10, 20, 0, 0, 0, DateTimeKind.Utc);
	public TimeUtil()
	{ }
	
	public long GetNowOriginalSec()
	{
		DateTime now = DateTime.Now;
		// Converting to UTC first keeps the count free of the local time zone offset.
		now = now.ToUniversalTime();
		return (long)now.Subtract (theEpoch).TotalSeconds;
	}
	
	public string MakeMinSecFormatTime(int timeSecInt)
	{
		// 125 gives min 2 and sec 5, formatted as "2 : 05".
		int min = timeSecInt / 60;
		int sec = timeSecInt - min*60;
		
		return string.Format ("{0:0} : {1:00}", min, sec );
	}
	
	public string MakeMinSecFormatTime(float timeSec)
	{
		// 65.437 gives sec 65, min 1, ms 5 and cOfSec 43, formatted as "1:05:43"; the third field
		// is hundredths, floored.
		int sec = Mathf.FloorToInt(timeSec);
		float f = (timeSec-sec)* 100.0f;
		
		int min = sec / 60;
		int ms  = sec - min*60;
		int cOfSec = Mathf.FloorToInt(f);
		
		return string.Format ("{0:0}:{1:00}:{2:00}", min, ms, cOfSec );
	}
	
	/// <summary>
	/// 1.04321秒 -> 104 (ex.3桁目でカット) アップデートの必要性に使用
	/// </summary>
	public int FloatToInt100(float ft)
	{
		float ft100 = ft * 100.0f;
		return Mathf.FloorToInt(ft100);
	}
}
