/*
 * Shows on/off toggles for music, sound effects and notifications, plus credits, close and
 * restore-purchase buttons. Each toggle flips its flag on GameData, saves at once, and redraws
 * every button, so the buttons always mirror the stored settings.
 */
using UnityEngine;
using UnityEngine.UI;

//---------------------------------------------------------------------------------------------------------

public class MenuOptions : MonoBehaviour
{
	private void OnEnable()
	{
		// The screen refreshes on every enable, so settings changed while it was hidden are shown
		// correctly.
		UpdateUI();
	}
	
	//---------------------------------------------------------------------------------------------------------
	
	public void OnClosePressed()
	{
		Game.instance.PlayButtonSFX();
		GameplayUI.instance.OpenPreviousMenu();
	}

	public void OnCreditsPressed()
	{
		Game.instance.PlayButtonSFX();
		GameplayUI.instance.ShowMenu( "MenuCredits" );
	}

	public void OnMusicPressed()
	{
		Game.instance.PlayButtonSFX();
		GameData.instance.musicEnabled = !GameData.instance.musicEnabled;
		GameData.instance.Save();
		UpdateUI();
	}
	
	public void OnSFXPressed()
	{
		Game.instance.PlayButtonSFX();
		GameData.instance.sfxEnabled = !GameData.instance.sfxEnabled;
		GameData.instance.Save();
		UpdateUI();
	}

	public void OnNotificationsPressed()
	{
		Game.instance.PlayButtonSFX();
		GameData.instance.notificationsEnabled = !GameData.instance.notificationsEnabled;
		GameData.instance.Save();
		UpdateUI();
	}

	//---------------------------------------------------------------------------------------------------------

	private void UpdateUI()
	{
		// Enabled settings draw at full opacity and disabled ones at 0.3 alpha. The tint is white
		// in both cases, so only transparency shows the state.
		transform.FindChild( "ButtonMusic" ).GetComponent<Image>().color = new Color( 1,1,1, GameData.instance.musicEnabled ? 1 : 0.3f );
		transform.FindChild( "ButtonSFX" ).GetComponent<Image>().color = new Color( 1,1,1, GameData.instance.sfxEnabled ? 1 : 0.3f );
		transform.FindChild( "Notifications" ).GetComponent<Image>().color = new Color( 1,1,1, GameData.instance.notificationsEnabled ? 1 : 0.3f );
	}

	//---------------------------------------------------------------------------------------------------------

	public void OnRestorePressed()
	{
		Game.instance.PlayButtonSFX();
		IAPManager.instance.RestorePurchases();

		// The dialog appears as soon as the restore is requested, without waiting for any result
		// from it.
		GameplayUI.instance.ShowDialog( "MenuDialogOK", EMLocalizedText.Get( "[RESTORING_PURCHASES]" ), null );
	}
}
