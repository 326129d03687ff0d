/*
 * Plain data holder pairing one NetworkPlayer with name, belong and numeric fields.
 */
using UnityEngine;

public class RoomOne {

	public NetworkPlayer pl;
	public string name;
	public string belong;
	public int pId;
	public int rId;
	public int RoomNum;
	public int place;
	public int tick;
}
