/*
 * Runs a scripted session. It builds the Scene, puts a login and password in MainClient's static
 * fields with registration on, and runs 30 frames. It then prints the menu screen and the static
 * state the scripts filled in. Next it asks the server for a training room and fights the bot by
 * clicking spell cells and aiming ahead of the bot. Messages are printed only from Frame, which
 * compares against the last one shown. A message that appears and is replaced during Until, Click
 * or ClickCell, which run frames themselves, is never printed.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the scene, registers and logs in as the menu would, then asks for training and plays it
/// with clicks, printing what the player is shown.
/// </summary>
public static class Program
{
	/// <summary>
	/// The last message printed. It starts empty, so an empty SystemMessage prints nothing.
	/// </summary>
	static string shown = string.Empty;

	public static void Main()
	{
		Scene s = Scene.Build();
		MainClient.Login = "merlin";
		MainClient.Password = "secret";
		MainClient.isRegistration = true;
		// Thirty frames of Scene.Step (0.02 s) are 0.6 s of game time.
		for (int i = 0; i < 30; i++)
			Frame(s);
		Console.WriteLine("The menu screen:");
		Console.WriteLine(s.ScreenText());
		Console.WriteLine("Hero: level " + Characters.lvl + ", con " + Characters.con + ", intell " + Characters.intell + ", mean " + Characters.mean
			+ ", HP " + MoveControll.HP + ", MP " + MoveControll.MP);
		Console.WriteLine("Schools: " + string.Join(", ", Characters.Schools.Select(x => x.Name + " " + x.Value)));
		Console.WriteLine("Spell bar: " + string.Join(", ", Characters.SpellBook.Select(x => x.IsHaveSpell ? x.Spell.Name : "(empty)")));
		Console.WriteLine("Friends: " + string.Join(", ", Characters.Friends));
		Console.WriteLine("News: " + string.Join(" / ", MainClient.NewsCollection));
		Console.WriteLine("Top-10: " + string.Join(", ", MainClient.Top10Collection));
		Console.WriteLine("Clock: ClientTime " + NetworkSynchronization.ClientTime.ToString("0.00") + ", cTick " + NetworkSynchronization.cTick
			+ ", server tick " + s.GameServer.Tick + ", Razn " + NetworkSynchronization.Razn);
		Console.WriteLine("Errors the server received: " + s.GameServer.Errors.Count);
		foreach (string e in s.GameServer.Errors)
			Console.WriteLine("  " + e);

		Console.WriteLine("Asking for training...");
		// The final 0 is the isSolo argument, which makes GameServer.SearchGame open a room with
		// no opponent and send CreateRoomTrening.
		s.Client.GetComponent<NetworkView>().RPC("SearchGame", RPCMode.Server, Network.player, Room.Party1.pId, 0);
		// This waits at most 1000 frames, which is 20 s.
		s.Until(() => MoveControll.TimerOfStart <= 0f && s.Move.PlayerPerson != null, 1000);
		Frame(s);

		// The hero walks up to the bot; the bot walks at 1 unit a second, so spells lead it.
		string[] attacks = { "StunSpell", "FireBall", "EnergyBall", "DeathCoil", "FireArrow", "HealSpell", "CleanSpell" };
		// Clicking the world origin sends the hero there. The next line waits up to 200 frames,
		// which is 4 s, for it to come within 0.05 along z.
		s.Click(Vector3.zero);
		s.Until(() => s.Move.PlayerPerson.transform.position.z < 0.05f, 200);
		// With no live bot this is Vector3.zero, so the first velocity estimate may be off.
		Vector3 last = s.Live("Bot").Select(x => x.transform.position).FirstOrDefault();
		// The loop runs at most 6000 iterations, which is 120 s at Scene.Step, and stops as soon
		// as CSost reaches 100.
		for (int frame = 0; frame < 50 * 120 && GameSost.CSost != 100; frame++)
		{
			GameObject bot = s.Live("Bot").FirstOrDefault();
			float botHP = BotScript.HP;
			// Velocity is the bot's displacement since the previous iteration divided by one Step.
			Vector3 velocity = bot == null ? Vector3.zero : (bot.transform.position - last) / Scene.Step;
			last = bot == null ? last : bot.transform.position;
			// This takes the first name in attacks order whose cell spell is off cooldown and
			// affordable. HealSpell is allowed only below 60 HP and CleanSpell only while
			// isCourse. For example, a cooling StunSpell lets FireBall be chosen.
			Spell ready = attacks.Select(n => s.Move.SpellsCell.Select(x => x.Spell).FirstOrDefault(x => x.Name == n)).FirstOrDefault(x => x != null && x.CurrentCooldown >= x.Cooldown
				&& x.ManaCost <= MoveControll.MP && (x.Name != "HealSpell" || MoveControll.HP < 60) && (x.Name != "CleanSpell" || MoveControll.isCourse));
			// A cast is tried on every 10th iteration. A casting iteration skips Frame because
			// ClickCell, and Click for directed spells, each run a frame.
			if (frame % 10 == 0 && bot != null && ready != null && !MoveControll.isStuned)
			{
				s.ClickCell(ready.Name);
				Vector3 aim = bot.transform.position;
				// Each pass takes the distance to the current aim over 2.5, plus one Step, as the
				// flight time and leads the bot by velocity times that. Three passes refine it.
				// For example, at 10 units and a velocity of 1 along x, the first pass aims 4.02
				// units ahead.
				for (int i = 0; i < 3; i++)
					aim = bot.transform.position + velocity * ((aim - s.Move.PlayerPerson.transform.position).magnitude / 2.5f + Scene.Step);
				// A spell that is not directed is cast by the cell click alone.
				if (ready.IsDirected)
					s.Click(aim);
				if (frame == 0)
				{
					Console.WriteLine("The battle screen after the first cast:");
					Console.WriteLine(s.ScreenText());
				}
			}
			else
				Frame(s);
			// A line is printed every 250 iterations, which is 5 s, and whenever the bot lost HP
			// in this iteration.
			if (frame % 250 == 0 || BotScript.HP < botHP)
				Console.WriteLine("t=" + (frame * Scene.Step).ToString("0.0") + "s hero HP " + MoveControll.HP.ToString("0") + " MP " + MoveControll.MP.ToString("0")
					+ ", bot HP " + BotScript.HP.ToString("0"));
		}
		Frame(s);
		Console.WriteLine("After the battle: hero HP " + MoveControll.HP.ToString("0") + ", bot HP " + BotScript.HP.ToString("0"));
	}

	// One frame, printing each new system message with its states.
	static void Frame(Scene s)
	{
		Host.Frame(Scene.Step);
		if (MainClient.SystemMessage != shown)
		{
			shown = MainClient.SystemMessage;
			Console.WriteLine("Message: \"" + shown + "\" (state " + GameSost.DSost + "/" + GameSost.CSost + ", next " + MainClient.TmpDSost + "/" + MainClient.TmpCSost + ")");
		}
	}
}
