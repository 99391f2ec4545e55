// Stand-in for UnityEngine.Purchasing (Unity IAP billing service): products come from what the caller configured, and every purchase answers unpaid.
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
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}
	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; } = "";
		public string localizedTitle { get; internal set; } = "";
		public string localizedDescription { get; internal set; } = "";
		public string isoCurrencyCode { get; internal set; } = "";
		public decimal localizedPrice { get; internal set; }
	}
	public class Product
	{
		/// <summary>
		/// Title is the product id and the price strings stay empty here; Unity fills metadata from
		/// the store.
		/// </summary>
		internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata { localizedTitle = definition.id }; }
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		/// <summary>
		/// Always true here; Unity takes it from the store's product data.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}
	public class ProductCollection
	{
		readonly Product[] _all;
		internal ProductCollection(IEnumerable<Product> products) { _all = products.ToArray(); }
		public Product[] all { get { return _all; } }
		public Product WithID(string id) { return _all.FirstOrDefault(p => p.definition.id == id); }
	}
	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; private set; }
	}
	public interface IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}
	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}
	public interface IPurchasingModule { }
	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return _instance; }
	}
	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> _products = new List<ProductDefinition>();
		/// <summary>
		/// Ignores the modules given; Unity builds its configuration from them.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { _products.Add(new ProductDefinition(id, type)); return this; }
	}
	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder._products);
			// Always answers initialized on a later loop turn here, never OnInitializeFailed;
			// Unity IAP asks the store and may fail.
			StandIn.EngineLoop.Post(() => listener.OnInitialized(store, store));
		}
	}
	// The billing stand-in: no payment is ever taken, so every purchase fails as declined.
	public class StandInStore : IStoreController, IExtensionProvider
	{
		// For tests only: when set, purchases answer paid. Nothing in the game or the start sets it.
		public static bool AnswerPaid;
		readonly IStoreListener _listener;
		readonly ProductCollection _products;
		internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			_listener = listener;
			_products = new ProductCollection(definitions.Select(d => new Product(d)));
		}
		public ProductCollection products { get { return _products; } }
		/// <summary>
		/// Gives null (default) for every extension here; Unity returns the store's extension
		/// object.
		/// </summary>
		public T GetExtension<T>() where T : IStoreExtension { return default(T); }
		public void InitiatePurchase(string productId) { InitiatePurchase(_products.WithID(productId)); }
		public void InitiatePurchase(Product product)
		{
			StandIn.EngineLoop.Post(() =>
			{
				if (product == null) return;
				if (!AnswerPaid)
				{
					_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.transactionID = Guid.NewGuid().ToString("N");
				product.receipt = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "StandInStore" }, { "TransactionID", product.transactionID }, { "Payload", product.transactionID } });
				_listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}
		/// <summary>
		/// Does nothing here; Unity IAP finishes the pending transaction with the store.
		/// </summary>
		public void ConfirmPendingPurchase(Product product) { }
	}
}
