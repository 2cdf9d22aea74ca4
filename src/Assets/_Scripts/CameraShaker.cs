/*
 * Shakes the attached camera horizontally for a quarter second after Shake is called, counting
 * down in unscaled time so the shake still runs while time is scaled.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour {

    Camera mCamera;
    float mShakeTime = 0f;
    float mShakeIntensity = 0f;

    public bool shaking
    {
        get { return mShakeTime > 0f; }
    }

    void Start()
    {
        mCamera = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if (mShakeTime > 0f)
        {
            Vector3 currentPosition = mCamera.transform.position;
            currentPosition += new Vector3(Mathf.Sin(mShakeTime * 45f), 0f, 0f) * mShakeIntensity;

            mShakeTime -= Time.unscaledDeltaTime;

            mCamera.transform.position = currentPosition;
        }
    }

    public void Shake(float intensity)
    {
        // Calling again restarts the timer and replaces the intensity rather than adding to it.
        mShakeTime = 0.25f;
        mShakeIntensity = intensity;
    }
}
