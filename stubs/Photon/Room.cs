// Stand-in for Exit Games' Photon LoadBalancing SDK (Room.cs, Player.cs, not rebuilt): a client's copy of its room on the game
// server, brought up to date from the server each time the client's Service() runs; setting IsOpen or IsVisible goes to the server.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public class Player
	{
		public int ID { get; internal set; }
		public string Name { get; set; }
		public bool IsInactive { get; internal set; }
		internal Room room;

		public bool IsMasterClient {
			get { return room != null && room.MasterClientId == ID; }
		}
	}

	public class Room
	{
		public string Name { get; internal set; }
		public byte MaxPlayers { get; internal set; }
		public int MasterClientId { get; internal set; }
		public Dictionary<int, Player> Players { get; private set; }
		public Hashtable CustomProperties { get; private set; }
		readonly LoadBalancingClient client;
		bool open, visible;

		internal Room(LoadBalancingClient client, GameServer.RoomState state)
		{
			this.client = client;
			Name = state.Name;
			MaxPlayers = state.Max;
			Players = new Dictionary<int, Player>();
			CustomProperties = new Hashtable();
			Load(state);
		}

		public bool IsOpen {
			get { return open; }
			set { open = value; client.SetRoomFlags(this); }
		}

		public bool IsVisible {
			get { return visible; }
			set { visible = value; client.SetRoomFlags(this); }
		}

		public int PlayerCount {
			get { return Players.Count; }
		}

		public Player GetPlayer(int id)
		{
			Player player;
			Players.TryGetValue(id, out player);
			return player;
		}

		// the server's state of this room; the Player objects (the local one above all) are kept
		internal void Load(GameServer.RoomState state)
		{
			open = state.Open;
			visible = state.Visible;
			MasterClientId = state.Master;
			Dictionary<int, Player> players = new Dictionary<int, Player>();
			foreach (GameServer.PlayerState p in state.Players) {
				Player player = GetPlayer(p.Id) ?? new Player { ID = p.Id, room = this };
				player.Name = p.Name;
				player.IsInactive = p.Inactive;
				players[p.Id] = player;
			}
			Players = players;
			CustomProperties.Clear();
			foreach (KeyValuePair<object, object> kv in GameServer.ToHashtable(state.Props)) {
				CustomProperties[kv.Key] = kv.Value;
			}
		}
	}
}
