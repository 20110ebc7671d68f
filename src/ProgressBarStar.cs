/*
 * Shows a star on a progress bar. Init places it at xPos and shows it filled if it was earned
 * earlier, with its particles shown only when it was not. ScoreReached fills a star that was not
 * earned, or turns on the particles of an earned one, and then plays a sound. Each Init resets
 * isReached.
 */
using System.Collections.Generic;
using UnityEngine;
using MivoNor.Audio;
using MivoNor.Utils;

public class ProgressBarStar : MonoBehaviour
{
    // ---------- Fields ----------

    private bool isAchieved;
    private bool isReached = false;

    // ---------- Serialized Fields ----------

    [Header("Sounds")]
    [SerializeField] private SoundHelper starAchievedSound = null;
    [Header("References")]
    [SerializeField] private GameObject achievedStar = null;
    [SerializeField] private List<GameObject> particles = null;

    // ---------- Properties ----------

    public bool IsReached
    {
        get { return isReached; }
    }

    // ---------- Public Methods ----------

    public void Init(bool isAchieved, float xPos)
    {
        this.isAchieved = isAchieved;

        // An achieved star starts filled with its particles hidden; a star that isn't achieved
        // starts empty with its particles showing.
        achievedStar.SetActive(isAchieved);
        for (int i = 0; i < particles.Count; i++)
        {
            particles[i].SetActive(!isAchieved);
        }

        // Only x changes: y is kept, and z becomes 0 through the two-argument Vector3.
        transform.localPosition = new Vector3(xPos, transform.localPosition.y);
        isReached = false;
    }

    public void ScoreReached()
    {
        // For an achieved star the particles are turned on here, because Init hid them.
        if (isAchieved)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].SetActive(isAchieved);
            }
        }
        else
        {
            achievedStar.SetActive(true);
        }

        isReached = true;
        starAchievedSound.Play();
    }
}
