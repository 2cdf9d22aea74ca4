/*
 * When the tracked rigidbody is faster than minSpeedToBlur and the cooldown has run out, takes an
 * object from the pool each frame. It copies this sprite's image, position, rotation and world
 * scale onto that object and draws it one sorting step behind. The cooldown then restarts from
 * recreationDelay. Nothing spawns without a pool or in low-performance mode.
 */
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	public Rigidbody interestedRigidbody;
	public SpriteRenderer spriteRenderer;
	public ObjectPool motionBlurPool;
	public float minSpeedToBlur = 120;

	public float recreationDelay;
	public bool velocityAligned;
	
	/// <summary>
	/// A copy may spawn only while this is zero or below. It counts down only while positive.
	/// </summary>
	float mMotionBlurTimer = -1;

	void UpdateMotionBlur()
	{
		if (motionBlurPool == null)
		{
			return;
		}

		if (Game.instance.lowPerformance)
		{
			return;
		}

		// Without a rigidbody the speed is zero, so no copy ever spawns.
		Vector3 velocity = interestedRigidbody != null ? interestedRigidbody.velocity : Vector3.zero;

		if (velocity.magnitude > minSpeedToBlur && mMotionBlurTimer <= 0)
		{
			GameObject orb = motionBlurPool.SpawnFromPool(null);
			SpriteRenderer sprite = orb.GetComponent<SpriteRenderer>();
			sprite.sprite = spriteRenderer.sprite;
			sprite.transform.position = spriteRenderer.transform.position;
			sprite.transform.rotation = spriteRenderer.transform.rotation;
			sprite.transform.localScale = spriteRenderer.transform.lossyScale;
			sprite.sortingOrder = spriteRenderer.sortingOrder-1;
			
			if (velocityAligned)
			{
				// Heading of travel in degrees plus 90; for example, moving straight right (1,0)
				// gives 0 + 90 = 90.
				float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg + 90f;
				sprite.transform.rotation = Quaternion.Euler(0, 0, angle);
				// Places the copy 10 units behind the object along its direction of travel.
				sprite.transform.position += velocity.normalized * -10;
			}
			
			mMotionBlurTimer = recreationDelay;
		}

		if (mMotionBlurTimer > 0)
		{
			mMotionBlurTimer -= Time.deltaTime;
		}
	}

	void Update()
	{
		UpdateMotionBlur();
	}
}
