// Stand-in for the Unity player and a person at the screen (not a Unity API): runs frames, prints the screen, delivers clicks, typing and drags.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

// Not namespace UnityEngine: Photon's LoadBalancing.Player would clash with it in the game's files.
namespace StandIn
{
	public static class Player
	{
		public static List<string> Printed = new List<string>();
		public static List<string> Logged = new List<string>();
		public static List<string> Errors = new List<string>();
		static bool realtime;
		static Stopwatch clock = Stopwatch.StartNew();
		static double nextFrameMs;

		internal static void Print(string name, string text)
		{
			string line = name + ": " + (text ?? "").Replace("\r\n", " / ").Replace("\n", " / ");
			Printed.Add(line);
			Console.WriteLine(line);
		}

		// End of frame, as the screen is drawn: texts that appeared or changed on active objects print.
		internal static void ShowScreen()
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				tk2dTextMesh tm = go.GetComponent<tk2dTextMesh>();
				TextMesh um = go.GetComponent<TextMesh>();
				if (!OnScreen(go)) continue;
				if (tm != null) tm.line.Show(go, tm.text);
				if (um != null) um.line.Show(go, um.text);
			}
		}

		// Inside the main camera's view: what the game moved off screen is not seen.
		static bool OnScreen(GameObject go)
		{
			Camera cam = Camera.main;
			if (cam == null) return true;
			Vector3 d = go.transform.position - cam.transform.position;
			float half = cam.orthographicSize + 0.5f;
			return Math.Abs(d.y) <= half && Math.Abs(d.x) <= half * Screen.width / Screen.height;
		}

		public static void Reset()
		{
			Engine.Reset();
			global::LeanTween.Clear();
			Resources.templates.Clear();
			Input.mouseDown = false;
			Input.mouse = Vector3.zero;
			Printed.Clear();
			Logged.Clear();
			Errors.Clear();
			PlayerPrefs.Reload();
		}

		public static void LoadScene(int index) { Engine.OnMainLoop(() => Engine.LoadLevel(index)); }

		public static void Frame()
		{
			Engine.Frame();
			if (!realtime) return;
			nextFrameMs += 1000 * Engine.Step;
			double wait = nextFrameMs - clock.Elapsed.TotalMilliseconds;
			if (wait > 0) Thread.Sleep((int)wait);
			else if (wait < -250) nextFrameMs = clock.Elapsed.TotalMilliseconds;
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Wait(float seconds) { RunFrames((int)Math.Ceiling(seconds / Engine.Step - 1e-6)); }

		static GameObject Find<T>(string name) where T : Component
		{
			List<GameObject> objects = Engine.objects;
			for (int i = objects.Count - 1; i >= 0; i--)	// the newest first: a popup lies over older objects
			{
				GameObject go = objects[i];
				if (go.name != name || go.destroyed || !go.activeInHierarchy || go.GetComponent<T>() == null) continue;
				Collider col = go.GetComponent<Collider>();
				if (col == null || col.enabled) return go;
			}
			return null;
		}

		static void Send(GameObject target, string method, object arg)
		{
			if (target != null && !string.IsNullOrEmpty(method)) target.SendMessage(method, arg);
		}

		/// <summary>
		/// Down, up and click messages go out together in one main-loop action, and the target is
		/// found by name, not by a ray from a screen point, so objects lying over the button do not
		/// block it; under tk2d in Unity, down comes on the press frame and up and click on the
		/// release frame.
		/// </summary>
		public static bool Click(string name)
		{
			GameObject go = Find<tk2dUIItem>(name);
			if (go == null) return false;
			tk2dUIItem item = go.GetComponent<tk2dUIItem>();
			Engine.OnMainLoop(() =>
			{
				Send(item.sendMessageTarget, item.SendMessageOnDownMethodName, item);
				Send(item.sendMessageTarget, item.SendMessageOnUpMethodName, item);
				Send(item.sendMessageTarget, item.SendMessageOnClickMethodName, item);
			});
			return true;
		}

		public static bool Type(string name, string text)
		{
			GameObject go = Find<tk2dUITextInput>(name);
			if (go == null) return false;
			tk2dUITextInput input = go.GetComponent<tk2dUITextInput>();
			input.Text = text + "\n";
			Engine.OnMainLoop(() => Send(input.sendMessageTarget, input.SendMessageOnTextChangeMethodName, input));
			return true;
		}

		public static void Drag(float x1, float y1, float x2, float y2)
		{
			const int steps = 10;
			Input.mouseDown = true;
			for (int i = 0; i <= steps; i++)
			{
				Input.mouse = new Vector3(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, 0);
				Frame();
			}
			Input.mouseDown = false;
			Frame();
		}

		public static string Look()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy || !OnScreen(go)) continue;
				tk2dTextMesh tm = go.GetComponent<tk2dTextMesh>();
				TextMesh um = go.GetComponent<TextMesh>();
				string text = tm != null ? tm.text : um != null ? um.text : null;
				Vector3 p = go.transform.position;
				if (Find<tk2dUIItem>(go.name) == go) sb.AppendLine("[button] " + go.name + string.Format(CultureInfo.InvariantCulture, " at ({0:0.0}, {1:0.0})", p.x, p.y) + Sprites(go));
				else if (Find<tk2dUITextInput>(go.name) == go) sb.AppendLine("[input] " + go.name);
				else if (!string.IsNullOrEmpty(text)) sb.AppendLine(go.name + ": " + text.Replace("\r\n", " / ").Replace("\n", " / "));
			}
			return sb.ToString();
		}

		// the sprites a button shows (e.g. a piece's spinner when it can move)
		static string Sprites(GameObject go)
		{
			List<string> names = new List<string>();
			foreach (tk2dBaseSprite sprite in go.GetComponentsInChildren<tk2dBaseSprite>()) names.Add(sprite.CurrentSprite.name);
			return names.Count == 0 ? "" : " {" + string.Join(", ", names) + "}";
		}

		public static void Run(int scene, TextReader input)
		{
			ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
			bool ended = false;
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null) lines.Enqueue(line);
				Volatile.Write(ref ended, true);
			});
			reader.IsBackground = true;
			LoadScene(scene);
			reader.Start();
			realtime = true;
			nextFrameMs = clock.Elapsed.TotalMilliseconds;
			Frame();
			try
			{
				while (true)
				{
					string cmd;
					if (lines.TryDequeue(out cmd))
					{
						if (!Execute(cmd.Trim())) return;
						continue;
					}
					if (Volatile.Read(ref ended) && lines.IsEmpty) return;
					Frame();
				}
			}
			finally { realtime = false; }
		}

		static bool Execute(string cmd)
		{
			if (cmd.Length == 0) return true;
			string[] parts = cmd.Split(new[] { ' ' }, 2);
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			float[] n = Numbers(arg);
			switch (parts[0].ToLowerInvariant())
			{
				case "quit":
					return false;
				case "look":
					Console.Write(Look());
					return true;
				case "click":
					if (!Click(arg)) Console.WriteLine("(nothing clickable named '" + arg + "')");
					return true;
				case "type":
					string[] nt = arg.Split(new[] { ' ' }, 2);
					if (!Type(nt[0], nt.Length > 1 ? nt[1] : "")) Console.WriteLine("(no text input named '" + nt[0] + "')");
					return true;
				case "drag":
					if (n != null && n.Length == 4) { Drag(n[0], n[1], n[2], n[3]); return true; }
					break;
				case "wait":
					if (n != null && n.Length == 1) { Wait(n[0]); return true; }
					break;
			}
			Console.WriteLine("commands: click NAME | type NAME TEXT | drag X1 Y1 X2 Y2 | wait SECONDS | look | quit");
			return true;
		}

		static float[] Numbers(string s)
		{
			string[] words = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			float[] n = new float[words.Length];
			for (int i = 0; i < words.Length; i++)
				if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i])) return null;
			return n;
		}
	}

	// What one text object shows on the screen: prints when its text appears (non-empty) or changes while its object is active.
	internal sealed class ScreenLine
	{
		string shown;
		bool visible;

		internal void Show(GameObject go, string text)
		{
			if (go == null || !go.inScene || !go.activeInHierarchy) { visible = false; return; }
			if (visible && text == shown) return;
			bool print = visible || text != "";
			visible = true;
			shown = text;
			if (print) Player.Print(go.name, text);
		}
	}
}
