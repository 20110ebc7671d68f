/*
 * Victory popup that opens, insets itself below the banner and plays the character's victory and
 * happy animations. Hide clears the happy flag before closing.
 */
using System.Collections;
using MivoNor.UI;
using MivoNor.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VictoryModal : UIModal
{
    [Header("References")]
    [SerializeField] private CharacterOccurance characterOccurance;

    private string bonusStringPrefix;
    private float currentBannerHeight;
    private RectTransform m_RectTransform;

    public void Show()
    {
        OpenSelf(true);
        StartCoroutine(CR_ShowModal());
    }

    public IEnumerator CR_ShowModal()
    {
        UpdateRectForBanner();
        // TrigVictory fires once a character exists, and BoolIsHappy is set 0.1 seconds later. The
        // final two-second wait only delays the end of the coroutine.
        yield return new WaitUntil(() => { return characterOccurance.CurrentCharacter != null; });

        characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigVictory");

        yield return new WaitForSeconds(0.1f);
        characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsHappy", true);
        yield return new WaitForSeconds(2f);
    }
    public void Hide()
    {
        // Hide reads CurrentCharacter directly, so a character must be present by then.
        characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsHappy", false);
        CloseSelf();
    }

    public void SetBannerHeight(float height)
    {
        currentBannerHeight = height;
    }
    private void UpdateRectForBanner()
    {
        if (m_RectTransform == null)
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        // The top edge moves down by the banner height and the bottom edge stays at its anchor.
        m_RectTransform.offsetMax = new Vector2(m_RectTransform.offsetMax.x, -currentBannerHeight);
        m_RectTransform.offsetMin = new Vector2(m_RectTransform.offsetMin.x, 0);
    }
}
