/*
 * Client-side link between local gameplay code and the server, built on Unity's legacy NetworkView
 * RPCs. Start binds private methods to static delegates, so other code can ask to create, delete,
 * move or rotate objects and apply buffs; those methods forward the request to the server tagged
 * with a room id. Server replies either act at once on PlayerItemColletion, the shared registry of
 * live objects keyed by Belong plus Identy, or are queued with a turn number for the public Full
 * methods. A time handshake sets ClientTime, which Update advances and turns into cTick.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Component on spawned objects holding the owner's Belong string and the per-owner Id.
/// ObjectPool.PoolObject resets every field to empty, zero or false when the object is parked.
/// </summary>
public class BelongItem:MonoBehaviour{
	public int Id;
	public string Belong;
	public int Intell;
	public bool IsDeteted;
	public int ParId;
}

/// <summary>
/// Registry entry for a live object. For a run move, Pos holds the destination while the transform
/// is still at the old spot.
/// </summary>
public class PlayerItem{
	public GameObject GameObj;
	public string Belong;
	public int Identy;
	public Vector3 Pos;
	public Quaternion Rot;
	public float speed;
}

/// <summary>
/// Creation data received from the server, held together with its turn number instead of being
/// spawned at once.
/// </summary>
public class TempPlayerItem{
	public string Name;
	public string Belong;
	public int Identy;
	public Vector3 Pos;
	public Quaternion Rot;
	public float speed;
	public int intell;
	public int pid;
	public int turn;
}

/// <summary>
/// Move data received from the server, held together with its turn number instead of being applied
/// at once.
/// </summary>
public class TempPlayerChangePos{
	public int Identy;
	public string Belong;
	public Vector3 Pos;
	public int IsTP;
	public int turn;
}

public class NetworkSynchronization : MonoBehaviour {

	public delegate void DelegatToCollection(string itemName, Vector3 pos,Quaternion rot, string school, int pid);
	/// <summary>
	/// These delegates stay null until some instance runs Start. A later instance rebinds them to
	/// itself.
	/// </summary>
	public static DelegatToCollection DCreateObject;

	public delegate void DelegatDeleteCollectionItem(int identy, string belong);
	public static DelegatDeleteCollectionItem DDelObject;
	public delegate void DelegatChangePosition(int RoomId, int identy, string belong, Vector3 pos, int isTP, Vector3 nowPos);
	public static DelegatChangePosition DChangePosition;
	public delegate void DelegatSpellRotate(int identy, string belong, Quaternion rot, string oppBelong, int oppId);
	public static DelegatSpellRotate DSpellRotate;
	public delegate void DelegatBuffImpact(int identy, string belong, string impact);
	public static DelegatBuffImpact DBuffImpact;

	public static Matrix4x4 curMat;
	/// <summary>
	/// Identity sent with each creation request. It starts at 0 and rises by one only after the RPC
	/// call returns without throwing. Identity 0 for the local guid is treated as the player's own
	/// character when spawned.
	/// </summary>
	public static int NumId = 0;

	/// <summary>
	/// Lookups scan by Belong first and then match Identy, so one identity number can be reused
	/// across owners.
	/// </summary>
	public static List<PlayerItem> PlayerItemColletion = new List<PlayerItem>();
	/// <summary>
	/// AddObjectInClientCollectionFull takes the same fields minus turn and does the actual spawn.
	/// </summary>
	public static List<TempPlayerItem> TempPlayerItemColletion = new List<TempPlayerItem>();
	public static List<TempPlayerChangePos> TempPlayerChangePosColletion = new List<TempPlayerChangePos>();

	
	/// <summary>
	/// Gates Update; while it is false, ClientTime and cTick are left unchanged.
	/// </summary>
	public static bool StartTime = false;

	public static float ClientTime = 0f;
	
	/// <summary>
	/// Whole tenths of a second of ClientTime, truncated. For example, 3.27 s gives 32.
	/// </summary>
	public static int cTick = 0;
	
	/// <summary>
	/// Absolute gap between the server's ping and the locally measured round trip; see
	/// SendServerTime2.
	/// </summary>
	public static float Razn = 0f;

	public static float Latency = 0;
	public float LerpValue;

	/// <summary>
	/// Any exception here is logged and reported to the server under MainClient.Login, which is the
	/// same pattern used by the other handlers.
	/// </summary>
	void Start () {
		try{
		curMat = GUI.matrix;
		DCreateObject = new DelegatToCollection(this.CreateObject);
		DDelObject = new DelegatDeleteCollectionItem(this.DelObjInCollection);
		DChangePosition = new DelegatChangePosition(this.ChangePosition);
		DSpellRotate = new DelegatSpellRotate(this.SpellRotate);
		DBuffImpact = new DelegatBuffImpact(this.BuffImpact);
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}
	}
	
	private void CreateObject(string itemName, Vector3 pos,Quaternion rot, string school, int pid){
		try{
		int sch = 0;
		// An empty school adds nothing. A non-empty name that matches no entry makes First throw,
		// so the request is reported as an error and never sent.
		if(school != string.Empty){
			sch += Characters.Schools.First(x => x.Name == school).Value;
		}
		
		// The owner is always the local Network.player.guid. The intell value sent is the
		// character's base value plus the school's Value.
		GetComponent<NetworkView>().RPC("AddObjectInCollection", RPCMode.Server, Room.RoomId, itemName, NumId, Network.player.guid, pos, rot, Characters.intell + sch, pid);
		
		// Incrementing after the RPC means a thrown call leaves NumId unchanged, so that number is
		// reused by the next request.
		NumId++;
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}

	}
	
	[RPC]
	private void AddObjectInCollection(int roomId, string itemName, int identy, string belong, Vector3 pos, Quaternion rot, int intell, int pid){}

	[RPC]
	private void AddObjectInClientCollection(string itemName, int identy, string belong, Vector3 pos, Quaternion rot, int intell, int pid, int turn)
	{
		// Only records the data; no object is spawned here, and speed stays at its default.
		TempPlayerItem ti = new TempPlayerItem();
		ti.Name = itemName;
		ti.Identy = identy;
		ti.Belong = belong;
		ti.Pos = pos;
		ti.Rot = rot;
		ti.intell = intell;
		ti.pid = pid;
		ti.turn = turn;
		TempPlayerItemColletion.Add(ti);
	}
	
	public void AddObjectInClientCollectionFull(string itemName, int identy, string belong, Vector3 pos, Quaternion rot, int intell, int pid)
	{
		try{
		GameObject newObj = ObjectPool.instance.GetObjectForType(itemName, false, pos, rot);

		if(newObj == null){
			Debug.Log("XER");
		}
		BelongItem bi = newObj.GetComponent<BelongItem>();
		bi.Id = identy;
		bi.Belong = belong;
		bi.Intell = intell;
		bi.ParId = pid;

		PlayerItem pi = new PlayerItem();
		pi.GameObj = newObj;
		pi.Identy = identy;
		pi.Belong = belong;
		pi.Pos = pos;
		pi.Rot = rot;
		PlayerItemColletion.Add(pi);
		// For a Bot, the child named name is flipped 180 degrees about both axes and detached from
		// its parent, so the label no longer follows the bot's transform.
		if(itemName == "Bot"){
			foreach(Transform val in pi.GameObj.transform){
				if(val.name == "name"){
					val.transform.Rotate(Vector3.up * 180);
					val.transform.Rotate(Vector3.right, 180);
					val.transform.parent = null;
					break;
				}
				}
		}
		// Identity 0 marks a player character. If it belongs to the local guid, MoveControll is
		// pointed at it and its starting facing is recorded before death is cleared.
		if(identy == 0)
		{
			if(belong == Network.player.guid){
				MoveControll mc = GetComponent<MoveControll>();
				GameObject go = PlayerItemColletion.First(x => x.Identy == 0 && x.Belong == Network.player.guid).GameObj;
				mc.PlayerPerson = go;
				mc.StartForvard = go.transform.forward;
				mc.StartRot = go.transform.rotation;
				Characters.isDeath = false;
			}
			// Party1 members get their name label as it is, while Party2 labels are also flipped
			// 180 degrees; both are detached from the character.
			foreach(PartyMembr pm in Room.Party1.Members){
				if( belong == pm.belong){
					foreach(Transform val in pi.GameObj.transform){
						if(val.name == "name"){
							val.GetComponent<TextMesh>().text = pm.Name;
							val.transform.parent = null;
						}
					}
				}
			}
			
			foreach(PartyMembr pm in Room.Party2.Members){
				if( belong == pm.belong){
					foreach(Transform val in pi.GameObj.transform){
						if(val.name == "name"){
							val.GetComponent<TextMesh>().text = pm.Name;
							val.transform.Rotate(Vector3.up * 180);
							val.transform.Rotate(Vector3.right, 180);
							val.transform.parent = null;
						}
					}
				}
			}
		}
		}catch(Exception ex){
			Debug.Log(ex);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, ex.ToString());
		}
	}

	[RPC]
	private void RemovePlsObjects(string belong){
		try{
		// The query is lazy, so all matches are pooled first and only then removed with RemoveAll;
		// this avoids changing the list while it is being enumerated.
		var search = from items in PlayerItemColletion
									where items.Belong == belong
									select items;
		foreach(PlayerItem pli in search){
			ObjectPool.instance.PoolObject(pli.GameObj);
		}
		PlayerItemColletion.RemoveAll(x => x.Belong == belong);

			// After the cleanup, the current timing values are reported back to the server.
			GetComponent<NetworkView>().RPC("SendClientTime2", RPCMode.Server, Network.player, ClientTime, Latency/2, Razn); 
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}
	}
		
	private void DelObjInCollection(int identy,string belong)
	{	try{
		GetComponent<NetworkView>().RPC("DellObjectAsCollection", RPCMode.Server, Room.RoomId, identy, belong);
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}
	}

	[RPC]
	private void DellObjectAsCollection(int roomId, int identy, string belong){}

	[RPC]
	private void DellObjectAsClientCollection(int identy, string belong)
	{
		try{
		PlayerItem itemToDel = null;
			var search = from items in PlayerItemColletion
						where items.Belong == belong
						select items;
			// There is no break, so if several entries share this identity, the last one found is
			// the one pooled and removed. A miss changes nothing.
			foreach(PlayerItem pli in search){
				if(pli.Identy == identy){
					itemToDel = pli;
				}
			}
			if(itemToDel != null){
				ObjectPool.instance.PoolObject(itemToDel.GameObj);
				PlayerItemColletion.Remove(itemToDel);
			}
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}
	}

	private void BuffImpact(int PlId, string belong, string impact){
	try{
		GetComponent<NetworkView>().RPC("BuffImpactToServer", RPCMode.Server, Room.RoomId, PlId, belong, impact);
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}
	}

	[RPC]
	private void BuffImpactToServer(int roomId, int PlId, string belong, string impact){}

		[RPC]
		private void BuffImpactClient(int PlId, string impact){
		try{
			// Only objects owned by the local guid are searched, so impacts aimed at other owners
			// are ignored on this client.
			foreach(PlayerItem bItem in from item in PlayerItemColletion
																where item.Belong == Network.player.guid
																select item){
				if(bItem.Identy == PlId){
					// The effect is spawned through the server round trip with pid set to PlId.
					// Identity 0 routes the impact to MoveControll, and any other identity routes
					// it to the object's BotScript.
					DCreateObject("BuffImpact", bItem.GameObj.transform.position, bItem.GameObj.transform.rotation, string.Empty, PlId);
					if(PlId == 0){
						MoveControll.DMagicInpact(impact, 30);
					}else{
						bItem.GameObj.GetComponent<BotScript>().MagicImpact(impact, 30);
					}
					break;
				}
			}
			}catch(Exception error){
				Debug.Log(error);
				GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
			}
		}

	private void ChangePosition(int roomId, int identy,string belong, Vector3 pos, int isTP, Vector3 nowPos)
	{ 	try{
		GetComponent<NetworkView>().RPC("ChangePositionInRoom", RPCMode.Server, roomId, identy, belong, pos, isTP, nowPos);
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}
	}

	[RPC]
	private void ChangePositionInRoom(int RoomId, int identy,string belong, Vector3 pos, int isTP, Vector3 nowPos){}

	public void ChangePositionInClientFull(int identy, string belong, Vector3 pos, int isTP)
	{
		try{
		foreach(PlayerItem plaItem in from item in PlayerItemColletion
				                                             where item.Belong == belong
				                                             select item)
		{
			// Mode 0 does not move the object. It stores the target in Pos, sets speed to 1, turns
			// the object from its current position toward the target, and plays Run.
			if(plaItem.Identy == identy && isTP == 0){
				plaItem.speed = 1f;
				plaItem.Pos = pos;

				Vector3 fDir = plaItem.Pos - plaItem.GameObj.transform.position;
				Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, fDir);
				plaItem.GameObj.transform.rotation = rotation;
				plaItem.GameObj.GetComponent<Animation>().Play("Run");
				break;
			}
			else if(plaItem.Identy == identy && isTP == 1){
				plaItem.GameObj.transform.position = pos;
				plaItem.Pos = pos;
				if(belong == Network.player.guid){
					DCreateObject("TeleportSpell", new Vector3(pos.x, pos.y+0.15f, pos.z), transform.rotation, "earth", 0);
				}
				break;
			}
			else if(plaItem.Identy == identy && isTP == 2){
				plaItem.GameObj.transform.position = pos;
				plaItem.Pos = pos;
				break;
			}
		}
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}
	}
	
	[RPC]
	private void ChangePositionInClient(int identy, string belong, Vector3 pos, int isTP, int turn, Vector3 nowPos)
	{
		// nowPos is received but not stored in the queued entry.
		TempPlayerChangePos cp = new TempPlayerChangePos();
		cp.Identy = identy;
		cp.Belong = belong;
		cp.Pos = pos;
		cp.IsTP = isTP;
		cp.turn = turn;
		TempPlayerChangePosColletion.Add(cp);
	}


	[RPC]
	public void RemovePlayersObjects(int RoomId, string belong){}


	private void SpellRotate(int identy,string belong, Quaternion rot, string oppBelong, int oppId){
	try{
		GetComponent<NetworkView>().RPC("SendSpellRotateServer", RPCMode.Server, Room.RoomId, identy, belong, rot, oppBelong, oppId);

		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}
	}

	[RPC]
	private void SendSpellRotateServer(int roomId,int identy,string belong, Quaternion rot,string oppBelong, int oppId){}

	[RPC]
	private void SendSpellRotateAsClientObject(int identy, string belong, Quaternion rot, string oppBelong, int oppId){
		try{
		GameObject findTarget = null;
		var search = from item in PlayerItemColletion
			where item.Belong == belong
				select item;
		foreach(PlayerItem pl in search){
			if(pl.Identy == identy){
				findTarget = pl.GameObj;
				break;
			}
		}
		if(findTarget != null){
			SpellScript ss = findTarget.GetComponent<SpellScript>();
			findTarget.transform.rotation = rot;
			ss.SpellRot = rot;
			// Speed grows by 0.3 on every rotation update for the same spell, so it accumulates
			// across calls.
			ss.SpellSpeed += 0.3f;
			ss.oppBelong = oppBelong;
			ss.oppId = oppId;
		}
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
		}
	}

	[RPC]
	private void SendServerTime(float sTime){
		// The clock is started from the server's time and echoed back, and SendServerTime2 then
		// refines it.
		StartTime = true;
		ClientTime = sTime;
		GetComponent<NetworkView>().RPC("SendClientTime", RPCMode.Server, Network.player, ClientTime);

	}

	[RPC]
	private void SendClientTime(NetworkPlayer pl, float clientTime){}
	[RPC]
	private void SendServerTime2(float sPing, float clientTime){
		// Worked example: ClientTime 5.0, echoed clientTime 4.8 and sPing 0.18 give razn2 0.2,
		// Razn 0.02 and Latency 0.19, so ClientTime becomes 5.095.
		float razn2 = ClientTime - clientTime;
		
		Razn = Math.Abs(sPing - razn2);
		Latency = (sPing + razn2)/2;
		ClientTime += Latency/2;
		
		GetComponent<NetworkView>().RPC("SendClientTime2", RPCMode.Server, Network.player, ClientTime, Latency/2, Razn); 
		// The report goes out before this check, so the server still sees the adjusted values even
		// when a gap over 0.01 then stops the clock and resets it to zero.
		if(Razn > 0.01){
			StartTime = false;
			ClientTime = 0f;
		}
	}
	
	[RPC]
	private void SendClientTime2(NetworkPlayer pl, float clientTime, float latency, float razn)
	{}
	
	void Update(){
		if(StartTime){
			ClientTime += Time.deltaTime;
			cTick = (int)Math.Truncate(ClientTime * 10);
		}
	}
}
