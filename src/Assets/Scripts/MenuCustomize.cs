/*
 * Drives the customize menu: a root view showing the chosen character and launcher, plus two
 * horizontal selection strips where the player picks, buys or reads about items. OnEnable rebuilds
 * both strips from a single cell prefab, scrolls each to the saved choice and refreshes the root
 * sprites. Every frame, Update rescales cells by their distance from the strip centre, greys out
 * locked ones, sets the title and the select button's label, and shows the info button. LateUpdate
 * then moves the highlight markers onto the chosen cells. The button handlers switch between root
 * and strip views and apply selections or purchases through the shared game data.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class MenuCustomize : MonoBehaviour {
  private const bool kDebugBuild = false;

  public GameObject characterSelect;
  public GameObject launcherSelect;
  public GameObject root;
  public RectTransform characterContentRect;
  public RectTransform launcherContentRect;

  public ScrollRectSnapper characterScrollRectSnapper;
  public ScrollRectSnapper launcherScrollRectSnapper;

  public GameObject selectButton;

  public Avatar avatar;

  public Transform activeCharacterHighlight;
  public Transform activeLauncherHighlight;

  public GameObject unlockButton;
  public GameObject unlockSmallButton;
  public GameObject infoButton;

  public GameObject customizeSelectCellPrefab;

  public Image currentCharacter;
  public Image currentLauncher;

  public Text title;

  /// <summary>
  /// Set just before the info dialog opens, so that the next OnEnable keeps the current strip view
  /// instead of rebuilding the menu and returning to root.
  /// </summary>
  bool mShowingInfoDialog;

  void OnEnable() {
    Game.instance.PlayButtonSFX();

    // Clearing the flag here means only the first re-enable after the info dialog is skipped; any
    // later enable rebuilds the menu normally.
    if (mShowingInfoDialog) {
      mShowingInfoDialog = false;
      return;
    }

    // Puts the menu back on the root view, with the strips hidden and the root button set shown,
    // before the strips are rebuilt.
    OnBackPressed();

    // Instead of using the pre-existing prefabs that are in the menu, we dynamically create them from a single cell prefab
    DynamicallyPopulate(characterContentRect, UnlockableData.UnlockableItemType.Character);
    DynamicallyPopulate(launcherContentRect, UnlockableData.UnlockableItemType.Launcher);

    // The content rects are only marked for a layout rebuild here; positions set by
    // DynamicallyPopulate and ScrollToChosenItems are applied directly rather than waiting for the
    // layout pass.
    LayoutRebuilder.MarkLayoutForRebuild(characterContentRect);
    LayoutRebuilder.MarkLayoutForRebuild(launcherContentRect);

    ScaleElementsBasedOnDistanceFromCenter(characterContentRect);
    ScaleElementsBasedOnDistanceFromCenter(launcherContentRect);

    ScrollToChosenItems();
    UpdateUI();
  }

  void UpdateUI() {
    currentCharacter.sprite = UnlockableData.instance.CharacterWithIdentifier(GameData.instance.chosenCharacter);
    currentLauncher.sprite = UnlockableData.instance.LauncherWithIdentifier(GameData.instance.chosenLauncher);

    currentCharacter.SetNativeSize();
    currentLauncher.SetNativeSize();
  }

  /// <summary>
  /// Cells are laid out in a row 120 units apart and centred on the container's origin. For
  /// example, with 4 unlockables halfWidth is 240, so the cells sit at x = -240, -120, 0 and 120.
  /// The -1 passed as rarity is how every item of the given type is requested.
  /// </summary>
  void DynamicallyPopulate(RectTransform container, UnlockableData.UnlockableItemType type) {
    for (int i = 0; i < container.childCount; i++) {
      Destroy(container.GetChild(i).gameObject);
    }

    List<UnlockableData.UnlockableItem> unlockables = UnlockableData.instance.UnlockablesWithRarity(-1, type);
    for (int i = 0; i < unlockables.Count; i++) {
      UnlockableData.UnlockableItem item = unlockables[i];
      GameObject cell = Instantiate(customizeSelectCellPrefab);

      cell.GetComponent<Image>().sprite = item.sprite;
      cell.GetComponent<Image>().SetNativeSize();

      cell.transform.SetParent(container);

      // Depends only on the item count, so it has the same value on every pass of the loop.
      float halfWidth = (unlockables.Count / 2.0f) * 120.0f;
      cell.transform.localPosition = new Vector3(i * 120 - halfWidth, 0, 0);
      // Starting scale matches maxScale in ScaleElementsBasedOnDistanceFromCenter, which resizes
      // the cells again as soon as it runs.
      cell.transform.localScale = new Vector3(0.005f, 0.005f, 1);
    }
  }

  /// <summary>
  /// Matches cells to an identifier through their sprite. If several cells match, the last one
  /// wins. If none match, the first child is returned, so the container must have at least one
  /// child.
  /// </summary>
  private Transform ChosenItem(RectTransform scrollRect, int chosenItemId) {
    Transform foundItem = scrollRect.GetChild(0);
    for (int j = 0; j < scrollRect.childCount; j++) {
      int contentItemId = UnlockableData.instance.IdentifierForUnlockable(scrollRect.GetChild(j).GetComponent<Image>().sprite);
      if (contentItemId == chosenItemId) {
        foundItem = scrollRect.GetChild(j);
      }
    }

    return foundItem;
  }

  /// <summary>
  /// Moves each content rect left by the chosen cell's x so that cell lands at the strip's centre.
  /// It also tells the snapper which object is snapped, and the title and select logic read that
  /// object.
  /// </summary>
  private void ScrollToChosenItems() {
    // Scroll to active character
    Transform characterItem = ChosenItem(characterContentRect, GameData.instance.chosenCharacter);

    // Scroll to character
    characterContentRect.transform.localPosition = new Vector3(-characterItem.transform.localPosition.x,
                                                               characterContentRect.transform.localPosition.y, 
                                                               characterContentRect.transform.localPosition.z);
    characterScrollRectSnapper.snappedObject = characterItem.gameObject;

    // Scroll to active launcher
    Transform launcherItem = ChosenItem(launcherContentRect, GameData.instance.chosenLauncher);

    // Scroll to launcher
    launcherContentRect.transform.localPosition = new Vector3(-launcherItem.transform.localPosition.x,
                                                              launcherContentRect.transform.localPosition.y,
                                                              launcherContentRect.transform.localPosition.z);
    launcherScrollRectSnapper.snappedObject = launcherItem.gameObject;
  }

  public void OnClosePressed() {
    Game.instance.PlayButtonSFX();

    // From the root view, Close leaves the menu. From a strip view, it only goes back to root.
    if (root.activeSelf) {
      GameplayUI.instance.OpenPreviousMenu();
    } else {
      OnBackPressed();
    }
  }

  /// <summary>
  /// The cells are rescaled after the panel is activated because the unlocked-state check inside
  /// the scaling step depends on characterSelect.activeSelf.
  /// </summary>
  public void OnCharacterPressed() {
    Game.instance.PlayButtonSFX();

    characterSelect.SetActive(true);
    root.SetActive(false);

    selectButton.SetActive(true);

    ScaleElementsBasedOnDistanceFromCenter(characterContentRect);
    ScrollToChosenItems();

    unlockButton.SetActive(false);
    unlockSmallButton.SetActive(true);
    infoButton.SetActive(true);
  }

  public void OnLauncherPressed() {
    Game.instance.PlayButtonSFX();

    launcherSelect.SetActive(true);
    root.SetActive(false);

    selectButton.SetActive(true);

    ScaleElementsBasedOnDistanceFromCenter(launcherContentRect);
    ScrollToChosenItems();

    unlockButton.SetActive(false);
    unlockSmallButton.SetActive(true);
    infoButton.SetActive(true);
  }

  public void OnBackPressed() {
    Game.instance.PlayButtonSFX();

    characterSelect.SetActive(false);
    launcherSelect.SetActive(false);
    root.SetActive(true);

    selectButton.SetActive(false);

    unlockButton.SetActive(true);
    unlockSmallButton.SetActive(false);
    infoButton.SetActive(false);
  }

  /// <summary>
  /// Content width leaves three extra cell widths of slack, e.g. 5 cells give (5 + 3) * 120 = 960.
  /// A cell's scale falls linearly from 0.005 at the strip centre to 0.003 at 120 units away, and
  /// stays at 0.003 beyond that. For example, a cell 60 units off centre gets 0.003 + 0.002 * 0.5 =
  /// 0.004.
  /// </summary>
  private void ScaleElementsBasedOnDistanceFromCenter(RectTransform contentRect) {
    float contentWidth = (contentRect.transform.childCount + 3) * 120;
    contentRect.sizeDelta = new Vector2(contentWidth, contentRect.sizeDelta.y);

    for (int i = 0; i < contentRect.transform.childCount; i++) {
      RectTransform rectTransform = (RectTransform)contentRect.GetChild(i);
      // The cell's position inside the content plus the content's own scroll offset gives its
      // distance from the visible centre.
      float containerX = rectTransform.localPosition.x + contentRect.localPosition.x;
      float dist = Mathf.Abs(containerX);

      float minScale = 0.003f;
      float maxScale = 0.005f;

      if (dist > 120.0f) {
        rectTransform.localScale = new Vector3(minScale, minScale, 1.0f);
      } else {
        float scale = minScale + ((maxScale - minScale) * (1.0f - (dist / 120.0f)));
        rectTransform.localScale = new Vector3(scale, scale, 1.0f);
      }

      // Which identifier table is consulted, character or launcher, depends on whether the
      // character panel is active, not on which container was passed in.
      bool unlocked = false;
      if (characterSelect.activeSelf) {
        int id = UnlockableData.instance.IdentifierForCharacter(rectTransform.GetComponent<Image>().sprite);
        unlocked = GameData.instance.IsCharacterUnlocked(id);
      } else {
        int id = UnlockableData.instance.IdentifierForLauncher(rectTransform.GetComponent<Image>().sprite);
        unlocked = GameData.instance.IsLauncherUnlocked(id);
      }

      if (unlocked) {
        rectTransform.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
      } else {
        // Locked items are drawn half-bright and mostly transparent. Unlocked ones keep their full
        // colour.
        rectTransform.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
      }
    }
  }

  /// <summary>
  /// Scroll-rect value-changed callbacks. Both ignore the scroll value and only rescale the
  /// matching strip.
  /// </summary>
  public void OnCharacterValueChanged(Vector2 value) {
    ScaleElementsBasedOnDistanceFromCenter(characterContentRect);
  }

  public void OnLauncherValueChanged(Vector2 value) {
    ScaleElementsBasedOnDistanceFromCenter(launcherContentRect);
  }

  /// <summary>
  /// The title shows the localized name of the item the snapper currently holds, or the generic
  /// customize heading when the root view is shown.
  /// </summary>
  private void UpdateTitle() {
    if (characterSelect.activeSelf) {
      int characterId = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
      var characterItem = UnlockableData.instance.FindUnlockableItem(characterId, UnlockableData.UnlockableItemType.Character);
      title.text = characterItem.LocalizedName();
    } else if (launcherSelect.activeSelf) {
      int launcherId = UnlockableData.instance.IdentifierForLauncher(launcherScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
      var launcherItem = UnlockableData.instance.FindUnlockableItem(launcherId, UnlockableData.UnlockableItemType.Launcher);
      title.text = launcherItem.LocalizedName();
    } else {
      title.text = EMLocalizedText.Get("[CUSTOMIZE]");
    }
  }

  /// <summary>
  /// Both strips are rescaled each frame, even when hidden. This keeps scale and tint in step with
  /// snapping motion that the value-changed callbacks may not report.
  /// </summary>
  void Update() {
    UpdateTitle();

    ScaleElementsBasedOnDistanceFromCenter(launcherContentRect);
    ScaleElementsBasedOnDistanceFromCenter(characterContentRect);

    // The info button appears only on the character strip, and only when the snapped character has
    // a non-empty special unlock link.
    bool showInfo = false;
    if (characterSelect.activeSelf) {
      int characterId = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
      UnlockableData.UnlockableItem characterItem = UnlockableData.instance.FindUnlockableItem(characterId, UnlockableData.UnlockableItemType.Character);
      if (characterItem.specialUnlockLink != null && characterItem.specialUnlockLink.Length > 0) {
        showInfo = true;
      }
    }

    infoButton.SetActive(showInfo);

    // The select button label is "[SELECT]" for owned items. In the macOS editor it is a fixed
    // placeholder price. Otherwise it is the store price for the product id, e.g. character 7 maps
    // to "char7", or "[UNAVAILABLE]" when the store has no information for that id.
    if (characterSelect.activeSelf) {
      int characterId = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
      bool unlocked = GameData.instance.IsCharacterUnlocked(characterId);

      Text buttonText = selectButton.transform.FindChild("Text").GetComponent<Text>();

      if (unlocked) {
        buttonText.text = EMLocalizedText.Get("[SELECT]");
      } else if (Application.platform == RuntimePlatform.OSXEditor) {
        buttonText.text = "$0.99";
      } else {
        string productId = "char" + characterId;
        var productInformation = IAPManager.instance.ProductInformation(productId);
        if (productInformation == null) {
          buttonText.text = EMLocalizedText.Get("[UNAVAILABLE]");
        } else {
          buttonText.text = productInformation.localizedPriceString;
        }
      }
    } else if (launcherSelect.activeSelf) {
      int launcherId = UnlockableData.instance.IdentifierForLauncher(launcherScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
      bool unlocked = GameData.instance.IsLauncherUnlocked(launcherId);

      Text buttonText = selectButton.transform.FindChild("Text").GetComponent<Text>();
      if (unlocked) {
        buttonText.text = EMLocalizedText.Get("[SELECT]");
      } else if (Application.platform == RuntimePlatform.OSXEditor) {
        buttonText.text = "$0.99";
      } else {
        string productId = "launcher" + launcherId;
        var productInformation = IAPManager.instance.ProductInformation(productId);
        if (productInformation == null) {
          buttonText.text = EMLocalizedText.Get("[UNAVAILABLE]");
        } else {
          buttonText.text = productInformation.localizedPriceString;
        }
      }
    }
  }

  /// <summary>
  /// Runs after Update has rescaled the cells, so each highlight takes the current position and 0.3
  /// times the chosen cell's scale.
  /// </summary>
  void LateUpdate() {
    Transform activeCharacter = ChosenItem(characterContentRect, GameData.instance.chosenCharacter);
    activeCharacterHighlight.transform.position = activeCharacter.transform.position;
    activeCharacterHighlight.transform.localScale = activeCharacter.transform.localScale * 0.3f;

    Transform activeLauncher = ChosenItem(launcherContentRect, GameData.instance.chosenLauncher);
    activeLauncherHighlight.transform.position = activeLauncher.transform.position;
    activeLauncherHighlight.transform.localScale = activeLauncher.transform.localScale * 0.3f;
  }

  /// <summary>
  /// Owned items become the active choice and the avatar changes at once. Locked items start a
  /// store purchase on devices, but are unlocked directly in the macOS editor. Data is saved and
  /// the root sprites are refreshed in every case.
  /// </summary>
  public void OnSelectPressed() {
    Game.instance.PlayButtonSFX();

    if (characterSelect.activeSelf) {
      int characterId = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
      if (GameData.instance.IsCharacterUnlocked(characterId)) {
        avatar.ChangeAvatar(characterId);
        GameData.instance.chosenCharacter = characterId;
        Game.instance.SendAnalyticEvent("CharacterChosenInCustomize", "identifier", characterId);
      } else if (Application.platform != RuntimePlatform.OSXEditor) {
        string productId = "char" + characterId;
        IAPManager.instance.BuyProductID(productId);
        Game.instance.SendAnalyticEvent("PurchaseCharacterStarted", "identifier", characterId);
      } else {
        GameData.instance.UnlockCharacter(characterId);
      }

      // Runs even when only a purchase was started, so it saves whatever state the purchase call
      // has changed so far.
      GameData.instance.Save();
      UpdateUI();

    } else {
      int launcherId = UnlockableData.instance.IdentifierForLauncher(launcherScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
      if (GameData.instance.IsLauncherUnlocked(launcherId)) {
        avatar.ChangeLauncher(launcherId);
        GameData.instance.chosenLauncher = launcherId;
        Game.instance.SendAnalyticEvent("LauncherChosenInCustomize", "identifier", launcherId);
      } else if (Application.platform != RuntimePlatform.OSXEditor) {
        string productId = "launcher" + launcherId;
        IAPManager.instance.BuyProductID(productId);
        Game.instance.SendAnalyticEvent("PurchaseLauncherStarted", "identifier", launcherId);
      } else {
        GameData.instance.UnlockLauncher(launcherId);
      }

      GameData.instance.Save();
      UpdateUI();
    }
  }

  public void OnUnlockPressed() {
    Game.instance.PlayButtonSFX();

    GameplayUI.instance.ShowMenu("MenuUnlock");
  }

  /// <summary>
  /// The featured-character message fills three placeholders with rich-text colour tags: the
  /// character name and creator in green, and the game name in red. The link is passed to the
  /// dialog.
  /// </summary>
  public void OnInfoPressed() {
    Game.instance.PlayButtonSFX();

    int characterId = UnlockableData.instance.IdentifierForCharacter(characterScrollRectSnapper.snappedObject.GetComponent<Image>().sprite);
    UnlockableData.UnlockableItem characterItem = UnlockableData.instance.FindUnlockableItem(characterId, UnlockableData.UnlockableItemType.Character);
    string message = EMLocalizedText.Get("[FEATURED_CHARACTER]", new object[] { "<color=green>" + characterItem.LocalizedName() + "</color>",
                                                                                "<color=red>" + characterItem.specialUnlockGameName + "</color>",
                                                                                "<color=green>" + characterItem.specialUnlockCreator + "</color>" });
    // Must be set before ShowDialog, because opening the dialog can re-enable this menu later, and
    // OnEnable checks this flag.
    mShowingInfoDialog = true;

    GameplayUI.instance.ShowDialog("MenuDialogOK", message, characterItem.specialUnlockLink);

    Game.instance.SendAnalyticEvent("FeaturedCharacterInfoViewedInCustomize", "identifier", characterId);
  }
}
