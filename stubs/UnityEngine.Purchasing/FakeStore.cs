// Stand-in for the app store's billing behind Unity IAP: takes no payment, so every purchase fails as not paid and a restore finds nothing; only a test's own FakeStore.CompleteNextPurchase call lets one purchase through.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing {
	public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions {
		public const string NOT_PAID_MESSAGE = "Not paid: this build takes no payment";

		// Approvals made by tests: a product id, or null for whichever product is bought next.
		private static readonly List<string> approvals = new List<string>();

		private readonly IDetailedStoreListener listener;
		private readonly ProductCollection collection;

		// For tests only: the next purchase of productId (of any product if null) is paid and succeeds.
		public static void CompleteNextPurchase(string productId = null) {
			lock (approvals) {
				approvals.Add(productId);
			}
		}

		internal FakeStore(IDetailedStoreListener listener, List<ProductDefinition> definitions) {
			this.listener = listener;
			List<Product> products = new List<Product>();
			foreach (ProductDefinition d in definitions) {
				products.Add(new Product(d, new ProductMetadata("$0.99", "USD", 0.99m)));
			}
			collection = new ProductCollection(products);
		}

		public ProductCollection products { get { return collection; } }

		public void InitiatePurchase(Product product) {
			if (product == null || collection.WithID(product.definition.id) != product) {
				listener.OnPurchaseFailed(product, new PurchaseFailureDescription(product != null ? product.definition.id : null, PurchaseFailureReason.ProductUnavailable, "Unknown product"));
				return;
			}
			if (!TakeApproval(product.definition.id)) {
				Debug.Log("[FakeStore] Purchase of " + product.definition.id + " failed: " + NOT_PAID_MESSAGE);
				listener.OnPurchaseFailed(product, new PurchaseFailureDescription(product.definition.id, PurchaseFailureReason.PaymentDeclined, NOT_PAID_MESSAGE));
				return;
			}
			product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"" + product.definition.id + "\"}";
			Debug.Log("[FakeStore] Purchase of " + product.definition.id + " approved by a test");
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		private static bool TakeApproval(string productId) {
			lock (approvals) {
				int index = approvals.FindIndex(a => a == productId);
				if (index < 0) {
					index = approvals.FindIndex(a => a == null);
				}
				if (index < 0) {
					return false;
				}
				approvals.RemoveAt(index);
				return true;
			}
		}

		public T GetExtension<T>() where T : IStoreExtension {
			return this is T ext ? ext : default(T);
		}

		public void RestoreTransactions(Action<bool> callback) {
			Debug.Log("[FakeStore] Restore: no purchases to restore");
			if (callback != null) {
				callback(true);
			}
		}
	}
}
