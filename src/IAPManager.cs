using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

/// <summary>
/// Buys the catalog's products through Unity IAP and tells the store items how each purchase went.
/// </summary>
public class IAPManager : MivoNor.Utils.MonoSingleton<IAPManager>, IDetailedStoreListener
{
    public static event Action<string> OnPurchaseAttempted;
    public static event Action<Product> OnIAPPurchaseSucceeded;
    public static event Action<Product> OnIAPPurchaseFailed;

    /// <summary>
    /// The catalog, set in the inspector: coin packs too, their value the coins they give; ids match the store items' iapIDs.
    /// </summary>
    [SerializeField] private List<ProductData> products;

    private IStoreController controller;
    private IExtensionProvider extensions;

    public bool IsInitialized { get { return controller != null && extensions != null; } }

    protected override void Init()
    {
        base.Init();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (ProductData p in products)
        {
            if (!string.IsNullOrEmpty(p.id))
            {
                builder.AddProduct(p.id, p.type);
            }
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Raises OnPurchaseAttempted, then starts the purchase, or raises OnIAPPurchaseFailed when the product cannot be bought.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (OnPurchaseAttempted != null)
        {
            OnPurchaseAttempted(productId);
        }
        Product product = IsInitialized ? controller.products.WithID(productId) : null;
        if (product == null || !product.availableToPurchase)
        {
            Debug.LogWarning("[IAPManager]::Cannot buy " + productId + ": " + (IsInitialized ? "product not available" : "store not initialised"));
            RaiseFailed(product);
            return;
        }
        Debug.Log("[IAPManager]::Buying " + productId);
        controller.InitiatePurchase(product);
    }

    /// <summary>
    /// The catalog's entry for the id.
    /// </summary>
    public ProductData GetProductData(string productId)
    {
        return products.Find(p => p.id == productId);
    }

    /// <summary>
    /// For example "$0.99 USD"; "-" while the price is not known.
    /// </summary>
    public string GetProductLocalizedPriceWithCode(string productId)
    {
        Product product = IsInitialized ? controller.products.WithID(productId) : null;
        if (product == null || product.metadata == null)
        {
            return "-";
        }
        return product.metadata.localizedPriceString + " " + product.metadata.isoCurrencyCode;
    }

    /// <summary>
    /// onComplete gets whether the restore succeeded; false at once while the store is not initialised.
    /// </summary>
    public void RestorePurchases(Action<bool> onComplete)
    {
        if (!IsInitialized)
        {
            Debug.LogWarning("[IAPManager]::Cannot restore: store not initialised");
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(success =>
        {
            Debug.Log("[IAPManager]::Restore finished: " + (success ? "success" : "failed"));
            if (onComplete != null)
            {
                onComplete(success);
            }
        });
    }

    #region Store listener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        Debug.Log("[IAPManager]::Store initialised with " + controller.products.all.Length + " products");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent)
    {
        Debug.Log("[IAPManager]::Purchase succeeded: " + purchaseEvent.purchasedProduct.definition.id);
        if (OnIAPPurchaseSucceeded != null)
        {
            OnIAPPurchaseSucceeded(purchaseEvent.purchasedProduct);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription)
    {
        Debug.Log("[IAPManager]::Purchase failed: " + failureDescription.productId + ", " + failureDescription.reason + " (" + failureDescription.message + ")");
        RaiseFailed(product);
    }

    private void RaiseFailed(Product product)
    {
        if (OnIAPPurchaseFailed != null)
        {
            OnIAPPurchaseFailed(product);
        }
    }
    #endregion
}
