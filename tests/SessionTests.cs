/*
 * Login, registration, hero loading, messages, questions, parties and clock sync. Each test drives
 * the client by setting MainClient statics or by sending other players' RPCs, then steps frames
 * until the expected message or state appears. GameSost.CSost is the client's screen state: 20
 * while the welcome message shows, 50 while searching and 100 after a victory. TmpCSost stores the
 * state to return to.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SessionTests
{
	[Fact]
	public void RegisterThenLogIn()
	{
		Scene s = Fresh.Scene();
		MainClient.Login = "merlin";
		MainClient.Password = "secret";
		// Registration finishes by logging straight in with the same login and password. The flag
		// is cleared once the account exists.
		MainClient.isRegistration = true;
		Assert.True(s.Until(() => MainClient.SystemMessage == "Account has been created", 50));
		Assert.False(MainClient.isRegistration);
		Assert.Equal("secret", s.GameServer.Accounts["merlin"].Password);
		Assert.True(s.Until(() => MainClient.SystemMessage.StartsWith("Welcome"), 50));
		Assert.Equal(20, GameSost.CSost);
		// While the welcome message shows in state 20, the state to return to afterwards is 1.
		Assert.Equal(1, MainClient.TmpCSost);
		Assert.Equal(Network.player, s.GameServer.Online["merlin"]);
		Assert.Equal(1, Characters.lvl);
	}

	[Fact]
	public void TakenLoginGetsTheServersMessage()
	{
		Scene s = Fresh.Scene();
		s.GameServer.Accounts["merlin"] = new Account { Password = "other", Hero = new Hero() };
		MainClient.Login = "merlin";
		// No password is set, so Fresh leaves it as an empty string. The existing account must
		// keep its own password.
		MainClient.isRegistration = true;
		Assert.True(s.Until(() => MainClient.SystemMessage == "This login is already taken", 50));
		Assert.True(MainClient.isRegistration);
		Assert.Equal("other", s.GameServer.Accounts["merlin"].Password);
	}

	[Fact]
	public void WrongPasswordLoadsNothing()
	{
		Scene s = Fresh.Scene();
		s.GameServer.Accounts["merlin"] = new Account { Password = "other", Hero = new Hero() };
		MainClient.Login = "merlin";
		MainClient.Password = "secret";
		Assert.True(s.Until(() => MainClient.SystemMessage == "Wrong login or password", 50));
		// Ten more frames pass to show that no late reply loads a hero after the refusal.
		s.Frames(10);
		Assert.Equal(0, Characters.lvl);
		Assert.Empty(Characters.SpellBook);
		Assert.Empty(s.GameServer.Online);
	}

	[Fact]
	public void HeroLoadsWithEquipmentSchoolsAndEmptySlots()
	{
		// Hats takes a trailing separator and gives two ids. CurrentSpells is read as four slots:
		// FireArrow, 0, FireBall, 0. A "0" slot stays empty, so the book reads true, false, true,
		// false.
		Hero hero = new Hero { lvl = 4, hat = 102, staff = 203, Hats = "101|102|", Staffs = "201|203", CurrentSpells = "FireArrow|0|FireBall|0" };
		Scene s = Fresh.LoggedIn(hero);
		Assert.Equal(4, Characters.lvl);
		Assert.Equal(10 + 2 + 1, Characters.con);
		Assert.Equal(5 + 2 + 3, Characters.intell);
		Assert.Equal(10 + 2 + 5, Characters.mean);
		Assert.Equal(new[] { 101, 102 }, Characters.hats);
		Assert.Equal(new[] { 201, 203 }, Characters.staffs);
		Assert.Equal(10, Characters.Spells.Count);
		Assert.Equal(new[] { "fire 2", "water 2", "air 2", "earth 5", "death 2" }, Characters.Schools.Select(x => x.Name + " " + x.Value));
		Assert.Equal(new[] { true, false, true, false }, Characters.SpellBook.Select(x => x.IsHaveSpell));
		Assert.Equal("FireBall", Characters.SpellBook[2].Spell.Name);
		Assert.Equal(3f, Characters.SpellBook[2].Spell.Speed);
		Assert.Equal(SpellBook.SpellsRects[2], Characters.SpellBook[2].SpellRect);
		Assert.Null(Characters.SpellBook[3].Spell);
		Assert.Equal(130f, MoveControll.HP);
		Assert.Equal(170f, MoveControll.MP);

		// The wardrobe and spell book components fill their static collections in their first
		// frame: 10 hats, 10 staffs, 18 book entries and 10 slot rectangles.
		s.Client.AddComponent<DressCollection>();
		s.Client.AddComponent<SpellBook>();
		s.Frames(1);
		Assert.Equal(new[] { 10, 10, 18, 10 }, new[] { DressCollection.HatesCollection.Count, DressCollection.StaffsCollection.Count, SpellBook.MainBook.Count, SpellBook.SpellsRects.Count });
	}

	[Fact]
	public void FriendsNewsAndTopTenSkipEmptyPieces()
	{
		// The setup runs before login, so the extra news and Morgana's account are on the server
		// when Merlin's data is sent.
		Fresh.LoggedIn(new Hero { Friends = "a||b|" }, server =>
		{
			server.News = "first||second|";
			server.Accounts["morgana"] = new Account { Password = "pw", Hero = new Hero { lvl = 7 } };
		});
		Assert.Equal(new[] { "a", "b" }, Characters.Friends);
		Assert.Equal(new[] { "first", "second" }, MainClient.NewsCollection);
		// Empty pieces between separators are dropped. The top ten is ordered by level, highest
		// first.
		Assert.Equal(new[] { "morgana 7", "merlin 1" }, MainClient.Top10Collection);
	}

	[Fact]
	public void FullServerQueuesTheLoginUntilOneLeaves()
	{
		Scene s = Fresh.Scene();
		s.GameServer.MaxOnline = 1;
		s.GameServer.Accounts["merlin"] = new Account { Password = "secret", Hero = new Hero() };
		MainClient.Login = "merlin";
		MainClient.Password = "secret";
		// Merlin's credentials are set before Bob logs in, but Bob takes the only slot first.
		// Merlin waits at position 1 of the queue with no hero loaded.
		s.LogsIn("bob");
		Assert.True(s.Until(() => MainClient.Queue == 1, 50));
		Assert.Equal(0, Characters.lvl);
		// Fresh.Bob has the same guid, "bob-guid", that LogsIn gave Bob, so this closes Bob's
		// connection and frees the slot.
		Network.CloseConnection(Fresh.Bob, true);
		Assert.True(s.Until(() => MainClient.SystemMessage.StartsWith("Welcome"), 50));
		s.Frames(2);
		Assert.Equal(0, MainClient.Queue);
		Assert.Equal(1, Characters.lvl);
	}

	[Fact]
	public void ClockSettlesAndAMismatchSyncsAgain()
	{
		Scene s = Fresh.LoggedIn();
		s.Frames(100);
		Assert.True(NetworkSynchronization.StartTime);
		Assert.True(NetworkSynchronization.Razn <= 0.01f);
		Assert.InRange(NetworkSynchronization.cTick, s.GameServer.Tick - 1, s.GameServer.Tick);

		bool reset = false;
		// Reporting a 0.5 offset, together with one long 0.1 s frame, makes the client drop its
		// settled clock at least once. Twenty frames later it is synced again to within one tick
		// of the server.
		s.Send("SendClientTime2", Network.player, 0f, 0f, 0.5f);
		for (int i = 0; i < 8; i++)
		{
			Host.Frame(i == 2 ? 0.1f : Scene.Step);
			reset |= !NetworkSynchronization.StartTime;
		}
		Assert.True(reset);
		s.Frames(20);
		Assert.True(NetworkSynchronization.StartTime);
		Assert.InRange(NetworkSynchronization.cTick, s.GameServer.Tick - 1, s.GameServer.Tick);
	}

	[Fact]
	public void AnotherPlayersMessageArrives()
	{
		Scene s = Fresh.LoggedIn();
		s.LogsIn("bob");
		s.Send("SendMessages", "merlin", "bob", "hello");
		s.Frames(3);
		Assert.Equal("bob: hello", MainClient.MessageCollection.Single());
		Assert.Equal(1, MainClient.MessageCount);
	}

	[Fact]
	public void QuestionShowsUnlessAMessageIsShowing()
	{
		Scene s = Fresh.LoggedIn();
		s.LogsIn("bob");
		s.Send("AskFriendQ", "bob", "merlin", "friend");
		s.Frames(3);
		// A question that arrives while the welcome message shows, in state 20, is ignored.
		Assert.Equal(20, GameSost.CSost);
		Assert.Equal(string.Empty, MainClient.Asking);

		GameSost.CSost = MainClient.TmpCSost;
		s.Send("AskFriendQ", "bob", "merlin", "party");
		s.Frames(3);
		Assert.Equal("bob: party", MainClient.SystemMessage);
		Assert.Equal("bob", MainClient.Asking);
		Assert.Equal("party", MainClient.ActionIssue);
		// A question shows as a system message in state 21. TmpCSost keeps 1 so the client can go
		// back afterwards.
		Assert.Equal(21, GameSost.CSost);
		Assert.Equal(1, MainClient.TmpCSost);
	}

	[Fact]
	public void AcceptedPartyInviteMakesAPartyOfTwo()
	{
		Scene s = Fresh.LoggedIn();
		s.LogsIn("bob");
		s.Send("AnswerTheQuestions", "bob", "merlin", "party");
		s.Frames(3);
		Assert.Equal(2, Room.Party1.MembersCount);
		Assert.Equal(new[] { "merlin", "bob" }, Room.Party1.Members.Select(x => x.Name));
		// Bob's member entry has the same guid that LogsIn gave him.
		Assert.Equal(Fresh.Bob.guid, Room.Party1.Members[1].belong);
		Assert.Equal(s.GameServer.Parties.Single().Id, Room.Party1.pId);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void PartnerLeavingWhileWaiting(int isOneForTwo)
	{
		Scene s = Fresh.LoggedIn();
		s.LogsIn("bob");
		s.Send("AnswerTheQuestions", "bob", "merlin", "party");
		s.Frames(3);
		MainClient.IsOneForTwo = isOneForTwo;
		s.Send("SearchGame", Network.player, Room.Party1.pId, 2);
		s.Frames(3);
		Assert.Equal(50, GameSost.CSost);
		s.Send("LeaveTheParty", Room.Party1.pId);
		s.Frames(5);
		Assert.Empty(Room.Party1.Members.Where(x => x.Name == "bob"));
		// With IsOneForTwo at 0, losing the partner stops the search and empties the two-on-two
		// queue. With 1, Merlin keeps searching alone in that queue.
		if (isOneForTwo == 0)
		{
			Assert.Equal(2, GameSost.CSost);
			Assert.Empty(s.GameServer.QueueTwo);
		}
		else
		{
			Assert.Equal(50, GameSost.CSost);
			Assert.Equal(Network.player, s.GameServer.QueueTwo.Single().Members.Single());
			Assert.Equal(1, Room.Party1.MembersCount);
		}
	}

	[Fact]
	public void SearchingWaitsForBattleInAPartyOfOne()
	{
		Scene s = Fresh.LoggedIn();
		s.Send("SearchGame", Network.player, 0, 1);
		s.Frames(3);
		// A search with party id 0 makes a party of one from the local player.
		Assert.Equal(0, GameSost.DSost);
		Assert.Equal(50, GameSost.CSost);
		Assert.Equal(Network.player.guid, Room.Party1.Members.Single().belong);
		Assert.Equal(1, Room.Party1.MembersCount);
	}

	[Fact]
	public void CaughtExceptionReachesTheServer()
	{
		// Loading a hero with hat 999 throws. The exception is sent to the server prefixed with
		// the login, and no hero data is applied.
		Scene s = Fresh.LoggedIn(new Hero { hat = 999 });
		Assert.Contains(s.GameServer.Errors, x => x.StartsWith("merlin: System.InvalidOperationException"));
		Assert.Equal(0, Characters.lvl);
	}
}
