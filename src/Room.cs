/*
 * Static room state: the current room id sent with server requests, and two parties whose members
 * pair a belong string with a display name.
 */
using UnityEngine;
using System.Collections.Generic;


public class Room {

	public static int RoomId = 0;

	public static Party Party1 = new Party();
	public static Party Party2 = new Party();
}

public class Party{
	public int pId;
	public int MembersCount = 1;
	public List<PartyMembr> Members = new List<PartyMembr>();
}

public class PartyMembr{
	public string Name = string.Empty;
	public string belong = string.Empty;
	public NetworkPlayer Member = new NetworkPlayer();
}
