// The start: builds scene "Main" in code as the Unity scene and its prefabs would (objects, wiring, placeholder art).
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the "Main" scene in code once Host calls the registered Build. Build sets up physics
/// layers and loads the unlockable and mission JSON. It then creates the cross-scene singletons
/// that do not exist yet, inactive prefab templates with their object pools, and three layered
/// orthographic cameras. Last come the level, a parallax background and the full UI canvas, all
/// wired into LevelDirector, Avatar and the menu components. The small helpers at the end create
/// every object, sprite, collider and label. They share two static caches: sprites by name and
/// placeholder textures by size. sPrefabs must be set before any template maker runs, because each
/// one parents its object under it.
/// </summary>
public static class MainScene
{
	// layers: 8 "Sky" (named by the engine), the rest by number; Background is seen by Parallax2Camera, Sky and FarBackground by Parallax3Camera
	const int kSky = 8, kAvatar = 9, kRocket = 10, kBackground = 11, kFarBackground = 12;
	// LevelDirector scales the cameras by 1.775 / (640 / 1136): 72 becomes 227, so a worm at the screen's bottom edge can reach the rascal
	const float kBaseOrthographicSize = 72f;
	/// <summary>
	/// Half the playfield width. The walls are 100 wide and centred at ±(145 + 50), so their inner
	/// faces sit exactly at x = ±145.
	/// </summary>
	const float kWallX = 145f;

	/// <summary>
	/// Base sound effect names. BuildPersistent appends every unlockable's extra SFX names that are
	/// not already here, so each name gets exactly one clip.
	/// </summary>
	static readonly string[] kEffects = {
		"Boing", "Bomb", "ButtonPress", "DestroyedEnemy", "DrumRoll", "EnergyBeamDeath", "GameOver3", "InvulnerableSandwormHit",
		"Laser1", "Laser2", "MissionComplete", "PlayPressed", "Powerdown", "PulseRifle", "RetroCoinCollect", "SandwormCharge",
		"SandwormGrowl", "SandwormHit", "Secret", "ShootingStar", "Tada"
	};

	/// <summary>
	/// Sprite cache keyed only by name. The first request fixes the size: after Spr("x", 16, 8), a
	/// later Spr("x") still returns the 16×8 sprite. Nothing in this class clears it.
	/// </summary>
	static Dictionary<string, Sprite> sSprites = new Dictionary<string, Sprite>();
	/// <summary>
	/// Placeholder textures shared by every sprite of the same size. The key packs width and height
	/// as w*100000 + h, so a 30×12 sprite uses key 3000012.
	/// </summary>
	static Dictionary<long, Texture2D> sTextures = new Dictionary<long, Texture2D>();
	/// <summary>
	/// The inactive "Prefabs" holder. Templates parented here are inactive in the hierarchy, so
	/// their components stay dormant until a pool or spawner copies them.
	/// </summary>
	static GameObject sPrefabs;

	public static void Register()
	{
		// Only registers the builder; the scene is built when Host invokes Build under the name
		// "Main".
		Host.RegisterScene("Main", Build);
	}

