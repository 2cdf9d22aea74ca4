/*
 * Moves value from a start value to an end value, then bounces it between the end value and the
 * bounce-entry value. Update advances value at initialSpeed until the first time it hits the end,
 * and at bounceSpeed after that. Each hit of the end counts as one bounce. Motion stops once
 * numBounces is reached, and a negative numBounces never stops it.
 */
using UnityEngine;

public class NumberBounceInterpolator
{
	float mStartValue;
	float mEndValue;
	float mBounceEntryValue;
	float mInitialSpeed;
	float mBounceSpeed;
	int mNumBounces;
	float mDirection;
	float mInitialDirection;
	bool mPassedBounceEntryValue;
	int mBounceCount;

	public NumberBounceInterpolator(float startValue, float endValue, float bounceEntryValue, float initialSpeed, float bounceSpeed, int numBounces)
	{
		mStartValue = startValue;
		mEndValue = endValue;
		mBounceEntryValue = bounceEntryValue;
		mBounceSpeed = bounceSpeed;
		mInitialSpeed = initialSpeed;
		mNumBounces = numBounces;

		Reset();
	}

	public float value {get; set;}

	public float initialSpeed
	{
		get { return mInitialSpeed; }
		set { mInitialSpeed = value; }
	}
	public float bounceSpeed
	{
		get { return mBounceSpeed; }
		set { mBounceSpeed = value; }
	}

	public void Reset()
	{
		// The direction is +1 or -1 toward the end; Mathf.Sign of zero is 1, so equal start and
		// end values count as moving upward.
		mDirection = Mathf.Sign(mEndValue - mStartValue);
		mInitialDirection = mDirection;
		value = mStartValue;
		mPassedBounceEntryValue = false;
		mBounceCount = 0;
	}

	public void Update(float deltaTime)
	{
		// Example: with numBounces 2, value freezes at the end value after its second arrival
		// there.
		if (mBounceCount >= mNumBounces && mNumBounces > -1)
		{
			return;
		}

		float speed = mBounceCount > 0 ? mBounceSpeed : mInitialSpeed;
		value += deltaTime * mDirection * speed;

		if (mInitialDirection > 0)
		{
			if (value > mEndValue)
			{
				value = mEndValue;
				mDirection *= -1;
				mBounceCount++;
			}

			// The entry value turns the value around only after it has been crossed once. Without
			// this, a start on the far side of it would be clamped at once.
			if (value < mBounceEntryValue && mPassedBounceEntryValue)
			{
				value = mBounceEntryValue;
				mDirection *= -1;
			}

			if (value >= mBounceEntryValue)
			{
				mPassedBounceEntryValue = true;
			}
		}
		else
		{
			if (value < mEndValue)
			{
				value = mEndValue;
				mDirection *= -1;
				mBounceCount++;
			}

			if (value > mBounceEntryValue && mPassedBounceEntryValue)
			{
				value = mBounceEntryValue;
				mDirection *= -1;
			}
			
			if (value <= mBounceEntryValue)
			{
				mPassedBounceEntryValue = true;
			}
		}
	}
}
