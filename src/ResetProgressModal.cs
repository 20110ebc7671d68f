/*
 * Confirms and performs a full progress reset. Show opens the modal and plays the character's
 * fly-in, ending in a dejected pose. ResetProgress first clears the player's leaderboards on the
 * server. Only if that succeeds does it wipe and reload the local save, reset achievements, save,
 * log out, and swap the open screens for the login screen. On failure it restores the button and
 * shows an error.
 */
using System.Collections;
using System.Collections.Generic;
using MivoNor.UI;
using MivoNor.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResetProgressModal : UIModal
{
    [SerializeField] CharacterOccurance characterOccurance;
    [SerializeField] Button resetButton;
    [SerializeField] GameObject resetLabel;
    [SerializeField] GameObject loadingIcon;

    [SerializeField] TextMeshProUGUI errorMessage;

    public void Show()
    {
        OpenSelf(false);

        // The button is re-enabled here because a successful reset hides the modal with the button
        // still disabled.
        StartCoroutine(CR_OwlbertEnter());
        resetButton.interactable = true;
        resetLabel.SetActive(true);
        loadingIcon.SetActive(false);
    }

    public void Hide()
    {
        // Clears the dejected pose set at the end of CR_OwlbertEnter.
        characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsDejected", false);
        CloseSelf();
    }

    public void ResetProgress()
    {
        // The button stays disabled until the callback answers, so only one request can be in
        // progress.
        resetButton.interactable = false;
        resetLabel.SetActive(false);
        loadingIcon.SetActive(true);
        errorMessage.text = string.Empty;

        MonoSingleton<PlayfabManager>.Instance.ClearAllLeaderboardsForUser(delegate (bool success, string message) 
        {
            if (success)
            {
                MonoSingleton<SaveManager>.Instance.ClearData();
                // Loading right after clearing puts the empty save back into memory.
                MonoSingleton<SaveManager>.Instance.Load();

                AchievementManager.Instance.UpdateAchievementProgressByID("LP", 1);

                MonoSingleton<UIManager>.Instance.AchievementsModal.InitAchievements();

                // Pushes the cleared save to the cloud while still logged in.
                MonoSingleton<SaveManager>.Instance.Save();

                if (MonoSingleton<PlayfabManager>.Instance.IsLoggedIn)
                    MonoSingleton<PlayfabManager>.Instance.Logout();

                Hide();
                MonoSingleton<UIManager>.Instance.SettingsModal.CloseSelf();

                MonoSingleton<UIManager>.Instance.LoginScreen.OpenSelf();
            }
            else
            {
                resetButton.interactable = true;
                resetLabel.SetActive(true);
                loadingIcon.SetActive(false);
                errorMessage.text = "Unable to reset data. Check your internet connection and try again.";
            }
        });
    }

    /// <summary>
    /// Waits for a character to exist, triggers the fly-in, and waits for the state to start and
    /// then finish. Only after that does it set the dejected pose.
    /// </summary>
    IEnumerator CR_OwlbertEnter()
    {
        yield return new WaitUntil(() => characterOccurance.CurrentCharacter != null);
        characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigFlyInFromSide");

        yield return new WaitUntil(() => characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo(0).IsName("OwlbertFlyInFromSide"));
        yield return new WaitWhile(() => characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo(0).IsName("OwlbertFlyInFromSide"));

        characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsDejected", true);
    }
}
