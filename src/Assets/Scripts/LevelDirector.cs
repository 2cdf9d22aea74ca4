/*
 * Runs an endless vertical run. Each frame it shows or hides the scene containers based on pause
 * state and a rendering-decrease level, adds score and difficulty, and reports daily-mission
 * progress. While play is active, it alternates coin "rest" patterns with enemy spawns placed
 * mSpawnOffset units above the avatar. Enemy types and their variants are drawn from string tables
 * through RandomItemUsingCounter, whose counters in mSpawnCounters favour the variants picked
 * least so far. A snake charge suspends spawning and is stepped by UpdateSnakeCharge, while
 * UpdateSnakeAlert reads the same sequence state to place and escalate the warning.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDirector : MonoBehaviour 
{
	// ====================
	// Public fields

	public GameObject avatar;
    public GameObject energyBallPrefab;
    public GameObject wallShooterPrefab;
    public GameObject chaserPrefab;
    public GameObject enemyContainer;
    public GameObject collectibleContainer;
    public GameObject[] coinPatternPrefabs;
	public GameObject[] bigCoinPatternPrefabs;
	public GameObject wormContainer;
	public GameObject wallContainer;
	public GameObject cameraContainer;
    public SnakeAlert snakeAlert;
	public GameObject lightningContainer;
	public ObjectPool coinPool;

	/// <summary>
	/// False when no GameplayUI instance exists. Update relies on this, because its
	/// short-circuiting &amp;&amp; then never reads GameplayUI.instance.renderingDecreaseLevel.
	/// </summary>
	public bool isGameActive {
		get {
			if (GameplayUI.instance != null) {
				return !GameplayUI.instance.GameplayBlockingMenuOpen();
			}
			return false;
		}
	}
	
	public bool snakesCharging {
		get {
			return mSnakesCharging;
		}
	}

	// ====================
	// Private fields

	private float mHoldSteadyTime = 0.0f;
	private bool mDebugDisableChallenges = false;
	private float mSpawnTimer = 0.0f;
	/// <summary>
	/// Chance that the next spawn tick is a coin rest instead of an enemy. It starts at 1, so the
	/// first tick is always a rest.
	/// </summary>
	private float mRestProbability = 1.0f;

	/// <summary>
	/// Vertical distance above the avatar where new patterns appear. It is 100 only until the first
	/// spawn tick, then 200.
	/// </summary>
	private float mSpawnOffset = 100.0f;
	private bool mFirstSpawn = false;
	
	/// <summary>
	/// Times each table entry has been picked. Higher counts make an entry less likely in
	/// RandomItemUsingCounter, and entries missing from the map count as 0.
	/// </summary>
	private Dictionary<string, int> mSpawnCounters = new Dictionary<string, int>();
	private float mScoreUpdateTimer = 0.0f;
    private bool mEnergyBallsFirstSpawn = true;

	private bool mSnakesCharging = false;
	private float mSnakeChargeTimer = 0.0f;
	/// <summary>
	/// Indices (0 to 2) of the worms that charge during one snake charge, in order.
	/// mSnakeChargePositionInSequence points at the next one.
	/// </summary>
	private int[] mSnakeChargeSequence = new int[3];
	private int mSnakeChargePositionInSequence = 0;
	private bool mSnakesFollow = false;
	private int mSnakeChaseCount = 0;

    private string[] mProbabilityTableMain = new string[] {
		"wallshooter",
		"energyball",
		"chaser",
        "snakes",
	};
	private string[] mProbabilityTableEnergyBall = new string[] {
		"energyball1",
		"energyball2",
		"energyball3",
		"energyball4",
		"energyball5",
		"energyball6",
		"energyball8",
	};
	private string[] mProbabilityTableWallShooter = new string[] {
		"wallshooter1",
		"wallshooter2",
		"wallshooter3",
		"wallshooter4"
	};
	private string[] mProbabilityTableChaser = new string[] {
		"chaser1",
		"chaser2",
		"chaser3"
	};

	/// <summary>
	/// Scratch buffer reused by every RandomItemUsingCounter call, so no table may have more than
	/// 1000 entries.
	/// </summary>
	private int[] mFrequencyTable = new int[1000];

	private float mPreviousAvatarY = 0.0f;
	private int mScreenshotIndex = 0;

	// ====================
	// Functions

	private void Start() 
	{
		// Seeds some harder variants as if they had already spawned, so they start out rarer. With
		// wallshooter4 at 12, for example, it begins at about a 1% share of its table.
		mSpawnCounters.Add("wallshooter2", 4);
		mSpawnCounters.Add("wallshooter3", 4);
		mSpawnCounters.Add("wallshooter4", 12);
		mSpawnCounters.Add("chaser2", 4);
		mSpawnCounters.Add("chaser3", 8);
		mSpawnCounters.Add("energyball5", 4);

		// Aligns the main camera vertically with the avatar so the run starts centred on it.
		Vector3 position = Camera.main.transform.position;
		position.y = avatar.transform.position.y;
		Camera.main.transform.position = position;

		mPreviousAvatarY = avatar.transform.position.y;

		// Only children that carry a Camera are resized. Other children under cameraContainer are
		// skipped.
		for (int i = 0; i < cameraContainer.transform.childCount; ++i) {
			Transform childTransform = cameraContainer.transform.GetChild(i);
			Camera childCamera = childTransform.GetComponent<Camera>();
			if (childCamera != null) {
				AdjustCameraForAspectRatio(childCamera);
			}
		}

		avatar.GetComponent<Avatar>().ChangeAvatar(GameData.instance.chosenCharacter);
		avatar.GetComponent<Avatar>().ChangeLauncher(GameData.instance.chosenLauncher);
	}

    private void UpdateDailyMissions() 
    {
        // Survive progress is whole seconds of playtimeThisRun, truncated by the int cast.
        DailyMissionRegistry.instance.SetProgress("Survive", (int) GameData.instance.playtimeThisRun);

		mHoldSteadyTime += Time.deltaTime;
		// The hold timer grows every active frame and resets when the avatar climbs more than 1
		// unit within a single frame. No progress is reported on frames where the previous Y is
		// exactly 0.
		if (mPreviousAvatarY != 0.0f) {
			if (avatar.transform.position.y > mPreviousAvatarY + 1.0f) {
				mHoldSteadyTime = 0.0f;
				DailyMissionRegistry.instance.SetProgress("HoldSteady", (int) mHoldSteadyTime);
			}
			else {
				DailyMissionRegistry.instance.SetProgress("HoldSteady", (int) mHoldSteadyTime);
			}
		}
		mPreviousAvatarY = avatar.transform.position.y;
    }

	private void UpdateCheats()
	{
		if (Input.GetKeyDown(KeyCode.S)) {
			// Screenshots are numbered from 0 in the order they are taken during this session, and
			// are written under the HOME environment variable's Desktop folder.
			Application.CaptureScreenshot(System.Environment.GetEnvironmentVariable("HOME") + "/Desktop/screenshot" + mScreenshotIndex + ".png");
			mScreenshotIndex++;
		}
	}

    private void UpdateSnakeAlert()
    {
		// The alert appears after 1 second of a charge interval and turns imminent after 2
		// seconds. The charge itself fires at 2.5 seconds in UpdateSnakeCharge. It is hidden once
		// all three worms have charged.
		bool showAlert = mSnakeChargeTimer > 1.0f && mSnakesCharging && mSnakeChargePositionInSequence < 3;
        snakeAlert.gameObject.SetActive(showAlert);

        bool critical = mSnakeChargeTimer > 2.0f;
        snakeAlert.imminent = critical;

		// Guards the sequence read below. After the third charge the position is 3, one past the
		// end of mSnakeChargeSequence.
		if (mSnakeChargePositionInSequence >= 3) {
			return;
		}
		int wormIndex = mSnakeChargeSequence[mSnakeChargePositionInSequence];
		Vector3 pos = wormContainer.transform.GetChild(wormIndex).transform.position;
		
		Vector3 center = Camera.main.WorldToScreenPoint(pos);
        // Only the x coordinate follows the upcoming worm's screen position. The alert keeps its
        // own height and depth.
        snakeAlert.transform.position = new Vector3(center.x, snakeAlert.transform.position.y, snakeAlert.transform.position.z);
    }

	private void Update()
	{
		// The screenshot key only works in debug builds.
		if (Debug.isDebugBuild) UpdateCheats();
        UpdateSnakeAlert();

		bool show = isGameActive;
        // Higher rendering-decrease levels hide more layers. Enemies go first at level 1, worms at
        // 2, the avatar at 3 and collectibles at 4. Walls and lightning stay visible whenever play
        // is active.
        avatar.SetActive(show && GameplayUI.instance.renderingDecreaseLevel <= 2);
        wormContainer.SetActive(show && GameplayUI.instance.renderingDecreaseLevel <= 1 && !mDebugDisableChallenges);
		enemyContainer.SetActive(show && GameplayUI.instance.renderingDecreaseLevel <= 0);
        wallContainer.SetActive(show);
        collectibleContainer.SetActive(show && GameplayUI.instance.renderingDecreaseLevel <= 3);
        lightningContainer.SetActive(show);

        if (!show) {
            snakeAlert.gameObject.SetActive(false);
        }

		// Runs before the inactive early return, so EarnPoints progress keeps being reported while
		// a menu is open. Score only grows while active.
		UpdateScore();
		if (!show) {
			return;
		}

		GameData.instance.playtimeThisRun += Time.deltaTime;
        UpdateDailyMissions();

		UpdateSnakeCharge();
        // When spawning is blocked, the timer does not count down, so the next spawn waits at
        // least one full SpawnTime after the block clears.
        if (!NeedSpawn()) {
			return;
        }

		mSpawnTimer -= Time.deltaTime;
		// mSpawnTimer starts at 0, so the first active unblocked frame spawns at once.
		if (mSpawnTimer < 0) {
			mSpawnTimer = SpawnTime();

			// Rest probability rises by 0.1 per enemy spawn and drops to 0 after each rest. After
			// three enemy waves, for example, the next tick rests with about 30% chance.
			if (Random.Range(0.0f, 1.0f) < mRestProbability) {
                Vector3 restPosition = avatar.transform.position + Vector3.up * mSpawnOffset;
                restPosition.x = 0f;
                SpawnRandomCoinPrefab(restPosition, false, true);
				mRestProbability = 0.0f;
				// The first rest, and only that one, also places an energy-ball set 200 units
				// above the avatar, beyond the big coin pattern laid at the initial 100.
				if (!mFirstSpawn) {
					mFirstSpawn = true;
					mSpawnOffset = 200.0f;
                    if (mEnergyBallsFirstSpawn && !mDebugDisableChallenges) {
                        SpawnEnergyBallSet();
                    }
                }
            }
			else {
				SpawnEnemy();
				mRestProbability += 0.1f;
			}
			mSpawnOffset = 200.0f;
		}
	}

	private void UpdateScore()
	{
		if (isGameActive && !avatar.GetComponent<Avatar>().eaten) {
			mScoreUpdateTimer += Time.deltaTime;
			// Every half second of active, uneaten play adds one multiplier's worth of score and
			// raises EnemyTime.multiplier. The check happens before the increment, so the
			// multiplier can end up to one increment above kDifficultyCap.
			if (mScoreUpdateTimer > 0.5f) {
                GameData.instance.score += (1 * GameData.instance.scoreMultiplier);
				mScoreUpdateTimer = 0.0f;
				if (EnemyTime.multiplier < GameData.kDifficultyCap) {
					EnemyTime.multiplier += GameData.kDifficultyIncrease;
				}
			}
		}
		DailyMissionRegistry.instance.SetProgress("EarnPoints", GameData.instance.score);
	}

	/// <summary>
	/// Spawning pauses during a snake charge and while any chaser or wall climber exists. It also
	/// pauses while an energy ball sits more than 50 units above the avatar, or while any enemy is
	/// within 80 units of the point where the next pattern would appear. Every child of
	/// enemyContainer must carry a Hazard.
	/// </summary>
	private bool NeedSpawn()
	{
		if (mDebugDisableChallenges) {
			return false;
		}

		if (mSnakesCharging) {
			return false;
		}

		for (int i = 0; i < enemyContainer.transform.childCount; ++i) {
			Transform enemyTransform = enemyContainer.transform.GetChild(i);
			Vector3 enemyPosition = enemyTransform.position;
			Hazard hazard = enemyTransform.GetComponent<Hazard>();
			if (hazard.isChaser || hazard.isWallClimber) { // Not worth spawning when there is one kicking around
                return false;
            }
			if (hazard.isEnergyBall) {
				if (avatar.transform.position.y + 50f < enemyPosition.y) {
                    return false;
                }
            }
            Vector3 restPosition = avatar.transform.position + Vector3.up * mSpawnOffset;
            if (Vector3.Distance(enemyPosition, restPosition) < 80) {
                return false;
            }
        }
		return true;
    }

	private float SpawnTime()
	{
		return 1.0f;
	}

	private bool EnergyBallsMove()
	{
        return false;
	}

	private void SpawnEnemy()
	{
		// The snakes entry consumes a spawn tick and raises its counter even when CanSnakesCharge
		// refuses, in which case nothing spawns on that tick.
		string nextSpawn = RandomItemUsingCounter(mProbabilityTableMain);
		if (nextSpawn == "energyball") {
			SpawnEnergyBallSet();
		}
		if (nextSpawn == "wallshooter") {
			SpawnWallShooterPattern();
		}
		if (nextSpawn == "chaser") {
			SpawnChaser();
		}
        if (nextSpawn == "snakes" && CanSnakesCharge()) {
            StartSnakeCharge();
        }
	}

    /// <summary>
    /// A charge may start only when none of the first three worms is visible. wormContainer must
    /// therefore have at least three children.
    /// </summary>
    private bool CanSnakesCharge()
    {
		if (mSnakesCharging) {
			return false;
		}
		for (int i = 0; i < 3; ++i) {
			if (wormContainer.transform.GetChild(i).GetComponent<Sandworm>().Visible()) {
                return false;
            }
		}
        return true;
    }

    private void StartSnakeCharge()
    {
		if (mSnakesCharging) {
            return;
        }
        SoundManager.instance.PlayEffect("SandwormGrowl", false);
		mSnakesCharging = true;
		// Chosen with equal chance. In follow mode the worms charge in fixed order 0, 1, 2 and
		// track the avatar's x. Otherwise a random order is used.
		mSnakesFollow = Random.Range(0, 2) == 0;
		mSnakeChaseCount++;
		mSnakeChargePositionInSequence = 0;
        mSnakeChargeSequence[0] = Random.Range(0, 3);
        mSnakeChargeSequence[1] = Random.Range(0, 3);
        mSnakeChargeSequence[2] = Random.Range(0, 3);
        // Adjacent entries are forced to differ, but the first and third may match. For example,
        // 2, 0, 2 is allowed, and then worm 2 charges twice.
        while(mSnakeChargeSequence[1] == mSnakeChargeSequence[0]) {
			mSnakeChargeSequence[1] = Random.Range(0, 3);
		}
		while(mSnakeChargeSequence[2] == mSnakeChargeSequence[1]) {
            mSnakeChargeSequence[2] = Random.Range(0, 3);
        }
		if (mSnakesFollow) {
			mSnakeChargeSequence[0] = 0;
			mSnakeChargeSequence[1] = 1;
			mSnakeChargeSequence[2] = 2;
		}
		mSnakeChargeTimer = 0.0f;
    }

	private void UpdateSnakeCharge()
	{
		if (!mSnakesCharging) {
			return;
		}

		// Each worm that is not already charging is parked 150 pixels below a point one screen
		// height under the screen's bottom edge, converted back to world y. Only its y changes.
		for (int i = 0; i < 3; ++i) {
			Transform wormTransform = wormContainer.transform.GetChild(i);
			if (wormTransform.GetComponent<Sandworm>().Charging()) {
				continue;
			}
			Vector3 point = wormTransform.position;
			Vector3 viewPoint = Camera.main.WorldToScreenPoint(point);
			viewPoint.y = -Screen.height - 150;
			point.y = Camera.main.ScreenToWorldPoint(viewPoint).y;
			wormTransform.position = point;
        }

		// EnemyTime.deltaTime paces the charge, while the alert thresholds in UpdateSnakeAlert
		// read the same timer.
		mSnakeChargeTimer += EnemyTime.deltaTime;
		// Every 2.5 seconds the next worm in the sequence charges. After the third charge,
		// charging ends and spawning may resume.
		if (mSnakeChargeTimer > 2.5f) {
			int wormIndex = mSnakeChargeSequence[mSnakeChargePositionInSequence];
			Sandworm worm = wormContainer.transform.GetChild(wormIndex).GetComponent<Sandworm>();
			worm.Charge();
			
			mSnakeChargePositionInSequence++;
			if (mSnakeChargePositionInSequence >= 3) {
				mSnakesCharging = false;
			}

			mSnakeChargeTimer = 0.0f;
		} 
		else if (mSnakeChargeTimer < 2.25f && mSnakesFollow) {
			int wormIndex = mSnakeChargeSequence[mSnakeChargePositionInSequence];
			Sandworm worm = wormContainer.transform.GetChild(wormIndex).GetComponent<Sandworm>();
			Vector3 point = worm.transform.position;
			point.x = avatar.transform.position.x;
			worm.transform.position = point;
		}
	}

	private void SpawnChaser()
	{
		string nextSpawn = RandomItemUsingCounter(mProbabilityTableChaser);

		if (nextSpawn == "chaser1") {
            SpawnSingleChaser();
        }
		if (nextSpawn == "chaser2") {
            SpawnSingleChaser();
            SpawnSingleChaser();
        }
		if (nextSpawn == "chaser3") {
            SpawnSingleChaser();
            SpawnSingleChaser();
            SpawnSingleChaser();
        }
	}

    private void SpawnSingleChaser()
    {
        GameObject chaserBox = GameObject.Instantiate(chaserPrefab);
        chaserBox.transform.parent = enemyContainer.transform;
        chaserBox.transform.position = new Vector3(0.0f, avatar.transform.position.y + mSpawnOffset, 0f);
		// The motion blur pool is looked up by object name on every chaser spawn.
		chaserBox.GetComponent<MotionBlur>().motionBlurPool = GameObject.Find("MotionBlurPool").GetComponent<ObjectPool>();
    }

	private void IncrementSpawnCounter(string name, int amount)
	{
		// Unknown names are added at 0 first, so callers may increment any string.
		if (!mSpawnCounters.ContainsKey(name)) {
			mSpawnCounters.Add(name, 0);
		}
		mSpawnCounters[name] += amount;
	}

    /// <summary>
    /// Places three energy-ball patterns 90 units apart starting at the current offset, then
    /// restores the offset. From 200, for example, the patterns land at 200, 290 and 380, and the
    /// offset returns to 200.
    /// </summary>
    private void SpawnEnergyBallSet()
    {
        int height = 90;
        int numBalls = 3;
        for (int i = 0; i < numBalls; ++i) {
            SpawnEnergyBallPattern();
            mSpawnOffset += height;
        }
        mSpawnOffset -= (height * numBalls);
    }

	private void SpawnWallShooterPattern()
	{
        string nextSpawn = RandomItemUsingCounter(mProbabilityTableWallShooter);
        if (nextSpawn == "wallshooter1") {
			SpawnDualWallShooters();
		} 
		else if (nextSpawn == "wallshooter2") {
			SpawnQuadWallShooters();
		}
		else if (nextSpawn == "wallshooter3") {
			SpawnMix();
		}
		else if (nextSpawn == "wallshooter4") {
			SpawnHardMix();
		}
    }

    private void SpawnMix()
	{
		SpawnDualWallShooters();
		SpawnSingleChaser();
	}

	private void SpawnHardMix()
	{
		SpawnDualWallShooters();
		SpawnSingleChaser();
		SpawnSingleChaser();
	}

	private void SpawnDualWallShooters()
	{
		BeamCannon cannon0 = SpawnWallShooter(0, 0);
		BeamCannon cannon1 = SpawnWallShooter(1, 1);
		// Adding π to the second cannon's movement timer puts it half a cycle out of phase with
		// the first.
		cannon1.movementTimer += (Mathf.PI);
		cannon0.SetVariant(2);
		cannon1.SetVariant(2);
	}

	private void SpawnQuadWallShooters()
	{
		BeamCannon cannon0 = SpawnWallShooter(0, 0);
		BeamCannon cannon1 = SpawnWallShooter(0, 0);
		BeamCannon cannon2 = SpawnWallShooter(1, 1);
		BeamCannon cannon3 = SpawnWallShooter(1, 1);

		// The inner cannon on each side is shifted 50 units toward the centre. The left pair then
		// sits at -160 and -110, the right pair at 160 and 110.
		cannon1.transform.Translate(50.0f, 0.0f, 0.0f);
		cannon3.transform.Translate(-50.0f, 0.0f, 0.0f);

		cannon1.movementTimer += (Mathf.PI);
		cannon3.movementTimer += (Mathf.PI);
		cannon1.direction = -1.0f;
		cannon2.direction = -1.0f;
		cannon0.SetVariant(1);
		cannon1.SetVariant(1);
		cannon2.SetVariant(1);
		cannon3.SetVariant(1);
	}

    private BeamCannon SpawnWallShooter(int horizontalSide, int verticalSide)
	{
		GameObject wallShooter = GameObject.Instantiate(wallShooterPrefab);
		wallShooter.transform.parent = enemyContainer.transform;

        Vector3 position = avatar.transform.position + Vector3.up * mSpawnOffset;
		// A side of 0 is the left wall at -160, anything else the right wall at 160. Right-side
		// cannons are mirrored by negating their x scale.
		position.x = (horizontalSide == 0) ? -160 : 160;
		if (position.x > 0.0f) {
			wallShooter.transform.localScale = new Vector3(
                wallShooter.transform.localScale.x * -1.0f,
				wallShooter.transform.localScale.y, 
				wallShooter.transform.localScale.z);
		}
        wallShooter.transform.position = position;
		return wallShooter.GetComponent<BeamCannon>();
	}

    private void SpawnEnergyBallPattern() 
    {
        string nextSpawn = RandomItemUsingCounter(mProbabilityTableEnergyBall);
        if (nextSpawn == "energyball1") {
            EnergyBalls ball0 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
            EnergyBalls ball1 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
            ball0.transform.parent = enemyContainer.transform;
            ball1.transform.parent = enemyContainer.transform;
            ball0.transform.position = new Vector3(-90, avatar.transform.position.y + mSpawnOffset);
            ball1.transform.position = new Vector3(90, avatar.transform.position.y + mSpawnOffset);
			ball0.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.Horizontal, 40.0f);
			ball1.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.Horizontal, 40.0f);
            ball0.StartExpandContractMovement(10.0f, 2.0f, 15.0f);
            ball1.StartExpandContractMovement(10.0f, 2.0f, 15.0f);
			// Random.Range(0,6) returns 0 to 5, so a coin pattern appears between the two balls
			// one time in six.
			if (Random.Range(0,6) == 0) {
				SpawnRandomCoinPrefab(
				    new Vector3(0, avatar.transform.position.y + mSpawnOffset),
				    false,
				    false);
			}
        } else if (nextSpawn == "energyball2") {
			EnergyBalls ball0 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
            EnergyBalls ball1 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
			EnergyBalls ball2 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
            ball0.transform.parent = enemyContainer.transform;
			ball1.transform.parent = enemyContainer.transform;
			ball2.transform.parent = enemyContainer.transform;
			ball0.transform.position = new Vector3(-110, avatar.transform.position.y + mSpawnOffset);
			ball1.transform.position = new Vector3(0, avatar.transform.position.y + mSpawnOffset);
			ball2.transform.position = new Vector3(110, avatar.transform.position.y + mSpawnOffset);
			if (Random.Range(0,6) == 0) {
				// Each of the two gaps gets coin pattern 4, with a one-in-six chance on each side.
				// coinPatternPrefabs must hold at least five entries.
				SpawnCoinPrefab(
				    coinPatternPrefabs[4],
				    new Vector3(-55, avatar.transform.position.y + mSpawnOffset + 30),
				    false);
			}
			if (Random.Range(0,6) == 0) {
				SpawnCoinPrefab(
				    coinPatternPrefabs[4],
				    new Vector3(55, avatar.transform.position.y + mSpawnOffset + 30),
				    false);
			}
		} else if (nextSpawn == "energyball3") {
			EnergyBalls ball0 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
			ball0.transform.parent = enemyContainer.transform;
			ball0.transform.position = new Vector3(0, avatar.transform.position.y + mSpawnOffset);
			ball0.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.Horizontal, 110.0f);
			float speed = Random.Range(20.0f, 40.0f);
			// The spin speed is 20 to 40, and the sign picks clockwise or counter-clockwise with
			// equal chance.
			float direction = Random.Range(0, 2) == 0 ? 1 : -1;
			ball0.StartSpinMovement(speed * direction);
        } else if (nextSpawn == "energyball4") {
            EnergyBalls ball0 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
			ball0.transform.parent = enemyContainer.transform;
			ball0.transform.position = new Vector3(-90, avatar.transform.position.y + mSpawnOffset);
			ball0.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.Horizontal, 50f);
			float speed0 = Random.Range(20.0f, 40.0f);
			float direction0 = Random.Range(0, 2) == 0 ? 1 : -1;
			ball0.StartSpinMovement(speed0 * direction0);

			EnergyBalls ball1 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
			ball1.transform.parent = enemyContainer.transform;
			ball1.transform.position = new Vector3(90, avatar.transform.position.y + mSpawnOffset);
			ball1.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.Horizontal, 50.0f);
			// The second ball rolls its own speed and direction, so the two spinners can turn
			// opposite ways.
			speed0 = Random.Range(20.0f, 40.0f);
			direction0 = Random.Range(0, 2) == 0 ? 1 : -1;
			ball1.StartSpinMovement(speed0 * direction0);
		} else if (nextSpawn == "energyball5") {
			EnergyBalls ball0 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
			ball0.transform.parent = enemyContainer.transform;
			ball0.transform.position = new Vector3(0, avatar.transform.position.y + mSpawnOffset);
			ball0.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.Horizontal, 280.0f);
			ball0.StartExpandContractMovement(5.0f, 1.0f, 100.0f);
		} else if (nextSpawn == "energyball6") {
			EnergyBalls ball0 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
			ball0.transform.parent = enemyContainer.transform;
			ball0.transform.position = new Vector3(-110, avatar.transform.position.y + mSpawnOffset);
			ball0.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.RandomOrientation, 85.0f);
			
			EnergyBalls ball1 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
			ball1.transform.parent = enemyContainer.transform;
			ball1.transform.position = new Vector3(110, avatar.transform.position.y + mSpawnOffset);
			ball1.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.RandomOrientation, 85.0f);
		} else if (nextSpawn == "energyball7") {
			EnergyBalls ball0 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
			ball0.transform.parent = enemyContainer.transform;
			ball0.transform.position = new Vector3(Random.Range(-110f, 110f), avatar.transform.position.y + mSpawnOffset);
			ball0.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.RandomOrientation, 80.0f);
		} else if (nextSpawn == "energyball8") {
			EnergyBalls ball0 = GameObject.Instantiate(energyBallPrefab).GetComponent<EnergyBalls>();
			ball0.transform.parent = enemyContainer.transform;
			ball0.transform.position = new Vector3(Random.Range(-110f, 110f), avatar.transform.position.y + mSpawnOffset);
			ball0.SetupInitialPositions(EnergyBalls.EnergyBallInitialOrientation.RandomOrientation, 80.0f);
			ball0.StartExpandContractMovement(15.0f, 2.0f, 40f);
		}
    }

    private void SpawnRandomCoinPrefab(Vector3 origin, bool enableForces, bool big)
    {
        // A normal pattern is always drawn, and a big one replaces it when big is set.
        GameObject pattern = coinPatternPrefabs[Random.Range(0, coinPatternPrefabs.Length)];
		if (big) {
			pattern = bigCoinPatternPrefabs[Random.Range(0, bigCoinPatternPrefabs.Length)];
		}
		SpawnCoinPrefab(pattern, origin, enableForces);
    }

	private void SpawnCoinPrefab(GameObject prefab, Vector3 origin, bool enableForces)
	{
        // The prefab is only used as a layout template. Each of its children yields one pooled
        // coin at origin plus that child's local position.
        for (int i = 0; i < prefab.transform.childCount; ++i) {
            Transform child = prefab.transform.GetChild(i);
            GameObject go = coinPool.SpawnFromPool(collectibleContainer.transform);
			go.transform.position = origin + child.localPosition;
        }
	}

	private string RandomItemUsingCounter(string[] table)
	{
		// Convert all the counts into freqencies
		int[] frequencyTable = mFrequencyTable;
		// Entries with no counter count as 0.
		for (int i = 0; i < table.Length; ++i) {
			int count = 0;
			mSpawnCounters.TryGetValue(table[i], out count);
			frequencyTable[i] = count;
		}

		int max = int.MinValue;
		for (int i = 0; i < table.Length; ++i) {
			max = Mathf.Max(max, frequencyTable[i]);
		}
		// The +2 keeps every weight at least 2, so even the most-picked entry stays possible. With
		// counts 0, 4, 4 and 12, for example, max becomes 14 and the weights become 14, 10, 10 and
		// 2.
		max += 2;

		// Reverse the counts so that the least spawned items get the most
		for (int i = 0; i < table.Length; ++i) {
			frequencyTable[i] = max - frequencyTable[i];
		}

		// Square the counts to create progressively skewed probability
		for (int i = 0; i < table.Length; ++i) {
			// Continuing the example, the squares are 196, 100, 100 and 4. The cumulative totals
			// are 196, 296, 396 and 400, so the first entry wins 49% of draws and the last 1%.
			frequencyTable[i] = frequencyTable[i] * frequencyTable[i];
		}

		// Gather the total
		for (int i = 1; i < table.Length; ++i) {
			frequencyTable[i] += frequencyTable[i - 1];
		}
		int total = frequencyTable[table.Length - 1];

		// Select an item randomly using the frequency table
		int attempt = Random.Range(0, total);

		for (int i = 0; i < table.Length; ++i) {
			if (attempt < frequencyTable[i]) {
				// Recording the pick here is what shifts future draws away from this entry.
				IncrementSpawnCounter(table[i], 1);
				return table[i];
			}
		}

		return table[0];
	}

	private void AdjustCameraForAspectRatio(Camera camera)
	{
		float baseOrthographicSize = camera.orthographicSize;
		float designAspect = 1.775f;
		
		float currentAspect = (float) Screen.width / (float) Screen.height;
		
		// Orthographic size is half the view height, so scaling it by the design aspect divided by
		// the screen aspect keeps the horizontal extent constant. At base size 100 on a 4:3
		// screen, for example, the size becomes 100 × 1.775 / 1.333 ≈ 133.
		float adjustedSize = baseOrthographicSize * designAspect / currentAspect;
		
		camera.orthographicSize = adjustedSize;
	}
}
