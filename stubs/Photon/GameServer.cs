// Stand-in for Exit Games' Photon master and game server (not rebuilt): the rooms, their players and custom properties, and the
// events that each player has not yet been handed, kept in photon.json in the stand-in servers' folder so that two runs share them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StandIn;

namespace ExitGames.Client.Photon.LoadBalancing
{
	internal class GameServer
	{
		internal class Prop { public string Key, Type, Value; }
		internal class PlayerState { public int Id; public string Name; public bool Inactive; public long Seen; }
		internal class RoomState
		{
			public string Name;
			public bool Open, Visible;
			public byte Max;
			public int Master, LastActor;
			public List<PlayerState> Players = new List<PlayerState>();
			public List<Prop> Props = new List<Prop>();

			public PlayerState Get(int id) { return Players.Find(p => p.Id == id); }
			public bool HasSpace() { return Max == 0 || Players.Count < Max; }
		}
		internal class EventState { public string Room; public int To; public byte Code; public List<Prop> Props; }

		const string File = "photon.json";
		static readonly long LostAfter = TimeSpan.FromSeconds(10).Ticks;

		public int RoomsCreated;
		public List<RoomState> Rooms = new List<RoomState>();
		public List<EventState> Events = new List<EventState>();

		// An op of the server: the rooms as the file has them, with the players whose clients went quiet dropped first.
		internal static R Do<R>(Func<GameServer, R> op)
		{
			return ServerFolder.Use<GameServer, R>(File, s => {
				foreach (RoomState room in s.Rooms.ToList())
					foreach (PlayerState p in room.Players.Where(p => !p.Inactive && Now - p.Seen > LostAfter).ToList())
						s.Leave(room, p.Id, false);
				return op(s);
			});
		}

		// An op on one room: change runs only when the server has the room; the room as the server has it is returned.
		internal static RoomState InRoom(string name, Action<GameServer, RoomState> change)
		{
			return Do(s => {
				RoomState room = s.Find(name);
				if (room != null) change(s, room);
				return room;
			});
		}

		internal static void Reset()
		{
			ServerFolder.Delete(File);
		}

		internal static long Now { get { return DateTime.UtcNow.Ticks; } }

		internal RoomState Find(string name)
		{
			return Rooms.Find(r => r.Name == name);
		}

		internal RoomState NewRoom(string name, bool isVisible, bool isOpen, byte maxPlayers)
		{
			RoomState room = new RoomState { Name = name ?? "Room" + (++RoomsCreated), Visible = isVisible, Open = isOpen, Max = maxPlayers };
			Rooms.Add(room);
			return room;
		}

		internal void Leave(RoomState room, int id, bool willComeBack)
		{
			if (willComeBack) room.Get(id).Inactive = true;
			else room.Players.RemoveAll(p => p.Id == id);
			Events.RemoveAll(e => e.Room == room.Name && e.To == id);
			PlayerState next = room.Players.Where(p => !p.Inactive).OrderBy(p => p.Id).FirstOrDefault();
			if (next == null) {
				Rooms.Remove(room);
				Events.RemoveAll(e => e.Room == room.Name);
			}
			else if (room.Master == id) room.Master = next.Id;
			SendToOthers(room, id, EventCode.Leave, null);
		}

		internal void SendToOthers(RoomState room, int sender, byte code, List<Prop> props)
		{
			foreach (PlayerState p in room.Players)
				if (p.Id != sender && !p.Inactive) Events.Add(new EventState { Room = room.Name, To = p.Id, Code = code, Props = props });
		}

		// the events waiting for this player, taken off the server
		internal List<EventData> Take(string room, int to)
		{
			List<EventState> mine = Events.FindAll(e => e.Room == room && e.To == to);
			Events.RemoveAll(mine.Contains);
			return mine.Select(e => {
				EventData ev = new EventData { Code = e.Code };
				if (e.Props != null) ev.Parameters[ParameterCode.Properties] = ToHashtable(e.Props);
				return ev;
			}).ToList();
		}

		internal static List<Prop> ToProps(Hashtable h)
		{
			return h.Select(kv => new Prop { Key = kv.Key.ToString(), Type = kv.Value.GetType().FullName, Value = Convert.ToString(kv.Value, CultureInfo.InvariantCulture) }).ToList();
		}

		internal static Hashtable ToHashtable(List<Prop> props)
		{
			Hashtable h = new Hashtable();
			foreach (Prop p in props) h[p.Key] = Convert.ChangeType(p.Value, Type.GetType(p.Type), CultureInfo.InvariantCulture);
			return h;
		}
	}
}
