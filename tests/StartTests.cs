using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Xunit;
using Player = StandIn.Player;

public class StartTests : GameTest
{
	[Fact]
	public void BuildAccessCheckRefusesAndLoadsNothing()
	{
		// Level 0 holds the access check. When refused, the menu is never loaded.
		Start(0);
		Wait(3);
		Assert.True(Shown("You are not allowed to use this"));
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(MenuHandler)));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MenuLoader)));
		Assert.Equal("a\n verylongword", MessageBox.GetLinedMsg("a verylongword", 5));	// a word longer than a line gets a line of its own
	}

	[Fact]
	public void GameSceneSignsInJoinsARoomAndGivesMeTheFirstRoll()
	{
		SignIn(2);
		GameController gc = GameController.instance;
		// "Player" is the local user's default name.
		Assert.Equal("Player", FbHandler.username);
		Assert.Equal(ePieceColor.Blue, gc.myPieceColor);
		Assert.Equal(ePieceColor.Blue, gc.turnColor);
		Assert.True(gc.GameClientInstance.IsMyTurn);
		Assert.True(gc.GameClientInstance.CurrentRoom.CustomProperties["as"].ToString().Contains(GameController.strBotFbID));
		// An Ok answer received outside a room must be handled without throwing.
		new LudoClient().OnOperationResponse(new OperationResponse { ReturnCode = ErrorCode.Ok });	// an answer out of a room, as to an authentication
	}
}
