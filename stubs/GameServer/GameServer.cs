// Stand-in for the game's server (not rebuilt here): answers the client's server RPCs in the same
// process with plain in-memory data. It knows players by the arguments they send.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Hero
{
	public int lvl = 1, point, exp, con = 10, intell = 5, mean = 10, hat = 101, staff = 201, goold, kristals;
	public string Hats = "101", Staffs = "201", Friends = string.Empty;
	public string Spells = "FireArrow|DeathCoil|EnergyBall|CleanSpell|PowerShield|TeleportSpell|HealSpell|StunSpell|CourseSpell|FireBall";
	public string CurrentSpells = "FireArrow|DeathCoil|EnergyBall|CleanSpell|PowerShield|TeleportSpell|HealSpell|StunSpell|CourseSpell|FireBall";

	public Hero Copy() { return (Hero)MemberwiseClone(); }
}

public class Account
{
	public string Password;
	public Hero Hero;
}

public class ServerParty
{
	public int Id;
	public List<NetworkPlayer> Members = new List<NetworkPlayer>();
}

public class ServerRoom
{
	public int Id, Num;
	public List<NetworkPlayer> Players, Side1, Side2;
}

public class GameServer : MonoBehaviour
{
	public int Port = 25000;
	public int MaxOnline = 100;
	public string News = "The arena is open|Training against the bot is free";
	public Hero NewHero = new Hero();

	public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
	public Dictionary<string, NetworkPlayer> Online = new Dictionary<string, NetworkPlayer>();
	public List<KeyValuePair<string, NetworkPlayer>> Waiting = new List<KeyValuePair<string, NetworkPlayer>>();
	public List<ServerParty> Parties = new List<ServerParty>();
	public List<NetworkPlayer> QueueOne = new List<NetworkPlayer>();
	public List<ServerParty> QueueTwo = new List<ServerParty>();
	public List<ServerRoom> Rooms = new List<ServerRoom>();
	public List<string> Errors = new List<string>();
	float serverTime;
	int lastId;

	// The clock in tenths of a second, as the client's cTick.
	public int Tick { get { return (int)Math.Truncate(serverTime * 10); } }

	void Awake()
	{
		Network.InitializeServer(MaxOnline, Port, false);
	}

	void Update()
	{
		serverTime += Time.deltaTime;
	}

	void Send(NetworkPlayer pl, string name, params object[] args)
	{
		GetComponent<NetworkView>().RPC(name, pl, args);
	}

	string LoginOf(NetworkPlayer pl)
	{
		return Online.FirstOrDefault(x => x.Value == pl).Key ?? string.Empty;
	}

	ServerParty PartyOf(NetworkPlayer pl)
	{
		return Parties.FirstOrDefault(x => x.Members.Contains(pl));
	}

	ServerParty NewParty(params NetworkPlayer[] members)
	{
		ServerParty party = new ServerParty { Id = ++lastId };
		party.Members.AddRange(members);
		Parties.Add(party);
		return party;
	}

	void OnPlayerConnected(NetworkPlayer pl)
	{
		Send(pl, "SendServerTime", serverTime);
		Send(pl, "HalloClient");
	}

	void OnPlayerDisconnected(NetworkPlayer pl)
	{
		ServerParty party = PartyOf(pl);
		if (party != null)
			LeaveTheParty(party.Id);
		QueueOne.Remove(pl);
		ServerRoom room = Rooms.FirstOrDefault(x => x.Players.Contains(pl));
		if (room != null)
			Leave(room, pl);
		Online.Remove(LoginOf(pl));
		Waiting.RemoveAll(x => x.Value == pl);
		Admit();
	}

	[RPC] void HalloServer(NetworkPlayer client, string nickname, string password, bool isRegistration, string gameVers)
	{
		Account account;
		Accounts.TryGetValue(nickname, out account);
		if (isRegistration)
		{
			if (account != null)
			{
				Send(client, "LRMessage", "This login is already taken", 0, 0);
				return;
			}
			Accounts[nickname] = new Account { Password = password, Hero = NewHero.Copy() };
			Send(client, "LRMessage", "Account has been created", 0, 0);
			Send(client, "HalloClient");
		}
		else if (account == null || account.Password != password)
		{
			Send(client, "LRMessage", "Wrong login or password", 0, 0);
		}
		else if (Online.Count >= MaxOnline && !Online.ContainsKey(nickname))
		{
			Waiting.Add(new KeyValuePair<string, NetworkPlayer>(nickname, client));
			Send(client, "LRQueue", Waiting.Count);
		}
		else
		{
			Enter(nickname, client);
		}
	}

