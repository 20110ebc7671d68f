/*
 * Sets the Facebook button label to offer 50 coins with a coin sprite, then closes this modal and
 * opens the login screen.
 */
using MivoNor.Utils;
using MivoNor.UI;
using TMPro;
using UnityEngine;

public class LoginWithFacebookModal : UIModal
{
    [SerializeField] private TextMeshProUGUI facebookButtonLabel = null;

    public void LoginWithFacebook()
    {
        this.facebookButtonLabel.text = string.Format("Connect With Facebook\n+{0} <size=\"18\">{1}</size>", 50, "<sprite name=\"Icon - Coin\">");
        CloseSelf(); // Close this modal
        MonoSingleton<UIManager>.Instance.LoginScreen.OpenSelf(); // Open login modal
    }
}
