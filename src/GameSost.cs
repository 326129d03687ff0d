using UnityEngine;

/// <summary>
/// Global game and dialog state codes.
/// </summary>
public static class GameSost
{
	
	
	/*сосояние игры*/
	public static int CSost;
	
	/*сосояние диалогового окна*/
	public static int DSost;


}
