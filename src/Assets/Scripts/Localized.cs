using UnityEngine;

using UnityEngine.UI;

public class Localized : MonoBehaviour {

  public enum LocalizedUpdateTime {
    Awake,
    Update,
    Never
  }

  public string key;
  public GameObject dataSource;

  public LocalizedUpdateTime updateTime = LocalizedUpdateTime.Update;
  private Text mLabel;

  private static bool mDisplayMissingKeys = true;

  // Use this for initialization
  void Awake() {
    if (updateTime != LocalizedUpdateTime.Never) {
      UpdateText();
    }
  }

  // Update is called once per frame
  void Update() {
    if (updateTime == LocalizedUpdateTime.Update) {
      UpdateText();
    }
  }

  private void UpdateText() {
    if (mLabel == null) {
      mLabel = GetComponent<Text>();
    }

    string origText = EMLocalizedText.Get(key);
    if (origText != key) {
      string newText = origText;

      // If we have any parameters in the string that need filling, ask our data source for formatted text
      if (origText.Contains("{")) {
        ILocalizedDataSource iLocDataSource = dataSource.GetComponent<ILocalizedDataSource>();
        if (iLocDataSource == null) {
          Debug.LogError("Data source does not implement ILocalizedDataSource: " + dataSource.name);
        } else {
          newText = iLocDataSource.ProvideDataForLocalizedText(key, newText);
        }
      }

      mLabel.text = newText;
    } else {
	    if( mDisplayMissingKeys ) {
		    Debug.LogError("String key missing: " + key);
	    }
    }

  }
}
