// Stand-in for Exit Games' Photon LoadBalancingClient (SDK, not rebuilt) and its master/game server: the rooms live
// in this process and every client shares them. No socket: each op is done by the server at once, while the
// client's answers, state changes and events wait in its queue until its Service() hands them out.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public class LoadBalancingClient
	{
		public enum ServerConnection { MasterServer, GameServer, NameServer }

		static List<Room> rooms = new List<Room>();
		static int roomsCreated;

		public static void ResetServer()
		{
			rooms.Clear();
			roomsCreated = 0;
		}

		public string AppId;
		public string AppVersion;
		public Action<ClientState> OnStateChangeAction;
		public Player LocalPlayer { get; private set; }
		public Room CurrentRoom { get; private set; }
		public ServerConnection Server { get; private set; }
		ClientState state;
		List<Action> queue = new List<Action>();

		public LoadBalancingClient()
		{
			LocalPlayer = new Player { ID = -1 };
		}

		public string PlayerName {
			get { return LocalPlayer.Name; }
			set { LocalPlayer.Name = value; }
		}

		public ClientState State {
			get { return state; }
			protected set {
				state = value;
				if (OnStateChangeAction != null) {
					OnStateChangeAction(state);
				}
			}
		}

		public bool IsConnected {
			get { return state != ClientState.Uninitialized; }
		}

		internal void Later(Action action)
		{
			queue.Add(action);
		}

		public void Service()
		{
			List<Action> now = queue;
			queue = new List<Action>();
			foreach (Action action in now) {
				action();
			}
		}

		public virtual void OnOperationResponse(OperationResponse operationResponse)
		{
		}

		public virtual void OnEvent(EventData photonEvent)
		{
		}

		public bool ConnectToRegionMaster(string region)
		{
			Later(() => {
				State = ClientState.ConnectingToMasterserver;
				Later(() => {
					State = ClientState.ConnectedToMaster;
					Later(() => State = ClientState.JoinedLobby);
				});
			});
			return true;
		}

		public bool OpJoinRandomRoom()
		{
			return Join(rooms.Find(r => r.IsOpen && r.IsVisible && r.HasSpace), OperationCode.JoinRandomGame, ErrorCode.NoRandomMatchFound, 0);
		}

		public bool OpJoinRoom(string roomName)
		{
			return OpJoinRoom(roomName, false);
		}

		public bool OpJoinRoom(string roomName, bool createIfNotExists)
		{
			Room room = rooms.Find(r => r.Name == roomName);
			if (room == null && createIfNotExists) {
				room = NewRoom(roomName, true, true, 0);
			}
			return Join(room, OperationCode.JoinGame, ErrorCode.GameDoesNotExist, 0);
		}

		public bool OpJoinRoom(string roomName, int actorNumber)
		{
			return Join(rooms.Find(r => r.Name == roomName), OperationCode.JoinGame, ErrorCode.GameDoesNotExist, actorNumber);
		}

		public bool OpCreateRoom(string roomName, bool isVisible, bool isOpen, byte maxPlayers)
		{
			if (roomName != null && rooms.Exists(r => r.Name == roomName)) {
				return Join(null, OperationCode.CreateGame, ErrorCode.GameIdAlreadyExists, 0);
			}
			return Join(NewRoom(roomName, isVisible, isOpen, maxPlayers), OperationCode.CreateGame, ErrorCode.Ok, 0);
		}

		Room NewRoom(string roomName, bool isVisible, bool isOpen, byte maxPlayers)
		{
			Room room = new Room(roomName ?? "Room" + (++roomsCreated), isVisible, isOpen, maxPlayers);
			rooms.Add(room);
			return room;
		}

		bool Join(Room room, byte opCode, short notFound, int actorNumber)
		{
			if (CurrentRoom != null) {
				return false;
			}
			short error = notFound;
			Player player = room == null ? null : room.GetPlayer(actorNumber);
			if (player != null && player.IsInactive) {
				player.IsInactive = false;
			}
			else if (room != null) {
				error = !room.IsOpen ? ErrorCode.GameClosed : !room.HasSpace ? ErrorCode.GameFull : ErrorCode.Ok;
				player = error != ErrorCode.Ok ? null : new Player { ID = ++room.lastActorId, Name = PlayerName };
			}
			if (player == null) {
				Later(() => OnOperationResponse(new OperationResponse { OperationCode = opCode, ReturnCode = error, DebugMessage = "join failed" }));
				return true;
			}
			player.room = room;
			player.client = this;
			room.Players[player.ID] = player;
			if (room.GetPlayer(room.MasterClientId) == null || room.GetPlayer(room.MasterClientId).IsInactive) {
				room.MasterClientId = player.ID;
			}
			room.SendToOthers(player, new EventData { Code = EventCode.Join });
			Later(() => {
				CurrentRoom = room;
				LocalPlayer = player;
				Server = ServerConnection.GameServer;
				State = ClientState.Joined;
				OnOperationResponse(new OperationResponse { OperationCode = opCode, ReturnCode = ErrorCode.Ok });
			});
			return true;
		}

		public bool OpLeaveRoom()
		{
			return OpLeaveRoom(false);
		}

		public bool OpLeaveRoom(bool willComeBack)
		{
			Room room = CurrentRoom;
			if (room == null) {
				return false;
			}
			Player me = LocalPlayer;
			if (willComeBack) {
				me.IsInactive = true;
			}
			else {
				room.Players.Remove(me.ID);
			}
			Player next = null;
			foreach (Player p in room.Players.Values) {
				if (!p.IsInactive && (next == null || p.ID < next.ID)) {
					next = p;
				}
			}
			if (next == null) {
				rooms.Remove(room);
			}
			else if (room.MasterClientId == me.ID) {
				room.MasterClientId = next.ID;
			}
			room.SendToOthers(me, new EventData { Code = EventCode.Leave });
			Later(() => {
				CurrentRoom = null;
				Server = ServerConnection.MasterServer;
				State = ClientState.ConnectedToMaster;
			});
			return true;
		}

		public bool OpSetCustomPropertiesOfRoom(Hashtable propertiesToSet)
		{
			if (CurrentRoom == null) {
				return false;
			}
			Hashtable changed = new Hashtable();
			foreach (KeyValuePair<object, object> kv in propertiesToSet) {
				CurrentRoom.CustomProperties[kv.Key] = kv.Value;
				changed[kv.Key] = kv.Value;
			}
			EventData ev = new EventData { Code = EventCode.PropertiesChanged };
			ev.Parameters[ParameterCode.Properties] = changed;
			CurrentRoom.SendToOthers(LocalPlayer, ev);
			return true;
		}
	}
}
