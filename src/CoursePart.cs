/*
 * Moves the object back and forth in a short oscillation each frame, along a direction picked by
 * part, at one unit per second in the object's local axes. Schet and Rashirenie form a two-phase
 * state that all six branches share. A part value outside one to six leaves the object still.
 */
using UnityEngine;

public class CoursePart : MonoBehaviour
{
	public int part;//номер части левого глаза
	/// <summary>
	/// Outward steps add deltaTime and inward steps subtract the same amount, so the object's
	/// offset from its start always equals Schet times the branch's direction vector.
	/// </summary>
	private float Schet;//таймер отведённого положения
	/// <summary>
	/// Starts true, so the first frames move outward from the starting position.
	/// </summary>
	private bool Rashirenie = true;	//развёртывание
	void Update () {//перемещение в зависимости от часит левого глаза
		if (part == 1) {				//расширение и сужение на 0,1
			// The outward phase runs until Schet reaches 0.1. At 60 frames per second (deltaTime
			// about 0.0167) that takes about six frames, and the last step may push Schet slightly
			// past 0.1.
			if (Schet < 0.1f && Rashirenie == true) {
				transform.Translate (new Vector3 ((1f * Time.deltaTime), 0f, 0f));
				Schet += 1f * Time.deltaTime;
			} else {
				Rashirenie = false;
				transform.Translate (new Vector3 (-(1f * Time.deltaTime), 0f, 0f));
				Schet -= 1f * Time.deltaTime;
				// The turn happens at 0.01 rather than 0, so after the first cycle the object
				// swings between about 0.01 and 0.1 of offset.
				if (Schet <= 0.01f)
					Rashirenie = true;
			}
		} else if (part == 2) {			//расширение и сужение на 0,1
			if (Schet < 0.1f && Rashirenie == true) {
				transform.Translate (new Vector3 (1f * Time.deltaTime, 1f * Time.deltaTime, 0f));
				Schet += 1f * Time.deltaTime;
			} else {
				Rashirenie = false;
				transform.Translate (new Vector3 (-(1f * Time.deltaTime), -(1f * Time.deltaTime), 0f));
				Schet -= 1f * Time.deltaTime;
				if (Schet <= 0.01f)
					Rashirenie = true;
			}
		} else if (part == 3) {	//расширение и сужение на 0,1
			if (Schet < 0.1f && Rashirenie == true) {
				transform.Translate (new Vector3 (-1f * Time.deltaTime, -1f * Time.deltaTime, 0f));
				Schet += 1f * Time.deltaTime;
			} else {
				Rashirenie = false;
				transform.Translate (new Vector3 (1f * Time.deltaTime, 1f * Time.deltaTime, 0f));
				Schet -= 1f * Time.deltaTime;
				if (Schet <= 0.01f)
					Rashirenie = true;
			}
		} else if (part == 5) {	//расширение и сужение на 0,1
			if (Schet < 0.1f && Rashirenie == true) {
				transform.Translate (new Vector3 (1f * Time.deltaTime, -1f * Time.deltaTime, 0f));
				Schet += 1f * Time.deltaTime;
			} else {
				Rashirenie = false;
				transform.Translate (new Vector3 (-1f * Time.deltaTime, 1f * Time.deltaTime, 0f));
				Schet -= 1f * Time.deltaTime;
				if (Schet <= 0.01f)
					Rashirenie = true;
			}
		} else if (part == 6) {	//расширение и сужение на 0,1
			if (Schet < 0.1f && Rashirenie == true) {
				transform.Translate (new Vector3 (-1f * Time.deltaTime, 1f * Time.deltaTime, 0f));
				Schet += 1f * Time.deltaTime;
			} else {
				Rashirenie = false;
				transform.Translate (new Vector3 (1f * Time.deltaTime, -1f * Time.deltaTime, 0f));
				Schet -= 1f * Time.deltaTime;
				if (Schet <= 0.01f)
					Rashirenie = true;
			}
		} else if (part == 4) {//расширение и сужение на 0,1
			if (Schet < 0.1f && Rashirenie == true) {
				transform.Translate (new Vector3 (-1f * Time.deltaTime, 0f, 0f));
				Schet += 1f * Time.deltaTime;
			} else {
				Rashirenie = false;
				transform.Translate (new Vector3 (1f * Time.deltaTime, 0f, 0f));
				Schet -= 1f * Time.deltaTime;
				if (Schet <= 0.01f)
					Rashirenie = true;
			}
		}
	}
}
