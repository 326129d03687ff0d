/*
 * Matchmaking rooms, tested from a logged-in scene in which other players' clients are played by
 * RPCs sent to the server. Each test queues players with SearchGame, steps frames until RPCDialog
 * lists the room, and follows the room until it is built. It then checks spawn points, the
 * opposing party and what the server holds. The room lists, parties and clocks are static, so the
 * tests rely on Fresh resetting them first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RoomTests
{
	/// <summary>
	/// Finds the spawn marker with this name among the room's spawn children. First throws if the
	/// room has no such marker.
	/// </summary>
	static Transform Point(Scene s, int roomNum, string name)
	{
		return s.Spawns[roomNum].transform.Cast<Transform>().First(x => x.name == name);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void OneOnOneRoomIsBuiltAtItsTick(int place)
	{
		Scene s = Fresh.LoggedIn();
		NetworkPlayer bob = s.LogsIn("bob");
		// The order in which the two players queue decides the spawn point: the player who queues
		// first gets marker "1".
		NetworkPlayer first = place == 1 ? Network.player : bob, second = place == 1 ? bob : Network.player;
		// The arguments are player, party id and mode. Mode 0 is the training room, mode 1 is one
		// on one and mode 2 is two on two.
		s.Send("SearchGame", first, 0, 1);
		// Two frames separate the searches so that the first player is already in the queue when
		// the second one arrives.
		s.Frames(2);
		s.Send("SearchGame", second, 0, 1);
		Assert.True(s.Until(() => RPCDialog.RoomsOne.Count == 1, 10));
		RoomOne room = RPCDialog.RoomsOne[0];
		int seen = NetworkSynchronization.cTick;
		// While the room waits, the player cannot move, and every earlier frame began before
		// room.tick. After the loop, seen holds the tick of the frame in which the room was taken
		// out, which must be at or past room.tick.
		while (RPCDialog.RoomsOne.Count == 1)
		{
			Assert.False(s.Move.enabled);
			Assert.True(seen < room.tick);
			seen = NetworkSynchronization.cTick;
			s.Frames(1);
		}
		Assert.True(s.Move.enabled);
		Assert.True(seen >= room.tick);
		Transform point = Point(s, room.RoomNum, place.ToString()), other = Point(s, room.RoomNum, (3 - place).ToString());
		// Only x and z come from the marker. The client object is placed at a height of 3.
		Assert.Equal(new Vector3(point.position.x, 3f, point.position.z), s.Client.transform.position);
		Assert.Equal(new[] { "bob" }, Room.Party2.Members.Select(x => x.Name));
		Assert.Equal(bob.guid, Room.Party2.Members[0].belong);

		// Plays Bob's client placing its own player object on the other marker.
		s.Send("AddObjectInCollection", room.rId, "Player", 0, bob.guid, other.position, other.rotation, 10, -1);
		Assert.True(s.Until(() => s.Live("Player").Count == 2, 20));
		Assert.Equal(point.position, s.Hero().transform.position);
		Assert.Equal(other.position, NetworkSynchronization.PlayerItemColletion.Single(x => x.Belong == bob.guid).GameObj.transform.position);
		Assert.Contains(s.Live("name"), x => x.GetComponent<TextMesh>().text == "bob");

		// Bob's globe is raised by 0.15 to match the height at which spells are cast.
		s.Send("AddObjectInCollection", room.rId, "GlobeOfInvulnerability", 1, bob.guid, other.position + new Vector3(0f, 0.15f, 0f), other.rotation, 10, 0);
		s.Until(() => s.Live("GlobeOfInvulnerability").Count == 1 && MoveControll.TimerOfStart <= 0f, 300);
		s.ClickCell("FireArrow");
		s.Click(other.position);
		s.Until(() => s.Live("FireArrow").Count == 1);
		// After 150 frames the arrow aimed at Bob is still alive and no HitFlame has appeared,
		// because the globe keeps the hit from landing.
		s.Frames(150);
		Assert.Single(s.Live("FireArrow"));
		Assert.Empty(s.Live("HitFlame"));

		// Once Bob's objects are removed, the local player is the only one left, which ends the
		// battle with a victory and clears the server's rooms.
		s.Send("RemovePlayersObjects", room.rId, bob.guid);
		Assert.True(s.Until(() => GameSost.CSost == 100, 10));
		Assert.Equal("This is a victory !!!", MainClient.SystemMessage);
		Assert.Empty(s.GameServer.Rooms);
	}

	[Fact]
	public void TwoOnTwoRoomWaitsForTheOneOnOneQueue()
	{
		Scene s = Fresh.LoggedIn();
		// Merlin, Carol, Dave and Eve fill a two-on-two room. Merlin and Bob then form a
		// one-on-one room while that room is still pending.
		NetworkPlayer bob = s.LogsIn("bob"), carol = s.LogsIn("carol"), dave = s.LogsIn("dave"), eve = s.LogsIn("eve");
		s.Send("SearchGame", Network.player, 0, 2);
		s.Send("SearchGame", carol, 0, 2);
		s.Send("SearchGame", dave, 0, 2);
		s.Send("SearchGame", eve, 0, 2);
		Assert.True(s.Until(() => RPCDialog.RoomsTwo.Count == 1, 10));
		s.Frames(10);
		s.Send("SearchGame", Network.player, Room.Party1.pId, 1);
		s.Send("SearchGame", bob, 0, 1);
		Assert.True(s.Until(() => RPCDialog.RoomsOne.Count == 1, 10));
		int twoTick = RPCDialog.RoomsTwo[0].tick;
		bool blocked = false;
		// blocked records that the two-on-two room was still pending after its own tick had
		// passed, held back by the pending one-on-one room.
		while (RPCDialog.RoomsOne.Count == 1)
		{
			blocked |= NetworkSynchronization.cTick > twoTick;
			Assert.Single(RPCDialog.RoomsTwo);
			s.Frames(1);
		}
		Assert.True(blocked);
		Assert.Single(RPCDialog.RoomsTwo);
		// The two-on-two room is taken out only one frame after the one-on-one room.
		s.Frames(1);
		Assert.Empty(RPCDialog.RoomsTwo);
		Assert.Equal(new[] { "bob", "dave", "eve" }, Room.Party2.Members.Select(x => x.Name));
	}

	[Theory]
	[InlineData("merlin", -1.2f)]
	[InlineData("bob", 1.2f)]
	public void PartyOfTwoSearchesTogetherSideBySide(string asker, float offset)
	{
		Scene s = Fresh.LoggedIn();
		NetworkPlayer bob = s.LogsIn("bob"), carol = s.LogsIn("carol"), dave = s.LogsIn("dave");
		// Either player can send the invite. The asker decides whether Merlin is player 1 (plofpl
		// 1, offset -1.2) or player 2 (plofpl 2, offset +1.2) of place 1.
		s.Send("AnswerTheQuestions", asker, asker == "bob" ? "merlin" : "bob", "party");
		s.Frames(3);
		s.Send("SearchGame", Network.player, Room.Party1.pId, 2);
		s.Send("SearchGame", carol, 0, 2);
		s.Send("SearchGame", dave, 0, 2);
		Assert.True(s.Until(() => RPCDialog.RoomsTwo.Count == 1, 10));
		RoomTwo room = RPCDialog.RoomsTwo[0];
		Assert.Equal(1, room.place);
		Assert.Equal(offset < 0 ? 1 : 2, room.plofpl);
		Assert.True(s.Until(() => s.Move.PlayerPerson != null, 100));
		Transform point = Point(s, room.RoomNum, "1");
		// The two partners stand side by side, 1.2 units along the marker's right axis to either
		// side of it.
		Assert.Equal(point.position + point.right * offset, s.Hero().transform.position);
		Assert.Equal(new[] { "carol", "dave" }, Room.Party2.Members.Select(x => x.Name));
		Assert.Equal(4, s.GameServer.Rooms.Single().Players.Count);
		Assert.Empty(s.GameServer.QueueTwo);
	}
}
