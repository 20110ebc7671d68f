using System;
using UnityEngine;
using MivoNor.Utils;

/// <summary>
/// Passes TouchKit's gestures on as static events: a press is reported at touch-down (a long press of no duration), so a
/// word starts on the tile first touched; each move of the finger is a pan. The press completes when the finger lifts or
/// moves off (GameMode then leaves the word to the pan), the pan when a finger that panned lifts.
/// </summary>
public class TouchKitManager : MonoSingleton<TouchKitManager>
{
    public static event Action<Vector2> OnLongPress;
    public static event Action OnPressComplete;
    public static event Action<TKPanRecognizer> OnPan;
    public static event Action<TKPanRecognizer> OnPanComplete;

    private TKLongPressRecognizer pressRecognizer;
    private TKPanRecognizer panRecognizer;

    protected override void Init()
    {
        pressRecognizer = new TKLongPressRecognizer(0f);
        pressRecognizer.gestureRecognizedEvent += r => OnLongPress?.Invoke(r.startPoint);
        pressRecognizer.gestureCompleteEvent += r => OnPressComplete?.Invoke();

        panRecognizer = new TKPanRecognizer();
        panRecognizer.gestureRecognizedEvent += r => OnPan?.Invoke(r);
        panRecognizer.gestureCompleteEvent += r => OnPanComplete?.Invoke(r);

        TouchKit.addGestureRecognizer(pressRecognizer);
        TouchKit.addGestureRecognizer(panRecognizer);
    }

    protected void OnDestroy()
    {
        TouchKit.removeGestureRecognizer(pressRecognizer);
        TouchKit.removeGestureRecognizer(panRecognizer);
    }
}
