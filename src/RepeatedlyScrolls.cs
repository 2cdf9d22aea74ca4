/*
 * Moves a sprite horizontally at a random speed and direction across the parallax camera's view,
 * wrapping it to the opposite edge once it fully leaves. Start picks speed and direction, and
 * UpdateExtents caches the view's world edges, recomputing only when the orthographic size
 * changes. Update holds the sprite still until it has been visible once.
 */
using System;
using UnityEngine;

public class RepeatedlyScrolls : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
	public bool slow;

	public float direction
	{
		get;
		set;
	}
	public float speed
	{
		get;
		set;
	}

	Camera mCamera;
	Vector3 mWorldRight;
	Vector3 mWorldLeft;
	bool mFirstTimeVisible;
	/// <summary>
	/// An orthographic size is positive, so -1 forces the first UpdateExtents call to compute the
	/// edges.
	/// </summary>
	float mPrevOrthoSize = -1;

	void Start()
	{
		// Speed ranges from 3 to 7 units per second; with slow set it becomes 0.9 to 2.1.
		speed = UnityEngine.Random.Range(3.0f, 7.0f);
		// Integer Range(0, 2) returns 0 or 1, giving a 50/50 choice of left or right.
		direction = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;

		if (slow)
		{
			speed *= 0.3f;
		}

		mCamera = GameObject.Find("Parallax2Camera").GetComponent<Camera>();
		UpdateExtents();
	}

	void UpdateExtents()
	{
		if (Mathf.Approximately(mCamera.orthographicSize, mPrevOrthoSize))
		{
			return;
		}

		mPrevOrthoSize = mCamera.orthographicSize;
		mWorldRight = mCamera.ViewportToWorldPoint(new Vector3(1, 0, 0));
		mWorldLeft = mCamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
	}
	
	void Update()
	{
		UpdateExtents();

		if ( ! mFirstTimeVisible)
		{
			// Latches to true the first time any camera renders the sprite, and never resets.
			mFirstTimeVisible = spriteRenderer.isVisible;
		}

		if ( ! mFirstTimeVisible)
		{
			return;
		}

		// Half the sprite's local width plus 0.05, so the sprite wraps only when fully off-screen
		// and re-enters from just beyond the opposite edge.
		float offset = spriteRenderer.sprite.bounds.extents.x + 0.05f;

		transform.position += Vector3.right * direction * speed * Time.deltaTime;

		bool shouldReset = false;

		if (direction < 0)
		{
			if (transform.position.x + offset < mWorldLeft.x)
			{
				shouldReset = true;
			}
		}

		if (direction > 0)
		{
			if (transform.position.x - offset > mWorldRight.x)
			{
				shouldReset = true;
			}
		}

		if (shouldReset)
		{
			if (direction < 0)
			{
				transform.position = new Vector3(mWorldRight.x + offset, transform.position.y, transform.position.z);
			}
			else
			{
				transform.position = new Vector3(mWorldLeft.x - offset, transform.position.y, transform.position.z);
			}
		}
	}
}
