/*
 * Holds named pools in one lazily made instance. Spawn pops from the named pool, moves the object
 * to position and activates it. Despawn hands it back. An unregistered name throws
 * KeyNotFoundException, and registering a name again replaces its pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPoolManager
{
	private static ObjectPoolManager instance;
	
	private IDictionary<string, ObjectPool> pools = new Dictionary<string, ObjectPool>();
	
	public static ObjectPoolManager Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new ObjectPoolManager();
			}
			
			return instance;
		}
	}
	
	public void CreatePool(string name, ObjectPool pool)
	{
		pools[name] = pool;
	}
	
	public GameObject Spawn(string name, Vector3 position)
	{
		GameObject go = pools[name].Pop();
		go.transform.position = position;
		go.SetActive(true);
		return go;
	}
	
	public void Despawn(string name, GameObject go)
	{
		pools[name].Push(go);
	}
}
