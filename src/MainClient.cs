using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

/// <summary>
/// The menu side's shared state that the other scripts read and write. Start hands the store its
/// assets and connects to the game server at ServerAddress:ServerPort.
/// </summary>
public class MainClient : MonoBehaviour
{
	public static string Login = string.Empty;
	public static string Password = string.Empty;
	public static bool isRegistration;
	public static string SystemMessage = string.Empty;
	public static int TmpDSost;
	public static int TmpCSost;
	public static string Asking = string.Empty;
	public static string ActionIssue = string.Empty;
	public static List<string> Top10Collection = new List<string>();
	public static List<string> NewsCollection = new List<string>();
	public static List<string> MessageCollection = new List<string>();
	public static int MessageCount;
	public static int IsOneForTwo;
	public static int Queue;

	public bool isSound = true;
	public string ServerAddress = "127.0.0.1";
	public int ServerPort = 25000;

	void Start()
	{
		try
		{
			SoomlaStore.Initialize(new PhyreAssets());
			Network.Connect(ServerAddress, ServerPort);
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
}
