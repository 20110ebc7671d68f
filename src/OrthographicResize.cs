/*
 * At start, and also in edit mode, sets the main camera's orthographic size to the vertical target
 * when the screen's width-to-height ratio is at least the target aspect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
 
[ExecuteInEditMode]
public class OrthographicResize : MonoBehaviour
{
    private float targetHorizontalOrthographicSize;

    private float currentHorizontalOrthoGraphicSize;

    /// <summary>
    /// 0.5625 equals 9 divided by 16, as width over height.
    /// </summary>
    [SerializeField] private float targetAspectRatio = 0.5625f;
    [SerializeField] private float targetVerticalOrthographicSize = 10.0f;

    private void Start()
    {
        UpdateOrthographicCameraSize();
    }

    private void UpdateOrthographicCameraSize()
    {
        float currAspectRatio = (float)Screen.width / Screen.height;

        if (currAspectRatio < targetAspectRatio)
        {
        }
        else
        {
            Camera.main.orthographicSize = targetVerticalOrthographicSize;
        }
    }

    private float HorizontalToVerticalOrtho(float targetHorizontal)
    {
        return targetHorizontalOrthographicSize * Screen.height / Screen.width;
    }
}
