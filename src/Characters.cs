/*
 * Global, static profile of the local player's character: level, stats, owned and equipped hats
 * and staffs, spells, friends and currency. BotScript reads con, intell and SpellBook from it to
 * size and arm its opponent.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Characters
{
	
	public static int lvl = 0;
	public static int poit = 0;
	public static int exp = 0;
	
	public static int con = 0;
	public static int intell = 0;
	public static int mean = 0;
	
	public static List<int> hats = new List<int>();//шляпы
	
	public static int hat = 0;
	
	public static List<int> staffs = new List<int>();//посохи
	
	public static int staff = 0;

    public static List<Spell> Spells = new List<Spell>();
	
	
	public static List<SpellCell> SpellBook = new List<SpellCell>();


	
	public static List<string> Friends = new List<string>();
	
	
	public static int goold = 0;
	public static int kristals = 0;
	
	/// <summary>
	/// Starts true before any character data is loaded.
	/// </summary>
	public static bool isDeath = true;
	
	public static List<SchoolMagic> Schools = new List<SchoolMagic>();
					
}
