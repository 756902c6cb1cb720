// Stand-in for the app store (UnityEngine.Purchasing), written for this project: it answers unpaid; only a test's own call may approve one purchase of one product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	/// <summary>
	/// Unity IAP's IExtensionProvider offers GetExtension; this one has no members.
	/// </summary>
	public interface IExtensionProvider { }

	public interface IPurchasingModule { }
	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		StandardPurchasingModule() { }
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public static class GooglePlay { public const string Name = "GooglePlay"; }
	public static class MacAppStore { public const string Name = "MacAppStore"; }

	/// <summary>Store-specific product ids: { id, storeName } in a collection initialiser.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder
	{
		public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();
		internal readonly List<ProductDefinition> ordered = new List<ProductDefinition>();
		ConfigurationBuilder() { }
		/// <summary>
		/// The modules are ignored and each call builds a new, empty builder; in Unity IAP the
		/// modules choose the store.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		/// <summary>
		/// The product type and the store ids are ignored here; Unity IAP keeps them in the
		/// definition.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			var d = new ProductDefinition(id);
			products.RemoveWhere(p => p.id == id);
			ordered.RemoveAll(p => p.id == id);
			products.Add(d);
			ordered.Add(d);
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductDefinition(string id) { this.id = id; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public string localizedTitle { get; }
		public string localizedDescription { get; }
		public decimal localizedPrice { get; }
		public ProductMetadata(string priceString, string title, string description, decimal localizedPrice)
		{
			localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; this.localizedPrice = localizedPrice;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public bool availableToPurchase { get; }
		public bool hasReceipt { get { return receipt != null; } }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
	}

	public class ProductCollection
	{
		readonly Product[] products;
		internal ProductCollection(Product[] products) { this.products = products; }
		public Product[] all { get { return products; } }
		public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public override string ToString() { return "PurchaseEventArgs(" + purchasedProduct.definition.id + ", " + purchasedProduct.transactionID + ")"; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) { StoreStandIn.Initialize(listener, builder); }
	}

	/// <summary>The store of this project: every product unowned, every purchase declined as unpaid.</summary>
	public static class StoreStandIn
	{
		public const string PlaceholderPrice = "0,99 €";
		class Pending { public int frame; public Action answer; }
		static readonly List<Pending> pending = new List<Pending>();
		static readonly List<Product> issued = new List<Product>();
		static string approvedProduct;
		static int nextTransaction;

		static StoreStandIn()
		{
			Engine.perFrame.Add(Tick);
			Engine.OnReset += Reset;
		}

		/// <summary>The next InitiatePurchase (only that one) succeeds if it buys this product: ProcessPurchase is called and the product then has a receipt; any other clears the approval.</summary>
		public static void ApproveNextPurchaseForTest(string productId) { approvedProduct = productId; }

		/// <summary>Drops pending answers and a pending approval and clears every receipt; hooked to Engine.OnReset.</summary>
		public static void Reset()
		{
			pending.Clear();
			approvedProduct = null;
			foreach (var p in issued) { p.receipt = null; p.transactionID = null; }
			issued.Clear();
		}

		internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Every product gets the fixed price string, its id as title, an empty description and
			// 0.99 as price, where Unity IAP takes these from the store.
			var products = builder.ordered.Select(d => new Product(d, new ProductMetadata(PlaceholderPrice, d.id, "", 0.99m))).ToArray();
			issued.AddRange(products);
			var controller = new Controller(listener, new ProductCollection(products));
			// OnInitializeFailed is never called here, even with no products, where Unity IAP
			// reports NoProductsAvailable.
			Later(() => listener.OnInitialized(controller, controller));
		}

		static void Later(Action answer) { pending.Add(new Pending { frame = Time.frameCount, answer = answer }); }

		static void Tick()
		{
			foreach (var p in pending.Where(p => p.frame < Time.frameCount).ToList())
			{
				pending.Remove(p);
				try { p.answer(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		class Controller : IStoreController, IExtensionProvider
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; }
			public Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

			public void InitiatePurchase(Product product)
			{
				if (product == null) { Debug.LogWarning("StoreStandIn: InitiatePurchase with no product"); return; }
				var own = products.WithID(product.definition.id);
				bool approved = approvedProduct == product.definition.id;
				approvedProduct = null;
				if (own == null) { Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable)); return; }
				if (!approved) { Later(() => listener.OnPurchaseFailed(own, PurchaseFailureReason.PaymentDeclined)); return; }
				Later(() =>
				{
					own.transactionID = "standin-" + (++nextTransaction);
					own.receipt = "{\"Store\":\"StoreStandIn\",\"TransactionID\":\"" + own.transactionID + "\",\"Payload\":\"test\"}";
					// The returned PurchaseProcessingResult is ignored, so Pending does not keep
					// the purchase open as it does in Unity IAP.
					listener.ProcessPurchase(new PurchaseEventArgs(own));
				});
			}
		}
	}
}
