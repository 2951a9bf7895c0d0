// Stand-in for the Facebook Unity SDK's FbDebug logger: writes through UnityEngine.Debug.
public static class FbDebug
{
	public static void Error(string msg) { UnityEngine.Debug.LogError(msg); }
}
