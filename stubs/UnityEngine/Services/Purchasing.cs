// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists every product, declines payment unless a test approves, restores nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		internal ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }

		internal ProductMetadata(string price, string title)
		{
			localizedPriceString = price;
			localizedTitle = title;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			// Price is fixed and the title is the id, always purchasable; Unity fills these from
			// the store.
			metadata = new ProductMetadata("$0.99", definition.id);
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		internal List<Product> all = new List<Product>();

		public Product WithID(string id)
		{
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule sInstance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return sInstance;
		}
	}

	public class ConfigurationBuilder
	{
		internal List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] more)
		{
			// The modules passed in are ignored.
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static bool approvePurchases;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener);
			foreach (ProductDefinition definition in builder.products)
				store.products.all.Add(new Product(definition));
			Debug.Log("IAP: store initialized with " + store.products.all.Count + " products");
			// Initialization completes at once and never calls OnInitializeFailed; in Unity it is
			// asynchronous and can fail.
			listener.OnInitialized(store, store);
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		IStoreListener mListener;

		public ProductCollection products { get; private set; }

		public Store(IStoreListener listener)
		{
			mListener = listener;
			products = new ProductCollection();
		}

		public void InitiatePurchase(Product product)
		{
			string id = product != null ? product.definition.id : "(none)";
			if (product == null || !products.all.Contains(product))
			{
				Debug.Log("IAP: purchase " + id + " failed, product unavailable");
				mListener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			}
			else if (UnityPurchasing.approvePurchases)
			{
				Debug.Log("IAP: purchase " + id + " approved");
				// The listener's result is ignored, so a Pending purchase is never held for
				// ConfirmPendingPurchase as in Unity.
				mListener.ProcessPurchase(new PurchaseEventArgs(product));
			}
			else
			{
				Debug.Log("IAP: purchase " + id + " declined");
				mListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return this is T ? (T)(object)this : default(T);
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			// Restoring reports success without redelivering any purchase; on Apple platforms
			// Unity re-sends owned non-consumables to ProcessPurchase.
			Debug.Log("IAP: restore transactions, nothing to restore");
			if (callback != null)
				callback(true);
		}
	}
}
