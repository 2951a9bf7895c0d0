/*
 * Plays the online game scene against a second LoadBalancingClient in the same process. Other
 * connects that client and lets it create or join a room, Run advances frames while servicing it,
 * and Set writes room properties as that client and then runs three seconds so the game reacts.
 * Room property "as" holds one "fbid-actorId" entry per colour slot, separated by ';', and "tc"
 * holds the turn colour. Set and TakeFreeColour use the field other, so Other must come first.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Xunit;
using Player = StandIn.Player;

public class RoomTests : GameTest
{
	/// <summary>
	/// Id the second client writes into "as".
	/// </summary>
	const string OtherFb = "100000000000002";
	/// <summary>
	/// Null until Other runs; Run only services it once it is set.
	/// </summary>
	LoadBalancingClient other;

	static GameController Gc { get { return GameController.instance; } }
	static Room MyRoom { get { return Gc.GameClientInstance.CurrentRoom; } }

	static PreSpawnPlace Spawner(ePieceColor c)
	{
		// Single fails unless exactly one spawner has the colour.
		return UnityEngine.Object.FindObjectsOfType(typeof(PreSpawnPlace)).Cast<PreSpawnPlace>().Single(s => s.pColor == c);
	}

	// Frames with the second client's Service() ticking, as its own game loop would.
	void Run(float seconds)
	{
		// Runs 30 frames per second: Run(0.2f) is 6 frames and Run(3) is 90.
		for (int i = 0; i < seconds * 30; i++) {
			if (null != other) {
				other.Service();
			}
			Player.Frame();
		}
	}

	void Other(Func<LoadBalancingClient, bool> join)
	{
		FB.AddRequest(OtherFb, "Rahim", "100000000000003", "hi", "");	// makes Rahim's name known to the Graph stand-in
		other = new LoadBalancingClient();
		other.PlayerName = "Rahim";
		other.ConnectToRegionMaster("Asia");
		Assert.True(join(other));
		// A few frames let the join answer arrive before CurrentRoom is checked.
		Run(0.2f);
		Assert.NotNull(other.CurrentRoom);
	}

	void Set(params object[] kv)
	{
		Hashtable props = new Hashtable();
		for (int i = 0; i < kv.Length; i += 2) {
			props[kv[i]] = kv[i + 1];
		}
		other.OpSetCustomPropertiesOfRoom(props);
		Run(3);
	}

	// The other client writes itself into the first free colour slot of "as" (with the turn), as AssignMeColor's save does.
	void TakeFreeColour()
	{
		// Servicing first makes CustomProperties show the latest "as". In "1-1;bot-0;;;" Split
		// gives five slots and IndexOf picks slot 2; with no empty slot IndexOf returns -1 and the
		// write throws.
		other.Service();
		string[] slots = other.CurrentRoom.CustomProperties["as"].ToString().Split(';');
		slots[Array.IndexOf(slots, "")] = OtherFb + "-" + other.LocalPlayer.ID;
		// tc is written back unchanged, so taking a colour does not move the turn.
		Set("as", string.Join(";", slots), "tc", other.CurrentRoom.CustomProperties["tc"]);
	}

	static void AssertMineAtBottomLeft()
	{
		// My spawner must be at or below and left of every other, and my starting place the
		// lowest.
		UnityEngine.Vector3 mine = Spawner(Gc.myPieceColor).transform.position;
		foreach (ePieceColor c in new[] { ePieceColor.Blue, ePieceColor.Red, ePieceColor.Green, ePieceColor.Yellow }) {
			Assert.True(mine.y <= Spawner(c).transform.position.y && mine.x <= Spawner(c).transform.position.x, c + " below/left of mine");
			if (c != Gc.myPieceColor) {
				Assert.True(Gc.GetStartingPlace(Gc.myPieceColor).transform.position.y < Gc.GetStartingPlace(c).transform.position.y, c + " start lower");
			}
		}
	}

	// Rooms made by the other client are hidden: a random join would not find them.
	[Fact]
	public void TestRoomWaitsForASecondColourThenTheGameCanStart()
	{
		LudoClient.joinTestRoom = true;
		Other(c => c.OpCreateRoom(LudoClient.testRoomName, false, true, 4));
		SignIn(2);
		Assert.Equal(LudoClient.testRoomName, MyRoom.Name);
		Assert.Equal(ePieceColor.Blue, Gc.myPieceColor);
		AssertMineAtBottomLeft();
		Assert.False(Gc.GameClientInstance.GameCanStart);
		Assert.False(Gc.CanTakeAction());
		Assert.True(Shown("Waiting for opponents"));
		TakeFreeColour();
		Assert.True(Gc.GameClientInstance.GameCanStart);
		Assert.True(Gc.CanTakeAction());
		Assert.True(Gc.GameClientInstance.IsMyTurn);
	}

	[Fact]
	public void AcceptedInviteJoinsTheInvitersRoomAndDrawsMyColourAtTheBottom()
	{
		Other(c => c.OpCreateRoom("Inv", false, true, 4));
		// The second client holds slot 0 and the bot slot 1, so my join takes slot 2, Green; tc 0
		// keeps the turn on Blue.
		Set("as", OtherFb + "-1;" + GameController.strBotFbID + "-0;;;", "tc", (byte)0);
		GameController.invitedRoomName = "Inv";
		GameController.inviterName = "Rahim";
		GameController.bInviteAccepted = true;
		SignIn(2);
		Assert.Equal("Inv", MyRoom.Name);
		Assert.True(Shown("Joining Rahim's game"));
		Assert.Equal(ePieceColor.Green, Gc.myPieceColor);
		Assert.StartsWith(OtherFb + "-1;" + GameController.strBotFbID + "-0;" + FB.UserId + "-2;", MyRoom.CustomProperties["as"].ToString());
		AssertMineAtBottomLeft();
		Assert.Equal(ePieceColor.Blue, Gc.turnColor);
	}

	static Hashtable Board(string green, byte tc, string pm)
	{
		Hashtable h = new Hashtable();
		// Each colour string is four piece places followed by an emoticon id, as the Green string
		// at 595 shows.
		h["Blue"] = h["Red"] = h["Yellow"] = "255;255;255;255;0;";
		h["Green"] = green;
		h["tc"] = tc;
		h["pm"] = pm;
		return h;
	}

	void JoinMyRoomAsGreen()
	{
		SignIn(2);
		Wait(3);
		Other(c => c.OpJoinRoom(MyRoom.Name));
		TakeFreeColour();
		Assert.True(Shown("SideNotifName: Rahim"));
		Assert.All(Spawner(ePieceColor.Green).listPieces, p => Assert.True(p.gameObject.activeSelf));
		// tc 2 hands the turn to Green, the second client's colour.
		Set("tc", (byte)2);
		Assert.Equal(ePieceColor.Green, Gc.turnColor);
	}

	[Fact]
	public void SecondClientsMoveAndEmoticonShowThenItsLeavingAbandonsTheGame()
	{
		JoinMyRoomAsGreen();
		other.OpSetCustomPropertiesOfRoom(Board("0;255;255;255;" + (byte)eEmoId.Cool + ";", 0, "0;6"));
		Run(4);
		Piece moved = Spawner(ePieceColor.Green).listPieces[0];
		Assert.True(moved.IsSpawned());
		Assert.Equal(0, moved.movedPlace);
		Assert.Equal(eEmoId.Cool, Spawner(ePieceColor.Green).emo.emoId);
		Assert.Equal(ePieceColor.Blue, Gc.turnColor);
		Assert.False(Gc.GameClientInstance.GameWasAbandoned);
		// Leaving for good abandons the game and closes the room; leaving with true at 614 keeps
		// the player inactive instead.
		other.OpLeaveRoom(false);
		Run(2);
		Assert.Equal(eGameResult.Abandoned, Gc.result);
		Assert.True(Shown("Your opponents left the game."));
		Assert.False(MyRoom.IsOpen);
	}

	[Fact]
	public void PlayerInactiveOnItsTurnIsRemovedByTheMaster()
	{
		JoinMyRoomAsGreen();
		other.OpLeaveRoom(true);
		Run(2);
		Assert.All(Spawner(ePieceColor.Green).listPieces, p => Assert.False(p.gameObject.activeSelf));
		Assert.NotEqual(ePieceColor.Green, Gc.turnColor);
		Assert.DoesNotContain(OtherFb, MyRoom.CustomProperties["as"].ToString());
		Assert.True(Shown("No one else can join"));
	}

	[Fact]
	public void BotBoardRoundTripsThroughTheRoomAndALonePlayerIsNeverAbandoned()
	{
		SignIn(2);
		Assert.True(Gc.GameClientInstance.GameCanStart);
		Gc.SendMessage("PassTurnClicked");
		Wait(1);
		Assert.Equal(ePieceColor.Red, Gc.turnColor);
		// After my pass the bots play the other colours; waits up to 60 seconds for the turn to
		// come back to Blue.
		for (int i = 0; i < 60 && Gc.turnColor != ePieceColor.Blue; i++) {
			Wait(1);
		}
		Assert.Equal(ePieceColor.Blue, Gc.turnColor);
		// The first four entries of Red's room string must equal its pieces' movedPlace values.
		string[] red = MyRoom.CustomProperties["Red"].ToString().Split(';');
		Assert.Equal(Spawner(ePieceColor.Red).listPieces.Select(p => p.movedPlace.ToString()), red.Take(4));
		Assert.Contains(Spawner(ePieceColor.Red).listPieces, p => p.IsSpawned() && p.movedPlace > 0);
		Assert.False(Gc.GameClientInstance.GameWasAbandoned);
		Assert.Equal(eGameResult.NotFinished, Gc.result);
	}
}
