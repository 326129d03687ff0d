using UnityEngine;
using System.Linq;

//Script attached to all spell projectiles to move them and resolve their hits

public class SpellScript : MonoBehaviour //class public performance of magic
{

	public float StartSpellSpeed;	//speed is fixed in terms of spell
	public float SpellSpeed;		//speed spell
	public string SpellFlame = string.Empty;//spell effect

	public string SpellName;	//spell name
	public int SpellLvl;		//level spell

	//Data on a target to rotate the spell
	public string oppBelong = string.Empty; 
	public int oppId;

	//Data on the character who produced the spell
	//a link to the belonging and object id
	private BelongItem belong;

	private string guId = string.Empty;		//Spell user ID
	private Vector3 StartPos;				//Spell start position
	private RaycastHit hit;					//data when we hit an impact object
	public Quaternion SpellRot;				//spell orientation

	private Vector3 NowPos;					//Spell current position

		

	//derivative settings

	void OnEnable () 
	{
		//on inclusion
		belong = GetComponent<BelongItem> ();
		//get data for the item
		guId = Network.player.guid;					//id of the current gamer
		StartPos = transform.position;
		NowPos = StartPos;
		SpellRot = transform.rotation;				//generated rotation
		SpellSpeed = StartSpellSpeed;				//default speed
		oppBelong = string.Empty;					//default target error
		oppId = -2;
	}

	void OnDisable() 
    {
		//Clear the recorder when you turn on the spell, so as not to drag a spark
		if (gameObject.GetComponent<ParticleSystem> () != null) {
			gameObject.GetComponent<ParticleSystem> ().Clear ();
				
		}
	}
		
