/*
 * Drives an enemy that hovers at a randomly drifting offset from the object named "Avatar" and
 * fires beams on a countdown. Each physics step updates the prep effect and warning color first.
 * Then, unless a beam is alive, it moves toward the hover point, turns to face away from the
 * avatar, and ticks the fire timer. FireBeam parents a Beam to this object, and Firing and Leaving
 * both check for it, so a live beam freezes movement and delays leaving. After three shots with no
 * beam left, the enemy flies off and destroys itself.
 */
using UnityEngine;
using PathologicalGames;

public class Chaser : MonoBehaviour {

    static int        mOrderInLayer = 2;
    public float      chaseSpeed;
    public Beam       beamPrefab;
    public ParticleSystem firePrepSystem;
    public SpriteRenderer mainSprite;
    public SpriteRenderer centerSprite;

    Vector3   mTargetDirection;
    float     mTargetHover;
    float     mHoverTimeOffset;
    float     mHoverRate;
    float     mPrevSpeed;
    Avatar    mAvatar;
    float     mHoverRecalculationTimer = 3.0f;
    float     mFireTimer = 1.5f;
    int       mShotCount = 0;
    int       mShotsBeforeExit = 3;
    Vector3   mExitPosition = new Vector3();
    float     mExitTime = 0.0f;
    bool      mStartedFirePrep = false;
    bool      mAlerting;

    void Start() {
        mAvatar = GameObject.Find("Avatar").GetComponent<Avatar>();
        mTargetDirection = Vector3.up;
        mFireTimer = Random.Range(1.5f, 4.0f);

        SetSortingOrder();
        CalculateHoverParameters();
    }

    /// <summary>
    /// The static counter is shared by all instances, so successive enemies get sorting orders 2,
    /// 4, 6, 8, 10, then 0, 2 and so on; the center sprite always sits one above its main sprite.
    /// </summary>
    void SetSortingOrder() {
        mainSprite.sortingOrder = mOrderInLayer;
        centerSprite.sortingOrder = mOrderInLayer + 1;
        mOrderInLayer += 2;
        if (mOrderInLayer > 10)
            mOrderInLayer = 0;
    }

    void CalculateHoverParameters() {
        mTargetHover = Random.Range(55.0f, 80.0f);
        mTargetDirection = Quaternion.Euler(0.0f, 0.0f, Random.Range(-60.0f, 60.0f)) * mTargetDirection;
        mHoverTimeOffset = Random.Range(0.0f, 5.0f);
        mHoverRate = Random.Range(1.0f, 6.0f);
    }

    bool VisibleEnough() {
        Vector3 viewport = Camera.main.WorldToViewportPoint(transform.position);

        return viewport.y < 0.85f && viewport.y > 0.1f;
    }

