/*
 * Shows a floating "+score" label and, when given a positive lifetime, hides its object after that
 * many seconds; with zero or less the label stays shown.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class WordScore : MonoBehaviour 
{
    [SerializeField] private TextMeshPro scoreText;
    
    public void Init(int score, float ttl)
    {
        this.scoreText.text = string.Format("+{0}", score);

        if (ttl > 0.0f)
        {
            StartCoroutine(CR_SelfDestruct(ttl));
        }
    }

    private IEnumerator CR_SelfDestruct(float ttl)
    {
        yield return new WaitForSeconds(ttl);
        gameObject.SetActive(false);
    }
}
