/*
 * Shows a loading message while waiting, in turn, for WordManager to exist and load, for
 * FacebookManager to load, and for AdsManager to exist. A user who is still logged into Facebook
 * is logged in again through PlayFab. Success goes to the level select with scrolling, and
 * failure, or not being logged in, goes to the login screen.
 */
using System.Collections;
using UnityEngine;

#pragma warning disable 0649
public class LoadingScreen : MivoNor.UI.UIScreen {

	[UnityEngine.Header("References")]
	[SerializeField]
	private TMPro.TextMeshProUGUI loadingElement;

	[UnityEngine.Header("Settings")]
	[SerializeField]
	private string loadingDictionaryMsg = "Loading the Owlphabet...";
	[SerializeField]
	private string loadingFacebookMsg = "Syncing with Facebook...";

	protected override void OnEnable() {
		base.OnEnable();

		loadingElement.text = loadingDictionaryMsg;
		StartCoroutine(CR_WaitForLoad());
	}

	IEnumerator CR_WaitForLoad() {
		yield return new WaitWhile(() => WordManager.Instance == null);
		yield return new WaitUntil(() => WordManager.Instance.HasLoaded); //Wait for the dictionary to load
		yield return new WaitUntil(() => MivoNor.Utils.MonoSingleton<FacebookManager>.Instance.HasLoaded); //Wait for the Facebook Manager's coroutine to run
		yield return new WaitUntil(() => AppAdvisory.Ads.AdsManager.Instance != null);

		// The first wait checks for a null instance before reading HasLoaded, which would
		// otherwise fail.
		if (MivoNor.Utils.MonoSingleton<FacebookManager>.Instance.IsLoggedIn) { //If we're logged into facebook, login again
			LoginWithFB();
        } else { //If we're not logged into facebook, skip to the login screen
			GoToLogin();
		}
	}

	private void GoToLogin() {
		 MivoNor.Utils.MonoSingleton<UIManager>.Instance.LoginScreen.OpenSelf();
	}

	private void GoToLevelSelect() {
		MivoNor.Utils.MonoSingleton<UIManager>.Instance.LevelSelectScreen.LoadScreen(true);
	}

	public void LoginWithFB() {
		loadingElement.gameObject.SetActive(true);
		loadingElement.text = loadingFacebookMsg;
		// The message label is passed into the login call. The callback sets the character data
		// before the level select screen loads.
		MivoNor.Utils.MonoSingleton<PlayfabManager>.Instance.Login(loadingElement, delegate (bool isSuccess) {
			if (isSuccess) {
				MivoNor.Utils.MonoSingleton<PlayfabManager>.Instance.SetUserCharacterData();
				GoToLevelSelect();
			} else {
				GoToLogin();
			}
		});
    }

}
