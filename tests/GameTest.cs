using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using Xunit;
using Player = StandIn.Player;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as a fresh run of the program: the game's static state is put back as it was at start,
// the engine and the stand-in services are reset and the data folder is new.
public abstract class GameTest : IDisposable
{
	static List<KeyValuePair<FieldInfo, object>> initial;

	protected GameTest()
	{
		Fresh(Path.Combine(Path.GetTempPath(), "ludo-test-" + Guid.NewGuid().ToString("N")));
	}

	// A new run of the program on the same data folder.
	protected static void Restart()
	{
		// Errors from the run so far fail the test before its state is wiped.
		Assert.Empty(Player.Errors);
		Fresh(Application.persistentDataPath);
	}

	/// <summary>
	/// The first call runs Setup, forces every static constructor and records each static field.
	/// Lists are copied so their items can be put back into the same list object.
	/// </summary>
	static void Fresh(string dataPath)
	{
		if (null == initial) {
			LudoFriendsMain.Setup();
			initial = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type type in typeof(GameController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)) {
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (!field.IsLiteral) {
						object value = field.GetValue(null);
						initial.Add(new KeyValuePair<FieldInfo, object>(field, value is IList && !(value is Array) ? new ArrayList((IList)value) : value));
					}
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> pair in initial) {
			object value = pair.Value;
			if (value is ArrayList) {
				IList list = (IList)pair.Key.GetValue(null);
				list.Clear();
				foreach (object item in (ArrayList)value) {
					list.Add(item);
				}
				continue;
			}
			// A class instance from the game's assembly is replaced by a new one from its
			// parameterless constructor, and Activator throws if it has none.
			if (null != value && value.GetType().IsClass && !value.GetType().IsArray && value.GetType().Assembly == pair.Key.DeclaringType.Assembly && !(value is UnityEngine.Object)) {
				value = Activator.CreateInstance(value.GetType());
			}
			// Readonly fields are never set, so only a list held in one is restored, in place
			// above.
			if (!pair.Key.IsInitOnly) {
				pair.Key.SetValue(null, value);
			}
		}
		Application.persistentDataPath = dataPath;
		Player.Reset();
		FB.Reset();
		LoadBalancingClient.ResetServer();
		Language.SwitchLanguage(LanguageCode.EN);
	}

	public void Dispose()
	{
		Assert.Empty(Player.Errors);
	}

	protected static void Start(int scene)
	{
		Player.LoadScene(scene);
		Player.Wait(0.5f);
	}

	protected static void Click(string name)
	{
		Assert.True(Player.Click(name), "no clickable " + name);
		Player.Wait(0.5f);
	}

	protected static void Wait(float seconds)
	{
		Player.Wait(seconds);
	}

	protected static bool Shown(string text)
	{
		return Player.Printed.Any(line => line.Contains(text));
	}

	// Scene 1 or 2 from its start: sign in with the Facebook button and choose English when asked.
	protected static void SignIn(int scene)
	{
		Start(scene);
		Click("ButtonFbLogin");
		if (MenuHandler.bLanguageSelectPending) {
			Click("ButtonEnglish");
		}
		Wait(2);
	}
}
