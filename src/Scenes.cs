/*
 * Registers builders for scenes 0, 1 and 2 and three more prefabs. Each builder lays out objects
 * with Builder and wires them into controller fields. Scene 0 is the loader, 1 the menu and 2 the
 * game. Scenes 1 and 2 start with BuildCommon (camera, FbHandler, MenuHandler, language box).
 * Buttons pass clicks by SendMessage to a named object and method, so names here must match the
 * receivers. Most pop-ups are built, then deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

// The three scenes that Unity keeps in .unity files (not written here), built in code with blank placeholder art.
public static class Scenes
{
	public static void Register()
	{
		// Main starts at scene 0 unless given another number.
		Application.RegisterScene(0, BuildLoader);
		Application.RegisterScene(1, BuildMenu);
		Application.RegisterScene(2, BuildGame);
		Resources.RegisterPrefab("CoinStore", BuildCoinStore);
		Resources.RegisterPrefab("PayOpt", BuildPayOpt);
		Resources.RegisterPrefab("MsgInstruction", BuildMsgInstruction);
	}

	static void BuildCamera()
	{
		Camera cam = Builder.Add<Camera>("Main Camera", null, 0, 0);
		cam.orthographicSize = 5;
		cam.gameObject.AddComponent<GUILayer>();
		Builder.Add<InputController>("InputController", null, 0, 0);
	}

	static void BuildLoader()
	{
		BuildCamera();
		MenuLoader loader = Builder.Add<MenuLoader>("MenuLoader", null, 0, 0);
		// The progress bar and the build-access box start hidden.
		loader.loadProgressBar = Builder.Add<tk2dUIProgressBar>("LoadProgress", loader.transform, 0, -3);
		loader.loadProgressBar.gameObject.SetActive(false);
		loader.msgBuildAccess = Builder.Box("MsgBuildAccess", "Ludo Friends", "");
		loader.msgBuildAccess.gameObject.SetActive(false);
	}

	static MenuHandler BuildCommon()
	{
		BuildCamera();
		Builder.Add<FbHandler>("FbHandler", null, 0, 0);
		MenuHandler menu = Builder.Add<MenuHandler>("MenuHandler", null, 0, 0);
		menu.goLanguageBox = BuildLanguageBox().gameObject;
		return menu;
	}

	static MessageBox BuildLanguageBox()
	{
		// The box's own OK and X are hidden. The two language buttons message the box object,
		// which carries GameLanguageSelector.
		MessageBox box = Builder.Box("MsgLanguage", "Language / ভাষা", "");
		box.buttonAccept.gameObject.SetActive(false);
		box.buttonCancel.gameObject.SetActive(false);
		GameLanguageSelector selector = box.gameObject.AddComponent<GameLanguageSelector>();
		selector.msgBox = box;
		selector.buttonEnglish = Builder.Button("ButtonEnglish", box.panelTransform, box.gameObject, "LangEnglishSelected", "English", 0, 0);
		selector.buttonBangla = Builder.Button("ButtonBangla", box.panelTransform, box.gameObject, "LangBanglaSelected", "বাংলা", 0, -1);
		// The selection frame starts at English's position (0, 0); Bangla sits at y -1.
		selector.sspriteSelection = Builder.Sliced("Selection", box.panelTransform, "selection", 0, 0);
		box.gameObject.SetActive(false);
		return box;
	}

	static void BuildMenu()
	{
		MenuHandler menu = BuildCommon();
		GameObject go = menu.gameObject;
		// Three map buttons, RegionCode 0 to 2, at x -4, 0, 4 (-4 + 4i), y 1. Each sends Clicked
		// to itself and its MapLevel, and holds a Play button tagged by ButtonReg.
		for (int i = 0; i < 3; i++) {
			RegionCode code = (RegionCode)i;
			tk2dUIItem item = Builder.Button("Map-" + code, null, null, "Clicked", null, -4 + 4 * i, 1);
			item.sendMessageTarget = item.gameObject;
			MapLevel level = item.gameObject.AddComponent<MapLevel>();
			level.code = code;
			level.spriteLock = Builder.Sprite("Lock-" + code, item.transform, "lock", 0, 0);
			level.textName = Builder.Text("MapName-" + code, item.transform, "", 0, -1);
			level.spritePhoto = Builder.Sprite("MapPhoto-" + code, item.transform, "photo", 0, 0.5f);
			Builder.Button("Play-" + code, item.transform, null, null, "Play", 0, -2).gameObject.AddComponent<ButtonReg>().region = code;
		}
		CoinCreditDisplay credit = Builder.Add<CoinCreditDisplay>("CoinCredit", null, 4, 4.5f);
		credit.textCoin = Builder.Text("CoinText", credit.transform, "", 0, 0);
		Builder.Button("ButtonCoinStore", null, go, "ShowCoinStore", "Coin Store", 6, 4.5f);
		// The coin-gain label sits under the coin count (y 3.8 vs 4.5) and starts hidden.
		menu.textCoinGain = Builder.Text("CoinGain", null, "", 4, 3.8f);
		menu.textCoinGain.gameObject.SetActive(false);

		// Leaderboard panel: the scroller plus an X sending HideLeaderboard to MenuHandler's
		// object; starts hidden.
		menu.goLeaderboard = Builder.Go("LeaderboardPanel", null, 0, 0);
		menu.lbScroller = Builder.Add<ScreenScroller>("LeaderboardList", menu.goLeaderboard.transform, 0, 0);
		Builder.Button("ButtonCloseLeaderboard", menu.goLeaderboard.transform, go, "HideLeaderboard", "X", 3, 3);
		menu.goLeaderboard.SetActive(false);

		// bKash number box: a text input and OK sending MobileNumGiven to MenuHandler's object;
		// starts hidden.
		menu.goMobileNumBox = Builder.Go("MobileNumBox", null, 0, 0);
		Builder.Text("MobileNumPrompt", menu.goMobileNumBox.transform, "bKash mobile number:", 0, 1);
		menu.inputMobileNum = Builder.Add<tk2dUITextInput>("MobileNumInput", menu.goMobileNumBox.transform, 0, 0);
		Builder.Button("ButtonMobileOk", menu.goMobileNumBox.transform, go, "MobileNumGiven", "OK", 0, -1);
		menu.goMobileNumBox.SetActive(false);
		Builder.Add<TestCoinStore>("TestCoinStore", null, 0, 0);
	}

	static GameObject BuildCoinStore()
	{
		CoinStore store = Builder.Add<CoinStore>("CoinStore", null, 0, 0);
		GameObject go = store.gameObject;
		store.goTakaBalance = Builder.Go("TakaBalance", go.transform, 0, 3);
		Builder.Text("TakaBalanceText", store.goTakaBalance.transform, "", 0, 0);
		string[] methods = { "BuyPackFree", "BuyPack1", "BuyPack2", "BuyPack3" };
		for (int i = 0; i < 4; i++) {
			// This relies on enum order: i 0 → CoinFree (1), up to i 3 → CoinPack3 (4). methods[i]
			// must follow that order, and rows stack at y 2, 1, 0, -1.
			ProductId id = ProductId.CoinFree + i;
			CoinStoreRow row = Builder.Add<CoinStoreRow>("Row-" + id, go.transform, 0, 2 - i);
			row.prodId = id;
			row.textCoin = Builder.Text("Coins-" + id, row.transform, "", -2, 0);
			row.textPrice = Builder.Text("Price-" + id, row.transform, "", 0, 0);
			Builder.Button(methods[i], row.transform, go, methods[i], "Buy", 2, 0);
		}
		Builder.Button("ButtonCloseStore", go.transform, go, "Close", "X", 3, 3.5f);
		return go;
	}

	/// <summary>
	/// Pay options: OK is hidden and X kept. Card (x -1) and bKash (x 1) message the box object
	/// carrying PayOpt.
	/// </summary>
	static GameObject BuildPayOpt()
	{
		MessageBox box = Builder.Box("PayOpt", "Coin Store", "How do you want to pay?");
		box.gameObject.AddComponent<PayOpt>();
		box.buttonAccept.gameObject.SetActive(false);
		Builder.Button("ButtonPayCard", box.panelTransform, box.gameObject, "PayIntlCardClicked", "Card", -1, -0.5f);
		Builder.Button("ButtonPayBKash", box.panelTransform, box.gameObject, "PayBKashClicked", "bKash", 1, -0.5f);
		return box.gameObject;
	}

	static GameObject BuildMsgInstruction()
	{
		MessageBox box = Builder.Box("MsgInstruction", "bKash", "");
		box.buttonAccept.gameObject.SetActive(false);
		MsgInstruction instruction = box.gameObject.AddComponent<MsgInstruction>();
		instruction.msgPanel = box.panelTransform.gameObject;
		// Prev, Next and Done are children of the box, not its panel, at y -2. They message the
		// box object carrying MsgInstruction.
		instruction.buttonPrev = Builder.Button("ButtonPrev", box.transform, box.gameObject, "PrevClicked", "<", -2, -2);
		instruction.buttonNext = Builder.Button("ButtonNext", box.transform, box.gameObject, "NextClicked", ">", 2, -2);
		instruction.buttonDone = Builder.Button("ButtonDone", box.transform, box.gameObject, "DoneClicked", "Done", 0, -2);
		return box.gameObject;
	}

	/// <summary>
	/// Game scene: common parts, then GameController and the objects its fields point to, in order:
	/// board, dice, timer, pass hints, texts, in-game GUI, pause menu, emoticon setter, feedback,
	/// side notification, invite prompt.
	/// </summary>
	static void BuildGame()
	{
		MenuHandler menu = BuildCommon();
		GameController gc = Builder.Add<GameController>("GameController", null, 0, 0);
		GameObject go = gc.gameObject;
		go.AddComponent<AudioSource>();
		gc.acAllPieceHome = new AudioClip();
		gc.acGameLost = new AudioClip();

		// The board sits at x -1.5, leaving x 4.5 on the right for dice, timer, leaderboard and
		// buttons.
		gc.trBoard = Builder.Go("Board", null, -1.5f, 0).transform;
		gc.boardSprite = Builder.Sprite("BoardSprite", gc.trBoard, "board", 0, 0);
		BoardBG bg = gc.boardSprite.gameObject.AddComponent<BoardBG>();
		bg.spriteMain = gc.boardSprite;
		bg.emoAlign = Builder.Go("EmoAlign", gc.trBoard, 0, 0).transform;
		gc.goTurnHighlight = Builder.Sprite("TurnHighlight", gc.trBoard, "highlight", 0, 0).gameObject;
		gc.trRightPanelStart = Builder.Go("RightPanelStart", null, 4.5f, 4).transform;

		// The dice button sends DiceClicked to its own object, which carries LudoDice; its cube
		// spins through AutoRotateObject.
		tk2dUIItem diceItem = Builder.Button("Dice", null, null, "DiceClicked", null, 4.5f, -2);
		diceItem.sendMessageTarget = diceItem.gameObject;
		gc.dice = diceItem.gameObject.AddComponent<LudoDice>();
		gc.dice.gameObject.AddComponent<AudioSource>();
		gc.dice.trDice = Builder.Sprite("DiceCube", gc.dice.transform, "dice", 0, 0).transform;
		gc.dice.trDice.gameObject.AddComponent<AutoRotateObject>();
		gc.dice.diceRotation = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(90, 0, 0), new Vector3(0, 90, 0),
			new Vector3(0, 270, 0), new Vector3(270, 0, 0), new Vector3(180, 0, 0) };
		gc.dice.goPromptDiceTap = Builder.Sprite("DicePrompt", gc.dice.transform, "tap", 0, 1).gameObject;

		// Timer at (4.5, 3): time text, a progress bar 0.4 lower, an hourglass 1 unit left.
		gc.ttimer = Builder.Add<TurnTimer>("TurnTimer", null, 4.5f, 3);
		gc.ttimer.gameObject.AddComponent<AudioSource>();
		gc.ttimer.textTime = Builder.Text("TextTime", gc.ttimer.transform, "", 0, 0);
		gc.ttimer.progressTimeLeft = Builder.Add<tk2dUIProgressBar>("TimeLeft", gc.ttimer.transform, 0, -0.4f);
		gc.ttimer.trHourGlass = Builder.Sprite("HourGlass", gc.ttimer.transform, "hourglass", -1, 0).transform;

		gc.trButtonPanel = Builder.Go("ButtonPanel", null, 4.5f, -4).transform;
		gc.goButtonPass = Builder.Button("ButtonPass", gc.trButtonPanel, go, "PassTurnClicked", "Pass", 0, 0).gameObject;
		// The pass hint follows the Pass button through PositionFollower and carries a bouncing
		// ArrowPointer 1 unit above; starts hidden.
		gc.msgPassTurn = Builder.Box("MsgPassTurn", "", "Tap Pass when no piece can move.");
		PositionFollower follower = gc.msgPassTurn.gameObject.AddComponent<PositionFollower>();
		follower.trToFollow = gc.goButtonPass.transform;
		Builder.Add<ArrowPointer>("Arrow", gc.msgPassTurn.transform, 0, 1);
		gc.msgPassTurn.gameObject.SetActive(false);
		gc.msgEmoHint = Builder.Box("MsgEmoHint", "", "Tap your emoticon to change it.");
		gc.msgEmoHint.gameObject.AddComponent<PopupMenu>().listItemCanBeClicked = new List<Collider>();
		gc.msgEmoHint.gameObject.SetActive(false);

		// txtMsg and textInfo get LocalTextSetter, so they show keyed text and redraw on a
		// language switch.
		gc.txtMsg = Builder.Text("TextMsg", null, "", -8, -4.5f);
		gc.txtMsg.gameObject.AddComponent<LocalTextSetter>();
		gc.textInfo = Builder.Text("TextInfo", null, "", 0, 4.6f);
		gc.textInfo.gameObject.AddComponent<LocalTextSetter>();
		gc.textDebug = Builder.Text("TextDebug", null, "", -6, 0);
		gc.textDebug.maxChars = 500;
		gc.textDebug.gameObject.SetActive(false);

		gc.goInGameGUI = Builder.Go("InGameGUI", null, 0, 0);
		Transform gui = gc.goInGameGUI.transform;
		Builder.Button("ButtonPause", gui, go, "PauseClicked", "||", 6, 4.5f);
		// The + button messages MenuHandler's object, not GameController, with InviteFriends.
		gc.goFriendAdd = Builder.Button("ButtonFriendAdd", gui, menu.gameObject, "InviteFriends", "+", 5, 4.5f).gameObject;
		InGameLeaderboard board = Builder.Add<InGameLeaderboard>("InGameLeaderboard", null, 4.5f, 1);
		// One score text per ePieceColor 0 to 3, at y 0, -0.4, -0.8, -1.2 below the leaderboard
		// origin.
		board.textScores = new tk2dTextMesh[4];
		for (int i = 0; i < 4; i++) {
			board.textScores[i] = Builder.Text("Score-" + (ePieceColor)i, board.transform, "", 0, -0.4f * i);
		}
		BuildChatBox(gui);

		// Pause menu: OK and X are hidden, and Resume and Quit message GameController.
		MessageBox pause = Builder.Box("MenuPause", "Paused", "");
		pause.bDisableDuringDestroy = true;
		pause.buttonAccept.gameObject.SetActive(false);
		pause.buttonCancel.gameObject.SetActive(false);
		Builder.Button("ButtonResume", pause.panelTransform, go, "ResumeClicked", "Resume", 0, 0.5f);
		// textPauseQuit is the LocalTextSetter on the Quit label, the first tk2dTextMesh under
		// that button.
		gc.textPauseQuit = Builder.Button("ButtonQuit", pause.panelTransform, go, "QuitClicked", "Quit", 0, -0.5f)
			.GetComponentInChildren<tk2dTextMesh>().gameObject.AddComponent<LocalTextSetter>();
		gc.goMenuPause = pause.gameObject;
		pause.gameObject.SetActive(false);

		gc.emoSetter = BuildEmoSetter(go);
		gc.myFeedback = BuildFeedback();
		BuildSideNotif();

		// The invite prompt's OK, built with no target, is pointed at MenuHandler's InviteFriends.
		menu.msgInviteFriendPrompt = Builder.Box("MsgInviteFriend", "Invite", "Invite a friend to this game?");
		menu.msgInviteFriendPrompt.buttonAccept.sendMessageTarget = menu.gameObject;
		menu.msgInviteFriendPrompt.buttonAccept.SendMessageOnClickMethodName = "InviteFriends";
	}

	/// <summary>
	/// Chat box at (5, -3) under the GUI. Input changes go to ChatBox's TextEntered, and one button
	/// with open and close sprites sends ButtonClicked.
	/// </summary>
	static void BuildChatBox(Transform parent)
	{
		ChatBox chat = Builder.Add<ChatBox>("ChatBox", parent, 5, -3);
		chat.trPanel = Builder.Go("ChatPanel", chat.transform, 0, 1).transform;
		chat.textData = Builder.Text("ChatText", chat.trPanel, "", 0, 1);
		chat.textInput = Builder.Add<tk2dUITextInput>("ChatInput", chat.trPanel, 0, 0);
		chat.textInput.sendMessageTarget = chat.gameObject;
		chat.textInput.SendMessageOnTextChangeMethodName = "TextEntered";
		tk2dUIItem button = Builder.Button("ButtonChat", chat.transform, chat.gameObject, "ButtonClicked", null, 0, 0);
		chat.spriteButtonChatOpen = Builder.Sliced("ChatOpen", button.transform, "chat_open", 0, 0);
		chat.spriteButtonChatClose = Builder.Sliced("ChatClose", button.transform, "chat_close", 0, 0);
	}

	static EmoSetter BuildEmoSetter(GameObject gc)
	{
		MessageBox box = Builder.Box("EmoSetter", "Emoticons", "");
		box.bDisableDuringDestroy = true;
		EmoSetter setter = box.gameObject.AddComponent<EmoSetter>();
		// OK and X send EmoSelDone and EmoSelCancelled to the box object carrying EmoSetter.
		box.buttonAccept.sendMessageTarget = box.gameObject;
		box.buttonAccept.SendMessageOnClickMethodName = "EmoSelDone";
		box.buttonCancel.sendMessageTarget = box.gameObject;
		box.buttonCancel.SendMessageOnClickMethodName = "EmoSelCancelled";
		setter.trHighlight = Builder.Sprite("EmoHighlight", box.panelTransform, "highlight", 0, 10).transform;
		// Eight icons in two rows of four. x = -1.5 + i % 4 gives -1.5, -0.5, 0.5, 1.5; i 0 to 3
		// sit at y 0.5, i 4 to 7 at -0.5. Sprites are named after eEmoId, e.g. "Wink".
		for (int i = 0; i < (int)eEmoId.Count; i++) {
			tk2dUIItem item = Builder.Button("Emo-" + (eEmoId)i, box.panelTransform, null, null, null, -1.5f + i % 4, i < 4 ? 0.5f : -0.5f);
			item.gameObject.AddComponent<EmoSetIcon>();
			Builder.Sliced("Sprite", item.transform, ((eEmoId)i).ToString(), 0, 0);
		}
		box.gameObject.SetActive(false);
		return setter;
	}

	static GamerFeedback BuildFeedback()
	{
		MessageBox box = Builder.Box("Feedback", "Rate Ludo Friends", "How do you like the game?");
		box.bDisableDuringDestroy = true;
		box.buttonAccept.gameObject.SetActive(false);
		GamerFeedback feedback = box.gameObject.AddComponent<GamerFeedback>();
		// Display stars at x -1, 0, 1.
		feedback.listStars = new tk2dSprite[3];
		for (int i = 0; i < 3; i++) {
			feedback.listStars[i] = Builder.Sprite("StarSprite" + (i + 1), box.panelTransform, "star", -1 + i, -0.5f);
		}
		// Button i (1 to 3) sits at x i-2, showing i small stars 0.3 apart. Its FeedbackStar of
		// type i receives Clicked on its own object.
		for (int i = 1; i <= 3; i++) {
			tk2dUIItem item = Builder.Button("Star" + i, box.panelTransform, null, "Clicked", null, -1 + (i - 1), -0.5f);
			item.sendMessageTarget = item.gameObject;
			FeedbackStar star = item.gameObject.AddComponent<FeedbackStar>();
			star.starType = (FbStarType)i;
			star.listStars = new tk2dSprite[i];
			for (int j = 0; j < i; j++) {
				star.listStars[j] = Builder.Sprite("Star", item.transform, "star", 0.3f * j, 0);
			}
			star.gamerFb = feedback;
		}
		box.gameObject.SetActive(false);
		return feedback;
	}

	static void BuildSideNotif()
	{
		// Left and right slides both start at the origin; the name rides the left, the photo the
		// right, which has its own AudioSource.
		SideNotif notif = Builder.Add<SideNotif>("SideNotif", null, 0, 0);
		notif.gameObject.AddComponent<AudioSource>();
		notif.trLeftSlide = Builder.Go("LeftSlide", notif.transform, 0, 0).transform;
		notif.trRightSlide = Builder.Go("RightSlide", notif.transform, 0, 0).transform;
		notif.trRightSlide.gameObject.AddComponent<AudioSource>();
		notif.textName = Builder.Text("SideNotifName", notif.trLeftSlide, "", 0, 0);
		notif.spritePhoto = Builder.Sprite("SideNotifPhoto", notif.trRightSlide, "photo", 0, 0);
	}
}
