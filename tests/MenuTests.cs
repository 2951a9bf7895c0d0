/*
 * Drives the menu and game scenes through the GameTest helpers, then checks printed text, static
 * game state and the rows the Parse query API returns. Rows and Row read and seed Parse tables
 * directly, RequestsTo reads another Facebook id's app requests, and GiveMobileNumber and BuyPack1
 * replay the coin store's click sequences. Seeding is done before SignIn so the first menu load
 * already sees it, and Restart checks what survives a new run on the same data folder. The figures
 * asserted rest on a new profile starting at 500 coins.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Parse;
using UnityEngine;
using Xunit;
using Player = StandIn.Player;

public class MenuTests : GameTest
{
	/// <summary>
	/// Facebook ids for accounts other than the one the tests sign in with, used as request senders
	/// and as owners of seeded rows.
	/// </summary>
	const string Karim = "200000000000002", Rahim = "200000000000003";

	static List<ParseObject> Rows(string table, string key, object value)
	{
		// FindAsync is waited on through Result, so the query has finished before any assertion;
		// callers using Single fail on zero or on several matching rows.
		return ParseObject.GetQuery(table).WhereEqualTo(key, value).FindAsync().Result.ToList();
	}

	static void Row(string table, params object[] kv)
	{
		// kv alternates column name and value, so ("FbID", id, "Score", 90) sets two columns; an
		// odd count throws on kv[i + 1].
		ParseObject row = new ParseObject(table);
		for (int i = 0; i < kv.Length; i += 2) {
			row[(string)kv[i]] = kv[i + 1];
		}
		// The save is not waited on; the tests read these rows back only after signing in.
		row.SaveAsync();
	}

	static string RequestsTo(string id)
	{
		// Logging in while LocalUserId is id makes the session that of id, and LocalUserId is then
		// put back, so "/me/apprequests" lists the requests sent to id.
		string me = FB.LocalUserId, text = null;
		FB.LocalUserId = id;
		FB.Login();
		FB.LocalUserId = me;
		// text stays null unless the callback has run by the time API returns.
		FB.API("/me/apprequests", HttpMethod.GET, r => text = r.Text);
		return text;
	}

	static void GiveMobileNumber(string number)
	{
		Click("ButtonCoinStore");
		Click("ButtonPayBKash");
		// The assertion fails if no input field of that name can be typed into.
		Assert.True(Player.Type("MobileNumInput", number));
		Click("ButtonMobileOk");
		// The second gives the number check and the transaction sync time to finish before callers
		// read BKashTxHistory or GamerInfo.
		Wait(1);
	}

	static void BuyPack1()
	{
		Click("BuyPack1");
		Click("ButtonYes");
		Wait(1);
	}

	[Fact]
	public void SignInBoxSignsInWithTheFirstName()
	{
		string name = FB.LocalUserName;
		FB.LocalUserName = "Karim";
		// finally puts the user name back even when an assertion fails.
		try {
			Start(1);
			Assert.True(Shown("Sign in with Facebook"));
			Assert.False(FB.IsLoggedIn);
			Click("ButtonFbLogin");
			Assert.True(FB.IsLoggedIn);
			Assert.Equal("Karim", FbHandler.username);
		} finally {
			FB.LocalUserName = name;
		}
	}

	[Fact]
	public void BanglaChoiceRerendersTextsAndIsKeptForTheNextRun()
	{
		Start(1);
		Click("ButtonFbLogin");
		// On a new data folder no language is stored yet, so sign-in opens the language box.
		Assert.True(MenuHandler.bLanguageSelectPending);
		Assert.True(MenuHandler.instance.goLanguageBox.activeSelf);
		// A text bound to the key "OKAY" shows the rerender: English gives "OK", while Bangla
		// leaves the tk2d text empty and writes the converted text into a child TextMesh.
		tk2dTextMesh text = Builder.Text("TestText", null, "", 0, 0);
		text.gameObject.AddComponent<LocalTextSetter>().Reset("OKAY", null);
		Wait(1);
		Assert.True(Shown("CoinText: 500"));
		Assert.Equal("OK", text.text);
		Click("ButtonBangla");
		Wait(1);
		Assert.Equal(LanguageCode.BN, Language.CurrentLanguage());
		Assert.True(Shown("CoinText: ৫০০"));
		Assert.Equal("", text.text);
		Assert.Equal(BanglaANSI.UnicodeToANSI("ঠিক আছে", false), text.GetComponentInChildren<TextMesh>().text);
		// The choice is stored under "_Language_", so after Restart the box stays closed and
		// Bangla is already active.
		Assert.Equal("1", MatchConfig.PlayerPrefLoad("_Language_"));
		Restart();
		Start(1);
		Assert.False(MenuHandler.bLanguageSelectPending);
		Assert.False(MenuHandler.instance.goLanguageBox.activeSelf);
		Assert.Equal(LanguageCode.BN, Language.CurrentLanguage());
		Click("ButtonFbLogin");
		Wait(1);
		Assert.True(Shown("CoinText: ৫০০"));
	}

	[Fact]
	public void BanglaANSIPlacesLettersSignsAndDigits()
	{
		// Each expected string fixes the converter's output for one word with vowel signs or
		// conjuncts; the last line shows that digits are converted while ':' passes through.
		Assert.Equal("Avwg", BanglaANSI.UnicodeToANSI("আমি", false));
		Assert.Equal("†K", BanglaANSI.UnicodeToANSI("কে", false));
		Assert.Equal("c‡¶", BanglaANSI.UnicodeToANSI("পক্ষে", false));
		Assert.Equal("‡cÖg", BanglaANSI.UnicodeToANSI("প্রেম", false));
		Assert.Equal("Kg©", BanglaANSI.UnicodeToANSI("কর্ম", false));
		Assert.Equal("K‡g©", BanglaANSI.UnicodeToANSI("কর্মে", false));
		Assert.Equal("OŒ", BanglaANSI.UnicodeToANSI("ঙ্ক্র", false));
		Assert.Equal("১২:৩০", BanglaANSI.ASCIItoUnicodeDigits("12:30"));
	}

	[Fact]
	public void ProfileIsCreatedSavedAndReadBackNextRun()
	{
		SignIn(1);
		// Signing in creates one GamerInfo row holding 500 coins.
		Assert.Equal(500, Rows("GamerInfo", "FbID", FB.UserId).Single().Get<int>("Coins"));
		CoinStore.CoinCredit += 25;
		// Changing CoinCredit only marks the data as not updated; about half a second later it is
		// saved and the row shows 500 + 25 = 525.
		Assert.Equal(UserDataUpdateStatus.NotUpdated, MenuHandler.DataStatus);
		Wait(0.5f);
		Assert.Equal(UserDataUpdateStatus.Updated, MenuHandler.DataStatus);
		Assert.Equal(525, Rows("GamerInfo", "FbID", FB.UserId).Single().Get<int>("Coins"));
		Restart();
		SignIn(1);
		Assert.Equal(525, CoinStore.CoinCredit);
		Assert.True(Shown("CoinText: 525"));
		// Signing in again reads the existing row back and adds no second one.
		Assert.Single(Rows("GamerInfo", "FbID", FB.UserId));
	}

	[Fact]
	public void PlayingAGameCostsItsCoins()
	{
		SignIn(2);
		Assert.True(GameController.instance.GameClientInstance.GameIsLoaded);
		// Starting the game scene takes coinToPlayGame both from the local balance and from the
		// saved row.
		Assert.Equal(500 - GameController.coinToPlayGame, CoinStore.CoinCredit);
		Assert.Equal(500 - GameController.coinToPlayGame, Rows("GamerInfo", "FbID", FB.UserId).Single().Get<int>("Coins"));
	}

	[Fact]
	public void RegionsShowTopScorerUnlockByScoresAndLeadToTheGame()
	{
		// The request makes the name "Karim" known for that id, so the map and the leaderboard can
		// show it.
		FB.AddRequest(Karim, "Karim", Rahim, "", "");
		// The other account scores 90 and the local user 30, so the other account tops
		// WestAreaFirst.
		Row("Leaderboard", "RegionCode", "WestAreaFirst", "FbID", Karim, "Score", 90);
		Row("Leaderboard", "RegionCode", "WestAreaFirst", "FbID", FB.LocalUserId, "Score", 30);
		SignIn(1);
		Assert.True(Shown("MapName-WestAreaFirst: Karim"));
		Dictionary<RegionCode, MapLevel> levels = ((MapLevel[])Object.FindObjectsOfType(typeof(MapLevel))).ToDictionary(l => l.code);
		// With these scores StationHouseOfficer is open while ChesaBunky stays locked.
		Assert.False(levels[RegionCode.StationHouseOfficer].spriteLock.gameObject.activeSelf);
		Assert.True(levels[RegionCode.ChesaBunky].spriteLock.gameObject.activeSelf);
		Assert.False(levels[RegionCode.WestAreaFirst].spritePhoto == null);	// the top scorer's picture replaces only the photo's old image
		Click("Map-WestAreaFirst");
		Assert.True(Shown("LbRow1: 1. Karim  90"));
		Assert.True(Shown("LbRow2: 2. Player  30"));
		// Play on an open region records it, sets level 2 and hands over to MenuLoader, which
		// removes the menu.
		Click("Play-StationHouseOfficer");
		Assert.Equal(RegionCode.StationHouseOfficer, MenuHandler.regionSelected);
		Assert.Equal(2, MenuLoader.levelToLoad);
		Assert.NotNull(Object.FindObjectOfType(typeof(MenuLoader)));
		Assert.Null(Object.FindObjectOfType(typeof(MenuHandler)));
	}

	[Fact]
	public void LockedRegionOrTooFewCoinsKeepsTheMenu()
	{
		SignIn(1);
		Click("Map-StationHouseOfficer");
		Assert.True(Shown("This region is locked"));
		// Clearing the printed lines proves that the Play button also shows the lock message, not
		// only the map button.
		Player.Printed.Clear();
		Click("Play-StationHouseOfficer");
		Assert.True(Shown("This region is locked"));
		Click("Map-WestAreaFirst");
		// With no rows for WestAreaFirst the leaderboard does not open.
		Assert.False(MenuHandler.instance.goLeaderboard.activeSelf);
		CoinStore.CoinCredit = 10;
		Click("Play-WestAreaFirst");
		// With 10 coins the game is refused, level 1 stays and the menu remains.
		Assert.True(Shown("You need 50 coins"));
		Assert.Equal(1, MenuLoader.levelToLoad);
		Assert.NotNull(MenuHandler.instance);
	}

	[Fact]
	public void UpdateScoreKeepsTheBestScorePerRegion()
	{
		// Logging in without the menu gives UpdateScore a user id.
		FB.Login();
		MenuHandler.UpdateScore(RegionCode.ChesaBunky, 30);
		MenuHandler.UpdateScore(RegionCode.ChesaBunky, 20);
		MenuHandler.UpdateScore(RegionCode.WestAreaFirst, 5);
		// 30 then 20 keeps 30, and a later 40 replaces it in the same row: one row per region, two
		// in all for this user.
		Assert.Equal(30, Rows("Leaderboard", "RegionCode", "ChesaBunky").Single().Get<int>("Score"));
		MenuHandler.UpdateScore(RegionCode.ChesaBunky, 40);
		ParseObject row = Rows("Leaderboard", "RegionCode", "ChesaBunky").Single();
		Assert.Equal(40, row.Get<int>("Score"));
		Assert.Equal(FB.UserId, row.Get<string>("FbID"));
		Assert.Equal(2, Rows("Leaderboard", "FbID", FB.UserId).Count);
	}

	[Fact]
	public void BKashWithoutPaymentShowsTheAmountStillNeeded()
	{
		SignIn(1);
		GiveMobileNumber("01711000001");
		Assert.Equal("01711000001", Rows("GamerInfo", "FbID", FB.UserId).Single().Get<string>("MobNum"));
		// Without any payment the balance shows 0 Tk.
		Assert.True(Shown("TakaBalanceText: 0 Tk"));
		BuyPack1();
		// Three Next presses walk the payment steps to the one that asks for the 5 Taka that pack
		// 1 costs.
		for (int i = 0; i < 3; i++) {
			Click("ButtonNext");
			Wait(1);
		}
		Assert.True(Shown("Enter the amount: 5 Taka."));
		Assert.Equal(500, CoinStore.CoinCredit);
	}

	[Fact]
	public void BKashPaymentIsSyncedShownAndBuysAPack()
	{
		// The payment is on record for the number before sign-in; giving the number copies it into
		// BKashTxHistory with Amount 20.
		BKashServer.AddPayment("01711000002", 20);
		SignIn(1);
		GiveMobileNumber("01711000002");
		ParseObject tx = Rows("BKashTxHistory", "UserId", FB.UserId).Single();
		Assert.Equal(20, tx.Get<int>("Amount"));
		Assert.Equal("01711000002", tx.Get<string>("Reference"));
		Assert.True(Shown("TakaBalanceText: 20 Tk"));
		BuyPack1();
		// Pack 1 adds 500 coins (500 → 1000) and takes 5 Taka from the transaction (20 → 15).
		Assert.Equal(1000, CoinStore.CoinCredit);
		Assert.Equal(15, Rows("BKashTxHistory", "UserId", FB.UserId).Single().Get<int>("AmountLeft"));
		Assert.True(Shown("TakaBalanceText: 15 Tk"));
		// Giving the number again adds no second row for the same payment, and 15 stays unspent.
		MenuHandler.instance.MobileNumGiven();
		Wait(1);
		Assert.Single(Rows("BKashTxHistory", "UserId", FB.UserId));
		Assert.Equal(15, BkashConnector.GetUnspentAmount());
	}

	[Fact]
	public void BKashNumberOfAnotherAccountIsRefused()
	{
		// Another account's GamerInfo row already holds this number, so the number is refused and
		// its payment is not taken over.
		Row("GamerInfo", "FbID", Karim, "MobNum", "01711000003");
		BKashServer.AddPayment("01711000003", 20);
		SignIn(1);
		GiveMobileNumber("01711000003");
		Assert.True(Shown("This mobile number is used by another account"));
		Assert.Equal("", MenuHandler.strUserMobNum);
		Assert.Empty(Rows("BKashTxHistory", "UserId", FB.UserId));
		Assert.Equal(0, BkashConnector.GetUnspentAmount());
		// Confirming the message reopens the number box for another try.
		Click("ButtonYes");
		Assert.True(MenuHandler.instance.goMobileNumBox.activeSelf);
	}

	[Fact]
	public void GiftRequestAddsCoinsOnce()
	{
		// Accepting a gift adds 50 coins; checking the requests again adds nothing more, and the
		// row holds 550.
		FB.AddRequest(Karim, "Karim", FB.LocalUserId, "Here are some coins", "gift_coins:50");
		SignIn(1);
		Assert.True(Shown("Karim sent you 50 coins!"));
		Click("ButtonYes");
		Assert.Equal(550, CoinStore.CoinCredit);
		FbHandler.instance.CheckAppRequests();
		Wait(1);
		Assert.Equal(550, CoinStore.CoinCredit);
		Assert.Equal(550, Rows("GamerInfo", "FbID", FB.UserId).Single().Get<int>("Coins"));
	}

	[Fact]
	public void AskRequestsEachSendTheirCoinsBackToTheirAsker()
	{
		// Both asks are answered one after another: 500 − 50 − 30 = 420, and each asker gets a
		// gift request for its own amount.
		FB.AddRequest(Karim, "Karim", FB.LocalUserId, "", "ask_coins:50");
		FB.AddRequest(Rahim, "Rahim", FB.LocalUserId, "", "ask_coins:30");
		SignIn(1);
		Assert.True(Shown("Karim asks you for 50 coins"));
		Click("ButtonYes");
		Click("ButtonYes");
		Assert.Equal(420, CoinStore.CoinCredit);
		Assert.Contains("gift_coins:30", RequestsTo(Rahim));
		Assert.Contains("gift_coins:50", RequestsTo(Karim));
	}

	[Fact]
	public void AcceptedInvitationLeadsToTheInvitersRoom()
	{
		// Accepting the invitation stores the room and inviter in GameController's static fields
		// and loads level 2, where the game scene joins that room.
		FB.AddRequest(Karim, "Karim", FB.LocalUserId, "", "room_name:KarimRoom");
		SignIn(1);
		Assert.True(Shown("Karim invites you to play Ludo"));
		Click("ButtonYes");
		Assert.Equal("KarimRoom", GameController.invitedRoomName);
		Assert.Equal("Karim", GameController.inviterName);
		Assert.True(GameController.bInviteAccepted);
		Assert.Equal(2, MenuLoader.levelToLoad);
		Assert.NotNull(Object.FindObjectOfType(typeof(MenuLoader)));
	}

	[Fact]
	public void WatchedAdPaysItsCoins()
	{
		SignIn(1);
		MenuHandler.instance.ShowAdPrompt();
		Wait(0.5f);
		Assert.True(Shown("get 150 coins"));
		Click("ButtonYes");
		Wait(1);
		// adCoinGain is the 150 the prompt promises.
		Assert.Equal(500 + GameController.adCoinGain, CoinStore.CoinCredit);
		Assert.True(Shown("CoinGain: +150"));
	}

	[Fact]
	public void PendingCelebrationIsPostedOnTheMenu()
	{
		// A celebration pending before sign-in is posted once the menu loads, and the flag is then
		// cleared.
		MenuHandler.isCelebrationPending = true;
		MenuHandler.strCelebrationMsg = "I won at Ludo Friends!";
		SignIn(1);
		Assert.Contains("I won at Ludo Friends!", FB.Posts);
		Assert.False(MenuHandler.isCelebrationPending);
	}

	[Fact]
	public void ChatBoxAndSideNoticeOfANewcomer()
	{
		SignIn(2);
		// In the game scene the bot opponent is announced by a side notice.
		Assert.True(Shown("SideNotifName: Ludo Bot"));
		ChatBox chat = (ChatBox)Object.FindObjectOfType(typeof(ChatBox));
		Assert.False(chat.trPanel.gameObject.activeSelf);
		Click("ButtonChat");
		Assert.True(chat.trPanel.gameObject.activeSelf);
		Assert.True(Player.Type("ChatInput", "Hello"));
		Wait(0.1f);
		Assert.True(Shown("ChatText: Hello"));
		Click("ButtonChat");
		Assert.False(chat.trPanel.gameObject.activeSelf);
		// After three seconds a new notice is accepted, while a second one given at once is
		// refused and never printed.
		Wait(3);
		Assert.True(SideNotif.instance.SetData("Karim", null, false));
		Assert.False(SideNotif.instance.SetData("Rahim", null, false));
		Wait(0.1f);
		Assert.True(Shown("SideNotifName: Karim"));
		Assert.False(Shown("Rahim"));
	}

	[Fact]
	public void LocalHighScoreKeepsTheHighestAcrossRuns()
	{
		// The setter keeps the maximum, so 20 leaves 30; the value is stored under
		// "_LocalHighScore_" and outlasts Restart.
		FbHandler.LocalHighScore = 30;
		FbHandler.LocalHighScore = 20;
		Assert.Equal(30, FbHandler.LocalHighScore);
		Restart();
		FbHandler.LocalHighScore = 10;
		Assert.Equal(30, PlayerPrefs.GetInt("_LocalHighScore_"));
		Assert.Equal(30, FbHandler.LocalHighScore);
	}

	[Fact]
	public void TestCoinStoreLogsTheBKashAnswer()
	{
		Start(1);
		// Opening the menu logs the bKash answer, here an empty list.
		Assert.Contains(Player.Logged, l => l.Contains("WWW Ok!: []"));
	}
}
