/*
 * A persistent singleton that registers one non-consumable store product per unlockable item with
 * Unity IAP and forwards store results to its three events. Start begins the setup. Until
 * OnInitialized arrives the controller is null, so product lookups return null, purchases fail
 * with ProductUnavailable through purchaseFailed, and restores are refused. Every processed
 * purchase raises purchaseSucceeded with its product id and is marked Complete at once.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
	public delegate void IAPManagerPurchaseSucceeded(string id);
	public delegate void IAPManagerPurchaseFailed(Product product, PurchaseFailureReason reason);
	public delegate void IAPManagerSetupFailed();

	public event IAPManagerPurchaseSucceeded purchaseSucceeded;
	public event IAPManagerPurchaseFailed purchaseFailed;
	public event IAPManagerSetupFailed setupFailed;

	static IAPManager mInstance;

	IStoreController mStoreController;
	IExtensionProvider mStoreExtensionProvider;

	public static IAPManager instance
	{
		get { return mInstance; }
	}

	void Awake()
	{
		// Later copies destroy themselves, so the first instance and its store connection outlive
		// scene loads.
		if (mInstance != null && mInstance != this)
		{
			Destroy(gameObject);
			return;
		}

		mInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// Only the surviving instance sets up the store, and only while no controller exists.
		if (mInstance == this && mStoreController == null)
		{
			InitializePurchasing();
		}
	}

	void InitializePurchasing()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Relies on UnlockableData.instance being set before this Start runs.
		UnlockableData.UnlockableItem[] items = UnlockableData.instance.items;
		for (int i = 0; i < items.Length; i++)
		{
			builder.AddProduct(ProductID(items[i]), ProductType.NonConsumable);
		}

		UnityPurchasing.Initialize(this, builder);
	}

	static string ProductID(UnlockableData.UnlockableItem item)
	{
		// A character with identifier 3 becomes "char3". Every other type, None included, gets the
		// "launcher" prefix, so launcher 3 becomes "launcher3".
		string prefix = item.type == UnlockableData.UnlockableItemType.Character ? "char" : "launcher";
		return prefix + item.identifier;
	}

	public ProductMetadata ProductInformation(string id)
	{
		if (mStoreController == null)
		{
			return null;
		}

		Product product = mStoreController.products.WithID(id);
		// Null while the store isn't ready or when the id is unknown.
		return product != null ? product.metadata : null;
	}

	public void BuyProductID(string id)
	{
		Product product = mStoreController != null ? mStoreController.products.WithID(id) : null;
		if (product == null || !product.availableToPurchase)
		{
			Debug.Log("IAPManager: can't buy " + id);
			// Local failures use the same callback as store failures; the product is null when the
			// id is unknown or the store isn't ready.
			OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			return;
		}

		mStoreController.InitiatePurchase(product);
	}

	public void RestorePurchases()
	{
		if (mStoreController == null)
		{
			Debug.Log("IAPManager: can't restore, the store isn't ready");
			return;
		}

		// Restored purchases come back through ProcessPurchase, as with new purchases in Unity
		// IAP.
		mStoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(OnRestoreFinished);
	}

	void OnRestoreFinished(bool result)
	{
		// The result is only logged; no event is raised.
		Debug.Log("IAPManager: restore finished: " + result);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		mStoreController = controller;
		mStoreExtensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("IAPManager: store setup failed: " + error);
		if (setupFailed != null)
		{
			setupFailed();
		}
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		if (purchaseSucceeded != null)
		{
			// The id has the ProductID form, such as "char3", not the bare item identifier.
			purchaseSucceeded(e.purchasedProduct.definition.id);
		}

		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		if (purchaseFailed != null)
		{
			purchaseFailed(product, reason);
		}
	}
}
