/*
 * Runs one computer-controlled duelist. OnEnable sets its health from Characters.con, builds a
 * grid of waypoints around the current room's spawn point and copies the spells the player owns.
 * Update waits for the shared TimerOfStart countdown, then walks the bot between random waypoints.
 * On a timer it casts a spell picked by ChooseSpell at the local player's object, sending it
 * through NetworkSynchronization.DCreateObject. MagicImpact is the incoming side and turns a named
 * hit into HP loss, stun or curse. HP, isStuned, isCourse, OpponentInell, isLive and TimerOfStart
 * are static, so every BotScript instance shares them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BotScript : MonoBehaviour {

    public float speed = 1.5f;
	
	/// <summary>
	/// One generator drives waypoint picks, all three timers and the spell choice.
	/// </summary>
	public System.Random rnd = new System.Random();
	
	/// <summary>
	/// Rebuilt in OnEnable from the SpellBook entries that have IsHaveSpell set. ChooseSpell
	/// indexes into it.
	/// </summary>
	public List<Spell> SpellList = new List<Spell>();
	
	//перемещение
	public Vector3 StartForvard;
	/// <summary>
	/// Captured once in OnEnable. Shields and other undirected spells use it as their rotation
	/// wherever the bot has since turned.
	/// </summary>
	public Quaternion StartRot;
	
	/// <summary>
	/// Distance per second handed to MoveTowards, so the default walks one unit a second.
	/// </summary>
	public float LerpValue = 1f;
	
	private List<Vector3> BotPosList = new List<Vector3>();
	/// <summary>
	/// Read only by the ContrSpell branch, where it decides whether items with Identy 1 survive.
	/// </summary>
	public static bool isLive = true;
	
	/// <summary>
	/// Starts at con * 10, which is also the ceiling the heal branch enforces.
	/// </summary>
	public static float HP;
	/// <summary>
	/// Set by the stunspell and FireStorm impacts. Update clears it once TimerOfStunn reaches 3.
	/// </summary>
	public static bool isStuned;
	
	public static int OpponentInell; //показатель интеллекта героя, что до нас скрестил
	/// <summary>
	/// Curse flag. The "course" impact sets it, and CleanSpell, GlobeOfInvulnerability and
	/// ContrSpell clear it.
	/// </summary>
	public static bool isCourse;

    private Vector3 randVec;
    private Vector3 ThisPos;
	
	//асинхронный старт боя

    public static float TimerOfStart = 3f;

    private void OnEnable()
    {
        // Starts above the 10-second threshold in ChooseSpell, so Blindness may be cast on the first
        // try; casting it resets the timer to 0.
        TimerOfBleend = 13f;

        //полоска здоровья
        HP = Characters.con * 10;

        

        // The target starts at the bot's own position, so the bot stands still until the first
        // waypoint is drawn.
        randVec = transform.position;

        StartForvard = transform.forward;
        StartRot = transform.rotation;

        // Waypoints are filled only when at least one spawn exists. MoveControll.RoomNum picks
        // which spawn they surround.
        if (RPCDialog.Spawns.Count > 0)
        {
            Vector3 tp = RPCDialog.Spawns[MoveControll.RoomNum].transform.position;

            // Clearing first keeps a re-enable from appending a second copy of the 32 points.
            BotPosList.Clear();
            // Every point sits at height 0.05. Its x offset runs from about -1.9 to 1.9 and its z
            // offset from -1.5 to -0.6 relative to the spawn.
            BotPosList.Add(new Vector3(0f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(-1.01f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(1.012f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(-1.8013f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(-1.9014f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(1.8015f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(1.7016f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(1.9017f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(-1.7018f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(1.2019f + tp.x, 0.05f, -1f + tp.z));
            BotPosList.Add(new Vector3(-1.2021f + tp.x, 0.05f, -1f + tp.z));

            BotPosList.Add(new Vector3(0.01f + tp.x, 0.05f, -1.5f + tp.z));
            BotPosList.Add(new Vector3(0.02f + tp.x, 0.05f, -0.6f + tp.z));
            BotPosList.Add(new Vector3(0.03f + tp.x, 0.05f, -0.8f + tp.z));
            BotPosList.Add(new Vector3(0.04f + tp.x, 0.05f, -0.9f + tp.z));
            BotPosList.Add(new Vector3(0.05f + tp.x, 0.05f, -1.2f + tp.z));
            BotPosList.Add(new Vector3(-1.022f + tp.x, 0.05f, -1.2f + tp.z));
            BotPosList.Add(new Vector3(1.023f + tp.x, 0.05f, -0.9f + tp.z));
            BotPosList.Add(new Vector3(-1.5024f + tp.x, 0.05f, -0.8f + tp.z));
            BotPosList.Add(new Vector3(1.4025f + tp.x, 0.05f, -0.6f + tp.z));
            BotPosList.Add(new Vector3(-1.3026f + tp.x, 0.05f, -1.5f + tp.z));
            BotPosList.Add(new Vector3(1.3027f + tp.x, 0.05f, -1.5f + tp.z));
            BotPosList.Add(new Vector3(-1.1028f + tp.x, 0.05f, -1.5f + tp.z));
            BotPosList.Add(new Vector3(1.1029f + tp.x, 0.05f, -1.5f + tp.z));
            BotPosList.Add(new Vector3(-1.803f + tp.x, 0.05f, -1.5f + tp.z));
            BotPosList.Add(new Vector3(-1.9031f + tp.x, 0.05f, -0.6f + tp.z));
            BotPosList.Add(new Vector3(1.8032f + tp.x, 0.05f, -0.8f + tp.z));
            BotPosList.Add(new Vector3(1.7033f + tp.x, 0.05f, -0.9f + tp.z));
            BotPosList.Add(new Vector3(1.9034f + tp.x, 0.05f, -1.2f + tp.z));
            BotPosList.Add(new Vector3(-1.7035f + tp.x, 0.05f, -0.6f + tp.z));
            BotPosList.Add(new Vector3(1.2036f + tp.x, 0.05f, -1.5f + tp.z));
            BotPosList.Add(new Vector3(-1.2037f + tp.x, 0.05f, -0.9f + tp.z));

            

            GetComponent<Animation>()["Run"].speed = speed;
        }

		
		
		//заполнить книгу заклинаний
		SpellList.Clear();
		
		
		//заполнить список заклинаний
		foreach(SpellCell sl in Characters.SpellBook.Where(x => x.IsHaveSpell == true))
		{
			SpellList.Add(sl.Spell);
		}
		
		
		// Either 0 or 1 second passes before the first cast, counted after the start delay.
		TimerOfCast = rnd.Next(0, 2);
		
		
		
	}
	public float TimerOfCast;
	
	private float TimerOfMovie;

    private float TimerOfStunn;
	
	private float TimerOfBleend;

    private void Update()
    {
        // TimerOfStart is counted down by every instance, and nothing here resets it once it has
        // passed zero.
        if (TimerOfStart <= 0f)
        {

            ThisPos = transform.position;

            if (!isStuned)
            {
                // A new waypoint is drawn whenever the movement timer goes negative. rnd.Next(0,
                // 2) gives 0 or 1, so a pick of 0 lets another draw happen after a single frame's
                // decrement.
                if (TimerOfMovie < 0f)
                {
                    randVec = BotPosList[rnd.Next(0, BotPosList.Count)];
                    TimerOfMovie = rnd.Next(0, 2);
                }

				TimerOfMovie -= 1f * Time.deltaTime;
				// Blindness readiness builds up only while the bot is active and not stunned.
				TimerOfBleend += 1f * Time.deltaTime;

				///направление
				if (ThisPos != randVec)
				{
					if (GetComponent<Animation>().name != "Run")
					{
						//поворачиваем в направлении цели
						Vector3 TVec = randVec - ThisPos;
						Quaternion lookAtRotation = Quaternion.FromToRotation(Vector3.forward, TVec);
						transform.rotation = lookAtRotation;
						
						GetComponent<Animation>().Play("Run");
					}
						// MoveTowards never overshoots, so the position eventually equals randVec
						// exactly and the else branch switches to Idle2.
						transform.position = Vector3.MoveTowards(ThisPos, randVec, 1f * LerpValue* Time.deltaTime);
						ThisPos = transform.position;
				}
				else
				{
                    if (GetComponent<Animation>().name != "Idle2")
					{
                        GetComponent<Animation>().Play("Idle2");
					}
				}


                ///каст
                if (TimerOfCast < 0f)
                {

                    // The aim point is the local player's item with Identy 0. First throws
                    // InvalidOperationException if no such item exists.
                    GameObject targetGO = NetworkSynchronization.PlayerItemColletion.Where(x => x.Belong == Network.player.guid).First(x => x.Identy == 0).GameObj;

                    Vector3 newforvard = targetGO.transform.position - ThisPos;
					//поворачиваем в направлении цели
					Quaternion lookAtRotation = Quaternion.FromToRotation(Vector3.forward, newforvard);

                    // ChooseSpell can return null, and it may already have changed HP, isCourse or
                    // the bot's position as it picked.
                    Spell spli = ChooseSpell();

                    //касть заклинание от лица бота
                    if (spli != null)
                    {
                        if (spli.IsDirected)
                        {
                            //для послания в центр реального объекта
                            if (spli.Name == "TeleportSpell")
                            {
                                // ThisPos already holds the spot ChooseSpell teleported to, so the
                                // effect appears at the destination.
                                NetworkSynchronization.DCreateObject(spli.Name, new Vector3(ThisPos.x, ThisPos.y + 0.15f, ThisPos.z), StartRot, spli.School, 1);
                            }
                                //для огненного шторма варговый вариант
                            else if (spli.Name == "FireStorm")
                            {
                                // Aims from a point 3 units above the target straight down at it,
                                // and spawns the storm at that upper point.
                                newforvard = targetGO.transform.position - new Vector3(targetGO.transform.position.x, targetGO.transform.position.y + 3f, targetGO.transform.position.z);
                                Quaternion lookAtRotation3 = Quaternion.FromToRotation(Vector3.forward, newforvard);
                                NetworkSynchronization.DCreateObject(spli.Name, new Vector3(targetGO.transform.position.x, targetGO.transform.position.y + 3f, targetGO.transform.position.z), lookAtRotation3, spli.School, 1);
                            }
                            else
                            {
                               
                                // The unit direction toward the target puts the projectile 0.3
                                // units ahead of the bot and 0.15 units up.
                                Vector3 ds = newforvard / newforvard.magnitude;
                                NetworkSynchronization.DCreateObject(spli.Name, new Vector3(ThisPos.x, ThisPos.y + 0.15f, ThisPos.z) + ds * 0.3f, lookAtRotation, spli.School, 1);
                            }
                        }
						else if (spli.Name == "PowerShield" || spli.Name == "MirorShield")
						{
							// Shields are pushed 0.25 units along the spawn-time forward
							// direction.
							NetworkSynchronization.DCreateObject(spli.Name, new Vector3(ThisPos.x, ThisPos.y + 0.15f, ThisPos.z) + StartForvard * 0.25f, StartRot, spli.School, 1);
						}
						else
						{
							NetworkSynchronization.DCreateObject(spli.Name, new Vector3(ThisPos.x, ThisPos.y + 0.15f, ThisPos.z), StartRot, spli.School, 1);
						}
                    }

                    // rnd.Next(1, 2) always returns 1, so after the first cast the bot casts
                    // roughly once per second.
                    TimerOfCast = rnd.Next(1, 2);
                }

                TimerOfCast -= 1f * Time.deltaTime;
            }
            else
            {
                // A stun lasts until this timer reaches 3. A stunspell hit leaves it where it was,
                // so from 0 that is 3 seconds. FireStorm sets it to 1, which leaves 2 seconds.
                if (TimerOfStunn < 3f)
                {
                    TimerOfStunn += 1f * Time.deltaTime;
                }
                else
                {
                    TimerOfStunn = 0f;
                    isStuned = false;
                }
            }

            //вычислить, если под курсом - выдаить хп
            if (HP > 0f && isCourse)
            {
                // The curse drains OpponentInell HP per second even while stunned. For example, 8
                // gives 8 HP/s. HP may end slightly below zero on the last frame.
                HP -= 1f * OpponentInell * Time.deltaTime;
            }
        }
        else
        {

            TimerOfStart -= 1f * Time.deltaTime;
        }
    }
	
	//вычислиля какое заклинаниенибудь употребить
	
	private Spell ChooseSpell()
	{
		
		// Draws a random owned spell, overrides the draw with a defensive spell while cursed, and
		// lets each spell's branch apply its side effects. It returns null when a spell is
		// rejected.
		Spell tp_sp;
		
		//если в списке нету заклинаний
		if (Characters.SpellBook.Where(x => x.IsHaveSpell == true).Count() > 0)
		{
			//получаем случайно можно использовать любое заклинание
			tp_sp = SpellList[rnd.Next(0, Characters.SpellBook.Where(x => x.IsHaveSpell == true).Count())];
		}
		else
		{
			return null;
		}
		
		//вычисление а использование ли щит
		
		if (isCourse)
		{
			// These checks run in sequence, so later ones win: CleanSpell beats
			// GlobeOfInvulnerability, which beats ContrSpell.
			if (SpellList.Select(x => x.Name).Contains("ContrSpell"))
			{
				tp_sp = SpellList.First(x => x.Name == "ContrSpell");
			}	
			
			if (SpellList.Select(x => x.Name).Contains("GlobeOfInvulnerability"))
			{
				tp_sp = SpellList.First(x => x.Name == "GlobeOfInvulnerability");
			}	
			if (SpellList.Select(x => x.Name).Contains("CleanSpell"))
			{
				tp_sp = SpellList.First(x => x.Name == "CleanSpell");
			}	
			
			
		}
		
		if (tp_sp.Name == "HealSpell")
		{
            // Healing is skipped at full HP. Otherwise it adds intell * 2 + 10, capped at the max,
            // for example intell 5 gives +20.
            if (HP >= Characters.con * 10)
            {
                tp_sp = null;             
            }
            else
            {
               HP += Characters.intell * 2 + 10;  
               if (HP > Characters.con * 10)
               {
                   HP = Characters.con * 10;
               }
            }
		}
		else if (tp_sp.Name == "CleanSpell")
		{
			if (isCourse)
			{
				isCourse = false;
				// The early return skips the remaining name checks.
				return tp_sp;
			}
			else
			{
				tp_sp = null;
			}
		}
		else if (tp_sp.Name == "GlobeOfInvulnerability")
		{
				// The globe is cast and lifts the curse whether or not the bot was cursed.
				isCourse = false;
				return tp_sp;
		}
		else if (tp_sp.Name == "TeleportSpell")
		{
			//заменяется позиция на случайную
			transform.position = BotPosList[rnd.Next(0, BotPosList.Count)];
			// Updating the cached position matters because Update places the teleport effect at
			// ThisPos.
			ThisPos = transform.position;
		}
		else if (tp_sp.Name == "Blindness")
		{
			// Blindness is allowed at most once per 10 seconds of active time. Casting it restarts
			// the count.
			if (TimerOfBleend < 10f)
			{
				tp_sp = null;
			}
			else
			{
				TimerOfBleend = 0f;
			}
		}
		else if (tp_sp.Name == "ContrSpell")
		{
			if (isCourse)
			{
				isCourse = false;
                int PlayerIdenty = 1;
                // Items with Identy below PlayerIdenty are kept: 0 and 1 while isLive is true,
                // otherwise 0 only. All higher items on every owner are deleted.
                if (isLive)
                {
                    PlayerIdenty += 1;
                }              

                foreach (PlayerItem u in NetworkSynchronization.PlayerItemColletion.Where(x => x.Identy >= PlayerIdenty))
                {
                    NetworkSynchronization.DDelObject(u.Identy, u.Belong);                
                }			
			}
			else
			{
				tp_sp = null;
			}
		}
		
		
		// Null here means heal at full HP, or Clean, Blindness or ContrSpell drawn without a
		// curse.
		return tp_sp;
		
		
	}
	
	/// <summary>
	/// Compares impact against each name. Only one can match, so each call applies one effect.
	/// Damage scales with the caster's intell; for example, fireball with intell 10 costs 25 + 15 =
	/// 40 HP. Any exception is logged and not rethrown.
	/// </summary>
	public void MagicImpact(string impact, int intell)
	{	
		try{
			
		if (impact == "firearrow")
		{
			HP -= 10f + intell;
		}
		if (impact == "deathcoil")
		{
			HP -= 15f + 1.1f*intell;
		}
		if (impact == "energyball")
		{
			HP -= 20f + 1.2f*intell;
		}
		if (impact == "fireball")
		{
			HP -= 25f + 1.5f*intell;
		}
		if (impact == "naturesfury")
		{
			// Lowers HP to half the caster's intell, never raising it. The integer division
			// happens before assignment, so intell 7 gives 3.
			if (HP > intell/2)
			{
				HP = intell/2;
			}
		}
		if (impact == "mortalstrike")
		{
			HP -= 30f + intell * 2;
		}
		if (impact == "stunspell")
		{
            if (GetComponent<Animation>().name != "Idle2")
			{
                GetComponent<Animation>().Play("Idle2");

			}
			HP -= 15f + intell * 1.5f;
			
			// Raising the shared flag halts movement and casting in every bot's Update until the
			// stun timer expires.
			isStuned = true;
		}
		if (impact == "course")
		{
			HP -= 5f + intell * 1.5f;
			
			// A new curse replaces the drain rate with the latest caster's intell.
			OpponentInell = intell;
			//все!!! мы под прицелом
			isCourse = true;
		}
		if (impact == "lightning")
		{
			HP -= 30f + intell * 1.5f;
		}
		if (impact == "FireStorm")
		{
            if (GetComponent<Animation>().name != "Idle2")
			{
                GetComponent<Animation>().Play("Idle2");
			}
			HP -= 50f + intell * 2f;
			 // Starting the stun timer at 1 makes this stun a second shorter than a stunspell hit
			 // from a zeroed timer.
			 TimerOfStunn = 1f;
			isStuned = true;
		}
		
		}catch(Exception ex){Debug.Log(ex);}
				
	}

}