	public static void Build()
	{
		// Sprites use 1 pixel per unit (see Spr), so gravity is given in pixel-sized units per
		// second squared.
		Physics.gravity = new Vector3(0f, -600f, 0f);
		// Sky, Background and FarBackground objects are set to ignore collisions with all 32
		// layers, including themselves.
		for (int i = 0; i < 32; i++) {
			Physics.IgnoreLayerCollision(kSky, i);
			Physics.IgnoreLayerCollision(kBackground, i);
			Physics.IgnoreLayerCollision(kFarBackground, i);
		}
		// The player's own rockets pass through the avatar, and rockets pass through each other.
		Physics.IgnoreLayerCollision(kAvatar, kRocket);
		Physics.IgnoreLayerCollision(kRocket, kRocket);

		// Unlockables load first: BuildPersistent needs their SFX names, and their Spr calls come
		// first, so their sprite sizes are the ones that stay in the cache.
		UnlockableData.UnlockableItem[] items = LoadUnlockables();
		BuildPersistent(items);

		// UnlockableData receives the same array that BuildPersistent read.
		Obj("UnlockableData", null).AddComponent<UnlockableData>().items = items;
		DailyMissionRegistry registry = Obj("DailyMissionRegistry", null).AddComponent<DailyMissionRegistry>();
		registry.missions = LoadMissions();
		registry.coinRewardSprite = Spr("reward_coins");
		registry.coinMultiplierSprite = Spr("reward_coin_multiplier");
		registry.scoreMultiplierSprite = Spr("reward_score_multiplier");
		registry.achievementSprite = Spr("achievement");
		Obj("EMGameCenterService", null).AddComponent<EMGameCenterService>();
		Obj("IAPListener", null).AddComponent<IAPListener>();

		// The holder is deactivated and stored in sPrefabs before any Make* call, because every
		// template maker parents under sPrefabs.
		GameObject prefabs = Obj("Prefabs", null);
		prefabs.SetActive(false);
		sPrefabs = prefabs;
		// Shared templates: the explosion goes to rockets, the avatar and the intro menu; the beam
		// goes to both the chaser and the wall shooter.
		GameObject explosion = MakeExplosion();
		GameObject beam = MakeBeam();
		GameObject pools = Obj("Pools", null);
		// The blur pool must exist before the player rockets, whose MotionBlur draws from it.
		// Background rockets get no blur pool and so no MotionBlur.
		ObjectPool blurPool = Pool(pools, "MotionBlurPool", MakeBlurOrb());
		ObjectPool rocketPool = Pool(pools, "RocketPool", MakeRocket("Rocket", explosion, blurPool, kRocket));
		ObjectPool backgroundRocketPool = Pool(pools, "BackgroundRocketPool", MakeRocket("BackgroundRocket", explosion, null, kFarBackground));
		// One bolt template feeds both the lightning pool and the EnergyBalls' Lightning
		// component.
		GameObject bolt = Obj("LightningBolt", sPrefabs);
		bolt.AddComponent<LineRenderer>();
		Pool(pools, "LightningPool", bolt);
		ObjectPool coinPool = Pool(pools, "CoinPool", MakeCoin());
		ObjectPool popupPool = Pool(pools, "PointPopupPool", MakePointPopup());

		GameObject cameras = Obj("Cameras", null);
		// The main camera draws every layer except Sky, Background and FarBackground. A parallax
		// rate of 0 means it gets no ParallaxCamera.
		Camera main = MakeCamera("Main Camera", cameras, ~((1 << kSky) | (1 << kBackground) | (1 << kFarBackground)), 0f);
		main.gameObject.tag = "MainCamera";
		main.gameObject.AddComponent<CameraShaker>();
		MakeCamera("Parallax2Camera", cameras, 1 << kBackground, 0.5f);
		MakeCamera("Parallax3Camera", cameras, (1 << kSky) | (1 << kFarBackground), 0.25f);

		GameObject scene = Obj("Scene", null);
		LevelDirector director = scene.AddComponent<LevelDirector>();
		// A 400×800 white sprite at sorting order 100 covers the playfield above the other
		// sprites. It starts inactive and is handed to the avatar.
		GameObject darkener = Obj("DeathScreenDarkener", scene);
		SR(darkener, "white", 400, 800, 100);
		darkener.SetActive(false);
		// The player starts at the origin on the avatar layer; MakeAvatar applies that layer to
		// all its children.
		Avatar avatar = MakeAvatar("Avatar", scene, 0f, 0f, kAvatar, rocketPool, backgroundRocketPool, blurPool);
		avatar.explosionPrefab = explosion;
		avatar.deathScreenDarkener = darkener;
		avatar.GetComponent<MotionBlur>().enabled = false;
		// The collider sits on the avatar root, so it takes the layer already set and the physics
		// rules above.
		Box(avatar.gameObject, 24f, 24f);

		director.avatar = avatar.gameObject;
		director.cameraContainer = cameras;
		director.coinPool = coinPool;
		director.enemyContainer = Obj("Enemies", scene);
		director.collectibleContainer = Obj("Collectibles", scene);
		director.lightningContainer = Obj("LightningContainer", scene);
		director.chaserPrefab = MakeChaser(beam);
		director.wallShooterPrefab = MakeWallShooter(beam);
		director.energyBallPrefab = MakeEnergyBalls(bolt);
		// Each pattern holds CoinSpot children at these offsets. Pattern0 is a row at x = -60..60
		// in steps of 30. Pattern2 is a diamond: (0,0), (-25,25), (25,25), (0,50). Pattern3 is a
		// V, since |i-2|*25 gives y = 50, 25, 0, 25, 50.
		director.coinPatternPrefabs = new GameObject[] {
			Pattern("CoinPattern0", 5, i => new Vector2(-60f + 30f * i, 0f)),
			Pattern("CoinPattern1", 5, i => new Vector2(0f, 30f * i)),
			Pattern("CoinPattern2", 4, i => new Vector2(i == 1 ? -25f : i == 2 ? 25f : 0f, i == 3 ? 50f : i == 0 ? 0f : 25f)),
			Pattern("CoinPattern3", 5, i => new Vector2(-60f + 30f * i, Mathf.Abs(i - 2) * 25f)),
			Pattern("CoinPattern4", 3, i => new Vector2(0f, 25f * i)),
		};
		// BigCoinPattern0 is a 5×3 grid; for example i = 7 gives (0, 30). Pattern1 places 12
		// points every 30° on a circle of radius 60 centred at (0, 60). Pattern2 zig-zags with x =
		// 40·sin(i), i in radians, climbing 30 per coin.
		director.bigCoinPatternPrefabs = new GameObject[] {
			Pattern("BigCoinPattern0", 15, i => new Vector2(-60f + 30f * (i % 5), 30f * (i / 5))),
			Pattern("BigCoinPattern1", 12, i => new Vector2(Mathf.Cos(i * Mathf.PI / 6f) * 60f, 60f + Mathf.Sin(i * Mathf.PI / 6f) * 60f)),
			Pattern("BigCoinPattern2", 10, i => new Vector2(Mathf.Sin(i) * 40f, 30f * i)),
		};

		// A single collect effect template shared by all six stars.
		GameObject starCollected = Effect("StarCollected", "shooting_star_collected", 24);
		GameObject stars = Obj("ShootingStars", director.collectibleContainer);
		// Flat (x, y) pairs giving six stars, from y = 160 up to y = 8800.
		float[] starSpots = { 60f, 160f, -80f, 1500f, 90f, 3200f, -40f, 5000f, 70f, 7000f, -90f, 8800f };
		for (int i = 0; i < starSpots.Length; i += 2) {
			GameObject mover = Obj("ShootingStar", stars, starSpots[i], starSpots[i + 1]);
			ConstantTranslation move = mover.AddComponent<ConstantTranslation>();
			// Each star drifts toward the other side and slightly down: one starting at x = 60
			// moves left, one at x = -80 moves right.
			move.direction = new Vector3(starSpots[i] > 0f ? -1f : 1f, -0.2f, 0f);
			move.speed = 10f;
			GameObject star = Obj("Star", mover);
			SR(star, "shooting_star", 16, 16, 8);
			// The trigger and the ShootingStar component sit on a child of the sprite. The
			// collectable area is 20×20 around a 16×16 image.
			GameObject starCollider = Obj("StarCollider", star);
			Box(starCollider, 20f, 20f).isTrigger = true;
			starCollider.AddComponent<ShootingStar>().collectedPrefab = starCollected;
		}

		GameObject worms = Obj("Worms", scene);
		director.wormContainer = worms;
		Material wormMaterial = Mat("Sandworm"), wormAltMaterial = Mat("SandwormCharging");
		// Three foreground worms wait below the ground at x = -100, 0 and 100, y = -700. Their
		// alternate material is the charging one.
		for (int i = 0; i < 3; i++) {
			MakeWorm("Sandworm", worms, -100f + 100f * i, -700f, false, director, wormMaterial, wormAltMaterial);
		}
		GameObject walls = Obj("Walls", scene);
		director.wallContainer = walls;
		// Each wall spans y = -1000..11000 (12000 tall, centred at 5000). The ground spans x =
		// -200..200 and y = -60..-20.
		Box(SR(Obj("WallLeft", walls, -kWallX - 50f, 5000f), "wall", 100, 12000).gameObject, 100f, 12000f);
		Box(SR(Obj("WallRight", walls, kWallX + 50f, 5000f), "wall", 100, 12000).gameObject, 100f, 12000f);
		Box(SR(Obj("Ground", walls, 0f, -40f), "ground", 400, 40).gameObject, 400f, 40f);

		// The background needs the rocket and blur pools, and the UI needs the avatar and
		// explosion, so both are built last.
		BuildBackground(director, backgroundRocketPool, rocketPool, blurPool);
		BuildUI(director, avatar, explosion, popupPool);
	}

	// ==================== persistent objects and data

	static void BuildPersistent(UnlockableData.UnlockableItem[] items)
	{
		// Each singleton is created only when its static instance is null, so building the scene
		// again keeps the existing ones.
		if (GameData.instance == null) {
			Keep("GameData").AddComponent<GameData>();
		}
		if (Game.instance == null) {
			Keep("Game").AddComponent<Game>();
		}
		if (SoundManager.instance == null) {
			// Keeps kEffects order, then appends unlockable names in item order and skips
			// duplicates. Each item's associatedSFX must be an array.
			List<string> names = new List<string>(kEffects);
			foreach (UnlockableData.UnlockableItem item in items) {
				foreach (string sfx in item.associatedSFX) {
					if (!names.Contains(sfx)) {
						names.Add(sfx);
					}
				}
			}
			SoundManager sound = Keep("SoundManager").AddComponent<SoundManager>();
			// Every effect becomes a 0.5 s mono clip (22050 samples at 44100 Hz) carrying the
			// effect's name.
			sound.effects = names.ConvertAll(n => AudioClip.Create(n, 22050, 1, 44100, false)).ToArray();
			sound.music = new AudioClip[4];
			for (int i = 0; i < 4; i++) {
				// Index 0 is "MenuTheme"; indices 1 to 3 become "GameTheme1" to "GameTheme3". Each
				// is 90 s of stereo at 44100 Hz.
				sound.music[i] = AudioClip.Create(i == 0 ? "MenuTheme" : "GameTheme" + i, 44100 * 90, 2, 44100, false);
			}
		}
		if (IAPManager.instance == null) {
			Keep("IAPManager").AddComponent<IAPManager>();
		}
	}

	/// <summary>
	/// Creates a root object marked DontDestroyOnLoad, so it survives later scene loads.
	/// </summary>
	static GameObject Keep(string name)
	{
		GameObject go = new GameObject(name);
		UnityEngine.Object.DontDestroyOnLoad(go);
		return go;
	}

	static DailyMission[] LoadMissions()
	{
		// Reads the "Missions" text asset from Resources. IncludeFields lets the serializer fill
		// public fields as well as properties. A missing "missions" key makes GetProperty throw.
		using (JsonDocument doc = JsonDocument.Parse(Resources.Load<TextAsset>("Missions").text)) {
			return doc.RootElement.GetProperty("missions").Deserialize<DailyMission[]>(new JsonSerializerOptions { IncludeFields = true });
		}
	}

