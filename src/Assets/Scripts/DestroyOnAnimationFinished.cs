using UnityEngine;
using EasyObjectPool;

/// <summary>
/// Returns the object to its pool, or destroys it, after its initial animation is finished.
/// </summary>
public class DestroyOnAnimationFinished : MonoBehaviour
{
    private PoolableObject mPoolableObject;

    private void Start()
    {
        mPoolableObject = GetComponent<PoolableObject>();
    }

    /// <summary>
    /// Called once the initial animation is finished.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public void OnAnimationFinished(int param)
    {
        if (mPoolableObject != null)
        {
            mPoolableObject.ReturnToPool();
        }
        else 
        {
            Destroy(gameObject);
        }
    }
}
