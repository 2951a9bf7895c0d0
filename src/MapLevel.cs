/*
 * Controls one selectable region on the map and shows that region's top scorer. It waits until
 * Facebook is initialized and logged in and the profile data is loaded. It then queries Parse for
 * the region's ten best leaderboard rows and shows the top scorer's first name and picture through
 * two Graph requests. A static flag makes all instances take turns running this query. Clicking
 * opens the leaderboard through MenuHandler unless the region is locked or has no scores.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;

public enum RegionCode {
	WestAreaFirst,
	StationHouseOfficer,
	ChesaBunky,
}

public class MapLevel : MonoBehaviour {
	/// <summary>
	/// Shared by all instances, so their leaderboard queries run one after another.
	/// </summary>
	private static bool fbOpInProgress = false;

	public RegionCode code;
	public tk2dSprite spriteLock;
	public tk2dTextMesh textName;
	public tk2dSprite spritePhoto;

	private bool isLocked = true;

	private MenuHandler menuHandler;

	[HideInInspector]
	public List<string> listHighScorerFbIds = new List<string>();
	[HideInInspector]
	public List<int> 	listHighScores = new List<int>();

	// Use this for initialization
	void Awake () {
		menuHandler = MonoBehaviour.FindObjectOfType (typeof (MenuHandler)) as MenuHandler;
		spritePhoto.gameObject.SetActive (listHighScorerFbIds.Count > 0);
	}

	void Start() {
		StartCoroutine (FindHighestScorer ());
	}

	private IEnumerator FindHighestScorer() {
		while (!FB.IsInitialized) {
			yield return null;
		}
		while (!FB.IsLoggedIn) {
			yield return null;
		}
		while (fbOpInProgress) {
			yield return null;
		}

		while (!MenuHandler.myProfile.DataLoaded()) {
			yield return new WaitForSeconds (0.1f);
		}

		fbOpInProgress = true;
		bool opCompleted = false;

		// Cleared first, so a cancelled or failed query leaves both lists empty and the photo
		// request is skipped.
		listHighScorerFbIds.Clear ();
		listHighScores.Clear ();
		var query = ParseObject.GetQuery ("Leaderboard")
			.WhereEqualTo ("RegionCode", code.ToString ())
			.OrderByDescending ("Score")
				.Limit (10);
		// The callback only fills the lists and sets opCompleted. The coroutine polls that flag
		// each frame and then continues on Unity's side.
		query.FindAsync ().ContinueWith(t => {
			if (t.IsCanceled) {
				Debug.Log ("******* Cancelled reading HighestScorer for " + code.ToString ());
			}
			else if (t.IsFaulted) {
				Debug.Log ("******* Error reading HighestScorer for " + code.ToString ());
			} else {
				IEnumerable<ParseObject> results = t.Result;
				foreach (var obj in results) {
					string curFbId = obj.Get <string> ("FbID");
					int curScore = obj.Get <int> ("Score");
					listHighScorerFbIds.Add (curFbId);
					listHighScores.Add (curScore);
				}
			}
			// Set on every outcome, so the wait below always ends and the static flag is released.
			opCompleted = true;
		});

		while (!opCompleted) {
			yield return null;
		}

		if (listHighScorerFbIds.Count > 0) {
			SetHighestScorer (listHighScorerFbIds [0]);
		}
			fbOpInProgress = false;
	}

	// Update is called once per frame
	void Update () {
	
	}

	void Clicked() {
		if (!FB.IsLoggedIn) {
			return;
		}
		if (isLocked) {
			MessageBox.ShowMessageBox (MessageBoxEvent.None, Language.Get ("LOCKED_TITLE"), Language.Get ("LOCKED_MSG"), Language.Get("OKAY"), null, string.Empty, string.Empty, null);
			return;
		}

		if (listHighScorerFbIds.Count == 0) {
			return;
		}
		if (null != menuHandler) {
			menuHandler.ShowLeaderboard (code, this);
		}
	}

	/// <summary>
	/// Shows the "you" label when the top scorer is the logged-in user, and otherwise the first
	/// name from the Graph response.
	/// </summary>
	private void UserNameUpdated (FBResult result) {
		if (result.Error != null) {
			FbDebug.Error (result.Error);
			return;
		}
		if (null == textName) {
			return;
		}
		var responseObject = Util.DeserializeJSONProfile(result.Text);
		string firstName = responseObject ["first_name"];
		string fbUserId = listHighScorerFbIds.Count > 0 ? listHighScorerFbIds [0] : string.Empty;
		if (FB.IsLoggedIn && fbUserId.Equals (FB.UserId)) {
			if (Language.CurrentLanguage () == LanguageCode.BN) {
			}
			GameUtil.Tk2dLocalizedText (textName, textName.GetComponentInChildren<TextMesh> (), Language.Get ("YOU_LABEL"), LanguageCode.BN);
		} else {
			GameUtil.Tk2dLocalizedText (textName, textName.GetComponentInChildren<TextMesh> (), firstName, LanguageCode.EN);
		}
	}

	/* Facebook stuff */
	private void MyPictureCallback(FBResult result)
	{
		if (result.Error != null)
		{
			FbDebug.Error("Error: " + result.Error);
			return;
		}
		if (null == spritePhoto) {
			return;
		}
		Transform[] allChildren = spritePhoto.GetComponentsInChildren(typeof(Transform)) as Transform[];
		
		if(allChildren != null)
		{
			// Stopping above index 0 keeps the photo sprite itself and removes images added by
			// earlier callbacks.
			for(int i=allChildren.Length-1; i > 0 ; i--)       // [0] is the photo sprite itself
			{
				Destroy(allChildren[i].gameObject);
			}
		}

		Vector3 spriteSize = spritePhoto.GetBounds ().size;
		GameUtil.UserImageUpdated(result.Texture, spritePhoto.gameObject, new Vector2(spriteSize.x, spriteSize.y));
	}

	public void UpdateLockStatus(bool locked) {
		isLocked = locked;
		spriteLock.gameObject.SetActive (isLocked);
	}

	/* Static methods */

	public static void UpdateLevels(List<int> regionalScores) {
		MapLevel[] mapLevels = (MapLevel[])MonoBehaviour.FindObjectsOfType (typeof (MapLevel));
		foreach (MapLevel curLevel in mapLevels) {
			// Compares the count with the enum's ordinal (0, 1, 2). Two scores unlock all three
			// regions, since 2 >= 2, and an empty list unlocks only the first. Nothing is locked
			// again here.
			if (regionalScores.Count >= (int)curLevel.code) {
				curLevel.UpdateLockStatus (false);
			}
		}
	}

	public void SetHighestScorer(string FbUserId) {
		// An empty id skips both requests. Otherwise the name and picture requests have separate
		// callbacks and can finish in either order.
		if (FbUserId.Length > 0) {
			spritePhoto.gameObject.SetActive (true);
			FB.API ("/v2.0/" + FbUserId + "?fields=first_name", Facebook.HttpMethod.GET, UserNameUpdated);
			FB.API (Util.GetPictureURL (FbUserId, 128, 128), Facebook.HttpMethod.GET, MyPictureCallback);
		}
	}
}