	static UnlockableData.UnlockableItem[] LoadUnlockables()
	{
		List<UnlockableData.UnlockableItem> items = new List<UnlockableData.UnlockableItem>();
		// Each item needs every property read below. GetProperty throws on a missing one, and
		// Enum.Parse throws on a type name that is not in UnlockableItemType.
		using (JsonDocument doc = JsonDocument.Parse(Resources.Load<TextAsset>("Unlockables").text)) {
			foreach (JsonElement e in doc.RootElement.GetProperty("items").EnumerateArray()) {
				UnlockableData.UnlockableItem item = new UnlockableData.UnlockableItem();
				item.identifier = e.GetProperty("identifier").GetInt32();
				item.type = (UnlockableData.UnlockableItemType) Enum.Parse(typeof(UnlockableData.UnlockableItemType), e.GetProperty("type").GetString());
				item.rarity = e.GetProperty("rarity").GetInt32();
				item.nameKey = e.GetProperty("nameKey").GetString();
				bool character = item.type == UnlockableData.UnlockableItemType.Character;
				// Characters use 32×32 sprites. Other items use 30×12 for the main sprite and 16×8
				// for associated ones, matching the launcher sizes used elsewhere.
				item.sprite = character ? Spr(e.GetProperty("sprite").GetString()) : Spr(e.GetProperty("sprite").GetString(), 30, 12);
				List<Sprite> sprites = new List<Sprite>();
				foreach (JsonElement s in e.GetProperty("associatedSprites").EnumerateArray()) {
					sprites.Add(character ? Spr(s.GetString()) : Spr(s.GetString(), 16, 8));
				}
				item.associatedSprites = sprites.ToArray();
				// The SFX array is copied as-is; BuildPersistent later merges these names into the
				// sound list.
				item.associatedSFX = e.GetProperty("associatedSFX").Deserialize<string[]>();
				item.specialUnlockLink = e.GetProperty("specialUnlockLink").GetString();
				item.specialUnlockGameName = e.GetProperty("specialUnlockGameName").GetString();
				item.specialUnlockCreator = e.GetProperty("specialUnlockCreator").GetString();
				items.Add(item);
			}
		}
		return items.ToArray();
	}

	// ==================== prefabs (under the inactive "Prefabs" holder)

	static GameObject MakeExplosion()
	{
		GameObject explosion = Obj("Explosion", sPrefabs);
		Sprite[] alternates = new Sprite[9];
		for (int i = 0; i < 9; i++) {
			// Indices 0–2 are "explosion_0".."explosion_2". Indices 3–8 use i/3 and i%3, which
			// gives "explosion_alt1_0" through "explosion_alt2_2".
			alternates[i] = Spr(i < 3 ? "explosion_" + i : "explosion_alt" + (i / 3) + "_" + (i % 3), 24, 24);
		}
		for (int i = 0; i < 3; i++) {
			// Three parts use the first three sprites: part 0 at (-8,0), part 1 at (0,8), part 2
			// at (8,0).
			Obj("ExplosionPart" + i, explosion, (i - 1) * 8f, (i % 2) * 8f).AddComponent<SpriteRenderer>().sprite = alternates[i];
		}
		explosion.AddComponent<SimpleExplosion>().alternateSprites = alternates;
		// A single non-looping 0.5 s state that raises "OnAnimationFinished" with parameter 0 at
		// its end.
		Anim(explosion, "explosion", 0.5f, false, "OnAnimationFinished", 0);
		explosion.AddComponent<DestroyOnAnimationFinished>();
		return explosion;
	}

	static GameObject Effect(string name, string sprite, int size)
	{
		// An effect template: a square sprite at order 9 and a non-looping 0.3 s state named after
		// the effect.
		GameObject effect = Obj(name, sPrefabs);
		SR(effect, sprite, size, size, 9);
		Anim(effect, name, 0.3f, false, "OnAnimationFinished", 0);
		effect.AddComponent<DestroyOnAnimationFinished>();
		return effect;
	}

	static GameObject MakeBlurOrb()
	{
		GameObject orb = Obj("MotionBlurOrb", sPrefabs);
		// The renderer is left without a sprite; MotionBlur is handed a sprite renderer to copy
		// from.
		orb.AddComponent<SpriteRenderer>();
		orb.AddComponent<Fade>().duration = 0.2f;
		orb.AddComponent<DestroyWhenFadedOut>();
		return orb;
	}

	static GameObject MakeRocket(string name, GameObject explosion, ObjectPool blurPool, int layer)
	{
		GameObject rocket = Obj(name, sPrefabs);
		// The sprite and collider are children, so the rocket's layer has to be applied
		// recursively at the end.
		SpriteRenderer sprite = SR(Obj("RocketSprite", rocket), "rocket_0", 16, 8, 5);
		Box(Obj("RocketCollider", rocket), 10f, 6f);
		rocket.AddComponent<Rigidbody>().useGravity = false;
		Rocket component = rocket.AddComponent<Rocket>();
		component.explosionPrefab = explosion;
		component.sprite = sprite;
		rocket.AddComponent<ConstantTranslation>().speed = 500f;
		// Only the player's rockets get a blur pool (see Build), so background rockets skip
		// MotionBlur.
		if (blurPool != null) {
			MotionBlur blur = rocket.AddComponent<MotionBlur>();
			blur.spriteRenderer = sprite;
			blur.motionBlurPool = blurPool;
		}
		rocket.AddComponent<DestroyOnImpact>();
		rocket.AddComponent<DestroyWhenOffscreen>().interestedRenderer = sprite;
		// Applied last so that every child created above is included.
		SetLayer(rocket, layer);
		return rocket;
	}

	static GameObject MakeCoin()
	{
		GameObject coin = Obj("Coin", sPrefabs);
		SR(coin, "coin", 16, 16, 6);
		Box(coin, 16f, 16f).isTrigger = true;
		// The collect effect template is created inside this call, so each MakeCoin call makes its
		// own copy.
		coin.AddComponent<Coin>().collectedPrefab = Effect("CoinCollected", "coin_collected", 20);
		coin.AddComponent<DestroyWhenBelowAvatar>();
		return coin;
	}

	static GameObject MakePointPopup()
	{
		GameObject popup = UI("PointPopup", sPrefabs, 0f, 0f, 200f, 40f);
		PointPopup component = popup.AddComponent<PointPopup>();
		// The shadow is created first and offset by (2,-2). As the earlier sibling, uGUI draws it
		// behind the label.
		component.labelShadow = Label("PointPopupShadow", popup, 2f, -2f, null, 200f);
		component.label = Label("PointPopupText", popup, 0f, 0f, null, 200f);
		return popup;
	}

	static GameObject MakeBeam()
	{
		GameObject beam = Obj("Beam", sPrefabs);
		beam.AddComponent<CurveMeshGenerator>().width = 3f;
		Beam component = beam.AddComponent<Beam>();
		component.beamRenderer = beam.AddComponent<MeshRenderer>();
		component.beamRenderer.sharedMaterial = Mat("Beam");
		// A 1×7 collider; its stretching along the beam is left to Beam.
		component.boxCollider = Box(beam, 1f, 7f);
		component.head = SR(Obj("BeamHead", beam), "beam_head", 12, 12, 12).gameObject;
		return beam;
	}

