/*
 * Shows a banner ad through the ads manager singleton at start.
 */
using UnityEngine;

public class TestAds : MonoBehaviour
{
    protected void Start()
    {
        Debug.Log("About to show banner");
        SaveableSingleton<AppAdvisory.Ads.AdsManager>.Instance.ShowBanner();
    }
}
