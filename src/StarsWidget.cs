/*
 * Shows a row of star animators. SetStars sets each star's filled state at once, while EarnStars
 * plays each star's fill trigger and sound in turn, delayBetweenStars apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MivoNor.Audio;

public class StarsWidget : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float delayBetweenStars = 0.5f;

    [Header("Sounds")]
    [SerializeField] private SoundHelper[] starSounds = new SoundHelper[3];

    [Header("References")]
    [SerializeField] private Animator[] starAnimators = new Animator[3];

    public void SetStars(int earnedStars)
    {
        for (int i = 0; i < starAnimators.Length; i++)
        {
            // With earnedStars 2 and three animators, the first two are filled and the third is
            // cleared.
            starAnimators[i].SetBool("BoolIsFilled", i < earnedStars);
        }
    }

    public void EarnStars(int numStars)
    {
        StartCoroutine(CR_EarnStars(numStars));
    }

    private IEnumerator CR_EarnStars(int numStars, float delay = 0f)
    {
        // EarnStars passes no delay, so the first star starts almost at once.
        yield return new WaitForSeconds(delay);

        // numStars must not be more than the length of either array.
        for (int i = 0; i < numStars; i++)
        {
            starAnimators[i].SetTrigger("TrigIsFilling");
            starSounds[i].Play();

            // Wait for next star anim
            yield return new WaitForSeconds(delayBetweenStars);
        }
    }
}
