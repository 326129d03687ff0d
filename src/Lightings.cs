using UnityEngine;



public class Lightings : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
	{
		
		// Spins about 2300 degrees per second around local Z, which is over six turns a second.
		transform.Rotate (Vector3.forward, 2300 * Time.deltaTime);
	}
}
