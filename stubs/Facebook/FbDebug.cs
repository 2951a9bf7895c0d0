// Stand-in for the Facebook Unity SDK's FbDebug logger: writes through UnityEngine.Debug.
public static class FbDebug
{
	public static void Log(string msg) { UnityEngine.Debug.Log(msg); }
	public static void Warn(string msg) { UnityEngine.Debug.LogWarning(msg); }
	public static void Error(string msg) { UnityEngine.Debug.LogError(msg); }
}
