/*
 * Drives a tutorial popup, which may have several pages, together with a character's animator.
 * Init shows the first page and runs CR_Init, which waits for a character, plays the open
 * animation and then lets the character talk for a fixed time. Each Close call moves to the next
 * page and restarts the talk. Close on the last page plays the close animation and then hands the
 * modal back to TutorialManager. Both animations are skipped when the animator or character
 * reference is missing.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class TutorialModal : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Animator modalAnimator;
    [SerializeField] private CharacterOccurance characterOccurance;

    [Header("Settings")]
    [SerializeField] private float owlbertTalkingTime;
    [SerializeField] private bool shouldLecture;

    [Tooltip("Set this to true if this modal contains multiple pages that should appear consecutively.")]
    [SerializeField] private bool hasMultiplePages;
    /// <summary>
    /// NaughtyAttributes shows this list in the inspector only when MultiplePages returns true.
    /// </summary>
    [ShowIf("MultiplePages")]
    [SerializeField] private List<GameObject> pages;

    /// <summary>
    /// Index of the visible page, reset to 0 by Init.
    /// </summary>
    int index;
    private Coroutine restartTalkingRoutine;
    public void Init()
    {
        index = 0;
        if (hasMultiplePages)
        {
            // Only page 0 is left active and every other page is hidden.
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].SetActive(i == index);
            }
        }
        StartCoroutine(CR_Init());
    }

    private IEnumerator CR_Init()
    {
        if (modalAnimator != null && characterOccurance != null)
        {
            // Nothing starts until CurrentCharacter exists. Then the coroutine waits until layer 0
            // of the modal animator is in the "Open" state, so the character starts talking only
            // once the modal is open.
            yield return new WaitUntil(() => { return characterOccurance.CurrentCharacter != null; });

            modalAnimator.SetBool("BoolIsOpening", true);
            modalAnimator.SetBool("BoolIsClosing", false);

            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsHovering", true);
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsTalking", false);
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsLecturing", false);
            yield return new WaitUntil(() => { return modalAnimator.GetCurrentAnimatorStateInfo(0).IsName("Open"); });

            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsHovering", false);
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsTalking", true);
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsLecturing", shouldLecture);
            yield return new WaitForSeconds(owlbertTalkingTime);

            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsTalking", false);
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsLecturing", false);
        }
    }

    private IEnumerator CR_RestartTalking()
    {
        // Without an animator or a character, the page turns with no talking, as CR_Init opens it.
        if (modalAnimator != null && characterOccurance != null)
        {
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsTalking", true);
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsLecturing", shouldLecture);
            yield return new WaitForSeconds(owlbertTalkingTime);

            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsTalking", false);
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsLecturing", false);
        }
    }

    public void Close()
    {
        // With 3 pages, the first two Close calls move to pages 1 and 2. The third call finds
        // index 2, which is not below 2, and closes the modal.
        if (hasMultiplePages && index < pages.Count-1)
        {
            pages[index].SetActive(false);
            index++;
            // The mascot talks again for each new page; the previous page's talk is stopped so its
            // timer does not end this one early.
            if (restartTalkingRoutine != null) { StopCoroutine(restartTalkingRoutine); }
            restartTalkingRoutine = StartCoroutine(CR_RestartTalking());
            pages[index].SetActive(true);
        }
        else
        {
            SaveableSingleton<TutorialManager>.Instance.PlayCloseTutorialSound();
            StartCoroutine(CR_Close());
        }
    }
    private IEnumerator CR_Close()
    {
        if (modalAnimator != null && characterOccurance != null)
        {
            modalAnimator.SetBool("BoolIsOpening", false);
            modalAnimator.SetBool("BoolIsClosing", true);

            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsHovering", true);
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsTalking", false);
            characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsLecturing", false);
            yield return new WaitUntil(() => { return modalAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed"); });
        }

        // TutorialManager is told to close this modal even when the animations were skipped.
        SaveableSingleton<TutorialManager>.Instance.CloseTutoralModal(this);
    }

    private bool MultiplePages()
    {
        return hasMultiplePages;
    }
}
