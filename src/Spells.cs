using UnityEngine;

public class Spell
{
	//Spell

	public string Name;					//name	
	public string Text;					//text
	public int Lvl;						//level
	public Texture2D SpellTx;			//texture
	public int ManaCost;				//mana cost
	public int SpellRectNum;			//number of cell
	public float Cooldown;				//cooldown
	public float CurrentCooldown;		//cooldown now
	public bool IsDirected;				//directed or no
	public string School;				//school magic
	public int Price;					//price
	public float Speed;					//spell speed

    //creation
    public Spell(string name, int lvl, Texture2D spellTx, int manaCost, float cooldown,
				bool isDirected, string school, string text,int price,float speed)
    {
		Name = name;
		SpellTx = spellTx;
		ManaCost = manaCost;
		Cooldown = cooldown;
		// A new spell starts with its full cooldown remaining rather than ready.
		CurrentCooldown = Cooldown;
		Lvl = lvl;
		Text = text;
		IsDirected = isDirected;
		School = school;
		Price = price;
		Speed = speed;
    }
		
	//creation as copy
	public Spell(Spell spell)
	{
		Name = spell.Name;
		SpellTx = spell.SpellTx;
		ManaCost = spell.ManaCost;
		Cooldown = spell.Cooldown;
		CurrentCooldown = Cooldown;
		Lvl = spell.Lvl;
		Text = spell.Text;
		IsDirected = spell.IsDirected;
		School = spell.School;
		Price = spell.Price;
		Speed = spell.Speed;
	}

}
//class school magic

public class SchoolMagic
{
	public string Name = string.Empty;	//name
	public int Value;					//game points

    //creation
	public SchoolMagic(string name,int value)
    {
		Name = name;
		Value = value;
    }
}
//class a cell in the grimoire
public class SpellCell
{
	public bool IsHaveSpell;			//There is a spell or no
	public Spell Spell;					//Spell
	public Rect SpellRect;				//cell position on the screen

    //creation
	public SpellCell(bool isHaveSpell, Spell spell, Rect spellRect)
    {
		IsHaveSpell = isHaveSpell;
		Spell = spell;
		SpellRect = spellRect;
    }
}