    void FixedUpdate() {
        // Prep latches on: it starts once the enemy is between 10% and 85% of the screen height
        // with no beam out, and it stays on until FireBeam clears it.
        bool earlyPrep = mStartedFirePrep || (VisibleEnough() && !Firing());
        mStartedFirePrep = earlyPrep || mStartedFirePrep;
        firePrepSystem.gameObject.SetActive(mStartedFirePrep);

        Color centerColor = Color.white;
        if (mFireTimer < 0.75f || Firing()) {
            centerColor = Color.red;
        }

        if (mFireTimer < 0.75 && !Firing() && !mAlerting) {
            SoundManager.instance.PlayEffect("Laser2");
            mAlerting = true;
        }

        transform.FindChild("chase_a_center").GetComponent<SpriteRenderer>().color = centerColor;

        if (Firing()) // No more position shifting when firing, they want to distract you!
            return;

        mHoverRecalculationTimer -= EnemyTime.fixedDeltaTime;
        if (mHoverRecalculationTimer <= 0.0f) {
            mHoverRecalculationTimer = Random.Range(2.0f, 4.0f);
            CalculateHoverParameters();
        }

        // hoverBias swings between 0 and 50, so the hover distance ranges from 55 to 130; a target
        // of 60 at the sine's peak gives 110.
        float hoverBias = (Mathf.Sin((Time.time + mHoverTimeOffset) * mHoverRate) + 1.0f) / 2.0f * 50.0f;
        float hover = mTargetHover + hoverBias;
        Vector3 targetPosition = mAvatar.transform.position + mTargetDirection * hover;
        Vector3 delta = targetPosition - transform.position;
        float length = delta.magnitude;
        Vector3 targetMove =  delta.normalized;

        // Speed is half the distance times chaseSpeed, clamped to between 1× and 3× chaseSpeed.
        // With chaseSpeed 10, a distance of 1 gives 5, raised to 10; 4 gives 20; 10 gives 50,
        // capped at 30.
        float speed = chaseSpeed * Mathf.Pow(length / 2.0f, 1.0f);
        float boostMultiplier = 3.0f;
        if (speed < chaseSpeed)
            speed = chaseSpeed;
        if (speed > chaseSpeed * boostMultiplier) {
            speed = chaseSpeed * boostMultiplier;
        }

        if (!Leaving()) {
            transform.position += targetMove * speed * EnemyTime.fixedDeltaTime;
        }
        else {
            // A zero exit position means none has been chosen yet. The first leaving step picks a
            // point 300 units from the avatar with y zeroed, so the exit is horizontal.
            if (Mathf.Approximately(mExitPosition.magnitude, 0.0f)) {
                Vector3 awayFromAvatar = transform.position - mAvatar.transform.position;
                awayFromAvatar.y = 0.0f;
                awayFromAvatar.Normalize();
                mExitPosition = transform.position + awayFromAvatar * 300.0f;
            }

            Vector3 travel = mExitPosition - transform.position;
            float distance = travel.magnitude;
            travel.Normalize();

            transform.position += travel * distance * Time.deltaTime * 2.0f;
            mExitTime += Time.fixedDeltaTime;

            // Destroy is deferred to the end of the frame, so disabling the component stops
            // further steps in the meantime.
            if (mExitTime > 1.0f) {
                Destroy(gameObject);
                enabled = false;
                DailyMissionRegistry.instance.RegisterProgress("Pacifist");
            }
        }

        // Angle
        Vector2 enemySpot = new Vector2(transform.position.x, transform.position.y);
        Vector2 avatarSpot = new Vector2(mAvatar.transform.position.x, mAvatar.transform.position.y);
        // The angle points from the avatar to this enemy; subtracting 90 degrees turns the local
        // up axis along it.
        float angle = Mathf.Atan2(enemySpot.y - avatarSpot.y, enemySpot.x - avatarSpot.x) * Mathf.Rad2Deg - 90.0f;

        Quaternion fromQuaternion = transform.rotation;
        Quaternion toQuaternion = Quaternion.Euler(0.0f, 0.0f, angle);
        transform.rotation = Quaternion.RotateTowards(fromQuaternion, toQuaternion, 13.0f * Time.fixedDeltaTime * EnemyTime.multiplier);

        // The countdown runs only while prep is on and the enemy is neither leaving nor firing.
        // After the first 1.5 to 4 second wait, later shots come 1 to 3 seconds apart.
        if (earlyPrep && !Leaving() && !Firing()) {
            mFireTimer -= EnemyTime.fixedDeltaTime;
            if (mFireTimer <= 0.0f) {
                mFireTimer = Random.Range(1.0f, 3.0f);
                FireBeam();
            }
        }
    }

    void FireBeam() {
        mStartedFirePrep = false;
        mAlerting = false;

        Beam beam = Instantiate(beamPrefab);
        beam.name = "Beam";
        beam.transform.position = transform.position;
        beam.transform.parent = this.transform;
        beam.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);

        mShotCount++;

        SoundManager.instance.PlayEffect("Laser1");
    }

    bool Firing() {
        return GetComponentInChildren<Beam>() != null;
    }

    bool Leaving() {
        return mShotCount >= mShotsBeforeExit && !Firing();
    }

    /// <summary>
    /// Only colliders whose names start with "Rocket" count. A kill while the avatar is higher also
    /// advances both "DestroyAbove" missions, and the score gained is 100 times the multiplier, for
    /// example 300 at ×3.
    /// </summary>
    void OnCollisionEnter(Collision collision) {
        if (collision.collider.name.StartsWith("Rocket")) {
            DailyMissionRegistry.instance.RegisterProgress("DestroyChasers");
            if (mAvatar.transform.position.y > transform.position.y) {
                DailyMissionRegistry.instance.RegisterProgress("DestroyAbove");
                DailyMissionRegistry.instance.RegisterProgress("DestroyAboveSingle");
            }

            Destroy(this.gameObject);
            int points = 100 * GameData.instance.scoreMultiplier;
            GameData.instance.score += points;
            GameplayUI.instance.CreatePointPopupAtWorldPosition(points, transform.position);
            Rocket.PlayRocketLauncherExplosion(collision.collider.gameObject, Rocket.RocketExplosionReason.EnemyDestroyed);
        }
    }
}