	static GameObject MakeChaser(GameObject beam)
	{
		GameObject chaser = Obj("Chaser", sPrefabs);
		Box(chaser, 28f, 28f);
		Chaser component = chaser.AddComponent<Chaser>();
		component.chaseSpeed = 100f;
		// The chaser holds the Beam component of the shared template, not a copy.
		component.beamPrefab = beam.GetComponent<Beam>();
		component.mainSprite = SR(Obj("chase_a", chaser), "chase_a", 32, 32, 2);
		component.centerSprite = SR(Obj("chase_a_center", chaser), "chase_a_center", 12, 12, 3);
		GameObject prep = Obj("FirePrep", chaser);
		component.firePrepSystem = prep.AddComponent<ParticleSystem>();
		// The particle object starts inactive.
		prep.SetActive(false);
		chaser.AddComponent<Hazard>();
		chaser.AddComponent<MotionBlur>().spriteRenderer = component.mainSprite;
		return chaser;
	}

	static GameObject MakeWallShooter(GameObject beam)
	{
		GameObject shooter = Obj("BeamCannon", sPrefabs);
		Box(shooter, 70f, 40f);
		BeamCannon cannon = shooter.AddComponent<BeamCannon>();
		cannon.beamPrefab = beam.GetComponent<Beam>();
		// Variant 1 sits at y = 0 and starts active. Variant 2 is the alternate art 10 lower and
		// starts inactive. Each walker has an idle loop of 0.5 s and a 0.3 s "fire" state that
		// ends with "OnAnimationFinished" carrying "fire".
		for (int i = 1; i <= 2; i++) {
			GameObject variant = Obj("Variant" + i, shooter);
			GameObject walker = Obj("WallWalker", variant, 0f, i == 1 ? 0f : -10f);
			SR(walker, i == 1 ? "wall_walker" : "wall_walker_alt", 80, 40, 4);
			Animator animator = Anim(walker, "wall_walker_idle", 0.5f, true);
			animator.AddState("wall_walker_fire", 0.3f, false, "OnAnimationFinished", "fire");
			walker.AddComponent<SimpleAnimationListener>();
			if (i == 1) {
				cannon.variant1Container = variant;
			}
			else {
				cannon.variant2Container = variant;
				variant.SetActive(false);
			}
		}
		shooter.AddComponent<Hazard>();
		return shooter;
	}

	static GameObject MakeEnergyBalls(GameObject bolt)
	{
		GameObject balls = Obj("EnergyBalls", sPrefabs);
		SR(Obj("Ball0", balls, -20f, 0f), "energy_ball", 20, 20, 7);
		SR(Obj("Ball1", balls, 20f, 0f), "energy_ball", 20, 20, 7);
		// The glow collider is 40 wide, spanning from one ball's centre at x = -20 to the other's
		// at x = 20.
		Box(SR(Obj("EnergyBeam", balls), "energy_beam_glow", 8, 8, 6).gameObject, 40f, 6f);
		balls.AddComponent<EnergyBalls>();
		balls.AddComponent<Lightning>().lightningPrefab = bolt;
		balls.AddComponent<Hazard>();
		return balls;
	}

	/// <summary>
	/// A pattern is just empty children whose local positions mark where coins go; count fixes how
	/// many.
	/// </summary>
	static GameObject Pattern(string name, int count, Func<int, Vector2> spot)
	{
		GameObject pattern = Obj(name, sPrefabs);
		for (int i = 0; i < count; i++) {
			Vector2 p = spot(i);
			Obj("CoinSpot", pattern, p.x, p.y);
		}
		return pattern;
	}

	// ==================== scene objects

	static ObjectPool Pool(GameObject parent, string name, GameObject prefab)
	{
		// The pool lives on its own child of "Pools" and keeps the template given to it.
		ObjectPool pool = Obj(name, parent).AddComponent<ObjectPool>();
		pool.objectPrefab = prefab;
		return pool;
	}

	static Camera MakeCamera(string name, GameObject parent, int mask, float parallax)
	{
		GameObject go = Obj(name, parent);
		// z = -10 keeps the camera in front of everything, since Obj places all objects at z = 0.
		go.transform.position = new Vector3(0f, 0f, -10f);
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = kBaseOrthographicSize;
		camera.cullingMask = mask;
		// Only the two background cameras get a ParallaxCamera; their rates are 0.5 and 0.25.
		if (parallax > 0f) {
			go.AddComponent<ParallaxCamera>().parallaxRate = parallax;
		}
		return camera;
	}

	static Avatar MakeAvatar(string name, GameObject parent, float x, float y, int layer, ObjectPool rockets, ObjectPool backgroundRockets, ObjectPool blurPool)
	{
		GameObject go = Obj(name, parent, x, y);
		// The launcher draws at order 21, just above the character at 20. RocketSpawn sits 24
		// units along the launcher's x axis.
		SpriteRenderer sprite = SR(Obj(name + "Sprite", go), "character_0", 32, 32, 20);
		GameObject launcher = Obj("RocketLauncher", go);
		SpriteRenderer launcherSprite = SR(launcher, "launcher_0", 30, 12, 21);
		Obj("RocketSpawn", launcher, 24f, 0f);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.drag = 0.5f;
		body.angularDrag = 5f;
		Avatar avatar = go.AddComponent<Avatar>();
		avatar.rocketLauncher = launcher;
		avatar.avatarSprite = sprite;
		avatar.launcherSprite = launcherSprite;
		avatar.rocketPool = rockets;
		avatar.backgroundRocketPool = backgroundRockets;
		MotionBlur blur = go.AddComponent<MotionBlur>();
		blur.interestedRigidbody = body;
		blur.spriteRenderer = sprite;
		blur.motionBlurPool = blurPool;
		blur.recreationDelay = 0.05f;
		// Applied last so the sprite and launcher children share the layer.
		SetLayer(go, layer);
		return avatar;
	}

	static Sandworm MakeWorm(string name, GameObject parent, float x, float y, bool background, LevelDirector director, Material standard, Material alternate)
	{
		GameObject go = Obj(name, parent, x, y);
		GameObject head = Obj("Head", go);
		SR(head, "sandworm_head", 24, 24, 10);
		// The head loops a 0.6 s state and also has a 0.3 s looping alternate state.
		Anim(head, "sandwormhead", 0.6f, true).AddState("sandwormheadalt", 0.3f, true);
		go.AddComponent<CurveMeshGenerator>().width = 8f;
		go.AddComponent<MeshRenderer>().sharedMaterial = standard;
		Rigidbody body = go.AddComponent<Rigidbody>();
		// Kinematic with no gravity, so physics never moves the worm; its position is left to
		// script.
		body.isKinematic = true;
		body.useGravity = false;
		Sandworm worm = go.AddComponent<Sandworm>();
		worm.head = head.transform;
		worm.background = background;
		worm.levelDirector = director;
		worm.standardMaterial = standard;
		worm.alternateMaterial = alternate;
		// Only foreground worms can hit anything. They get a 20×20 head box and an inactive
		// capsule template along the x axis (direction 0), radius 8 and length 30. Background
		// worms get no collider at all.
		if (!background) {
			Box(head, 20f, 20f);
			GameObject template = Obj("BodyColliderTemplate", go);
			CapsuleCollider capsule = template.AddComponent<CapsuleCollider>();
			capsule.radius = 8f;
			capsule.height = 30f;
			capsule.direction = 0;
			template.AddComponent<SandwormBodyCollider>().sandworm = worm;
			template.SetActive(false);
			worm.capsuleColliderTemplate = template;
		}
		return worm;
	}

