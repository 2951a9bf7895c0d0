using UnityEngine;
using StandIn;

// The start: registers the scenes, prefabs and stand-in servers, then runs the player from scene 0 or the scene given.
public static class LudoFriendsMain
{
	public static void Main(string[] args)
	{
		Setup();
		Player.Run(args.Length > 0 ? int.Parse(args[0]) : 0, System.Console.In);
	}

	public static void Setup()
	{
		LicenceServer.Register();
		BKashServer.Register();
		Prefabs.Register();
		Scenes.Register();
	}
}