	void Enter(string login, NetworkPlayer client)
	{
		Online[login] = client;
		Hero h = Accounts[login].Hero;
		string top = string.Join("|", Accounts.OrderByDescending(x => x.Value.Hero.lvl).ThenByDescending(x => x.Value.Hero.exp).Take(10)
			.Select(x => x.Key + " " + x.Value.Hero.lvl));
		Send(client, "LRMessage", "Welcome, " + login + "!", 0, 1);
		Send(client, "TransferCharacteristics", h.lvl, h.point, h.exp, h.con, h.intell, h.mean, h.Hats, h.hat, h.Staffs, h.staff,
			h.Spells, h.CurrentSpells, h.goold, h.kristals, h.Friends);
		Send(client, "UpdateFriends", h.Friends);
		Send(client, "UpdateNews", News);
		Send(client, "UpdateTOP10InClient", top);
	}

	// Lets the first waiting logins in while there is room, and tells the rest their new places.
	void Admit()
	{
		while (Waiting.Count > 0 && Online.Count < MaxOnline)
		{
			KeyValuePair<string, NetworkPlayer> first = Waiting[0];
			Waiting.RemoveAt(0);
			Send(first.Value, "LRQueue", 0);
			Enter(first.Key, first.Value);
		}
		for (int i = 0; i < Waiting.Count; i++)
			Send(Waiting[i].Value, "LRQueue", i + 1);
	}

	[RPC] void SendClientTime(NetworkPlayer pl, float clientTime)
	{
		Send(pl, "SendServerTime2", serverTime - clientTime, clientTime);
	}

	[RPC] void SendClientTime2(NetworkPlayer pl, float clientTime, float latency, float razn)
	{
		if (razn > 0.01f)
			Send(pl, "SendServerTime", serverTime);
	}

	[RPC] void SendAboutErrorToServer(string username, string error)
	{
		Errors.Add(username + ": " + error);
		Debug.Log("Server got an error report from " + username + ": " + error);
	}

	[RPC] void AskFriendQ(string login, string fr, string q)
	{
		if (Online.ContainsKey(fr))
			Send(Online[fr], "QuestionRPC", login, q);
	}

	[RPC] void AnswerTheQuestions(string pl1, string pl2, string txt)
	{
		if (!Online.ContainsKey(pl1) || !Online.ContainsKey(pl2))
			return;
		NetworkPlayer p1 = Online[pl1], p2 = Online[pl2];
		if (txt == "friend")
		{
			Befriend(pl1, pl2);
			Befriend(pl2, pl1);
			Send(p1, "UpdateFriends", Accounts[pl1].Hero.Friends);
			Send(p2, "UpdateFriends", Accounts[pl2].Hero.Friends);
		}
		else if (txt == "party")
		{
			Parties.RemoveAll(x => x.Members.Contains(p1) || x.Members.Contains(p2));
			ServerParty party = NewParty(p1, p2);
			Send(p1, "JoinThisGroup", p2, pl2, p2.guid, party.Id);
			Send(p2, "JoinThisGroup", p1, pl1, p1.guid, party.Id);
		}
	}

	void Befriend(string login, string friend)
	{
		Hero h = Accounts[login].Hero;
		if (!h.Friends.Split('|').Contains(friend))
			h.Friends = h.Friends == string.Empty ? friend : h.Friends + "|" + friend;
	}

	[RPC] void SendMessages(string name, string login, string sms)
	{
		if (Online.ContainsKey(name))
			Send(Online[name], "SendMessageToClient", login + ": " + sms);
	}

	[RPC] void LeaveTheParty(int pId)
	{
		ServerParty party = Parties.FirstOrDefault(x => x.Id == pId);
		if (party == null)
			return;
		foreach (NetworkPlayer pl in party.Members)
		{
			Send(pl, "RemoveParty");
			QueueOne.Remove(pl);
		}
		QueueTwo.Remove(party);
		Parties.Remove(party);
	}

	[RPC] void SearchGame(NetworkPlayer client, int pId, int isSolo)
	{
		ServerParty party = PartyOf(client);
		if (party == null)
		{
			party = NewParty(client);
			Send(client, "JoinThisGroup", client, LoginOf(client), client.guid, party.Id);
		}
		foreach (NetworkPlayer pl in party.Members)
			Send(pl, "WaitingForBattle");
		if (isSolo == 0)
		{
			ServerRoom room = Open(new List<NetworkPlayer> { client }, new List<NetworkPlayer>());
			Send(client, "CreateRoomTrening", room.Id, room.Num);
		}
		else if (isSolo == 1)
		{
			QueueOne.Add(client);
			if (QueueOne.Count < 2)
				return;
			NetworkPlayer a = QueueOne[0], b = QueueOne[1];
			QueueOne.RemoveRange(0, 2);
			ServerRoom room = Open(new List<NetworkPlayer> { a }, new List<NetworkPlayer> { b });
			Send(a, "CreateRoomOne", b, LoginOf(b), b.guid, PartyOf(b).Id, room.Id, room.Num, 1, Tick + 10);
			Send(b, "CreateRoomOne", a, LoginOf(a), a.guid, PartyOf(a).Id, room.Id, room.Num, 2, Tick + 10);
		}
		else
		{
			if (!QueueTwo.Contains(party))
				QueueTwo.Add(party);
			MatchTwo();
		}
	}

