using UnityEngine;

//---------------------------------------------------------------------------------------------------------

public class MenuPause : MonoBehaviour
{
	public void OnResumePressed()
	{
		Game.instance.PlayButtonSFX();
        GameplayUI.instance.OpenPreviousMenu();
	}
	
	public void OnReturnToMenuPressed()
	{
		Game.instance.PlayButtonSFX();
		
		UnityEngine.SceneManagement.SceneManager.LoadScene( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name );
	}

	public void OnDailiesPressed()
	{
		Game.instance.PlayButtonSFX();
		GameplayUI.instance.ShowMenu( "MenuDailies" );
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
	}
}
