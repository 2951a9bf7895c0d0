using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using Parse;
using UnityEngine;
using Xunit;
using Player = StandIn.Player;

public class BoardTests : GameTest
{
	const ePieceColor Blue = ePieceColor.Blue, Red = ePieceColor.Red;
	/// <summary>
	/// Read from GameController.instance on every use, so it always refers to the controller of the
	/// scene that is loaded now.
	/// </summary>
	static GameController gc { get { return GameController.instance; } }

	/// <summary>
	/// First throws InvalidOperationException when no yard of that colour exists in the scene.
	/// </summary>
	static PreSpawnPlace Yard(ePieceColor c)
	{
		return ((PreSpawnPlace[])Object.FindObjectsOfType(typeof(PreSpawnPlace))).First(s => s.pColor == c);
	}

	static Piece P(ePieceColor c, int i) { return Yard(c).listPieces[i]; }

	/// <summary>
	/// Pieces 0 to at.Length-1 of the colour get the given positions in order; the others stay
	/// where they are. The tests pass 255 for a piece in the yard, the value a captured piece reads
	/// back as.
	/// </summary>
	static void Put(ePieceColor c, params int[] at)
	{
		for (int i = 0; i < at.Length; i++) {
			P(c, i).LoadServerPosition((byte)at[i]);
		}
	}

