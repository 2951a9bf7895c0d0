/*
 * Runs one networked four-seat Ludo-style match: it builds the board and piece spawners, takes
 * dice rolls, moves the turn between seated colors, scores each color and decides when the game
 * ends. Board state moves through room custom properties. GetBoardAsCustomProperties packs the
 * seats, piece positions, turn, last move, result and winner into short keys.
 * SetBoardByCustomProperties parses incoming keys into the server* fields and raises
 * bServerSyncPending, and ServerSync later applies those fields to the local pieces, turn and
 * result. Update services the network client every frame and drives the match loop: state changes,
 * turn timeouts, the master client's Red bot, removing inactive players and the end-of-game
 * dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using ExitGames.Client.Photon;
using Parse;


public class GameController : MonoBehaviour {
	public static string strVersion = "0.1.172";
	public static string strPhotonAppId = "YOUR_PHOTON_APP_ID";
	/// <summary>
	/// Threshold used in two ways: UpdateScores closes the room once any color's score exceeds it,
	/// and the abandon result and pause/quit dialogs treat a local score above it as a win or a
	/// resignation.
	/// </summary>
	public static int scoreEnoughToDeclareWinner = 25;
	public static bool soundEnabled;		
	public static bool musicEnabled;
	public static int coinToGift = 50;
	public static int coinToAskFor = 50;
	public static int adCoinGain = 150;
	/// <summary>
	/// Deducted once in Update when the state switches from SwitchToGame to InGame, and credited
	/// back through AddCoin when the local player wins or is left as the winner of an abandoned
	/// game.
	/// </summary>
	public static int coinToPlayGame = 50;
	/// <summary>
	/// The master client writes this into the Red seat as "&lt;id&gt;-0" in AssignMeColor, so the
	/// Red color is played by BotDiceMove.
	/// </summary>
	public static string strBotFbID = "0000000000";
	public static string appName = "Ludo Friends";
	public static string itunesAppId = "111111";
	public static string appUrlLink="http://board-games.example/apps";
	public static string androidAppLink="market://details?id=com.example.ludo";

	/// <summary>
	/// Read by JoinARoom; a room is joined by this name only when bInviteAccepted is true, and both
	/// strings are cleared after the join is requested.
	/// </summary>
	public static string invitedRoomName=string.Empty;
	public static string inviterName=string.Empty;

	public static bool bInviteAccepted=false;

	/// <summary>
	/// Created in UserLoggedIn; most members below dereference it without a null check, so they
	/// must only run after login has created it.
	/// </summary>
	protected internal LudoClient GameClientInstance { get; set; }	
	/// <summary>
	/// Moves LoadAssets -&gt; SwitchToGame (lobby joined or NewGameMsg) -&gt; InGame (Update, once
	/// the client reports GameIsLoaded) -&gt; Menu (room lost or left).
	/// </summary>
	public GameState CurrentState = GameState.LoadAssets;

	/// <summary>
	/// Total means no turn has been assigned yet; AssignMeColor replaces any value of 4 or more
	/// with Blue.
	/// </summary>
	[HideInInspector] public ePieceColor turnColor=ePieceColor.Total; 
	[HideInInspector] public ePieceColor wonColor=ePieceColor.White; 
	public eGameResult result = eGameResult.NotFinished;
	public bool bPaused = false;	
	/// <summary>
	/// Static handle set in Awake, so other components and the static helpers reach the single
	/// active controller through it.
	/// </summary>
	public static GameController instance;	
	public  Transform trBoard;
	public Transform trButtonPanel;
	public TurnTimer ttimer;
	public LudoDice dice;
	public GameObject goButtonPass;
	public MessageBox msgPassTurn;
	bool passHintShown = false;
	public MessageBox msgEmoHint;
	bool emoHintShown = false;
	float emoHintShowTime = 5.0f;
	/// <summary>
	/// Filled once by InitializeBoard with three rows per side, twelve in all, stored in side-major
	/// order (side * 3 + row), which the linking step relies on.
	/// </summary>
	List<PlaceRow> listRows = new List<PlaceRow>();
	List<PreSpawnPlace> listSpawners = new List<PreSpawnPlace>();
	[HideInInspector] public bool moveAvailable = false;
	/// <summary>
	/// 0 means no roll is waiting to be played, 1-6 is the current roll, and 7 is set by PassTurn
	/// and RemoveInactiveUser so the turn advances like any non-6 roll.
	/// </summary>
	[HideInInspector] public int diceNumToMove =  0;
	public GameObject goTurnHighlight;

	/// <summary>
	/// Messages wait here; Update shows the head of the queue only when txtMsg has no running
	/// tween, so each message slides in after the previous one has slid out.
	/// </summary>
	List<string> msgQueue = new List<string>();
	public tk2dTextMesh txtMsg;
	/// <summary>
	/// Half the visible width in world units; Awake derives it from the orthographic half-height
	/// times the aspect ratio. Example: 1024x768 with size 5 gives 1024*5/768 = 6.67.
	/// </summary>
	float camOrthoSizeX;

	/// <summary>
	/// One entry per color index 0-3 in the form "&lt;user id&gt;-&lt;player id&gt;"; an empty
	/// string marks a free seat. Serialized under the "as" key and split on '-' in Update to find
	/// the player.
	/// </summary>
	List<string> assignedPlayers= new List<string>();
	public ePieceColor myPieceColor = ePieceColor.White;

	public tk2dSprite boardSprite;
	public GameObject goInGameGUI;
	public tk2dTextMesh textInfo;
	private bool lookingForRandomJoin;	// this is false when we dont look for a random room anymore (doesnt mean were in one)
	private float roomJoinWaitTime;		// used to delay room-random-join in case your peers created one and wait "for you".
	
	/// <summary>
	/// Raw per-color strings from room properties, "&lt;pos&gt;;&lt;pos&gt;;...;&lt;emo id&gt;;".
	/// ServerSync applies them only when all four are present, because the list index stands for
	/// the color index.
	/// </summary>
	List<string> listServerPieces=new List<string>();
	/// <summary>
	/// Set by SetBoardByCustomProperties whenever the local turn color is not the local player's
	/// color; ServerSync clears it, and DiceRolled and Update use it to replay remote rolls and
	/// moves.
	/// </summary>
	[HideInInspector] public bool bServerSyncPending=false;
	/// <summary>
	/// Counts down in Update while the local player is alone in an open room; when it reaches zero
	/// the invite prompt is shown once.
	/// </summary>
	float invitePromptShowTime = 15.0f;
	bool bInvitePromptShown = false;

	void Awake () 
	{
		instance = this;
		// Must run before any HideMessage call, since hiding moves the text to twice this value
		// off the left edge.
		camOrthoSizeX=Screen.width*Camera.main.orthographicSize/Screen.height;
		menuHandler= (MenuHandler)FindObjectOfType(typeof(MenuHandler));

		Application.runInBackground=true;
		CustomTypes.Register();

		goInGameGUI.SetActive(false);
		dice.gameObject.SetActive(false);
		HideMessage();
		goButtonPass.SetActive(false);
		// Seeds four empty seats so assignedPlayers can be indexed by color before any room
		// properties arrive.
		for (int i=0; i<4; i++) {
			assignedPlayers.Add(string.Empty);
		}

		LeanTween.init();

		menuHandler.msgInviteFriendPrompt.gameObject.SetActive(false);
		invitePromptShowTime = 15.0f;

	}

	/// <summary>
	/// Finds the starting place of a color by scanning the rows; returns null before
	/// InitializeBoard has run or when no starting row has that color.
	/// </summary>
	public PiecePlace GetStartingPlace(ePieceColor pColor){
		foreach (PlaceRow row in listRows) {
			if(null!=row.placeStarting && row.placeStarting.pColor == pColor){
				return row.placeStarting;
			}
		}
		return null;
	}

	/// <summary>
	/// Handles a finished roll for turnColor, whether local or replayed from the room. It stores
	/// the roll, blocks further rolls, asks every piece of that color whether the roll moves it,
	/// and for the local turn decides whether the pass button is needed.
	/// </summary>
	public void DiceRolled(int numRolled){
		diceNumToMove = numRolled;
		dice.canRoll = false;
		moveAvailable = true;
		bool validMovePossible=false;
		bool noSpawned=false;
		bool allHome =true;
		// One pass over the turn color's pieces sets three flags: validMovePossible if any spawned
		// piece accepts the move, noSpawned if any piece is still unspawned, and allHome stays
		// true only when every piece reports IsTowardsHome.
		for (int i=0; i<listSpawners.Count; i++) {
			if(listSpawners[i].pColor== turnColor){
				for (int j=0; j<listSpawners[i].listPieces.Count; j++) {
					if(listSpawners[i].listPieces[j].IsSpawned()){
						bool isValid=listSpawners[i].listPieces[j].CalculateMove(diceNumToMove);
						if(!validMovePossible && isValid){
							validMovePossible=true;
						}
					}
					if(!listSpawners[i].listPieces[j].IsSpawned()){
						noSpawned=true;
					}
					if(!listSpawners[i].listPieces[j].IsTowardsHome()){
						allHome=false;
					}
				}
			}
		}
		if (GameClientInstance.IsMyTurn) {
			// A 6 with an unspawned piece counts as a valid move because that piece can enter.
			// Example: roll 4 with all pieces unspawned leaves it false and the pass button shows;
			// roll 6 in the same position does not.
			if(!validMovePossible && diceNumToMove == 6  && noSpawned){
				validMovePossible=true;
			}
			
			if(!validMovePossible || allHome){
				goButtonPass.SetActive(true);
			}
		}

		// The board is dimmed while a piece is being chosen; PieceMoveFinished and ServerSync set
		// it back to white.
		boardSprite.color = new Color(0.5f,0.5f,0.5f,1.0f);
		// Only the local player's own spawner accepts touches, even when the roll belongs to
		// another color.
		foreach (PreSpawnPlace spwn in listSpawners) {
			if(spwn.pColor == myPieceColor){
				spwn.EnableTouch();
			}
			else{
				spwn.DisableTouch();
			}
		}
		// Replays a remote move: when a sync is pending and serverPieceMoved names a real piece
		// index (0 or more), a TouchUp is sent to that piece of the turn color so the same move
		// plays here. The break leaves only the piece loop.
		if (bServerSyncPending && serverPieceMoved >=0) {
			for (int i=0; i<listSpawners.Count; i++) {
				if(listSpawners[i].pColor==turnColor){
					for (int j=0;j<listSpawners[i].listPieces.Count; j++) {
						if(listSpawners[i].listPieces[j].index==serverPieceMoved){
							listSpawners[i].listPieces[j].SendMessage("TouchUp");
							break;
						}
					}
				}
			}
		}
		// On the local turn every piece that can use the roll shows its spinner, and the room is
		// told "-1;<roll>", where -1 marks a roll with no piece chosen yet.
		if (GameClientInstance.IsMyTurn) {
			for (int iS=0; iS<listSpawners.Count; iS++) {
				if(listSpawners[iS].pColor==myPieceColor){
					for (int j=0;j<listSpawners[iS].listPieces.Count; j++) {
						if(listSpawners[iS].listPieces[j].HasValidMove(diceNumToMove)){
							listSpawners[iS].listPieces[j].goSpinner.SetActive(true);
						}
					}
				}
			}
			
			clientPieceMove = "-1;"+diceNumToMove;
			GameClientInstance.SaveBoardToProperties();
		}
		// The first time the pass button appears, the hint popup opens and the shown flag is
		// stored in player prefs so it does not open again.
		if (goButtonPass.activeSelf && !passHintShown) {
			passHintShown = true;
			MatchConfig.PlayerPrefSave("_PASS_HINT_SHOWN_","1");
			msgPassTurn.gameObject.SetActive(true);
		}
	}

	void HidePassHint(){
		if (null != msgPassTurn && msgPassTurn.gameObject.activeSelf) {
			msgPassTurn.Cancelled();		
		}
	}

	void HideEmoHint(){
		if (null != msgEmoHint && msgEmoHint.gameObject.activeSelf) {
			msgEmoHint.Cancelled();		
		}
	}
	
	/// <summary>
	/// Produces the bot's roll and appends it to the given history. turnColor must already be the
	/// rolling color, because it decides whether any piece is spawned.
	/// </summary>
	public int GetDiceNumToRoll(List<int> listDiceRolls){
		bool hasSpawnedPiece=false;
		for (int i=0; i<listSpawners.Count; i++) {
			if(listSpawners[i].pColor== turnColor){
				for (int j=0; j<listSpawners[i].listPieces.Count; j++) {
					if(listSpawners[i].listPieces[j].IsSpawned()){
						hasSpawnedPiece=true;
						break;
					}
				}
			}
		}
		int diceNumToRoll=0;
		if (hasSpawnedPiece) {
			// Random.Range with ints excludes the upper bound, so it yields 1-999; modulo 6 gives
			// 0-5 and the result is 1-6. With nothing spawned the roll is forced to 6 so a piece
			// can enter.
			diceNumToRoll= 1 +Random.Range(1,1000)%6;
		}
		else{
			diceNumToRoll= 6;
		}
		
		// The history is checked before the append, so it stays at ten entries. At ten the oldest
		// is dropped, and if none of the remaining nine is a 6 this roll becomes 6.
		if (listDiceRolls.Count==10) {
			listDiceRolls.RemoveAt(0);
			if(!listDiceRolls.Contains(6)){
				diceNumToRoll=6;
			}
		}
		// A third identical roll in a row is bumped by one, wrapping 6 to 1. Example: history
		// ending 3,3 and a new 3 gives 4; ending 6,6 and a new 6 gives 1.
		if (listDiceRolls.Count>1 && diceNumToRoll == listDiceRolls[listDiceRolls.Count-1] && diceNumToRoll==listDiceRolls[listDiceRolls.Count-2]) {
			diceNumToRoll++;
			if(diceNumToRoll>6){
				diceNumToRoll=1;
			}
		}
		listDiceRolls.Add(diceNumToRoll);
		
		return diceNumToRoll;
	}

	/// <summary>
	/// Decides a completed game once. Colors are checked in index order 0-3, only for seated
	/// colors, and the first whose pieces are all isAtHome wins; a color with no pieces counts as
	/// all home. Later calls return at once because result is no longer NotFinished.
	/// </summary>
	public void CheckResult(){
		if (result != eGameResult.NotFinished) {
			return;		
		}
		for (int i=0; i<4; i++) {
			ePieceColor pColor = (ePieceColor)i;
			if(assignedPlayers[i].Length>0){
				for (int j=0; j<listSpawners.Count; j++) {
					if(listSpawners[j].pColor==pColor ){
						bool allHome= true;
						for (int k=0; k<listSpawners[j].listPieces.Count; k++) {
							if(!listSpawners[j].listPieces[k].isAtHome ){
								allHome=false;
								break;
							}
						}
						if (allHome) {
							result=eGameResult.Completed;
							wonColor=pColor;
							if (myPieceColor == wonColor) {
								MenuHandler.myProfile.Won++;
							} else {
								MenuHandler.myProfile.Lost++;							
							}
							MenuHandler.myProfile.TotalPlayed++;
							// Scores are refreshed before reading the local score so the points
							// added to the profile and sent by UpdateScore reflect the final
							// board.
							UpdateScores();
							int score =InGameLeaderboard.instance.GetScore(myPieceColor);
							MenuHandler.myProfile.TotalPoints+=score;
							MenuHandler.DataStatus=UserDataUpdateStatus.NotUpdated;

							MenuHandler.UpdateScore(MenuHandler.regionSelected,score);

							// The finished room is closed and hidden so it drops out of
							// matchmaking.
							if (GameClientInstance.CurrentRoom.IsOpen) {
								GameClientInstance.CurrentRoom.IsOpen=false;
								GameClientInstance.CurrentRoom.IsVisible=false;
							}

							// Send Analytics.
							Dictionary<string, string> dimensions = new Dictionary<string, string> {
								{ "Won", (myPieceColor == wonColor).ToString() }
								};
							ParseAnalytics.TrackEventAsync("Result", dimensions);

						}
						break;
					}
				}
				if (result != eGameResult.NotFinished) {
					break;			
				}
			}
		}
	}

	/// <summary>
	/// Walks the color indices twice around (0-7 mapped to 0-3), skipping until it passes
	/// turnColor, then returns the first seated color. Example: turnColor index 1 with seats 0 and
	/// 3 filled checks 2, 3 and returns 3. If only the current seat is filled it wraps back to
	/// itself; if turnColor is 4 or more it returns Total.
	/// </summary>
	private ePieceColor FindNextColor() {
		int totalColors=4;
		bool previous=false;
		for (int i=0; i<2 * totalColors; i++) {
			ePieceColor nextColor = (ePieceColor)((i<totalColors)?i:i-totalColors);
			if(!previous){
				if(nextColor==turnColor){
					previous=true;
				}
			}
			else{
				if(assignedPlayers[(int)nextColor].Length>0){
					return nextColor;
				}
			}
		}
		return ePieceColor.Total;
	}

	/// <summary>
	/// Completes a move or a pass (pc is null for a pass): any pending server state is applied, the
	/// local player's move is recorded as "&lt;piece index&gt;;&lt;roll&gt;" or "-2;&lt;roll&gt;",
	/// the turn advances unless the roll was 6, and the dice and timer are reset for whoever plays
	/// next.
	/// </summary>
	public void PieceMoveFinished(Piece pc){
		if (GameClientInstance.LocalPlayer.IsMasterClient) {
			waitBotMove=true;		// so bot doesnt start right-away
		}
		// Kept to tell after the move whether the turn changed hands; that flag restarts the timer
		// and can queue the bot.
		ePieceColor prevTurnColor = turnColor;
		for (int iS=0; iS<listSpawners.Count; iS++) {
			if(listSpawners[iS].pColor==turnColor){
				for (int j=0;j<listSpawners[iS].listPieces.Count; j++) {
					listSpawners[iS].listPieces[j].goSpinner.SetActive(false);
				}
			}
		}

		int diceNumMoving = diceNumToMove;
		// Applying server state first means the turn advance below starts from the authoritative
		// turn color.
		if (bServerSyncPending) {
			ServerSync();
		}

		if (GameClientInstance.IsMyTurn) {
			if(null==pc){
				clientPieceMove = "-2;"+diceNumToMove;
			}
			else{
				clientPieceMove = pc.index+";"+diceNumToMove;
			}
			if(diceNumToMove == 6){
				// turn doesnt change for 6.
			}
			else if (diceNumToMove>0 || null==pc) {
				ePieceColor nextColor = FindNextColor();
				if (nextColor!=ePieceColor.Total) {
					ShowDebugText(" *** Turn for "+nextColor.ToString() +" *** ");
					turnColor = nextColor;
					UpdateTurnHighlight();
				}
			}
			bool nextUserTurn= prevTurnColor != turnColor;
			CheckResult();
			// A zero roll at this point means nothing was played, so nothing is published.
			if (diceNumToMove != 0) {
				GameClientInstance.SaveBoardToProperties();			
			}
			diceNumToMove = 0;
			moveAvailable = false;
			dice.canRoll = true;
			boardSprite.color = Color.white;
			goButtonPass.SetActive(false);
			// IsMyTurn is read again after the turn may have moved; on a 6 the same player keeps
			// the dice and gets a fresh prompt and timer.
			if(GameClientInstance.IsMyTurn){
				dice.ShowPrompt();
				ttimer.ShowTimer(30,nextUserTurn);
			}
			else{
				HideMessage();
			}
			// Queues the bot only when the turn has just moved to Red; Update starts BotDiceMove
			// on the master client.
			if (nextUserTurn && turnColor == ePieceColor.Red) {
				botMovePending = true;
			}
		}
		UpdateScores();
		
		// Cleared last so a waiting BotDiceMove resumes only after the move, sync and score update
		// above are done.
		waitBotMove=false;
	}

	/// <summary>
	/// Tweens the highlight to the turn color's spawner, slightly in front (z - 0.01), and tints
	/// it. Any running tween is cancelled first so quick turn changes do not fight; nothing happens
	/// if no spawner has that color.
	/// </summary>
	void UpdateTurnHighlight(){
		for (int i=0; i<listSpawners.Count; i++) {
			if(listSpawners[i].pColor == turnColor){
				if(LeanTween.isTweening(goTurnHighlight)){
					LeanTween.cancel(goTurnHighlight);
				}
				Vector3 pos = listSpawners[i].transform.position;
				pos.z-=0.01f;
				LeanTween.move(goTurnHighlight,pos,0.2f);
				goTurnHighlight.GetComponent<tk2dSprite>().color=Piece.GetColor(turnColor);
				break;
			}
		}
	}

	/// <summary>
	/// Only queues the text and starts the slide-out; Update shows queued messages once the
	/// slide-out tween ends.
	/// </summary>
	public void ShowMessage(string msg){
		msgQueue.Add(msg);
		LeanTween.cancel(txtMsg.gameObject);
		HideMessage();
	}

	public void HideMessage(){
		// Slides the message to -2 * camOrthoSizeX, which is past the left edge of the view.
		LeanTween.moveX(txtMsg.gameObject,-camOrthoSizeX*2,0.3f);
	}

	/// <summary>
	/// If login already happened the connect flow starts straight away; otherwise UserLoggedIn must
	/// be started from elsewhere.
	/// </summary>
	void Start () {
		ShowInfo("INFO_LOGGING_IN",null);
		
		if (FB.IsLoggedIn) {
			StartCoroutine(UserLoggedIn());
		}

		// Screens wider than 4:3 shift the button panel right by 0.15. Example: 16:9 gives 16*3 =
		// 48 > 9*4 = 36, so it shifts.
		if (Screen.width*3 > Screen.height*4) {
			Vector3 currPos=trButtonPanel.position;
			currPos.x+=0.15f;
			trButtonPanel.position = currPos;		
		}
		passHintShown= MatchConfig.PlayerPrefLoad("_PASS_HINT_SHOWN_").Equals("1");
		emoHintShown= MatchConfig.PlayerPrefLoad("_EMO_HINT_SHOWN_").Equals("1");
	}		

	bool passTurnClicked = false;
	/// <summary>
	/// Only raises a flag; Update runs PassTurn on the next frame, and only on the local player's
	/// turn.
	/// </summary>
	void PassTurnClicked(){
		passTurnClicked = true;
	}

	/// <summary>
	/// Gives up the local turn: it cancels any roll, disables touches and finishes the turn with no
	/// piece. The roll of 7 makes PieceMoveFinished treat it as a non-6 roll and record "-2;7".
	/// </summary>
	void PassTurn(){
		ShowDebugText("PassTurn: current turn for "+turnColor.ToString());
		HidePassHint();
		if (!GameClientInstance.IsMyTurn) {
			ShowDebugText("PassTurn: not my turn, returning."+bGameStarted.ToString()+","+myPieceColor.ToString()+","+turnColor.ToString());
			return;
		}
		dice.CancelDiceRoll();
		diceNumToMove = 7;
		dice.canRoll = false;
		moveAvailable = false;
		goButtonPass.SetActive(false);
		foreach (PreSpawnPlace spwn in listSpawners) {
			spwn.DisableTouch();
		}
		PieceMoveFinished(null);
	}

	/// <summary>
	/// Run by the master client when the seated player whose turn it is has gone. It publishes a
	/// pass and syncs server state first, then picks the next color while the leaving seat is still
	/// assigned, frees the seat, deactivates that spawner and hands the turn on.
	/// </summary>
	void RemoveInactiveUser(){
		ShowDebugText("RemoveInactiveUser");
		dice.CancelDiceRoll();
		diceNumToMove = 7;
		dice.canRoll = false;
		foreach (PreSpawnPlace spwn in listSpawners) {
			spwn.DisableTouch();
		}
		
		clientPieceMove = "-2;"+diceNumToMove;
		ServerSync();

		// When FindNextColor finds no seated color, nothing below runs and the seat stays
		// assigned.
		ePieceColor nextColor = FindNextColor();
		if (nextColor!=ePieceColor.Total) {
			assignedPlayers[(int)turnColor]=string.Empty;
			for (int i=0; i<listSpawners.Count; i++) {
				if(listSpawners[i].pColor== turnColor){
					listSpawners[i].Deactivate();
					break;
				}
			}

			ShowDebugText(" *** Turn for "+nextColor.ToString() +" *** ");
			turnColor = nextColor;
			UpdateTurnHighlight();
			CheckResult();
			GameClientInstance.SaveBoardToProperties();			
			diceNumToMove = 0;
			moveAvailable = false;
			dice.canRoll = true;
			boardSprite.color = Color.white;
			goButtonPass.SetActive(false);
			if(GameClientInstance.IsMyTurn){
				dice.ShowPrompt();
				ttimer.ShowTimer(30,true);
			}
			else{
				HideMessage();
			}
			UpdateScores();

			// next turn is from server.
			if (turnColor == ePieceColor.Red) {
				botMovePending = true;
			}
		}
	}

	bool boardInitialized=false;
	int turnIndex = 0;
	/// <summary>
	/// Builds the board once. myPieceColor must be set first, because it rotates the board sprite
	/// and shifts the color of every side and spawner so the local player's color lands in the same
	/// screen position.
	/// </summary>
	protected internal void InitializeBoard(){
		if (boardInitialized) {
			return;
		}
		boardInitialized = true;
		ShowDebugText("InitializeBoard");
		boardSprite.gameObject.SetActive(true);

		Object ob = Resources.Load ("PlaceRow");
		float distance = PiecePlace.PiecePlaceSize;
		
		// 90 degrees per color index; color 0 leaves the sprite unrotated.
		boardSprite.transform.localEulerAngles=new Vector3(0,0,90*(int)myPieceColor);
		// The shared place counter restarts at 0 before any row creates its places.
		PiecePlace.placeIndex=0;
		for (int c=0; c<4; c++) {
			ePieceColor currColor=ePieceColor.White;
			switch (c) {
			case 0:
				currColor =ePieceColor.Blue;
				break;
			case 1:
				currColor =ePieceColor.Red;
				break;
			case 2:
				currColor =ePieceColor.Green;
				break;
			case 3:
				currColor =ePieceColor.Yellow;
				break;
			}
			// Shifts the base side color by the local color's index, modulo 4, matching the sprite
			// rotation above.
			currColor = (ePieceColor)(((int)currColor+ ((int)myPieceColor)) % 4);
			// Each side gets three rows: r=0 starting, r=1 towards-home, r=2 normal. Odd sides are
			// vertical and sit 7 places out on x, even sides 7 places out on y; sides 0 and 1 take
			// the positive sign. Example: side 0 rows sit at x = -1, 0, +1 places and y = -7
			// places.
			for (int r=0; r<3; r++) {
				bool isVertical = c%2==1;
				bool isPositive = c<2;
				
				Vector3 startPos=Vector3.zero;
				if(isVertical){
					startPos = new Vector3(-7*distance* (isPositive?1:-1),(1-r)*distance * (isPositive?1:-1),0);
				}
				else{
					startPos = new Vector3((r-1)*distance* (isPositive?1:-1),-7*distance * (isPositive?1:-1),0);
				}
				startPos.x+=trBoard.position.x;
				startPos.y+=trBoard.position.y;
				
				PlaceRow row = ((GameObject)Instantiate (ob,startPos,Quaternion.identity)).GetComponent<PlaceRow>();
				if(r==0){
					row.SetData(eRowType.Starting,isVertical,isPositive,currColor,currColor);
				}
				else if(r==1){
					row.SetData(eRowType.TowardsHome,isVertical,isPositive,currColor,currColor);
				}
				else{
					row.SetData(eRowType.Normal,isVertical,isPositive,currColor,currColor);
				}
				row.name="Row-"+currColor.ToString() +"-"+row.rType.ToString();
				listRows.Add (row);
				row.transform.parent=trBoard;
			}
		}
		
		// Links the rows into a path using their side-major order. A starting row's last place
		// points to the last place of the row five ahead (row 0 -> row 5, row 3 -> row 8, wrapping
		// mod 12). The other rows' first place points to the previous row's first place (row 1 ->
		// row 0, row 2 -> row 1).
		for (int i=0; i<listRows.Count; i++) {
			PlaceRow row = listRows[i];
			if(row.rType == eRowType.Starting){
				PlaceRow rowNextColor = listRows[(i+5)%listRows.Count];
				row.GetLastPlace().AddNextPlace(rowNextColor.GetLastPlace());
			}
			else if (row.rType == eRowType.TowardsHome) {
				PlaceRow rowPrevColor = listRows[(i+listRows.Count-1)%listRows.Count];
				row.GetFirstPlace().AddNextPlace(rowPrevColor.GetFirstPlace());
			}
			else if (row.rType == eRowType.Normal) {
				PlaceRow rowPrevColor = listRows[(i+listRows.Count-1)%listRows.Count];
				row.GetFirstPlace().AddNextPlace(rowPrevColor.GetFirstPlace());
			}			
		}

		Object obPreSpawn = Resources.Load ("PreSpawnPlace");
		// The four spawners sit in the corners, 2.72 units from the board center on both axes, at
		// z -0.1 so they draw in front. i < 2 is on the left and even i is at the bottom; each
		// spawner gets its color with the same shift as the rows.
		for (int i=0; i<4; i++) {
			PreSpawnPlace spawner= ((GameObject)Instantiate (obPreSpawn,new Vector3(2.72f*((i<2)?-1:1)+ trBoard.position.x,
			                                                                        2.72f*((i%2==0)?-1:1)+ trBoard.position.y,
			                                                                        -0.1f),
			                                                 Quaternion.identity)).GetComponent<PreSpawnPlace>();

			ePieceColor currColor=ePieceColor.White;
			switch (i) {
			case 0:
				currColor =ePieceColor.Blue;
				spawner.photoPos = ePhotoPos.BottomLeft;
				break;
			case 1:
				currColor =ePieceColor.Red;
				spawner.photoPos = ePhotoPos.TopLeft;
				break;
			case 3:
				currColor =ePieceColor.Green;
				spawner.photoPos = ePhotoPos.TopRight;
				break;
			case 2:
				currColor =ePieceColor.Yellow;
				spawner.photoPos = ePhotoPos.BottomRight;
				break;
			}
			currColor = (ePieceColor)(((int)currColor+ ((int)myPieceColor)) % 4);
			spawner.CreatePieces(currColor);
			listSpawners.Add (spawner);
			spawner.transform.parent=trBoard;
		}

		dice.gameObject.SetActive(true);
	}

	/// <summary>
	/// Serializes the board for the room. Keys: "as" is every seat followed by ';'; each color name
	/// holds its pieces' movedPlace values and then the emo id, all ';'-terminated (example:
	/// "0;3;0;0;1;"); "tc" is the turn color, 0 until the game can start; "pm" is the last move;
	/// "gr" and "wn" are the result and winner bytes.
	/// </summary>
	protected internal ExitGames.Client.Photon.Hashtable GetBoardAsCustomProperties(bool isBotBoard){
		// Applying pending server state first keeps a stale local board from being written over
		// the room's newer one.
		if (bServerSyncPending) {
			ServerSync();		
		}
		ExitGames.Client.Photon.Hashtable allprop = new ExitGames.Client.Photon.Hashtable();
		
		string p = string.Empty;
		for (int i=0; i<assignedPlayers.Count; i++) {
			p +=assignedPlayers[i]+";";
		}
		allprop["as"]=p;

		if (listSpawners.Count>0) {
			// Looks up the spawner of each color index in turn, so a spawner must exist for each
			// of the four colors whenever the list is non-empty.
			for (int i=0; i<4; i++) {
				int k=0;
				for (; k<listSpawners.Count; k++) {
					if((int)listSpawners[k].pColor==i){
						break;
					}
				}
				string row = string.Empty;
				for (int j =0; j<listSpawners[k].listPieces.Count; j++) {
					row+=listSpawners[k].listPieces[j].movedPlace+";";
				}
				allprop[listSpawners[k].pColor.ToString()]=row + ((byte)listSpawners[k].emo.emoId)+";";
			}
		}
		if (GameClientInstance.GameCanStart) {
			allprop["tc"]= (byte)instance.turnColor;
		}
		else{
			allprop["tc"]= (byte)0;
		}
		if (!string.IsNullOrEmpty(clientPieceMove)) {
			allprop["pm"]=clientPieceMove;
		}
		else{
			allprop["pm"]=string.Empty;
		}
		allprop["gr"]= (byte)instance.result;
		allprop["wn"]= (byte)wonColor;
		// Bot boards are built by the master client on the bot's behalf, so the debug log and the
		// local info text are skipped.
		if (!isBotBoard) {
			ShowDebugText(string.Format("Saving Board Properties: {0}",
	                           ExitGames.Client.Photon.SupportClass.DictionaryToString(allprop)));
			instance.UpdateInGameTexts();
		}
		return allprop;
	}

	/// <summary>
	/// Scores each color from its pieces: -6 for an unspawned piece, movedPlace + 10 at home,
	/// movedPlace + 2 on the home stretch, otherwise movedPlace. Example: two unspawned, one at 8
	/// and one on the home stretch at 52 gives -12 + 8 + 54 = 50.
	/// </summary>
	void UpdateScores(){
		ShowDebugText("UpdateScores");
		for (int i=0; i<listSpawners.Count; i++) {
			int score=0;
			for (int j=0; j<listSpawners[i].listPieces.Count; j++) {
				if(!listSpawners[i].listPieces[j].IsSpawned()){
					score+= -6;
				}
				else if(listSpawners[i].listPieces[j].isAtHome){
					score+= 10+listSpawners[i].listPieces[j].movedPlace;
				}
				else if(listSpawners[i].listPieces[j].IsTowardsHome()){
					score+= 2+listSpawners[i].listPieces[j].movedPlace;
				}
				else{
					score+= listSpawners[i].listPieces[j].movedPlace;
				}
			}
			InGameLeaderboard.instance.UpdateScore(listSpawners[i].pColor,score); 
			// Once any color passes the threshold the room is closed, so no new player can join a
			// game already well under way.
			if (score> scoreEnoughToDeclareWinner) {
				if (GameClientInstance.CurrentRoom.IsOpen) {
					CloseRoom();
				}
			}
		}
	}

	/// <summary>
	/// Hides the room from matchmaking; the test room is kept open. Also hides the add-friend
	/// button and shows the closed notice.
	/// </summary>
	void CloseRoom() {
		GameClientInstance.CurrentRoom.IsVisible = false;
		if (!LudoClient.joinTestRoom) {
			GameClientInstance.CurrentRoom.IsOpen = false;
		}
		goFriendAdd.SetActive(false);
		ShowInfo("ROOM_CLOSE_MSG",null);
	}

	/// <summary>
	/// Applies the last parsed room state: piece positions, other players' emos, result, turn and
	/// winner, then resets the dice for the new turn. The flag is cleared first so calls made from
	/// here do not sync again.
	/// </summary>
	void ServerSync(){
		bServerSyncPending = false;
		ShowDebugText("ServerSync");
		// Positions are applied only when all four colors arrived, since list index i is read as
		// color i.
		if (listServerPieces.Count == 4) {
			for (int i=0; i<4; i++) {
				ePieceColor pColor = (ePieceColor)i;
				string[] parts = listServerPieces[i].Split(';');
				for (int j=0; j<listSpawners.Count; j++) {
					if(listSpawners[j].pColor == pColor){
						for (int k=0; k<listSpawners[j].listPieces.Count && k<parts.Length; k++) {
							byte bPos=0;
							// A token that fails to parse leaves position 0.
							byte.TryParse(parts[k],out bPos);
							listSpawners[j].listPieces[k].LoadServerPosition(bPos);
						}
						// Emo changes come only from other players' strings, so the local player's
						// own choice is not overwritten by an echo of the room state.
						if (myPieceColor != listSpawners[j].pColor) {
							if (parts.Length > listSpawners[j].listPieces.Count) {
								byte emoId=0;
								if(byte.TryParse(parts[listSpawners[j].listPieces.Count],out emoId)){
									eEmoId emoE = (eEmoId)emoId;
									listSpawners[j].ChangeEmo(emoE.ToString());
								}
							}
						}
						break;
					}
				}
			}
		}
		
		result = serverGameResult;

		turnColor = serverTurnColor;
		wonColor = serverWonColor;
		CheckResult();
		UpdateTurnHighlight();

		diceNumToMove = 0;
		moveAvailable = false;
		dice.canRoll = true;
		boardSprite.color = Color.white;
		if(GameClientInstance.IsMyTurn){
			dice.ShowPrompt();
			ttimer.ShowTimer(30,true);
		}
		UpdateInGameTexts();
		UpdateScores();

		// The bot is queued whenever the synced turn is Red; Update starts it only on the master
		// client.
		if (turnColor == ePieceColor.Red) {
			botMovePending = true;
		}
	}

	/// <summary>
	/// Reads room properties into local fields. calledByEvent false marks the initial load: it
	/// syncs first and leaves the room if the local user id already fills a seat (returning false).
	/// Otherwise it copies seats, stores the pieces and server fields for a later ServerSync,
	/// claims a seat if none is held, updates spawners and may start the game. Returns true when it
	/// did not leave.
	/// </summary>
	protected internal bool SetBoardByCustomProperties(ExitGames.Client.Photon.Hashtable customProps,bool calledByEvent){
		if (!calledByEvent) {
			ServerSync();
		}

		if (customProps.ContainsKey("as")) {
			string[] asPa = customProps["as"].ToString().Split(';');
			if(!calledByEvent){
				int isSameUser =0;
				for (int i=0; i<asPa.Length; i++) {
					if (asPa[i].Split('-')[0].Equals(FB.UserId)) {
						isSameUser++;
					}	
				}
				if(isSameUser>0){
					AbandonedClicked();
					return false;
				}
			}

			// The trailing ';' in "as" yields an extra empty element, which the Min drops.
			// Example: "a-1;;;b-2;" splits into five parts and only the first four are copied.
			for (int i=0; i<Mathf.Min(asPa.Length,assignedPlayers.Count); i++) {
				assignedPlayers[i]=asPa[i];			
			}
		}

		listServerPieces.Clear ();
		for (int i=0; i<4; i++) {
			ePieceColor pColor = (ePieceColor)i;
			if(customProps.ContainsKey(pColor.ToString())){
				listServerPieces.Add(customProps[pColor.ToString()].ToString());
			}
		}
		
		// The turn color is taken only as a byte below 4, so the Total marker from the room is
		// ignored.
		if (customProps.ContainsKey("tc") && customProps["tc"] is byte && (byte)customProps["tc"] < 4) {
			serverTurnColor = (ePieceColor)((byte)customProps["tc"]);
			ShowDebugText("Server Turn Color " + serverTurnColor.ToString());
		}
		
		// "pm" must be exactly "<int>;<int>" with a roll of 0-7 to replace the stored move; a
		// malformed value keeps the previous one. A missing key is read as a pass with no roll
		// (-2, 0).
		if (customProps.ContainsKey("pm")) {
			string[] valParts =customProps["pm"].ToString().Split(';');
			int pieceMoved;
			int diceRoll;
			if(valParts.Length == 2 && int.TryParse(valParts[0],out pieceMoved) && int.TryParse(valParts[1],out diceRoll)
			   && diceRoll >= 0 && diceRoll <= 7){
				serverPieceMoved = pieceMoved;
				serverDiceRoll = diceRoll;
				ShowDebugText("Piece Index " + serverPieceMoved + ", Server Dice Roll " + serverDiceRoll);
			}
		}
		else{
			serverPieceMoved=-2;
			serverDiceRoll=0;
		}
		// Result and winner are accepted only as bytes that are defined values of their enums.
		if (customProps.ContainsKey("gr") && customProps["gr"] is byte
		    && System.Enum.IsDefined(typeof(eGameResult), (eGameResult)((byte)customProps["gr"]))) {
			serverGameResult = ((eGameResult)((byte)customProps["gr"]));
		}	
		if (customProps.ContainsKey("wn") && customProps["wn"] is byte
		    && System.Enum.IsDefined(typeof(ePieceColor), (ePieceColor)((byte)customProps["wn"]))) {
			serverWonColor = ((ePieceColor)((byte)customProps["wn"]));
		}
		// Uses the local turn color before ServerSync has applied serverTurnColor; while it is the
		// local player's color no replay is queued.
		bServerSyncPending = !(turnColor== myPieceColor);

		// A color index of 4 or more means this client has no seat yet.
		if ((int)myPieceColor>=4) {
			AssignMeColor();
		}
		for (int i=0; i<assignedPlayers.Count; i++) {
			for (int j=0; j<listSpawners.Count; j++) {
				if((int)listSpawners[j].pColor==i){
					if(assignedPlayers[i].Length>0){
						listSpawners[j].Activate();
						listSpawners[j].UpdateFbData(assignedPlayers[i]);
					}
					else{
						listSpawners[j].Deactivate();
					}
					break;
				}
			}
		}
		// A pass (or no move key) has no piece animation to finish the replay, so the dice are
		// closed and the state is synced here.
		if (serverPieceMoved == -2) {
			dice.FinishRoll();
			ServerSync();
		}
		if (GameClientInstance.GameCanStart) {
			StartGame();
		}
		// The add-friend button hides when the room is full; otherwise it follows IsOpen, but only
		// when no popup is showing, or the single one is not a side notification in the middle of
		// animating.
		if (GameClientInstance.CurrentRoom.MaxPlayers == GameClientInstance.CurrentRoom.PlayerCount) {
			goFriendAdd.SetActive(false);
		}
		else if(MessageBox.listPopupZs.Count==0 || (MessageBox.listPopupZs.Count==1 && !SideNotif.instance.IsAnimating)) {
			goFriendAdd.SetActive(GameClientInstance.CurrentRoom.IsOpen);
		}
		instance.UpdateInGameTexts();
		return true;
	}

	/// <summary>
	/// Gate for player input: true only with a client connected to the game server, a game that can
	/// start, the InGame state, no pause and no result yet.
	/// </summary>
	public bool CanTakeAction() {
		if (GameClientInstance == null ) {
			ShowDebugText("No Clicking! GameInstance is null.");
			return false;
		}
		if (GameClientInstance.Server!=LoadBalancingClient.ServerConnection.GameServer) {
			return false;
		}
		if (!GameClientInstance.GameCanStart) {
			ShowDebugText("Sorry. Wait for Another Player.");
			return false;
		}
		if (CurrentState != GameState.InGame || bPaused || result != eGameResult.NotFinished) {
			return false;
		}
		return true;
	}

	public void JoinedGame() {
		ShowDebugText("JoinedGame " + GameClientInstance.CurrentRoom.Name);
	}


	/// <summary>
	/// Takes the first empty seat; if every seat is filled, myPieceColor keeps its current value.
	/// The seat is written as "&lt;user id&gt;-&lt;player id&gt;". The master client also puts the
	/// bot in Red, replacing whatever was there. The board is built only after the color is known,
	/// then the new seats are published.
	/// </summary>
	public void AssignMeColor(){
		for (int i=0; i<assignedPlayers.Count; i++) {
			ShowDebugText("Assigned "+i+" : "+assignedPlayers[i]);
			if(assignedPlayers[i].Length==0){
				myPieceColor = (ePieceColor)i;
				break;
			}
		}
		assignedPlayers[(int)myPieceColor] = FB.UserId+"-"+GameClientInstance.LocalPlayer.ID;
		if ((int)turnColor>=4) {
			turnColor =ePieceColor.Blue;
			UpdateTurnHighlight();
		}
		if (GameClientInstance.LocalPlayer.IsMasterClient) {
			assignedPlayers[(int)ePieceColor.Red]=strBotFbID+"-"+(0);
		}
		if (!boardInitialized) {			
			instance.InitializeBoard();
		}
		GameClientInstance.SaveBoardToProperties();
	}

	public void OnApplicationQuit() {
	}

	[HideInInspector] public bool bGameStarted=false;
	/// <summary>
	/// Runs once per match; on the local turn it enables the dice, prompt and timer and deactivates
	/// every spawner without a seat.
	/// </summary>
	void StartGame() {
		if (bGameStarted) {
			return;
		}
		ShowDebugText("StartGame: Player count "+GameClientInstance.CurrentRoom.PlayerCount);
		bGameStarted=true;
		if (GameClientInstance.IsMyTurn) {
			dice.canRoll = true;
			UpdateTurnHighlight();
			dice.ShowPrompt();
			ttimer.ShowTimer(30,true);
			for (int i=0; i<listSpawners.Count; i++) {
				if(assignedPlayers[(int)listSpawners[i].pColor].Length==0){
					listSpawners[i].Deactivate();
				}
			}
		}
	}

	public void EndTurn() {
		ShowDebugText("EndTurn.");
		// Leaving the room while a turn is ending leaves nothing to hand over.
		if (GameClientInstance.CurrentRoom == null) {
			ShowDebugText("Left room while waiting for end of turn. Skip end of turn.");
			return;
		}
		// the local player might be inactive but still in room! so find next player anyways.
		GameClientInstance.HandoverTurnToNextPlayer();


		// second: find if the player on next turn is inactive (afk)
		if (GameClientInstance.PlayerIdToMakeThisTurn > 0) {
			Player playerToMakeTurn = GameClientInstance.CurrentRoom.Players[GameClientInstance.PlayerIdToMakeThisTurn];
			if (playerToMakeTurn.IsInactive) {
			}
		}
	}

	public void PushMessage() {
	}

	/// <summary>
	/// Waits for language selection, then returns if login did not succeed. It creates the client
	/// once, and only when not yet connected it subscribes to state changes and connects to the
	/// "Asia" region. An invited room is joined straight away only if the client is already in the
	/// lobby right after the connect call.
	/// </summary>
	public IEnumerator UserLoggedIn(){
		while (MenuHandler.bLanguageSelectPending) {
			yield return null;		
		}
		if (!FB.IsLoggedIn) {
			yield break;		
		}
		ShowInfo("LOGIN_SUCCESS_INFO",null);
		
		if (GameClientInstance == null) {
			GameClientInstance = new LudoClient();
			GameClientInstance.AppId = strPhotonAppId; // set your app id here
			GameClientInstance.AppVersion = "1.0";			
		}
		
		if (GameClientInstance.IsConnected) {
			ShowDebugText("Already connected.");
		} else {
			GameClientInstance.PlayerName=FbHandler.username;
			GameClientInstance.OnStateChangeAction += OnStateChanged;
			
			GameClientInstance.ConnectToRegionMaster("Asia");
			ShowInfo("CONNECTING_INFO",null);
			if(GameClientInstance.State == ClientState.JoinedLobby && invitedRoomName.Length>0){
				JoinARoom();
			}
		}
	}

	/// <summary>
	/// Joining the lobby arms random-join, moves to SwitchToGame and joins a room; Joined only
	/// reports the room name.
	/// </summary>
	void OnStateChanged(ClientState state) {
		ShowDebugText("State changed " + state.ToString());
		switch (state) {
		case ClientState.ConnectedToMaster:
			ShowInfo("CONNECTED_INFO",null);
			break;
		case ClientState.JoinedLobby:
			lookingForRandomJoin = true;
			roomJoinWaitTime = 10.0f;
			CurrentState = GameState.SwitchToGame;			
			JoinARoom();
			break;
		case ClientState.Joining:
			break;
		case ClientState.Joined:
			GameController.instance.JoinedGame();
			break;
		}
	}

	/// <summary>
	/// Picks a room in this order: the test room, then an accepted invite, then a random room.
	/// Clearing the invite afterwards keeps a later lobby join from going back to the same room.
	/// </summary>
	void JoinARoom(){
		if (LudoClient.joinTestRoom) {
			GameClientInstance.OpJoinRoom(LudoClient.testRoomName,true);
			ShowInfo("Joining test room.",null);
			return;
		}
		if (invitedRoomName.Length>0 && bInviteAccepted) {
			GameClientInstance.OpJoinRoom(invitedRoomName);
			ShowInfo("JOINING_INFO",new string[]{inviterName});
			ShowDebugText("Joining room "+invitedRoomName);
			invitedRoomName=string.Empty;
			inviterName = string.Empty;
		}
		else{
			GameClientInstance.OpJoinRandomRoom();
			ShowInfo("SEARCHING_ROOM_INFO",null);
		}
	}

	void ShowMenu(){
	}


	/// <summary>
	/// Set in PieceMoveFinished on the master client so BotDiceMove waits until a move finishes
	/// processing.
	/// </summary>
	bool waitBotMove=false;
	/// <summary>
	/// Request for a bot turn; Update consumes it and starts BotDiceMove when no bot operation is
	/// running.
	/// </summary>
	bool botMovePending=false;
	int botDiceRolled=0;
	/// <summary>
	/// True while BotDiceMove runs, so Update cannot start a second bot turn on top of it.
	/// </summary>
	bool botOpInProgress=false;
	[HideInInspector] public List<int> myDiceRolls = new List<int>();
	/// <summary>
	/// Roll history for GetDiceNumToRoll, kept separately for the bot.
	/// </summary>
	List<int> botDiceRolls = new List<int>();
	int serverDiceRoll=0;
	/// <summary>
	/// Index of the piece the room says moved: 0 or more is a piece, -1 is a roll with no piece
	/// yet, -2 is a pass.
	/// </summary>
	int serverPieceMoved=0;
	ePieceColor serverTurnColor=ePieceColor.Total;
	eGameResult serverGameResult;
	ePieceColor serverWonColor;
	/// <summary>
	/// The move this client last made, "&lt;piece&gt;;&lt;roll&gt;", written into "pm" by
	/// GetBoardAsCustomProperties.
	/// </summary>
	string clientPieceMove=string.Empty;
	/// <summary>
	/// Plays one bot turn on the master client in two published steps. First it rolls and publishes
	/// "-1;&lt;roll&gt;" so every client shows the dice. A second later it chooses a piece,
	/// computes the new positions and next turn, and publishes the result. Each step is also
	/// applied locally through SetBoardByCustomProperties with calledByEvent true.
	/// </summary>
	IEnumerator BotDiceMove(){
		while (waitBotMove) {
			yield return null;		
		}
		botOpInProgress=true;
		ShowDebugText("BotDiceMove()");
		yield return new WaitForSeconds(2.0f);
		botDiceRolled = GetDiceNumToRoll(botDiceRolls);
		dice.canRoll = true;
		string strBotPieceMove="-1;"+botDiceRolled;
		ExitGames.Client.Photon.Hashtable boardProps = GetBoardAsCustomProperties(true);
		boardProps["pm"]=strBotPieceMove;

		ShowDebugText(string.Format("saved board to room-props {0}", ExitGames.Client.Photon.SupportClass.DictionaryToString(boardProps)));
		if (GameClientInstance.CurrentRoom != null) {
			GameClientInstance.OpSetCustomPropertiesOfRoom(boardProps);
		}
		SetBoardByCustomProperties(boardProps,true);

		yield return new WaitForSeconds(1.0f);
		ShowDebugText("BotDiceRolled()");
		dice.canRoll =false;				
		bool validMovePossible=false;
		bool hasPieceToSpawn=false;
		PreSpawnPlace botSpawner =null;
		for (int i=0; i<listSpawners.Count; i++) {
			if(listSpawners[i].pColor== ePieceColor.Red){
				botSpawner=listSpawners[i];
				break;
			}
		}
		if (botSpawner.pColor==ePieceColor.Red) {
			for (int j=0; j<botSpawner.listPieces.Count; j++) {
				if(botSpawner.listPieces[j].IsSpawned()){
					bool movePossible= botSpawner.listPieces[j].CalculateMove(botDiceRolled);
					if(!validMovePossible && movePossible){
						validMovePossible=true;
					}
				}
				if(!botSpawner.listPieces[j].IsSpawned()){
					hasPieceToSpawn=true;
				}
			}
		}
		// Same rule as DiceRolled: a 6 with an unspawned piece is a valid move because a piece can
		// enter.
		if(!validMovePossible && botDiceRolled == 6  && hasPieceToSpawn){
			validMovePossible=true;
		}
		int botPieceToMove = botSpawner.BotPieceToMove(botDiceRolled);
		if (!validMovePossible) {
			strBotPieceMove="-2;"+botDiceRolled;
		}
		else{
			strBotPieceMove= botPieceToMove+";"+botDiceRolled;
		}
		ePieceColor nextTurnColor = turnColor;
		// A 6 keeps the bot's turn only when it could be used; an unusable 6 passes the turn like
		// any other roll.
		if(botDiceRolled == 6 && validMovePossible){
			// turn doesnt change for 6.
		}
		else if (0<botDiceRolled || !validMovePossible) {
			ePieceColor nextColor = FindNextColor();
			if (nextColor!=ePieceColor.Total) {
				ShowDebugText(" *** BotTurn for "+nextColor.ToString() +" *** ");
				nextTurnColor = nextColor;
			}
		}
		
		boardProps = GetBoardAsCustomProperties(true);
		if (botPieceToMove == -1) {
			// nothing to do.
		}
		else{
			PiecePlace nextPlace=null;
			for (int j=0; j<botSpawner.listPieces.Count; j++) {
				if(botSpawner.listPieces[j].index == botPieceToMove && botSpawner.listPieces[j].IsSpawned()){
					// Target place of the moving piece; it stays null for a piece entering on a 6,
					// so an entry captures nothing.
					nextPlace = botSpawner.listPieces[j].GetPlaceByPosition((byte)(botSpawner.listPieces[j].movedPlace + botDiceRolled));
					break;
				}
			}
			// Rebuilds each color's position string by hand. The chosen Red piece goes to 0 when
			// it enters on a 6, or to movedPlace + roll when already spawned. A piece of another
			// color standing on an unsafe target place is set to 255 in its string. Strings built
			// here carry no emo id.
			for (int totalSpawnerAdded=0; totalSpawnerAdded < 4; totalSpawnerAdded++) {
				int i=0;
				for (; i<listSpawners.Count; i++) {
					if((int)listSpawners[i].pColor==totalSpawnerAdded){
						break;
					}
				}
				string strRow= string.Empty;
				for (int j=0; j<listSpawners[i].listPieces.Count; j++) {
					byte position= (byte)listSpawners[i].listPieces[j].movedPlace;
					if(listSpawners[i].pColor==ePieceColor.Red){
						if (botPieceToMove == listSpawners[i].listPieces[j].index) {
							if(!botSpawner.listPieces[j].IsSpawned()){
								if(botDiceRolled ==6){
									position=0;
								}
							}
							else {
								position= (byte)(botSpawner.listPieces[j].movedPlace + botDiceRolled);
							}
						}
					}
					else if(null!=nextPlace && !nextPlace.isSafe && listSpawners[i].listPieces[j].IsAtPlace(nextPlace)){
						position=255;
					}
					strRow+=position+";";
				}
				boardProps[listSpawners[i].pColor.ToString()]=strRow;
			}
		}
		CheckResult();
		// The turn and move written here replace the values from GetBoardAsCustomProperties, which
		// still held the pre-move state.
		boardProps["tc"]= (byte)nextTurnColor;
		boardProps["pm"]=strBotPieceMove;
		ShowDebugText(string.Format("saved board to room-props {0}",
		                            ExitGames.Client.Photon.SupportClass.DictionaryToString(boardProps)));
		if (GameClientInstance.CurrentRoom != null) {
			GameClientInstance.OpSetCustomPropertiesOfRoom(boardProps);
		}
		SetBoardByCustomProperties(boardProps,true);

		// Random.Range with floats includes both ends, so the pause is 2-3 seconds before the bot
		// may act again.
		yield return new WaitForSeconds(1+Random.Range(1f,2f));
		while (waitBotMove) {
			yield return null;		
		}
		// After a usable 6 the turn is still Red, so another bot turn is queued.
		if (nextTurnColor == ePieceColor.Red) {
			botMovePending = true;
		}
		botOpInProgress=false;
	}

	public void SaveBotBoardToProperties() {
	}

	bool isEmoUpdated=false;
	/// <summary>
	/// Only raises a flag; Update applies the selected emo to the local spawner on the next frame.
	/// </summary>
	public void EmoUpdated(){
		isEmoUpdated = true;
		HideEmoHint();
	}

	IEnumerator ShowAdDelayed(){
		yield return new WaitForSeconds(3.0f);
		MenuHandler.instance.ShowAdPrompt();
	}

	/// <summary>
	/// Services the network client every frame, so incoming room events are handled here. Then it
	/// runs the match loop: switching into the game, returning to the menu when the room is gone,
	/// showing the result once, and otherwise timing turns, running the bot, replaying remote rolls
	/// and showing hints and queued messages.
	/// </summary>
	public void Update() {
		if (GameClientInstance == null) {
			return;
		}
		GameClientInstance.Service();
		// Happens once per game, so the entry fee is charged once.
		if (CurrentState == GameState.SwitchToGame && GameClientInstance.GameIsLoaded) {
			CurrentState = GameState.InGame;
			goInGameGUI.SetActive(true);
			CoinStore.CoinCredit-=coinToPlayGame;
		}
		
		if (CurrentState == GameState.InGame) {
			if (GameClientInstance.CurrentRoom == null) {
				CurrentState = GameState.Menu;
				Disconnected();
			} else if (result!=eGameResult.NotFinished) {
				// bPaused doubles as a once-only guard, so the result dialog, sound and ad prompt
				// come up a single time.
				if (!bPaused) {
					bPaused=true;
					ttimer.Stop();
					StartCoroutine(ShowAdDelayed());
					switch (result) {
					case eGameResult.Abandoned:
						// In an abandoned game a local score above the threshold counts as a win
						// and pays the coins back.
						if(InGameLeaderboard.instance.GetScore(myPieceColor)>scoreEnoughToDeclareWinner){
							if(soundEnabled){
								audio.PlayOneShot(acAllPieceHome);
							}
							MessageBox msg = MessageBox.ShowMessageBox(MessageBoxEvent.Success,Language.Get("RESULT_TITLE"),Language.Get("ABANDONED_WON_MSG"),Language.Get("OKAY"),gameObject,"WonClicked","WonClicked",PreSpawnPlace.texMyPic);
							msg.goRay.SetActive(true);
                            MenuHandler.instance.AddCoin(coinToPlayGame, "+" + coinToPlayGame.ToString(), 1.0f);
						}
						else{
							if(soundEnabled){
								audio.PlayOneShot(acGameLost);
							}
							MessageBox.ShowMessageBox(MessageBoxEvent.Success,Language.Get("RESULT_TITLE"),Language.Get("ABANDONED_MSG"),Language.Get("OKAY"),gameObject,"AbandonedClicked","AbandonedClicked");
						}
						break;
					case eGameResult.Completed:
						if(wonColor==myPieceColor){
							if(soundEnabled){
								audio.PlayOneShot(acAllPieceHome);
							}
							MessageBox msg = MessageBox.ShowMessageBox(MessageBoxEvent.Success,Language.Get("RESULT_TITLE"),Language.Get("WON_MSG"),Language.Get("OKAY"),gameObject,"WonClicked","WonClicked",PreSpawnPlace.texMyPic);
							msg.goRay.SetActive(true);
                            MenuHandler.instance.AddCoin(coinToPlayGame, "+" + coinToPlayGame.ToString(), 1.0f);
						}
						else{
							// The losing dialog shows the winner's picture; it stays null if no
							// spawner has the winning color.
							Texture tex=null;
							foreach (PreSpawnPlace spwn in listSpawners) {
								if (wonColor == spwn.pColor) {
									tex = spwn.texUser;
									break;
								}
							}
							if(soundEnabled){
								audio.PlayOneShot(acGameLost);
							}
							MessageBox.ShowMessageBox(MessageBoxEvent.Success,Language.Get("RESULT_TITLE"),Language.Get("LOST_MSG"),Language.Get("OKAY"),gameObject,"LostClicked","LostClicked",tex);
						}
						break;
					}
				}
			} else {
				// show notification if waiting for an opponent.
				if (GameClientInstance.CurrentRoom != null  && GameClientInstance.CurrentRoom.PlayerCount<2 && GameClientInstance.CurrentRoom.IsOpen) {
					if (!bInvitePromptShown) {
						if (invitePromptShowTime <= 0.0f) {
							bInvitePromptShown = true;
							if (null != menuHandler.msgInviteFriendPrompt) {
								menuHandler.msgInviteFriendPrompt.gameObject.SetActive(true);
							}
						}
						else{
							invitePromptShowTime-=Time.deltaTime;
						}
					}
				}
				else{
					if(null!=menuHandler.msgInviteFriendPrompt && menuHandler.msgInviteFriendPrompt.gameObject.activeSelf){
						menuHandler.msgInviteFriendPrompt.Cancelled();
					}
				}

				// A timeout or a pass click both end the local turn through PassTurn.
				if (GameClientInstance.IsMyTurn) {
					if (ttimer.IsUp() || passTurnClicked) {
						passTurnClicked = false;
						PassTurn(); // ends turn
					}
				}
				else{
					// Only the master client acts for other seats: it starts the bot on Red's
					// turn, and for a human turn it looks up the player id after the '-' in the
					// seat and removes the seat and closes the room when that player is missing or
					// inactive.
					if(GameClientInstance.LocalPlayer.IsMasterClient){
						if (turnColor ==ePieceColor.Red) {
							if (!botOpInProgress && botMovePending) {
								botMovePending =false;
								StartCoroutine(BotDiceMove());
							}
						}
						else{
							string[] strPid =assignedPlayers[(int)turnColor].Split('-');
							if(strPid.Length==2){
								int pId= -1;
								int.TryParse(strPid[1],out pId);
								Player usr=GameClientInstance.CurrentRoom.GetPlayer(pId);
								if(null==usr || usr.IsInactive){
									RemoveInactiveUser();
									CloseRoom();
								}
							}
						}
					}
				}

				// Records the abandoned result; the dialog itself appears on the next frame
				// through the result branch above.
				if (GameClientInstance.GameWasAbandoned) {
					result=eGameResult.Abandoned;
					MenuHandler.myProfile.TotalPlayed++;
					int score =InGameLeaderboard.instance.GetScore(myPieceColor);
					MenuHandler.myProfile.TotalPoints+=score;
					MenuHandler.DataStatus=UserDataUpdateStatus.NotUpdated;
					MenuHandler.UpdateScore(MenuHandler.regionSelected,score);
					if (GameClientInstance.CurrentRoom.IsOpen) {
						GameClientInstance.CurrentRoom.IsOpen=false;
						GameClientInstance.CurrentRoom.IsVisible=false;
					}
					Dictionary<string, string> dimensions = new Dictionary<string, string> {
						{ "Abandoned", score+","+diceNumToMove+",MyTurn:"+ (GameClientInstance.IsMyTurn?"1":"0") }
					};
					ParseAnalytics.TrackEventAsync("Result", dimensions);
				}
				// Replays a remote roll once: the roll is cleared after use, and the second
				// argument is true when the room reports a roll with no piece moved yet.
				if(bServerSyncPending && serverDiceRoll!= 0){
					dice.ServerDiceClicked(serverDiceRoll,serverPieceMoved ==- 1);
					serverDiceRoll = 0;
				}
				else{
				}
				if (msgQueue.Count>0 && !LeanTween.isTweening(txtMsg.gameObject)) {
					string nextMsg = msgQueue[0];
					msgQueue.RemoveAt(0);
					txtMsg.GetComponent<LocalTextSetter>().Reset(nextMsg,null);
					// Slides the next message in to 2.55 units right of the left edge.
					LeanTween.moveX(txtMsg.gameObject,-camOrthoSizeX+2.55f,0.3f);
				}
				// The emo hint waits until the local player has spent five seconds, summed over
				// frames, on other players' turns with no blocking popup. It then makes the
				// player's emo collider clickable through the popup and stores the shown flag.
				if (!emoHintShown && null != msgEmoHint && !GameClientInstance.IsMyTurn) {
					if(MessageBox.listPopupZs.Count==0 || (MessageBox.listPopupZs.Count==1 && !SideNotif.instance.IsAnimating)) {
						if (emoHintShowTime >0) {
							emoHintShowTime-=Time.deltaTime;
						}
						else{
							for (int i=0; i<listSpawners.Count; i++) {
								if(listSpawners[i].pColor == myPieceColor){
									msgEmoHint.GetComponent<PopupMenu>().listItemCanBeClicked.Add(listSpawners[i].emo.GetComponentInChildren<BoxCollider>());
									break;
								}
							}
							
							
							emoHintShown = true;
							MatchConfig.PlayerPrefSave("_EMO_HINT_SHOWN_","1");
							msgEmoHint.gameObject.SetActive(true);
						}
					}
				}
				if (isEmoUpdated) {
					isEmoUpdated=false;
					for (int i=0; i<listSpawners.Count; i++) {
						if(listSpawners[i].pColor == myPieceColor){
							listSpawners[i].ChangeEmo(emoSetter.strEmoSpriteSelected);
							break;
						}
					}
				}
			}
		}
		
	}
	
	public void Disconnected() {
		MessageBox.ShowMessageBox(MessageBoxEvent.Failed,Language.Get("DISCONNECT_TITLE"),Language.Get("DISCONNECT_MSG"),Language.Get("OKAY"),gameObject,"DisconnectClicked","DisconnectClicked");
	}

	public AudioClip acAllPieceHome;
	public AudioClip acGameLost;
	
	/// <summary>
	/// Returns to scene 0 with level 2 requested; the abandon, lost and leave paths below request
	/// level 1.
	/// </summary>
	void DisconnectClicked(){
		MenuLoader.levelToLoad = 2;
		Application.LoadLevel(0);
	}

	void AbandonedClicked(){
		if (GameClientInstance.CurrentRoom != null) {
			GameClientInstance.OpLeaveRoom();
		}
		MenuLoader.levelToLoad = 1;
		Application.LoadLevel(0);
	}	

	public GamerFeedback myFeedback;
	public EmoSetter emoSetter;
	/// <summary>
	/// Players who have not rated yet see the feedback form first, which calls this method again
	/// when done; after that a celebrate dialog leads to PostResultInFb or straight to leaving.
	/// </summary>
	void WonClicked(){
		if (MenuHandler.myProfile.RatedStar < 1) {
			myFeedback.gameObject.SetActive(true);
			myFeedback.doneNextTarget = gameObject;
			myFeedback.doneNextMethodName="WonClicked";
		}
		else {
			MessageBox.ShowMessageBox(MessageBoxEvent.None,Language.Get("CELEBRATE_TITLE"),Language.Get("CELEBRATE_MSG"),Language.Get("YES_BUTTON"),gameObject,"PostResultInFb","WonRoomLeave");			
		}
	}

	void PostResultInFb(){
		string msg = string.Empty;
		// For a win, the names of the other seats that have one are joined with ", " and handed to
		// MenuHandler as a pending celebration message before leaving the room.
		if (myPieceColor == wonColor) {
			msg = "I just beat ";
			List<string> otherUsers = new List<string>();
			for (int i=0; i<listSpawners.Count; i++) {
				if(listSpawners[i].pColor!=myPieceColor){
					if(!string.IsNullOrEmpty(listSpawners[i].fbUserName)){
						otherUsers.Add(listSpawners[i].fbUserName);
					}
				}
			}
			for (int j=0; j<otherUsers.Count; j++) {
				msg += otherUsers[j];
				if(j<otherUsers.Count-1){
					msg+=", ";
				}
			}
			MenuHandler.isCelebrationPending=true;
			MenuHandler.strCelebrationMsg = msg;		
		}
		else{
			msg="I lost";
			for (int i=0; i<listSpawners.Count; i++) {
				if(listSpawners[i].pColor == wonColor){
					if(!string.IsNullOrEmpty(listSpawners[i].fbUserName)){
						msg+=" against "+listSpawners[i].fbUserName;
					}
				}
			}
		}

		WonRoomLeave();
	}

	void WonRoomLeave(){
		if (GameClientInstance != null && GameClientInstance.CurrentRoom != null) {
			GameClientInstance.OpLeaveRoom();
		}
		MenuLoader.levelToLoad = 1;
		Application.LoadLevel(0);
	}	

	/// <summary>
	/// Same feedback-first flow as WonClicked, then leaves the room and loads the menu.
	/// </summary>
	void LostClicked(){
		if (MenuHandler.myProfile.RatedStar < 1) {
			myFeedback.gameObject.SetActive(true);
			myFeedback.doneNextTarget = gameObject;
			myFeedback.doneNextMethodName="LostClicked";
		}
		else {
			if (GameClientInstance.CurrentRoom != null) {
				GameClientInstance.OpLeaveRoom();
			}
			MenuLoader.levelToLoad = 1;
			Application.LoadLevel(0);
		}
	}	

	/// <summary>
	/// Chooses the info line by priority: opponent left, then waiting for an opponent, then whose
	/// turn it is while the game runs and it is not the local turn. With none of these the text
	/// slides above the screen.
	/// </summary>
	public void UpdateInGameTexts() {
		if (GameClientInstance == null || GameClientInstance.State != ClientState.Joined) {
			return;
		}
		if (GameClientInstance.CurrentRoom != null) {

		}
		string key=null;
		string[] param=null;
		if (GameClientInstance.GameWasAbandoned) {
			key="OPPONENT_LEFT_INFO";
		}
		else if(!instance.GameClientInstance.GameCanStart){
			key="WAIT_OPPONENT_INFO";
		}
		else if (result==eGameResult.NotFinished && !instance.GameClientInstance.IsMyTurn) {
			key="TURN_INFO";
			param = new string[]{Language.Get(turnColor.ToString())};
		}
		if (string.IsNullOrEmpty(key)) {
			LeanTween.moveY(textInfo.gameObject,Camera.main.orthographicSize + 2,0.2f);
		}
		else{
			ShowInfo(key,param);
		}
	}

	/// <summary>
	/// Slides the info text to just below the top edge (orthographic size - 0.42) and sets its
	/// localized key and parameters.
	/// </summary>
	void ShowInfo(string infoKey,string[] infoParams) {
		LeanTween.moveY(textInfo.gameObject,Camera.main.orthographicSize - 0.42f,0.2f);
		textInfo.GetComponent<LocalTextSetter>().Reset(infoKey,infoParams);
	}

	void ShowTimer() {
	}

	protected internal void GameListUpdate() {
	}


	public void LeaveGameMsg() {
		LeaveGameMsg(false);
	}

	public void AbandonGameMsg() {
		LeaveGameMsg(true);
	}

	public void LeaveGameMsg(bool doAbandon) {
		textInfo.gameObject.SetActive(false);
		// The argument passed is the inverse of doAbandon, so abandoning leaves with false.
		GameClientInstance.OpLeaveRoom(!doAbandon);
		CurrentState = GameState.Menu;
	}

	public void NewGameMsg()
	{
		CurrentState = GameState.SwitchToGame;
		GameClientInstance.OpJoinRandomRoom();
	}

	/// <summary>
	/// parameters must hold the room name at 0 and a boxed int at 1; the unboxing cast throws for
	/// any other type.
	/// </summary>
	public void LoadGameMsg(object[] parameters)
	{
		string roomName = parameters[0] as string;
		int randomIndex = (int)parameters[1];
		ShowDebugText(string.Format("LoadGameMsg: {0} #{1}", roomName, randomIndex));
		CurrentState = GameState.SwitchToGame;
		GameClientInstance.OpJoinRoom(roomName, randomIndex);
	}

	public GameObject goMenuPause;
	MenuHandler menuHandler;
	public tk2dTextMesh textDebug;
	public Transform trRightPanelStart;

	public GameObject goFriendAdd;
	public LocalTextSetter textPauseQuit;
	void PauseClicked(){
		// The pause menu labels the leave button as resign when the local score is above the
		// threshold, otherwise as quit.
		if(InGameLeaderboard.instance.GetScore(myPieceColor)>scoreEnoughToDeclareWinner){
			textPauseQuit.Reset("RESIGN_BUTTON",null);
		}
		else{
			textPauseQuit.Reset("QUIT_BUTTON",null);
		}
		PullFromTop(goMenuPause,0);
	}

	void ResumeClicked(){
		goMenuPause.GetComponent<MessageBox>().Cancelled();
	}
	MessageBox msgQuit;
	void QuitClicked(){
		if(InGameLeaderboard.instance.GetScore(myPieceColor)>scoreEnoughToDeclareWinner){
			msgQuit = MessageBox.ShowMessageBox(MessageBoxEvent.None,Language.Get("RESIGN_TITLE"),Language.Get("RESIGN_LOSE_MSG"),Language.Get("YES_BUTTON"),gameObject,"QuitConfirmed","QuitCancelled");
		}
		else{
			msgQuit = MessageBox.ShowMessageBox(MessageBoxEvent.None,Language.Get("QUIT_TITLE"),Language.Get("RESIGN_MSG"),Language.Get("YES_BUTTON"),gameObject,"QuitConfirmed","QuitCancelled");
		}
	}

	void QuitConfirmed(){
		msgQuit.Cancelled();
		GameClientInstance.OpLeaveRoom(false);
		menuHandler.LoadMainMenu();
	}

	void QuitCancelled(){
		msgQuit.Cancelled();
	}

	/// <summary>
	/// A MessageBox animates its own items; any other object is placed at twice the orthographic
	/// size above center, off the top of the view, and tweened down to posY in 0.3 seconds.
	/// </summary>
	public static void PullFromTop(GameObject go,float posY){
		MessageBox msg = go.GetComponent<MessageBox>();
		if (null != msg) {
			msg.AnimateItems();
			go.SetActive(true);
		}
		else{
			Vector3 pos = go.transform.position;
			pos.y=Camera.main.orthographicSize*2;
			go.transform.position=pos;
			LeanTween.cancel(go);
			LeanTween.moveY(go,posY,0.3f);		
			go.SetActive(true);
		}
	}

	/// <summary>
	/// The debug panel is shown only while in the test room and hidden in any other room; outside
	/// it, text is logged only in the macOS editor. Visible text is wrapped and appended, keeping
	/// only the last maxChars characters.
	/// </summary>
	public void ShowDebugText(string txt){
		if (!textDebug.gameObject.activeSelf) {
			if(null!=GameClientInstance && null!=GameClientInstance.CurrentRoom
			   && null!=GameClientInstance.CurrentRoom.Name && GameClientInstance.CurrentRoom.Name.Equals(LudoClient.testRoomName)){
				textDebug.gameObject.SetActive(true);
			}
			else if (Application.platform == RuntimePlatform.OSXEditor) {
				Debug.Log(txt);
			}
		}
		else {
			if(null!=GameClientInstance && null!=GameClientInstance.CurrentRoom
			   && null!=GameClientInstance.CurrentRoom.Name && !GameClientInstance.CurrentRoom.Name.Equals(LudoClient.testRoomName)){
				textDebug.gameObject.SetActive(false);
			}			
		}
		if (!textDebug.gameObject.activeSelf) {
			return;
		}
		// Inserts a line break every 50 characters of the growing string. Example: 120 characters
		// get breaks before original characters 50 and 99, and none at the very end.
		for (int i=50; i<txt.Length; i+=50) {
			if (i+1 >= txt.Length) {
				break;
			}
			txt = txt.Substring(0,i)+"\n"+txt.Substring(i);
		}
		string actualString = instance.textDebug.text + "\n" + txt;
		textDebug.text = actualString.Substring(Mathf.Max(0,actualString.Length-textDebug.maxChars),Mathf.Min(actualString.Length,textDebug.maxChars));
		textDebug.Commit();
		Debug.Log (txt);
	}
	
	void SoundClicked(){
	}

	public void StopTimer() {
		ttimer.Stop();
	}
	

	/// <summary>
	/// Only stops the timer; Update notices the expired timer through IsUp and passes the turn.
	/// </summary>
	public void TimerUp() {
		ShowDebugText("TIME UP !");
		StopTimer();
	}
}
