/*
 * Keeps inactive copies of one prefab on a stack. The constructor makes count of them. Pop returns
 * the most recently pushed copy, or makes a new one when the stack is empty. Push deactivates a
 * copy and stores it. callback runs once per copy, right after it is instantiated.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool
{
	public delegate void ObjectAction(GameObject go);
	
	private GameObject prefab;
	private ObjectAction callback;
	private Stack<GameObject> objects = new Stack<GameObject>();
	
	public ObjectPool(GameObject prefab, int count, ObjectAction callback)
	{
		this.prefab = prefab;
		this.callback = callback;
		
		for(int i = 0; i < count; i++)
			Push(Create());
	}
	
	GameObject Create()
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.SetActive(false);
		callback(go);
		return go;
	}
	
	public GameObject Pop()
	{
		if(objects.Count == 0)
			return Create();
		return objects.Pop();
	}
	
	public void Push(GameObject go)
	{
		go.SetActive(false);
		objects.Push(go);
	}
}
