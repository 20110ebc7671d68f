/*
 * Base for store entries. On each enable it resolves the loading button, applies the icon and
 * description, and sets the purchase button from CanPurchase. Subclasses override CanPurchase and
 * the purchase hooks, which do nothing here.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;

public abstract class StoreItem : MonoBehaviour
{
    [Header("References")]
    [SerializeField] protected Image iconImage;
    [SerializeField] protected TextMeshProUGUI titleText;
    [SerializeField] protected Button purchaseButton;
    [SerializeField] protected LoadingButton loadingButton;
    [SerializeField] protected TextMeshProUGUI buttonText;
    [SerializeField] protected TextMeshProUGUI descriptionText;

    [Header("Settings")]
    [SerializeField] private Sprite iconImageSprite;
    [SerializeField] protected GameObject iconImagePrefab;
    [SerializeField, TextArea(2, 4)] protected string description;

    /// <summary>
    /// Subclasses set this; it stays 0 until they do.
    /// </summary>
    protected float cost;

    protected virtual void OnEnable()
    {
        if (loadingButton == null)
        {
            loadingButton = GetComponentInChildren<LoadingButton>();
        }

        iconImage.sprite = iconImageSprite;
        if (descriptionText != null)
        {
            descriptionText.text = description;
        }

        purchaseButton.interactable = CanPurchase();
    }

    public virtual void InitiatePurchase()
    {
    }

    public virtual void FinalizePurchase()
    {
    }

    /// <summary>
    /// Finalizes with no payment or checks, but only when Core reports dev hacks enabled.
    /// </summary>
    public virtual void ForcePurchase()
    {
        if (Core.Instance.IsDevHacksEnabled)
        {
            FinalizePurchase();
        }
    }

    public virtual void ProcessProduct(Product product)
    {
    }

    protected virtual bool CanPurchase()
    {
        return true;
    }
}
