// Stand-in for the Facebook Unity SDK's FB class and delegates (sign-in and Graph API are outside services, not rebuilt): one local
// user; the users who signed in (each other's friends) and the app requests between them kept in facebook.json in the servers' folder.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Facebook.MiniJSON;
using StandIn;
using UnityEngine;

internal class FbServer
{
	internal class Request { public string Id, FromId, FromName, ToId, Message, Data; }
	public Dictionary<string, string> Users = new Dictionary<string, string>();
	public List<Request> Requests = new List<Request>();
	public long LastRequestId = 1000000000000000;

	internal static R Do<R>(Func<FbServer, R> op)
	{
		return ServerFolder.Use<FbServer, R>("facebook.json", op);
	}
}

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

public static class FB
{
	public static string LocalUserId = Environment.GetEnvironmentVariable("LUDO_FB_ID") ?? "100000000000001";
	public static string LocalUserName = Environment.GetEnvironmentVariable("LUDO_FB_NAME") ?? "Player";
	public static string DeepLink;
	public static readonly List<string> Posts = new List<string>();

	public static bool IsInitialized { get; private set; }
	public static string UserId { get; private set; } = "";
	public static bool IsLoggedIn { get { return UserId != ""; } }

	public static void Reset()
	{
		IsInitialized = false;
		UserId = "";
		DeepLink = null;
		Posts.Clear();
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		// This stub calls onInitComplete at once and ignores onHideUnity, which the SDK calls when
		// it hides or shows the game for its dialogs.
		IsInitialized = true;
		onInitComplete();
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		// This stub signs in the local user with no dialog and ignores scope, where the SDK asks
		// the user to grant the requested permissions.
		UserId = LocalUserId;
		FbServer.Do(s => s.Users[LocalUserId] = LocalUserName);
		if (callback != null) callback(Result(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId } }));
	}

	public static void Logout()
	{
		UserId = "";
	}

	/// <summary>
	/// Does nothing in this stub; the SDK logs an app activation event.
	/// </summary>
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
		// This stub only records linkCaption in Posts, where the SDK opens a feed dialog with all
		// the given fields.
		FBResult result = Post(linkCaption);
		if (callback != null) callback(result);
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		FBResult result;
		if (!IsLoggedIn) result = new FBResult(null, "Not logged in");
		else {
			result = FbServer.Do(s => {
				// With no recipients, this stub sends to every other signed-in user without a
				// dialog and ignores filters, excludeIds, maxRecipients and title. The SDK lets
				// the user pick friends in a dialog.
				if (to == null || to.Length == 0) to = Friends(s).ToArray();
				if (to.Length == 0) return Result(new Dictionary<string, object> { { "cancelled", true } });
				string id = (++s.LastRequestId).ToString();
				foreach (string toId in to) AddRequest(s, id, UserId, s.Users[UserId], toId, message, data);
				return Result(new Dictionary<string, object> { { "request", id }, { "to", to.Cast<object>().ToList() } });
			});
		}
		if (callback != null) callback(result);
	}

	// Test hook: a request from another (local) user to toId; returns its request id.
	public static string AddRequest(string fromId, string fromName, string toId, string message, string data)
	{
		return FbServer.Do(s => AddRequest(s, (++s.LastRequestId).ToString(), fromId, fromName, toId, message, data));
	}

	static string AddRequest(FbServer s, string id, string fromId, string fromName, string toId, string message, string data)
	{
		s.Users[fromId] = fromName;
		s.Requests.Add(new FbServer.Request { Id = id, FromId = fromId, FromName = fromName, ToId = toId, Message = message, Data = data });
		return id;
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, WWWForm formData = null)
	{
		FBResult result = IsLoggedIn ? FbServer.Do(s => Answer(s, query.Split('?')[0].Replace("/v2.0/", "/").Trim('/').Split('/'), method, formData)) : new FBResult(null, "An active access token must be used");
		if (callback != null) callback(result ?? new FBResult(null, "Unknown path"));
	}

	static FBResult Answer(FbServer s, string[] path, HttpMethod method, WWWForm formData)
	{
		if (path.Length == 2 && path[0] == "me" && path[1] == "photos" && method == HttpMethod.POST && formData != null) {
			return Post(WWWForm.Field(System.Text.Encoding.UTF8.GetString(formData.data), "message"));	// a photo posted to the user's album is recorded with its message, as a feed post is
		}
		if (path.Length == 2 && path[1] == "picture" && method == HttpMethod.GET)
			return new FBResult(null) { Texture = new Texture2D(128, 128) };
		if (path.Length == 2 && path[0] == "me" && path[1] == "apprequests" && method == HttpMethod.GET)
			return Result(new Dictionary<string, object> { { "data", s.Requests.Where(r => r.ToId == UserId).Select(RequestJson).Cast<object>().ToList() } });
		if (path.Length != 1) return null;
		if (path[0] == "me" && method == HttpMethod.GET) {
			List<object> friends = Friends(s).Select(id => (object)new Dictionary<string, object> { { "id", id }, { "name", s.Users[id] } }).ToList();
			return Result(new Dictionary<string, object> { { "id", UserId }, { "first_name", s.Users[UserId] }, { "friends", new Dictionary<string, object> { { "data", friends } } } });
		}
		string[] ids = path[0].Split('_');
		FbServer.Request request = s.Requests.Find(r => r.Id == ids[0] && r.ToId == (ids.Length > 1 ? ids[1] : UserId));
		if (request != null && method == HttpMethod.DELETE) {
			s.Requests.Remove(request);
			return new FBResult("true");
		}
		if (request != null && method == HttpMethod.GET) return Result(RequestJson(request));
		if (s.Users.ContainsKey(path[0]) && method == HttpMethod.GET)
			return Result(new Dictionary<string, object> { { "id", path[0] }, { "first_name", s.Users[path[0]] } });
		return null;
	}

	static IEnumerable<string> Friends(FbServer s)
	{
		return s.Users.Keys.Where(id => id != UserId);
	}

	static Dictionary<string, object> RequestJson(FbServer.Request r)
	{
		return new Dictionary<string, object> {
			{ "id", r.Id + "_" + r.ToId },
			{ "from", new Dictionary<string, object> { { "name", r.FromName }, { "id", r.FromId } } },
			{ "message", r.Message },
			{ "data", r.Data }
		};
	}

	static FBResult Post(string message)
	{
		Posts.Add(message);
		return Result(new Dictionary<string, object> { { "id", UserId + "_" + Posts.Count } });
	}

	static FBResult Result(object json)
	{
		return new FBResult(Json.Serialize(json));
	}
}
