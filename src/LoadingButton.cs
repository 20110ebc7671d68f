/*
 * Switches a button between its label and a loading indicator, and disables the button while it is
 * loading. The Button is looked up on first access and cached; RequireComponent makes sure one
 * exists on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LoadingButton : MonoBehaviour
{
    #region Fields

    private Button _button;

    #endregion

    #region Serialized Fields

    [Header("Elements")]
    [SerializeField] private GameObject labelContainer = null;
    [SerializeField] private GameObject loadingContainer = null;

    #endregion

    #region Properties

    public Button Button
    {
        get
        {
            // The lookup on first access lets callers use the property before any Unity callback
            // has run.
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            return _button;
        }
    }

    public bool interactable
    {
        get { return Button.interactable; }
        set { Button.interactable = value; }
    }

    #endregion

    #region Public Methods

    public void SetLoading(bool isLoading)
    {
        // Interactable goes off together with showing the loading indicator, so the button can't
        // be pressed again while loading.
        Button.interactable = !isLoading;
        labelContainer.SetActive(!isLoading);
        loadingContainer.SetActive(isLoading);
    }

    #endregion
}
