/*
 * Drives the user flows of both the menu and the game scene: follow-up after Facebook sign-in, the
 * Parse profile and regional leaderboard, coin credit, Facebook requests and the bKash payment
 * prompts. Update works as a small state machine. Once Facebook is logged in, it loads the profile
 * in a coroutine and saves it whenever DataStatus is NotUpdated. Once per scene, after any
 * language choice, it loads the regional scores and checks app requests. Static fields carry state
 * across scene loads, and every load goes through scene 0 with MenuLoader.levelToLoad naming the
 * target. Message boxes receive this object and a method name as their accept action, so renaming
 * those methods means changing the strings too.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Parse;

public class MenuHandler : MonoBehaviour
{
	public static MenuHandler instance;
	/// <summary>
	/// Static, so the profile and its counts survive scene loads, while instance fields reset with
	/// each scene.
	/// </summary>
	public static UserProfile myProfile = new UserProfile();
	/// <summary>
	/// Starts as Updated so nothing is saved before a profile exists; LoadProfile sets NotUpdated
	/// to trigger the first save.
	/// </summary>
	public static UserDataUpdateStatus DataStatus = UserDataUpdateStatus.Updated;
	public static RegionCode regionSelected = RegionCode.WestAreaFirst;
	public static bool isCelebrationPending = false;
	public static string strCelebrationMsg = string.Empty;
	/// <summary>
	/// Recomputed in each Awake; while it is true, Update holds back the one-time sign-in steps.
	/// </summary>
	public static bool bLanguageSelectPending = true;
	public static string strUserMobNum = string.Empty;
	/// <summary>
	/// The coins given to a user who has no profile row yet.
	/// </summary>
	public static int startingCoins = 500;

	// Scene fields: each is null in the scene that lacks it.
	public MessageBox msgInviteFriendPrompt;	// game: "invite a friend?" while alone in the room (accept -> InviteFriends)
	public GameObject goLanguageBox;			// menu: the first-run language box (GameLanguageSelector)
	public GameObject goLeaderboard;			// menu: leaderboard panel (close button -> HideLeaderboard)
	public ScreenScroller lbScroller;			// menu: the scrolling list inside goLeaderboard
	public GameObject goMobileNumBox;			// menu: the bKash mobile number box (OK button -> MobileNumGiven)
	public tk2dUITextInput inputMobileNum;		// menu: its text input
	public tk2dTextMesh textCoinGain;			// both: "+N" shown when coins are added

	MessageBox msgPrompt;
	MessageBox msgWait;
	bool profileLoading = false;
	bool signedInDone = false;
	Dictionary<MessageBox, string[]> requestBoxes = new Dictionary<MessageBox, string[]>();	// each request's box and its data
	List<GameObject> lbRows = new List<GameObject>();

	void Awake()
	{
		instance = this;

		// A saved language is stored as the enum's number and applied at once. The box is shown
		// only in the scene that has it, and only before any language has been saved.
		string savedLanguage = MatchConfig.PlayerPrefLoad("_Language_");
		if (0 < savedLanguage.Length) {
			Language.SwitchLanguage((LanguageCode)int.Parse(savedLanguage));
		}
		bLanguageSelectPending = 0 == savedLanguage.Length && null != goLanguageBox;
		if (null != goLanguageBox) {
			goLanguageBox.SetActive(bLanguageSelectPending);
		}
	}

	void Update()
	{
		if (!FB.IsLoggedIn) {
			return;
		}
		if (!myProfile.DataLoaded()) {
			if (!profileLoading) {
				// profileLoading stops Update, which runs every frame, from starting a second
				// query while one is pending. After a failed query the flag resets and the profile
				// is still unloaded, so the next frame retries.
				StartCoroutine(LoadProfile());
			}
			return;
		}
		if (DataStatus == UserDataUpdateStatus.NotUpdated) {
			// Any change that sets NotUpdated is saved from here. Only one save runs at a time,
			// because SaveProfile moves the status to Updating.
			SaveProfile();
		}
		// signedInDone belongs to this instance, so these steps run once per scene load. The
		// pending screenshot is taken only outside the game scene.
		if (!signedInDone && !bLanguageSelectPending) {
			signedInDone = true;
			StartCoroutine(LoadRegionalScores());
			if (null != FbHandler.instance) {
				FbHandler.instance.CheckAppRequests();
				if (isCelebrationPending && null == GameController.instance) {
					isCelebrationPending = false;
					FbHandler.instance.FbScreenshot(strCelebrationMsg);
				}
			}
		}
	}

	/* Profile */

	IEnumerator LoadProfile()
	{
		profileLoading = true;
		var task = ParseObject.GetQuery("GamerInfo").WhereEqualTo(UserProfileFields.FbID.ToString(), FB.UserId).FindAsync();
		while (!task.IsCompleted) {
			yield return null;
		}
		profileLoading = false;
		if (task.IsFaulted || task.IsCanceled) {
			yield break;
		}
		ParseObject row = null;
		// Only the first matching row is used; when there is none, Load creates a new one.
		foreach (ParseObject item in task.Result) {
			row = item;
			break;
		}
		myProfile.Load(row, FB.UserId, startingCoins);
		strUserMobNum = myProfile.MobNum;
		// before the load CoinStore's credit holds only the coins won or spent since the start
		CoinStore.LoadProfileCoins();
		// Marks the merged profile for saving on the next Update.
		DataStatus = UserDataUpdateStatus.NotUpdated;
	}

	void SaveProfile()
	{
		DataStatus = UserDataUpdateStatus.Updating;
		// The save takes the current credit and clears coinUpdatePending. Credit changes after
		// this point need a new NotUpdated to be saved.
		myProfile.Coins = CoinStore.CoinCredit;
		CoinStore.coinUpdatePending = 0;
		// A failed or cancelled save puts the status back to NotUpdated, so Update retries it on a
		// later frame.
		myProfile.Save().ContinueWith(t => {
			// only if no change came meanwhile (the save may end on another thread)
			Interlocked.CompareExchange(ref DataStatus, t.IsFaulted || t.IsCanceled ? UserDataUpdateStatus.NotUpdated : UserDataUpdateStatus.Updated, UserDataUpdateStatus.Updating);
		}, TaskContinuationOptions.ExecuteSynchronously);
	}

	/* Regions and leaderboards */

	public static void UpdateScore(RegionCode region, int score)
	{
		// The user id is read now, before the query; the continuation runs only after the query
		// completes.
		string fbId = FB.UserId;
		ParseObject.GetQuery("Leaderboard").WhereEqualTo("RegionCode", region.ToString()).WhereEqualTo("FbID", fbId).FindAsync().ContinueWith(t => {
			if (t.IsFaulted || t.IsCanceled) {
				Debug.LogError("Score not saved: " + (t.IsFaulted ? t.Exception.InnerException.Message : "cancelled"));
				return;
			}
			ParseObject row = null;
			// If several rows match, the last one is kept.
			foreach (ParseObject item in t.Result) {
				row = item;
			}
			if (null == row) {
				row = new ParseObject("Leaderboard");
				row["RegionCode"] = region.ToString();
				row["FbID"] = fbId;
			} else if (score <= row.Get<int>("Score")) {
				return;
			}
			row["Score"] = score;
			row.SaveAsync();
		}, TaskContinuationOptions.ExecuteSynchronously);
	}

	IEnumerator LoadRegionalScores()
	{
		// Collects the user's scores for every region, in the order Parse returns them, and passes
		// the list (empty on failure) to MapLevel.UpdateLevels.
		var task = ParseObject.GetQuery("Leaderboard").WhereEqualTo("FbID", FB.UserId).FindAsync();
		while (!task.IsCompleted) {
			yield return null;
		}
		List<int> scores = new List<int>();
		if (!task.IsFaulted && !task.IsCanceled) {
			foreach (ParseObject item in task.Result) {
				scores.Add(item.Get<int>("Score"));
			}
		}
		MapLevel.UpdateLevels(scores);
	}

	public void RegionSelected(RegionCode region)
	{
		foreach (MapLevel level in FindObjectsOfType(typeof(MapLevel)) as MapLevel[]) {
			// A region whose map level still shows its lock sprite cannot be played.
			if (level.code == region && level.spriteLock.gameObject.activeSelf) {
				Box(MessageBoxEvent.None, "LOCKED_TITLE", Language.Get("LOCKED_MSG"), "OKAY", string.Empty);
				return;
			}
		}
		// The coins needed to play are checked here but not taken.
		if (CoinStore.CoinCredit < GameController.coinToPlayGame) {
			NotEnoughCoins(GameController.coinToPlayGame);
			return;
		}
		regionSelected = region;
		// Scene 0 loads first and then goes on to the scene in levelToLoad. InviteAccepted also
		// uses 2 to start a game.
		MenuLoader.levelToLoad = 2;
		Application.LoadLevel(0);
	}

	public void LoadMainMenu()
	{
		MenuLoader.levelToLoad = 1;
		Application.LoadLevel(0);
	}

	public void ShowLeaderboard(RegionCode region, MapLevel mapLevel)
	{
		if (null == goLeaderboard) {
			return;
		}
		// Rows from an earlier opening are removed from the scroller and destroyed before new ones
		// are built.
		foreach (GameObject oldRow in lbRows) {
			lbScroller.ClearItem(oldRow.transform);
			Destroy(oldRow);
		}
		lbRows.Clear();
		goLeaderboard.SetActive(true);

		for (int i = 0; i < mapLevel.listHighScorerFbIds.Count; i++) {
			// Rows are stacked 0.6 units apart from y=1.5. Each row's text stays empty until
			// Facebook answers.
			tk2dTextMesh row = Builder.Text("LbRow" + (i + 1), lbScroller.transform, string.Empty, 0, 1.5f - i * 0.6f);
			lbRows.Add(row.gameObject);
			lbScroller.AddScrollingItem(row.transform);
			string prefix = (i + 1) + ". ";
			string suffix = "  " + mapLevel.listHighScores[i].ToString("N0");
			FB.API("/v2.0/" + mapLevel.listHighScorerFbIds[i] + "?fields=first_name", Facebook.HttpMethod.GET, delegate(FBResult result) {
				// tk2dTextMesh is a Unity object, so this check also fails for a row destroyed by
				// a later ShowLeaderboard. A failed name lookup shows "?".
				if (null != row) {
					SetText(row, prefix + (null == result.Error ? Util.DeserializeJSONProfile(result.Text)["first_name"] : "?") + suffix);
				}
			});
		}
		// Sets the scroll limit. With 8 rows, 8*0.6-3.0=1.8, so minY is -1.8; with 5 rows or fewer
		// it is 0.
		lbScroller.minY = -Mathf.Max(0, lbRows.Count * 0.6f - 3.0f);
	}

	void HideLeaderboard()
	{
		goLeaderboard.SetActive(false);
	}

	/* Coins */

	public static int GetCoinAmount(string productIdName, bool international)
	{
		// Enum.Parse throws on a name that is not a ProductId. CoinFree gives the amount asked of
		// friends instead of a pack amount.
		ProductId id = (ProductId)Enum.Parse(typeof(ProductId), productIdName);
		if (ProductId.CoinFree == id) {
			return GameController.coinToAskFor;
		}
		// The enum value indexes the pack arrays; for example, CoinPack2 reads index 3.
		return international ? CoinStore.coinPackAmountINT[(int)id] : CoinStore.coinPackAmountBDT[(int)id];
	}

	public static string GetCoinPrice(string productIdName, bool international, bool withCurrency)
	{
		int id = (int)Enum.Parse(typeof(ProductId), productIdName);
		bool bangla = Language.CurrentLanguage() == LanguageCode.BN;
		// International prices are stored as strings, while BDT prices are converted from their
		// stored values.
		string price = international ? CoinStore.coinPackPricesINT[id] : CoinStore.coinPackPricesBDT[id].ToString();
		if (withCurrency) {
			price = international ? "$" + price : price + (bangla ? " টাকা" : " Tk");
		}
		return bangla ? BanglaANSI.ASCIItoUnicodeDigits(price) : price;
	}

	public void AddCoin(int amount, string text, float delay)
	{
		// The credit is added at once. Only the "+N" display waits for the delay, and only in a
		// scene that has textCoinGain.
		CoinStore.CoinCredit += amount;
		if (null != textCoinGain) {
			StartCoroutine(ShowCoinGain(text, delay));
		}
	}

	IEnumerator ShowCoinGain(string text, float delay)
	{
		yield return new WaitForSeconds(delay);
		textCoinGain.gameObject.SetActive(true);
		LocalTextSetter.ShowLocalizedText(textCoinGain, Language.CurrentLanguage() == LanguageCode.BN ? BanglaANSI.ASCIItoUnicodeDigits(text) : text);
		yield return new WaitForSeconds(1.5f);
		textCoinGain.gameObject.SetActive(false);
	}

	void NotEnoughCoins(int needed)
	{
		// The box's button opens the coin store through ShowCoinStore.
		msgPrompt = Box(MessageBoxEvent.Failed, "COINS_TITLE", Fmt("NO_COINS_MSG", needed), "BUY_COINS_BUTTON", "ShowCoinStore");
	}

	public void ShowCoinStore()
	{
		ClosePrompt();
		Instantiate(Resources.Load("CoinStore"));
		Instantiate(Resources.Load("PayOpt"));
	}

	public void ShowAdPrompt()
	{
		msgPrompt = Box(MessageBoxEvent.None, "COINS_TITLE", Fmt("AD_MSG", GameController.adCoinGain), "YES_BUTTON", "AdAccepted");
	}

	void AdAccepted()
	{
		ClosePrompt();
		// Coins are added only when the callback reports that the ad was watched.
		Ads.AdService.Show(delegate(bool watched) {
			if (watched) {
				AddCoin(GameController.adCoinGain, "+" + GameController.adCoinGain, 0.5f);
			}
		});
	}

	/* Facebook requests */

	public void AskFriends()
	{
		// The request's data carries the asked amount as "ask_coins:N".
		FB.AppRequest(Language.Get("ASK_COINS_REQ_MSG"), null, data: "ask_coins:" + GameController.coinToAskFor);
	}

	public void InviteFriends()
	{
		// An open invite prompt is closed first, whether or not a request is then sent.
		if (null != msgInviteFriendPrompt && msgInviteFriendPrompt.gameObject.activeSelf) {
			msgInviteFriendPrompt.Cancelled();
		}
		// An invite needs a live game client in a room, because it carries the room's name.
		if (null == GameController.instance || null == GameController.instance.GameClientInstance || null == GameController.instance.GameClientInstance.CurrentRoom) {
			return;
		}
		FB.AppRequest(Language.Get("INVITE_REQ_MSG"), null, data: "room_name:" + GameController.instance.GameClientInstance.CurrentRoom.Name);
	}

	public void InvitedToJoin(string room, string friend)
	{
		// Each box is keyed to its own room and friend, so several invitations can wait side by
		// side.
		requestBoxes[Box(MessageBoxEvent.None, "INVITE_TITLE", Fmt("INVITE_MSG", friend), "JOIN_BUTTON", "InviteAccepted")] = new string[] { room, friend };
	}

	void InviteAccepted(tk2dUIItem button)
	{
		string[] request = TakeRequest(button);
		GameController.invitedRoomName = request[0];
		GameController.inviterName = request[1];
		GameController.bInviteAccepted = true;
		// an open game joins the room when its client reaches the lobby
		if (null == GameController.instance) {
			MenuLoader.levelToLoad = 2;
			Application.LoadLevel(0);
		}
	}

	public void CoinGifted(int coins, string id, string name)
	{
		// A gift is credited at once; the box only informs the user.
		Box(MessageBoxEvent.Success, "COINS_TITLE", Fmt("GIFT_MSG", name, coins), "OKAY", string.Empty);
		AddCoin(coins, "+" + coins, 0.5f);
	}

	public void CoinAskedFor(int coins, string id, string name)
	{
		requestBoxes[Box(MessageBoxEvent.None, "COINS_TITLE", Fmt("ASKED_MSG", name, coins), "SEND_BUTTON", "GiftCoins")] = new string[] { id, coins.ToString() };
	}

	void GiftCoins(tk2dUIItem button)
	{
		string[] request = TakeRequest(button);
		int coins = int.Parse(request[1]);
		// TakeRequest has already removed and closed the ask box. So when the credit is too low,
		// the request is dropped and the not-enough-coins box is shown instead.
		if (CoinStore.CoinCredit < coins) {
			NotEnoughCoins(coins);
			return;
		}
		FB.AppRequest(Language.Get("GIFT_REQ_MSG"), new string[] { request[0] }, data: "gift_coins:" + coins);
		// Coins are taken after the request call returns; no callback is passed, so its outcome is
		// not checked.
		CoinStore.CoinCredit -= coins;
	}

	// the request of the box whose button was clicked; the box closes.
	string[] TakeRequest(tk2dUIItem button)
	{
		Transform tr = button.transform;
		// Walks up from the button to the nearest MessageBox. The button must sit under one, or
		// the walk reaches a null parent and throws.
		while (null == tr.GetComponent<MessageBox>()) {
			tr = tr.parent;
		}
		MessageBox box = tr.GetComponent<MessageBox>();
		// Throws if the box was never registered in requestBoxes.
		string[] request = requestBoxes[box];
		requestBoxes.Remove(box);
		box.Cancelled();
		return request;
	}

	/* bKash */

	public void bKashInstructionShown()
	{
		ClosePrompt();
		if (null != goMobileNumBox) {
			goMobileNumBox.SetActive(true);
		}
	}

	public void MobileNumGiven()
	{
		// While the number box is open, an empty entry keeps it open. When the box is closed or
		// absent, the number already in strUserMobNum is saved again.
		if (null != goMobileNumBox && goMobileNumBox.activeSelf) {
			string number = inputMobileNum.Text.Trim();
			if (0 == number.Length) {
				return;
			}
			goMobileNumBox.SetActive(false);
			strUserMobNum = number;
		}
		// Saving is left to Update through NotUpdated, and BKashSynced=false marks the number for
		// a new sync.
		myProfile.MobNum = strUserMobNum;
		DataStatus = UserDataUpdateStatus.NotUpdated;
		CoinStore.BKashSynced = false;
	}

	public IEnumerator StartBKashToDbSync()
	{
		WWWForm form = new WWWForm();
		form.AddField("reference", strUserMobNum);
		WWW www = new WWW("http://payments.example/bkash.php", form.data, form.headers);
		while (!www.isDone) {
			yield return null;
		}
		if (!string.IsNullOrEmpty(www.error)) {
			yield break;
		}
		// A reply that is not a JSON array reaches SyncBKashToDB as null.
		BkashConnector.SyncBKashToDB(Facebook.MiniJSON.Json.Deserialize(www.text) as List<object>);
	}

	void BKashToDbSyncDone()
	{
		CoinStore.BKashSynced = true;
	}

	public void ShowDupMobNumMsg()
	{
		// A duplicate number is cleared from both the static copy and the profile, and that change
		// is saved. The box's OK button reopens number entry through bKashInstructionShown.
		strUserMobNum = string.Empty;
		myProfile.MobNum = string.Empty;
		DataStatus = UserDataUpdateStatus.NotUpdated;
		msgPrompt = Box(MessageBoxEvent.Failed, "BKASH_TITLE", Language.Get("DUP_MOBNUM_MSG"), "OKAY", "bKashInstructionShown");
	}

	public void ShowWaitForBKash()
	{
		msgWait = Box(MessageBoxEvent.None, "BKASH_TITLE", Language.Get("BKASH_WAIT_MSG"), "OKAY", string.Empty);
		// With no buttons, the box stays open until HideWaitForBKash closes it.
		msgWait.HideAllButtons();
	}

	public void HideWaitForBKash()
	{
		if (null != msgWait) {
			msgWait.Cancelled();
		}
	}

	public void BKashTxCompleted()
	{
		// The bought pack's amount is read before eProdToBuy is reset.
		int coins = CoinStore.coinPackAmountBDT[(int)CoinStore.eProdToBuy];
		CoinStore.eProdToBuy = ProductId.None;
		AddCoin(coins, "+" + coins.ToString("N0"), 0);
		CoinStore.UpdateTkText();
		Box(MessageBoxEvent.Success, "BKASH_TITLE", Fmt("BKASH_DONE_MSG", coins.ToString("N0")), "OKAY", string.Empty);
	}

	public void BKashTxFailed(int needAmount, bool proceedIfHaveMoney)
	{
		// The amount goes into a static field before the prefab is created, so it is already set
		// when the prefab's scripts wake.
		MsgInstruction.amountToPay = needAmount;
		Instantiate(Resources.Load("MsgInstruction"));
	}

	/* Helpers */

	MessageBox Box(MessageBoxEvent mbEvent, string titleKey, string msg, string buttonKey, string acceptMethod)
	{
		// The title and button are localization keys, while the message is already text.
		// acceptMethod names a method on this object, or is empty.
		return MessageBox.ShowMessageBox(mbEvent, Language.Get(titleKey), msg, Language.Get(buttonKey), gameObject, acceptMethod, string.Empty);
	}

	void ClosePrompt()
	{
		if (null != msgPrompt) {
			// msgPrompt holds only the most recent prompt box.
			msgPrompt.Cancelled();
		}
	}

	static string Fmt(string key, params object[] args)
	{
		// Formats first and then converts for Bangla, so numbers inserted from args are converted
		// too.
		string msg = string.Format(Language.Get(key), args);
		return Language.CurrentLanguage() == LanguageCode.BN ? BanglaANSI.ASCIItoUnicodeDigits(msg) : msg;
	}

	static void SetText(tk2dTextMesh textMesh, string text)
	{
		textMesh.text = text;
		// A tk2d text mesh shows the new text only after Commit.
		textMesh.Commit();
	}
}
