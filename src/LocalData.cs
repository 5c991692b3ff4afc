using UnityEngine;

/// <summary>
/// Saved data over PlayerPrefs. Coins, play count and gift time are kept XORed with MaskCode; the
/// callers mask them, and a masked value is stored as it is given.
/// </summary>
public static class LocalData {
	public const int MaskCode = 0x2B5E;

	public static void SetDataMasked(string key, int maskedValue) {
		PlayerPrefs.SetInt(key, maskedValue);
	}
	// 保存がなければ 0 をマスクした値
	public static int GetDataMasked(string key) {
		return PlayerPrefs.GetInt(key, MaskCode);
	}
	public static void SetString(string key, string value) {
		PlayerPrefs.SetString(key, value);
	}
	public static void SetIntData(string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}
	public static int GetIntData(string key) {
		return PlayerPrefs.GetInt(key);
	}
	public static void Save() {
		PlayerPrefs.Save();
	}
}
