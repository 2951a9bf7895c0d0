/*
 * Connects the game to Facebook through the Facebook SDK and keeps one persistent handler alive
 * across scenes. Awake initializes the SDK. SetInit then either continues with an existing session
 * or shows a login message box whose button sends "LogIn" back to this object. After login, one
 * Graph request loads the user's name and friends, runs deep-link handling once, and starts
 * GameController's UserLoggedIn coroutine. App requests, found through the deep link or
 * /me/apprequests, are fetched by id, deleted, and handed to MenuHandler as room invites or coin
 * gifts and asks. Static fields hold profile data and a PlayerPrefs-backed high score for other
 * classes.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Parse;
using Facebook;

public class FbHandler : MonoBehaviour
{
    public static string username = string.Empty;
    public static Dictionary<string, string> profile;
    public static List<object> friendIds;
    public static List<object> lbGlobalScores;
    public static List<string> friendNames;
    public static Texture userTexture;
    public static Texture FriendTexture;
    private string imageShareMsg = string.Empty;
    public string ApiQuery = string.Empty;
    /// <summary>
    /// Allows a single retry of a failed Graph call; InitInfoCallback and MyPictureCallback both
    /// use this counter and reset it to 0 on success.
    /// </summary>
    private static int apiRetryCount = 0;
    public static float lastChallengeSentTime = 0.0f;

    /// <summary>
    /// Keeps OnLoggedIn from fetching the profile twice, since SetInit, LogIn, LoginCallback and
    /// CheckIfLoggedIn can all reach it; it is cleared when login must happen again.
    /// </summary>
    private bool fbLoginInitialized = false;
    public static FbHandler instance;
    private MessageBox msgLogin;
    private static bool bDeepLinkChecked = false;
    private static bool newUser = true;

    // PlayerPrefs  High score
    private static int localHighScore = -1;

    /// <summary>
    /// Reads PlayerPrefs lazily on first access, with -1 meaning not yet loaded. The setter only
    /// ever raises the value: with 120 stored, setting 90 keeps 120, though it still writes and
    /// saves.
    /// </summary>
    public static int LocalHighScore
    {
        get
        {
            if (-1 == localHighScore)
            {
                localHighScore = PlayerPrefs.GetInt("_LocalHighScore_", 0);
                Debug.Log("PlayerPrefs: loading high score");
            }

            return localHighScore;
        }
        set
        {
            // Reading the property rather than the field makes sure the stored score is loaded
            // before comparing.
            if (value > LocalHighScore)
                localHighScore = value;

            PlayerPrefs.SetInt("_LocalHighScore_", localHighScore);
            PlayerPrefs.Save();

            Debug.Log("PlayerPrefs: saved high score");
        }
    }

    public static FbScorePostStatus postStatus = FbScorePostStatus.PostDone;

    void Awake()
    {
        FbHandler[] fh = FindObjectsOfType(typeof(FbHandler)) as FbHandler[];
        // When a scene reload creates a second handler, the newcomer destroys itself so the
        // existing instance keeps its state.
        if (null != fh && 1 < fh.Length)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            FbInit();

            DontDestroyOnLoad(gameObject);
        }
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    // -- For Facebook

    /// <summary>
    /// Initialize Facebook thru lib's API
    /// </summary>
    public void FbInit()
    {
        // SetInit runs once the SDK is ready; the visibility callback does nothing.
        FB.Init(SetInit, OnHideUnity);
    }

    private void SetInit()
    {
        Debug.Log("SetInit");

        CallFBPublishInstall();

        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            fbLoginInitialized = false;
        
            // Closes any open login box so only one prompt is on screen.
            if (null != msgLogin)
            {
                msgLogin.Cancelled();
            }

             // The button sends "LogIn" to this gameObject, which calls LogIn below.
             msgLogin = MessageBox.ShowMessageBox(MessageBoxEvent.None, Language.Get("SIGNIN_F_TITLE"), Language.Get("SIGNIN_F_MSG"), Language.Get("SIGNIN_BUTTON"), gameObject, "LogIn", "LogIn");
             msgLogin.SetFbLoginButton();
        }
    }

    /// <summary>
    /// Static entry point for other classes; it does nothing when there is no active session.
    /// </summary>
    public static void CheckIfLoggedIn()
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log("Already logged in");
            FbHandler fh = FindObjectOfType(typeof(FbHandler)) as FbHandler;
            if (null != fh)
            {
                fh.OnLoggedIn();
            }
        }
    }

    private static void OnHideUnity(bool isGameShown)
    {
    }

    public void LogIn()
    {
        if (!FB.IsLoggedIn)
        {
            FB.Login("email,publish_actions,user_friends", LoginCallback);
        }
        else
        {
            OnLoggedIn();
        }
    }

    /// <summary>
    /// Always closes the prompt; on failure it shows it again so the user can retry.
    /// </summary>
    void LoginCallback(FBResult result)
    {
        Debug.Log("LoginCallback");

        if (null != msgLogin)
        {
            msgLogin.Cancelled();
        }

        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            msgLogin = MessageBox.ShowMessageBox(MessageBoxEvent.None, Language.Get("SIGNIN_F_TITLE"), Language.Get("SIGNIN_F_MSG"), Language.Get("SIGNIN_BUTTON"), gameObject, "LogIn", "LogIn");
            msgLogin.SetFbLoginButton();
        }
    }

    private void OnLoggedIn()
    {
        if (fbLoginInitialized)
            return;

        fbLoginInitialized = true;
        Debug.Log("Logged in. ID: " + FB.UserId);

        FbGetInitInfo();
    }

    void NotifCallback(FBResult result)
    {
        if (null != result.Error)
            Debug.Log("NotifCallback error: " + result.Error);
    }

    private static void FbGetInitInfo()
    {
        // One request returns both the profile and the friends list, so both deserializers below
        // parse the same response text.
        FB.API("/v2.0/me?fields=id,first_name,friends.fields(name,id)", Facebook.HttpMethod.GET, InitInfoCallback);
    }

    private static void InitInfoCallback(FBResult result)
    {
        Debug.Log("InitInfoCallback");
        if (null != result.Error)
        {
            // The first failure re-requests and sets the counter to 1. A second failure clears the
            // login flag and logs out, so a later login fetches again.
            if (1 > apiRetryCount)
            {
                FbGetInitInfo();
                ++apiRetryCount;
            }
            else
            {
                instance.fbLoginInitialized = false;
                FB.Logout();
            }
            return;
        }

        apiRetryCount = 0;

        profile = Util.DeserializeJSONProfile(result.Text);

        username = profile["first_name"];

        List<object> friendlist = Util.DeserializeJSONFriends(result.Text);

        Debug.Log("Name: " + username + ", # of friends: " + friendlist.Count);

        // The flag is static, so the deep link is checked only once per app run, even after
        // logging in again.
        if (!bDeepLinkChecked)
        {
            bDeepLinkChecked = true;
            instance.HandleDeepLink();
        }

        // If no GameController exists yet, it is not notified.
        if (null != GameController.instance)
        {
            GameController.instance.StartCoroutine(GameController.instance.UserLoggedIn());
        }
    }

    private static void MyPictureCallback(FBResult result)
    {
        Debug.Log("MyPictureCallback");
        if (null != result.Error)
        {
            Debug.Log("Error: " + result.Error);
            if (1 > apiRetryCount)
            {
                // Same one-retry rule as InitInfoCallback, requesting a 128x128 picture.
                FB.API(Util.GetPictureURL(FB.UserId, 128, 128), Facebook.HttpMethod.GET, MyPictureCallback);
                ++apiRetryCount;
            }
            else
            {
                instance.fbLoginInitialized = false;
                FB.Logout();
            }
            return;
        }

        apiRetryCount = 0;
        userTexture = result.Texture;
    }

    public static void FriendPictureCallback(FBResult result)
    {
        if (null != result.Error)
        {
            Debug.LogError(result.Error);
            return;
        }

        // Each call overwrites the single shared friend texture; callers must read it before the
        // next picture arrives.
        FriendTexture = result.Texture;
    }

    #region Publish Install

    void CallFBPublishInstall()
    {
        FB.ActivateApp();
    }

    void PublishComplete(FBResult result)
    {
        Debug.Log("publish response: " + result.Text);
    }

    #endregion

    #region Screenshot, Post to wall

    public void FbScreenshot(string msg)
    {
        // Stored because the coroutine reads the message only after the frame ends.
        imageShareMsg = msg;
        StartCoroutine(TakeScreenshot());
    }

    void CallFBAPI()
    {
        FB.API(ApiQuery, Facebook.HttpMethod.GET, Callback);
    }

    void Callback(FBResult result)
    {
        Debug.Log(result.Text);
    }

    IEnumerator TakeScreenshot()
    {
        // ReadPixels must wait until rendering has finished, or it captures an incomplete frame.
        yield return new WaitForEndOfFrame();

        var width = Screen.width;
        var height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        // Encode texture into PNG
        byte[] screenshot = tex.EncodeToPNG();
        // Only the PNG bytes are needed after encoding, so the texture is freed at once.
        Destroy(tex);

        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "LudoFriends.png");
        wwwForm.AddField("message", imageShareMsg + ": https://apps.facebook.com/ludo_friends/");
        // Uploads the screenshot as a photo with the message, then also opens a feed dialog with
        // the same text.
        FB.API("me/photos", Facebook.HttpMethod.POST, Callback, wwwForm);

        FB.Feed(string.Empty, "https://apps.facebook.com/ludo_friends", "Ludo Friends",
                  imageShareMsg,
                  imageShareMsg,
                  string.Empty,
                  string.Empty, string.Empty,
                  string.Empty,
                  string.Empty,
                  null,
                  Callback // callback
                  );
    }

    #endregion

    #region Request Facebook App

    /// <summary>
    /// Handles one fetched app request. It deletes the request so it won't be handled again, reads
    /// the sender from "from", and dispatches on the first comma-separated "key:value" item in
    /// "data". For example, "gift_coins:50" calls CoinGifted(50, senderId, senderName), while
    /// "room_name:abc" opens an invite to room abc.
    /// </summary>
    void RequestCallback(FBResult result)
    {
        if (null != result.Error)
        {
            GameController.instance.ShowDebugText("FB Request error: " + result.Error);
        }
        else
        {
            Dictionary<string, object> dict = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;

            object id = string.Empty;
            if (dict.TryGetValue("id", out id))
            {
                FB.API("/" + id, Facebook.HttpMethod.DELETE, Callback);
            }

            string friendName = string.Empty;
            string friendId = string.Empty;

            // If "from" is missing, the sender name and id stay empty strings.
            object from = new Dictionary<string, object>();
            if (dict.TryGetValue("from", out from))
            {
                friendName = (string)((Dictionary<string, object>)from)["name"];
                friendId = (string)((Dictionary<string, object>)from)["id"];
            }

            object data = string.Empty;
            if (dict.TryGetValue("data", out data))
            {
                string[] members = data.ToString().Split(',');
                if (0 < members.Length)
                {
                    string[] member = members[0].Split(':');

                    // Items that don't split into exactly two parts, such as values that contain
                    // ':', are ignored.
                    if (2 == member.Length)
                    {
                        if (member[0].Equals("room_name"))
                        {
                            string roomName = member[1];
                            if (null != GameController.instance)
                            {
                                GameController.instance.ShowDebugText("Invited Room: " + roomName);
                            }
                            MenuHandler.instance.InvitedToJoin(roomName, friendName);
                        }
                        else if (member[0].Equals("gift_coins"))
                        {
                            int coins = 0;
                            // A failed parse leaves coins at 0, so non-numeric or non-positive
                            // amounts are dropped.
                            Int32.TryParse(member[1], out coins);
                            if (0 < coins)
                            {
                                MenuHandler mh = FindObjectOfType(typeof(MenuHandler)) as MenuHandler;
                                if (null != mh)
                                {
                                    mh.CoinGifted(coins, friendId, friendName);
                                }
                            }
                        }
                        else if (member[0].Equals("ask_coins"))
                        {
                            int coins = 0;
                            Int32.TryParse(member[1], out coins);
                            if (0 < coins)
                            {
                                MenuHandler mh = FindObjectOfType(typeof(MenuHandler)) as MenuHandler;
                                if (null != mh)
                                {
                                    mh.CoinAskedFor(coins, friendId, friendName);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    // Handle invite links in ludofriends/apprequests/

    public void HandleDeepLink()
    {
        FB.GetDeepLink(DeepLinkCallback);
    }

    public void CheckAppRequests()
    {
        Debug.Log("CheckAppRequests()");

        // Errors and empty request lists are ignored without notice.
        FB.API("/me/apprequests", Facebook.HttpMethod.GET,
            delegate(FBResult result)
            {
                if (result.Error != null)
                {
                    return;
                }

                List<object> newRequests = Util.DeserializeRequests(result.Text);
                if (null == newRequests || 0 == newRequests.Count)
                {
                    return;
                }

                foreach (object d in newRequests)
                {
                    string from_id = (string)((Dictionary<string, object>)d)["id"];
                    Debug.Log("Pending request: " + from_id);

                    // Request ids may arrive joined to a user id with "_" or an encoded comma;
                    // only the part before the first separator is fetched. For example,
                    // "123%2C456" becomes "123_456", which fetches "/123".
                    from_id = from_id.Replace("%2C", "_").Replace("%2c", "_");
                    string[] ids = from_id.Split('_');
                    FB.API("/" + ids[0], Facebook.HttpMethod.GET, RequestCallback);
                }
        }, null);
    }

    // Simulated request
    public void SimulateRequest()
    {
        FB.API("/333987233452208", Facebook.HttpMethod.GET, RequestCallback);
    }

    /// <summary>
    /// Parses the deep-link URL query into key-value pairs and fetches each request id listed under
    /// request_ids. For example, "?request_ids=11,22" fetches /11 and /22. Any parsing exception,
    /// including a duplicate query key or a missing "=", is swallowed, so nothing is fetched.
    /// </summary>
    private void DeepLinkCallback(FBResult response)
    {
        if (null != response.Text)
        {
            try
            {
                int index = new System.Uri(response.Text).Query.IndexOf("request_ids");

                if (-1 != index)
                {
                    string[] ids = new System.Uri(response.Text).Query.Replace("?", string.Empty).Split('&').Select(q => q.Split('=')).ToDictionary(k => k[0], v => v[1])["request_ids"].Split(',');
                    for (int i = 0; i < ids.Length; ++i)
                    {
                        ids[i] = ids[i].Replace("%2C", "_").Replace("%2c", "_");
                        string[] subIds = ids[i].Split('_');
                        FB.API("/" + subIds[0], Facebook.HttpMethod.GET, RequestCallback);
                    }
                }
            }
            catch
            {
            }
        }
    }

    #endregion
}
