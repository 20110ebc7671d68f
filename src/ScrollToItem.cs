using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(ScrollRect))]
public class ScrollToItem : MonoBehaviour
{
    #region Fields

    private ScrollRect _scrollRect;
    private RectTransform _scrollTransform;
    private RectTransform _scrollContent;
    private Coroutine scrollCoroutine;

    #endregion

    #region Editor Fields

    [Header("Settings")]
    [SerializeField] private float animTime = 1f;
    [SerializeField] private AnimationCurve animCurve = default;
    [SerializeField, Tooltip("Do you want the scroll rect to snap to the current item?")]
    private bool snap;
    [SerializeField] private bool scrollFromTop = default;

    [Header("References")]
    [SerializeField, Tooltip("The 'Mask' element of the scroll rect")]
    private RectTransform maskTransform = default;

    #endregion

    #region Properties

    public float AnimTime { get { return animTime; } }

    #endregion

    #region MonoBehaviour Methods

    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _scrollTransform = (RectTransform)_scrollRect.transform;
        _scrollContent = _scrollRect.content;
    }

    private void OnEnable()
    {
        TouchKitManager.OnPan += OnPan;
    }

    private void OnDisable()
    {
        TouchKitManager.OnPan -= OnPan;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Centres the target item in the Mask space, the visible component of the scrollrect.
    /// This should be called anytime you have to create some new items
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="stayInPlace">If true, will not snap position</param>
    public void CentreOnItem(RectTransform target, bool stayInPlace = false)
    {
        // item is at (300, 0) in the content space. We need to transform this into the Mask space coordinates, so we know how far to move the content pane.
        var itemPosition = GetWorldPointInWidget(_scrollTransform, GetWidgetWorldPoint(target));
        var maskPosition = GetWorldPointInWidget(_scrollTransform, GetWidgetWorldPoint(maskTransform));

        // How far is the item from the centre of the Mask?
        var difference = maskPosition - itemPosition;

        // Set the Z to 0 because for some reason depending on the Item's position type, there may be a difference detected
        difference.z = 0f;

        // If we can't scroll horizontally (Horizontal scroll is disabled) then set the x to 0
        if (!_scrollRect.horizontal) difference.x = 0f;
        // Same as the above but with Vertical scrolling
        if (!_scrollRect.vertical) difference.y = 0f;

        // The content pane's final position is the current content position + the difference, and convert this to a normalized Scroll Rect space
        var normalizedDifference = new Vector2(
            difference.x / (_scrollContent.rect.size.x - _scrollTransform.rect.size.x),
            difference.y / (_scrollContent.rect.size.y - _scrollTransform.rect.size.y));

        // heading = current + difference
        Vector2 newHeading = _scrollRect.normalizedPosition - normalizedDifference;

        // Restricted modes clamp the heading to 0..1 so it cannot go past the content ends.
        if (_scrollRect.movementType != ScrollRect.MovementType.Unrestricted)
        {
            // Clamp the heading values if the size allows for no further movement
            newHeading.x = Mathf.Clamp01(newHeading.x);
            newHeading.y = Mathf.Clamp01(newHeading.y);
        }

        // A scroll still running from an earlier call is stopped, so only the new one moves the
        // content.
        StopScroll();

        if (snap)
            _scrollRect.normalizedPosition = newHeading;
        else
            scrollCoroutine = StartCoroutine(CR_ScrollToPos(newHeading, stayInPlace));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the coordinates of a target "Widget" - but the returned point is in the World space. This gives you the absolute world position of the item
    /// </summary>
    /// <returns>The widget point.</returns>
    private Vector3 GetWidgetWorldPoint(RectTransform target)
    {
        // Offset from the pivot to the rect centre; a pivot of (0,0) on a 100x50 rect gives
        // (50,25).
        var pivotOffset = new Vector3(
            (0.5f - target.pivot.x) * target.rect.size.x,
            (0.5f - target.pivot.y) * target.rect.size.y,
            0f);
        var localPosition = target.localPosition + pivotOffset;
        // localPosition is in the parent's space, so the parent does the world conversion.
        return target.parent.TransformPoint(localPosition);
    }

    /// <summary>
    /// Takes a world space point and translates it relative to a widget
    /// </summary>
    /// <returns>The world point in widget.</returns>
    private Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
    {
        return target.InverseTransformPoint(worldPoint);
    }

    private IEnumerator CR_ScrollToPos(Vector3 newPos, bool stayInPlace = false)
    {
        // Waits a frame end so any newly created items have their layout before scrolling.
        yield return new WaitForEndOfFrame();

        Vector3 startPos = (Vector3)_scrollRect.normalizedPosition;
        if (!stayInPlace)
        {
            // Without stayInPlace the animation always starts from the top (0,1) or bottom-left
            // (0,0), not from the current position.
            startPos = (scrollFromTop) ? new Vector3(0, 1) : Vector3.zero;
        }
        Vector3 endPos = newPos;

        // animTime acts as a speed: 2 finishes in about half a second.
        for (float t = 0; t < 1; t += Time.deltaTime * animTime)
        {
            Vector3 tempPos = Vector3.Lerp(startPos, endPos, animCurve.Evaluate(t));
            _scrollRect.normalizedPosition = tempPos;

            yield return null;
        }

        // Sets the exact end position, because t seldom lands on exactly 1.
        _scrollRect.normalizedPosition = endPos;
    }

    private void StopScroll()
    {
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
            scrollCoroutine = null;
        }
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// A user pan cancels any automatic scroll so the two do not fight.
    /// </summary>
    private void OnPan(TKPanRecognizer pan)
    {
        StopScroll();
    }

    #endregion
}
