// Stand-in for the app store behind Unity IAP (no store here): initialization succeeds with the configured
// products; a purchase answers unpaid (OnPurchaseFailed, PaymentDeclined) unless a test's own call set
// PayNextPurchase, which makes it call ProcessPurchase with a Google Play style receipt (an Apple one on
// iPhone). Prices are those of the store's console: the catalogue.json beside this file (product id →
// price, currency, price string, title), or those a test puts in Metadata; a product in neither is
// listed unavailable, with no price. Restore answers false. Callbacks come in a later frame, as the
// store's do.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

namespace UnityEngine.Purchasing
{
	public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		/// <summary>Test switch: the next purchase is paid (then it resets). Off by default.</summary>
		public static bool PayNextPurchase;

		/// <summary>Test data: store metadata by product id, over the catalogue's.</summary>
		public static readonly Dictionary<string, ProductMetadata> Metadata = new Dictionary<string, ProductMetadata>();

		/// <summary>The store console's products (Purchasing/catalogue.json in the build output).</summary>
		static readonly JObject catalogue = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Purchasing", "catalogue.json")));

		static FakeStore()
		{
			EngineHost.OnReset += () => { PayNextPurchase = false; Metadata.Clear(); };
		}

		readonly IStoreListener listener;
		readonly ProductCollection collection = new ProductCollection();

		internal FakeStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			this.listener = listener;
			Add(definitions);
		}

		void Add(IEnumerable<ProductDefinition> definitions)
		{
			foreach (var definition in definitions)
			{
				if (collection.WithID(definition.id) != null) continue;
				ProductMetadata metadata;
				JToken listed = catalogue[definition.id];
				if (!Metadata.TryGetValue(definition.id, out metadata) && listed != null)
					metadata = new ProductMetadata((string)listed["priceString"], (string)listed["title"], "", (string)listed["currency"], (decimal)listed["price"]);
				collection.list.Add(new Product(definition, metadata ?? new ProductMetadata()) { availableToPurchase = metadata != null });
			}
		}

		internal void Initialize()
		{
			FrameQueue.NextFrame(() => listener.OnInitialized(this, this));
		}

		public ProductCollection products { get { return collection; } }

		public void InitiatePurchase(Product product)
		{
			InitiatePurchase(product, null);
		}

		public void InitiatePurchase(Product product, string payload)
		{
			bool pay = PayNextPurchase;
			PayNextPurchase = false;
			Debug.Log("FakeStore: purchase of " + product.definition.id + (pay ? " paid" : " not paid"));
			FrameQueue.NextFrame(() =>
			{
				if (!pay)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.transactionID = Guid.NewGuid().ToString("N");
				product.receipt = Receipt(product, payload);
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}

		static string Receipt(Product product, string payload)
		{
			var purchase = JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "orderId", product.transactionID },
				{ "packageName", Application.identifier },
				{ "productId", product.definition.storeSpecificId },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "developerPayload", payload ?? "" },
				{ "purchaseToken", product.transactionID }
			});
			bool apple = Application.platform == RuntimePlatform.IPhonePlayer;
			return JsonConvert.SerializeObject(new Dictionary<string, string>
			{
				{ "Store", apple ? "AppleAppStore" : "GooglePlay" },
				{ "TransactionID", product.transactionID },
				{ "Payload", apple ? Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(purchase))
					: JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", purchase }, { "signature", "" } }) }
			});
		}

		public void ConfirmPendingPurchase(Product product)
		{
			Debug.Log("FakeStore: confirmed " + product.definition.id);
		}

		public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback)
		{
			Add(additionalProducts);
			FrameQueue.NextFrame(successCallback);
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(object)this;
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			FrameQueue.NextFrame(() => callback(false));
		}
	}
}
