/*
 * Removes the object once its renderer has stayed invisible for totalTimeToDestroy seconds in a
 * row; a visible frame restarts the countdown.
 */
using UnityEngine;
using EasyObjectPool;

public class DestroyWhenOffscreen : MonoBehaviour
{
	public Renderer interestedRenderer = null;

    private PoolableObject mPoolableObject;
	
	public float totalTimeToDestroy = 2.0f;
	float mTimeToDestroy = 3.0f;

    private void Start()
    {
		// When no renderer is assigned, the first renderer on this object or its children is
		// watched.
		if(interestedRenderer == null)
		{
			interestedRenderer = GetComponentInChildren<Renderer>();
		}
        mPoolableObject = GetComponent<PoolableObject>();
    }

    /// <summary>
    /// Resetting here gives every re-enable, not just the first, the full countdown.
    /// </summary>
    void OnEnable()
    {
        mTimeToDestroy = totalTimeToDestroy;
    }
    
	private void Update()
    {
		if (!interestedRenderer.isVisible) {
            mTimeToDestroy -= Time.deltaTime;
            if (mTimeToDestroy < 0.0f) {
                if (mPoolableObject != null)
                {
                    mPoolableObject.ReturnToPool();
                }
                else {
                    Destroy(gameObject);
                }
            }
		}
		else {
			mTimeToDestroy = totalTimeToDestroy;
		}

	}
}
