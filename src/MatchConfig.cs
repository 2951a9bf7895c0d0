/*
 * Wraps PlayerPrefs strings; save=false defers the disk write, and a missing key loads as "".
 */
using UnityEngine;

public static class MatchConfig
{
	public static void PlayerPrefSave(string key, string value, bool save = true)
	{
		PlayerPrefs.SetString(key, value);
		if (save) {
			PlayerPrefs.Save();
		}
	}

	public static string PlayerPrefLoad(string key)
	{
		return PlayerPrefs.GetString(key, "");
	}
}
