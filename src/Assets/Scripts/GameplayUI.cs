/*
 * Drives the gameplay canvas. One shared instance, reached through the static accessor, switches
 * menus among the canvas's direct children and keeps a stack of shown menu names for back
 * navigation. Each frame it refreshes the coin and score labels, easing the shown score toward the
 * real one, and steps a timed tutorial fade sequence. It also spawns pooled point, coin and
 * message popups, and queues banner popups that play one at a time through tween chains. The
 * instance is null until Awake runs, and Start must record the banner's start position before any
 * banner plays.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameplayUI : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so a later GameplayUI that wakes replaces the earlier one.
	/// </summary>
	static GameplayUI mInstance;
	public UnityEngine.UI.Text coinLabel;
	public UnityEngine.UI.Text coinLabelShadow;
	public UnityEngine.UI.Text scoreLabel;
	public UnityEngine.UI.Text scoreLabelShadow;
	public UnityEngine.UI.Text panelCoinLabel;
	public UnityEngine.UI.Text panelCoinLabelShadow;
	public GameObject backgroundPanel;
	public GameObject tutorial;
	/// <summary>
	/// Tutorial state: mTutorialProgress walks steps 0 to 6, the timer times each step, and the
	/// alpha is pushed to the tutorial's CanvasGroup each frame it is shown.
	/// </summary>
	float mTutorialTimer;
	int mTutorialProgress;
	float mTutorialAlpha;

	/// <summary>
	/// Only ever incremented, by OnDecreaseRenderingPressed; nothing here resets it.
	/// </summary>
	int mRenderingDecreaseLevel;

	public int renderingDecreaseLevel
	{
		get { return mRenderingDecreaseLevel; }
	}

	/// <summary>
	/// Names of shown menus with the current one last; ShowMenu pushes and OpenPreviousMenu pops.
	/// </summary>
	List<string> mMenuStack = new List<string>();
	
	// Use this for initialization
	void Awake () 
	{
		mInstance = this;
	}

	public static GameplayUI instance
	{
		get { return mInstance; }
	}

	void Start()
	{
		mTutorialProgress = 0;
		mTutorialTimer = 0;
		// Captured before any banner tween moves the Popup child, so every banner slides in to and
		// out from this position.
		mPopupStartPosition =  MenuWithName("Popup").transform.localPosition;

		GameObject hud = GameObject.Find("HUD");

		// GameObject.Find only returns active objects, so an already active HUD means no starting
		// menu is chosen here.
		if( hud != null )
		{
			return;
		}

		if (Game.instance.looping)
		{
			ShowMenu("HUD");
		}
		else 
		{
			ShowMenu("MenuIntro");
		}
	}
	
	void UpdateTutorial()
	{
		// The tutorial runs only while the Scene object's LevelDirector reports an active game and
		// the tutorial is unfinished; otherwise it is hidden every frame.
		bool gameActive = GameObject.Find("Scene") != null && GameObject.Find("Scene").GetComponent<LevelDirector>().isGameActive;
		
		if( gameActive == false || GameData.instance.tutorialFinished == true)
		{
			tutorial.SetActive(false);
			return;
		}

		// For the first 2 seconds of step 0 the tutorial stays hidden; after that it appears only
		// if no rocket has been fired, and once shown it stays shown even if a rocket is fired.
		if (mTutorialProgress == 0 && mTutorialTimer < 2.0f)
		{
			tutorial.SetActive(false);
		}

		mTutorialTimer += Time.deltaTime;
		
		if( mTutorialTimer > 2.0f && GameData.instance.firstRocketFired == false)
		{
			tutorial.SetActive(true);
		}

		if( tutorial.activeSelf )
		{
			// Step 0 fades the first message in at 3 alpha per second, about 0.33 seconds from
			// zero, then resets the timer so the hold step counts from zero.
			if (mTutorialProgress == 0)
            {
                tutorial.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = EMLocalizedText.Get("[TUTORIAL_1]");
                tutorial.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text = EMLocalizedText.Get("[TUTORIAL_1]");
                mTutorialAlpha += Time.deltaTime * 3.0f;
				
				if( mTutorialAlpha > 1.0f )
				{
					mTutorialAlpha = 1.0f;
					mTutorialTimer = 0;
					mTutorialProgress = 1;
				}
			}
			else if (mTutorialProgress == 1)
			{
				// The timer also advanced above this frame, so the 2.5 threshold is reached after
				// about 1.25 seconds; step 4 likewise reaches 4.0 after about 2 seconds.
				mTutorialTimer += Time.deltaTime;
				if( mTutorialTimer > 2.5f )
				{
					mTutorialAlpha = 1.0f;
					mTutorialProgress = 2;
				}
			}
			else if (mTutorialProgress == 2)
			{
				mTutorialAlpha -= Time.deltaTime * 3.0f;
				if( mTutorialAlpha < 0.0f )
				{
					mTutorialAlpha = 0.0f;
					mTutorialTimer = 0;
					mTutorialProgress = 3;
				}
			}
			else if (mTutorialProgress == 3)
            {
                tutorial.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = EMLocalizedText.Get("[TUTORIAL_2]");
                tutorial.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text = EMLocalizedText.Get("[TUTORIAL_2]");
                mTutorialAlpha += Time.deltaTime * 3.0f;

                if ( mTutorialAlpha > 1.0f )
				{
					mTutorialAlpha = 1.0f;
					mTutorialTimer = 0;
					mTutorialProgress = 4;
				}
			}
			else if (mTutorialProgress == 4)
			{
				mTutorialTimer += Time.deltaTime;
				if( mTutorialTimer > 4.0f )
				{
					mTutorialAlpha = 1.0f;
					mTutorialProgress = 5;
				}
			}
			else if (mTutorialProgress == 5)
			{
				// Step 5 fades out at 1 alpha per second, about one second, then marks the
				// tutorial finished so later frames hide it at the top.
				mTutorialAlpha -= Time.deltaTime;
				if( mTutorialAlpha < 0.0f )
				{
					mTutorialAlpha = 0.0f;
					mTutorialProgress = 6;
					
					GameData.instance.tutorialFinished = true;
				}
			}

			// Requires a CanvasGroup on the tutorial object.
			tutorial.GetComponent<CanvasGroup>().alpha = mTutorialAlpha;
		}
		
	}

	// Update is called once per frame
	void Update () 
	{
		ShowBackgroundIfNecessary();

		UpdateTutorial();

		// hide the UI while in game
		GetComponent<Canvas>().enabled = !Game.instance.looping;
		
		if( backgroundPanel.activeSelf )
		{
			panelCoinLabel.text = EMLocalizedText.FormatNumber(GameData.instance.coins);
            panelCoinLabelShadow.text = panelCoinLabel.text;
		}

		// The coin label is rewritten only when the run's coin count changed since last frame;
		// mLastCoinDisplay starts at 0, so a zero count at start leaves the label as authored.
		if( GameData.instance.coinsThisRun != mLastCoinDisplay)
		{
			coinLabel.text = EMLocalizedText.FormatNumber(GameData.instance.coinsThisRun);
            coinLabelShadow.text = coinLabel.text;
		}

		// A score of zero snaps the display straight to zero instead of animating down.
		if( GameData.instance.score == 0 )
		{
			mScoreDisplay = 0;
		}
		else if (mScoreDisplay != GameData.instance.score) {
			
			// animate it
			float diff = GameData.instance.score - mScoreDisplay;
			// make it approach the score
			float multiplier = 2.0f;
			
			// Gaps above 200 and 400 speed the ease. Example: score 1000, display 500, frame 0.02
			// s: diff 500 gives multiplier 10, change 500*0.02*10 = 100, display 600; the step
			// shrinks as the gap does.
			if( diff > 400 )
			{
				multiplier = 10;
			}
			else if(diff > 200 )
			{
				multiplier = 5;
			}
			
			float change = diff * Time.deltaTime * multiplier;
			
			mScoreDisplay += change;
			
			// don't overdo it
			mScoreDisplay = Mathf.Min (mScoreDisplay, GameData.instance.score);
		}

		// The label shows the display rounded to a whole number and is rewritten only when the
		// display moved.
		if( mLastScoreDisplay != mScoreDisplay )
		{
			scoreLabel.text = EMLocalizedText.FormatNumber(Mathf.RoundToInt (mScoreDisplay));
            scoreLabelShadow.text = scoreLabel.text;
		}

		mLastCoinDisplay = GameData.instance.coinsThisRun;
		mLastScoreDisplay = mScoreDisplay;
	}

	float mScoreDisplay = 0;
	float mLastScoreDisplay = 0;
	int mLastCoinDisplay = 0;
	Vector3 mPopupStartPosition;

	public ObjectPool pointPopupPool;

	bool ShouldMenuFade(string name)
	{
		// HUD, MenuDefeat and MenuIntro appear at once; every other menu fades in.
		return name != "HUD" && name != "MenuDefeat" && name != "MenuIntro";
	}

	void FadeMenuIn (GameObject menu)
	{
		// Reuses the fade component if present, otherwise adds one, and calls Setup(0, 1) on every
		// show.
		FadeCanvasGroup fade = menu.GetComponent<FadeCanvasGroup>();
		
		if (fade == null)
		{
			fade = menu.AddComponent<FadeCanvasGroup>();
		}

		fade.Setup(0, 1);
	}

	public GameObject ShowMenu(string name)
	{
		// Every direct child, including an open banner popup, is deactivated first, so only the
		// named menu remains active.
		HideAllMenus();
		GameObject menu = MenuWithName(name);
		menu.SetActive(true);

		// A name equal to the top is not pushed again, so showing MenuPause twice leaves one entry
		// and OpenPreviousMenu reshowing the top adds nothing.
		if( mMenuStack.Count == 0 || name != mMenuStack[mMenuStack.Count-1] )
		{
			mMenuStack.Add(name);
		}

		if (ShouldMenuFade(menu.name))
		{
			FadeMenuIn(menu);
		}

		// Updates the background panel at once instead of waiting for the next Update.
		ShowBackgroundIfNecessary();

		return menu;
	}

	public SimpleDialog ShowDialog(string name, string text, string url = null)
	{
		GameObject menu = ShowMenu(name);

		// The named menu must carry a SimpleDialog; url defaults to null.
		menu.GetComponent<SimpleDialog>().SetInformation(text, url);

		return menu.GetComponent<SimpleDialog>();
	}
		
	public void HideAllMenus()
	{
		for( int i=0; i<transform.childCount; i++ )
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
		
		if (transform.FindChild("FPS") != null)
		{
			transform.FindChild("FPS").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Linear search of direct children by name; the first match wins, and when none matches the
	/// error is logged and null returned.
	/// </summary>
	GameObject MenuWithName(string name)
	{
		for( int i=0; i<transform.childCount; i++ )
		{
			if( transform.GetChild(i).gameObject.name == name )
			{
				return transform.GetChild(i).gameObject;
			}
		}
		
		Debug.LogError("Menu not found: " + name);
		return null;
	}

	/// <summary>
	/// Shared buffer reused by both queries so they do not allocate a list per call;
	/// GetComponentsInChildren with false gathers only active Menu components, this object's own
	/// included.
	/// </summary>
	List<Menu> mMenus = new List<Menu>(100);

	public bool GameplayBlockingMenuOpen()
	{
		mMenus.Clear();
		GetComponentsInChildren<Menu>(false, mMenus);
		
		for (int i=0; i<mMenus.Count; i++)
		{
			if (mMenus[i].blocksGameplay)
			{	
				return true;
			}
		}
		
		return false;
	}

	public bool MenuOpenThatRequiresBackgroundPanel()
	{
		mMenus.Clear();
		GetComponentsInChildren<Menu>(false, mMenus);
		
		for( int i=0; i<mMenus.Count; i++ )
		{
			if (mMenus[i].requiresBackgroundPanel)
			{
				return true;
			}
		}
		
		return false;
	}

	// used for menus that override the current menu stack
	// (for example, coming back from the shop)
	public void ClearMenuStack()
	{
		mMenuStack.Clear();	
	}

	/// <summary>
	/// Pops the current menu and reshows the one below it, e.g. [MenuIntro, MenuPause] becomes
	/// [MenuIntro] and MenuIntro is shown; popping the last entry hides every menu.
	/// </summary>
	public void OpenPreviousMenu()
	{
		if( mMenuStack.Count == 0 )
			return;

		mMenuStack.RemoveAt(mMenuStack.Count-1);

		// show the previous menu
		if( mMenuStack.Count > 0 )
		{
			string previousMenu = mMenuStack[mMenuStack.Count-1];
			ShowMenu (previousMenu);
		}
		else 
		{
			HideAllMenus();
		}
	}

	public void OnPausePressed()
	{
		Game.instance.PlayButtonSFX();
		ShowMenu("MenuPause");
	}
	
	Vector3 EnforceScreenPositionBounds(Vector3 screenPosition)
	{
		// Keeps x at least 130 pixels from either screen edge; y is left as given.
		float margin = 130;
		
		if (screenPosition.x < margin)
		{
			screenPosition.x = margin;
		}
		if (screenPosition.x > Screen.width - margin)
		{
			screenPosition.x = Screen.width - margin;
		}
		
		return screenPosition;
	}

	public void CreatePointPopupAtWorldPosition(int points, Vector3 worldPosition)
	{
		// Converts to screen pixels, and the popup's world position is set to that value after
		// parenting it to this canvas.
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
		
		GameObject pointPopup = pointPopupPool.SpawnFromPool(null);
		PointPopup popup = pointPopup.GetComponent<PointPopup>();
		popup.SetScore(points);
		pointPopup.transform.SetParent(this.transform);
		pointPopup.transform.position = screenPosition;
	}

	public void CreateCoinPopupAtWorldPosition(int coins, Vector3 worldPosition)
	{
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
		
		GameObject pointPopup = pointPopupPool.SpawnFromPool(null);
		PointPopup popup = pointPopup.GetComponent<PointPopup>();
		popup.SetCoins(coins);
		pointPopup.transform.SetParent(this.transform);
		pointPopup.transform.position = screenPosition;
	}

	public void CreateInspirationMessage(Vector3 screenPosition)
	{
		// Random.Range with ints excludes the upper bound, so keys run from [INSPIRE_1] to
		// [INSPIRE_6].
		int rand = Random.Range(1, 7);
		string key = "[INSPIRE_" + rand + "]";
		string localized = EMLocalizedText.Get(key);
		
		GameObject pointPopup = pointPopupPool.SpawnFromPool(null);
		PointPopup popup = pointPopup.GetComponent<PointPopup>();
		popup.SetText(localized);
		pointPopup.transform.SetParent(this.transform);
		pointPopup.transform.position = screenPosition ;
	}

	public class GameplayPopup
	{
		public string message {get;set;}
		public Sprite icon {get;set;}
	}

	/// <summary>
	/// First-in, first-out banner queue; the head entry is the one on screen and is removed only
	/// when its tween chain completes.
	/// </summary>
	List<GameplayPopup> mPopupQueue = new List<GameplayPopup> ();

	public void ShowPopup(string message, Sprite icon)
	{
		GameplayPopup popup = new GameplayPopup();
		popup.message = message;
		popup.icon = icon;

		mPopupQueue.Add(popup);

		// A count of 1 means nothing was playing; otherwise the running chain's completion will
		// reach this entry.
		if( mPopupQueue.Count == 1 )
		{
			// if this is the only entry, show it right now
			ShowNextPopup();
		}
	}

	void ShowNextPopup()
	{
		if( mPopupQueue.Count == 0 )
			return;

		string message = mPopupQueue[0].message;
		Sprite icon = mPopupQueue[0].icon;


        GameObject popup = MenuWithName("Popup");
		popup.SetActive(true);
        popup.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = message;
        popup.transform.FindChild("Icon").GetComponent<UnityEngine.UI.Image>().sprite = icon;
        popup.transform.FindChild("Icon").GetComponent<UnityEngine.UI.Image>().SetNativeSize();

		GoTweenChain chain = new GoTweenChain();
		chain.autoRemoveOnComplete = true;

		popup.transform.localPosition = mPopupStartPosition;
		
		// The banner slides from 100 units above into place over 0.4 s, holds 1 s, then slides
		// back up over 0.4 s, so each banner takes 1.8 s.
		chain.append(popup.transform.localPositionFrom(0.4f, mPopupStartPosition + Vector3.up * 100, false));
		
		chain.appendDelay(1.0f);
		
		chain.append(popup.transform.localPositionTo(0.4f, mPopupStartPosition + Vector3.up * 100, false));
		
		chain.setOnCompleteHandler(OnPopupFinished);
		chain.play();
	}

	void OnDisable()
	{
	}

	void OnPopupFinished(AbstractGoTween tween)
	{
		// Drops the finished head, then starts the next banner; on an empty queue ShowNextPopup
		// returns at once.
		mPopupQueue.RemoveAt(0);
		ShowNextPopup();
	}

	// turns on the background panel if a menu requires it to be on
	void ShowBackgroundIfNecessary()
	{
		// Called every frame from Update and after each ShowMenu, so the panel tracks whichever
		// menus are active.
		backgroundPanel.SetActive(MenuOpenThatRequiresBackgroundPanel());
	}

	public void OnDecreaseRenderingPressed()
	{
		mRenderingDecreaseLevel++;
	}

	void OnDestroy()
	{
		// Kills every Go tween, not only this object's, so a running banner chain never reaches
		// OnPopupFinished.
		Go.killAllTweens();
	}
}