	void Update () 
    {
		//If the target of impact is not defined, it is necessary to define it.
		if (oppId == -2) {
			//Belonging and serial number image to respond to
			oppBelong = belong.Belong;
			oppId = belong.ParId;
		}

		//current position
		NowPos = transform.position;
			
		//Spell speed
		float timeMoved = SpellSpeed * Time.deltaTime;

		//if it is not removed, it is necessary to move on or hit target
		if (belong.IsDeteted==false) {
			// Only the owning client decides range expiry and deletions, so the network sees one
			// delete per spell.
			if (belong.Belong == guId) {
				//Action or movement operation only if the local user
				//If the spell has flown 5 meters, it should be removed
				Vector3 difer = StartPos - NowPos;
				// The range is measured from the spawn point in a straight line, not along the
				// path, so a redirected spell can fly farther than 5 before it expires.
				if (difer.magnitude > 5f) { 
					belong.IsDeteted = true;
					NetworkSynchronization.DDelObject (belong.Id, belong.Belong);
					return;
				} 
			}

			//if the spell has hit a target
			if (Physics.Raycast (NowPos, transform.forward, out hit, timeMoved)) {
				//Image belonging to the struck object
				BelongItem hitBelong = hit.collider.GetComponent<BelongItem> ();

				// Bot hits are resolved only by the spell's owner, while Buff, Player, shield and
				// globe hits are resolved by the owner of the struck object.
				if (hit.collider.name == "Bot" && belong.Belong == guId) {//Hit the AI-controlled creature
					//If you hit a bot, then the spell is removed.
					belong.IsDeteted = true;
					//magic has hit the Bot with function MagicImpact		
					hit.collider.GetComponent<BotScript> ().MagicImpact (SpellName, belong.Intell);
					//remove the spell and create a spell effect
					NetworkSynchronization.DDelObject (belong.Id, belong.Belong);
					if (SpellFlame != string.Empty) {
						NetworkSynchronization.DCreateObject (SpellFlame, NowPos, SpellRot, string.Empty, belong.Id);
					}

				} else if (hit.collider.name == "Buff"  && hitBelong.Belong == guId) {//if the collision with a buff owned by the local user
				
					//If you have to perform a buff by the spell - do it
					var buff=hit.collider.GetComponent<BuffScript>();
					//Change of authorship in the buff
					buff.CasterId=belong.ParId; buff.CasterBelong=belong.Belong;

					//Remove spell
					belong.IsDeteted = true;
					//send a command to remove the spell and spawn a spell effect
					NetworkSynchronization.DDelObject (belong.Id, belong.Belong);
					if (SpellFlame != string.Empty) {
						NetworkSynchronization.DCreateObject (SpellFlame, NowPos, SpellRot, string.Empty, belong.Id);
					}

				} else if (hit.collider.name == "Player"  && hitBelong.Belong == guId) {//if the collision with the local user's player
					//Remove spell
					belong.IsDeteted = true;
					//Function of influence magic player MagicInpact(SpellName,intell).SpellName - the name of the magic, intell - damage
					MoveControll.DMagicInpact (SpellName, belong.Intell);
					//send command to delete your spell and spawn it
					NetworkSynchronization.DDelObject (belong.Id, belong.Belong);
					if (SpellFlame != string.Empty)
						NetworkSynchronization.DCreateObject (SpellFlame, NowPos, SpellRot, string.Empty, belong.Id);

				} else if (hit.collider.name == "MirorShield" && SpellRot == transform.rotation && hitBelong.Belong == guId && SpellName != "FireStorm") {//if you hit a shield
					//If you have a mirror shield for his hit
					//if the spell level is less than 3 - you should turn the spell
					if (SpellLvl < 3) { //Reverse magic
						//Creature to which you want to send, when it suddenly die, the spell reversal will occur in a vertical vector
						GameObject target = null;
						//Search item to which send the spell
						foreach (var ply in NetworkSynchronization.PlayerItemColletion.Where(x=>x.Belong==oppBelong)) {
							// Without a break, the last match with the same Identy wins.
							if (ply.Identy == oppId) {
								target = ply.GameObj;
							}
						}

						//If the ID of the recipient is, then there is a computer intelligence, then send the spell toward it
						if (target != null) {
							//send the command to all player overview and their person identified 
							//We send a command rotation jet to him all existing @ all this spell
							oppBelong = hitBelong.Belong; oppId=hitBelong.ParId;
							Vector3 ps = target.transform.position;
							// Aims 0.15 above the target's position, the same lift used by the
							// effect that follows a player.
							Vector3 direction = new Vector3(ps.x,ps.y+0.15f,ps.z) - NowPos;
							SpellRot = Quaternion.FromToRotation (Vector3.forward, direction);
							NetworkSynchronization.DSpellRotate (belong.Id, belong.Belong, SpellRot,oppBelong,oppId);
						} else {//otherwise, reverse vertically
							// With no original caster found, the spell is turned to fly backward
							// along world -Z.
							SpellRot = Quaternion.FromToRotation (Vector3.forward, -Vector3.forward);
							//send all players the constant
							NetworkSynchronization.DSpellRotate (belong.Id, belong.Belong, SpellRot,string.Empty,0);
						} 

					} else {
						//spells higher level disappear quietly, without the effect, since they are inert
						belong.IsDeteted = true;
						NetworkSynchronization.DDelObject (belong.Id, belong.Belong);
						//send a command to remove armor
						NetworkSynchronization.DDelObject (hitBelong.Id, hitBelong.Belong);
					}
				}  else if (hit.collider.name == "PowerShield"  && hitBelong.Belong == guId && SpellName != "FireStorm") {//hit energy shield
					// Levels 1 and 2 are absorbed, and a level 2 spell also destroys the shield; a
					// level 3 spell survives weakened and keeps moving.
					if (SpellLvl == 1) {
						//level 1 spell destroys itself
						belong.IsDeteted = true;
						NetworkSynchronization.DDelObject (belong.Id, belong.Belong);
					} else if (SpellLvl == 2) {
						//spell level 2 destroys itself and shield level 2
						belong.IsDeteted = true;
						NetworkSynchronization.DDelObject (belong.Id, belong.Belong);
						NetworkSynchronization.DDelObject (hitBelong.Id, hitBelong.Belong);
					} else if (SpellLvl == 3) {
						// Intell is clamped at 0, so a shield stronger than the spell leaves it
						// flying with no damage.
						if (belong.Intell >= hitBelong.Intell) {//weaken spell by a power shield
							belong.Intell -= hitBelong.Intell;
						} else {
							belong.Intell = 0;
						}
						NetworkSynchronization.DDelObject (hitBelong.Id, hitBelong.Belong);//destroy the energy shield
					}
				}	else if (hit.collider.name == "GlobeOfInvulnerability" && hitBelong.Belong == guId) {//hit globe of invulnerability
					//spell is simply destroyed without results
					belong.IsDeteted = true;
					NetworkSynchronization.DDelObject (belong.Id, belong.Belong);
					//send a command to other players to remove the current spell
						
					if (SpellFlame != string.Empty) {
						NetworkSynchronization.DCreateObject (SpellFlame, NowPos, SpellRot, string.Empty, belong.Id);
					}

				}	else if (hit.collider.name == "Cube" || hit.collider.name == "1" || hit.collider.name == "2" || hit.collider.name == "SpellLayer") {//beat Barrier ward or
					//magic has hit the wall
					if (belong.Belong ==guId) {
						//Hit the wall, so remove the spell
						belong.IsDeteted = true;
						NetworkSynchronization.DDelObject (belong.Id, belong.Belong);
						if (SpellFlame != string.Empty) {
							//spawn spell effect
							NetworkSynchronization.DCreateObject (SpellFlame, NowPos, SpellRot, string.Empty, belong.Id);
						}
					}
				}
			} else {
				//to move forward
				transform.Translate (new Vector3 (0f, 0f, SpellSpeed * Time.deltaTime)); //the movement vector
			}

		
		}
	}
}