	static void BuildBackground(LevelDirector director, ObjectPool backgroundRockets, ObjectPool rockets, ObjectPool blurPool)
	{
		GameObject background = Obj("Background", null);

		// Parallax3Camera sees y -227..227 at the start and 2123..2577 at the loop: city strips from -300, space from 2100
		GameObject sky = Obj("Sky", background, 0f, 1200f);
		SkyBuilder builder = sky.AddComponent<SkyBuilder>();
		// The trigger spans y = -300..2700 around the sky's y of 1200.
		builder.boxCollider = Box(sky, 330f, 3000f);
		builder.boxCollider.isTrigger = true;
		builder.citySkySprite = Spr("sky_city", 330, 400);
		builder.normalSkySprite = Spr("sky_normal", 330, 400);
		builder.spaceSprite = Spr("sky_space", 330, 400);
		builder.normalMaterial = Mat("Sky");
		builder.transitionMaterial = Mat("SkyTransition");

		GameObject sun = Obj("Sun", background, -70f, 150f);
		SR(sun, "sun", 48, 48, -50);
		// The rays draw just behind the sun (-51 against -50) and rotate at speed 10.
		SR(Obj("SunRays", sun), "sun_rays", 96, 96, -51).gameObject.AddComponent<ConstantRotation>().speed = 10f;
		Obj("Shield", sun).AddComponent<Shield>().gameObject.AddComponent<LineRenderer>();

		GameObject ballAndChain = Obj("BallAndChain", background, -200f, 60f);
		GameObject chain = Obj("Chain", ballAndChain);
		SR(chain, "chain", 40, 6, -40);
		// The ball hangs at the chain's end, 24 units along it, and spins opposite to the sun
		// rays.
		SR(Obj("Ball", chain, 24f, 0f), "ball", 16, 16, -40).gameObject.AddComponent<ConstantRotation>().speed = -90f;
		ballAndChain.AddComponent<BallAndChain>().chainRoot = chain;

		for (int i = 0; i < 12; i++) {
			// x = -100 + (i*73) % 200 scatters the clouds: i = 0..3 gives -100, -27, 46, -81. They
			// are spaced 400 apart upward from y = 120, and every other one is slow.
			GameObject cloud = Obj("Cloud", background, -100f + (i * 73) % 200, 120f + 400f * i);
			RepeatedlyScrolls scrolls = cloud.AddComponent<RepeatedlyScrolls>();
			scrolls.spriteRenderer = SR(cloud, "cloud", 80, 40, -30);
			scrolls.slow = i % 2 == 0;
		}

		List<GameObject> sidePeekaboos = new List<GameObject>();
		for (int i = 0; i < 10; i++) {
			// Every third one (i = 2, 5, 8) is a side peeker at x = -155. That is 10 past the left
			// wall's inner face, so it peeks right by 50. The rest peek up by 40 at x = -90 +
			// (i*61) % 180; i = 1 gives -29.
			bool side = i % 3 == 2;
			GameObject peekaboo = Obj("Peekaboo", background, side ? -kWallX - 10f : -90f + (i * 61) % 180, 250f + 450f * i);
			Peakaboo component = peekaboo.AddComponent<Peakaboo>();
			component.levelDirector = director;
			component.direction = side ? Vector3.right : Vector3.up;
			component.peakAmount = side ? 50f : 40f;
			SR(Obj("PeekabooCharacter", peekaboo), "character_0", 32, 32, side ? 1 : -20).gameObject.AddComponent<RandomAvatarSprite>();
			if (side) {
				sidePeekaboos.Add(peekaboo);
			}
		}

		Material wormMaterial = Mat("Sandworm");
		for (int i = 0; i < 4; i++) {
			// Four background worms at x = -90, -30, 30 and 90 use one material for both slots.
			MakeWorm("BackgroundSandworm", background, -90f + 60f * i, -260f, true, director, wormMaterial, wormMaterial);
		}

		// The rascal is built like the player, but on the background layer and fed from the
		// player's rocket pool as well as the background one.
		Avatar rascal = MakeAvatar("BackgroundRascal", background, 40f, 60f, kBackground, rockets, backgroundRockets, blurPool);
		rascal.aiControlled = true;
		rascal.avatarSprite.gameObject.AddComponent<RandomAvatarSprite>();
		rascal.GetComponent<Rigidbody>().useGravity = false;
		// each shot pushes it with the player's force: heavy and damped, it drifts about a unit a shot and stays in view
		rascal.GetComponent<Rigidbody>().drag = 10f;
		rascal.GetComponent<Rigidbody>().mass = 40f;
		rascal.GetComponent<MotionBlur>().enabled = false;
		// Order matters here. This recursive call first puts everything under Background, the
		// rascal included, on kBackground. The three lines after it then override the rascal to
		// FarBackground and the sky root to Sky.
		SetLayer(background, kBackground);
		SetLayer(rascal.gameObject, kFarBackground);
		sky.layer = kSky;
		// The side peekers go to layer 0, which the main camera draws, so they show at gameplay
		// depth beside the wall.
		foreach (GameObject peekaboo in sidePeekaboos) {
			SetLayer(peekaboo, 0);
		}
	}

	// ==================== the canvas "GameplayUI" and its menus

	static void BuildUI(LevelDirector director, Avatar avatar, GameObject explosion, ObjectPool popupPool)
	{
		// A 640×1136 canvas centred at (320, 568), so its lower-left corner lands on the origin.
		GameObject canvas = UI("GameplayUI", null, 320f, 568f, 640f, 1136f);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<GraphicRaycaster>();
		Obj("EventSystem", null).AddComponent<EventSystem>();
		GameplayUI ui = canvas.AddComponent<GameplayUI>();
		ui.pointPopupPool = popupPool;

		// Created first so that later siblings, the menus, draw on top of it. It is 60% black and
		// starts hidden.
		GameObject panel = UI("BackgroundPanel", canvas, 0f, 0f, 640f, 1136f);
		panel.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.6f);
		Img("PanelCoinIcon", panel, -250f, 520f, "coin", 16, 16);
		ui.panelCoinLabelShadow = Label("PanelCoinsShadow", panel, -148f, 518f);
		ui.panelCoinLabel = Label("PanelCoins", panel, -150f, 520f);
		panel.SetActive(false);
		ui.backgroundPanel = panel;

		GameObject tutorial = UI("Tutorial", canvas, 0f, 250f, 600f, 120f);
		tutorial.AddComponent<CanvasGroup>();
		Label("TutorialShadow", tutorial, 2f, -2f, null, 600f);
		Label("TutorialText", tutorial, 0f, 0f, null, 600f);
		tutorial.SetActive(false);
		ui.tutorial = tutorial;

		// The HUD needs no background panel and does not block gameplay; every later menu except
		// the intro sets both flags.
		GameObject hud = NewMenu(canvas, "HUD", false, false);
		Img("CoinIcon", hud, -290f, 520f, "coin", 16, 16);
		ui.coinLabelShadow = Label("CoinsShadow", hud, -178f, 518f);
		ui.coinLabel = Label("Coins", hud, -180f, 520f);
		// Both coin labels start at "0" so the shadow matches the text before any update.
		ui.coinLabelShadow.text = ui.coinLabel.text = "0";
		ui.scoreLabelShadow = Label("ScoreShadow", hud, 2f, 478f);
		ui.scoreLabel = Label("Score", hud, 0f, 480f);
		Btn("Pause", hud, 270f, 520f, ui.OnPausePressed);
		Btn("LowerRendering", hud, 270f, -520f, ui.OnDecreaseRenderingPressed);
		GameObject alert = UI("SnakeAlert", hud, 0f, -450f, 64f, 64f);
		SnakeAlert snakeAlert = alert.AddComponent<SnakeAlert>();
		snakeAlert.image = Img("SnakeAlertImage", alert, 0f, 0f, "snake_alert", 48, 48);
		// Keyed labels get a Localized component holding the bracketed key.
		Label("SnakeAlertText", alert, 0f, -40f, "[SNAKE_ALERT]", 200f);
		alert.SetActive(false);
		director.snakeAlert = snakeAlert;

