// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security): only the members
// src/Purchaser.cs calls. There is no real store here. UnityPurchasing.Initialize hands the listener a
// controller holding the products the builder configured. Nothing is paid: no product has a receipt,
// and InitiatePurchase ends in OnPurchaseFailed. Only the host/test call
// UnityPurchasing.CompletePaidPurchaseForTest(id) marks a product as paid and runs ProcessPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
		UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
	}

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum AndroidStore { NotSpecified, GooglePlay }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
		void RegisterPurchaseDeferredListener(Action<Product> callback);
	}

	public interface IStoreConfiguration { }

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public class StandardPurchasingModule
	{
		private static StandardPurchasingModule instance;

		// Which Android store the build targets; no store is chosen here.
		public AndroidStore androidStore { get; set; } = AndroidStore.NotSpecified;

		public static StandardPurchasingModule Instance()
		{
			if (instance == null)
				instance = new StandardPurchasingModule();
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		private class GooglePlayConfiguration : IGooglePlayConfiguration
		{
			public string PublicKey;
			public void SetPublicKey(string key) { PublicKey = key; }
		}

		private readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		private ConfigurationBuilder() { }

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id, id, type));
			return this;
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			if (googlePlay is T config)
				return config;
			throw new NotSupportedException("No store configuration of type " + typeof(T).Name + " in this stand-in.");
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }

		public ProductMetadata(string localizedPriceString)
		{
			this.localizedPriceString = localizedPriceString;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; private set; }
		public bool hasReceipt { get; internal set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		private readonly List<Product> list = new List<Product>();

		internal Product[] all { get { return list.ToArray(); } }

		internal void Add(Product product) { list.Add(product); }

		// The product with this id, or null.
		public Product WithID(string id)
		{
			return list.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public static class UnityPurchasing
	{
		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public ProductCollection products { get; } = new ProductCollection();
			public Action<Product> deferredListener;

			// No payment can be made here, so an attempt always fails.
			public void InitiatePurchase(Product product)
			{
				PurchaseFailureReason reason;
				if (product == null || products.WithID(product.definition.id) != product || !product.availableToPurchase)
					reason = PurchaseFailureReason.ProductUnavailable;
				else if (product.hasReceipt && product.definition.type != ProductType.Consumable)
					reason = PurchaseFailureReason.DuplicateTransaction;
				else
					reason = PurchaseFailureReason.PurchasingUnavailable;
				LastFailureReason = reason;
				listener.OnPurchaseFailed(product, reason);
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				if (this is T extension)
					return extension;
				throw new NotSupportedException("No store extension of type " + typeof(T).Name + " in this stand-in.");
			}

			// Hands every paid product to ProcessPurchase again, then reports that the restore ran.
			public void RestoreTransactions(Action<bool> callback)
			{
				RestoreCount++;
				foreach (Product product in products.all)
				{
					if (product.hasReceipt)
						listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
				if (callback != null)
					callback(true);
			}

			public void RegisterPurchaseDeferredListener(Action<Product> callback)
			{
				deferredListener = callback;
			}
		}

		private static IStoreListener listener;
		private static Store store;
		private static readonly HashSet<string> paidIds = new HashSet<string>();

		// Host/test side: the price string every product reports in metadata.localizedPriceString.
		// Read when Initialize builds the products; empty by default since no store is asked.
		public static string LocalizedPriceStringForTest { get; set; } = "";

		// Host/test side: what the stand-in has seen.
		public static IStoreListener Listener { get { return listener; } }
		public static IStoreController Controller { get { return store; } }
		public static PurchaseFailureReason? LastFailureReason { get; private set; }
		public static int RestoreCount { get; private set; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			UnityPurchasing.listener = listener;
			if (builder == null || builder.definitions.Count == 0)
			{
				store = null;
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			store = new Store();
			foreach (ProductDefinition definition in builder.definitions)
			{
				Product product = new Product(definition, new ProductMetadata(LocalizedPriceStringForTest));
				product.hasReceipt = paidIds.Contains(definition.id);
				store.products.Add(product);
			}
			listener.OnInitialized(store, store);
		}

		// Host/test side only: the store accepts payment for this product. The product gets a receipt
		// and the listener's ProcessPurchase runs; its result is returned.
		public static PurchaseProcessingResult CompletePaidPurchaseForTest(string productId)
		{
			if (store == null)
				throw new InvalidOperationException("UnityPurchasing is not initialized.");
			Product product = store.products.WithID(productId);
			if (product == null)
				throw new ArgumentException("No configured product with id '" + productId + "'.");
			paidIds.Add(productId);
			product.hasReceipt = true;
			return listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		// Host/test side: forget the listener, the controller and every paid product.
		public static void Reset()
		{
			listener = null;
			store = null;
			paidIds.Clear();
			LastFailureReason = null;
			RestoreCount = 0;
			LocalizedPriceStringForTest = "";
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	// Purchaser.cs imports this namespace but validates no receipts; this type only makes the namespace exist.
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException() { }
		public IAPSecurityException(string message) : base(message) { }
	}
}
