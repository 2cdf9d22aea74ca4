/*
 * Sets up a dialog's text and optional link, and reports OK or Cancel to subscribers after
 * returning to the previous menu. The web button is shown only while a link is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleDialog : MonoBehaviour
{
	public delegate void SimpleDialogButtonPressed(SimpleDialog dialog, string button);
	public event SimpleDialogButtonPressed buttonPressed;

    public GameObject buttonWeb;
    
    string mURL;
    
	public void SetInformation(string text)
	{
        transform.FindChild("Text").GetComponent<Text>().text = text;
        // Clearing the link here hides the web button on the next Update.
        mURL = null;
	}
    
    public void SetInformation(string text, string url)
    {
        transform.FindChild("Text").GetComponent<Text>().text = text;
        mURL = url;
    }
	
	public void OnOKPressed()
	{
        // The previous menu is reopened before listeners run, so a handler that opens another menu
        // is not undone by it.
        GameplayUI.instance.OpenPreviousMenu();

		if (buttonPressed != null)
		{
			// Listeners tell the buttons apart by the strings "ok" and "cancel".
			buttonPressed(this, "ok");	
		}
	}
	
	public void OnCancelPressed()
	{
        GameplayUI.instance.OpenPreviousMenu();

		if (buttonPressed != null)
		{
			buttonPressed(this, "cancel");	
		}
	}
    
    void Update()
    {
        if (buttonWeb != null)
        {
            // Visibility is checked every frame, so it follows whichever SetInformation overload
            // ran last.
            buttonWeb.SetActive(mURL != null);   
        }
    }
    
    public void OnWebButtonPressed()
    {
        Game.instance.PlayButtonSFX();
            
        Application.OpenURL(mURL);
        Game.instance.SendAnalyticEvent("FeaturedCharacterWebsiteViewed");
    }
}
