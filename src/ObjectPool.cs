/*
 * Recycles instances of one prefab, keeping idle ones as inactive children of the pool's own
 * transform. SpawnFromPool takes the first child or instantiates a new copy, then reparents,
 * reactivates and resets it and points its PoolableObject back here. ReturnToPool reverses this,
 * and Seed pre-creates one idle instance.
 */
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	public GameObject objectPrefab;

	public GameObject SpawnFromPool(Transform newParent)
	{
		GameObject retVal = null;

		if (transform.childCount != 0)
		{
			retVal = transform.GetChild(0).gameObject;
		}
		else
		{
			retVal = Instantiate(objectPrefab);
		}

		retVal.SetActive(true);
		// Reparenting removes the object from the pool's children, so the next spawn takes a
		// different one.
		retVal.transform.SetParent(newParent);
		// Sets world position to the origin, while scale and rotation are reset in local space.
		retVal.transform.position = Vector3.zero;
		retVal.transform.localScale = objectPrefab.transform.localScale;
		retVal.transform.localRotation = Quaternion.identity;

		var poolableObject = retVal.GetComponent<PoolableObject>();
		if (poolableObject == null)
		{
			poolableObject = retVal.AddComponent<PoolableObject>();
		}
		poolableObject.pool = this;

		return retVal;
	}

	public void ReturnToPool(GameObject obj)
	{
		obj.transform.SetParent(transform);
		obj.SetActive(false);
	}

	public void Seed()
	{
		GameObject obj = Instantiate(objectPrefab);
		ReturnToPool(obj);
	}
}
