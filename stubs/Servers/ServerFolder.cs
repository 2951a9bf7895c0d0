// Stand-in servers' storage (not an outside API): the folder where the Photon, Facebook and Parse stand-ins keep their state,
// LUDO_SERVER_PATH (by default the data folder), one file each, read and written under an exclusive lock so that two runs share it.
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;
using UnityEngine;

namespace StandIn
{
	public static class ServerFolder
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string FolderPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("LUDO_SERVER_PATH");
				return string.IsNullOrEmpty(env) ? Application.persistentDataPath : env;
			}
		}

		// Hands the file's text ("" when there is none) to change under the lock, and writes back what change returns unless it is null.
		public static void Update(string file, Func<string, string> change)
		{
			Directory.CreateDirectory(FolderPath);
			string path = Path.Combine(FolderPath, file);
			for (int tries = 0; ; tries++)
			{
				FileStream stream;
				try { stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
				catch (IOException) when (tries < 2000) { Thread.Sleep(5); continue; }
				using (stream)
				{
					string text = new StreamReader(stream, Encoding.UTF8, false, 4096, true).ReadToEnd();
					string changed = change(text);
					if (changed == null || changed == text) return;
					byte[] bytes = Encoding.UTF8.GetBytes(changed);
					stream.SetLength(0);
					stream.Position = 0;
					stream.Write(bytes, 0, bytes.Length);
					return;
				}
			}
		}

		// The file's state as a T (new when there is none), used and then written back.
		public static R Use<T, R>(string file, Func<T, R> use) where T : new()
		{
			R result = default(R);
			Update(file, text =>
			{
				T state = text.Length == 0 ? new T() : JsonSerializer.Deserialize<T>(text, options);
				result = use(state);
				return JsonSerializer.Serialize(state, options);
			});
			return result;
		}

		public static void Delete(string file)
		{
			string path = Path.Combine(FolderPath, file);
			if (File.Exists(path)) File.Delete(path);
		}
	}
}
