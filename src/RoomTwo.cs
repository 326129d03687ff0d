/*
 * Plain data holder with two NetworkPlayer, name and belong sets that share one group of numeric
 * fields.
 */
using UnityEngine;

public class RoomTwo {

	public NetworkPlayer pl1;
	public string name1;
	public string belong1;
	
	public NetworkPlayer pl2;
	public string name2;
	public string belong2;
	
	public int pId;
	public int rId;
	public int RoomNum;
	public int place;
	public int plofpl;
	public int tick;
}
