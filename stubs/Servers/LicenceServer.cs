// Stand-in for the build-access licence list at builds.example (outside server, not rebuilt): its list is empty, so every build is refused.
using UnityEngine;

public static class LicenceServer
{
	public static void Register()
	{
		WWW.RegisterHost("builds.example", (url, body) => "");
	}
}
