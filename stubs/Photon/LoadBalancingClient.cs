// Stand-in for Exit Games' Photon LoadBalancingClient (SDK, not rebuilt): no socket; each op is done at once by the game server
// stand-in (GameServer, shared through the servers' folder), while the client's answers and state changes wait in its queue until
// its Service() hands them out, with the events that the server keeps for its player.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public class LoadBalancingClient
	{
		public enum ServerConnection { MasterServer, GameServer, NameServer }

		public static void ResetServer()
		{
			GameServer.Reset();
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

		/// <summary>
		/// In place of Photon's network dispatch, this runs the actions queued before the call,
		/// leaving any that they queue for the next call, then reloads the current room and hands
		/// out this player's waiting events.
		/// </summary>
		public void Service()
		{
			List<Action> now = queue;
			queue = new List<Action>();
			foreach (Action action in now) {
				action();
			}
			Room room = CurrentRoom;
			if (room == null) {
				return;
			}
			int me = LocalPlayer.ID;
			GameServer.RoomState shared = null;
			List<EventData> events = GameServer.Do(s => {
				shared = s.Find(room.Name);
				GameServer.PlayerState player = shared == null ? null : shared.Get(me);
				if (player != null && !player.Inactive && GameServer.Now - player.Seen > TimeSpan.TicksPerSecond) {
					player.Seen = GameServer.Now;
				}
				return s.Take(room.Name, me);
			});
			if (shared != null) {
				room.Load(shared);
			}
			foreach (EventData ev in events) {
				OnEvent(ev);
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
			// The region is ignored and no name server is contacted. Each of the next three
			// Service() calls moves the state one step: connecting, connected, then in the lobby.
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
			return Join(s => s.Rooms.Find(r => r.Open && r.Visible && r.HasSpace()), OperationCode.JoinRandomGame, ErrorCode.NoRandomMatchFound, 0);
		}

		public bool OpJoinRoom(string roomName)
		{
			return OpJoinRoom(roomName, false);
		}

		public bool OpJoinRoom(string roomName, bool createIfNotExists)
		{
			return Join(s => s.Find(roomName) ?? (createIfNotExists ? s.NewRoom(roomName, true, true, 0) : null), OperationCode.JoinGame, ErrorCode.GameDoesNotExist, 0);
		}

		public bool OpJoinRoom(string roomName, int actorNumber)
		{
			return Join(s => s.Find(roomName), OperationCode.JoinGame, ErrorCode.GameDoesNotExist, actorNumber);
		}

		public bool OpCreateRoom(string roomName, bool isVisible, bool isOpen, byte maxPlayers)
		{
			return Join(s => roomName != null && s.Find(roomName) != null ? null : s.NewRoom(roomName, isVisible, isOpen, maxPlayers),
				OperationCode.CreateGame, ErrorCode.GameIdAlreadyExists, 0);
		}

		bool Join(Func<GameServer, GameServer.RoomState> pick, byte opCode, short notFound, int actorNumber)
		{
			if (CurrentRoom != null) {
				return false;
			}
			short error = notFound;
			int id = 0;
			GameServer.RoomState joined = GameServer.Do(s => {
				GameServer.RoomState room = pick(s);
				GameServer.PlayerState player = room == null ? null : room.Get(actorNumber);
				if (player != null && player.Inactive) {
					player.Inactive = false;
				}
				else if (room != null) {
					error = !room.Open ? ErrorCode.GameClosed : !room.HasSpace() ? ErrorCode.GameFull : ErrorCode.Ok;
					player = error != ErrorCode.Ok ? null : new GameServer.PlayerState { Id = ++room.LastActor, Name = PlayerName };
				}
				if (player == null) {
					return null;
				}
				player.Seen = GameServer.Now;
				if (room.Get(player.Id) == null) {
					room.Players.Add(player);
				}
				if (room.Get(room.Master) == null || room.Get(room.Master).Inactive) {
					room.Master = player.Id;
				}
				s.SendToOthers(room, player.Id, EventCode.Join, null);
				id = player.Id;
				return room;
			});
			if (joined == null) {
				Later(() => OnOperationResponse(new OperationResponse { OperationCode = opCode, ReturnCode = error, DebugMessage = "join failed" }));
				return true;
			}
			Room mine = new Room(this, joined);
			Later(() => {
				CurrentRoom = mine;
				LocalPlayer = mine.GetPlayer(id);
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
			GameServer.RoomState shared = GameServer.InRoom(room.Name, (s, r) => {
				if (r.Get(me.ID) != null) {
					s.Leave(r, me.ID, willComeBack);
				}
			});
			if (shared != null) {
				room.Load(shared);
			}
			// On the next Service() the client goes straight back to ConnectedToMaster, without
			// the leaving and reconnecting states that Photon passes through.
			Later(() => {
				CurrentRoom = null;
				Server = ServerConnection.MasterServer;
				State = ClientState.ConnectedToMaster;
			});
			return true;
		}

		public bool OpSetCustomPropertiesOfRoom(Hashtable propertiesToSet)
		{
			Room room = CurrentRoom;
			if (room == null) {
				return false;
			}
			foreach (KeyValuePair<object, object> kv in propertiesToSet) {
				room.CustomProperties[kv.Key] = kv.Value;
			}
			List<GameServer.Prop> changed = GameServer.ToProps(propertiesToSet);
			int me = LocalPlayer.ID;
			GameServer.InRoom(room.Name, (s, r) => {
				r.Props.RemoveAll(p => changed.Exists(c => c.Key == p.Key));
				r.Props.AddRange(changed);
				s.SendToOthers(r, me, EventCode.PropertiesChanged, changed);
			});
			return true;
		}

		internal void SetRoomFlags(Room room)
		{
			GameServer.InRoom(room.Name, (s, r) => {
				r.Open = room.IsOpen;
				r.Visible = room.IsVisible;
			});
		}
	}
}
