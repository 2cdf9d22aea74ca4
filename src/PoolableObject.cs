/*
 * Returns a whole object tree to pools. Every PoolableObject on this object or below it, inactive
 * ones included, is handed to the pool stored on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
	public ObjectPool pool
	{
		get;
		set;
	}

	/// <summary>
	/// A list reused by every call so no list is allocated; it is cleared after each use.
	/// </summary>
	static List<PoolableObject> mPoolableObjectsInHierarchy = new List<PoolableObject>(1024);

	public void ReturnToPool()
	{
		gameObject.GetComponentsInChildren<PoolableObject>(true, mPoolableObjectsInHierarchy);

		for (int i = 0; i < mPoolableObjectsInHierarchy.Count; ++i)
		{
			mPoolableObjectsInHierarchy[i].pool.ReturnToPool(mPoolableObjectsInHierarchy[i].gameObject);
		}

		mPoolableObjectsInHierarchy.Clear();
	}
}
