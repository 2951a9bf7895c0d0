// Stand-in for Exit Games' Photon LoadBalancing SDK (LoadBalancingPeer.cs, not rebuilt): the codes of the operations,
// errors, events and parameters that the game server stand-in uses.
namespace ExitGames.Client.Photon.LoadBalancing
{
	public enum ClientState
	{
		Uninitialized,
		ConnectingToMasterserver,
		ConnectedToMaster,
		JoinedLobby,
		Joining,
		Joined
	}

	public class OperationCode
	{
		public const byte JoinRandomGame = 225;
		public const byte JoinGame = 226;
		public const byte CreateGame = 227;
	}

	public class ErrorCode
	{
		public const short Ok = 0;
		public const short GameDoesNotExist = 32758;
		public const short NoRandomMatchFound = 32760;
		public const short GameClosed = 32764;
		public const short GameFull = 32765;
		public const short GameIdAlreadyExists = 32766;
	}

	public class EventCode
	{
		public const byte PropertiesChanged = 253;
		public const byte Leave = 254;
		public const byte Join = 255;
	}

	public class ParameterCode
	{
		public const byte Properties = 251;
	}
}
