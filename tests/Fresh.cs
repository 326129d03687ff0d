using System;
using System.Linq;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a new process's state: every static of the game, the stand-ins and the
/// scene is cleared and its initialisers run again, then the scene is built as the example builds it.
/// </summary>
public static class Fresh
{
	public static readonly NetworkPlayer Bob = new NetworkPlayer("bob-guid");

	public static Scene Scene()
	{
		foreach (Type t in new[] { typeof(MainClient), typeof(Host), typeof(SoomlaStore), typeof(GameServer) }.SelectMany(x => x.Assembly.GetTypes()))
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(x => !x.IsLiteral && !x.IsInitOnly && !x.FieldType.ContainsGenericParameters))
				f.SetValue(null, Initial(f.FieldType, f.GetValue(null)));
		MoveControll.TimerOfStart = 3f;
		BotScript.TimerOfStart = 3f;
		BotScript.isLive = true;
		Characters.isDeath = true;
		GUI.matrix = Matrix4x4.identity;
		return global::Scene.Build();
	}

	// New collections and objects, empty strings and zeros; the machine's own player stays.
	static object Initial(Type t, object current)
	{
		if (t == typeof(string))
			return string.Empty;
		if (t == typeof(NetworkPlayer))
			return current;
		if (t.IsValueType)
			return Activator.CreateInstance(t);
		if (typeof(Delegate).IsAssignableFrom(t) || typeof(UnityEngine.Object).IsAssignableFrom(t))
			return null;
		return !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : current;
	}

	/// <summary>A scene whose player logs in to an account with this hero (a new hero if none).</summary>
	public static Scene LoggedIn(Hero hero = null, Action<GameServer> setup = null)
	{
		Scene s = Scene();
		if (setup != null)
			setup(s.GameServer);
		s.GameServer.Accounts["merlin"] = new Account { Password = "secret", Hero = hero ?? new Hero() };
		MainClient.Login = "merlin";
		MainClient.Password = "secret";
		s.Until(() => MainClient.SystemMessage.StartsWith("Welcome") && NetworkSynchronization.StartTime, 200);
		s.Frames(5);
		return s;
	}

	/// <summary>Another player's RPC to the server, as that player's client sends it.</summary>
	public static void Send(this Scene s, string name, params object[] args)
	{
		s.Client.GetComponent<NetworkView>().RPC(name, RPCMode.Server, args);
	}

	/// <summary>Another player, such as Bob, logs in from a machine of its own.</summary>
	public static NetworkPlayer LogsIn(this Scene s, string name)
	{
		NetworkPlayer pl = new NetworkPlayer(name + "-guid");
		s.GameServer.Accounts[name] = new Account { Password = "pw", Hero = new Hero() };
		s.Send("HalloServer", pl, name, "pw", false, "0.1.0");
		s.Frames(3);
		return pl;
	}

	/// <summary>A training room, after the countdown, with the bot held still unless told.</summary>
	public static Scene Training(Hero hero = null, bool botActs = false)
	{
		Scene s = LoggedIn(hero);
		s.Send("SearchGame", Network.player, Room.Party1.pId, 0);
		s.Until(() => s.Move.PlayerPerson != null && s.Live("Bot").Count == 1, 200);
		if (!botActs)
			BotScript.TimerOfStart = 1000f;
		s.Until(() => MoveControll.TimerOfStart <= 0f, 200);
		return s;
	}

	public static GameObject Hero(this Scene s) { return s.Move.PlayerPerson; }
	public static GameObject Bot(this Scene s) { return s.Live("Bot").Single(); }

	/// <summary>Has the bot cast a spell of this name from its place at the hero.</summary>
	public static void BotCasts(this Scene s, string spell, string school = "fire")
	{
		Vector3 from = s.Bot().transform.position + new Vector3(0f, 0.15f, 0f), to = s.Hero().transform.position + new Vector3(0f, 0.15f, 0f);
		Vector3 dir = (to - from).normalized;
		NetworkSynchronization.DCreateObject(spell, from + dir * 0.3f, Quaternion.FromToRotation(Vector3.forward, dir), school, 1);
	}
}
