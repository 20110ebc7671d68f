/*
 * Spawns a copy of a character prefab under this object: either the saved character from
 * CharacterManager, with the current costume applied, or a given character. Both paths destroy the
 * existing children first. A coroutine then waits until the CharacterManager singleton exists
 * before instantiating, so the spawn can land frames after the call. A spawned character can be
 * left inactive and switched on later by EnableCharacter.
 */
using System.Collections;
using System.Collections.Generic;
using MivoNor.Utils;
using UnityEngine;

public class CharacterOccurance : MonoBehaviour
{
    private Character currentCharacter;
    
    /// <summary>
    /// When false, each spawned copy is deactivated straight after instantiation and stays hidden
    /// until EnableCharacter runs.
    /// </summary>
    [SerializeField, Tooltip("Only set this to false only if you enable the character in code")] 
    private bool autoEnableCharacter = true;

    [SerializeField,Tooltip("Set this to false if you don't want the currently selected character to appear.")] 
    private bool setSavedCharacter = true;

    public Character CurrentCharacter { get { return currentCharacter; } }


    /// <summary>
    /// Runs on every enable, so each re-enable destroys the current copy and spawns the saved
    /// character again.
    /// </summary>
    protected void OnEnable()
    {
        if (setSavedCharacter)
        {
            SetCurrentCharacter();
        }
    }

    public void SetNewCharacter(Character newCharacter)
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        StartCoroutine(CR_WaitForCharacterManager(() =>
        {
            currentCharacter = Instantiate(SaveableSingleton<CharacterManager>.Instance.FindSpecificCharacterGO(newCharacter), transform, false).GetComponent<Character>();

            if (!autoEnableCharacter)
            {
                currentCharacter.gameObject.SetActive(false);
            }

            // Places the copy at the character's own Offset, in anchored UI coordinates relative
            // to this parent.
            currentCharacter.RectTransform.anchoredPosition = new Vector2(currentCharacter.Offset.x, currentCharacter.Offset.y);
        }));
    }

    public void SetCurrentCharacter()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        StartCoroutine(CR_WaitForCharacterManager(() =>
        {
            currentCharacter = Instantiate(SaveableSingleton<CharacterManager>.Instance.SavedCharacterGO, transform, false).GetComponent<Character>();

            if (!autoEnableCharacter)
            {
                currentCharacter.gameObject.SetActive(false);
            }

            currentCharacter.RectTransform.anchoredPosition = new Vector2(currentCharacter.Offset.x, currentCharacter.Offset.y);

            // Only the saved-character path applies the current costume; SetNewCharacter keeps the
            // prefab's own look.
            SaveableSingleton<CharacterManager>.Instance.CurrentCostume.ApplyCostumeToCharacter(currentCharacter, false);
        }));
    }

    /// <summary>
    /// Enables the character. Is used with Timeline.
    /// </summary>
    public void EnableCharacter()
    {
        // Null until a spawn coroutine has run, so a Timeline call made before then does nothing.
        if (currentCharacter != null)
        {
            currentCharacter.gameObject.SetActive(true);
        }
    }

    #region Coroutines

    /// <summary>
    /// Polls once per frame until the manager singleton exists, then runs the spawn callback once.
    /// </summary>
    private IEnumerator CR_WaitForCharacterManager(System.Action onComplete)
    {
        yield return new WaitUntil(() => SaveableSingleton<CharacterManager>.Instance != null);

        onComplete();
    }

    #endregion
}