		GameObject intro = NewMenu(canvas, "MenuIntro", false, true);
		intro.AddComponent<CanvasGroup>();
		MenuIntro menuIntro = intro.AddComponent<MenuIntro>();
		menuIntro.avatar = avatar;
		menuIntro.explosionPrefab = explosion;
		Img("Logo", intro, 0f, 320f, "logo", 400, 200);
		GameObject info = UI("InfoDisplay", intro, 0f, 150f, 400f, 60f);
		InfoDisplay infoDisplay = info.AddComponent<InfoDisplay>();
		// The coin and high-score groups overlap at the same spot, each with its own CanvasGroup
		// for fading.
		GameObject coinInfo = UI("CoinInfo", info, 0f, 0f, 400f, 60f);
		infoDisplay.coinContainer = coinInfo.AddComponent<CanvasGroup>();
		Img("CoinInfoIcon", coinInfo, -80f, 0f, "coin", 16, 16);
		infoDisplay.coinText = Label("CoinInfoText", coinInfo, 0f, 0f, null, 120f);
		GameObject highScoreInfo = UI("HighScoreInfo", info, 0f, 0f, 400f, 60f);
		infoDisplay.highScoreContainer = highScoreInfo.AddComponent<CanvasGroup>();
		infoDisplay.highScoreText = Label("HighScoreText", highScoreInfo, 0f, 0f);
		GameObject buttons = UI("Buttons", intro, 0f, -150f, 640f, 600f);
		buttons.AddComponent<CanvasGroup>();
		Btn("Play", buttons, 0f, 150f, menuIntro.OnPlayPressed, "[PLAY]");
		Btn("Customize", buttons, 0f, 50f, menuIntro.OnCustomizePressed, "[CUSTOMIZE]");
		Btn("Missions", buttons, 0f, -50f, menuIntro.OnAwardsPressed, "[MISSIONS]");
		Btn("Options", buttons, -150f, -150f, menuIntro.OnOptionsPressed, "[OPTIONS]");
		Btn("Everyplay", buttons, 150f, -150f, menuIntro.OnEveryplayPressed, "[EVERYPLAY]");

		GameObject defeat = NewMenu(canvas, "MenuDefeat", true, true);
		MenuDefeat menuDefeat = defeat.AddComponent<MenuDefeat>();
		menuDefeat.fadeIn = defeat.AddComponent<CanvasGroup>();
		menuDefeat.coinSprite = Spr("coin", 16, 16);
		Label("Title", defeat, 0f, 400f, "[GAME_OVER]");
		menuDefeat.scoreLabel = Label("ScoreLabel", defeat, 0f, 300f);
		menuDefeat.totalCoinsLabel = Label("TotalCoins", defeat, 0f, 240f);
		// Four offer buttons. The two unlock buttons have no key, so they get a plain child label
		// named "Text" without Localized.
		menuDefeat.offers = new GameObject[] {
			Btn("WatchAd", defeat, 0f, 120f, menuDefeat.OnWatchAdPressed, "[WATCH_AD]").gameObject,
			Btn("Replay", defeat, 0f, 20f, menuDefeat.OnEveryplaySharePressed, "[EVERYPLAY]").gameObject,
			Btn("UnlockCharacter", defeat, 0f, -80f, menuDefeat.OnUnlockCharacterPressed, null, "Text").gameObject,
			Btn("UnlockLauncher", defeat, 0f, -180f, menuDefeat.OnUnlockLauncherPressed, null, "Text").gameObject,
		};
		Btn("Again", defeat, 0f, -300f, menuDefeat.OnAgainPressed, "[AGAIN]");
		Btn("Menu", defeat, -160f, -400f, menuDefeat.OnReturnToMenuPressed, "[MENU]");
		Btn("Share", defeat, 160f, -400f, menuDefeat.OnSharePressed, "[SHARE]");

		GameObject pause = NewMenu(canvas, "MenuPause", true, true);
		MenuPause menuPause = pause.AddComponent<MenuPause>();
		Label("Title", pause, 0f, 400f, "[PAUSED]");
		Btn("Resume", pause, 0f, 150f, menuPause.OnResumePressed, "[RESUME]");
		Btn("Missions", pause, 0f, 50f, menuPause.OnDailiesPressed, "[MISSIONS]");
		Btn("Options", pause, 0f, -50f, menuPause.OnOptionsPressed, "[OPTIONS]");
		Btn("Menu", pause, 0f, -150f, menuPause.OnReturnToMenuPressed, "[MENU]");

		// Two menus with identical contents, each with its own MenuOptions component, differing
		// only by name.
		foreach (string name in new string[] { "MenuOptionsAndroid", "MenuOptions" }) {
			GameObject options = NewMenu(canvas, name, true, true);
			MenuOptions menuOptions = options.AddComponent<MenuOptions>();
			Label("Title", options, 0f, 400f, "[OPTIONS]");
			Btn("ButtonMusic", options, 0f, 250f, menuOptions.OnMusicPressed, "[MUSIC]");
			Btn("ButtonSFX", options, 0f, 150f, menuOptions.OnSFXPressed, "[SFX]");
			Btn("Notifications", options, 0f, 50f, menuOptions.OnNotificationsPressed, "[NOTIFICATIONS]");
			Btn("Credits", options, 0f, -50f, menuOptions.OnCreditsPressed, "[CREDITS]");
			Btn("Restore", options, 0f, -150f, menuOptions.OnRestorePressed, "[RESTORE]");
			Btn("Close", options, 250f, 450f, menuOptions.OnClosePressed, "[CLOSE]");
		}

		GameObject credits = NewMenu(canvas, "MenuCredits", true, true);
		MenuCredits menuCredits = credits.AddComponent<MenuCredits>();
		Label("Title", credits, 0f, 450f, "[CREDITS]");
		GameObject scroller = UI("Scroller", credits, 0f, 50f, 560f, 600f);
		// The 600-tall masked viewport clips the 800-tall credits text, leaving 200 hidden that
		// CreditsScroller can bring into view.
		scroller.AddComponent<RectMask2D>();
		Text creditsText = Label("CreditsText", scroller, 0f, 0f, "[CREDITS_TEXT]", 500f);
		creditsText.rectTransform.sizeDelta = new Vector2(500f, 800f);
		scroller.AddComponent<CreditsScroller>().credits = creditsText;
		Btn("Facebook", credits, -180f, -350f, menuCredits.OnFacebookPressed, "[FACEBOOK]");
		Btn("Twitter", credits, 0f, -350f, menuCredits.OnTwitterPressed, "[TWITTER]");
		Btn("Tumblr", credits, 180f, -350f, menuCredits.OnTumblrPressed, "[TUMBLR]");
		Btn("Close", credits, 250f, 450f, menuCredits.OnClosePressed, "[CLOSE]");

