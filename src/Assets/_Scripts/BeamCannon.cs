/*
 * An enemy that follows the avatar's height with a sine bob. It repeats a cycle: 2 s lock, 0.15 s
 * countdown, fire animation, then a Beam spawned as its own child. After two shots, and once no
 * beam remains, it flies 200 units sideways away from the avatar and destroys itself, which counts
 * as Pacifist. A rocket hit destroys it and adds score.
 */
using UnityEngine;

public class BeamCannon : MonoBehaviour {

    const float kLockTime = 2f;
    const float kFireTime = 0.15f;

    /// <summary>
    /// The lock timer runs first; the fire timer starts counting only after the lock timer reaches
    /// zero.
    /// </summary>
    float mLockTimer = kLockTime;
    float mFireTimer = kFireTime;

    float mMovementFrequency = 1f;
    public float movementFrequency
    {
        get { return mMovementFrequency; }
        set { mMovementFrequency = value; }
    }

    float mMovementAmplitude = 30f;
    public float movementAmplitude
    {
        get { return mMovementAmplitude; }
        set { mMovementAmplitude = value; }
    }

    /// <summary>
    /// Sign of the sine bob, so cannons can bob in opposite phase.
    /// </summary>
    float mDirection = 1f;
    public float direction
    {
        get { return mDirection; }
        set { mDirection = value; }
    }

    int mShotsBeforeExit = 2;

    public Beam beamPrefab;
    public GameObject variant1Container;
    public GameObject variant2Container;

    /// <summary>
    /// True from FireBeam until the beam spawns, so Firing() stays true while the fire animation
    /// plays.
    /// </summary>
    bool mPreppingFire = false;
    Avatar mAvatar;

    /// <summary>
    /// The base point that moves toward the target; the shown position is this point plus the sine
    /// offset.
    /// </summary>
    Vector3 mStartPosition;
    bool mStartPositionSet = false;

    float mMovementTimer;
    public float movementTimer
    {
        get { return mMovementTimer; }
        set { mMovementTimer = value; }
    }

    Animator mAnimator;
    int mShotCount;

    /// <summary>
    /// The cannon leaves only after its last beam has gone, never mid-shot.
    /// </summary>
    private bool Leaving()
    {
        return mShotCount >= mShotsBeforeExit && !Firing();
    }

    Vector3 mExitPosition = Vector3.zero;
    float mExitTime;

    /// <summary>
    /// Height above the avatar to hold; Start picks 40–140 only if it is still near zero, so a
    /// value set before Start is kept.
    /// </summary>
    float mTarget;
    public float target
    {
        get { return mTarget; }
        set { mTarget = value; }
    }

    void FixedUpdate()
    {
        if (!Firing() && !Leaving())
        {
            if (mLockTimer > 0)
            {
                mLockTimer -= EnemyTime.fixedDeltaTime;
            }
            else if (mFireTimer > 0)
            {
                mFireTimer -= EnemyTime.fixedDeltaTime;
                if (mFireTimer <= 0f)
                {
                    FireBeam();
                }
            }
        }

        if (!Firing() && mLockTimer > 0)
        {
            mAnimator.Play("wall_walker_idle");
        }

        float speedMultiplier = 0.05f;
        // Tracking slows from 5% to 1% of the gap per step while firing or while the lock timer is
        // below zero.
        if (Firing() || mLockTimer < 0)
        {
            speedMultiplier = 0.01f;
        }

        if (!mStartPositionSet)
        {
            mStartPosition = transform.position;
            mStartPositionSet = true;
        }

        if (!Leaving())
        {
            Vector3 targetPosition = mAvatar.transform.position + Vector3.up * mTarget;

            Vector3 toTarget = targetPosition - mStartPosition;
            float toTargetMag = toTarget.magnitude;
            toTarget.Normalize();

            // Only Y moves: if the target is 100 units above, the base rises 5 units this step at
            // 0.05.
            mStartPosition.y += toTarget.y * toTargetMag * speedMultiplier;

            mMovementTimer += EnemyTime.fixedDeltaTime;

            transform.position = mStartPosition + Vector3.up * Mathf.Sin(mMovementTimer * movementFrequency) * movementAmplitude * mDirection;
        }
        else
        {
            // A zero exit position means none has been chosen yet; it is picked once, 200 units
            // sideways away from the avatar.
            if (Mathf.Approximately(mExitPosition.magnitude, 0f))
            {
                Vector3 dir = transform.position - mAvatar.transform.position;
                dir.y = 0;
                dir.Normalize();
                mExitPosition = transform.position + dir * 200f;
            }

            Vector3 exitDir = mExitPosition - transform.position;
            float exitDirMag = exitDir.magnitude;
            exitDir.Normalize();
            // Each frame covers 1.5 × deltaTime of the remaining distance, so the cannon slows as
            // it nears the exit point. This uses Time.deltaTime, not EnemyTime.
            transform.position = transform.position + exitDir * exitDirMag * Time.deltaTime * 1.5f;

            mExitTime += Time.deltaTime;
            if (mExitTime > 1f)
            {
                // Reaching here means the cannon left without being shot down.
                Destroy(gameObject);
                enabled = false;

                DailyMissionRegistry.instance.RegisterProgress("Pacifist");
            }
        }
    }

