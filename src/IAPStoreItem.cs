/*
 * Base for store items bought with real money. InitiatePurchase shows a loading state, locks the
 * store modal and asks the IAP manager to buy iapID. IAPManager's events are static, so every
 * subscribed item hears each purchase, and the handlers compare the product id with iapID before
 * they act. On success the subclass's FinalizePurchase runs before ProcessProduct, and on failure
 * the modal is unlocked again. Nothing reacts until Subscribe is called, and OnDestroy removes the
 * handlers.
 */
using UnityEngine.Purchasing;
using MivoNor.Utils;

public abstract class IAPStoreItem : StoreItem
{
    #region Serialized Fields

    [UnityEngine.Header("IAP Settings")]
    [UnityEngine.SerializeField] protected string iapID = null;

    #endregion

    #region Fields

    /// <summary>
    /// Stops the handlers being added twice, which would run FinalizePurchase twice for one
    /// purchase.
    /// </summary>
    private bool hasSubscribed = false;

    #endregion

    #region Unity Functions

    /// <summary>
    /// A destroyed item, such as a replaced offer, stops listening to the store's events.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Unsubscribe();
    }

    #endregion

    #region Public Methods

    public void Subscribe()
    {
        if (!hasSubscribed)
        {
            IAPManager.OnPurchaseAttempted += OnIAPPurchaseAttempted;
            IAPManager.OnIAPPurchaseSucceeded += OnIAPPurchaseSucceeded;
            IAPManager.OnIAPPurchaseFailed += OnIAPPurchaseFailed;
            hasSubscribed = true;
        }
    }

    public void Unsubscribe()
    {
        if (hasSubscribed)
        {
            IAPManager.OnPurchaseAttempted -= OnIAPPurchaseAttempted;
            IAPManager.OnIAPPurchaseSucceeded -= OnIAPPurchaseSucceeded;
            IAPManager.OnIAPPurchaseFailed -= OnIAPPurchaseFailed;
            hasSubscribed = false;
        }
    }

    public override void InitiatePurchase()
    {
        base.InitiatePurchase();

        // With no IAP manager the click does nothing beyond the base behaviour, and the modal
        // stays usable.
        if (IAPManager.Instance != null)
        {
            loadingButton.SetLoading(true);
            UIManager.Instance.StoreModal.ModalCanvas.interactable = false;
            IAPManager.Instance.BuyProductID(iapID);
        }
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Disables this button when any product's purchase is attempted, not only its own.
    /// </summary>
    protected virtual void OnIAPPurchaseAttempted(string productId)
    {
        purchaseButton.interactable = false;
    }

    protected virtual void OnIAPPurchaseSucceeded(Product product)
    {
        if (product.definition.id == iapID)
        {
            FinalizePurchase();
            ProcessProduct(product);
            loadingButton.SetLoading(false);
        }

        // Every item checks its button again after any success, which undoes the disable from the
        // attempt handler.
        purchaseButton.interactable = CanPurchase();
    }

    protected virtual void OnIAPPurchaseFailed(Product product)
    {
        // A null product can't be matched to an item, so every subscribed item unlocks the modal.
        if (product != null)
        {
            if (product.definition.id == iapID)
            {
                UIManager.Instance.StoreModal.ModalCanvas.interactable = true;
            }
        }
        else
        {
            UIManager.Instance.StoreModal.ModalCanvas.interactable = true;
        }

        // Every item clears its loading state here, whether or not the product matches.
        loadingButton.SetLoading(false);
        purchaseButton.interactable = CanPurchase();
    }

    #endregion
}
