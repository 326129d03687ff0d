/*
 * Runs the local player's side of a networked duel from the camera object. Each frame it applies
 * queued spawns and moves once the network tick reaches their turn, counts down TimerOfStart, then
 * turns left clicks into move requests, spell picks or spell casts and ticks regeneration,
 * cooldowns, stun and curse. PickSpell and CastSpell spend MP and request objects through the
 * NetworkSynchronization delegates, while incoming hits reach MagicImpact through the static
 * DMagicInpact delegate. HP, MP, stun and curse state are static, so they are shared across
 * instances and classes. OnEnable lays out the spell cells and caches the screen size and stat
 * caps that Update and OnGUI rely on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class MoveControll : MonoBehaviour {

	public GameObject PlayerPerson;
	public Vector3 StartForvard;
	public Quaternion StartRot;

	/// <summary>
	/// Seconds before play starts; Update counts it down and OnGUI shows a countdown image until it
	/// reaches zero.
	/// </summary>
	static public float TimerOfStart = 3f;
	private Vector3 PlayerClickPos;
	private RaycastHit hit;
	public LayerMask mask;
	public LayerMask SpellMask;

	public List<SpellCell> SpellsCell = new List<SpellCell>();
	private Rect SpellBarR, SpellBarL;
	public Texture2D SpellError, SpellOk;
	/// <summary>
	/// Directed spell waiting for a target click; while it is null, a click outside the bars moves
	/// the player.
	/// </summary>
	static public Spell NewSpellCast;

	static public float HP, MP;
	public Texture2D HPTexture, MPTexture;
	private System.Random rnd = new System.Random();
	static public bool isStuned;
	/// <summary>
	/// Intell of the caster of the last "course" hit; while isCourse is set, Update drains this
	/// many HP per second.
	/// </summary>
	static public int OpponentInell;
	static public bool isCourse;
	/// <summary>
	/// Counts up to 3 seconds while stunned; FireStorm starts it at 1, so that stun lasts about 2
	/// seconds.
	/// </summary>
	private float TimerOfStunn;
	/// <summary>
	/// Seconds until the next buff spawns; Next(50, 90) draws it from 50 to 89 because the upper
	/// bound is exclusive.
	/// </summary>
	private float TimerOfBuff;
	/// <summary>
	/// Seconds that BuffText stays on screen; MagicImpact sets it to 2.
	/// </summary>
	public float TimerOfWriteBuff;
	private float sW, sH;

	public static int RoomNum;

	public delegate void DelegatMagicInpact(string inpact,int intell);
	/// <summary>
	/// Bound to MagicImpact in Start; being static, it lets callers deliver hits without a
	/// reference to this component.
	/// </summary>
	public static DelegatMagicInpact DMagicInpact;
	public Transform spawnBuff1, spawnBuff2;
	public float LerpValue;
	/// <summary>
	/// HP and MP caps, ten times the character's con and mean, set in OnEnable.
	/// </summary>
	private int CharCon, CharMean;
	public Texture2D tex1,tex2,tex3;

	public Texture2D BuffText;
	public Rect BuffTextRect;
	public Texture2D StunText,CourseText,HealText,MeanText,CooldownText;

	public static Quaternion MainClientRot;

	/// <summary>
	/// Set when a queued item was applied this frame, so the RemoveAll pass runs only in those
	/// frames.
	/// </summary>
	private bool isObjCreate,isObjTransl;
	public NetworkSynchronization Synh;

	private GUIStyle LabelNuber = new GUIStyle();

	void Start () 
	{
		try
		{
			DMagicInpact = new DelegatMagicInpact(MagicImpact);
			useGUILayout = false;
			LabelNuber.alignment = TextAnchor.MiddleCenter;
			LabelNuber.fontSize = 40;
			LabelNuber.normal.textColor = Color.red;
			// sW and sH come from OnEnable, which Unity runs before Start, so on a 1920x1080
			// screen this rect is (768, 907.2, 384, 162).
			BuffTextRect = new Rect (0.4f * sW,0.84f * sH,sW * 0.2f,0.15f * sH);	
		}
		catch (Exception ex) 
		{
			Debug.Log (ex);
			// Errors are logged locally and also reported to the server along with the login.
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login,ex.ToString ());
		}
	}

	void OnEnable()
	{
		GUI.matrix = NetworkSynchronization.curMat;
		MainClientRot = transform.rotation;
		// The spell list is rebuilt on every enable from the owned entries in the spell book;
		// their order decides which cell each spell gets.
		SpellsCell.Clear ();

		foreach (var x in Characters.SpellBook.Where(x => x.IsHaveSpell == true)) 
		{
			SpellsCell.Add (x);
		}

		// For example, con 12 gives an HP cap of 120.
		CharCon = Characters.con * 10;
		CharMean = Characters.mean * 10;

		TimerOfBuff = rnd.Next (50, 90);
		TimerOfWriteBuff = 0;

		sW = Screen.width;
		sH = Screen.height;

		// Both bars span the full screen height, so testing them against the unflipped
		// Input.mousePosition in Update still works; only the cells need RevertMousePos.
		SpellBarL = new Rect (0f, 0f, sW * 0.1f, sH);
		SpellBarR = new Rect (sW * 0.9f, 0f, sW * 0.1f, sH);

		// Up to ten owned spells: five cells down the left bar, five down the right, each 0.17 of
		// the screen high with 0.025 gaps; cells past the owned spells are skipped.
		if (SpellsCell.Count > 0) SpellsCell[0].SpellRect =  new Rect (sW * 0.005f, sH * 0.025f, sW * 0.09f, sH * 0.17f);
		if (SpellsCell.Count > 1) SpellsCell[1].SpellRect =  new Rect (sW * 0.005f, sH * 0.22f, sW * 0.09f, sH * 0.17f);
		if (SpellsCell.Count > 2) SpellsCell[2].SpellRect =  new Rect (sW * 0.005f, sH * 0.415f, sW * 0.09f, sH * 0.17f);
		if (SpellsCell.Count > 3) SpellsCell[3].SpellRect =  new Rect (sW * 0.005f, sH * 0.61f, sW * 0.09f, sH * 0.17f);
		if (SpellsCell.Count > 4) SpellsCell[4].SpellRect =  new Rect (sW * 0.005f, sH * 0.805f, sW * 0.09f, sH * 0.17f);

		if (SpellsCell.Count > 5) SpellsCell[5].SpellRect =  new Rect (sW * 0.905f, sH * 0.025f, sW * 0.09f, sH * 0.17f);
		if (SpellsCell.Count > 6) SpellsCell[6].SpellRect =  new Rect (sW * 0.905f, sH * 0.22f, sW * 0.09f, sH * 0.17f);
		if (SpellsCell.Count > 7) SpellsCell[7].SpellRect =  new Rect (sW * 0.905f, sH * 0.415f, sW * 0.09f, sH * 0.17f);
		if (SpellsCell.Count > 8) SpellsCell[8].SpellRect =  new Rect (sW * 0.905f, sH * 0.61f, sW * 0.09f, sH * 0.17f);
		if (SpellsCell.Count > 9) SpellsCell[9].SpellRect =  new Rect (sW * 0.905f, sH * 0.805f, sW * 0.09f, sH * 0.17f);
	}

	void Update () 
	{
		try
		{
			// Queued spawns are applied once cTick reaches their turn and are removed only after
			// the loop, because removing during a foreach would break the enumeration.
			foreach (TempPlayerItem x in NetworkSynchronization.TempPlayerItemColletion) 
			{
				if (x.turn <= NetworkSynchronization.cTick) 
				{
					isObjCreate = true;
					Synh.AddObjectInClientCollectionFull (x.Name, x.Identy, x.Belong, x.Pos, x.Rot, x.intell, x.pid);	
				}
			}

			if (isObjCreate) 
			{
				// The same turn test as in the loop, so exactly the applied items are dropped.
				NetworkSynchronization.TempPlayerItemColletion.RemoveAll (x => x.turn <= NetworkSynchronization.cTick);
				isObjCreate = false;
			}

			foreach (TempPlayerChangePos x in NetworkSynchronization.TempPlayerChangePosColletion) 
			{
				if (x.turn <= NetworkSynchronization.cTick) 
				{
					isObjTransl = true;
					Synh.ChangePositionInClientFull (x.Identy, x.Belong, x.Pos,x.IsTP);	
				}
			}

			if (isObjTransl) 
			{
				NetworkSynchronization.TempPlayerChangePosColletion.RemoveAll (x => x.turn <= NetworkSynchronization.cTick); 
				isObjTransl = false;
			}

			// Gameplay runs only after the countdown; the timer is pinned at 0 once it overshoots
			// below zero.
			if (TimerOfStart <= 0f) 
			{
				
				if (PlayerPerson != null) 
				{
					TimerOfStart = 0f;
					float dt = Time.deltaTime;

					// When the timer runs out, a "Buff" spawns at one of two points chosen 50/50,
					// since Next(1, 3) returns 1 or 2, and the timer resets to 50 to 89 seconds.
					if (TimerOfBuff < 0f) 
					{
						if (rnd.Next (1, 3) == 1) 
						{
							NetworkSynchronization.DCreateObject.Invoke ("Buff", spawnBuff1.position, spawnBuff1.rotation, string.Empty, -1);
						} 
						else 
						{
							NetworkSynchronization.DCreateObject.Invoke ("Buff", spawnBuff2.position, spawnBuff2.rotation, string.Empty, -1);
						}

						TimerOfBuff = rnd.Next (50, 90);
					}
						
					TimerOfBuff -= 1f * dt;

					if (!isStuned) 
					{
						// A left-button release outside the bars moves the player or casts the
						// selected spell; inside the bars it picks a spell.
						if (Input.GetMouseButtonUp (0)) 
						{	
							if (!SpellBarR.Contains (Input.mousePosition) && !SpellBarL.Contains (Input.mousePosition)) 
							{
								if (NewSpellCast == null) 
								{
									Ray ray = GetComponent<Camera> ().ScreenPointToRay (Input.mousePosition);

									if (Physics.Raycast (ray, out hit, Mathf.Infinity, mask)) 
									{
										// The ray hits layers in mask, and the target keeps the
										// player's own height, so the requested move stays
										// horizontal.
										PlayerClickPos = new Vector3 (hit.point.x, PlayerPerson.transform.position.y, hit.point.z);
										NetworkSynchronization.DChangePosition.Invoke (Room.RoomId, 0, Network.player.guid, PlayerClickPos,0,PlayerPerson.transform.position);
									}
								} 
								else 
								{
									CastSpell (NewSpellCast);
								}
							} 
							else 
							{
								foreach (var x in SpellsCell) 
								{
									// Cells use GUI coordinates with the origin at the top left,
									// while Input.mousePosition has it at the bottom left, so y is
									// flipped before the test.
									if (x.SpellRect.Contains (RevertMousePos (Input.mousePosition))) 
									{
										PickSpell (x.Spell);
									}
								}
							}
						}
					} 
					else 
					{
						// While stunned, any selected spell is dropped and clicks are ignored; the
						// stun clears once TimerOfStunn passes 3 seconds.
						NewSpellCast = null;

						if (TimerOfStunn < 3f) 
						{
							TimerOfStunn += 1f * dt;
						} 
						else 
						{
							TimerOfStunn = 0f;
							isStuned = false;
						}
					}

					// Cooldowns, regeneration, the curse drain and the buff text timer all stop
					// once HP is 0.
					if (HP > 0) 
					{
						foreach (var x in SpellsCell) 
						{
							// A spell is ready when CurrentCooldown has climbed to Cooldown, and
							// both PickSpell and CastSpell test for this.
							if (x.Spell.CurrentCooldown < x.Spell.Cooldown) 
							{
								x.Spell.CurrentCooldown += 1f * dt;
							}
						}

						if (HP < CharCon) 
						{
							// HP regenerates at con*0.02 per second, so con 10 gives 0.2 HP/s
							// toward a cap of 100; MP regenerates at mean*0.4, so mean 10 gives 4
							// MP/s.
							HP += Characters.con*0.02f*dt;	
						}

						if (MP < CharMean) 
						{
							MP += Characters.mean*0.4f*dt;	
						}

						// The clamps run after regeneration and also trim overheal from HealSpell
						// or a "heal" impact on the next frame.
						if (HP > CharCon) 
						{
							HP = CharCon;
						}

						if (MP > CharMean) 
						{
							MP = CharMean;
						}

						// The curse keeps draining until CleanSpell, GlobeOfInvulnerability or
						// ContrSpell clears isCourse.
						if (HP > 0 && isCourse) 
						{
							HP -= 1f * OpponentInell * dt;
						}

						if (MP <= 0) 
						{
							MP = 0;
						}

						if (TimerOfWriteBuff > 0) 
						{
							TimerOfWriteBuff -= 1f*Time.deltaTime;
						}
					}
				}
			} 
			else 
			{
				TimerOfStart -= 1f * Time.deltaTime;
			}

			// Death reports, syncing of Identy 0 objects and the camera follow run every frame,
			// even during the countdown.
			NetworkSinhr ();

			if (PlayerPerson != null) 
			{
				// The camera takes the player's x and z at its own height and is shifted back by
				// 0.7 times StartForvard.
				transform.position = new Vector3 (PlayerPerson.transform.position.x, transform.position.y, PlayerPerson.transform.position.z) - StartForvard * 0.7f;
			}
		
		}
		catch (Exception ex) 
		{
			Debug.Log (ex);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login,ex.ToString ());
		}
	}

	/// <summary>
	/// Teleport raycasts against mask and other spells against SpellMask. A miss keeps the spell
	/// selected for another click. A hit always clears the selection, but MP is spent only when the
	/// spell is affordable and ready.
	/// </summary>
	void CastSpell(Spell currentSpell)
	{
		LayerMask NewMask = new LayerMask ();

		if (currentSpell.Name == "TeleportSpell") 
		{
			NewMask = mask;
		} 
		else 
		{
			NewMask = SpellMask;
		}

		Ray ray = GetComponent<Camera> ().ScreenPointToRay (Input.mousePosition);

		if (Physics.Raycast (ray, out hit, Mathf.Infinity, NewMask)) 
		{
			// This is checked again because MP or the cooldown may have changed since the spell
			// was picked.
			if (MP >= currentSpell.ManaCost && currentSpell.CurrentCooldown >= currentSpell.Cooldown) 
			{
				currentSpell.CurrentCooldown = 0;

				if (currentSpell.Name == "TeleportSpell") 
				{
					MP -= currentSpell.ManaCost;
					NetworkSynchronization.DChangePosition.Invoke (Room.RoomId, 0, Network.player.guid,new Vector3(hit.point.x,PlayerPerson.transform.position.y,hit.point.z),1,PlayerPerson.transform.position);
				} 
				else if (currentSpell.Name == "FireStorm") 
				{
					MP -= currentSpell.ManaCost;

					// The spawn point is 3 units above the hit point, so spawnVector is (0, -3, 0)
					// and the rotation turns forward to face straight down.
					Vector3 spawnVector = hit.point - new Vector3 (hit.point.x,hit.point.y+3,hit.point.z);
					Quaternion spawnRotation = Quaternion.FromToRotation (Vector3.forward, spawnVector); 

					NetworkSynchronization.DCreateObject.Invoke (currentSpell.Name,new Vector3(hit.point.x,hit.point.y+3,hit.point.z) , spawnRotation, currentSpell.School,0);
				} 
				else 
				{
					MP -= currentSpell.ManaCost;

					// The direction is flattened to the player's height, and the spell spawns 0.15
					// up and 0.2 units along the unit direction from the player.
					Vector3 direction = new Vector3 (hit.point.x, PlayerPerson.transform.position.y, hit.point.z) - PlayerPerson.transform.position;
					Quaternion spawnRotation = Quaternion.FromToRotation (Vector3.forward, direction);
					Vector3 DirectionNormal = direction / direction.magnitude;

					NetworkSynchronization.DCreateObject.Invoke (currentSpell.Name,new Vector3(PlayerPerson.transform.position.x,PlayerPerson.transform.position.y+0.15f,PlayerPerson.transform.position.z)+DirectionNormal*0.2f, spawnRotation, currentSpell.School,0);
				}
			}

			NewSpellCast = null;
		}
			
	}

	/// <summary>
	/// Picking the selected spell again deselects it. A ready, affordable directed spell becomes
	/// NewSpellCast and is paid for later in CastSpell, while an undirected one is paid for at
	/// once. The name checks below run in both cases.
	/// </summary>
	void PickSpell(Spell item)
	{
		if (NewSpellCast == item) 
		{
			NewSpellCast = null;
		} 
		else if (MP >= item.ManaCost && item.CurrentCooldown >= item.Cooldown) 
		{	
			if (item.IsDirected) {
				NewSpellCast = item;
			} 
			else 
			{
				MP -= item.ManaCost;
				NewSpellCast = null;
				item.CurrentCooldown = 0;
			}

			if (item.Name == "PowerShield" || item.Name == "MirorShield") 
			{
				NetworkSynchronization.DCreateObject.Invoke (item.Name,PlayerPerson.transform.position+StartForvard*0.3f, StartRot,item.School,0);
			} 
			else if (item.Name == "CleanSpell" || item.Name == "HealSpell" || item.Name == "Blindness" || item.Name == "GlobeOfInvulnerability") 
			{
				NetworkSynchronization.DCreateObject.Invoke (item.Name,new Vector3(PlayerPerson.transform.position.x,PlayerPerson.transform.position.y+0.15f,PlayerPerson.transform.position.z), PlayerPerson.transform.rotation,item.School,0);

				if (item.Name == "HealSpell") 
				{
					// Heals intell*2+10, so intell 5 gives 20; Update clamps the result to
					// CharCon.
					HP += Characters.intell * 2 + 10f;
				}

				if (item.Name == "CleanSpell" || item.Name == "GlobeOfInvulnerability")
				{
					isCourse = false;
				}
			} 
			else if (item.Name == "ContrSpell") 
			{
				isCourse = false;
				// Deletes every tracked item with Identy of at least 1, or at least 2 while
				// BotScript.isLive, so lower identities are kept.
				int PlayerIdenty = 1;

				if (BotScript.isLive) 
				{
					PlayerIdenty += 1;
				}

				foreach (var x in NetworkSynchronization.PlayerItemColletion.Where(x => x.Identy >= PlayerIdenty)) 
				{
					NetworkSynchronization.DDelObject.Invoke (x.Identy, x.Belong);
				}

				NetworkSynchronization.DCreateObject.Invoke (item.Name, PlayerPerson.transform.position, PlayerPerson.transform.rotation, item.School, 0); 
			}
		}
	}

	/// <summary>
	/// Reports the bot's death and the player's own death once each, guarded by the isLive and
	/// isDeath flags, then moves the Identy 0 objects.
	/// </summary>
	private void NetworkSinhr()
	{
		if (BotScript.HP < 0 && BotScript.isLive) 
		{
			BotScript.isLive = false;
			GetComponent<NetworkView>().RPC("RemovePlayersObjects",RPCMode.Server,Room.RoomId,"");
		}

		// MagicImpact floors HP at 0, hence the test for less than or equal.
		if (HP <= 0 && !Characters.isDeath) 
		{
			Characters.isDeath = true;
			GetComponent<NetworkView>().RPC("RemovePlayersObjects",RPCMode.Server,Room.RoomId,Network.player.guid);
		}


		if (NetworkSynchronization.PlayerItemColletion.Count > 0) 
		{
			foreach (var x in NetworkSynchronization.PlayerItemColletion.Where(x => x.Identy == 0)) 
			{	
				// The object slides toward Pos at speed units per second and plays Idle2 once it
				// has arrived.
				if (x.Pos != x.GameObj.transform.position) 
				{
					x.GameObj.transform.position = Vector3.MoveTowards (x.GameObj.transform.position, x.Pos, x.speed * Time.deltaTime);
				} 
				else if (!x.GameObj.GetComponent<Animation> ().IsPlaying ("Idle2")) 
				{
					x.GameObj.GetComponent<Animation> ().Play ("Idle2");
				}
			}
		}
	}

	void OnGUI()
	{
		try
		{
			if (PlayerPerson != null) 
			{
				// During the countdown only one image is drawn: tex3 above 2 seconds, tex2 above 1
				// second, and tex1 above 0.
				if (TimerOfStart <= 0f) 
				{
					// Bar width scales with the stat ratio, so at 1920 wide with HP 60 of 120 the
					// bar is 0.18*1920*0.5 = 172.8 px.
					float butHPstat = sW * 0.18f * HP / CharCon;
					float butMPstat = sW * 0.18f * MP / CharMean;

					GUI.Box (new Rect (sW * 0.11f, sH * 0.02f, sW * 0.2f, sH * 0.092f), "");
					GUI.DrawTexture (new Rect (sW*0.12f,sH*0.03f,butHPstat,sH*0.03f), HPTexture, ScaleMode.StretchToFill);
					GUI.DrawTexture (new Rect (sW*0.12f,sH*0.07f,butMPstat,sH*0.03f), MPTexture, ScaleMode.StretchToFill);

					GUI.Box (SpellBarR, "");
					GUI.Box (SpellBarL, "");

					foreach (var x in SpellsCell) 
					{	
						GUI.DrawTexture (x.SpellRect, x.Spell.SpellTx, ScaleMode.StretchToFill);  

						if (x.Spell.CurrentCooldown < x.Spell.Cooldown) 
						{
							Rect TempSpellRect = x.SpellRect;
							// The overlay shrinks from the full cell height to 10 px as the
							// cooldown fills, and the label rounds the remaining time up, so 2.3
							// seconds left shows 3.
							GUI.Box (new Rect (TempSpellRect.xMin, TempSpellRect.yMin, TempSpellRect.width, TempSpellRect.height - x.Spell.CurrentCooldown * (TempSpellRect.height - 10) / x.Spell.Cooldown), "");
							GUI.Label (x.SpellRect, ((int)(x.Spell.Cooldown - x.Spell.CurrentCooldown + 1)).ToString (),LabelNuber);
						}

						// The overlays are drawn in order, so a selected spell can show both the
						// error and the selection marks.
						if (x.Spell.ManaCost > MP) 
						{
							GUI.DrawTexture (x.SpellRect, SpellError, ScaleMode.StretchToFill);
						}

						if (x.Spell == NewSpellCast) 
						{
							GUI.DrawTexture (x.SpellRect, SpellOk, ScaleMode.StretchToFill);
						}
					}

					if (TimerOfWriteBuff > 0) 
					{
						GUI.DrawTexture (BuffTextRect, BuffText, ScaleMode.StretchToFill);
					}
				} 
				else if(TimerOfStart>2)
				{					
					GUI.DrawTexture (new Rect (sW * 0.45f, sH * 0.4f, 0.1f * sW, 0.2f * sH), tex3, ScaleMode.StretchToFill); 
				}
				else if(TimerOfStart>1)
				{					
					GUI.DrawTexture (new Rect (sW * 0.45f, sH * 0.4f, 0.1f * sW, 0.2f * sH), tex2, ScaleMode.StretchToFill); 
				}
				else if (TimerOfStart>0)
				{
					GUI.DrawTexture (new Rect (sW * 0.45f, sH * 0.4f, 0.1f * sW, 0.2f * sH), tex1, ScaleMode.StretchToFill);
				}	
			}
		}
		catch (Exception ex) 
		{
			Debug.Log (ex);
			GetComponent<NetworkView> ().RPC ("SendAboutErrorToServer", RPCMode.Server, MainClient.Login,ex.ToString ());
		}
	}

	/// <summary>
	/// Converts from screen to GUI y, so with sH 1080 a mouse y of 100 becomes 980.
	/// </summary>
	private Vector2 RevertMousePos(Vector2 mousePos)
	{
		Vector2 newPos;
		newPos.x = mousePos.x;
		newPos.y = (sH - mousePos.y);

		return newPos;
	}

	/// <summary>
	/// Looks up the effect by impact name, where intell is the caster's. For example, a fireball
	/// with intell 10 deals 25+15=40. Errors here are only logged and never sent to the server.
	/// </summary>
	public void MagicImpact(string impact, int intell)
	{
		try
		{
			if (impact == "firearrow") 
			{
				HP = HP - 10 - intell;
			}

			if (impact == "deathcoil") 
			{
				HP = HP - 15 - 1.1f * intell;
			}

			if (impact == "energyball") 
			{
				HP = HP - 20 - 1.2f*intell;
			}

			if (impact == "fireball") 
			{
				HP = HP - 25 - 1.5f*intell;
			}

			if (impact == "naturesfury") 
			{
				// Nature's fury lowers HP to half of the local character's intell and never raises it.
				if (HP > Characters.intell/2)
				{
					HP = Characters.intell/2;
				}
			}

			if (impact == "mortalstrike") 
			{
				HP = HP - 30 - intell * 2;
			}

			if (impact == "stunspell") 
			{
				// The stun also requests a move to the player's current position.
				NetworkSynchronization.DChangePosition.Invoke (Room.RoomId, 0, Network.player.guid,PlayerPerson.transform.position,2,PlayerPerson.transform.position);
				HP = HP - 10 - intell*1.5f;
				isStuned = true;
				BuffText = StunText;
				TimerOfWriteBuff = 2f;
			}

			if (impact == "course") 
			{
				HP = HP - 5 - intell*1.2f;
				// Stores the caster's intell for the per-second drain in Update.
				OpponentInell = intell;
				isCourse = true;
				BuffText = CourseText;
				TimerOfWriteBuff = 2f;
			}

			if (impact == "lightning") 
			{
				HP = HP - 30 - intell*1.5f;
			}

			if (impact == "heal") 
			{
				HP = HP + 30 + intell*1.5f;
				BuffText = HealText;
				TimerOfWriteBuff = 2f;
			}

			if (impact == "mean") 
			{
				MP = MP + 50 + intell*1.7f;
				BuffText = MeanText;
				TimerOfWriteBuff = 2f;
			}

			if (impact == "cooldown") 
			{
				BuffText = CooldownText;
				TimerOfWriteBuff = 2f;

				// Makes every spell in the book ready, including spells the character does not
				// own.
				foreach (var x in Characters.SpellBook) 
				{
					x.Spell.CurrentCooldown = x.Spell.Cooldown;
				}
			}

			if (impact == "FireStorm") 
			{
				NetworkSynchronization.DChangePosition.Invoke (Room.RoomId, 0, Network.player.guid,PlayerPerson.transform.position,2,PlayerPerson.transform.position);
				HP = HP - 40 - intell*2;
				TimerOfStunn = 1f;
				isStuned = true;
				BuffText = StunText;
				TimerOfWriteBuff = 2f;
			}

			// Only HP is floored here; MP above its cap is clamped by Update on the next frame.
			if(HP<0)
			{
				HP = 0;
			}
		}
		catch (Exception ex) 
		{
			Debug.Log (ex);
		}
	}
}
