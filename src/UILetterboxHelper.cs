using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class UILetterboxHelper : MonoBehaviour
{
	private RectTransform rectTransform;
	private static RectTransform parentRectTransform;
	private float screenWidth;
	private float screenHeight;

	private Vector2 screenSizeRatio;
	public Vector2 ScreenSizeRatio
	{
		get { return screenSizeRatio; }
	}

	[Header("Settings")]
	public Vector2 landscapeMinAspectRatio = new Vector2(3.0f, 2.0f);
	public Vector2 landscapeMaxAspectRatio = new Vector2(16.0f, 9.0f);
	public Vector2 portraitMinAspectRatio = new Vector2(9.0f, 16.0f);
	public Vector2 portraitMaxAspectRatio = new Vector2(2.0f, 3.0f);

	private float camAspect = 1.0f;

	protected void Start()
	{
		rectTransform = GetComponent<RectTransform>();

		if (parentRectTransform == null)
		{
			parentRectTransform = UIManager.Instance.GetComponent<RectTransform>();
		}

		rectTransform.anchorMin = new Vector2(0.0f, 0.5f);
		rectTransform.anchorMax = new Vector2(1.0f, 0.5f);

		screenWidth = parentRectTransform.sizeDelta.x;
		screenHeight = parentRectTransform.sizeDelta.y;

		OnAspectChanged();
	}

	protected void OnValidate()
	{
		// fix input errors
		if (landscapeMinAspectRatio.x < 0.01f) landscapeMinAspectRatio.x = 0.01f;
		if (landscapeMinAspectRatio.y < 0.01f) landscapeMinAspectRatio.y = 0.01f;
		if (landscapeMaxAspectRatio.x < 0.01f) landscapeMaxAspectRatio.x = 0.01f;
		if (landscapeMaxAspectRatio.y < 0.01f) landscapeMaxAspectRatio.y = 0.01f;
		if (portraitMinAspectRatio.x < 0.01f) portraitMinAspectRatio.x = 0.01f;
		if (portraitMinAspectRatio.y < 0.01f) portraitMinAspectRatio.y = 0.01f;
		if (portraitMaxAspectRatio.x < 0.01f) portraitMaxAspectRatio.x = 0.01f;
		if (portraitMaxAspectRatio.y < 0.01f) portraitMaxAspectRatio.y = 0.01f;
	}

	private void ComputeCameraAspect(float screenAspect)
	{
		bool isLandscape = screenAspect > 1.0f;
		if (isLandscape)
		{
			float camMinAspect = landscapeMinAspectRatio.x / landscapeMinAspectRatio.y;
			float camMaxAspect = landscapeMaxAspectRatio.x / landscapeMaxAspectRatio.y;
			camAspect = Mathf.Clamp(screenAspect, camMinAspect, camMaxAspect);
		}
		else
		{
			float camMinAspect = portraitMinAspectRatio.x / portraitMinAspectRatio.y;
			float camMaxAspect = portraitMaxAspectRatio.x / portraitMaxAspectRatio.y;
			camAspect = Mathf.Clamp(screenAspect, camMinAspect, camMaxAspect);
		}
	}

	private void OnAspectChanged()
	{
		float screenAspect = screenWidth / screenHeight;
#if UNITY_EDITOR
    	screenAspect = Handles.GetMainGameViewSize().x  / Handles.GetMainGameViewSize().y;
#endif
		ComputeCameraAspect(screenAspect);

		// check if we should be horizontally limited
		bool horzLimited = screenAspect > camAspect;

		// compute the new pos & size
		Rect r = rectTransform.rect;
		float t = horzLimited ? camAspect / screenAspect : screenAspect / camAspect;
		r.width = (horzLimited ? t : 1.0f) * screenWidth;
		r.height = (horzLimited ? 1.0f : t) * screenHeight;

		// compute the new size as a ratio of the screen size
		screenSizeRatio = new Vector2(r.width / screenWidth, r.height / screenHeight);

		// apply new rect
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, r.height);
	}
}
