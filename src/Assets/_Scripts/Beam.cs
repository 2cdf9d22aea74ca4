/*
 * Grows a horizontal beam up to 30 control points, one per physics step, wiggles them vertically
 * each frame and passes them to the CurveMeshGenerator on this object to rebuild the mesh and
 * place the head at the curve's end. A tween chain fades the material in, waits holdTime, fades
 * out, then destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Beam : MonoBehaviour {

    public MeshRenderer beamRenderer;
    public GameObject head;
    public BoxCollider boxCollider;

    List<Vector3> mControlPoints = new List<Vector3>();
    List<Vector3> mOriginalControlPoints = new List<Vector3>();

    /// <summary>
    /// Read only in Start, so set it before Start runs.
    /// </summary>
    private float mHoldTime = 0f;
    public float holdTime 
    {
        get { return mHoldTime; }
        set { mHoldTime = value; }
    }

	void Awake()
    {
        for (int i = 0; i < 3; ++i)
        {
            Extend();
        }
    }

    void Extend()
    {
        if (mControlPoints.Count < 30)
        {
            int count = mControlPoints.Count;

            // Spacing is 100/3 on x, so count 29, the last allowed, lands near 966.7.
            Vector3 newPoint = Vector3.right * 100f/3f * count;

            mControlPoints.Add(newPoint);
            mOriginalControlPoints.Add(newPoint);
        }
    }

    GoTweenChain mTweenChain;
    void Start()
    {
        mTweenChain = new GoTweenChain();
        mTweenChain.autoRemoveOnComplete = true;

        mTweenChain.append(beamRenderer.material.colorTo(0.2f, Color.white, "_Color"));
        mTweenChain.appendDelay(mHoldTime);
        mTweenChain.append(beamRenderer.material.colorTo(0.4f, new Color(1f, 1f, 1f, 0f), "_Color"));
        mTweenChain.setOnCompleteHandler(OnAnimationFinished);

        mTweenChain.play();
    }

    void Oscillate()
    {
        float frequency = 50f;
        float amplitude = 2f;

        for (int i = 1; i < mControlPoints.Count; ++i)
        {
            // Neighbours move in opposite directions and index 0 never moves, pinning the start;
            // e.g. i = 1 gets -cos, i = 2 +cos, i = 4 +sin.
            float directionMultiplier = i % 2 == 0 ? 1 : -1;

            float sine = i % 4 == 0 ? Mathf.Sin(Time.time * frequency) : Mathf.Cos(Time.time * frequency);

            float offset = sine * amplitude * directionMultiplier;

            // Offsets are taken from the original points, so they never accumulate.
            mControlPoints[i] = mOriginalControlPoints[i] + Vector3.up * offset;
        }
    }

	// Update is called once per frame
	void Update()
    {
        Oscillate();

        CurveMeshGenerator curveMeshGenerator = GetComponent<CurveMeshGenerator>();
        curveMeshGenerator.UpdateMesh(mControlPoints, 10);
        UpdateHead(curveMeshGenerator.EndCenter(), curveMeshGenerator.EndHeading());
	}

    void FixedUpdate()
    {
        Extend();
    }

    void LateUpdate()
    {
        UpdateColliders();
    }

    void UpdateColliders()
    {
        Vector3 start = mControlPoints[0];
        Vector3 end = mControlPoints[mControlPoints.Count - 1];

        float mag = (end - start).magnitude;

        boxCollider.center = new Vector3(mag / 2f, 0f, 0f);
        // Sized from the straight start-to-end distance; centering at half that length stretches
        // the box along +x from the origin.
        boxCollider.size = new Vector3(mag, 7f);
    }

    void OnAnimationFinished(AbstractGoTween tween)
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Stops tweens still running when the object is destroyed before the chain finishes.
        mTweenChain.destroy();

        Go.killAllTweensWithTarget(transform);
        Go.killAllTweensWithTarget(beamRenderer.material);
        Go.killAllTweensWithTarget(beamRenderer);
        Go.killAllTweensWithTarget(gameObject);
    }

    void UpdateHead(Vector3 center, Vector3 heading)
    {
        if (head == null)
        {
            return;
        }

        head.transform.localPosition = center;

        float angle = Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg;
        head.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }
}
