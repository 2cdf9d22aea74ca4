/*
 * Removes the object once it has faded to near-zero alpha, returning it to its pool when possible
 * and destroying it otherwise.
 */
using UnityEngine;
using EasyObjectPool;

public class DestroyWhenFadedOut : MonoBehaviour
{
    Renderer mRenderer;
    PoolableObject mPoolableObject;
    Fade mFade;

    private void Start()
    {
        mRenderer = GetComponent<Renderer>();
        mPoolableObject = GetComponent<PoolableObject>();
        mFade = GetComponent<Fade>();
    }

	private void Update()
    {
        bool shouldDestroy = false;
        // A Fade component's alpha takes priority, and the renderer's material colour is read only
        // when there is no Fade component.
        if (mFade != null)
        {
            shouldDestroy = mFade.alpha < 0.00001f;
        }
        else
        {
            shouldDestroy = mRenderer.material.color.a < 0.00001f;
        }
        
	    if (shouldDestroy) {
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
