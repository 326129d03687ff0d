using UnityEngine;
using System.Linq;

public class SpellFlame: MonoBehaviour
{
	public string SpellName = string.Empty;//имя породившего заклинания
	public float time;//время жизни
	private float timmer;//таймер жизни
	private BelongItem BelongIt;//класс принадлежности
	private GameObject Parent = null;//Игрок привязки
	public Texture2D Blindness;
	//настройка
	void OnEnable ()
	{
		Parent = null;
		BelongIt = GetComponent<BelongItem> ();
		timmer = 0f;
		// Casting any effect sets the first object named "Bot" to a cast timer of 3.
		foreach (PlayerItem player in NetworkSynchronization.PlayerItemColletion) {
			if (player.GameObj.name == "Bot") {
				player.GameObj.GetComponent<BotScript> ().TimerOfCast = 3;
				break;
			}
		}
	}

	void Update ()
	{
		//если имеется привязка, то выполнить его поиск
		if (BelongIt.Belong != string.Empty && Parent == null) {
			foreach (var item in NetworkSynchronization.PlayerItemColletion.Where(x=>x.Belong==BelongIt.Belong)) {
				if (item.Identy == BelongIt.ParId) {
					Parent = item.GameObj;
					break;
				}
			}
			if (Parent == null) {//если привязки всё же не нашлось, то искать привязку к себе
				Parent = gameObject;
			}
		}
		//если колайдер имеется, то привязать к его позиции
		if (Parent != null && Parent != gameObject) {
			// Follows the bound player with a 0.15 lift, which is the same offset used for aiming.
			transform.position = new Vector3 (Parent.transform.position.x, Parent.transform.position.y + 0.15f, Parent.transform.position.z);
		}
		//время
		timmer += 5f * Time.deltaTime;
		if (timmer > time && !(BelongIt.IsDeteted)) {//если время закончилось, то уничтожается
			if (BelongIt.Belong == Network.player.guid) {
				BelongIt.IsDeteted = true;
				NetworkSynchronization.DDelObject (BelongIt.Id, BelongIt.Belong);
			}
		}
	}

	void OnGUI ()
	{
		//ослепление
		if (SpellName == "Blindness") {
			// The screen is covered when the caster is not in Party1, or when ParId is 1.
			if (!Room.Party1.Members.Select(x=>x.belong).Contains(BelongIt.Belong) || BelongIt.ParId==1) {
				GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), Blindness);
			}
		}
	}
}