    void FireBeam()
    {
        // Both timers reset here, so the next cycle starts only after the beam is gone.
        mLockTimer = kLockTime;
        mFireTimer = kFireTime;
        mAnimator.Play("wall_walker_fire");

        mPreppingFire = true;

        mShotCount++;

        SoundManager.instance.PlayEffect("Laser2", false);
    }

    void OnChildAnimationFinished(string str)
    {
        SoundManager.instance.PlayEffect("Laser1", false);
        Beam beam = GameObject.Instantiate(beamPrefab);
        beam.name = "Beam";
        // The beam faces the same way as the cannon, based on the sign of its X scale.
        beam.transform.localScale = new Vector3(Mathf.Sign(transform.localScale.x), 1f, 1f);

        float heightOffset = 10f;
        // Variant 2 fires 9 units below centre instead of 10 above.
        if (variant2Container.activeSelf)
        {
            heightOffset = -9f;
        }

        beam.transform.position = transform.position + Vector3.right * 10f * Mathf.Sign(transform.localScale.x) + Vector3.up * heightOffset;
        // Parenting the beam lets Firing() find it, and its name "Beam" is what
        // Avatar.OnCollisionEnter checks for.
        beam.transform.parent = transform;

        mPreppingFire = false;
    }

    bool Firing()
    {
        return GetComponentInChildren<Beam>() != null || mPreppingFire;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Matched by name prefix, so any collider named starting with "Rocket" counts.
        if (collision.collider.name.StartsWith("Rocket"))
        {
            DailyMissionRegistry.instance.RegisterProgress("DestroyWallClimbers");

            if (mAvatar.transform.position.y > transform.position.y)
            {
                DailyMissionRegistry.instance.RegisterProgress("DestroyAbove");
                DailyMissionRegistry.instance.RegisterProgress("DestroyAboveSingle");
            }

            Destroy(gameObject);
            // Example: a multiplier of 3 gives 300 points.
            int scoreEarned = 100 * GameData.instance.scoreMultiplier;
            GameData.instance.score += scoreEarned;
            GameplayUI.instance.CreatePointPopupAtWorldPosition(scoreEarned, transform.position);
            Rocket.PlayRocketLauncherExplosion(collision.collider.gameObject, Rocket.RocketExplosionReason.EnemyDestroyed);
        }
    }

	void Start()
    {
        mAvatar = GameObject.Find("Avatar").GetComponent<Avatar>();
        mAnimator = GetComponentInChildren<Animator>();

        if (Mathf.Abs(mTarget) < 0.2f)
        {
            mTarget = Random.Range(40f, 140f);
        }
    }

    /// <summary>
    /// A variant of 1 shows variant 1; any other value shows variant 2, which also lowers the beam.
    /// </summary>
    public void SetVariant(int variant)
    {
        if (variant == 1)
        {
            variant1Container.SetActive(true);
            variant2Container.SetActive(false);
        }
        else
        {
            variant2Container.SetActive(true);
            variant1Container.SetActive(false);
        }
    }
}
