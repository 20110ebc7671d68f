/*
 * Shrinks a camera's viewport height by a banner height while keeping full width and the same
 * bottom offset, so the top edge comes down.
 */
using UnityEngine;

public class AdResizer : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Camera targetCamera;

    private bool hasAdjustedForAd;
    private float originalHeight = 1.0f;

    protected void Awake()
    {
        if (targetCamera == null)
        {
            targetCamera = Camera.main;
        }

        hasAdjustedForAd = false;
    }

    public void ResizeForBanner(float height)
    {
        // Only the first call with a positive height fixes the baseline, so repeated calls don't
        // compound. For example, a baseline of 1.0 with height 150 and a divisor of 1500 gives
        // 0.9.
        if (!hasAdjustedForAd)
        {
            originalHeight = targetCamera.rect.height;
        }
        targetCamera.rect = new Rect(0.0f, targetCamera.rect.y, 1.0f, originalHeight - height / UIManager.SafeScreenHeight);

        if (height > 0.0f)
        {
            hasAdjustedForAd = true;
        }
    }
}
