using System.Collections;
using System.Collections.Generic;

using MivoNor.UI;
using MivoNor.Utils;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class DailyRewardScreen : UIScreen
{
    [Header("Owlbert")]
    [SerializeField] private CharacterOccurance characterOccurance;
    [SerializeField] private AnimationCurve flyCurve;

    [Header("References")]
    [SerializeField] private List<DailyReward> dailyRewards;
    [SerializeField] private ScrollToItem scrollRect;

    public int DailyRewardCount { get { return dailyRewards.Count; } }

    private int currentReward;

    /// <summary>
    /// currentRewardLevel is a zero-based index into dailyRewards, and the claim passes it as a
    /// one-based day.
    /// </summary>
    public void Load(int currentRewardLevel)
    {
        OpenSelf();
        currentReward = currentRewardLevel;
        // The mascot starts at the current reward's target so the fly-in lands there.
        characterOccurance.transform.position = dailyRewards[currentReward].OwlbertTarget;
        for (int i = 0; i < dailyRewards.Count; i++)
        {
            // Flags only the next day's reward; on the last day no item matches.
            dailyRewards[i].SetTomorrowBanner(i == currentReward + 1);
        }
        StartCoroutine(CR_ScrollToPosAndCollect());
    }

    private IEnumerator CR_ScrollToPosAndCollect()
    {
        // Wait for the screen to open
        yield return new WaitUntil(() => UIManager.Instance.DailyRewardScreen.HasFinishedOpening);

        // Then we can scroll
        scrollRect.CentreOnItem((RectTransform)dailyRewards[currentReward].ObjectTransform);

        // Wait until the centering is done.
        yield return new WaitForSeconds(scrollRect.AnimTime);

        // Start Grabbing the Character
        yield return new WaitUntil(() => characterOccurance.CurrentCharacter != null);
        characterOccurance.EnableCharacter();
        // The fly-in trigger needs an assigned character, hence the wait above.
        characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigFlyInFromSide");

        // Wait For the Animator to Catch Up
        yield return new WaitUntil(() => characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo(0).IsName("OwlbertFlyInFromSide"));

        // Wait for the fly-in animation to finish
        yield return new WaitWhile(() => characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo(0).IsName("OwlbertFlyInFromSide"));

        dailyRewards[currentReward].ClaimReward(currentReward + 1);
    }

    private void OnDisable()
    {
        // Removes the spawned mascot, if one has appeared yet, so the next open does not stack a
        // second one.
        if (characterOccurance.transform.childCount > 0)
        {
            Destroy(characterOccurance.transform.GetChild(0).gameObject);
        }
    }
}