	/// <summary>
	/// Allows 30 frames per second of the limit, so 3 seconds means at most 90 frames; a timeout
	/// does not fail by itself, the caller's asserts do.
	/// </summary>
	static void Until(System.Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds * 30 && !done(); i++) {
			Player.Frame();
		}
	}

	/// <summary>
	/// Every red piece must compute its move for this dice value before BotPieceToMove can choose;
	/// the result is a piece index, or -1 when no piece can move.
	/// </summary>
	static int Bot(int dice)
	{
		foreach (Piece p in Yard(Red).listPieces) {
			p.CalculateMove(dice);
		}
		return Yard(Red).BotPieceToMove(dice);
	}

	/// <summary>
	/// Stores "1" under the hint key through MatchConfig; the pause test calls this before SignIn.
	/// </summary>
	static void NoEmoHint()
	{
		MatchConfig.PlayerPrefSave("_EMO_HINT_SHOWN_", "1");
	}

	[Fact]
	public void ATurnRollsASixSpawnsAndRollsAgainThenMovesAlongTheTrack()
	{
		SignIn(2);
		Piece b0 = P(Blue, 0);
		Click("Dice");
		// The first roll is asserted to be a six, which is what lets every yard piece show a
		// spinner and keeps the pass button hidden.
		Until(() => gc.moveAvailable, 3);
		Assert.Equal(6, gc.diceNumToMove);
		Assert.True(Yard(Blue).listPieces.All(p => p.goSpinner.activeSelf));
		Assert.False(gc.goButtonPass.activeSelf);
		Click("Piece-Blue-0");
		Assert.True(b0.IsSpawned());
		Assert.True(b0.IsAtPlace(gc.GetStartingPlace(Blue)));
		Assert.Equal(Blue, gc.turnColor);
		// A six gives the same colour another roll.
		Assert.True(gc.dice.canRoll);
		Assert.True(Player.Click("Dice"));
		Wait(0.1f);
		gc.dice.FinishRoll();	// as a move from the room ends a roll that is still turning
		// diceRotation is indexed by value minus one, so a roll of 4 must leave the dice at entry
		// 3.
		Assert.Equal(gc.dice.diceRotation[gc.diceNumToMove - 1], gc.dice.trDice.eulerAngles);
		int r = gc.diceNumToMove;
		Assert.InRange(r, 1, 6);
		Click("Piece-Blue-0");
		Wait(1);
		// The piece left the yard onto position 0, so after r steps its position reads r.
		Assert.Equal(r, b0.movedPlace);
		Assert.True(b0.IsAtPlace(b0.GetPlaceByPosition((byte)r)));
		// The turn stays with Blue only after another six.
		Assert.Equal(r == 6 ? Blue : Red, gc.turnColor);
		Assert.Equal(2, MenuHandler.myProfile.TotalDiceRolls);
	}

	[Fact]
	public void ALandingCapturesOnAPlainPlaceButNotOnASafeOne()
	{
		SignIn(2);
		Piece r0 = P(Red, 0), r1 = P(Red, 1);
		Vector3 yard = r0.transform.position;
		Put(Blue, 9, 7);
		Put(Red, 2, 0);
		// Red's position 2 is Blue's position 15, so the two tracks are 13 places apart.
		Assert.True(r0.IsAtPlace(P(Blue, 0).GetPlaceByPosition(15)));
		// A six takes Blue 0 from 9 to 15, onto Red 0.
		gc.DiceRolled(6);
		Click("Piece-Blue-0");
		Wait(1);
		Assert.False(r0.IsSpawned());
		// The captured piece goes back to its yard position, to 3 decimals, and reads 255.
		Assert.Equal(255, r0.movedPlace);
		Assert.Equal(yard.x, r0.transform.position.x, 3);
		Assert.Equal(yard.y, r0.transform.position.y, 3);
		Assert.True(P(Blue, 0).IsAtPlace(P(Blue, 0).GetPlaceByPosition(15)));
		Assert.Equal(1, MenuHandler.myProfile.TotalPieceCuts);
		Assert.Equal(Blue, gc.turnColor);
		gc.DiceRolled(6);
		// Blue 1 goes from 7 to 13, which is Red's start (13 + 0), a safe place: both pieces stay
		// and the cut count is still 1.
		Click("Piece-Blue-1");
		Wait(1);
		Assert.True(r1.IsAtSafePlace());
		Assert.True(r1.IsSpawned());
		Assert.True(r1.IsAtPlace(gc.GetStartingPlace(Red)));
		Assert.True(P(Blue, 1).IsAtPlace(gc.GetStartingPlace(Red)));
		Assert.Equal(1, MenuHandler.myProfile.TotalPieceCuts);
	}

	[Fact]
	public void NoMoveShowsPassTheBotPlaysAndTheTimerPassesTheTurn()
	{
		SignIn(2);
		// A 3 would take the piece from 55 past home at 56, and the yard pieces need a six, so
		// Blue has no valid move.
		Put(Blue, 55);
		gc.DiceRolled(3);
		Assert.False(P(Blue, 0).HasValidMove(3));
		Assert.True(gc.goButtonPass.activeSelf);
		Assert.True(gc.msgPassTurn.gameObject.activeSelf);
		Click("ButtonPass");
		Assert.Equal(Red, gc.turnColor);
		Assert.Equal(55, P(Blue, 0).movedPlace);
		// The bot plays Red while frames run, for up to 30 seconds (900 frames).
		Until(() => gc.turnColor == Blue, 30);
		Assert.Equal(Blue, gc.turnColor);
		Assert.Contains(Yard(Red).listPieces, p => p.IsSpawned());
		Assert.True(gc.dice.canRoll);
		gc.ttimer.ShowTimer(1, true);
		Stopwatch clock = Stopwatch.StartNew();
		// Frames here are paced by the wall clock, 20 ms apart for up to 4 seconds, instead of by
		// a frame count.
		while (gc.turnColor == Blue && clock.ElapsedMilliseconds < 4000) {
			Player.Frame();
			System.Threading.Thread.Sleep(20);
		}
		Assert.True(gc.ttimer.IsUp());
		Assert.Equal(Red, gc.turnColor);
	}

	[Fact]
	public void EveryColourWalksFiftySixStepsIntoItsOwnHomeColumnOnly()
	{
		SignIn(2);
		List<PiecePlace> redPath = null;
		foreach (ePieceColor c in new[] { Blue, Red, ePieceColor.Green, ePieceColor.Yellow }) {
			Piece pc = P(c, 0);
			PiecePlace place = gc.GetStartingPlace(c);
			List<PiecePlace> path = new List<PiecePlace> { place };
			// Walking one place at a time must match the place looked up by position at every
			// step; only 51 to 55 lie in the home column and only 56 is home.
			for (int i = 1; i <= 56; i++) {
				place = pc.GetNextPlace(place, 1);
				Assert.NotNull(place);
				Assert.Same(place, pc.GetPlaceByPosition((byte)i));
				Assert.True(!place.isTowardsHome || place.pColor == c, c + " enters another home column at " + i);
				Assert.Equal(i > 50, place.isTowardsHome);
				Assert.Equal(i == 56, place.isHome);
				path.Add(place);
			}
			// The starting place plus 56 steps gives 57 distinct places, so the path never repeats
			// a place.
			Assert.Equal(57, path.Distinct().Count());
			Assert.Null(pc.GetNextPlace(place, 1));
			if (c == Red) {
				redPath = path;
			}
		}
		Piece b = P(Blue, 0);
		// Blue's 50 is still on the shared track that Red walks; 51 is the first place of Blue's
		// own column.
		Assert.Contains(b.GetPlaceByPosition(50), redPath);
		Assert.DoesNotContain(b.GetPlaceByPosition(51), redPath);
		b.LoadServerPosition(50);
		Assert.False(b.IsTowardsHome());
		b.LoadServerPosition(51);
		Assert.True(b.IsTowardsHome());
		Assert.False(b.isAtHome);
		b.LoadServerPosition(56);
		Assert.True(b.isAtHome);
		Assert.True(b.IsAtPlace(b.GetPlaceByPosition(56)));
	}

	[Fact]
	public void BotPrefersACaptureThenASpawnOnSixAndElseHasNoMove()
	{
		SignIn(2);
		gc.moveAvailable = true;
		Put(Red, 20, 5);
		Put(Blue, 21);
		// 21 - 13 = 8, so Blue 0 stands on Red's position 8.
		Assert.True(P(Blue, 0).IsAtPlace(P(Red, 0).GetPlaceByPosition(8)));
		// With a 3, Red 1 goes from 5 to 8 and captures, so the bot picks piece 1 over Red 0's
		// plain move from 20 to 23.
		Assert.Equal(1, Bot(3));
		// With a 6, the bot picks piece 2, a yard piece, as the spawn.
		Assert.Equal(2, Bot(6));
		// A 4 takes 54 past 56, the piece at 56 is home and the yard pieces need a six, so no
		// piece can move.
		Put(Red, 54, 56, 255, 255);
		Assert.Equal(-1, Bot(4));
	}

	[Fact]
	public void AWinningMoveEndsTheGameCountsItAndAsksForARatingBeforeTheCelebration()
	{
		// Cleared so that the Contains check below sees only this game's events.
		ParseAnalytics.Events.Clear();
		SignIn(2);
		Put(Blue, 49, 56, 56, 56);
		gc.DiceRolled(6);
		Click("Piece-Blue-0");
		Wait(1);
		// The sum counts 66 for each of the three pieces at home and 55 plus 2 for the piece that
		// a six moved from 49 into the home column.
		Assert.Equal(3 * 66 + 2 + 55, InGameLeaderboard.instance.GetScore(Blue));
		// A 1 takes the last piece from 55 home, so all four are home and the result is set
		// without running any frames.
		gc.DiceRolled(1);
		Click("Piece-Blue-0");
		Assert.Equal(eGameResult.Completed, gc.result);
		Assert.Equal(Blue, gc.wonColor);
		Assert.True(Shown(Language.Get("WON_MSG")));
		UserProfile me = MenuHandler.myProfile;
		Assert.Equal(new[] { 1, 0, 1 }, new[] { me.Won, me.Lost, me.TotalPlayed });
		Assert.Equal(UserDataUpdateStatus.Updated, MenuHandler.DataStatus);
		// Single throws unless exactly one GamerInfo row matches the signed-in FbID.
		ParseObject row = ParseObject.GetQuery("GamerInfo").WhereEqualTo("FbID", FB.UserId).FindAsync().Result.Single();
		Assert.Equal(1, row.Get<int>("Won"));
		Assert.Contains("Result Won=True", ParseAnalytics.Events);
		Click("ButtonYes");
		Assert.True(gc.myFeedback.gameObject.activeSelf);
		Click("Star3");
		Wait(1);
		Assert.Equal(3, MenuHandler.myProfile.RatedStar);
		Assert.False(gc.myFeedback.gameObject.activeSelf);
		Assert.True(Shown(Language.Get("CELEBRATE_MSG")));
		Assert.Equal(3, ParseObject.GetQuery("GamerInfo").WhereEqualTo("FbID", FB.UserId).FindAsync().Result.Single().Get<int>("RatedStar"));
		// Four home pieces at 66 each give 264, both on the leaderboard and in the profile.
		Assert.Equal(4 * 66, InGameLeaderboard.instance.GetScore(Blue));
		Assert.Equal(4 * 66, me.TotalPoints);
	}

	[Fact]
	public void ALossCountsAndAfterTheRatingLeavesTheRoomForTheMenu()
	{
		SignIn(2);
		Room room = gc.GameClientInstance.CurrentRoom;
		Put(Red, 56, 56, 56, 56);
		gc.CheckResult();
		Wait(0.5f);
		Assert.Equal(eGameResult.Completed, gc.result);
		Assert.Equal(Red, gc.wonColor);
		Assert.True(Shown(Language.Get("LOST_MSG")));
		UserProfile me = MenuHandler.myProfile;
		// -24 matches the score terms used in the pause test: -6 for each of Blue's four yard
		// pieces.
		Assert.Equal(new[] { 0, 1, 1, -24 }, new[] { me.Won, me.Lost, me.TotalPlayed, me.TotalPoints });
		Click("ButtonYes");
		Assert.True(gc.myFeedback.gameObject.activeSelf);
		// The room still holds its players while the rating shows; only after the stars are given
		// is it left and the menu scene (level 1) loaded.
		Assert.NotEmpty(room.Players);
		Click("Star3");
		Wait(1);
		Assert.Equal(3, MenuHandler.myProfile.RatedStar);
		Assert.Empty(room.Players);
		Assert.Equal(1, MenuLoader.levelToLoad);
		Assert.NotNull(Object.FindObjectOfType(typeof(MenuLoader)));
		Assert.Null(Object.FindObjectOfType(typeof(GameController)));
	}

	[Fact]
	public void PauseShowsQuitOrResignByTheScoreAndResigningLeavesTheRoom()
	{
		NoEmoHint();
		SignIn(2);
		Room room = gc.GameClientInstance.CurrentRoom;
		Click("ButtonPause");
		Assert.True(gc.goMenuPause.activeSelf);
		Assert.Equal(Language.Get("QUIT_BUTTON"), gc.textPauseQuit.GetComponent<tk2dTextMesh>().text);
		Click("ButtonResume");
		Wait(1);
		Assert.False(gc.goMenuPause.activeSelf);
		Put(Blue, 255, 10, 52, 56);
		gc.DiceRolled(6);
		Click("Piece-Blue-1");
		Wait(1);
		// -6 for the yard piece, 16 for the piece moved from 10, 2 + 52 for the piece in the home
		// column and 10 + 56 for the one at home make 130.
		Assert.Equal(-6 + 16 + (2 + 52) + (10 + 56), InGameLeaderboard.instance.GetScore(Blue));
		Assert.Equal(-24, InGameLeaderboard.instance.GetScore(Red));
		Assert.True(Shown("Score-Blue: 130"));
		Click("ButtonPause");
		Assert.Equal(Language.Get("RESIGN_BUTTON"), gc.textPauseQuit.GetComponent<tk2dTextMesh>().text);
		Click("ButtonQuit");
		Assert.True(Shown(Language.Get("RESIGN_LOSE_MSG")));
		Click("ButtonYes");
		Assert.Empty(room.Players);
		Assert.Equal(1, MenuLoader.levelToLoad);
		Assert.NotNull(Object.FindObjectOfType(typeof(MenuLoader)));
		Assert.Null(Object.FindObjectOfType(typeof(GameController)));
	}

	[Fact]
	public void DiceGiveASixAfterNineRollsWithoutOneAndNeverThreeAlike()
	{
		SignIn(2);
		Put(Blue, 10);
		for (int i = 0; i < 60; i++) {
			// Each pass gives two equal previous rolls, cycling through 1 to 6 ten times; the new
			// roll must differ, be in 1 to 6 and be appended to the list.
			List<int> rolls = new List<int> { i % 6 + 1, i % 6 + 1 };
			Assert.NotEqual(i % 6 + 1, gc.GetDiceNumToRoll(rolls));
			Assert.Equal(3, rolls.Count);
			Assert.InRange(rolls[2], 1, 6);
		}
		// Ten rolls without a six force a six; the list drops its oldest entry and appends the new
		// roll, so it keeps ten.
		List<int> ten = new List<int> { 1, 2, 3, 4, 5, 1, 2, 3, 4, 5 };
		Assert.Equal(6, gc.GetDiceNumToRoll(ten));
		Assert.Equal(new[] { 2, 3, 4, 5, 1, 2, 3, 4, 5, 6 }, ten);
	}

	[Fact]
	public void TheEmoHintLetsOnlyMyEmoticonBeTappedAndMyChoiceReachesTheRoom()
	{
		SignIn(2);
		Put(Blue, 55);
		gc.DiceRolled(3);
		Click("ButtonPass");
		Until(() => gc.msgEmoHint.gameObject.activeSelf, 20);
		Assert.True(gc.msgEmoHint.gameObject.activeSelf);
		// While the hint is shown, the dice cannot be found as clickable.
		Assert.False(Player.Click("Dice"));
		Click("EmoIcon-Blue");
		Assert.True(gc.emoSetter.gameObject.activeSelf);
		Click("Emo-Wink");
		Click("ButtonYes");
		Wait(1);
		Assert.False(gc.emoSetter.gameObject.activeSelf);
		Assert.True(gc.msgEmoHint == null || !gc.msgEmoHint.gameObject.activeSelf);
		Assert.False(P(Red, 0).touchCollider.enabled);	// the hint gives back only what it took
		Assert.Equal(eEmoId.Wink, Yard(Blue).emo.emoId);
		Assert.Equal("Wink", Yard(Blue).emo.spriteEmo.CurrentSprite.name);
		Until(() => gc.turnColor == Blue, 30);
		Click("Dice");
		Until(() => gc.moveAvailable, 3);
		// The chosen emoticon's number must appear at the end of Blue's room property, between
		// semicolons, after the next roll.
		Assert.EndsWith(";" + (int)eEmoId.Wink + ";", gc.GameClientInstance.CurrentRoom.CustomProperties["Blue"].ToString());
	}
}
