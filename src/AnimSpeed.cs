/*
 * Sets the Run animation's playback speed whenever the object is enabled.
 */
using UnityEngine;

public class AnimSpeed : MonoBehaviour
{
	public float speed = 1.5f;

	void OnEnable()
	{
		this.GetComponent<Animation> ()["Run"].speed = speed; 
	}
}
