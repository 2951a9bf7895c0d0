/*
 * Extends the Photon load-balancing client with the Ludo game's room rules, read from the room's
 * custom properties. "as" lists the assigned players as ';'-separated entries whose part after '-'
 * is an actor number. "tc" holds the index of the entry whose turn it is. Turn handovers and board
 * saves are written back as room properties. PropertiesChanged events, and successful operation
 * responses while in a room, pass the room's properties to GameController so it can rebuild the
 * board.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

public class LudoClient : LoadBalancingClient {
	public static bool joinTestRoom = false;
	public static string testRoomName = "LudoTestRoom";
	bool hadOpponent = false;

	public bool IsMyTurn {
		get { return GameController.instance.turnColor == GameController.instance.myPieceColor; }
	}

	public bool IsBotsTurn {
		// Only the master client drives the bot, and its turn is taken to be Red's.
		get { return LocalPlayer.IsMasterClient && GameController.instance.turnColor == ePieceColor.Red; }
	}

	public bool GameIsLoaded {
		// The "as" property also marks that a game's seat assignment has been saved into the room.
		get { return CurrentRoom != null && CurrentRoom.CustomProperties.ContainsKey("as"); }
	}

	public bool GameCanStart {
		get {
			// Free colours are empty entries in "as". For example, "x-1;;y-2;" has two non-empty
			// entries, so the game can start.
			int colors = 0;
			foreach (string player in AssignedPlayers()) {
				if (player.Length > 0) {
					colors++;
				}
			}
			return colors >= 2;
		}
	}

	// the other human players of this game (never the bot, actor 0) have all left or gone inactive.
	public bool GameWasAbandoned {
		get {
			bool opponentHere = false;
			foreach (string player in AssignedPlayers()) {
				// Entries that ActorOf cannot read give -1 or 0, so they are skipped along with
				// the local actor.
				int id = ActorOf(player);
				if (id > 0 && id != LocalPlayer.ID) {
					// hadOpponent is a field and stays set. Once another human has been seen, the
					// room counts as abandoned as soon as none of them is present and active.
					// Before that, a lone player is never reported as abandoned.
					hadOpponent = true;
					Player usr = CurrentRoom.GetPlayer(id);
					opponentHere |= null != usr && !usr.IsInactive;
				}
			}
			return CurrentRoom != null && hadOpponent && !opponentHere;
		}
	}

	public int PlayerIdToMakeThisTurn {
		get {
			string[] players = AssignedPlayers();
			object tc = CurrentRoom == null ? null : CurrentRoom.CustomProperties["tc"];
			// A missing, non-byte or out-of-range "tc" gives -1. For example, tc=2 with
			// "a-3;b-5;c-7" gives actor 7.
			return (tc is byte && (byte)tc < players.Length) ? ActorOf(players[(byte)tc]) : -1;
		}
	}

	public void HandoverTurnToNextPlayer() {
		string[] players = AssignedPlayers();
		object tc = CurrentRoom == null ? null : CurrentRoom.CustomProperties["tc"];
		if (!(tc is byte)) {
			return;
		}
		// Tries the next three seats and finally the current one, in cyclic order over indexes
		// 0..3. For example, with "a-3;b-5;;" and tc=1, seats 2 and 3 are empty, so tc becomes 0.
		// If every seat is empty, nothing is sent.
		for (int i=1; i<=4; i++) {
			int next = ((byte)tc + i) % 4;
			if (next < players.Length && players[next].Length > 0) {
				Hashtable props = new Hashtable();
				props["tc"] = (byte)next;
				// This only requests the change from the server; the method updates nothing
				// locally.
				OpSetCustomPropertiesOfRoom(props);
				return;
			}
		}
	}

	public void SaveBoardToProperties() {
		OpSetCustomPropertiesOfRoom(GameController.instance.GetBoardAsCustomProperties(false));
	}

	string[] AssignedPlayers() {
		if (!GameIsLoaded) {
			return new string[0];
		}
		// Split keeps empty entries, so each entry's index stays its seat even when a colour is
		// free.
		return CurrentRoom.CustomProperties["as"].ToString().Split(';');
	}

	/// <summary>
	/// Returns -1 unless the entry splits into exactly two parts. Returns 0 when the second part is
	/// not a number, because TryParse writes 0 when it fails.
	/// </summary>
	static int ActorOf(string assignedPlayer) {
		string[] parts = assignedPlayer.Split('-');
		int id = -1;
		if (parts.Length == 2) {
			int.TryParse(parts[1], out id);
		}
		return id;
	}

	public override void OnOperationResponse(OperationResponse operationResponse) {
		base.OnOperationResponse(operationResponse);
		if (operationResponse.ReturnCode != ErrorCode.Ok) {
			// A failed random join creates a room instead, and a failed join of a named room falls
			// back to a random join. So a named join can end in a new room.
			if (operationResponse.OperationCode == OperationCode.JoinRandomGame) {
				OpCreateRoom(null, true, true, 4);
			}
			else if (operationResponse.OperationCode == OperationCode.JoinGame) {
				OpJoinRandomRoom();
			}
			return;
		}
		// the master assigns the colours in its first load, but that load's last ServerSync puts back the turn colour read
		// before the board was saved (none): load the saved board once more, so Blue (the master) holds the first turn.
		if (CurrentRoom != null && GameController.instance.SetBoardByCustomProperties(CurrentRoom.CustomProperties, false) && LocalPlayer.IsMasterClient) {
			GameController.instance.SetBoardByCustomProperties(CurrentRoom.CustomProperties, true);
		}
	}

	public override void OnEvent(EventData photonEvent) {
		base.OnEvent(photonEvent);
		switch (photonEvent.Code) {
		case EventCode.PropertiesChanged:
			GameController.instance.SetBoardByCustomProperties((Hashtable)photonEvent[ParameterCode.Properties], true);
			break;
		case EventCode.Join:
		case EventCode.Leave:
			// Joins and leaves only refresh the on-screen texts; the seats in "as" are left as
			// they are.
			GameController.instance.UpdateInGameTexts();
			break;
		}
	}
}
