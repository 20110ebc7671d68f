// Stand-in for Unity IAP's store interfaces (UnityEngine.Purchasing.IStoreListener, IDetailedStoreListener, IStoreController, IExtensionProvider, IAppleExtensions, PurchaseEventArgs).
using System;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing {
	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product) {
			purchasedProduct = product;
		}
	}

	/// <summary>
	/// Unlike Unity IAP's IStoreListener, this stub declares no OnInitializeFailed and no
	/// two-argument OnPurchaseFailed.
	/// </summary>
	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
	}

	public interface IDetailedStoreListener : IStoreListener {
		void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
	}

	/// <summary>
	/// Unity IAP's controller also has payload and string-id purchases, ConfirmPendingPurchase and
	/// FetchAdditionalProducts; this stub has none of them.
	/// </summary>
	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}
}
