/*
 * Button handlers that each play the shared button sound first, then either go back a menu or open
 * an external page in the browser.
 */
using UnityEngine;

public class MenuCredits : MonoBehaviour {
  public void OnClosePressed() {
    Game.instance.PlayButtonSFX();

    // Goes back to whichever menu was open before, not to a fixed menu.
    GameplayUI.instance.OpenPreviousMenu();
  }

  public void OnFacebookPressed() {
    Game.instance.PlayButtonSFX();

    Application.OpenURL("https://www.facebook.com/examplegame/");
  }

  public void OnTwitterPressed() {
    Game.instance.PlayButtonSFX();

    Application.OpenURL("https://twitter.com/examplegamedev");
  }

  public void OnTumblrPressed() {
    Game.instance.PlayButtonSFX();

    Application.OpenURL("http://examplegame.example");
  }

}
