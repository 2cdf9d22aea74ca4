/*
 * Animates a sandworm whose body is a curve through eight control points, rebuilt into a mesh by
 * CurveMeshGenerator with the head placed at the curve's end. Each frame, Update wiggles the
 * points sideways, grows the speed, and on every second frame rebuilds the mesh and head.
 * FixedUpdate moves the root upward, toward the avatar's height, and keeps it from rising above
 * the bottom of the screen. LateUpdate eats the avatar on contact and lays capsule colliders along
 * the segments. Rockets that hit the worm stun it by making its speed negative. Charge starts a
 * fast rush up the screen and back down, and the worm cannot be stunned during it. Background
 * worms only animate and are never chased or hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sandworm : MonoBehaviour 
{
    public Transform head;
    public GameObject bodyPiecePrefab;
	public bool background;
	public LevelDirector levelDirector;
    public Material standardMaterial;
    public Material alternateMaterial;
    public GameObject capsuleColliderTemplate;
        
    /// <summary>
    /// Found by name in Start; the chase, eat and movement logic all read its position.
    /// </summary>
    GameObject 			mAvatar           = null;
    bool                mChargingIn       = false;
    bool                mChargingOut      = false;
    float               mOriginalX;
    float               mOscillationTimer = 0;
    /// <summary>
    /// Positions of the curve in the worm's local space; index 0 stays at the root and the last
    /// index is the tail end that chases the avatar.
    /// </summary>
    List<Vector3>		mControlPoints    = new List<Vector3>();
    /// <summary>
    /// Holds one sine frequency per control point, so that each point sways at its own rate.
    /// </summary>
    List<float>         mOscillationRate  = new List<float>();
    /// <summary>
    /// Negative speed means stunned; it climbs back at mAcceleration per second.
    /// </summary>
    float               mSpeed            = 10.0f;
    float               mAcceleration     = 1.0f;
    
    float               kSegmentLength    = 30.0f;
    int                 kNumSegments      = 8;
    
    List<CapsuleCollider> mColliders = new List<CapsuleCollider>();

    /// <summary>
    /// Shared counter that hands out starting phases, so worms rebuild their meshes on different
    /// frames.
    /// </summary>
    static int          mFrameUpdateMaster = 0;
    int                 mFrameUpdate       = 0;
    int                 mFramesBetweenUpdate = 2;
    
    static int          mMaxBackgroundWorms = 4;
    
    /// <summary>
    /// Counts the background worms that stayed active, up to mMaxBackgroundWorms.
    /// </summary>
    static int          mBackgroundWorms = 0;
    
    Rigidbody           mRigidbody;
    /// <summary>
    /// True only on frames when the mesh was rebuilt, and UpdateColliders reads it to skip the
    /// frames in between.
    /// </summary>
    bool                mUpdatedThisFrame = false;
    
    /// <summary>
    /// Sets the speed to 10 and stops Update from accelerating it; FixedUpdate multiplies it by 20
    /// while charging in.
    /// </summary>
    public void Charge()
    {
        SoundManager.instance.PlayEffect("SandwormCharge", false);
        mChargingIn = true;
        mSpeed = 10.0f;
        GetComponent<MeshRenderer>().material = alternateMaterial;
        head.GetComponent<Animator>().Play("sandwormheadalt");
    }
    
    public bool Charging()
    {
        return mChargingIn || mChargingOut;
    }
    
    /// <summary>
    /// True while a rocket hit's negative speed is still recovering; a stunned worm cannot chase.
    /// </summary>
    bool stunned
    {
        get 
        {
            return mSpeed < 0;
        }
    }
    
    void Awake()
    {
        mBackgroundWorms = 0;
    }
    
    void Start() 
    {
        mRigidbody = GetComponent<Rigidbody>();
        
        // With mFramesBetweenUpdate at 2 the master cycles 0, 1, 0, …, so alternate worms get
        // phases 0 and 1. A worm at phase 1 rebuilds on its first frame and a worm at 0 rebuilds
        // on its second, so the two never rebuild on the same frame.
        mFrameUpdate = mFrameUpdateMaster;
        mFrameUpdateMaster = (mFrameUpdateMaster + 1) % mFramesBetweenUpdate;
        
        GetComponent<CurveMeshGenerator>().texCoordOffset = 0.15f;
        
        mOriginalX = transform.position.x;
        
        if (background)
        {
            // Random.Range over ints excludes 100, so values 26 to 99 deactivate the worm and
            // about 26% survive. The worm is also dropped when there is no high score yet, on low
            // performance, or when four background worms are already active.
            if (GameData.instance.highScore == 0 || 
				Random.Range(0, 100) > 25 ||
                Game.instance.lowPerformance ||
                mBackgroundWorms >= mMaxBackgroundWorms)
            {
                gameObject.SetActive(false);
            }
            else
            {
                mBackgroundWorms++;
            }
        }
        
        mAvatar = GameObject.Find("Avatar");
        
        // Background worms use 33-unit segments. The root moves down 3 × 8 = 24 units, so the
        // longer body does not reach further up.
        float segmentLength = kSegmentLength;
        if (background)
        {
            float extraSegmentLength = 3;
            segmentLength += extraSegmentLength;
            
            transform.position += Vector3.down * extraSegmentLength * kNumSegments;
        }
        
        for (int i = 0; i < kNumSegments; i++)
        {
            Vector3 segmentPoint = Vector3.up * i * segmentLength;
            
            // Points 0 and 5 keep their exact heights; the others get ±5 units of jitter so that
            // worms differ.
            if (i != 0 && i != 5)
                segmentPoint.y += Random.Range(-5.0f, 5.0f);   
            
            mControlPoints.Add(segmentPoint);
            
            mOscillationRate.Add(Random.Range(0.5f, 3.0f));
        }  
        
        // A random start phase stops worms that spawn together from swaying in step.
        mOscillationTimer = Random.Range(0.0f, 1000.0f);
        
        transform.GetChild(0).GetComponent<Animator>().speed = Random.Range(0.5f, 1.5f);
    }
	
	
	// Update is called once per frame
	void Update () 
    {
        // While the worm is off screen and idle, it drifts back to its spawn x, so a later chase
        // starts from its own lane.
        if (!background && !Visible() && !Charging() && !levelDirector.snakesCharging)
        {
            Vector3 p = transform.position;
            p.x = mOriginalX;
            transform.position = p;
        }
        
		Oscillate();
		
        mFrameUpdate++;

        mUpdatedThisFrame = false;
        // The mesh, head and colliders update only on this worm's phase frame, halving their cost.
        // The points still sway every frame, so the motion stays smooth between rebuilds.
        if (mFrameUpdate >= mFramesBetweenUpdate)
        {
            CurveMeshGenerator generator = GetComponent<CurveMeshGenerator>();

			int numPieces = 8;
			
			if (background)
			{
				numPieces = 5;	
			}
			
            generator.UpdateMesh(mControlPoints, numPieces);
                
            UpdateHead(generator.EndCenter(), generator.EndHeading());

            mFrameUpdate = 0;
            mUpdatedThisFrame = true;
        }
        
        if (!Charging())
        {
            // Speed grows only outside a charge, so a charge keeps its fixed base of 10.
            mSpeed += EnemyTime.deltaTime * mAcceleration;
        }
        
        // Once the speed is positive again after a stun, the extra acceleration of 10 drains by 1
        // per second back to 1. Example: from −30 at 10 per second the speed reaches 0 in 3 s.
        if (mSpeed > 0)
        {
            mAcceleration -= EnemyTime.deltaTime;
            mAcceleration = Mathf.Max(mAcceleration, 1.0f);
        }
	}
    
    public void OnCollisionEnter(Collision collision) 
    {
        if (background)
        {
            // no reaction for background sandworms
            return;
        }
            
        // react if we are hit by a rocket
        if (collision.collider.name.StartsWith("Rocket"))
        {
            // A charging worm ignores the hit and only shows the small invulnerable blast.
            if (!Charging())
            {
				if (Chasing())
				{
					DailyMissionRegistry.instance.RegisterProgress("CloseCall", 1);
				}
				
                // The stun pushes the worm down at −30, which FixedUpdate doubles. At an
                // acceleration of 10 the speed is back to 0 after about 3 s.
                mSpeed       = -30.0f;
                mAcceleration = 10.0f;

				DailyMissionRegistry.instance.RegisterProgress("ShootWorms", 1);
				
                if (Visible())
                    SoundManager.instance.PlayEffect("SandwormHit", false);

                // Rocket climbs from the hit collider to its parent, so the collider must be a
                // child of the rocket object.
                Rocket.PlayRocketLauncherExplosion(collision.collider.gameObject, Rocket.RocketExplosionReason.SandwormHit);
            }
            else
            {
                Rocket.PlayRocketLauncherExplosion(collision.collider.gameObject, Rocket.RocketExplosionReason.InvulnerableSandwormHit);
            }
        }
    }
    
    void FixedUpdate()
    {
        if (background)
        {
            // no interactions with the avatar for background snakes
            return;
        }
        
		// At a rendering decrease level above 1 the worm stops moving and stops checking the
		// screen limits.
		if (GameplayUI.instance.renderingDecreaseLevel > 1)
		{
			return;
		}
		
        if (!Chasing())
        { 
            // The worm rises only while its head is less than 50 units above the avatar, or while
            // it charges.
            if (head.transform.position.y < 
                mAvatar.transform.position.y + 50.0f ||
                Charging())
            {
                // Example with speed 10: charging in moves up at 200 per second and charging out
                // moves down at 300 per second. A stun speed of −30 moves down at 60 per second.
                float speed = mSpeed;
            
                if (mSpeed < 0)
                {
                    speed *= 2.0f;   
                }
            
                float chargeMultiplier = 20.0f;
            
                if (mChargingIn)
                {
                    speed *= chargeMultiplier;    
                }
                
                if (mChargingOut)
                {
                    speed *= -chargeMultiplier * 1.5f;
                }
                
                mRigidbody.position += Vector3.up * speed * 
                    EnemyTime.fixedDeltaTime;
            }
        }
        
        Vector3 viewportPosition =  Camera.main.WorldToViewportPoint(mRigidbody.position);
     
        // The root may rise no higher than 5% of the viewport below the bottom edge. Hitting that
        // limit during a charge-in turns it into a charge-out.
        float overhang = -0.05f;      
		
		if (!background && viewportPosition.y > overhang)
		{
			// limit the snake from moving too high up, to prevent the body from
			//  getting very long if the head is floating off to the top.
			//  This has only really been an issue with the charging in.
			Vector3 newWorldPosition = 
				Camera.main.ViewportToWorldPoint(new Vector3(viewportPosition.x, overhang, viewportPosition.z));
			
			mRigidbody.position = newWorldPosition;
			
			if (mChargingIn)
			{
				mChargingIn = false;
				mChargingOut = true;
			}
		}
        
        if (mChargingIn)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(head.transform.position);   
        
            // The charge turns back once the head passes 80% of the screen height, since
            // Screen.height/1.25 is 0.8 of it.
            if (screenPos.y > Screen.height/1.25f)
            {
                mChargingIn = false;
                mChargingOut = true;
            }
        }
        else if (mChargingOut)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(head.transform.position);      
        
            // The charge ends when the head is 30 px below the screen, and the normal material and
            // head animation return.
            if (screenPos.y < -30.0f)
            {
                mChargingOut = false;
                GetComponent<MeshRenderer>().material = standardMaterial;
                head.GetComponent<Animator>().Play("sandwormhead");
            }
        }
    }
    
    /// <summary>
    /// Counts the head as visible until it drops more than 30 px below the bottom of the screen;
    /// being too high or off to the side does not count.
    /// </summary>
    public bool Visible()
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(head.transform.position);   
        
        if (screenPos.y < -30)
            return false;
            
        return true;
    }
    
	void Oscillate()
	{
        float oscillationRate = 2.0f;
        float horizMovement = 15.0f;     
	    
        float stunMultiplier = 1.0f;
        
        // Just after a hit, while the speed is below −10 (about the first 2 s), the sway runs five
        // times as fast.
        if (mSpeed < -10.0f)
        {
            stunMultiplier = 5.0f;   
        }
        
		mOscillationTimer += EnemyTime.deltaTime * oscillationRate * stunMultiplier;
		
        // Only the interior points sway; point 0 stays fixed at the root, and the tail is handled
        // below.
        for (int i = 1; i < mControlPoints.Count - 1; i++)
        {
            mControlPoints[i] = new Vector3(
				Mathf.Sin(mOscillationTimer * mOscillationRate[i]) * horizMovement, 
                mControlPoints[i].y);
        }
        
        if (Chasing())
        {
            int tailIndex = mControlPoints.Count - 1;
            
            // The avatar is converted into the worm's local space, because the control points are
            // stored relative to the root.
            Vector3 avatarPosition = mAvatar.transform.position - transform.position;
            Vector3 avatarDirection = avatarPosition - mControlPoints[tailIndex];
            Vector3 chaseDirection = avatarDirection.normalized;

            float chaseStep = 200.0f * EnemyTime.deltaTime;
            
            // The tail moves up to 200 units per second toward the avatar and lands exactly on it
            // when the gap is smaller than one step.
            if (chaseStep > avatarDirection.magnitude)
                mControlPoints[tailIndex] = avatarPosition;
            else 
                mControlPoints[tailIndex] += chaseDirection * chaseStep;
        }
        else
        {
            int tailIndex = mControlPoints.Count - 1;

            // When not chasing, the tail sways like the interior points and snaps straight back
            // from any chase position.
            mControlPoints[tailIndex] = new Vector3(
                Mathf.Sin(mOscillationTimer * mOscillationRate[tailIndex]) * horizMovement,
                mControlPoints[tailIndex].y);
        }
	}
    
    bool CanChase()
    {
        return !stunned && !background;
    }
    
    /// <summary>
    /// Chasing needs the head to be above 50 units below the avatar and within 100 units sideways,
    /// or 40 units during a charge.
    /// </summary>
    bool CloseEnoughToChase()
    {
        float maxDistance = 100;
        
        if (mChargingIn || mChargingOut)
        {
            maxDistance = 40;   
        }
        
        return (head.transform.position.y >
                mAvatar.transform.position.y - 50.0f &&
                Mathf.Abs(head.transform.position.x -
                          mAvatar.transform.position.x) < maxDistance);
    }
    
    bool Chasing()
    {
        return CanChase() && CloseEnoughToChase();
    }
    
    void LateUpdate()
    {
        if (background)
        {
            return;
        }
        
        float distance = (head.transform.position - mAvatar.transform.position).magnitude;
        
        Avatar avatarComp = mAvatar.GetComponent<Avatar>();
        
        // The eaten flag makes the kill happen once, even though the head stays within 10 units
        // over several frames.
        if (distance < 10.0f && !avatarComp.eaten)
        {
            mAvatar.GetComponent<Avatar>().Eat();   
            
            SoundManager.instance.PlayEffect("Powerdown", false);
			
			Game.instance.SendAnalyticEvent("KilledViaSandworm");
        }
        
        UpdateColliders();
    }
    
    void UpdateHead(Vector3 center, Vector3 heading)
    {
        if (head == null)
            return;
            
        head.transform.localPosition = center;
        
        // The head turns about z toward the curve's end heading; for example, a heading of (0, 1)
        // gives 90°.
        float angle = Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg;
        head.transform.localRotation = Quaternion.Euler(0, 0, angle);
    }
    
    /// <summary>
    /// Colliders are placed only on frames with a fresh mesh and while the head is on screen, so
    /// the capsules match the drawn body.
    /// </summary>
    void UpdateColliders()
    {
        if (background)
            return;
            
        if (!mUpdatedThisFrame)
            return;
            
        if (!Visible())
            return;
            
        // Each pair of neighbouring points gets one capsule, which makes seven for eight points.
        // Capsules are created the first time they are needed and reused after that.
        for (int i = 0; i < mControlPoints.Count - 1; i++)
        {
            Vector3 a = mControlPoints[i];
            Vector3 b = mControlPoints[i + 1];
            
            Vector3 towards = b - a;
            
            CapsuleCollider collider = null;
            
            if (i < mColliders.Count)
            {
                // collider already exists, just update the positions,
                 //   scale and rotation
                collider = mColliders[i];
            }
            else
            {
                // add another collider to the end
                GameObject clone = GameObject.Instantiate(capsuleColliderTemplate);
                
                clone.transform.parent = transform;
                // The name Body makes Rocket skip its generic explosion. The hit then reaches
                // Sandworm's own OnCollisionEnter, which plays the sandworm explosion.
                clone.name = "Body";
                clone.SetActive(true);
                
                collider = clone.GetComponent<CapsuleCollider>();
                
                mColliders.Add(collider);
            }
            
            if (collider == null)
                continue;
                
            // The capsule spans the segment. It sits at the segment's midpoint and turns about z
            // so that its local x axis runs from a to b.
            collider.height = towards.magnitude;
            // position the collider correctly
            collider.transform.localPosition = (a + b) / 2.0f;
            
            float angle = Mathf.Atan2(towards.y, towards.x) * Mathf.Rad2Deg;
            collider.transform.localRotation = Quaternion.Euler(0, 0, angle);
        }
    }
}
