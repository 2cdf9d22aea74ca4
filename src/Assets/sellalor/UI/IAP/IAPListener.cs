/*
 * Relays purchase events from IAPManager to UI listeners, and on success unlocks the bought item
 * in GameData and saves. Start publishes the static instance and subscribes, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPListener : MonoBehaviour {
    public event IAPManager.IAPManagerPurchaseSucceeded  purchaseSucceeded;
    public event IAPManager.IAPManagerPurchaseFailed  purchaseFailed;
	public event IAPManager.IAPManagerSetupFailed  setupFailed;

	private static IAPListener mInstance;

	public static IAPListener instance {
		get { return mInstance; }
	}

	void Start() {

        mInstance = this;

        IAPManager.instance.setupFailed += OnSetupFailed;
        IAPManager.instance.purchaseSucceeded += OnPurchaseSucceeded;
        IAPManager.instance.purchaseFailed += OnPurchaseFailed;
    }

	void OnDestroy() {
        IAPManager.instance.setupFailed -= OnSetupFailed;
        IAPManager.instance.purchaseSucceeded -= OnPurchaseSucceeded;
        IAPManager.instance.purchaseFailed -= OnPurchaseFailed;
    }
	
	void OnSetupFailed() {
		if (setupFailed != null)
			setupFailed();        
    }

    void OnPurchaseFailed(Product purchase, PurchaseFailureReason reason) {
		// The failure dialog appears before subscribers are told.
		GameplayUI.instance.ShowDialog ("MenuDialogOK", EMLocalizedText.Get("[PURCHASE_FAIL]"), null);        

        if (purchaseFailed != null)
            purchaseFailed(purchase, reason);
    }

    void OnPurchaseSucceeded(string id) {
        // Product ids carry the item index after the prefix, so "char3" unlocks character 3;
        // int.Parse throws if the rest is not an integer.
        if (id.StartsWith("char"))
		{
			int charIndex = int.Parse(id.Replace("char", ""));
			GameData.instance.UnlockCharacter(charIndex);
		}

        if (id.StartsWith("launcher"))
		{
			int launcherIndex = int.Parse(id.Replace("launcher", ""));
			GameData.instance.UnlockLauncher(launcherIndex);
		}
		// Saves even when the id matches neither prefix.
		GameData.instance.Save();

        if (purchaseSucceeded!= null)
			purchaseSucceeded(id);
    }
}
