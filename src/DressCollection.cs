/*
 * Dress is one wearable item with its stat bonuses, level requirement, price and five school
 * values. DressCollection fills two static catalogues, cloaks and staffs, in Awake, using textures
 * assigned to its fields in the inspector. Other code can read the lists without a reference to
 * the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dress
{
    public string name;
    public Texture2D tex;
    public int id;
    public int intell;
    public int con;
    public int mean;
    public int lvl;
    public int price;
    public int water;
    public int fire;
    public int death;
    public int air;
    public int earth;
    /// <summary>
    /// The parameter order differs from the field order: name and texture come first, then id.
    /// </summary>
    public Dress(string nam, Texture2D tx, int i, int inte, int co, int mea, int lv, int pric, int wate, int fir, int deat, int ai, int eart)
    {
        tex = tx;
        name = nam;
        id = i;
        intell = inte;
        con = co;
        mean = mea;
        lvl = lv;
        price = pric;
        water = wate;
        fire = fir;
        death = deat;
        air = ai;
        earth = eart;
    }
}

/// <summary>
/// Each Dress holds whatever its texture field contained when Awake ran, so unassigned fields give
/// null textures.
/// </summary>
public class DressCollection : MonoBehaviour {
	
    public Texture2D CloakOfFire;
    public Texture2D CloakOfEarth;
    public Texture2D CloakOfDeath;
    public Texture2D CloakOfWater;
    public Texture2D CloakOfTitan;
    public Texture2D CloakOfMentalist;
    public Texture2D CloakOfEqualizer;
    public Texture2D CloakOfFirestorm;
    public Texture2D RelentlessCloak;
    public Texture2D CloakOfTimeLord;

    public Texture2D Staff1;
    public Texture2D Staff2;
    public Texture2D Staff3;
    public Texture2D Staff4;
    public Texture2D Staff5;
    public Texture2D Staff6;
    public Texture2D Staff7;
    public Texture2D Staff8;
    public Texture2D Staff9;
    public Texture2D Staff10;

    /// <summary>
    /// Static, so every scene and instance reads the same lists, and they keep their contents after
    /// this component is gone.
    /// </summary>
    public static List<Dress> HatesCollection = new List<Dress>();
    public static List<Dress> StaffsCollection = new List<Dress>();
	
	// Use this for initialization
	void Awake ()
	{
        // Ids run from 101 for cloaks and from 201 for staffs. Each argument list is name,
        // texture, id, intell, con, mean, lvl, price, then water, fire, death, air, earth.
        // The static lists are cleared first, so a second instance or a scene reload does not
        // duplicate every entry.
        HatesCollection.Clear();
        StaffsCollection.Clear();
        // For example, "Cloak of fire" gives intell 2, con 1 and mean 0, needs level 1, costs 0,
        // and has fire 1 and earth 1.
        HatesCollection.Add(new Dress("Cloak of fire", CloakOfFire, 101, 2, 1, 0, 1, 0, 0, 1, 0, 0, 1));
        HatesCollection.Add(new Dress("Cloak of protector", CloakOfEarth, 102, 2, 2, 2, 2, 35, 0, 0, 0, 0, 3));
        HatesCollection.Add(new Dress("Cloak of death", CloakOfDeath, 103, 4, 2, 1, 3, 70, 0, 0, 5, 0, 0));
        HatesCollection.Add(new Dress("Cloak of water", CloakOfWater, 104, 5, 3, 4, 4, 110, 10, 0, 5, 0, 0));
        HatesCollection.Add(new Dress("Cloak of titan", CloakOfTitan, 105, 2, 10, 5, 5, 160, 0, 0, 0, 2, 13));
        HatesCollection.Add(new Dress("Cloak mentalist", CloakOfMentalist, 106, 7, 5, 7, 6, 200, 2, 2, 5, 3, 3));
        HatesCollection.Add(new Dress("Cloak equalizer", CloakOfEqualizer, 107, 8, 8, 8, 7, 250, 5, 5, 5, 5, 5));
        HatesCollection.Add(new Dress("Çloak firestorm", CloakOfFirestorm, 108, 12, 7, 9, 8, 290, 1, 18, 0, 3, 2));
        HatesCollection.Add(new Dress("Relentless cloak", RelentlessCloak, 109, 13, 14, 14, 9, 370, 12, 14, 5, 8, 8));
        HatesCollection.Add(new Dress("Çloak Time Lord", CloakOfTimeLord, 110, 16, 15, 17, 10, 450, 15, 15, 16, 15, 2));

        // Staffs also run from level 1 to 10, with prices rising from 0 to 500, against 0 to 450
        // for the cloaks.
        StaffsCollection.Add(new Dress("Staff of fire", Staff1, 201, 1, 1, 1, 1, 0, 0, 2, 0, 0, 0));
        StaffsCollection.Add(new Dress("Staff of warlock", Staff2, 202, 2, 1, 0, 2, 30, 0, 0, 5, 0, 0));
        StaffsCollection.Add(new Dress("Staff of yang mage", Staff3, 203, 3, 1, 5, 3, 65, 2, 2, 2, 2, 2));
        StaffsCollection.Add(new Dress("Staff of air", Staff4, 204, 7, 5, 6, 4, 120, 1, 2, 2, 9, 1));
        StaffsCollection.Add(new Dress("Staff of protector", Staff5, 205, 9, 8, 11, 5, 170, 2, 0, 3, 5, 12));
        StaffsCollection.Add(new Dress("Sorcerer stuff", Staff6, 206, 10, 10, 10, 6, 210, 8, 8, 8, 8, 8));
        StaffsCollection.Add(new Dress("Staff of destroyer", Staff7, 207, 18, 5, 7, 7, 260, 2, 15, 8, 6, 2));
        StaffsCollection.Add(new Dress("Staff sage", Staff8, 208, 15, 10, 15, 8, 305, 13, 11, 13, 11, 13));
        StaffsCollection.Add(new Dress("Staff of relentless", Staff9, 209, 19, 8, 8, 9, 380, 17, 16, 6, 19, 12));
        StaffsCollection.Add(new Dress("Staff of airbender", Staff10, 210, 20, 15, 15, 10, 500, 17, 16, 18, 17, 16));

        
    }
}
