/*
 * Keeps two child balls placed symmetrically about the object's centre at an angle and distance,
 * with a box collider stretched and rotated along the line between them. The starting layout comes
 * either from the prefab, read in Awake, or from SetupInitialPositions. The two Start methods add
 * spinning and a sinusoidal change of the gap, which Update applies every frame using EnemyTime
 * and then re-places everything. LateUpdate redraws lightning between the balls on a fixed
 * real-time interval.
 */
using UnityEngine;

// Two balls ("Ball0", "Ball1") about the object's centre, the "EnergyBeam" collider between them, lightning along it
public class EnergyBalls : MonoBehaviour
{
	public enum EnergyBallInitialOrientation
	{
		Horizontal,
		RandomOrientation
	}

	const float kBeamWidth = 6.0f;
	const float kLightningInterval = 0.1f;
	const int kLightningBolts = 2;

	Transform mBall0;
	Transform mBall1;
	Transform mBeam;
	BoxCollider mBeamCollider;
	Lightning mLightning;

	/// <summary>
	/// Set by the first Place call, so Awake leaves the layout alone when SetupInitialPositions has
	/// already run.
	/// </summary>
	bool mPlaced;
	float mAngle;
	float mDistance;
	float mStartDistance;

	float mSpinSpeed;

	bool mExpandContract;
	float mExpandPeriod;
	float mExpandDelay;
	float mExpandAmount;
	float mExpandTimer;

	float mLightningTimer;

	void Awake()
	{
		FindParts();

		if (!mPlaced)
		{
			// not set up by the level: keep the balls where the prefab has them
			Vector3 gap = mBall1.localPosition - mBall0.localPosition;
			// Example: Ball1 minus Ball0 = (0, 10) gives angle 90 and distance 10.
			mAngle = Mathf.Atan2(gap.y, gap.x) * Mathf.Rad2Deg;
			mStartDistance = gap.magnitude;
			mDistance = mStartDistance;
			Place();
		}
	}

	void FindParts()
	{
		// Runs only once, so Awake and SetupInitialPositions can call this in either order. The
		// beam child needs a BoxCollider; a Lightning component is optional, and LateUpdate checks
		// for it.
		if (mBall0 != null)
		{
			return;
		}

		mBall0 = transform.FindChild("Ball0");
		mBall1 = transform.FindChild("Ball1");
		mBeam = transform.FindChild("EnergyBeam");
		mBeamCollider = mBeam.GetComponent<BoxCollider>();
		mLightning = GetComponent<Lightning>();
	}

	public void SetupInitialPositions(EnergyBallInitialOrientation orientation, float distance)
	{
		FindParts();

		// 180 degrees covers every line direction, since angle and angle + 180 give the same pair
		// with the balls swapped.
		mAngle = orientation == EnergyBallInitialOrientation.Horizontal ? 0.0f : Random.Range(0.0f, 180.0f);
		mStartDistance = distance;
		mDistance = distance;
		Place();
	}

	// after delay seconds the gap swings between start - amount and start + amount, once every period seconds
	public void StartExpandContractMovement(float period, float delay, float amount)
	{
		mExpandContract = true;
		mExpandPeriod = period;
		mExpandDelay = delay;
		mExpandAmount = amount;
		mExpandTimer = 0.0f;
	}

	public void StartSpinMovement(float degreesPerSecond)
	{
		mSpinSpeed = degreesPerSecond;
	}

	void Update()
	{
		float deltaTime = EnemyTime.deltaTime;

		// The spin speed stays 0, so there is no spin, until StartSpinMovement is called.
		mAngle += mSpinSpeed * deltaTime;

		if (mExpandContract)
		{
			mExpandTimer += deltaTime;
			if (mExpandTimer > mExpandDelay)
			{
				float phase = (mExpandTimer - mExpandDelay) / mExpandPeriod * Mathf.PI * 2.0f;
				// Example: start 10, amount 3, period 2, delay 1. At timer 1.5 the phase is pi/2
				// and the distance is 13; at 2.5 it is 7. Max stops the gap from going negative
				// when amount exceeds start.
				mDistance = Mathf.Max(0.0f, mStartDistance + Mathf.Sin(phase) * mExpandAmount);
			}
		}

		Place();
	}

	void LateUpdate()
	{
		if (mLightning == null)
		{
			return;
		}

		// Uses plain Time.deltaTime, so the lightning rate ignores the EnemyTime multiplier.
		mLightningTimer -= Time.deltaTime;
		if (mLightningTimer <= 0.0f)
		{
			mLightningTimer = kLightningInterval;
			mLightning.GenerateLightning(mBall0.position, mBall1.position, kLightningBolts, kLightningInterval);
		}
	}

	void Place()
	{
		mPlaced = true;

		float radians = mAngle * Mathf.Deg2Rad;
		// Each ball sits half the distance from the centre: angle 0 and distance 10 put Ball0 at
		// (-5, 0) and Ball1 at (5, 0).
		float x = Mathf.Cos(radians) * mDistance * 0.5f;
		float y = Mathf.Sin(radians) * mDistance * 0.5f;

		mBall0.localPosition = new Vector3(-x, -y, 0.0f);
		mBall1.localPosition = new Vector3(x, y, 0.0f);

		mBeam.localPosition = Vector3.zero;
		mBeam.localRotation = Quaternion.Euler(0.0f, 0.0f, mAngle);
		mBeamCollider.center = Vector3.zero;
		// The beam is rotated by the same angle, so its local x length equal to the gap spans ball
		// to ball.
		mBeamCollider.size = new Vector3(mDistance, kBeamWidth, kBeamWidth);
	}
}
