/*
 * Builds the objects, inspector values and prefabs the scripts expect, then drives frames and
 * input through Host with a fixed Step. Build sets the screen size first because Camera's aspect
 * and the pixel conversions read it. It creates the server object, then a floor on FloorLayer, two
 * walls, six spawn points and the camera object carrying the client scripts. Prefabs fills
 * ObjectPool's list, with each prefab also holding a BelongItem. Click feeds a pixel to
 * Input.Release and runs one frame, and ClickCell and the world-point Click convert to that pixel
 * form. ScreenText and Live read what Host recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part: builds the scene the scripts expect, as Unity's scene loading would (objects,
/// inspector values, prefabs, blank placeholder art), and runs its frames and the user's clicks.
/// The example's Main and the tests both use it.
/// </summary>
public class Scene
{
	/// <summary>
	/// The masks set in Build are 1 &lt;&lt; 9 = 512, so move and spell raycasts hit only boxes on
	/// this layer.
	/// </summary>
	public const int FloorLayer = 9;
	/// <summary>
	/// One frame lasts 0.02 s, which is 50 frames a second.
	/// </summary>
	public const float Step = 0.02f;

	public GameObject Client, Server;
	public Camera Camera;
	public MainClient Main;
	public RPCDialog Dialog;
	public MoveControll Move;
	public NetworkSynchronization Synh;
	public ObjectPool Pool;
	public GameServer GameServer;
	public List<GameObject> Spawns = new List<GameObject>();

	public static Scene Build(int width = 1280, int height = 720)
	{
		Screen.width = width;
		Screen.height = height;
		Scene s = new Scene();

		s.Server = new GameObject("Server");
		s.Server.AddComponent<NetworkView>();
		s.GameServer = s.Server.AddComponent<GameServer>();

		// The floor is 80 x 0.1 x 20 centred at (25, -0.05, 0). Its top lies at y = 0, and it
		// spans x from -15 to 65 and z from -10 to 10.
		GameObject floor = Box(new GameObject("SpellLayer"), Vector3.zero, new Vector3(80f, 0.1f, 20f));
		floor.transform.position = new Vector3(25f, -0.05f, 0f);
		floor.layer = FloorLayer;
		// The two walls stand at z -2.5 and 3.5 on layer 0, outside the click masks, so click rays
		// pass through them.
		Box(new GameObject("Cube"), Vector3.zero, new Vector3(80f, 1f, 0.2f)).transform.position = new Vector3(25f, 0.5f, -2.5f);
		Box(new GameObject("Cube"), Vector3.zero, new Vector3(80f, 1f, 0.2f)).transform.position = new Vector3(25f, 0.5f, 3.5f);
		for (int i = 0; i < 6; i++)
		{
			GameObject spawn = new GameObject("Spawn" + i);
			// Spawns sit at x 0, 10, ..., 50 and y 3. The -3 and -2.85 child offsets bring the
			// children to about floor height, at y 0 and y 0.15.
			spawn.transform.position = new Vector3(i * 10f, 3f, 0f);
			spawn.AddComponent<AudioSource>();
			// Point "1" stands 2 units forward and faces back, turned 180 degrees. Point "2"
			// stands 1 unit behind and faces forward, so the two face each other.
			Child(new GameObject("1"), spawn, new Vector3(0f, -3f, 2f), Quaternion.Euler(0f, 180f, 0f));
			Child(new GameObject("2"), spawn, new Vector3(0f, -3f, -1f), Quaternion.identity);
			// The buff points sit 2.5 to either side and are turned 90 and -90 degrees, facing
			// inward.
			Child(new GameObject("BuffPos1"), spawn, new Vector3(-2.5f, -2.85f, 0.5f), Quaternion.Euler(0f, 90f, 0f));
			Child(new GameObject("BuffPos2"), spawn, new Vector3(2.5f, -2.85f, 0.5f), Quaternion.Euler(0f, -90f, 0f));
			s.Spawns.Add(spawn);
		}

		s.Client = new GameObject("Main Camera");
		s.Client.transform.position = new Vector3(0f, 10f, -10f);
		s.Camera = s.Client.AddComponent<Camera>();
		s.Client.AddComponent<AudioSource>().isPlaying = true;
		s.Client.AddComponent<NetworkView>();
		s.Main = s.Client.AddComponent<MainClient>();
		s.Dialog = s.Client.AddComponent<RPCDialog>();
		s.Dialog.Spawn0 = s.Spawns[0];
		s.Dialog.Spawn1 = s.Spawns[1];
		s.Dialog.Spawn2 = s.Spawns[2];
		s.Dialog.Spawn3 = s.Spawns[3];
		s.Dialog.Spawn4 = s.Spawns[4];
		s.Dialog.Spawn5 = s.Spawns[5];
		s.Dialog.startRot = 55f;
		s.Move = s.Client.AddComponent<MoveControll>();
		// The movement script starts disabled, as an unticked inspector box would leave it.
		s.Move.enabled = false;
		s.Move.mask = 1 << FloorLayer;
		s.Move.SpellMask = 1 << FloorLayer;
		s.Synh = s.Client.AddComponent<NetworkSynchronization>();
		// The movement script gets the synchronization component through this field, which is
		// assigned by hand as an inspector reference would be.
		s.Move.Synh = s.Synh;
		s.Pool = s.Client.AddComponent<ObjectPool>();
		s.Pool.objectPrefabs = Prefabs();
		// An empty buffer array asks the pool to pre-create nothing.
		s.Pool.amountToBuffer = new int[0];
		// Each script's Texture2D fields get placeholders, so ScreenText shows the field names
		// where art would be drawn.
		Placeholders(s.Move);
		Placeholders(s.Client.AddComponent<SpellBook>());
		Placeholders(s.Client.AddComponent<DressCollection>());
		s.Client.AddComponent<FpsMeter>();
		return s;
	}

	/// <summary>
	/// The list order is creation order, and it becomes the order of objectPrefabs.
	/// </summary>
	static GameObject[] Prefabs()
	{
		List<GameObject> prefabs = new List<GameObject>();
		GameObject player = Prefab("Player", prefabs);
		player.AddComponent<Animation>().Clips.AddRange(new[] { "Run", "Idle2" });
		player.AddComponent<AnimSpeed>();
		// The box centred 0.2 up with a height of 0.4 puts the body's bottom at its origin.
		Box(player, new Vector3(0f, 0.2f, 0f), new Vector3(0.3f, 0.4f, 0.3f));
		Label(player, string.Empty);

		GameObject bot = Prefab("Bot", prefabs);
		bot.AddComponent<Animation>().Clips.AddRange(new[] { "Run", "Idle2" });
		bot.AddComponent<BotScript>();
		Box(bot, new Vector3(0f, 0.2f, 0f), new Vector3(0.3f, 0.4f, 0.3f));
		Label(bot, "Bot");

		Box(Prefab("Buff", prefabs), Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f)).AddComponent<BuffScript>().BuffSpeed = 0.5f;

		// Projectiles: name, the impact key MagicImpact reads, and the spell's Lvl and Speed in SpellBook.
		object[][] spells = {
			new object[] { "FireArrow", "firearrow", 1, 2f }, new object[] { "DeathCoil", "deathcoil", 1, 2.5f },
			new object[] { "EnergyBall", "energyball", 1, 2.7f }, new object[] { "LightningSpell", "lightning", 2, 4f },
			new object[] { "StunSpell", "stunspell", 2, 2.8f }, new object[] { "CourseSpell", "course", 2, 2.4f },
			new object[] { "FireBall", "fireball", 2, 3f }, new object[] { "MortalStrike", "mortalstrike", 3, 3f },
			new object[] { "NaturesFury", "naturesfury", 3, 3f }, new object[] { "FireStorm", "FireStorm", 3, 3f } };
		// Each row holds the name, the SpellName key, the level and the start speed. The casts
		// must match these boxed types exactly, so an int speed such as 2 instead of 2f would
		// throw InvalidCastException.
		foreach (object[] row in spells)
		{
			GameObject p = Prefab((string)row[0], prefabs);
			SpellScript ss = p.AddComponent<SpellScript>();
			ss.SpellName = (string)row[1];
			ss.SpellLvl = (int)row[2];
			ss.StartSpellSpeed = (float)row[3];
			// Every projectile names the "HitFlame" effect, which the effects table below creates.
			ss.SpellFlame = "HitFlame";
			p.AddComponent<ParticleSystem>();
		}
		// Children made here go through Host.Prefab directly. They are neither in the pool list
		// nor given a BelongItem.
		Host.Prefab("Lightings", prefabs.First(x => x.name == "LightningSpell").transform).AddComponent<Lightings>();
		// CourseSpell gets children Part1 to Part6, and each has its part number set to 1 to 6.
		for (int part = 1; part <= 6; part++)
			Host.Prefab("Part" + part, prefabs.First(x => x.name == "CourseSpell").transform).AddComponent<CoursePart>().part = part;

		// Effects and their time (5 units a second).
		object[][] effects = {
			new object[] { "TeleportSpell", 5f }, new object[] { "CleanSpell", 5f }, new object[] { "HealSpell", 5f },
			new object[] { "Blindness", 15f }, new object[] { "GlobeOfInvulnerability", 10f }, new object[] { "ContrSpell", 5f },
			new object[] { "BuffImpact", 5f }, new object[] { "HitFlame", 2.5f } };
		foreach (object[] row in effects)
		{
			SpellFlame sf = Prefab((string)row[0], prefabs).AddComponent<SpellFlame>();
			sf.time = (float)row[1];
			// SpellName is the prefab's own name.
			sf.SpellName = (string)row[0];
			Placeholders(sf);
		}
		// Only the globe effect gets a collider, a cube of 0.6.
		Box(prefabs.First(x => x.name == "GlobeOfInvulnerability"), Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f));

		// Both shields get a 0.8 x 0.5 x 0.5 box and a time of 25.
		foreach (string name in new[] { "PowerShield", "MirorShield" })
			Box(Prefab(name, prefabs), Vector3.zero, new Vector3(0.8f, 0.5f, 0.5f)).AddComponent<ShieldSpell>().time = 25f;
		return prefabs.ToArray();
	}

	static GameObject Prefab(string name, List<GameObject> prefabs)
	{
		// Every pooled prefab goes through this helper, so each one carries a BelongItem and is
		// listed once.
		GameObject p = Host.Prefab(name);
		p.AddComponent<BelongItem>();
		prefabs.Add(p);
		return p;
	}

	static void Label(GameObject owner, string text)
	{
		// The label is a child named "name" placed 0.5 above its owner. The player's text starts
		// empty, and the bot's is "Bot".
		GameObject label = Host.Prefab("name", owner.transform);
		label.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		label.AddComponent<TextMesh>().text = text;
		label.AddComponent<NameScript>();
	}

	static GameObject Box(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		return go;
	}

	static void Child(GameObject go, GameObject parent, Vector3 localPosition, Quaternion localRotation)
	{
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		go.transform.localRotation = localRotation;
	}

	// Blank placeholder art: each Texture2D field gets a texture named after it.
	static void Placeholders(Component c)
	{
		// GetFields returns public fields only, static ones included. The type test is exact, so
		// subclasses and Texture2D arrays are skipped.
		foreach (FieldInfo f in c.GetType().GetFields().Where(x => x.FieldType == typeof(Texture2D)))
			f.SetValue(c, new Texture2D(1, 1) { name = f.Name });
	}

	public void Frames(int count, float deltaTime = Step)
	{
		// A custom deltaTime lets a caller run longer or shorter frames than Step.
		for (int i = 0; i < count; i++)
			Host.Frame(deltaTime);
	}

	/// <summary>Runs frames until the condition holds, at most max of them.</summary>
	public bool Until(Func<bool> condition, int max = 2000)
	{
		// The condition is checked before each frame, so one that already holds runs no frames.
		// The final check tells the caller whether max frames passed without it holding.
		for (int i = 0; i < max && !condition(); i++)
			Host.Frame(Step);
		return condition();
	}

	/// <summary>The user releases the mouse button over a screen pixel (y up) in the next frame.</summary>
	public void Click(Vector2 pixel)
	{
		// The release is queued first so that the frame run next reads it.
		Input.Release(pixel);
		Host.Frame(Step);
	}

	/// <summary>A click aimed at a point of the world through the camera.</summary>
	public void Click(Vector3 world)
	{
		// The cast drops the depth that WorldToScreenPoint puts in z.
		Click((Vector2)Camera.WorldToScreenPoint(world));
	}

	/// <summary>A click on the spell bar's cell of the named spell.</summary>
	public void ClickCell(string spell)
	{
		// First throws InvalidOperationException when no cell holds a spell of that name.
		Rect r = Move.SpellsCell.First(x => x.Spell.Name == spell).SpellRect;
		// SpellRect is in GUI coordinates, with y down from the top, so y is flipped. At a height
		// of 720, a centre at y 650 becomes pixel y 70.
		Click(new Vector2(r.center.x, Screen.height - r.center.y));
	}

	/// <summary>What the last frame put on the screen, a GUI call a line.</summary>
	public string ScreenText()
	{
		// The screen text is one line per recorded GUI call, indented by two spaces.
		return string.Join(Environment.NewLine, GUI.Drawn.Select(x => "  " + x));
	}

	/// <summary>The scene's live objects by name, such as "Bot" or "FireArrow".</summary>
	public List<GameObject> Live(string name)
	{
		// Inactive objects and those whose parent is inactive are left out.
		return Host.Scene.Where(x => x.name == name && x.activeInHierarchy).ToList();
	}
}