		GameObject customize = NewMenu(canvas, "MenuCustomize", true, true);
		MenuCustomize menuCustomize = customize.AddComponent<MenuCustomize>();
		menuCustomize.avatar = avatar;
		menuCustomize.title = Label("Title", customize, 0f, 400f);
		// The cell template goes under the inactive prefab holder, not the canvas.
		GameObject cell = UI("CustomizeCell", sPrefabs, 0f, 0f, 32f, 32f);
		cell.AddComponent<Image>();
		menuCustomize.customizeSelectCellPrefab = cell;
		GameObject root = UI("Root", customize, 0f, 0f, 640f, 600f);
		menuCustomize.root = root;
		menuCustomize.currentCharacter = Img("CurrentCharacter", root, -120f, 100f, "character_0");
		menuCustomize.currentLauncher = Img("CurrentLauncher", root, 120f, 100f, "launcher_0", 30, 12);
		Btn("Characters", root, -150f, -50f, menuCustomize.OnCharacterPressed, "[CHARACTERS]");
		Btn("Launchers", root, 150f, -50f, menuCustomize.OnLauncherPressed, "[LAUNCHERS]");
		// One out variable is reused, so each highlight must be stored right after its own
		// Carousel call.
		Transform highlight;
		menuCustomize.characterScrollRectSnapper = Carousel("CharacterSelect", customize, menuCustomize.OnCharacterValueChanged, out highlight);
		menuCustomize.characterSelect = menuCustomize.characterScrollRectSnapper.gameObject;
		menuCustomize.characterContentRect = menuCustomize.characterSelect.GetComponent<ScrollRect>().content;
		menuCustomize.activeCharacterHighlight = highlight;
		menuCustomize.launcherScrollRectSnapper = Carousel("LauncherSelect", customize, menuCustomize.OnLauncherValueChanged, out highlight);
		menuCustomize.launcherSelect = menuCustomize.launcherScrollRectSnapper.gameObject;
		menuCustomize.launcherContentRect = menuCustomize.launcherSelect.GetComponent<ScrollRect>().content;
		menuCustomize.activeLauncherHighlight = highlight;
		menuCustomize.selectButton = Btn("Select", customize, 0f, -250f, menuCustomize.OnSelectPressed, null, "Text").gameObject;
		menuCustomize.unlockButton = Btn("Unlock", customize, 0f, -350f, menuCustomize.OnUnlockPressed, "[UNLOCK]").gameObject;
		// Both unlock buttons call the same handler.
		menuCustomize.unlockSmallButton = Btn("UnlockSmall", customize, 180f, -350f, menuCustomize.OnUnlockPressed, "[UNLOCK]").gameObject;
		menuCustomize.infoButton = Btn("Info", customize, -180f, -350f, menuCustomize.OnInfoPressed, "[INFO]").gameObject;
		Btn("Back", customize, -250f, 450f, menuCustomize.OnBackPressed, "[BACK]");
		Btn("Close", customize, 250f, 450f, menuCustomize.OnClosePressed, "[CLOSE]");

		GameObject dailies = NewMenu(canvas, "MenuDailies", true, true);
		MenuDailies menuDailies = dailies.AddComponent<MenuDailies>();
		Label("Title", dailies, 0f, 450f, "[MISSIONS]");
		// Three mission rows at y = 300, 180 and 60. Their reward icons start as the coin sprite
		// and can be swapped for the multiplier sprites stored below.
		menuDailies.mission1Text = Label("Mission1", dailies, -40f, 300f, null, 480f);
		menuDailies.reward1Icon = Img("Reward1", dailies, 260f, 300f, "reward_coins");
		menuDailies.mission2Text = Label("Mission2", dailies, -40f, 180f, null, 480f);
		menuDailies.reward2Icon = Img("Reward2", dailies, 260f, 180f, "reward_coins");
		menuDailies.mission3Text = Label("Mission3", dailies, -40f, 60f, null, 480f);
		menuDailies.reward3Icon = Img("Reward3", dailies, 260f, 60f, "reward_coins");
		menuDailies.rewardIconCoins = Spr("reward_coins");
		menuDailies.rewardIconCoinMultiplier = Spr("reward_coin_multiplier");
		menuDailies.rewardIconScoreMultiplier = Spr("reward_score_multiplier");
		GameObject multipliers = Btn("Multipliers", dailies, 0f, -100f, menuDailies.OnMultiplierButtonPressed, "[MULTIPLIERS]").gameObject;
		foreach (string name in new string[] { "ScoreMultiplier", "CoinMultiplier" }) {
			// Two label-and-icon groups sit as children of the Multipliers button, at x = -100 and
			// x = 100.
			GameObject multiplier = UI(name, multipliers, name == "ScoreMultiplier" ? -100f : 100f, -50f, 120f, 60f);
			Img(name + "Icon", multiplier, -30f, 0f, name == "ScoreMultiplier" ? "reward_score_multiplier" : "reward_coin_multiplier");
			Label("Text", multiplier, 30f, 0f, null, 60f);
		}
		Btn("Achievements", dailies, -160f, -250f, menuDailies.OnAchievementsPressed, "[ACHIEVEMENTS]");
		Btn("Leaderboard", dailies, 160f, -250f, menuDailies.OnLeaderboardPressed, "[LEADERBOARD]");
		Btn("Reroll", dailies, 0f, -350f, menuDailies.OnRerollPressed, "[REROLL_BUTTON]");
		Btn("Close", dailies, 250f, 450f, menuDailies.OnClosePressed, "[CLOSE]");

		GameObject unlock = NewMenu(canvas, "MenuUnlock", true, true);
		MenuUnlock menuUnlock = unlock.AddComponent<MenuUnlock>();
		Label("Title", unlock, 0f, 450f, "[UNLOCK]");
		GameObject packs = UI("Packs", unlock, 0f, 0f, 640f, 600f);
		menuUnlock.rootContainer = packs;
		menuUnlock.buttonCommon = Btn("Common", packs, 0f, 200f, menuUnlock.OnCommonPressed, "[COMMON]");
		// Each cost label is a child of its button, 50 below its centre.
		menuUnlock.commonCostText = Label("CommonCost", menuUnlock.buttonCommon.gameObject, 0f, -50f, null, 200f);
		menuUnlock.buttonUncommon = Btn("Uncommon", packs, 0f, 0f, menuUnlock.OnUncommonPressed, "[UNCOMMON]");
		menuUnlock.uncommonCostText = Label("UncommonCost", menuUnlock.buttonUncommon.gameObject, 0f, -50f, null, 200f);
		menuUnlock.buttonRare = Btn("Rare", packs, 0f, -200f, menuUnlock.OnRarePressed, "[RARE]");
		menuUnlock.rareCostText = Label("RareCost", menuUnlock.buttonRare.gameObject, 0f, -50f, null, 200f);
		menuUnlock.commonGemSprite = Spr("gem_common", 48, 48);
		menuUnlock.uncommonGemSprite = Spr("gem_uncommon", 48, 48);
		menuUnlock.rareGemSprite = Spr("gem_rare", 48, 48);
		GameObject unlocking = UI("Unlocking", unlock, 0f, 50f, 640f, 600f);
		menuUnlock.unlockContainer = unlocking;
		menuUnlock.unlockCharacterBG = Img("UnlockGlow", unlocking, 0f, 0f, "unlock_glow", 200, 200);
		menuUnlock.unlockGem = Img("Gem", unlocking, 0f, 0f, "gem_common", 48, 48);
		menuUnlock.unlockCharacter = Img("UnlockedItem", unlocking, 0f, 0f, "character_0");
		unlocking.SetActive(false);
		menuUnlock.buttonUse = Btn("Use", unlock, -160f, -400f, menuUnlock.OnUsePressed, "[USE]").gameObject;
		menuUnlock.buttonShare = Btn("Share", unlock, 160f, -400f, menuUnlock.OnSharePressed, "[SHARE]");
		menuUnlock.buttonClose = Btn("Close", unlock, 250f, 450f, menuUnlock.OnClosePressed, "[CLOSE]").gameObject;

