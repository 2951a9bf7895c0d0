// Stand-in for Exit Games' Photon LoadBalancing SDK (Room.cs, Player.cs, not rebuilt): one Room object is the game
// server's room and every client in it shares it; each Player belongs to the client that joined as it.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public class Player
	{
		public int ID { get; internal set; }
		public string Name { get; set; }
		public bool IsInactive { get; internal set; }
		internal Room room;
		internal LoadBalancingClient client;

		public bool IsMasterClient {
			get { return room != null && room.MasterClientId == ID; }
		}
	}

	public class Room
	{
		public string Name { get; internal set; }
		public bool IsOpen { get; set; }
		public bool IsVisible { get; set; }
		public byte MaxPlayers { get; internal set; }
		public int MasterClientId { get; internal set; }
		public Dictionary<int, Player> Players { get; private set; }
		public Hashtable CustomProperties { get; private set; }
		internal int lastActorId;

		internal Room(string name, bool isVisible, bool isOpen, byte maxPlayers)
		{
			Name = name;
			IsVisible = isVisible;
			IsOpen = isOpen;
			MaxPlayers = maxPlayers;
			Players = new Dictionary<int, Player>();
			CustomProperties = new Hashtable();
		}

		public int PlayerCount {
			get { return Players.Count; }
		}

		internal bool HasSpace {
			get { return MaxPlayers == 0 || PlayerCount < MaxPlayers; }
		}

		public Player GetPlayer(int id)
		{
			Player player;
			Players.TryGetValue(id, out player);
			return player;
		}

		internal void SendToOthers(Player sender, EventData ev)
		{
			foreach (Player p in Players.Values) {
				if (p != sender && !p.IsInactive) {
					LoadBalancingClient client = p.client;
					client.Later(() => client.OnEvent(ev));
				}
			}
		}
	}
}
