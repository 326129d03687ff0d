/*
 * Keeps a child label at its parent's x and z at its own height, rotated 90 degrees about x from
 * the rotation the parent had when the label was enabled.
 */
using UnityEngine;

public class NameScript : MonoBehaviour {

	private GameObject parentObj;
	private Transform parentTransform;
	private Vector3 parentPos;

	void OnEnable () 
	{	
		parentObj = transform.parent.gameObject;
		parentTransform = transform.parent;
		parentPos = transform.parent.position;
		transform.rotation = parentObj.transform.rotation;
		transform.Rotate (new Vector3 (1, 0, 0), 90);
	}

	void Update()
	{
		// Repositions the label only when the parent has moved since the cached position.
		if (parentPos != parentTransform.position) 
		{
			transform.position = new Vector3 (parentTransform.position.x, transform.position.y, parentTransform.position.z);
			parentPos = parentTransform.position;
		}

		if (!parentObj.activeSelf) 
		{
			transform.parent = parentObj.transform;
		} 
		else if (parentObj == null) 
		{
			Destroy (this.gameObject);
		}

	}
}