		GameObject dialogOK = NewMenu(canvas, "MenuDialogOK", true, true);
		SimpleDialog ok = dialogOK.AddComponent<SimpleDialog>();
		Label("Text", dialogOK, 0f, 100f, null, 500f);
		Btn("OK", dialogOK, 0f, -100f, ok.OnOKPressed, "[OK]");
		ok.buttonWeb = Btn("Web", dialogOK, 0f, -200f, ok.OnWebButtonPressed, "[INFO]").gameObject;

		GameObject dialogYesNo = NewMenu(canvas, "MenuDialogYesNo", true, true);
		// The same SimpleDialog type serves the OK dialog, the yes/no dialog and the
		// mission-complete dialog.
		SimpleDialog yesNo = dialogYesNo.AddComponent<SimpleDialog>();
		Label("Text", dialogYesNo, 0f, 100f, null, 500f);
		Btn("Yes", dialogYesNo, -150f, -100f, yesNo.OnOKPressed, "[YES]");
		Btn("No", dialogYesNo, 150f, -100f, yesNo.OnCancelPressed, "[NO]");

		GameObject missionComplete = NewMenu(canvas, "MenuMissionComplete", true, true);
		SimpleDialog missionDialog = missionComplete.AddComponent<SimpleDialog>();
		MissionCompleteDialog completeDialog = missionComplete.AddComponent<MissionCompleteDialog>();
		Label("Title", missionComplete, 0f, 300f, "[MISSION_COMPLETE]");
		completeDialog.descriptionText = Label("Description", missionComplete, 0f, 150f, null, 500f);
		completeDialog.rewardText = Label("RewardText", missionComplete, 40f, 0f, null, 400f);
		completeDialog.rewardIcon = Img("RewardIcon", missionComplete, -220f, 0f, "reward_coins");
		completeDialog.rewardCoinsSprite = Spr("reward_coins");
		completeDialog.rewardCoinMultiplierSprite = Spr("reward_coin_multiplier");
		completeDialog.rewardScoreMultiplierSprite = Spr("reward_score_multiplier");
		completeDialog.achievementUnlockedSprite = Spr("achievement");
		Btn("OK", missionComplete, 0f, -150f, missionDialog.OnOKPressed, "[OK]");

		// A hidden popup bar at the top; no component here holds a reference to it.
		GameObject popup = UI("Popup", canvas, 0f, 520f, 520f, 80f);
		Img("Icon", popup, -220f, 0f, "reward_coins");
		Label("Text", popup, 30f, 0f, null, 440f);
		popup.SetActive(false);
	}

	static ScrollRectSnapper Carousel(string name, GameObject parent, UnityAction<Vector2> valueChanged, out Transform highlight)
	{
		GameObject go = UI(name, parent, 0f, 120f, 640f, 200f);
		ScrollRect scroll = go.AddComponent<ScrollRect>();
		// A horizontal-only scroller whose content is 600×200 inside a 640-wide view.
		scroll.vertical = false;
		scroll.content = (RectTransform) UI("Content", go, 0f, 0f, 600f, 200f).transform;
		scroll.onValueChanged.AddListener(valueChanged);
		highlight = Img("Highlight", go, 0f, 0f, "highlight").transform;
		// Deactivated before ScrollRectSnapper is added, so the snapper's Awake waits until the
		// carousel is first shown.
		go.SetActive(false);
		return go.AddComponent<ScrollRectSnapper>();
	}

	static GameObject NewMenu(GameObject canvas, string name, bool requiresBackgroundPanel, bool blocksGameplay)
	{
		// Every menu is a full-canvas 640×1136 panel carrying its two flags; it starts hidden.
		GameObject go = UI(name, canvas, 0f, 0f, 640f, 1136f);
		Menu menu = go.AddComponent<Menu>();
		menu.requiresBackgroundPanel = requiresBackgroundPanel;
		menu.blocksGameplay = blocksGameplay;
		go.SetActive(false);
		return go;
	}

	// ==================== small helpers

	static GameObject Obj(string name, GameObject parent, float x = 0f, float y = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			// worldPositionStays = false, then the local position is set, so x and y are always
			// relative to the parent and z is 0.
			go.transform.SetParent(parent.transform, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		for (int i = 0; i < go.transform.childCount; i++) {
			SetLayer(go.transform.GetChild(i).gameObject, layer);
		}
	}

	static Sprite Spr(string name, int w = 32, int h = 32)
	{
		Sprite sprite;
		if (sSprites.TryGetValue(name, out sprite)) {
			return sprite;
		}
		Texture2D texture;
		// Only the texture is shared by size. Each name still gets its own Sprite, with a centre
		// pivot and 1 pixel per unit, so a w-pixel sprite is w units wide.
		if (!sTextures.TryGetValue(w * 100000L + h, out texture)) {
			texture = new Texture2D(w, h);
			sTextures[w * 100000L + h] = texture;
		}
		sprite = Sprite.Create(texture, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 1f);
		sprite.name = name;
		sSprites[name] = sprite;
		return sprite;
	}

	static Material Mat(string name)
	{
		// Each call makes a new Sprites/Default material, so two calls with the same name give
		// separate materials.
		Material material = new Material(Shader.Find("Sprites/Default"));
		material.name = name;
		return material;
	}

	static SpriteRenderer SR(GameObject go, string sprite, int w, int h, int order = 0)
	{
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = Spr(sprite, w, h);
		renderer.sortingOrder = order;
		return renderer;
	}

	static BoxCollider Box(GameObject go, float w, float h)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		// The fixed depth of 10 gives the flat 2D shapes thickness along z.
		box.size = new Vector3(w, h, 10f);
		return box;
	}

	static Animator Anim(GameObject go, string state, float length, bool loop, string endEvent = null, object parameter = null)
	{
		// AddState registers one state with its length, loop flag and optional end event and
		// parameter; the returned Animator allows more states to be added.
		Animator animator = go.AddComponent<Animator>();
		animator.AddState(state, length, loop, endEvent, parameter);
		return animator;
	}

	static GameObject UI(string name, GameObject parent, float x, float y, float w, float h)
	{
		// RectTransform is added at creation. With its default centred anchors, sizeDelta equals
		// the element's size.
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) {
			go.transform.SetParent(parent.transform, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0f);
		((RectTransform) go.transform).sizeDelta = new Vector2(w, h);
		return go;
	}

	static Text Label(string name, GameObject parent, float x, float y, string key = null, float w = 400f)
	{
		// Labels are always 60 tall with size 28 text; only the width varies.
		Text text = UI(name, parent, x, y, w, 60f).AddComponent<Text>();
		text.fontSize = 28;
		if (key != null) {
			text.gameObject.AddComponent<Localized>().key = key;
		}
		return text;
	}

	static Image Img(string name, GameObject parent, float x, float y, string sprite, int w = 32, int h = 32)
	{
		// The image and its placeholder sprite share one size.
		Image image = UI(name, parent, x, y, w, h).AddComponent<Image>();
		image.sprite = Spr(sprite, w, h);
		return image;
	}

	// a button with its handler; its caption (a child named as the button, or "caption") shows the string "key"
	static Button Btn(string name, GameObject parent, float x, float y, UnityAction onClick, string key = null, string caption = null)
	{
		// Every button is 240×80 with the shared "button" sprite. A label is added only when a key
		// or a caption name is given.
		GameObject go = UI(name, parent, x, y, 240f, 80f);
		go.AddComponent<Image>().sprite = Spr("button", 240, 80);
		Button button = go.AddComponent<Button>();
		button.onClick.AddListener(onClick);
		if (key != null || caption != null) {
			Label(caption ?? name, go, 0f, 0f, key, 240f);
		}
		return button;
	}
}
