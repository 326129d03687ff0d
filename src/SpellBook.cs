/*
 * Fills, at scene start, the two static tables the rest of the game reads: ten screen rectangles
 * for grimoire cells, and the full catalogue of Spell definitions with their icons, costs,
 * cooldowns and speeds. Both lists are static and shared, so every reader sees whatever the latest
 * Start call filled in.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellBook : MonoBehaviour
{
	//Spell icon textures
	public Texture2D FireBalltx,MortalStriketx,PowerShieldtx,MirorShieldtx,StunSpelltx,CourseSpelltx,
			CleanSpelltx,HealSpelltx,TeleportSpelltx, LightningSpelltx, FireArrowtx,NaturesFurytx,
			EnergyBalltx, DeathCoiltx,ContrSpelltx,FireStormtx, Blindnesstx, GlobeOfInvulnerabilitytx;

    /// <summary>
    /// Entries are grouped by level, one to three. Spell names are matched as plain strings
    /// elsewhere, for example "FireStorm" and "Blindness" in SpellScript and SpellFlame, so
    /// renaming one here breaks those checks.
    /// </summary>
    public static List<Spell> MainBook=new List<Spell>();				//All Spells
    /// <summary>
    /// Index i is cell i: indices 0 to 4 are the left column from top to bottom, and 5 to 9 are the
    /// right column.
    /// </summary>
    public static List<Rect> SpellsRects=new List<Rect>();				//positions on the screen

    //at the start of the game
    void Start()
    {

		//create rectangles for the grimoire cells
		SpellsRects.Clear();
		// Clearing both static lists first keeps a second Start call, such as after a scene
		// reload, from adding duplicates.
		MainBook.Clear();
		// The rectangles are fractions of the screen size read once here, so a later resolution
		// change does not move them.
		float w = Screen.width;
        float h = Screen.height;
        // Rows start 0.195 of the height apart and are 0.17 tall, which leaves a 0.025 gap. On
        // 1920x1080 the first cell is at x 9.6, y 27, size 172.8 by 183.6, and the fifth cell ends
        // at y 1053.
        SpellsRects.Add(new Rect(w * 0.005f, h * 0.025f, w * 0.09f, h * 0.17f));
        SpellsRects.Add(new Rect(w * 0.005f, h * 0.22f, w * 0.09f, h * 0.17f));
        SpellsRects.Add(new Rect(w * 0.005f, h * 0.415f, w * 0.09f, h * 0.17f));
        SpellsRects.Add(new Rect(w * 0.005f, h * 0.61f, w * 0.09f, h * 0.17f));
        SpellsRects.Add(new Rect(w * 0.005f, h * 0.805f, w * 0.09f, h * 0.17f));
        // The right column starts at 0.905 of the width and is 0.09 wide, so it ends at 0.995,
        // mirroring the 0.005 margin on the left.
        SpellsRects.Add(new Rect(w * 0.905f, h * 0.025f, w * 0.09f, h * 0.17f));
        SpellsRects.Add(new Rect(w * 0.905f, h * 0.22f, w * 0.09f, h * 0.17f));
        SpellsRects.Add(new Rect(w * 0.905f, h * 0.415f, w * 0.09f, h * 0.17f));
        SpellsRects.Add(new Rect(w * 0.905f, h * 0.61f, w * 0.09f, h * 0.17f));
        SpellsRects.Add(new Rect(w * 0.905f, h * 0.805f, w * 0.09f, h * 0.17f));

		// create all spells
        MainBook.Add(new Spell("FireArrow", 1, FireArrowtx, 20, 3f, true, "fire", "Firebolt - primary school spell fire, causing little damage (10 + 1*intellect) to the enemy",0,2f));
        // Arguments are name, level, icon, mana cost, cooldown, directed flag, school,
        // description, price and speed. Every undirected spell below passes speed 0.
        MainBook.Add(new Spell("DeathCoil", 1, DeathCoiltx, 30, 3f, true, "death", "Deadly ball - is a clot of dark magic causing little damage (15 + 1.1*intellect)",50,2.5f));
        MainBook.Add(new Spell("EnergyBall", 1, EnergyBalltx, 30, 4f, true, "air", "Ball of energy - dark essence of antimatter that leaves damage (20 + 1.2*intellect) living beings", 70, 2.7f));
       
        MainBook.Add(new Spell("CleanSpell", 2, CleanSpelltx, 25, 3f, false, "water", "Cleansing removes all the negative effects",0,0f));
		MainBook.Add(new Spell("LightningSpell", 2, LightningSpelltx, 40, 4f, true, "air", "Energiticheskoe spiral - incredibly fast multicolored spell. Damage (30 + 1.5*intellect)", 120, 4f));
        MainBook.Add(new Spell("StunSpell", 2, StunSpelltx, 30, 8f, true, "earth", "Stun spell immobilizes the enemy causing moderate damage (10 + 1.5*intellect). If the enemy is stunned, re-use does not increase while stunned.",0,2.8f));
        MainBook.Add(new Spell("PowerShield", 2, PowerShieldtx, 30, 4f, false, "earth", "Energy shield absorbs spells Level 1, Level 2 absorbs spells, thus destroyed. Destroyed by spell level 3, weakening zaklyananie on zanacheniya equal to the current intelligence.", 0, 0f));
		MainBook.Add(new Spell("CourseSpell", 2, CourseSpelltx, 50, 3f, true, "death", "Curse causes little damage (5 + 1.2*intellect) to the enemy and causes terrible pain, exposed, loses health every second (1*intellect)",0,2.4f));
		MainBook.Add(new Spell("TeleportSpell", 2, TeleportSpelltx, 10, 10f, true, "air", "Carries a wizard to the specified point",200,0f));
        MainBook.Add(new Spell("FireBall", 2, FireBalltx, 40, 5f, true, "fire", "Fireball caused great damage (25 + 1.5*intellect) to the enemy",170,3f));
        MainBook.Add(new Spell("HealSpell", 2, HealSpelltx, 90, 10f, false, "water", "Wizard of appeals to the forces of nature to heal (30 + 1.5*intellect) their wounds",300,0f));
        
        MainBook.Add(new Spell("MirorShield", 3, MirorShieldtx, 40, 8f, false, "earth", "Mirror Shield reflects aimed spell levels 1 and 2 and completely absorbs spells 3 levels, destroying the.",200,0f));
        MainBook.Add(new Spell("MortalStrike", 3, MortalStriketx, 90, 8f, true, "air", "Breaking the spell causes great damage (30 + 2*intellect) to the enemy",220,3f));
        
        MainBook.Add(new Spell("ContrSpell", 3, ContrSpelltx, 50, 10f, false, "death", "Counterspell spell destroys all around",200,0f));
        MainBook.Add(new Spell("NaturesFury", 3, NaturesFurytx, 100, 9f, true, "water", "Nature's fury leaves the number of lives opponent equal to half of his intellect, can not kill",270,3f));
        MainBook.Add(new Spell("FireStorm", 3, FireStormtx, 100, 9f, true, "fire", "Ogenenny huge stone falls down on the heads of enemies destroying everything around (40 + 2*intellect)",300,3f));
        MainBook.Add(new Spell("Blindness", 3, Blindnesstx, 20, 13f, false, "air", "Enemies are deprived of the opportunity to see",200,0f));
        MainBook.Add(new Spell("GlobeOfInvulnerability", 3, GlobeOfInvulnerabilitytx, 80, 15f, false, "earth", "Envelops wizard protective sphere, which does not allow to die, the duration of 2 seconds.",270,0f));
	}
}
