/*
 * Removes the object on its first collision in either 2D or 3D physics, returning it to its pool
 * when it carries a PoolableObject and destroying it otherwise.
 */
using UnityEngine;
using EasyObjectPool;

/// <summary>
/// Destroy when something collides with this game object.
/// </summary>
public class DestroyOnImpact : MonoBehaviour
{
    private PoolableObject mPoolableObject;

    /// <summary>
    /// The pool component is looked up once here, so one added later is never used.
    /// </summary>
    private void Start()
    {
        mPoolableObject = GetComponent<PoolableObject>();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {        
        if (mPoolableObject != null)
        {
            mPoolableObject.ReturnToPool();
        }
        else {
            Destroy(gameObject);
        }
    }

    void OnCollisionEnter(Collision collision)
    {        
        if (mPoolableObject != null)
        {
            mPoolableObject.ReturnToPool();
        }
        else {
            Destroy(gameObject);
        }
    }
}
