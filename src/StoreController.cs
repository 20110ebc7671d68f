/*
 * Subscribes every IAPStoreItem under storeRoot, inactive ones included, once on Awake.
 */
using UnityEngine;

public class StoreController : MonoBehaviour
{
    [SerializeField] GameObject storeRoot;

    protected void Awake()
    {
        IAPStoreItem[] items = storeRoot.GetComponentsInChildren<IAPStoreItem>(true);

        foreach(IAPStoreItem item in items)
        {
            item.Subscribe();
        }
    }
}
