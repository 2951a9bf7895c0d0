// Stand-in for Unity's engine services (Time, Screen, Camera, Input, Physics, audio, textures, text, Resources, Application, PlayerPrefs, Debug, coroutine yields, WWW): plain and silent, not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)Engine.time; } }
		public static float deltaTime { get { return (float)Engine.Step; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768, unlike Unity, which reports the real window or display size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5, nearClipPlane = 0.3f;
		public bool isOrthoGraphic = true;
		public static Camera main
		{
			get
			{
				// Takes the first enabled camera on an active object, with no check of the
				// MainCamera tag that Unity's Camera.main requires.
				foreach (GameObject go in Engine.objects)
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled && go.activeInHierarchy) return cam;
				}
				return null;
			}
		}
		/// <summary>
		/// Always maps as an unrotated orthographic camera, whatever isOrthoGraphic holds, unlike
		/// Unity, which uses the camera's real projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize / (Screen.height / 2f);
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static bool mouseDown;
		internal static Vector3 mouse;
		public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static float GetAxis(string axisName) { return 0; }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }
	}

	public class GUIElement : Behaviour { }

	public class GUILayer : Behaviour
	{
		public GUIElement HitTest(Vector3 screenPosition) { return null; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		/// <summary>
		/// Ignores direction and distance and only tests whether the origin's x and y fall inside
		/// each enabled BoxCollider's scaled box, unlike Unity, which casts a ray of that length
		/// against every kind of collider.
		/// </summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Engine.objects)
			{
				BoxCollider box = go.GetComponent<BoxCollider>();
				if (box == null || !box.enabled || !go.activeInHierarchy) continue;
				Vector3 s = go.transform.lossyScale;
				Vector3 c = go.transform.position + new Vector3(box.center.x * s.x, box.center.y * s.y, box.center.z * s.z);
				float hx = Math.Abs(box.size.x * s.x) / 2, hy = Math.Abs(box.size.y * s.y) / 2;
				if (Math.Abs(origin.x - c.x) <= hx && Math.Abs(origin.y - c.y) <= hy)
					hits.Add(new RaycastHit { collider = box, point = new Vector3(origin.x, origin.y, c.z), distance = Math.Abs(c.z - origin.z) });
			}
			return hits.ToArray();
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// Neither call does anything, unlike Unity, which copies and uploads pixels, so
		/// EncodeToPNG never sees them.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		// A blank (black) RGB PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + 3 * width];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			BigEndian(b, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			Array.Copy(data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			BigEndian(b, 8 + data.Length, ~crc);
			s.Write(b, 0, b.Length);
		}
	}

	public class TextMesh : Component
	{
		internal StandIn.ScreenLine line = new StandIn.ScreenLine();
		string txt = "";
		public Color color = Color.white;
		public string text { get { return txt; } set { txt = value ?? ""; line.Show(gameObject, txt); } }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		internal static Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();

		public static void RegisterPrefab(string name, Func<GameObject> build)
		{
			prefabs[name] = build;
			templates.Remove(name);
		}

		public static Object Load(string path)
		{
			Func<GameObject> build;
			if (prefabs.TryGetValue(path, out build))
			{
				GameObject template;
				if (!templates.TryGetValue(path, out template))
				{
					Engine.templateMode++;
					try { template = build(); }
					finally { Engine.templateMode--; }
					template.prefab = build;
					templates[path] = template;
				}
				return template;
			}
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir, Path.GetFileName(path) + ".*");
			if (files.Length == 0) return null;
			TextAsset asset = new TextAsset { text = File.ReadAllText(files[0]) };
			asset.name = Path.GetFileName(path);
			return asset;
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		internal static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static string dataPath;

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		public static AsyncOperation LoadLevelAsync(int index)
		{
			Engine.pendingLevel = index;
			return Engine.pendingOp = new AsyncOperation();
		}
				public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Unity's persistentDataPath is read-only; here a set value wins, then an environment
		/// variable, then a folder under local application data.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath != null) return dataPath;
				string env = Environment.GetEnvironmentVariable("LUDO_DATA_PATH");
				return string.IsNullOrEmpty(env) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LudoFriends") : env;
			}
			set { dataPath = value; }
		}
	}

	public class YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress { get; private set; }
		public bool allowSceneActivation { get; set; }
		internal void Finish() { isDone = true; progress = 1; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal System.Collections.IEnumerator routine;
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> All
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] kv = line.Split(new[] { '\t' }, 2);
						if (kv.Length == 2) prefs[Regex.Unescape(kv[0])] = Regex.Unescape(kv[1]);
					}
				return prefs;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		internal static void Reload() { prefs = null; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int i;
			return All.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			string v;
			return All.TryGetValue(key, out v) ? v : defaultValue;
		}
		/// <summary>
		/// Every set rewrites the whole file at once, unlike Unity, which writes to disk on Save or
		/// on quit.
		/// </summary>
		public static void SetInt(string key, int value) { All[key] = value.ToString(); Save(); }
		public static void SetString(string key, string value) { All[key] = value ?? ""; Save(); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in All) lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Debug
	{
		static void Write(string line)
		{
			lock (StandIn.Player.Logged)
			{
				StandIn.Player.Logged.Add(line);
				Console.Error.WriteLine(line);
			}
		}
		public static void Log(object message) { Write("" + message); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	public class WWWForm
	{
		List<string> fields = new List<string>();
		public Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public void AddField(string fieldName, string value) { fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		/// <summary>
		/// Unity sends binary data as a multipart form part with its file name and type; this stub
		/// adds the bytes as a Base64 text field and ignores fileName and mimeType.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { AddField(fieldName, Convert.ToBase64String(contents)); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
		internal static string Field(string body, string fieldName) { return (body ?? "").Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2 && p[0] == fieldName).Select(p => Uri.UnescapeDataString(p[1].Replace('+', ' '))).FirstOrDefault(); }
	}

	public class WWW
	{
		static Dictionary<string, Func<string, string, string>> hosts = new Dictionary<string, Func<string, string, string>>();
		public static void RegisterHost(string host, Func<string, string, string> server) { hosts[host] = server; }

		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		/// <summary>
		/// The reply is computed at once in the constructor by a host registered through
		/// RegisterHost, unlike Unity, whose WWW fetches over the network asynchronously; an
		/// unregistered host only sets error.
		/// </summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			text = "";
			Uri uri;
			Func<string, string, string> server;
			string host = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : url;
			if (!hosts.TryGetValue(host, out server)) { error = "Could not resolve host: " + host; return; }
			try { text = server(url, postData == null ? null : Encoding.UTF8.GetString(postData)) ?? ""; }
			catch (Exception e) { error = e.Message; }
		}
	}
}
