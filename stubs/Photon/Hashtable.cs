// Stand-in for Exit Games' Photon client library (Photon3Unity3D.dll, not rebuilt): Hashtable, SupportClass,
// OperationResponse, EventData, and the SDK's CustomTypes (registers no custom types here).
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key] {
			get { object value; TryGetValue(key, out value); return value; }
			set { base[key] = value; }
		}
	}

	public static class SupportClass
	{
		public static string DictionaryToString(IDictionary dictionary)
		{
			StringBuilder sb = new StringBuilder("{");
			foreach (DictionaryEntry e in dictionary) {
				if (sb.Length > 1) sb.Append(", ");
				sb.AppendFormat("({0}){1}=({2}){3}", e.Key.GetType().Name, e.Key, e.Value == null ? "Object" : e.Value.GetType().Name, e.Value ?? "null");
			}
			return sb.Append("}").ToString();
		}
	}

	public static class CustomTypes
	{
		public static void Register()
		{
		}
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public string DebugMessage;
	}

	public class EventData
	{
		public byte Code;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
		public object this[byte key] {
			get { object value; Parameters.TryGetValue(key, out value); return value; }
		}
	}
}
