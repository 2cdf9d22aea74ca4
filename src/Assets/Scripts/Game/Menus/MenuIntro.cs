using UnityEngine;

//---------------------------------------------------------------------------------------------------------

public class MenuIntro : MonoBehaviour
{
	public Avatar avatar;
	public GameObject explosionPrefab;

	//---------------------------------------------------------------------------------------------------------
	
	private enum IntroAnimationState
	{
		LogoFall,
		LogoSpinIn,
		FadeButtonsIn,
		Finished
	};

	//---------------------------------------------------------------------------------------------------------
	
	private GameObject mButtonContainer;
	private GameObject mLogoContainer;
	private Vector3 mLogoStartPosition;
	private bool mStarting = false;

	private IntroAnimationState mIntroAnimationState = IntroAnimationState.Finished;

	//---------------------------------------------------------------------------------------------------------
	
	public void OnPlayPressed()
	{
		if (mStarting)
		{
			return;
		}

		mStarting = true;
		SoundManager.instance.PlayEffect("PlayPressed");
		avatar.ChangeAvatar( GameData.instance.chosenCharacter );
		avatar.ChangeLauncher( GameData.instance.chosenLauncher );

		GameData.instance.score = 0;
		GameData.instance.coinsThisRun = 0;
		GameData.instance.playtimeThisRun = 0.0f;
		GameData.instance.missionsCompleteThisRun.Clear();
		GameData.instance.firstRocketFired = false;
		EnemyTime.multiplier = 1.01f;
		DailyMissionRegistry.instance.ResetSingleRunMissions();
		DailyMissionRegistry.instance.RegisterProgress( "Repeats", 1 );
		Wall.side = -1;

		GameData.instance.sessionsPlayedThisVersion++;

		GameData.instance.Save();
		DailyMissionRegistry.instance.Save();

		Invoke( "BeginMusicShuffle", 0.25f ); // the fade-out looks better if you wait just a beat before starting the new song.

		Game.instance.SendAnalyticEvent( "GameStarted" );

		if ( Game.instance.playingAgain )
		{
			ShowHUD();
		}
		else
		{
			Invoke( "ShowHUD", 0.5f );
		}
	}

	private void ShowHUD()
	{
		Resources.UnloadUnusedAssets();
		
		GameplayUI.instance.ClearMenuStack();
		GameplayUI.instance.ShowMenu( "HUD" );
		Everyplay.StartRecording();
	}

	private void BeginMusicShuffle()
	{
		SoundManager.instance.BeginShuffle( 1, 3 );
	}

	//---------------------------------------------------------------------------------------------------------

	public void OnCustomizePressed()
	{
		Game.instance.PlayButtonSFX();
		GameplayUI.instance.ShowMenu( "MenuCustomize" );

		Game.instance.SendAnalyticEvent( "CustomizeViewed" );
	}

	public void OnAwardsPressed()
	{
		Game.instance.PlayButtonSFX();
		GameplayUI.instance.ShowMenu( "MenuDailies" );

		Game.instance.SendAnalyticEvent( "AwardsViewed" );
	}

	public void OnOptionsPressed()
	{
		Game.instance.PlayButtonSFX();

#if UNITY_IOS
		string menuName = "MenuOptions";
#else
		string menuName = "MenuOptionsAndroid";
#endif

		GameplayUI.instance.ShowMenu( menuName );

		Game.instance.SendAnalyticEvent( "OptionsViewed" );
	}

	public void OnEveryplayPressed()
	{
		Game.instance.PlayButtonSFX();
		
		Everyplay.ShowWithPath( "/feed/game" );
		
		Game.instance.SendAnalyticEvent( "EveryplayViewed" );
	}

	//---------------------------------------------------------------------------------------------------------

	private void UpdateCheats()
	{
		if ( Input.GetKeyDown( KeyCode.C ) )
		{
			GameData.instance.ClearSaveGame();
			DailyMissionRegistry.instance.ClearSaveData();
		}

		if ( Input.GetKeyDown( KeyCode.T ) )
		{
			DailyMission.testMode = true;
		}

		if ( Input.GetKeyDown( KeyCode.M ) )
		{
			GameData.instance.coins += 1000;
		}
	}

	//---------------------------------------------------------------------------------------------------------

	private void Update()
	{
		if ( Debug.isDebugBuild ) UpdateCheats();
		UpdateIntroAnimation();
		UpdateFadeOut();
	}

	private void UpdateFadeOut()
	{
		if (!mStarting)
		{
			return;
		}

		CanvasGroup menuCanvasGroup = this.GetComponent<CanvasGroup>();
		menuCanvasGroup.alpha -= Time.deltaTime * 2.0f;
	}

	private void UpdateIntroAnimation()
	{
		if (mIntroAnimationState == IntroAnimationState.FadeButtonsIn)
		{
			CanvasGroup buttonCanvasGroup = mButtonContainer.GetComponent<CanvasGroup>();
			buttonCanvasGroup.alpha += Time.deltaTime * 2.0f;

			if (buttonCanvasGroup.alpha > 0.99f)
			{
				buttonCanvasGroup.alpha = 1.0f;
				mIntroAnimationState = IntroAnimationState.Finished;
				Invoke("ShowRateDialogIfNecessary", 0.1f);
			}
		}
	}

	//---------------------------------------------------------------------------------------------------------

