using UnityEngine;

public class ShieldSpell : MonoBehaviour
{
	public float time;	//общее время жизни
	private float timmer;//таймер жизни
	private BelongItem BelongIt;//класс принадлежности
	//настройка
	void OnEnable ()
	{
		BelongIt = GetComponent<BelongItem> ();//получение класса принадлежности
		timmer = 0f;
	}

	void Update ()
	{
		//время
		timmer += 5f * Time.deltaTime;
		if (timmer > time && !(BelongIt.IsDeteted)) {//если время закончилось, то уничтожается
			// Only the owning client sends the delete; the IsDeteted flag stops the request from
			// repeating every frame.
			if (BelongIt.Belong == Network.player.guid) {
				BelongIt.IsDeteted = true;
				NetworkSynchronization.DDelObject (BelongIt.Id, BelongIt.Belong);
			}
		}
	}

}
