/*
 * Enables the Facebook connect button only while the player is logged out, checked again on each
 * enable; GoToLogin closes the store modal before it opens the login screen.
 */
using UnityEngine;
using MivoNor.Utils;

public class FreeCoinsList : MonoBehaviour
{
    #region Serialized Fields

    [SerializeField] private UnityEngine.UI.Button connectFacebookButton = null;

    #endregion

    #region Mono Methods

    protected void OnEnable()
    {
        connectFacebookButton.interactable = !FacebookManager.Instance.IsLoggedIn;
    }

    #endregion

    #region Public Methods

    public void GoToLogin()
    {
        UIManager.Instance.StoreModal.CloseSelf();
        UIManager.Instance.LoginScreen.OpenSelf();
    }

    #endregion
}
