// Stand-in for the Parse .NET SDK's Parse.ParseObject (cloud backend, not rebuilt): rows kept in parse.json in the servers' folder, read by each query and written by each save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using StandIn;

namespace Parse
{
	public class ParseObject
	{
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		public string ClassName { get; private set; }
		public string ObjectId { get; private set; }

		public ParseObject(string className)
		{
			ClassName = className;
		}

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; }
		}

		public T Get<T>(string key)
		{
			object v = fields[key];
			if (typeof(T) == typeof(DateTime) && v is string)
				return (T)(object)DateTime.Parse((string)v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes parse.json at once and returns an already finished task, unlike the Parse SDK,
		/// which saves over the network and completes later.
		/// </summary>
		public Task SaveAsync()
		{
			ServerFolder.Update("parse.json", text => {
				Dictionary<string, List<Dictionary<string, object>>> tables = Tables(text);
				List<Dictionary<string, object>> rows = Table(tables, ClassName);
				Dictionary<string, object> row = ObjectId == null ? null : rows.Find(r => ObjectId.Equals(r["objectId"]));
				if (row == null) {
					int lastId = tables.Values.SelectMany(t => t).Select(r => int.Parse(((string)r["objectId"]).Substring(3))).DefaultIfEmpty(0).Max();
					// Ids count up from the highest in any table (obj0000041 → obj0000042), unlike
					// Parse, whose server assigns them.
					ObjectId = "obj" + (lastId + 1).ToString("D7");
					row = new Dictionary<string, object> { { "objectId", ObjectId } };
					rows.Add(row);
				}
				foreach (KeyValuePair<string, object> kv in fields)
					row[kv.Key] = Stored(kv.Value);
				return Facebook.MiniJSON.Json.Serialize(tables);
			});
			return Task.CompletedTask;
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}

		internal static List<ParseObject> Rows(string className)
		{
			List<Dictionary<string, object>> rows = null;
			ServerFolder.Update("parse.json", text => { rows = Table(Tables(text), className); return null; });
			return rows.Select(r => {
				ParseObject o = new ParseObject(className);
				o.ObjectId = (string)r["objectId"];
				foreach (KeyValuePair<string, object> kv in r)
					if (kv.Key != "objectId") o.fields[kv.Key] = kv.Value;
				return o;
			}).ToList();
		}

		internal bool Has(string key, out object value)
		{
			return fields.TryGetValue(key, out value);
		}

		static object Stored(object v)
		{
			if (v is DateTime) return ((DateTime)v).ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
			if (v is int || v is short || v is byte) return Convert.ToInt64(v);
			if (v is float) return Convert.ToDouble(v);
			return v;
		}

		static Dictionary<string, List<Dictionary<string, object>>> Tables(string text)
		{
			Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();
			if (text.Length > 0)
				foreach (KeyValuePair<string, object> table in (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(text))
					tables[table.Key] = ((List<object>)table.Value).Cast<Dictionary<string, object>>().ToList();
			return tables;
		}

		static List<Dictionary<string, object>> Table(Dictionary<string, List<Dictionary<string, object>>> tables, string className)
		{
			if (!tables.ContainsKey(className)) tables[className] = new List<Dictionary<string, object>>();
			return tables[className];
		}
	}
}
