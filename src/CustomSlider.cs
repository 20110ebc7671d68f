/*
 * Implements a two-state toggle driven by pointer events. A short click flips it; a drag moves a 0
 * to 1 value by horizontal pointer motion, and releasing snaps to whichever side is past halfway.
 * The value is sent to the Animator's float parameter each time it changes. SetState animates it
 * to 0 or 1 through a coroutine, first stopping any run still in progress. Listeners hear of state
 * changes through onStateChanged and of interactivity changes through onInteractivityChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class BoolEvent : UnityEvent<bool> { }

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Animator))]
public class CustomSlider : MonoBehaviour
{
    private const string ANIM_PARAM_NAME = "Value";

    #region Inspector
    [Header("Settings")]
    [SerializeField] float dragSpeed = 10;
    [SerializeField] bool _interactable = true;
    #endregion

    #region Events
    [Header("Events")]
    public BoolEvent onStateChanged;
    public BoolEvent onInteractivityChanged;
    #endregion

    #region Members
    private bool isOn = false;
    /// <summary>
    /// Animated position between 0 (off) and 1 (on); isOn holds the logical state.
    /// </summary>
    private float sliderValue = 0;
    private RectTransform _rectTransform;
    private Animator _animator;

    private Vector2 clickStartPosition;
    /// <summary>
    /// A release within this many pixels of the press point counts as a click rather than a drag.
    /// </summary>
    private const float maxDragDelta = 10;
    private Coroutine lerpCoroutine;
    #endregion

    #region Accessors
    public bool IsOn { get { return isOn; } }
    public bool interactable
    {
        get { return _interactable; }

        set
        {
            // The event fires only when the value actually changes, and it fires before the field
            // is updated.
            if (_interactable != value && onInteractivityChanged != null)
                onInteractivityChanged.Invoke(value);

            _interactable = value;
        }
    }
    #endregion

    #region Unity Functions
    protected void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Pushes the stored value back to the animator whenever the object is enabled.
    /// </summary>
    protected void OnEnable()
    {
        UpdateAnimator();
    }

    public void OnPointerDown(BaseEventData data)
    {
        if (!interactable)
            return;

        var pData = data as PointerEventData;
        clickStartPosition = pData.position;
    }

    public void OnClick(BaseEventData data)
    {
        var pData = data as PointerEventData;
        // There is no interactable check here, because SetState itself returns when the slider is
        // not interactable.
        if (Vector2.Distance(pData.position, clickStartPosition) < maxDragDelta)
        {
            SetState(!isOn);
        }
    }

    public void OnDrag(BaseEventData data)
    {
        if (!interactable)
            return;

        var pData = data as PointerEventData;
        // Drag motion counts only while the pointer is over the slider's rect. Example: a delta of
        // 3 pixels with dragSpeed 10 adds 0.3, clamped to the 0 to 1 range.
        if (RectTransformUtility.RectangleContainsScreenPoint(_rectTransform, pData.position, pData.enterEventCamera))
        {
            sliderValue = Mathf.Clamp01(sliderValue + pData.delta.x / dragSpeed);
            _animator.SetFloat(ANIM_PARAM_NAME, sliderValue);
        }
    }

    public void OnDragComplete()
    {
        // Values above 0.5 snap on; exactly 0.5 or below snaps off.
        SetState(sliderValue > 0.5f);
    }
    #endregion

    #region Public Functions
    public void SetState(bool _isOn, bool notifyListeners = true)
    {
        // Also skips inactive objects, since Unity cannot start the lerp coroutine on them; the
        // state stays unchanged in that case.
        if (!interactable || !gameObject.activeInHierarchy)
            return;

        isOn = _isOn;
        float targetState = isOn ? 1 : 0;

        // Sends the current value, not the target; the coroutine below moves it.
        UpdateAnimator();

        if (notifyListeners)
        {
            onStateChanged.Invoke(isOn);
        }

        if(lerpCoroutine != null)
        {
            StopCoroutine(lerpCoroutine);
        }

        lerpCoroutine = StartCoroutine(CR_LerpValueTo(targetState));
    }
    #endregion

    #region Private Functions
    private void UpdateAnimator()
    {
        if (_animator == null)
            _animator = GetComponent<Animator>();

        _animator.SetFloat(ANIM_PARAM_NAME, sliderValue);
    }
    #endregion

    #region Coroutines
    private IEnumerator CR_LerpValueTo(float target)
    {
        if(sliderValue < target)
        {
            while(sliderValue < target)
            {
                
                // Moves at 15 units per second, so a full 0 to 1 swing takes about 0.07 seconds.
                // Min and Max keep it from overshooting.
                sliderValue = Mathf.Min(target, sliderValue + (Time.deltaTime * 15f));
                _animator.SetFloat(ANIM_PARAM_NAME, sliderValue);
                yield return null;
            }
        }
        else
        {
            while(sliderValue > target)
            {
                sliderValue = Mathf.Max(target, sliderValue - (Time.deltaTime * 15f));
                _animator.SetFloat(ANIM_PARAM_NAME, sliderValue);
                yield return null;
            }
        }

        // Sets the exact target, which covers the case where the value already started there and
        // neither loop ran.
        sliderValue = target;
        _animator.SetFloat(ANIM_PARAM_NAME, sliderValue);
    }
    #endregion
}
