/*
 * A character driven by recoil: each shot aims the launcher at a screen point, takes a rocket from
 * a pool and pushes the body the opposite way. The same class also runs a background AI copy that
 * fires on a timer with a weaker push and no sounds or missions. Update follows the darkener,
 * tracks screen sides, checks for the loop and then reads input or runs the AI. LateUpdate
 * reapplies the launcher angle and moves the camera. Rising past the camera ceiling fades to white
 * and reloads the scene with Game.instance.looping set. Eat plays a death chain that ends in
 * mission-complete dialogs and the defeat menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Avatar : MonoBehaviour {

    public GameObject rocketLauncher;
    public GameObject eatenContainer;
    public GameObject explosionPrefab;
    public GameObject deathScreenDarkener;
    public SpriteRenderer avatarSprite;
    public SpriteRenderer launcherSprite;
    public ObjectPool rocketPool;
    public ObjectPool backgroundRocketPool;

    /// <summary>
    /// Set only by Eat, and nothing in this class clears it; a new life comes from reloading the
    /// scene.
    /// </summary>
    public bool eaten
    {
        get { return mEaten; }
    }

    bool mEaten = false;
    float mInitialCameraX = 0f;

    /// <summary>
    /// World Y where the camera stops following; the loop triggers 70 units above it, at y &gt;
    /// 9470.
    /// </summary>
    private float mCameraStopY = 9400f;

    /// <summary>
    /// AI copies use Parallax3Camera, the background rocket pool and a weaker torque, play no
    /// rocket sound, register no missions and cannot be eaten or loop.
    /// </summary>
    public bool aiControlled = false;
    private float mAITimer = 0f;
    /// <summary>
    /// A zero vector means the AI has not picked its first direction yet.
    /// </summary>
    Vector3 mAIShootDirection = Vector3.zero;

    /// <summary>
    /// Used for every screen/world conversion; it is Camera.main for the player and Parallax3Camera
    /// for the AI.
    /// </summary>
    Camera mCamera;

    int mAvatarIdentifier;
    int mLauncherIdentifier;

    /// <summary>
    /// 0 = no side reached yet, 1 = reached x &gt; 5, -1 = reached x &lt; -5, -2 = crossed from one
    /// side to the other (final). Eat counts Halfsies only in states 1 and -1.
    /// </summary>
    int mScreenHalf = 0;

    void Start()
    {
        // Pools not assigned in the inspector are looked up by object name.
        if (rocketPool == null)
        {
            rocketPool = GameObject.Find("RocketPool").GetComponent<ObjectPool>();
        }

        if (backgroundRocketPool == null)
        {
            backgroundRocketPool = GameObject.Find("BackgroundRocketPool").GetComponent<ObjectPool>();
        }

        mCamera = Camera.main;

        if (aiControlled)
        {
            mCamera = GameObject.Find("Parallax3Camera").GetComponent<Camera>();
        }

        // LateUpdate pins the camera to this X, so only its Y follows the avatar.
        mInitialCameraX = mCamera.transform.position.x;

        // After a loop reload the darkener starts opaque white and fades out over 1 s. Until
        // OnFadeInForLoopFinished clears looping, Eat and PlayLoopSequence both return early.
        if (Game.instance.looping && !aiControlled)
        {
            SpriteRenderer renderer = deathScreenDarkener.GetComponent<SpriteRenderer>();
            renderer.gameObject.SetActive(true);
            renderer.material.color = Color.white;
            renderer.material.colorTo(1f, new Color(1f, 1f, 1f, 0f), "_Color")
                            .setOnCompleteHandler(this.OnFadeInForLoopFinished);
        }
        else
        {
            mScreenHalf = 0;
        }
    }

    public void OnFadeInForLoopFinished(AbstractGoTween tween)
    {
        Game.instance.looping = false;
    }

    public void ChangeAvatar(int avatarIdentifier)
    {
        // The stored identifier is later used by FireRocket to pick rocket sprites and by
        // ChangeSpriteBasedOnRotation.
        mAvatarIdentifier = avatarIdentifier;
        avatarSprite.sprite = UnlockableData.instance.CharacterWithIdentifier(mAvatarIdentifier);
    }

    public void ChangeLauncher(int launcherIdentifier)
    {
        mLauncherIdentifier = launcherIdentifier;
        launcherSprite.sprite = UnlockableData.instance.LauncherWithIdentifier(mLauncherIdentifier);
    }

    void UpdateDeathScreenDarkener()
    {
        if (deathScreenDarkener != null)
        {
            // Only Y follows the avatar, so the darkener stays over the view as the avatar climbs.
            deathScreenDarkener.transform.position = new Vector3(
                    deathScreenDarkener.transform.position.x,
                    transform.position.y,
                    deathScreenDarkener.transform.position.z);
        }
    }

    void UpdateDailyMissions()
    {
        if (mScreenHalf == -2) { return; }

        // Example: x reaches 6 → state 1; x later drops to -6 → state -2, which never changes
        // again.
        if (mScreenHalf == 0)
        {
            if (transform.position.x < -5.0f) { mScreenHalf = -1; }
            if (transform.position.x > 5.0f) { mScreenHalf = 1; }
        }
        else if (mScreenHalf == 1)
        {
            if (transform.position.x < -5.0f) { mScreenHalf = -2; }
        }
        else
        {
            if (transform.position.x > 5.0f) { mScreenHalf = -2; }
        }
    }

    void Update()
    {
        UpdateDeathScreenDarkener();
        UpdateDailyMissions();
        CheckLoop();

		if (aiControlled)
        {
            UpdateAI();
        }
        else
        {
            UpdateInput();
        }
    }

    void CheckLoop()
    {
        // Besides these conditions, PlayLoopSequence itself returns early while a loop is already
        // in progress.
        if (transform.position.y > mCameraStopY + 70f
             && !aiControlled
             && !eaten)
        {
            PlayLoopSequence();
        }
    }

    void PlayLoopSequence()
    {
        // The looping flag makes this run once, even though CheckLoop keeps calling it every frame
        // while the avatar is above the limit.
        if (!Game.instance.looping)
        {
            SoundManager.instance.PlayEffect("PlayPressed", false);
            Game.instance.looping = true;

            deathScreenDarkener.SetActive(true);
            SpriteRenderer renderer = deathScreenDarkener.GetComponent<SpriteRenderer>();
            renderer.material.color = new Color(1f, 1f, 1f, 0f);
            // Fades to opaque white over 1 s, then the handler reloads the current scene; Start
            // sees looping still set and fades back in.
            renderer.material.colorTo(1f, new Color(1f, 1f, 1f, 1f), "_Color")
                            .setOnCompleteHandler(this.OnFadeOutForLoopFinished);

            DailyMissionRegistry.instance.RegisterProgress("LooperSingle");
            DailyMissionRegistry.instance.RegisterProgress("SpaceEdgeOne");
        }
    }
    void OnFadeOutForLoopFinished(AbstractGoTween tween)
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void UpdateCheats()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            Eat();
        }
    }

    void UpdateInput()
    {
        // Ignored after death, so a click cannot launch the collider-less body.
        if (Input.GetMouseButtonDown(0) && !mEaten)
        {
            PointRocketLauncher(Input.mousePosition);
            GameData.instance.firstRocketFired = true;
        }
    }

    void UpdateAI()
    {
        mAITimer += Time.deltaTime;

        // The AI acts every 0.5 s, not every frame.
        if (mAITimer > 0.5f)
        {
            mAITimer = 0f;

            if (Mathf.Approximately(mAIShootDirection.magnitude, 0f))
            {
                // The first direction points from the screen centre to the avatar. Recoil pushes
                // against the aim, so this pushes the avatar back toward the centre.
                mAIShootDirection = transform.position - mCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f));
                mAIShootDirection.Normalize();
            }

            // A random turn of ±15° per tick makes the aim drift like a random walk.
            mAIShootDirection = Quaternion.Euler(0f, 0f, Random.Range(-15f, 15f))
                                      * mAIShootDirection;

            // Only the direction of the target matters here, so a one-unit offset from the
            // avatar's screen position is enough.
            Vector3 targetScreen =  mCamera.WorldToScreenPoint(transform.position) + mAIShootDirection;

            PointRocketLauncher(targetScreen);
        }
    }

    void RestartLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Matched by collider name; BeamCannon names the beams it spawns "Beam". The sound and
        // analytics event below still play when Eat returns early.
        if (collision.collider.name == "Beam")
        {
            Eat();
            SoundManager.instance.PlayEffect("Powerdown", false);
            Game.instance.SendAnalyticEvent("KilledViaBeam");
        }

        if (collision.collider.name == "EnergyBeam")
        {
            Eat();
            Game.instance.SendAnalyticEvent("KilledViaEnergyBeam");
            SoundManager.instance.PlayEffect("EnergyBeamDeath", false);
        }
    }

    public void Eat()
    {
        // Eat ignores repeat calls, AI copies and any call while a loop fade is running.
        if (mEaten) { return; }
        if (aiControlled) { return; }
        if (Game.instance.looping) { return; }

        mEaten = true;

        if (mScreenHalf != -2 && mScreenHalf != 0)
        {
            DailyMissionRegistry.instance.RegisterProgress("Halfsies");
        }

        GameplayUI.instance.HideAllMenus();
        GetComponent<MotionBlur>().enabled = true;

        // Raises the avatar and launcher to sorting orders 200/201 so they draw above other
        // sprites during the death.
        avatarSprite.sortingOrder = 200;
        launcherSprite.sortingOrder = 201;

        Camera.main.GetComponent<CameraShaker>().Shake(5.0f);

        // Steps: 0.4 s delay, 0.5 s fade to half-black, 0.1 s delay, 0.35 s shrink to zero, 1 s
        // delay, giving 2.35 s before the chain's timeScale of 1.25 is applied.
        GoTweenChain chain = new GoTweenChain(new GoTweenCollectionConfig());
        chain.autoRemoveOnComplete = true;
        chain.timeScale = 1.25f;

        chain.appendDelay(0.4f);

        // The darkener turns on as fully transparent black right away; it only becomes visible
        // once the chain reaches the fade.
        deathScreenDarkener.SetActive(true);
        SpriteRenderer renderer = deathScreenDarkener.GetComponent<SpriteRenderer>();
        renderer.material.color = new Color(0f, 0f, 0f, 0f);
        GoTween fadeInTween = renderer.material.colorTo(0.5f, new Color(0f, 0f, 0f, 0.5f), "_Color");
        chain.append(fadeInTween);

        GoTween shrinkTween = transform.scaleTo(0.35f, 0.0f);
        shrinkTween.setOnCompleteHandler(OnEndingShrinkComplete);

        chain.appendDelay(0.1f);
        chain.append(shrinkTween);
        chain.appendDelay(1f);
        chain.setOnCompleteHandler(OnEndingAnimationComplete);

        chain.play();

        // With the collider off, nothing else can hit the avatar, and the up-right push throws the
        // body off-screen.
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<Rigidbody>().AddForce(Vector3.up * 15000f + Vector3.right * 10000f);
    }

    void OnEndingShrinkComplete(AbstractGoTween tween)
    {
        int explosions = 4;
        for (int i = 0; i < explosions; ++i)
        {
            float scatterDist = 20f;
            // Four explosions land within ±20 units on X and Y, each with a random animation
            // speed.
            Vector3 offset = new Vector3(Random.Range(-scatterDist, scatterDist),
                                         Random.Range(-scatterDist, scatterDist));

            GameObject explosion = Instantiate(explosionPrefab);
            explosion.transform.position = transform.position + offset;
            explosion.GetComponent<Animator>().speed = Random.Range(0.35f, 1.25f);
        }
    }

    void OnEndingAnimationComplete(AbstractGoTween tween)
    {
        // Puts Time.timeScale back to normal speed before the menus appear.
        Time.timeScale = 1f;
        StopRecording();

        ShowDefeat();
    }

    void StopRecording()
    {
        Everyplay.StopRecording();
    }

    bool ShowMissionCompleteDialog()
    {
        // Shows at most one dialog per call. Its button calls ShowDefeat again, so two completed
        // missions give two dialogs and then the defeat menu.
        if (GameData.instance.missionsCompleteThisRun.Count > 0)
        {
            DailyMission mission = GameData.instance.missionsCompleteThisRun[0];
            GameData.instance.missionsCompleteThisRun.RemoveAt(0);

            GameObject dialog = GameplayUI.instance.ShowMenu("MenuMissionComplete");
            dialog.GetComponent<MissionCompleteDialog>().SetupWithMission(mission);

            SimpleDialog simple = dialog.GetComponent<SimpleDialog>();
            simple.buttonPressed += OnMissionCompleteDialogButtonPressed;

            return true;
        }

        return false;
    }

    void OnMissionCompleteDialogButtonPressed(SimpleDialog dialog, string button)
    {
        // Unsubscribing first stops a later press on the same dialog from calling ShowDefeat
        // twice.
        dialog.buttonPressed -= OnMissionCompleteDialogButtonPressed;
        ShowDefeat();
    }

    void ShowDefeat()
    {
        // Running this again for each queued dialog gives the same result, because score does not
        // change in between.
        GameData.instance.highScore = Mathf.Max(GameData.instance.score, GameData.instance.highScore);
        GameData.instance.lastScore = GameData.instance.score;

        if (!ShowMissionCompleteDialog())
        {
            GameplayUI.instance.ShowMenu("MenuDefeat");
        }
    }

    void PointRocketLauncher(Vector3 targetScreen)
    {
        Vector3 launcherScreen = mCamera.WorldToScreenPoint(transform.position);

        // Gives the aim angle in screen space. Negative results are wrapped, so the angle stays in
        // [0, 360): a target straight below gives -90 → 270.
        float angle = Mathf.Atan2(targetScreen.y - launcherScreen.y,
                                  targetScreen.x - launcherScreen.x);

        angle *= Mathf.Rad2Deg;

        if (angle < 0f)
        {
            angle = 360f+angle;
        }

        rocketLauncher.transform.rotation = Quaternion.Euler(0f, 0f, angle);

        // Saved so LateUpdate can reapply it each frame after physics has spun the body.
        mRocketLauncherRotation = angle;

        Vector3 dir = mCamera.ScreenToWorldPoint(targetScreen) - transform.position;
        // Z is zeroed so the recoil stays in the 2D plane.
        dir.z = 0;
        dir.Normalize();

        FireRocket(angle, dir);

        Rigidbody rigidBody = GetComponent<Rigidbody>();
        // Keeping only a quarter of the old velocity makes each shot's push mostly replace earlier
        // motion instead of adding to it.
        rigidBody.velocity *= 0.25f;

        float magnitude = 1f;
        // The negative force pushes the body away from the aim point.
        float force = -16500f * magnitude;

        rigidBody.AddForce(dir * force);

        if (!aiControlled)
        {
            // The spin direction follows the horizontal side of the aim; AI copies spin with a far
            // smaller torque.
            rigidBody.AddTorque(transform.forward * 3000f * Mathf.Sign(dir.x));
        }
        else
        {
            rigidBody.AddTorque(transform.forward * 20f * Mathf.Sign(dir.x));
        }
    }

    Vector2 V2(Vector3 v3)
    {
        return new Vector2(v3.x, v3.y);
    }

    void FireRocket(float angle, Vector3 direction)
    {
        GameObject rocket;

        if (aiControlled)
        {
            rocket = backgroundRocketPool.SpawnFromPool(null);
        }
        else
        {
            rocket = rocketPool.SpawnFromPool(null);
        }

        // Rockets appear at the RocketSpawn child of RocketLauncher, which moves with the
        // launcher's rotation.
        rocket.transform.position = transform.FindChild("RocketLauncher").FindChild("RocketSpawn").position;
        rocket.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        rocket.GetComponent<ConstantTranslation>().direction = direction;

        if (!aiControlled)
        {
            rocket.GetComponent<MotionBlur>().motionBlurPool = GetComponent<MotionBlur>().motionBlurPool;
            DailyMissionRegistry.instance.RegisterProgress("ShootRockets");

            // Any shot with an upward component counts for the upward-shot missions.
            if (rocket.GetComponent<ConstantTranslation>().direction.y > 0f)
            {
                DailyMissionRegistry.instance.RegisterProgress("ShootUp");
                DailyMissionRegistry.instance.RegisterProgress("ShootUpSingle");
            }
        }

        UnlockableData.UnlockableItem launcher = UnlockableData.instance.FindUnlockableItem(
                                                      mLauncherIdentifier,
                                                      UnlockableData.UnlockableItemType.Launcher);

        // Launchers with sprite variants give each rocket a random one; with no variants the
        // pooled rocket keeps its current sprite.
        if (launcher.associatedSprites.Length > 0)
        {
            int spriteIndex = UnityEngine.Random.Range(0, launcher.associatedSprites.Length);
            
            rocket.GetComponent<Rocket>().sprite.sprite = launcher.associatedSprites[spriteIndex];
        }

        if (!aiControlled)
        {
            PlayRocketSound();
        }
    }

    void PlayRocketSound()
    {
        // Looks the launcher up by GameData.instance.chosenLauncher rather than
        // mLauncherIdentifier.
        UnlockableData.UnlockableItem launcher = UnlockableData.instance.FindUnlockableItem(
                                                      GameData.instance.chosenLauncher,
                                                      UnlockableData.UnlockableItemType.Launcher);
        // With no sound set on the launcher, the default effect plays; otherwise its first sound
        // does.
        if (launcher.associatedSFX.Length == 0)
        {
            SoundManager.instance.PlayEffect("PulseRifle");
        }
        else
        {
            SoundManager.instance.PlayEffect(launcher.associatedSFX[0]);
        }

    }

    void LateUpdate()
    {
        rocketLauncher.transform.rotation = Quaternion.Euler(0f, 0f, mRocketLauncherRotation);

        // Skipped while the main camera is shaking, so the shake offset is not overwritten, and
        // also after death or for AI copies.
        if (!eaten && !aiControlled && !Camera.main.GetComponent<CameraShaker>().shaking)
        {
            Vector3 pos = mCamera.transform.position;
            pos.x = mInitialCameraX;
            // Follows the avatar upward only until mCameraStopY.
            pos.y = Mathf.Min(transform.position.y, mCameraStopY);
            mCamera.transform.position = pos;
        }
    }

    /// <summary>
    /// Last aim angle in degrees, written by PointRocketLauncher.
    /// </summary>
    float mRocketLauncherRotation;

    void ChangeSpriteBasedOnRotation()
    {
        UnlockableData.UnlockableItem character = UnlockableData.instance.FindUnlockableItem(
                                                      mAvatarIdentifier,
                                                      UnlockableData.UnlockableItemType.Character);

        Rigidbody body = GetComponent<Rigidbody>();
        // Only above a speed of 20 does this switch to the first character sprite and turn it
        // toward the direction of travel. It needs at least one sprite in associatedSprites.
        if (body.velocity.magnitude > 20f)
        {
            if (avatarSprite.sprite != character.associatedSprites[0])
            {
                avatarSprite.transform.localRotation = Quaternion.Euler(0f, 0f, 30f);
            }

            avatarSprite.sprite = character.associatedSprites[0];

            float angle = Mathf.Atan2(body.velocity.y, body.velocity.x) * Mathf.Rad2Deg - 90f * (Mathf.Sin(body.velocity.x) < 0f ? 2 : 1);

            Vector3 dir = new Vector3(0f, 0f, angle - transform.localRotation.eulerAngles.z);
            // RotateTowards turns the sprite by at most 2 × deltaTime degrees per call.
            avatarSprite.transform.localRotation = Quaternion.RotateTowards(
                                                          avatarSprite.transform.localRotation,
                                                          Quaternion.Euler(dir),
                                                          2f * Time.deltaTime);
        }
    }

    void FixPhysicsDiscrepancies()
    {
        // Keeps the body flat in 2D: only Z rotation is kept and the position is moved back to z =
        // 0.
        Vector3 rotation = transform.localRotation.eulerAngles;
        rotation.x = 0;
        rotation.y = 0;
        transform.localRotation = Quaternion.Euler(rotation);

        Vector3 position = transform.position;
        position.z = 0f;
        transform.position = position;
    }
}
