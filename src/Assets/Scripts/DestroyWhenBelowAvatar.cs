/*
 * Removes the object, pooled or destroyed, once it lies more than distance units below the object
 * named Avatar.
 */
using UnityEngine;
using EasyObjectPool;

public class DestroyWhenBelowAvatar : MonoBehaviour
{
    GameObject mAvatar;

    PoolableObject mPoolableObject;

    public float distance = 700.0f;

    private void Start()
    {
        mAvatar = GameObject.Find("Avatar");

        mPoolableObject = GetComponent<PoolableObject>();
    }

	private void Update()
	{
	    // For example, an avatar at y 1000 and this object at y 250 give 750, which is above the
	    // default 700.
	    if (mAvatar.transform.position.y - transform.position.y > distance) {
            if (mPoolableObject != null)
            {
                mPoolableObject.ReturnToPool();
            }
            else {
                Destroy(gameObject);
            }
		}
	}
}