	private void OnEnable()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		mButtonContainer = transform.FindChild("Buttons").gameObject;
		mLogoContainer = transform.FindChild("Logo").gameObject;
		mLogoStartPosition = mLogoContainer.transform.position;

		if ( Game.instance.playingAgain )
		{
			OnPlayPressed();
			Game.instance.playingAgain = false;
		}
		else if ( !Game.instance.viewedIntro )
		{
			PlayIntroAnimation();
			Game.instance.viewedIntro = true;
		}
		else
		{
			Invoke( "ShowRateDialogIfNecessary", 0.1f );
		}
	}

	private void PlayIntroAnimation()
	{
		mButtonContainer.GetComponent<CanvasGroup>().alpha = 0.0f;

		if ( UnityEngine.Random.Range(0, 2) == 0 )
		{
			mIntroAnimationState = IntroAnimationState.LogoFall;
			mLogoContainer.transform.localRotation = Quaternion.Euler( 0, 0, 30 );
			mLogoContainer.transform.localPositionFrom( 0.4f, mLogoContainer.transform.localPosition + Vector3.up * 500 ).setOnCompleteHandler( OnLogoFallFinished );
		}
		else
		{
			mIntroAnimationState = IntroAnimationState.LogoSpinIn;
			mLogoContainer.transform.localScale = Vector3.zero;

			GoTweenChain rotChain = new GoTweenChain();
			rotChain.autoRemoveOnComplete = true;

			for ( int i = 0; i < 3; i++ )
			{
				rotChain.append( mLogoContainer.transform.localRotationTo( 0.2f, new Vector3( 0, 0, 360 ), true ) );
			}

			rotChain.play();

			
			GoTweenChain logoScaleChain = new GoTweenChain();
			logoScaleChain.autoRemoveOnComplete = true;
			logoScaleChain.append( mLogoContainer.transform.scaleTo( 0.4f, 2.0f ) );
			logoScaleChain.append( mLogoContainer.transform.scaleTo( 0.1f, 1.0f) );
			logoScaleChain.setOnCompleteHandler( OnRotationsFinished );
			logoScaleChain.play();
		}
	}

	private void OnLogoFallFinished( AbstractGoTween tween )
	{
		OnSingleFallFinished( null );
		
		GoTweenChain rotChain = new GoTweenChain();
		rotChain.autoRemoveOnComplete = true;

		GoTween tiltTween = mLogoContainer.transform.localRotationTo( 0.4f, new Vector3( 0, 0, -30 ) );
		GoTween swingBackTween = mLogoContainer.transform.localRotationTo ( 0.3f, new Vector3( 0, 0, 10) );
		GoTween settleTween = mLogoContainer.transform.localRotationTo( 0.1f, new Vector3( 0, 0, 0 ) );

		tiltTween.setOnCompleteHandler( OnSingleFallFinished );
		swingBackTween.setOnCompleteHandler( OnSingleFallFinished );
		settleTween.setOnCompleteHandler( OnSingleFallFinished );

		rotChain.append( tiltTween );
		rotChain.append( swingBackTween );
		rotChain.append( settleTween );
		rotChain.setOnCompleteHandler( OnRotationsFinished );
		rotChain.play();
	}
	
	private void OnSingleFallFinished( AbstractGoTween tween )
	{
		SoundManager.instance.PlayEffect( "Boing" );
	}

	private void CreateExplosion()
	{
		Vector3 explosionCenter = Camera.main.ScreenToWorldPoint( mLogoStartPosition ) + Vector3.down * 75;
		Vector3 dimension = new Vector3( 150, 50, 0 );

		GameObject explosion = GameObject.Instantiate( explosionPrefab );
		float x = Random.Range( explosionCenter.x - dimension.x, explosionCenter.x + dimension.x );
		float y = Random.Range( explosionCenter.y - dimension.y, explosionCenter.y + dimension.y );
		
		explosion.transform.position = new Vector3( x, y, 0 );
		explosion.GetComponent<Animator>().speed = Random.Range( 0.5f, 1.0f );
	}

	private void OnRotationsFinished( AbstractGoTween tween )
	{
		if ( mIntroAnimationState == IntroAnimationState.LogoSpinIn )
		{
			SoundManager.instance.PlayEffect( "Secret" );
		}

		mIntroAnimationState = IntroAnimationState.FadeButtonsIn;
	}

	//---------------------------------------------------------------------------------------------------------

	private void ShowRateDialogIfNecessary()
	{
		if (GameData.instance.lastRateDialogVersion < GameData.kCurrentVersion && GameData.instance.sessionsPlayedThisVersion > 7)
		{
			string rateMessage = EMLocalizedText.Get("[RATE]");

			SimpleDialog dialogMenu = GameplayUI.instance.ShowDialog("MenuDialogYesNo", rateMessage, null);
			dialogMenu.buttonPressed += OnRateDialogButtonPressed;
        }
    }

	private void OnRateDialogButtonPressed(SimpleDialog dialog, string button)
	{
		Game.instance.PlayButtonSFX();
		
		if (button == "ok")
		{
			Application.OpenURL("market://details?id=com.melnolia.rocketrascal");
			Game.instance.SendAnalyticEvent("RateOKPressed");
		}

		GameData.instance.lastRateDialogVersion = GameData.kCurrentVersion;
		dialog.buttonPressed -= OnRateDialogButtonPressed;
		GameData.instance.Save();
    }
}
