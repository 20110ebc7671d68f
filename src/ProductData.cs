using System;
using UnityEngine.Purchasing;

/// <summary>
/// A product of the store catalog: its id, kind and the coins it gives (0 for non-coin products).
/// </summary>
[Serializable]
public class ProductData
{
    public string id;
    public ProductType type = ProductType.Consumable;
    public int value;
}
