// Stand-in for the Facebook Unity SDK's Facebook.MiniJSON.Json and Facebook.HttpMethod: JSON to Dictionary<string, object> / List<object> / string / long / double / bool / null and back (System.Text.Json).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) return Value(doc.RootElement);
			}
			catch (JsonException) {
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonSerializer.Serialize(obj);
		}

		static object Value(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Value(p.Value);
				return dict;
			case JsonValueKind.Array: return e.EnumerateArray().Select(Value).ToList();
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
