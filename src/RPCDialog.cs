/*
 * Handles the client side of a Unity legacy-networking game session. Server RPCs land here and are
 * written into static state held by MainClient, GameSost, Characters, Room, MoveControll,
 * BotScript and NetworkSynchronization, and the client answers through its NetworkView. Methods
 * with empty bodies only name calls that are sent to the server and do nothing locally. A battle
 * begins when a queued room record's tick is reached in Update or when CreateRoomTrening arrives.
 * Both turn MainClient off, turn MoveControll on and place the player at a spawn, and EndOfBattle
 * or OnApplicationPause undo that. Each handler with a try block logs its exception and sends the
 * text to the server through SendAboutErrorToServer.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class RPCDialog : MonoBehaviour
{	
	/// <summary>
	/// Captured in Start and written back to transform.position when a battle ends or the
	/// application pauses, so the player returns to the lobby spot.
	/// </summary>
	public static Vector3 startPos;
	public GameObject Bot;
	/// <summary>
	/// The six spawn roots are added to Spawns in this order, so MoveControll.RoomNum 0 selects
	/// Spawn0 and RoomNum 5 selects Spawn5.
	/// </summary>
	public GameObject Spawn0;
	public GameObject Spawn1;
	public GameObject Spawn2;
	public GameObject Spawn3;
	public GameObject Spawn4;
	public GameObject Spawn5;
	/// <summary>
	/// Static and only appended to in Start, so the index-to-spawn mapping holds only while it has
	/// been filled once.
	/// </summary>
	public static List<GameObject> Spawns = new List<GameObject>();
	/// <summary>
	/// Room starts waiting for their tick, added by CreateRoomOne/CreateRoomTwo and consumed from
	/// index 0 by Update.
	/// </summary>
	public static List<RoomOne> RoomsOne = new List<RoomOne>();
	public static List<RoomTwo> RoomsTwo = new List<RoomTwo>();
	/// <summary>
	/// Degrees added around the local right axis after the player copies a spawn marker's rotation.
	/// </summary>
	public float startRot;
	/// <summary>
	/// Sent to the server in every HalloServer reply.
	/// </summary>
	public string GameVersion = "0.1.0";

	/// <summary>
	/// Spawns must be filled before any room handler runs, because those handlers index it with
	/// RoomNum.
	/// </summary>
	void Start () 
	{
		try
		{
			startPos = transform.position;
			Spawns.Add(Spawn0);
			Spawns.Add(Spawn1);
			Spawns.Add(Spawn2);
			Spawns.Add(Spawn3);
			Spawns.Add(Spawn4);
			Spawns.Add(Spawn5);
		}
		catch (Exception e)
		{
			Debug.Log(e);
			// Reports the exception text under the current login to the server-side
			// SendAboutErrorToServer.
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	/// <summary>
	/// Called by the server to greet the client, which replies with its own NetworkPlayer,
	/// credentials, the registration flag and GameVersion.
	/// </summary>
	[RPC] private void HalloClient()
	{   
		try
		{
			GetComponent<NetworkView>().RPC("HalloServer", RPCMode.Server, Network.player, MainClient.Login, MainClient.Password, 
			                                MainClient.isRegistration, GameVersion);
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	[RPC] private void HalloServer(NetworkPlayer client, string nickname, string password, bool isRegistration, string gameVers)
	{}

	/// <summary>
	/// Shows a login/registration result by setting CSost 20 with DSost 0. The server-chosen state
	/// pair is parked in TmpDSost/TmpCSost for later use.
	/// </summary>
	[RPC] public void LRMessage(string txt, int dSost, int cSost)
	{   
		try
		{
			// The string must match exactly; only this message clears isRegistration, so later
			// HalloServer calls send false.
			if(txt == "Account has been created")
			{
				MainClient.isRegistration = false;
			}
			MainClient.SystemMessage = txt;
			GameSost.DSost = 0;
			GameSost.CSost = 20;
			MainClient.TmpDSost = dSost;
			MainClient.TmpCSost = cSost;
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}	

	/// <summary>
	/// Same flow as LRMessage but with CSost 100; it is called locally by EndOfBattle rather than
	/// over the network.
	/// </summary>
	public void EndGame(string txt, int dSost, int cSost)
	{
		try
		{
			MainClient.SystemMessage = txt;
			GameSost.DSost = 0;
			GameSost.CSost = 100;
			MainClient.TmpDSost = dSost;
			MainClient.TmpCSost = cSost;
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	/// <summary>
	/// Shows a question from another player and saves the current state pair, so that state can be
	/// restored afterwards. Example: with DSost 3 and CSost 2 it stores Tmp (3, 2) and switches to
	/// (0, 21).
	/// </summary>
	[RPC] public void QuestionRPC(string askPl, string txt2)
	{
		try
		{
			// A question arriving while state 20 (a message) or 21 (another question) is showing
			// is dropped, not queued, which also keeps the saved Tmp pair from being overwritten.
			if(GameSost.CSost != 20 && GameSost.CSost != 21)
			{
				MainClient.SystemMessage = askPl + ": " + txt2;

				MainClient.Asking = askPl;
				MainClient.ActionIssue = txt2;
				MainClient.TmpDSost = GameSost.DSost;
				MainClient.TmpCSost = GameSost.CSost;
				GameSost.DSost = 0;
				GameSost.CSost = 21;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	/// <summary>
	/// Replaces the friend list from a pipe-separated string; empty segments are skipped, so
	/// "a||b|" gives [a, b].
	/// </summary>
	[RPC] public void UpdateFriends(string pls)
	{
		Characters.Friends.Clear();		
		foreach(string player in pls.Split('|'))
		{
			if(player != string.Empty)
			{
				Characters.Friends.Add(player);
			}
		}
	}

	/// <summary>
	/// Receives the full character snapshot. Stats are the base values plus the bonuses of the
	/// equipped hat and staff, and each list is rebuilt from a pipe-separated string.
	/// </summary>
	[RPC] private void TransferCharacteristics(int lvl, int point, int exp, int con, int intell, int mean, string Hats, int hat,
	                                           string Staffs,  int staff, string Spells, string CurrentSpells, int goold, int kristals, string Friends)
	{
		try
		{
			// The dress lookups run before any Characters field is written. An unknown hat or
			// staff id makes First throw, and the snapshot is then abandoned with the previous
			// stats untouched.
			int dressIntell = DressCollection.HatesCollection.First (x => x.id == hat).intell + DressCollection.StaffsCollection.First (x => x.id == staff).intell;
			int dressCon = DressCollection.HatesCollection.First (x => x.id == hat).con + DressCollection.StaffsCollection.First (x => x.id == staff).con;
			int dressMean = DressCollection.HatesCollection.First (x => x.id == hat).mean + DressCollection.StaffsCollection.First (x => x.id == staff).mean;
			Characters.lvl = lvl;
			Characters.poit = point;
			Characters.exp = exp;
			// Example: base con 5 with a hat giving 2 and a staff giving 1 stores 8, and HP later
			// becomes 80.
			Characters.con = con + dressCon;
			Characters.intell = intell + dressIntell;
			Characters.mean = mean + dressMean;
			Characters.hat = hat;
			Characters.staff = staff;
			Characters.goold = goold;
			Characters.kristals = kristals;
			// All five collections are cleared before refilling, so the snapshot replaces rather
			// than merges. A spell name missing from MainBook throws mid-way and leaves the lists
			// partly filled.
			Characters.hats.Clear ();
			Characters.staffs.Clear ();
			Characters.Friends.Clear ();		    
			Characters.Spells.Clear ();
			Characters.SpellBook.Clear ();
			foreach (string hat1 in Hats.Split('|')) 
			{
				if (hat1 != string.Empty) 
				{
					Characters.hats.Add (Convert.ToInt32 (hat1));
				}
			}
			foreach (string staff1 in Staffs.Split('|')) 
			{
				if (staff1 != string.Empty) 
				{
					Characters.staffs.Add (Convert.ToInt32 (staff1));
				}
			}
			foreach (string player in Friends.Split('|')) 
			{
				if (player != string.Empty) 
				{
					Characters.Friends.Add (player);
				}
			}
			foreach (string  spell in Spells.Split('|')) 
			{
				if (spell != string.Empty) 
				{
					Characters.Spells.Add (SpellBook.MainBook.First (x => x.Name == spell));
				}
			}
			// Slot counter that advances only on non-empty entries, so it indexes SpellsRects in
			// step with SpellBook; more entries than SpellsRects throws.
			int i = 0;
			foreach (string spell in CurrentSpells.Split('|')) 
			{
				if (spell != string.Empty) {
					// "0" marks an empty slot. Example: "Fire|0|Ice" gives slot 0 Fire, slot 1
					// empty and slot 2 Ice.
					if (spell == "0") 
					{
						Characters.SpellBook.Add (new SpellCell (false, null, SpellBook.SpellsRects [i]));
					} 
					else 
					{
						// Each filled slot gets its own Spell object built from the MainBook
						// entry.
						Spell spell1 = new Spell (SpellBook.MainBook.First (x => x.Name == spell));
						Characters.SpellBook.Add (new SpellCell (true, spell1, SpellBook.SpellsRects [i]));
					}
					i++;
				}
			}
			// Each of the five magic schools is the sum of the hat's and the staff's value for
			// that school; the base character adds nothing.
			Characters.Schools.Clear ();
			Characters.Schools.Add (new SchoolMagic ("fire", 
			                                         (DressCollection.HatesCollection.First (x => x.id == hat).fire + DressCollection.StaffsCollection.First (x => x.id == staff).fire))
			                        );
			Characters.Schools.Add (new SchoolMagic ("water", 
			                                         (DressCollection.HatesCollection.First (x => x.id == hat).water + DressCollection.StaffsCollection.First (x => x.id == staff).water))
			                        );
			Characters.Schools.Add (new SchoolMagic ("air", 
			                                         (DressCollection.HatesCollection.First (x => x.id == hat).air + DressCollection.StaffsCollection.First (x => x.id == staff).air))
			                        );
			Characters.Schools.Add (new SchoolMagic ("earth",
			                                         (DressCollection.HatesCollection.First (x => x.id == hat).earth + DressCollection.StaffsCollection.First (x => x.id == staff).earth))
			                        );
			Characters.Schools.Add (new SchoolMagic ("death",
			                                         (DressCollection.HatesCollection.First (x => x.id == hat).death + DressCollection.StaffsCollection.First (x => x.id == staff).death))
			                        );
			// HP and MP are 10 per point of con and mean, after the dress bonuses have been added.
			MoveControll.HP = Characters.con * 10f;
			MoveControll.MP = Characters.mean * 10f;
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	[RPC] private void ChangeCharacteristic(NetworkPlayer client, string txt, int characteristic, string spellname)
	{}

	[RPC] private void UpdateTOP10(NetworkPlayer client)
	{}

	/// <summary>
	/// Replaces the top-ten list with the non-empty pipe-separated entries.
	/// </summary>
	[RPC] private void UpdateTOP10InClient(string txt)
	{
		try
		{
			MainClient.Top10Collection.Clear ();
			foreach (string item in txt.Split('|')) 
			{
				if (item != string.Empty) 
				{
					MainClient.Top10Collection.Add (item);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	/// <summary>
	/// Replaces the news list the same way: split on '|' and skip empty entries.
	/// </summary>
	[RPC] private void UpdateNews(string txt)
	{
		try
		{
			MainClient.NewsCollection.Clear ();
			foreach (string item in txt.Split('|')) 
			{
				if (item != string.Empty) 
				{
					MainClient.NewsCollection.Add (item);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	[RPC] private void AskFriendQ(string Login, string fr, string q)
	{}

	[RPC] private void AnswerTheQuestions(string pl1, string pl2, string txt)
	{}


	[RPC] private void SendMessages(string name, string login, string sms)
	{}

	/// <summary>
	/// Appends a chat message and raises the counter; nothing here lowers MessageCount.
	/// </summary>
	[RPC] private void SendMessageToClient(string sms)
	{
		try 
		{
			MainClient.MessageCollection.Add (sms);
			MainClient.MessageCount++;
		}		
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	/// <summary>
	/// Fills the local party. When pl is another player, the local player is added first with its
	/// own guid as belong, then pl. When pl is this client, only the local player is added, with
	/// the given belong.
	/// </summary>
	[RPC] private void JoinThisGroup(NetworkPlayer pl, string name, string belong, int pId)
	{
		try 
		{
			if (Network.player != pl)
			{
				PartyMembr pm1 = new PartyMembr();
				pm1.Member = Network.player;
				pm1.Name = MainClient.Login;
				pm1.belong = Network.player.guid;
				
				PartyMembr pm2 = new PartyMembr();
				pm2.Member = pl;
				pm2.Name = name;
				pm2.belong = belong;
				
				// Members is appended to without clearing, so it holds only these entries if it
				// was emptied first, as RemoveParty, EndOfBattle and OnApplicationPause do.
				Room.Party1.Members.Add (pm1);
				Room.Party1.Members.Add (pm2);
				Room.Party1.pId = pId;
				Room.Party1.MembersCount = 2;
			}
			else
			{
				PartyMembr pm = new PartyMembr();
				pm.Member = Network.player;
				pm.Name = MainClient.Login;
				pm.belong = belong;
				Room.Party1.Members.Add (pm);
				Room.Party1.pId = pId;
				Room.Party1.MembersCount = 1;
			}
		}		
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	[RPC] private void LeaveTheParty(int pId)
	{}

	[RPC] private void LeaveTheSearh(NetworkPlayer pl)
	{}

	/// <summary>
	/// Dissolves the local party back to a solo state with pId 0 and one member.
	/// </summary>
	[RPC] private void RemoveParty()
	{
		try 
		{
			Room.Party1.pId = 0;
			Room.Party1.MembersCount = 1;
			Room.Party1.Members.Clear ();
			
			// CSost 50 is the waiting state set by WaitingForBattle. A solo player (IsOneForTwo 0)
			// drops back to state 2; otherwise the search is restarted alone.
			if (GameSost.DSost == 0 && GameSost.CSost == 50)
			{
				if (MainClient.IsOneForTwo == 0)
				{
					GameSost.DSost = 0; 
					GameSost.CSost = 2;
				}
				else
				{
					// pId was reset above, so SearchGame is always sent with pId 0 and isSolo 2
					// here.
					GetComponent<NetworkView>()
						.RPC ("SearchGame", RPCMode.Server, Network.player, Room.Party1.pId, 2);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}
	
	[RPC] private void SearchGame(NetworkPlayer client, int pId, int isSolo)
	{}
	
	/// <summary>
	/// Puts the client into the waiting state that RemoveParty checks for.
	/// </summary>
	[RPC] private void WaitingForBattle()
	{
		try 
		{
			GameSost.DSost = 0;
			GameSost.CSost = 50;
		}		
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	/// <summary>
	/// Starts a training battle. The player always takes marker "1", and a "Bot" object is created
	/// at every child named "2".
	/// </summary>
	[RPC] private void CreateRoomTrening(int roomId, int roomNum)
	{
		try
		{
			BotScript.isLive = true;
			MoveControll.RoomNum = roomNum;
			int place = 1; 
			Room.RoomId = roomId;
			// Turning MainClient off and MoveControll on switches from the lobby to battle
			// control; EndOfBattle reverses both.
			this.GetComponent<MainClient>().enabled = false;
			this.GetComponent<MoveControll>().enabled = true;
			
			// RoomNum outside 0..5 throws here and the battle setup is abandoned through the
			// catch.
			GameObject spawn = Spawns[MoveControll.RoomNum];
			
			// The spawn's own music is restarted and this object's audio muted while in battle.
			if (GetComponent<MainClient>().isSound)
			{
				spawn.GetComponent<AudioSource>().Stop ();	
				spawn.GetComponent<AudioSource>().Play ();
				this.GetComponent<AudioSource>().mute = true;
			}
			
			foreach(Transform tr in spawn.transform)
			{
				if(tr.name == "1" && place == 1)
				{
					this.transform.rotation = tr.transform.rotation;
					this.transform.Rotate(Vector3.right, this.startRot);
					// x and z come from the marker, y from the spawn root. Layer 8 on the used
					// marker is reset to 0 when the battle ends.
					this.transform.position = new Vector3(tr.transform.position.x, spawn.transform.position.y, tr.transform.position.z);
					tr.gameObject.layer = 8;
					
					NetworkSynchronization.DCreateObject.Invoke("Player", tr.transform.position, tr.transform.rotation, 
					                                            string.Empty, -1);
				}
				
				if(tr.name == "BuffPos1")
				{
					this.GetComponent<MoveControll>().spawnBuff1 = tr;
				}
				
				if(tr.name == "BuffPos2")
				{
					this.GetComponent<MoveControll>().spawnBuff2 = tr;
				}
			}
			
			// A separate pass so the player and buff points are set before any bot is created.
			foreach (Transform tr in spawn.transform) 
			{
				if(tr.name == "2")
				{
					NetworkSynchronization.DCreateObject.Invoke("Bot", 
					                                            tr.transform.position, tr.transform.rotation, string.Empty, -1);
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	/// <summary>
	/// Starts a battle against one opponent, who is stored as Party2. place picks marker "1" or "2"
	/// for the local player, and only one Player object is created.
	/// </summary>
	public void CreateRoomOneFull(NetworkPlayer pl, string name, string belong, int pId, int rId, int RoomNum, int place)
	{
		try
		{
			MoveControll.RoomNum = RoomNum;
			PartyMembr pm = new PartyMembr();
			pm.Member = pl;
			pm.Name = name;
			pm.belong = belong;
			// Party2 is appended to, relying on it having been cleared after the previous battle.
			Room.Party2.Members.Add (pm);
			Room.Party2.MembersCount = 1;
			Room.Party2.pId = pId;
			Room.RoomId = rId;
			
			this.GetComponent<MainClient>().enabled = false;
			this.GetComponent<MoveControll>().enabled = true;
			
			GameObject spawn = Spawns[MoveControll.RoomNum];
			
			if (GetComponent<MainClient>().isSound)
			{
				spawn.GetComponent<AudioSource>().Stop ();	
				spawn.GetComponent<AudioSource>().Play ();
				this.GetComponent<AudioSource>().mute = true;
			}
			
			foreach(Transform tr in spawn.transform)
			{
				if(tr.name == "1" && place == 1)
				{
					this.transform.rotation = tr.transform.rotation;
					this.transform.Rotate(Vector3.right, this.startRot);
					this.transform.position = new Vector3(tr.transform.position.x, spawn.transform.position.y, tr.transform.position.z);
					tr.gameObject.layer = 8;
					
					NetworkSynchronization.DCreateObject.Invoke("Player", tr.transform.position, tr.transform.rotation, 
					                                            string.Empty, -1);
				}
				else if(tr.name == "2" && place == 2)
				{
					this.transform.rotation = tr.transform.rotation;
					this.transform.Rotate(Vector3.right, this.startRot);
					this.transform.position = new Vector3(tr.transform.position.x, spawn.transform.position.y, tr.transform.position.z);
					tr.gameObject.layer = 8;
					
					NetworkSynchronization.DCreateObject.Invoke("Player", tr.transform.position, tr.transform.rotation, 
					                                            string.Empty, -1);
				}
				
				if(tr.name == "BuffPos1")
				{
					this.GetComponent<MoveControll>().spawnBuff1 = tr;
				}
				
				if(tr.name == "BuffPos2")
				{
					this.GetComponent<MoveControll>().spawnBuff2 = tr;
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	/// <summary>
	/// The room is not started yet; it is queued so Update starts it once
	/// NetworkSynchronization.cTick reaches tick.
	/// </summary>
	[RPC] private void CreateRoomOne(NetworkPlayer pl, string name, string belong, int pId, int rId, int RoomNum, int place, int tick)
	{
		RoomOne room = new RoomOne ();
		room.pl = pl;
		room.name = name;
		room.belong = belong;
		room.pId = pId;
		room.rId = rId;
		room.RoomNum = RoomNum;
		room.place = place;
		room.tick = tick;
		RoomsOne.Add (room);
	}
    
	/// <summary>
	/// Queues a two-opponent room the same way; plofpl picks the side the local player stands on at
	/// its marker.
	/// </summary>
	[RPC] private void CreateRoomTwo(NetworkPlayer pl1, string name1, string belong1, NetworkPlayer pl2, string name2, string belong2, 
	                                 int pId, int rId, int RoomNum, int place, int plofpl, int tick)
	{
		RoomTwo room = new RoomTwo ();
		room.pl1 = pl1;
		room.name1 = name1;
		room.belong1 = belong1;
		room.pl2 = pl2;
		room.name2 = name2;
		room.belong2 = belong2;
		room.pId = pId;
		room.rId = rId;
		room.RoomNum = RoomNum;
		room.place = place;
		room.plofpl = plofpl;
		room.tick = tick;
		RoomsTwo.Add (room);
	}

	/// <summary>
	/// Starts a battle against two opponents. Two local players share a marker and are split 1.2
	/// units apart along the marker's right axis.
	/// </summary>
	private void CreateRoomTwoFull(NetworkPlayer pl1, string name1, string belong1, NetworkPlayer pl2, string name2, string belong2, 
	                               int pId, int rId, int RoomNum, int place, int plofpl)
	{
		try
		{
			MoveControll.RoomNum = RoomNum;
			PartyMembr pm1 = new PartyMembr ();
			pm1.Member = pl1;
			pm1.Name = name1;
			pm1.belong = belong1;
			PartyMembr pm2 = new PartyMembr ();
			pm2.Member = pl2;
			pm2.Name = name2;
			pm2.belong = belong2;
			Room.Party2.Members.Add (pm1);
			Room.Party2.Members.Add (pm2);
			Room.Party2.MembersCount = 2;
			Room.Party2.pId = pId;
			Room.RoomId = rId;
			
			this.GetComponent<MainClient>().enabled = false;
			this.GetComponent<MoveControll>().enabled = true;
			
			GameObject spawn = Spawns[MoveControll.RoomNum];
			
			if (GetComponent<MainClient>().isSound)
			{
				spawn.GetComponent<AudioSource>().Stop ();	
				spawn.GetComponent<AudioSource>().Play ();
				this.GetComponent<AudioSource>().mute = true;
			}
			
			foreach(Transform tr in spawn.transform)
			{
				if(tr.name == "1" && place == 1)
				{
					this.transform.rotation = tr.transform.rotation;
					this.transform.Rotate(Vector3.right, this.startRot);
					tr.gameObject.layer = 8;
					
					// plofpl 1 shifts left (-1.2) and any other value shifts right (+1.2).
					// Example: a marker at (10, 0, 5) facing right (1, 0, 0) with plofpl 1 places
					// the Player object at (8.8, 0, 5).
					if(plofpl == 1)
					{
						Vector3 PlayerPosition = tr.transform.position + tr.transform.right * -1.2f;
						
						NetworkSynchronization.DCreateObject.Invoke("Player", PlayerPosition, 
						                                            tr.transform.rotation, string.Empty, -1);
						// The extra turn is about the local right axis, so transform.right still
						// equals the marker's right, and this transform gets the same sideways
						// shift as the created Player object.
						this.transform.position = new Vector3(tr.transform.position.x, spawn.transform.position.y, tr.transform.position.z) +
							transform.right * -1.2f;
					}
					else
					{
						Vector3 PlayerPosition = tr.transform.position + tr.transform.right * 1.2f;
						
						NetworkSynchronization.DCreateObject.Invoke("Player", PlayerPosition, 
						                                            tr.transform.rotation, string.Empty, -1);
						this.transform.position = new Vector3(tr.transform.position.x, spawn.transform.position.y, tr.transform.position.z) +
							transform.right * 1.2f;
					}
				}
				else if(tr.name == "2" && place == 2)
				{
					this.transform.rotation = tr.transform.rotation;
					this.transform.Rotate(Vector3.right, this.startRot);
					tr.gameObject.layer = 8;
					
					if(plofpl == 1)
					{
						Vector3 PlayerPosition = tr.transform.position + tr.transform.right * -1.2f;
						
						NetworkSynchronization.DCreateObject.Invoke("Player", PlayerPosition, 
						                                            tr.transform.rotation, string.Empty, -1);
						this.transform.position = new Vector3(tr.transform.position.x, spawn.transform.position.y, tr.transform.position.z) +
							transform.right * -1.2f;
					}
					else
					{
						Vector3 PlayerPosition = tr.transform.position + tr.transform.right * 1.2f;
						
						NetworkSynchronization.DCreateObject.Invoke("Player", PlayerPosition, 
						                                            tr.transform.rotation, string.Empty, -1);
						this.transform.position = new Vector3(tr.transform.position.x, spawn.transform.position.y, tr.transform.position.z) +
							transform.right * 1.2f;
					}
				}
				
				if(tr.name == "BuffPos1")
				{
					this.GetComponent<MoveControll>().spawnBuff1 = tr;
				}
				
				if(tr.name == "BuffPos2")
				{
					this.GetComponent<MoveControll>().spawnBuff2 = tr;
				}
			}
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}
	
	/// <summary>
	/// Tears down a battle. It resets both parties and the room id, stops battle music, restores
	/// marker layers, returns synced objects to the pool, switches back to MainClient and resets
	/// per-battle statics.
	/// </summary>
	[RPC] public void EndOfBattle(int isWin)
	{
		try
		{
		Room.Party1.MembersCount = 1;
		Room.Party1.Members.Clear ();
		Room.Party1.pId = 0;
		Room.Party2.MembersCount = 0;
		Room.Party2.Members.Clear ();
		Room.Party2.pId = 0;
		Room.RoomId = 0;
		
		// Spawns must be indexed before RoomNum is zeroed below, or the wrong spawn would be
		// cleaned up.
		GameObject spawn = Spawns [MoveControll.RoomNum];
		
		if (GetComponent<MainClient> ().isSound) 
		{
			spawn.GetComponent<AudioSource> ().Stop ();	
			this.GetComponent<AudioSource> ().mute = false;
		}
		
		foreach (Transform tr in spawn.transform) 
		{
			if (tr.name == "1") 
			{
				tr.gameObject.layer = 0;
			} else if (tr.name == "2")
			{
				tr.gameObject.layer = 0;
			}
		}
		
		MoveControll.RoomNum = 0;
		
		// Every synced object goes back to the pool before the collections are cleared and NumId
		// restarts at 0.
		foreach (PlayerItem pi in NetworkSynchronization.PlayerItemColletion) 
		{
			ObjectPool.instance.PoolObject (pi.GameObj);
		}
		NetworkSynchronization.PlayerItemColletion.Clear ();
		NetworkSynchronization.NumId = 0;
		NetworkSynchronization.TempPlayerItemColletion.Clear ();
		this.GetComponent<MainClient>().enabled = true;
		MainClient.IsOneForTwo = 0;
		GetComponent<MoveControll> ().PlayerPerson = null;
		this.GetComponent<MoveControll>().enabled = false;
		MoveControll.isStuned = false;
		MoveControll.OpponentInell = 0;
		MoveControll.isCourse = false;
		MoveControll.NewSpellCast = null;
		MoveControll.TimerOfStart = 3.0f;
		Characters.isDeath = true;
		// The bot's HP is rebuilt from the current Characters.con at 10 per point, matching the
		// player's HP formula.
		BotScript.HP = Characters.con * 10;
		BotScript.isStuned = false;
		BotScript.isCourse = false;
		BotScript.TimerOfStart = 3f;
		
		// Each filled spell slot has CurrentCooldown set to its Cooldown value; empty slots are
		// skipped because their Spell is null.
		foreach (SpellCell cell in Characters.SpellBook.Where(x => x.IsHaveSpell == true)) 
		{
			cell.Spell.CurrentCooldown = cell.Spell.Cooldown;
		}
		// Only 1 and 0 show a result through EndGame; any other isWin value ends the battle with
		// no message.
		if (isWin == 1) 
		{
			EndGame ("This is a victory !!!", 0, 1);
		}
		if (isWin == 0) 
		{
			EndGame ("Unfortunately you lost...", 0, 1);
		}
		
		transform.position = startPos;
		}
		catch (Exception e)
		{
			Debug.Log(e);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, e.ToString ());
		}
	}

	[RPC] private void SendAboutErrorToServer(string username, string error)
	{}

	/// <summary>
	/// Stores the server-reported queue value; OnApplicationPause resets it to 0.
	/// </summary>
	[RPC] private void LRQueue(int queue)
	{
		MainClient.Queue = queue;
	}

	/// <summary>
	/// Unity calls this when the app pauses or resumes. Resume does nothing. Pause drops all party,
	/// room and screen state and then disconnects, so the session is never kept across a pause.
	/// </summary>
	public void OnApplicationPause (bool paused)
	{
		if(paused)
		{
			GameSost.DSost = 0;
			GameSost.CSost = 0;
			Room.Party1.pId = 0;
			Room.Party1.MembersCount = 1;
			Room.Party1.Members.Clear();
			Room.Party2.MembersCount = 0;
			Room.Party2.Members.Clear();
			Room.Party2.pId = 0;
			Room.RoomId = 0;
			
			MainClient.IsOneForTwo = 0;
			MainClient.Queue = 0;
			
			// When a battle is running, this repeats the EndOfBattle teardown without a result
			// message.
			if(GetComponent<MoveControll>().enabled)
			{
				GameObject spawn = Spawns[MoveControll.RoomNum];
				
				if(GetComponent<MainClient>().isSound)
				{
					spawn.GetComponent<AudioSource>().Stop ();	
					this.GetComponent<AudioSource>().mute = false;
				}
				
				foreach(Transform tr in spawn.transform)
				{
					if(tr.name == "1")
					{
						tr.gameObject.layer = 0;
					}
					else if(tr.name == "2")
					{
						tr.gameObject.layer = 0;
					}
				}
				
				MoveControll.RoomNum = 0;
				
				foreach(PlayerItem pi in NetworkSynchronization.PlayerItemColletion)
				{
					ObjectPool.instance.PoolObject(pi.GameObj);
				}
				NetworkSynchronization.PlayerItemColletion.Clear();
				NetworkSynchronization.NumId = 0;
				NetworkSynchronization.TempPlayerItemColletion.Clear();
				this.GetComponent<MainClient>().enabled = true;
				MainClient.IsOneForTwo = 0;
				GetComponent<MoveControll>().PlayerPerson = null;
				this.GetComponent<MoveControll>().enabled = false;
				MoveControll.isStuned = false;
				MoveControll.OpponentInell = 0;
				MoveControll.isCourse = false;
				MoveControll.NewSpellCast = null;
				MoveControll.TimerOfStart = 3.0f;
				Characters.isDeath = true;
				BotScript.HP = Characters.con * 10;
				BotScript.isStuned = false;
				BotScript.isCourse = false;
				BotScript.TimerOfStart = 3f;
				
				foreach(SpellCell cell in Characters.SpellBook.Where(x => x.IsHaveSpell == true))
				{
					cell.Spell.CurrentCooldown = cell.Spell.Cooldown;
				}
				transform.position = startPos;
			}
			
			Network.Disconnect();
		}
	}

	/// <summary>
	/// Starts at most one queued room per frame. RoomsTwo is checked only when RoomsOne is empty,
	/// and only the head of each list is compared with the current tick.
	/// </summary>
	void Update()
	{
		if(RoomsOne.Count > 0 || RoomsTwo.Count > 0)
		{
			if(RoomsOne.Count > 0)
			{
				// Example: with head tick 120 and cTick 118 nothing happens; once cTick reaches
				// 120 the room is built and removed, and the next entry is checked on a later
				// frame.
				if(RoomsOne[0].tick <= NetworkSynchronization.cTick)
				{
					RoomOne room = RoomsOne[0];
					CreateRoomOneFull (room.pl, room.name, room.belong, room.pId, room.rId, room.RoomNum, room.place);
					RoomsOne.Remove(room);
				}
			}
			else
			{
				if(RoomsTwo[0].tick <= NetworkSynchronization.cTick)
				{
					RoomTwo room = RoomsTwo[0];
					CreateRoomTwoFull(room.pl1, room.name1, room.belong1, room.pl2, room.name2, room.belong2, 
					                  room.pId, room.rId, room.RoomNum, room.place, room.plofpl);
					RoomsTwo.Remove(room);
				}
			}
		}
	}
}
