using UnityEngine;

/// <summary>
/// Representation of an individual coin bundle in the store modal
/// </summary>
public class CoinBundleListItem : MonoBehaviour
{
}
