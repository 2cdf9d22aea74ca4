/*
 * Draws short-lived, flickering lightning bolts between two points. GenerateLightning takes pooled
 * line renderers and records each bolt with its start, end and lifetime. Every refresh interval,
 * each live bolt's jagged path is rebuilt with new random offsets and transparency. Bolts past
 * their lifetime go back to the pool. Timing uses unscaled time, so bolts expire even while time
 * scale is changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lightning : MonoBehaviour
{
	/// <summary>
	/// Bolts are held by value in mLines. CreateSegments only reads its copy, so nothing has to be
	/// written back.
	/// </summary>
	public struct LightningLine
    {
        public LineRenderer lineRenderer { get; set; }
        public Vector3 start { get; set; }
        public Vector3 end { get; set; }
        public float creationTime { get; set; }
        public float lifetime { get; set; }
    }

	public GameObject lightningPrefab;

    private List<LightningLine> mLines = new List<LightningLine>(1024);
	private List<GameObject> mBolts = new List<GameObject>(1024);
	private ObjectPool mLightningPool;
	private Transform mLightningContainer;
	private float mSegmentLength = 10.0f;
	private float mRefreshTimer = 0.05f;
	private float mRefreshInterval = 0.05f;
	private float mVariance = 3.0f;

    private void Start()
    {
		// In low-performance mode, bolts refresh every 0.25 seconds instead of 0.05, with 20-unit
		// segments and ±6 jitter.
		if (Game.instance.lowPerformance) {
            mRefreshInterval *= 5.0f;
            mSegmentLength *= 2;
            mVariance *= 2;
		}
		mLightningPool = GameObject.Find("LightningPool").GetComponent<ObjectPool>();
		mLightningContainer = GameObject.Find("LightningContainer").transform;
    }

    private void OnDestroy()
    {
        // Returns still-live bolts to the pool when this object goes away. Destroyed entries and
        // bolts without a pool are skipped.
        for (int i = 0; i < mBolts.Count; ++i) {
			if (mBolts[i] == null) {
				continue;
			}
			PoolableObject p = mBolts[i].GetComponent<PoolableObject>();
			if (p != null && p.pool != null) {
				p.ReturnToPool();
			}
        }
    }

    private void Update()
    {
		mRefreshTimer -= Time.deltaTime;
		if (mRefreshTimer < 0.0f) {
			mRefreshTimer = mRefreshInterval;
			RefreshLightning();
		}
		KillOldLightning();
    }

    private void KillOldLightning()
    {
        for (int i = 0; i < mLines.Count; ++i) {
            LightningLine line = mLines[i];
            // Expired bolts are returned first. RemoveAll then drops the same lines, since
            // Time.unscaledTime does not change within a frame.
            if (Time.unscaledTime > line.creationTime + line.lifetime) {
                line.lineRenderer.gameObject.GetComponent<PoolableObject>().ReturnToPool();
                mBolts.Remove(line.lineRenderer.gameObject);
            }
        }

        mLines.RemoveAll(line => Time.unscaledTime > line.creationTime + line.lifetime);
    }

    private void RefreshLightning()
    {
		for (int i = 0; i < mLines.Count; ++i) {
			CreateSegments(mLines[i]);
		}
    }

	/// <summary>
	/// Each bolt takes its own pooled renderer and is drawn right away, so it is visible before the
	/// next refresh.
	/// </summary>
	public void GenerateLightning(Vector3 start, Vector3 end, int numBolts, float lifetime)
	{
		for (int i = 0; i < numBolts; ++i) {
			GameObject boltGameObject = mLightningPool.SpawnFromPool(mLightningContainer);
			mBolts.Add(boltGameObject);
			LineRenderer lineRenderer = boltGameObject.GetComponent<LineRenderer>();
			LightningLine line = new LightningLine();
			line.lineRenderer = lineRenderer;
			line.start = start;
			line.end = end;
			line.creationTime = Time.unscaledTime;
			line.lifetime = lifetime;
            mLines.Add(line);
            CreateSegments(line);
		}
	}

    private void CreateSegments(LightningLine line)
    {
        Vector3 start = line.start;
        Vector3 end = line.end;
        LineRenderer lineRenderer = line.lineRenderer;
        float segmentLength = mSegmentLength;

        // Find out how many number of segments this piece of lightning will need
        float totalLength = Vector3.Distance(start, end);
        // The vertex count gets 20 spare slots because the loop below can write one point more
        // than numSegments before the end point. For a length of 35 and segments of 10, for
        // example, points are written at distances 0, 10, 20 and 30, then the end at index 4, for
        // 5 vertices.
        int numSegments = (int) (totalLength / segmentLength);
		
		// Initialise the line renderer points
		lineRenderer.SetVertexCount(numSegments + 20);
		
		// Create the lightning points
		int segment = 0;
		Vector3 step = (end - start).normalized;
		Vector3 pos = start;
		while(true) {

			Vector3 v = pos;

			// Don't vary the beginning point
			if (segment != 0) {
				v.x += Random.Range(-mVariance, mVariance);
                v.y += Random.Range(-mVariance, mVariance);
			}

			lineRenderer.SetPosition(segment, v);
			++segment;

			// The loop always writes at least the start point. A zero-length bolt still ends up
			// with two vertices, the start and the end.
			if ((segment * segmentLength) >= totalLength) {
				break;
			}

			pos = pos + (step * segmentLength);
		}

		// Finish the bolt exactly at the end point
		lineRenderer.SetPosition(segment, end);
		++segment;
		lineRenderer.SetVertexCount(segment);

		// Randomize the line transparency, so they don't look so uniform
		Color randomColor = new Color(1.0f, 1.0f, 1.0f, Random.Range(0.2f, 1.0f));
		lineRenderer.SetColors(randomColor, randomColor);
	}
}
