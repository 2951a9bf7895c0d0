/*
 * Lazily creates one shared instance that reports whether the player runs on iPhone or Android.
 */
using UnityEngine;

public class WindowSizeHandler
{
	static WindowSizeHandler instance;

	public static WindowSizeHandler GetInstance()
	{
		if (null == instance) {
			instance = new WindowSizeHandler();
		}
		return instance;
	}

	public bool IsMobileScreen()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
	}
}