	// Parties of two make a side; single players pair up into one. Two sides make a room.
	void MatchTwo()
	{
		List<List<ServerParty>> sides = new List<List<ServerParty>>();
		ServerParty single = null;
		foreach (ServerParty party in QueueTwo)
		{
			if (party.Members.Count == 2)
				sides.Add(new List<ServerParty> { party });
			else if (single != null)
			{
				sides.Add(new List<ServerParty> { single, party });
				single = null;
			}
			else
				single = party;
			if (sides.Count == 2)
				break;
		}
		if (sides.Count < 2)
			return;
		List<NetworkPlayer>[] players = sides.Select(s => s.SelectMany(x => x.Members).ToList()).ToArray();
		QueueTwo.RemoveAll(x => sides.Any(s => s.Contains(x)));
		ServerRoom room = Open(players[0], players[1]);
		for (int side = 0; side < 2; side++)
		{
			List<NetworkPlayer> opp = players[1 - side];
			for (int i = 0; i < 2; i++)
				Send(players[side][i], "CreateRoomTwo", opp[0], LoginOf(opp[0]), opp[0].guid, opp[1], LoginOf(opp[1]), opp[1].guid,
					PartyOf(opp[0]).Id, room.Id, room.Num, side + 1, i + 1, Tick + 10);
		}
	}

	ServerRoom Open(List<NetworkPlayer> side1, List<NetworkPlayer> side2)
	{
		int num = Enumerable.Range(0, 6).FirstOrDefault(n => !Rooms.Any(x => x.Num == n));
		ServerRoom room = new ServerRoom { Id = ++lastId, Num = num, Side1 = side1, Side2 = side2, Players = side1.Concat(side2).ToList() };
		Rooms.Add(room);
		return room;
	}

	ServerRoom RoomById(int roomId)
	{
		return Rooms.FirstOrDefault(x => x.Id == roomId);
	}

	void ToRoom(int roomId, string name, params object[] args)
	{
		ServerRoom room = RoomById(roomId);
		if (room != null)
			foreach (NetworkPlayer pl in room.Players)
				Send(pl, name, args);
	}

	[RPC] void AddObjectInCollection(int roomId, string itemName, int identy, string belong, Vector3 pos, Quaternion rot, int intell, int pid)
	{
		ToRoom(roomId, "AddObjectInClientCollection", itemName, identy, belong, pos, rot, intell, pid, Tick + 1);
	}

	[RPC] void DellObjectAsCollection(int roomId, int identy, string belong)
	{
		ToRoom(roomId, "DellObjectAsClientCollection", identy, belong);
	}

	[RPC] void ChangePositionInRoom(int roomId, int identy, string belong, Vector3 pos, int isTP, Vector3 nowPos)
	{
		ToRoom(roomId, "ChangePositionInClient", identy, belong, pos, isTP, Tick + 1, nowPos);
	}

	[RPC] void SendSpellRotateServer(int roomId, int identy, string belong, Quaternion rot, string oppBelong, int oppId)
	{
		ToRoom(roomId, "SendSpellRotateAsClientObject", identy, belong, rot, oppBelong, oppId);
	}

	[RPC] void BuffImpactToServer(int roomId, int PlId, string belong, string impact)
	{
		ServerRoom room = RoomById(roomId);
		if (room != null && room.Players.Any(x => x.guid == belong))
			Send(room.Players.First(x => x.guid == belong), "BuffImpactClient", PlId, impact);
	}

	// An empty belong is the bot's death, which the room wins.
	[RPC] void RemovePlayersObjects(int roomId, string belong)
	{
		ServerRoom room = RoomById(roomId);
		if (room == null)
			return;
		if (belong == string.Empty)
		{
			ToRoom(roomId, "EndOfBattle", 1);
			Close(room);
		}
		else if (room.Players.Any(x => x.guid == belong))
		{
			Leave(room, room.Players.First(x => x.guid == belong));
		}
	}

	void Leave(ServerRoom room, NetworkPlayer pl)
	{
		room.Players.Remove(pl);
		foreach (NetworkPlayer other in room.Players)
			Send(other, "RemovePlsObjects", pl.guid);
		Send(pl, "EndOfBattle", 0);
		room.Side1.Remove(pl);
		room.Side2.Remove(pl);
		List<NetworkPlayer> winners = room.Side1.Count == 0 ? room.Side2 : room.Side2.Count == 0 ? room.Side1 : null;
		if (winners == null)
			return;
		foreach (NetworkPlayer w in winners)
			Send(w, "EndOfBattle", 1);
		Parties.RemoveAll(x => x.Members.Contains(pl));
		Close(room);
	}

	// The battle's parties end with it, as the clients clear theirs.
	void Close(ServerRoom room)
	{
		Rooms.Remove(room);
		Parties.RemoveAll(x => x.Members.Any(room.Players.Contains));
	}
}
