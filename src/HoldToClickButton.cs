using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// Standard unity buttons often require two state changes.
/// One OnPointerDown and one OnPointerUp events. This combines the two so a continual 'hold' 
/// can be used to call the onClick event after a specified amount of time, i.e. "Hold for 5 seconds"
[RequireComponent(typeof(Graphic))]
public class HoldToClickButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    [Space(10)]
    [SerializeField]
    private UnityEvent onClick;

    [Header("Settings")]

    [SerializeField]
    private float holdTimeRequired = 5;

    /// <summary>
    /// -1 means not held. Update only counts while this is positive.
    /// </summary>
    private float pointerDownTime = -1;

	protected void OnEnable () {
        pointerDownTime = -1;
	}

    protected void Update () {
        // Fires once per hold because Execute resets the timer. Example: pressed at 10.0 s with 5
        // s required, it fires on the first frame after 15.0 s.
        if(pointerDownTime > 0 && (Time.time - pointerDownTime > holdTimeRequired)) {
            Execute();
        }   
    }

    public void OnPointerDown(PointerEventData pData) {
        pointerDownTime = Time.time;
    }

    public void OnPointerUp(PointerEventData pData) {
        pointerDownTime = -1;
    }


    private void Execute() {
        pointerDownTime = -1;
        onClick.Invoke();
    }
    
}
