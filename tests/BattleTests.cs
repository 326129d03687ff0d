/*
 * Exercise whole battles in the training room on the stub engine. Each test builds a scene through
 * Fresh, then drives it with floor clicks, spell-cell clicks and bot casts, and runs it frame by
 * frame. It then asserts on the static state of MoveControll, BotScript and GameSost and on the
 * objects still alive. Health and mana are static fields, which tests set directly to reach edge
 * cases such as empty mana or a one-hit death.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	/// <summary>
	/// Finds a spawn point by name among the direct children of the current room's spawn object;
	/// First throws if the room has no child of that name.
	/// </summary>
	static Transform Point(Scene s, string name)
	{
		return s.Spawns[MoveControll.RoomNum].transform.Cast<Transform>().First(x => x.name == name);
	}

	/// <summary>
	/// Returns the spell in the first spell-bar cell whose spell has this name, so tests can read
	/// or set its cooldown.
	/// </summary>
	static Spell Cell(Scene s, string name)
	{
		return s.Move.SpellsCell.First(x => x.Spell.Name == name).Spell;
	}

	[Fact]
	public void TrainingRoomStartsTheBattleAfterTheCountdown()
	{
		Scene s = Fresh.LoggedIn();
		s.Send("SearchGame", Network.player, Room.Party1.pId, 0);
		Assert.True(s.Until(() => s.Move.enabled, 10));
		Assert.False(s.Main.enabled);
		Transform point = Point(s, "1");
		// The client camera is expected above point 1 at height 3, keeping the point's x and z.
		Assert.Equal(new Vector3(point.position.x, 3f, point.position.z), s.Client.transform.position);
		Assert.Equal(8, point.gameObject.layer);
		Assert.True(s.Spawns[MoveControll.RoomNum].GetComponent<AudioSource>().isPlaying);
		Assert.True(s.Client.GetComponent<AudioSource>().mute);

		Assert.True(s.Until(() => s.Move.PlayerPerson != null && s.Live("Bot").Count == 1, 20));
		Assert.Equal(point.position, s.Hero().transform.position);
		Assert.Equal(Point(s, "2").position, s.Bot().transform.position);
		Assert.Equal(new[] { "Bot", "merlin" }, s.Live("name").Select(x => x.GetComponent<TextMesh>().text).OrderBy(x => x));

		List<string> shown = new List<string>();
		// Records the first texture drawn each frame, but only when it differs from the last one
		// recorded, for up to 200 frames or until HPTexture shows; three countdown textures must
		// come before the HP display.
		for (int i = 0; i < 200 && !shown.Contains("HPTexture"); i++)
		{
			s.Frames(1);
			string first = GUI.Drawn.Where(x => x.Kind == "Texture").Select(x => x.Text).FirstOrDefault();
			if (first != null && (shown.Count == 0 || shown.Last() != first))
				shown.Add(first);
		}
		Assert.Equal(new[] { "tex3", "tex2", "tex1", "HPTexture" }, shown);
	}

	[Fact]
	public void ClickOnTheFloorRunsTheHeroThere()
	{
		Scene s = Fresh.Training();
		GameObject hero = s.Hero();
		Vector3 target = new Vector3(1f, 0f, 1f);
		s.Click(target);
		Assert.True(s.Until(() => hero.GetComponent<Animation>().IsPlaying("Run"), 20));
		// The expected facing is the direction from (0, 0, 2) to the target, so the hero is taken
		// to start at (0, 0, 2).
		Assert.True(Quaternion.FromToRotation(Vector3.forward, target - new Vector3(0f, 0f, 2f)) == hero.transform.rotation);
		Assert.True(s.Until(() => Vector3.Distance(hero.transform.position, target) < 0.01f, 200));
		s.Frames(2);
		Assert.True(hero.GetComponent<Animation>().IsPlaying("Idle2"));
		// The camera is expected at the hero's x and z, height 3, pulled back 0.7 along
		// StartForvard.
		Vector3 camera = new Vector3(hero.transform.position.x, 3f, hero.transform.position.z) - s.Move.StartForvard * 0.7f;
		Assert.Equal(camera, s.Client.transform.position);
	}

	[Fact]
	public void SpellBarPicksCancelsAndCastsWithMana()
	{
		Scene s = Fresh.Training(new Hero { CurrentSpells = "FireArrow|0|DeathCoil" });
		// The empty slot written as 0 in CurrentSpells must not log an ArgumentOutOfRange error
		// while the bar is built.
		Assert.DoesNotContain(Host.Log, x => x.Contains("ArgumentOutOfRange"));
		s.ClickCell("FireArrow");
		Assert.Equal("FireArrow", MoveControll.NewSpellCast.Name);
		Assert.Contains(GUI.Drawn, x => x.Text == "SpellOk");
		// A second click on the selected cell clears the pending cast.
		s.ClickCell("FireArrow");
		Assert.Null(MoveControll.NewSpellCast);

		s.ClickCell("FireArrow");
		s.Click(s.Bot().transform.position);
		// Casting spends mana, leaving MP between 89 and 91, and the cell's cooldown restarts near
		// zero.
		Assert.InRange(MoveControll.MP, 89f, 91f);
		Assert.True(Cell(s, "FireArrow").CurrentCooldown < 0.1f);
		Assert.Contains(GUI.Drawn, x => x.Kind == "Label" && x.Text == "3");
		Assert.True(s.Until(() => s.Live("FireArrow").Count == 1, 20));
		// The arrow appears 0.2 to 0.4 away from the hero, not at its centre.
		Assert.InRange(Vector3.Distance(s.Live("FireArrow")[0].transform.position, s.Hero().transform.position), 0.2f, 0.4f);

		MoveControll.MP = 0f;
		// With MP at 0, DeathCoil can't be picked, and SpellError is drawn instead of SpellOk.
		s.ClickCell("DeathCoil");
		Assert.Null(MoveControll.NewSpellCast);
		Assert.Contains(GUI.Drawn, x => x.Text == "SpellError");
	}

	[Fact]
	public void TeleportShieldAndHealAreCast()
	{
		Scene s = Fresh.Training();
		Vector3 target = new Vector3(1.5f, 0f, 1.5f);
		s.ClickCell("TeleportSpell");
		s.Click(target);
		Assert.True(s.Until(() => Vector3.Distance(s.Hero().transform.position, target) < 0.01f, 20));
		Assert.True(s.Until(() => s.Live("TeleportSpell").Count == 1, 20));

		s.ClickCell("PowerShield");
		Assert.True(s.Until(() => s.Live("PowerShield").Count == 1, 20));
		// The shield appears 0.3 along StartForvard from where the teleport left the hero.
		Assert.Equal(target + s.Move.StartForvard * 0.3f, s.Live("PowerShield")[0].transform.position);

		MoveControll.HP = 50f;
		MoveControll.MP = 110f;
		s.ClickCell("HealSpell");
		// Heal with 110 MP raises HP from 50 to just over 76.
		Assert.InRange(MoveControll.HP, 76f, 76.1f);
		Assert.True(s.Until(() => s.Live("HealSpell").Count == 1, 20));
	}

	[Fact]
	public void FireArrowHitsTheBotAndAWall()
	{
		Scene s = Fresh.Training();
		s.ClickCell("FireArrow");
		s.Click(s.Bot().transform.position);
		Assert.True(s.Until(() => BotScript.HP < 120f, 200));
		// Worked value: 120 - 10 - 11 = 99, the same figure the wall shot below must leave
		// unchanged.
		Assert.Equal(120f - 10f - 11f, BotScript.HP);
		Assert.True(s.Until(() => s.Live("HitFlame").Count == 1 && s.Live("FireArrow").Count == 0, 20));

		// These waits have no assert; they only let the cooldown refill and the last flame fade
		// before the second shot.
		s.Until(() => Cell(s, "FireArrow").CurrentCooldown >= 3f);
		s.Until(() => s.Live("HitFlame").Count == 0);
		s.ClickCell("FireArrow");
		s.Click(new Vector3(1.5f, 0f, -2.3f));
		Assert.True(s.Until(() => s.Live("HitFlame").Count == 1, 200));
		// A shot aimed at z = -2.3 must burst between -2.45 and -2.3, at the wall, while the bot
		// keeps its 99 HP.
		Assert.InRange(s.Live("HitFlame")[0].transform.position.z, -2.45f, -2.3f);
		Assert.Equal(99f, BotScript.HP);
	}

	[Fact]
	public void ShieldsAndTheGlobeStopSpells()
	{
		Scene s = Fresh.Training(new Hero { CurrentSpells = "FireArrow|DeathCoil|EnergyBall|CleanSpell|PowerShield|TeleportSpell|HealSpell|StunSpell|MirorShield|GlobeOfInvulnerability" });
		// Places a shield just in front of the bot by hand, 0.15 up and 0.25 along z.
		NetworkSynchronization.DCreateObject("PowerShield", s.Bot().transform.position + new Vector3(0f, 0.15f, 0.25f), Quaternion.identity, "earth", 1);
		s.Until(() => s.Live("PowerShield").Count == 1);
		s.ClickCell("FireArrow");
		s.Click(s.Bot().transform.position);
		s.Until(() => s.Live("FireArrow").Count == 1);
		Assert.True(s.Until(() => s.Live("FireArrow").Count == 0, 200));
		// The arrow vanishes on the shield, the bot keeps all 120 HP, and the shield survives the
		// hit.
		Assert.Equal(120f, BotScript.HP);
		Assert.Single(s.Live("PowerShield"));

		s.Until(() => s.Live("PowerShield").Count == 0, 300);
		s.ClickCell("MirorShield");
		s.Until(() => s.Live("MirorShield").Count == 1);
		s.BotCasts("FireBall");
		s.Until(() => s.Live("FireBall").Count == 1);
		SpellScript ball = s.Live("FireBall")[0].GetComponent<SpellScript>();
		Assert.True(s.Until(() => BotScript.HP < 120f, 300));
		// The mirrored ball's oppId turns to 0 and it strikes the bot: 120 - 25 - 16.5 = 78.5,
		// while the hero keeps 120.
		Assert.Equal(0, ball.oppId);
		Assert.Equal(120f - 25f - 1.5f * 11f, BotScript.HP);
		Assert.Equal(120f, MoveControll.HP);

		s.Until(() => s.Live("MirorShield").Count == 0, 500);
		s.ClickCell("GlobeOfInvulnerability");
		s.Until(() => s.Live("GlobeOfInvulnerability").Count == 1);
		s.BotCasts("FireBall");
		s.Until(() => s.Live("FireBall").Count == 1);
		// Under the globe the ball disappears and the hero's HP stays at 120.
		Assert.True(s.Until(() => s.Live("FireBall").Count == 0, 200));
		Assert.Equal(120f, MoveControll.HP);
	}

	[Fact]
	public void SpellExpiresAfterFiveUnits()
	{
		Scene s = Fresh.Training();
		s.ClickCell("FireArrow");
		s.Click(new Vector3(2.2f, 0f, 1.2f));
		s.Until(() => s.Live("FireArrow").Count == 1);
		GameObject arrow = s.Live("FireArrow")[0];
		Vector3 start = arrow.transform.position;
		float flown = 0f;
		s.Until(() =>
		{
			// Keeps the last distance measured while the arrow was still active, so the
			// deactivation frame does not overwrite it.
			flown = arrow.activeSelf ? Vector3.Distance(start, arrow.transform.position) : flown;
			return !arrow.activeSelf;
		}, 400);
		// The arrow flew between 5 and 5.2 before deactivating, and it burst on nothing.
		Assert.InRange(flown, 5f, 5.2f);
		Assert.Empty(s.Live("HitFlame"));
	}

	[Fact]
	public void StunStopsTheHeroForThreeSeconds()
	{
		Scene s = Fresh.Training();
		s.BotCasts("StunSpell", "earth");
		Assert.True(s.Until(() => MoveControll.isStuned, 200));
		// Worked value: 120 - 10 - 13.5 = 96.5, checked to one decimal place.
		Assert.Equal(120f - 10f - 1.5f * 9f, MoveControll.HP, 1);
		Assert.Equal(s.Move.StunText, s.Move.BuffText);
		Vector3 at = s.Hero().transform.position;
		s.Click(new Vector3(1f, 0f, 1f));
		s.ClickCell("FireArrow");
		// While the hero is stunned, a floor click and a cell click over 20 frames neither move
		// the hero nor select a spell.
		s.Frames(20);
		Assert.Null(MoveControll.NewSpellCast);
		Assert.Equal(at, s.Hero().transform.position);
		Assert.True(s.Until(() => !MoveControll.isStuned, 160));
		s.ClickCell("FireArrow");
		Assert.NotNull(MoveControll.NewSpellCast);
	}

	[Fact]
	public void CurseDrainsUntilCleaned()
	{
		Scene s = Fresh.Training();
		s.BotCasts("CourseSpell", "death");
		Assert.True(s.Until(() => MoveControll.isCourse, 200));
		Assert.Equal(8, MoveControll.OpponentInell);
		float hp = MoveControll.HP;
		s.Frames(50);
		// 50 frames of the curse take 7.5 to 8.1 HP; after CleanSpell, HP must not drop any
		// further.
		Assert.InRange(hp - MoveControll.HP, 7.5f, 8.1f);
		s.ClickCell("CleanSpell");
		Assert.False(MoveControll.isCourse);
		hp = MoveControll.HP;
		s.Frames(50);
		Assert.True(MoveControll.HP >= hp);
	}

	[Fact]
	public void PowerUpTextsAndHPNeverBelowZero()
	{
		Scene s = Fresh.Training();
		Cell(s, "FireBall").CurrentCooldown = 0f;
		MoveControll.DMagicInpact("cooldown", 30);
		// From a cooldown of 0, the cooldown power-up sets FireBall's cooldown to 5.
		Assert.Equal(5f, Cell(s, "FireBall").CurrentCooldown);
		Assert.Equal(s.Move.CooldownText, s.Move.BuffText);
		MoveControll.MP = 0f;
		MoveControll.DMagicInpact("mean", 10);
		// The mana power-up with 10 raises MP from 0 to 67.
		Assert.Equal(50f + 17f, MoveControll.MP);
		s.Frames(1);
		Assert.Contains(GUI.Drawn, x => x.Text == "MeanText");
		MoveControll.HP = 2f;
		MoveControll.DMagicInpact("naturesfury", 30);
		// naturesfury leaves HP at 2, and a 1000-point fireball stops HP at 0 rather than taking
		// it below zero.
		Assert.Equal(2f, MoveControll.HP);
		MoveControll.DMagicInpact("fireball", 1000);
		Assert.Equal(0f, MoveControll.HP);
	}

	[Fact]
	public void BotCastsAtTheHeroAfterTheCountdown()
	{
		Scene s = Fresh.LoggedIn();
		s.Send("SearchGame", Network.player, Room.Party1.pId, 0);
		s.Until(() => s.Live("Bot").Count == 1);
		// Until the bot's start timer falls to 0.1, no item with ParId 1 may exist in any frame;
		// after that, one must appear within 1000 frames.
		while (BotScript.TimerOfStart > 0.1f)
		{
			s.Frames(1);
			Assert.DoesNotContain(NetworkSynchronization.PlayerItemColletion, x => x.GameObj.GetComponent<BelongItem>().ParId == 1);
		}
		Assert.True(s.Until(() => NetworkSynchronization.PlayerItemColletion.Any(x => x.GameObj.GetComponent<BelongItem>().ParId == 1), 1000));
	}

	[Fact]
	public void BotDeathIsAVictory()
	{
		Scene s = Fresh.Training();
		BotScript.HP = 5f;
		s.Bot().GetComponent<BotScript>().MagicImpact("naturesfury", 30);
		// naturesfury on the bot leaves its 5 HP untouched, so the arrow below is what kills it.
		Assert.Equal(5f, BotScript.HP);
		s.ClickCell("FireArrow");
		s.Click(s.Bot().transform.position);
		// GameSost.CSost reaching 100 ends the battle, and the system message then tells a victory
		// from a loss.
		Assert.True(s.Until(() => GameSost.CSost == 100, 200));
		Assert.Equal("This is a victory !!!", MainClient.SystemMessage);
		Assert.True(s.Main.enabled);
	}

	[Fact]
	public void PowerUpAppearsAndGivesItsCasterAnImpact()
	{
		Scene s = Fresh.Training();
		Assert.True(s.Until(() => s.Live("Buff").Count == 1, 50 * 91));
		GameObject buff = s.Live("Buff")[0];
		Assert.Contains(new[] { Point(s, "BuffPos1").position, Point(s, "BuffPos2").position }, x => Vector3.Distance(x, buff.transform.position) < 0.05f);
		// The arrow needs about 0.9 s to the point 0.8 from the middle of the power-up's path, which flies 0.5 a second.
		s.Until(() => System.Math.Abs(buff.transform.position.x) < 1.27f);
		// side is the sign of the power-up's x, so the arrow aims 0.8 out from the middle on the
		// power-up's side.
		float side = System.Math.Sign(buff.transform.position.x);
		s.ClickCell("FireArrow");
		s.Click(new Vector3(side * 0.8f, 0f, 0.5f));
		Assert.True(s.Until(() => s.Live("BuffImpact").Count == 1, 200));
		Assert.Contains(s.Move.BuffText, new[] { s.Move.HealText, s.Move.MeanText, s.Move.CooldownText });
		// The impact shows one of the three power-up texts with its display timer running, and the
		// power-up itself is gone.
		Assert.True(s.Move.TimerOfWriteBuff > 0f);
		Assert.Empty(s.Live("Buff"));
	}

	[Fact]
	public void EffectsFollowAndEndAndBlindnessCoversTheHero()
	{
		Scene s = Fresh.Training();
		s.ClickCell("HealSpell");
		s.Click(new Vector3(1f, 0f, 1f));
		s.Until(() => s.Live("HealSpell").Count == 1);
		GameObject heal = s.Live("HealSpell")[0];
		s.Until(() => s.Hero().transform.position.x > 0.2f);
		s.Frames(1);
		// The heal effect follows the hero, 0.15 above it, and ends within 70 frames.
		Assert.Equal(s.Hero().transform.position + new Vector3(0f, 0.15f, 0f), heal.transform.position);
		Assert.True(s.Until(() => !heal.activeSelf, 70));

		MoveControll.MP = 110f;
		s.ClickCell("PowerShield");
		s.Until(() => s.Live("PowerShield").Count == 1);
		// After 200 frames the shield is still up; it must then end within 70 more.
		s.Frames(200);
		Assert.Single(s.Live("PowerShield"));
		Assert.True(s.Until(() => s.Live("PowerShield").Count == 0, 70));

		s.BotCasts("Blindness", "air");
		Assert.True(s.Until(() => GUI.Drawn.Any(x => x.Text == "Blindness"), 20));
		// Blindness cast by the bot covers the whole 853 by 476 screen.
		Assert.Equal(new Rect(0, 0, Screen.width, Screen.height), GUI.Drawn.First(x => x.Text == "Blindness").Rect);
		Assert.True(s.Until(() => s.Live("Blindness").Count == 0, 200));
		// A Blindness created at the hero with last argument 0 draws no overlay.
		NetworkSynchronization.DCreateObject("Blindness", s.Hero().transform.position, Quaternion.identity, "air", 0);
		s.Until(() => s.Live("Blindness").Count == 1);
		s.Frames(1);
		Assert.DoesNotContain(GUI.Drawn, x => x.Text == "Blindness");
	}

	[Fact]
	public void HerosDeathLosesAndCleansUp()
	{
		Scene s = Fresh.Training();
		// Saves the menu camera position, so the test can check that losing returns the camera
		// there.
		Vector3 menu = RPCDialog.startPos;
		Transform point = Point(s, "1");
		AudioSource music = s.Spawns[MoveControll.RoomNum].GetComponent<AudioSource>();
		s.ClickCell("FireArrow");
		s.Click(s.Bot().transform.position);
		// With HP at 1, the bot's single FireArrow kills the hero while the hero's own arrow is
		// still in flight.
		MoveControll.HP = 1f;
		s.BotCasts("FireArrow");
		Assert.True(s.Until(() => GameSost.CSost == 100, 200));
		Assert.Equal("Unfortunately you lost...", MainClient.SystemMessage);
		Assert.Empty(NetworkSynchronization.PlayerItemColletion);
		Assert.Empty(s.Live("Bot"));
		Assert.Empty(s.Live("Player"));
		Assert.True(s.Main.enabled);
		Assert.False(s.Move.enabled);
		Assert.Empty(Room.Party1.Members);
		Assert.Equal(0, point.gameObject.layer);
		Assert.False(music.isPlaying);
		Assert.False(s.Client.GetComponent<AudioSource>().mute);
		Assert.Equal(menu, s.Client.transform.position);
		// Every spell's cooldown is reset to its full value after the loss.
		Assert.All(Characters.SpellBook, x => Assert.Equal(x.Spell.Cooldown, x.Spell.CurrentCooldown));
		Assert.Empty(s.GameServer.Rooms);
	}

	[Fact]
	public void PauseInBattleCleansUpAndDisconnects()
	{
		Scene s = Fresh.Training();
		// Pause is sent at once, outside a frame, so the battle state is checked straight away;
		// the server's lists are checked only after two frames, because the stub network delivers
		// queued messages at the start of the next frame.
		Host.Pause(true);
		Assert.Equal(0, GameSost.CSost);
		Assert.Empty(Room.Party1.Members);
		Assert.Empty(NetworkSynchronization.PlayerItemColletion);
		Assert.False(s.Move.enabled);
		Assert.True(s.Main.enabled);
		s.Frames(2);
		Assert.Empty(s.GameServer.Online);
		Assert.Empty(s.GameServer.Rooms);
	}
}
