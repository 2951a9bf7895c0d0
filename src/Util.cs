/*
 * Parses Facebook Graph JSON replies with MiniJSON into plain collections, and builds picture
 * request paths.
 */
using System.Collections.Generic;
using Facebook.MiniJSON;

public static class Util
{
	public static Dictionary<string, string> DeserializeJSONProfile(string response)
	{
		Dictionary<string, object> responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		Dictionary<string, string> profile = new Dictionary<string, string>();
		// Only string values are kept; numbers, lists and nested objects are dropped. A reply that
		// is not a JSON object gives null here and this loop throws.
		foreach (KeyValuePair<string, object> field in responseObject)
		{
			if (field.Value is string)
				profile[field.Key] = (string)field.Value;
		}
		return profile;
	}

	public static List<object> DeserializeJSONFriends(string response)
	{
		Dictionary<string, object> responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		object friendsH;
		List<object> friends = new List<object>();
		// Returns friends.data when friends exists, else an empty list. A friends object without
		// data throws KeyNotFoundException.
		if (responseObject.TryGetValue("friends", out friendsH))
		{
			friends = (List<object>)(((Dictionary<string, object>)friendsH)["data"]);
		}
		return friends;
	}

	public static List<object> DeserializeRequests(string response)
	{
		Dictionary<string, object> responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		object requestsH;
		// Returns the top-level data array, or an empty list without one.
		if (responseObject.TryGetValue("data", out requestsH))
		{
			return (List<object>)requestsH;
		}
		return new List<object>();
	}

	public static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
	{
		string url = string.Format("/{0}/picture", facebookID);
		string query = width != null ? "&width=" + width.ToString() : "";
		query += height != null ? "&height=" + height.ToString() : "";
		query += type != null ? "&type=" + type : "";
		// Substring(1) drops the first &: id 123, width 50, type "square" →
		// /123/picture?width=50&type=square. With no parameters it stays /123/picture.
		if (query != "") url += "?" + query.Substring(1);
		return url;
	}
}
