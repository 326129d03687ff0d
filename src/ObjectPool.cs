/*
 * Keeps inactive copies of prefabs in lists indexed in parallel with objectPrefabs and hands them
 * out by name. Start pre-creates amountToBuffer[i] copies per prefab, or defaultBufferAmount past
 * the array's end, and parks them through PoolObject under one container. GetObjectForType reuses
 * the oldest parked copy, or instantiates a new one unless onlyPooled is set. Matching is done on
 * the GameObject name, which is why new instances are renamed to the prefab name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
	public static ObjectPool instance;

	public GameObject[] objectPrefabs;
	public List<GameObject>[] pooledObjects;
	public int[] amountToBuffer;
	public int defaultBufferAmount = 3;

	protected GameObject containerObject;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		containerObject = new GameObject("ObjectPool");

		pooledObjects = new List<GameObject>[objectPrefabs.Length];

		int i = 0;
		foreach( GameObject objectPrefab in objectPrefabs )
		{
			pooledObjects[i] = new List<GameObject>();

			int bufferAmount;
			
			if( i < amountToBuffer.Length )
				bufferAmount = amountToBuffer[i];
			else
				bufferAmount = defaultBufferAmount;
			
			for( int n = 0; n < bufferAmount; n++ )
			{
				GameObject newObj = Instantiate( objectPrefab );
				newObj.name = objectPrefab.name;
				PoolObject( newObj );
			}

			i++;
		}
	}

	public GameObject GetObjectForType( string objectType, bool onlyPooled, Vector3 pos, Quaternion rot )
	{
		try{
		for( int i = 0; i < objectPrefabs.Length; i++ )
		{
			GameObject prefab = objectPrefabs[i];
			
			if( prefab.name == objectType )
			{
				// Index 0 is taken, so parked objects are reused in the order they were pooled.
				if( pooledObjects[i].Count > 0 )
				{
					GameObject pooledObject = pooledObjects[i][0];
					pooledObjects[i].RemoveAt(0);

					pooledObject.transform.parent = null;
					pooledObject.transform.position = pos;
					pooledObject.transform.rotation = rot;
					pooledObject.SetActive(true);
					return pooledObject;
				}
				else if( !onlyPooled )
				{
					GameObject newObjectInstance = Instantiate( objectPrefabs[i],
						             pos,
						             rot );
					newObjectInstance.name = objectType;
					
					return newObjectInstance;
				}
				break;
			}
		}
		Debug.Log(objectType);
		return null;
		}catch(Exception error){
			Debug.Log(error);
			GetComponent<NetworkView>().RPC("SendAboutErrorToServer", RPCMode.Server, MainClient.Login, error.ToString());
			return null;
		}
	}

	public void PoolObject(GameObject obj)
	{
		for( int i = 0; i < objectPrefabs.Length; i++ )
		{
			// An object whose name matches no prefab is left active and untouched.
			if( objectPrefabs[i].name == obj.name )
			{
				obj.SetActive(false);
				obj.transform.parent = containerObject.transform;

				BelongItem bi = obj.GetComponent<BelongItem>();
				bi.Belong = string.Empty;
				bi.Id = 0;
				bi.Intell = 0;
				bi.ParId = 0;
				bi.IsDeteted = false;

				pooledObjects[i].Add( obj );
				return;
			}
		}
	}
}
