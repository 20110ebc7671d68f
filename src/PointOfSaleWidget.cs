using System;
using System.Collections.Generic;
using UnityEngine;
using MivoNor.Utils;

[Serializable]
public class POSItem
{
    public GameObject storeItemPrefab;
    public float weighting;
}

public class PointOfSaleWidget : MonoBehaviour
{
    // ---------- Fields ----------

    private float totalWeighting;

    // ---------- Serialized Fields ----------

    [Header("Settings")]
    [SerializeField] private List<POSItem> posItems = null;
    /// <summary>
    /// Weight of the outcome where no offer is shown; it is added into the total so a roll can fall
    /// past every item.
    /// </summary>
    [SerializeField] private float chanceNotShown = 0.5f;
    [Header("References")]
    [SerializeField] private Transform storeItemContainer = null;

    // ---------- Mono Methods ----------

    protected void Start()
    {
        // The total must be built before Load rolls against it; Load builds it itself when Start
        // has not run yet.
        totalWeighting = chanceNotShown;
        for (int i = 0; i < posItems.Count; i++)
        {
            totalWeighting += posItems[i].weighting;
        }
    }

    // ---------- Public Methods ----------

    public void Load()
    {
        // Clears any offer left from an earlier Load, so at most one new offer is added per call.
        foreach (Transform t in storeItemContainer)
        {
            Destroy(t.gameObject);
        }

        // Start has not run yet when Load comes first on a widget that was never active.
        if (totalWeighting == 0)
        {
            Start();
        }

        float rand = UnityEngine.Random.Range(0f, totalWeighting);
        float tempWeighting = 0;
        for (int i = 0; i < posItems.Count; i++)
        {
            // Cumulative weights: with chanceNotShown 0.5 and two items of 0.25, a roll of 0.3
            // picks the second item and 0.6 picks none.
            if (rand <= posItems[i].weighting + tempWeighting)
            {
                BundleStoreItem item = Instantiate(posItems[i].storeItemPrefab, storeItemContainer).GetComponent<BundleStoreItem>();
                item.gameObject.SetActive(true);

                // Marks the purchase as coming from the level-over offer, which changes the
                // analytics source in BundleStoreItem.
                item.InitFromPOS = true;

                gameObject.SetActive(true);

                return;
            }

            tempWeighting += posItems[i].weighting;
        }

        // Reached only when the roll lands in the not-shown share, so the widget hides itself.
        gameObject.SetActive(false);
    }

    public void LinkToCoinStore()
    {
        UIManager.Instance.StoreModal.Init(false);
    }
}
