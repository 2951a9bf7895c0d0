// Stand-in for the Facebook Unity SDK's FB class and delegates (sign-in and Graph API are outside services, not rebuilt): one local user; requests between local users kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

public static class FB
{
	public static string LocalUserId = Environment.GetEnvironmentVariable("LUDO_FB_ID") ?? "100000000000001";
	public static string LocalUserName = Environment.GetEnvironmentVariable("LUDO_FB_NAME") ?? "Player";
	public static string DeepLink;
	public static readonly List<string> Posts = new List<string>();

	class Request { public string Id, FromId, FromName, ToId, Message, Data; }
	static readonly List<Request> requests = new List<Request>();
	static readonly Dictionary<string, string> names = new Dictionary<string, string>();
	static long lastRequestId = 1000000000000000;

	public static bool IsInitialized { get; private set; }
	public static string UserId { get; private set; } = "";
	public static bool IsLoggedIn { get { return UserId != ""; } }

	public static void Reset()
	{
		IsInitialized = false;
		UserId = "";
		DeepLink = null;
		Posts.Clear();
		requests.Clear();
		names.Clear();
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		IsInitialized = true;
		onInitComplete();
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		UserId = LocalUserId;
		names[UserId] = LocalUserName;
		if (callback != null) callback(Result(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId } }));
	}

	public static void Logout()
	{
		UserId = "";
	}

	public static void ActivateApp()
	{
	}

	public static void GetDeepLink(FacebookDelegate callback)
	{
		callback(new FBResult(DeepLink));
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
		string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
		Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		Posts.Add(linkCaption);
		if (callback != null) callback(Result(new Dictionary<string, object> { { "id", UserId + "_" + Posts.Count } }));
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		FBResult result;
		if (!IsLoggedIn) result = new FBResult(null, "Not logged in");
		else {
			if (to == null || to.Length == 0) to = Friends().ToArray();
			if (to.Length == 0) result = Result(new Dictionary<string, object> { { "cancelled", true } });
			else {
				string id = (++lastRequestId).ToString();
				foreach (string toId in to) AddRequest(id, UserId, names[UserId], toId, message, data);
				result = Result(new Dictionary<string, object> { { "request", id }, { "to", to.Cast<object>().ToList() } });
			}
		}
		if (callback != null) callback(result);
	}

	// Test hook: a request from another (local) user to toId; returns its request id.
	public static string AddRequest(string fromId, string fromName, string toId, string message, string data)
	{
		return AddRequest((++lastRequestId).ToString(), fromId, fromName, toId, message, data);
	}

	static string AddRequest(string id, string fromId, string fromName, string toId, string message, string data)
	{
		names[fromId] = fromName;
		requests.Add(new Request { Id = id, FromId = fromId, FromName = fromName, ToId = toId, Message = message, Data = data });
		return id;
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		FBResult result = IsLoggedIn ? Answer(query.Split('?')[0].Replace("/v2.0/", "/").Trim('/').Split('/'), method) : new FBResult(null, "An active access token must be used");
		if (callback != null) callback(result ?? new FBResult(null, "Unknown path"));
	}

	static FBResult Answer(string[] path, HttpMethod method)
	{
		if (path.Length == 2 && path[1] == "picture" && method == HttpMethod.GET)
			return new FBResult(null) { Texture = new Texture2D(128, 128) };
		if (path.Length == 2 && path[0] == "me" && path[1] == "apprequests" && method == HttpMethod.GET)
			return Result(new Dictionary<string, object> { { "data", requests.Where(r => r.ToId == UserId).Select(RequestJson).Cast<object>().ToList() } });
		if (path.Length != 1) return null;
		if (path[0] == "me" && method == HttpMethod.GET) {
			List<object> friends = Friends().Select(id => (object)(names.ContainsKey(id)
				? new Dictionary<string, object> { { "id", id }, { "name", names[id] } } : new Dictionary<string, object> { { "id", id } })).ToList();
			return Result(new Dictionary<string, object> { { "id", UserId }, { "first_name", names[UserId] }, { "friends", new Dictionary<string, object> { { "data", friends } } } });
		}
		string[] ids = path[0].Split('_');
		Request request = requests.Find(r => r.Id == ids[0] && r.ToId == (ids.Length > 1 ? ids[1] : UserId));
		if (request != null && method == HttpMethod.DELETE) {
			requests.Remove(request);
			return new FBResult("true");
		}
		if (request != null && method == HttpMethod.GET) return Result(RequestJson(request));
		if (names.ContainsKey(path[0]) && method == HttpMethod.GET)
			return Result(new Dictionary<string, object> { { "id", path[0] }, { "first_name", names[path[0]] } });
		return null;
	}

	static IEnumerable<string> Friends()
	{
		return requests.SelectMany(r => new[] { r.FromId, r.ToId }).Where(id => id != UserId).Distinct();
	}

	static Dictionary<string, object> RequestJson(Request r)
	{
		return new Dictionary<string, object> {
			{ "id", r.Id + "_" + r.ToId },
			{ "from", new Dictionary<string, object> { { "name", r.FromName }, { "id", r.FromId } } },
			{ "message", r.Message },
			{ "data", r.Data }
		};
	}

	static FBResult Result(object json)
	{
		return new FBResult(Json.Serialize(json));
	}
}
