/*
 * Holds one letter tile of the hangman word: its character and a four-step state. Each change is
 * mirrored into the Animator's "StateInt" parameter: 0 NotUsed, 1 Using, 2 Used, 3 Complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopicWordLetter : MonoBehaviour {
    [Header("References")]
    [SerializeField] private Image letterSprite;

    private LetterState state;

    private Animator _animator;
    private char letterChar;
    public char LetterChar {
        get { return letterChar;}
    }

    public LetterState State {
        get { return state; }
    }
    
    /// <summary>
    /// Must run before any state change, since it fetches the Animator that those methods drive.
    /// </summary>
    public void InitLetter(char letter) {
        _animator = GetComponent<Animator>();
        state = LetterState.NotUsed;
        letterChar = letter;
        letterSprite.sprite = SaveableSingleton<GameManager>.Instance.GetLetterSprite(letterChar);
    }

    /// <summary>
    /// Sets only NotUsed or Using, so it can also return a Used or Complete letter to NotUsed.
    /// </summary>
    public void UpdateLetterState(bool isUsing) {
        if (isUsing) {
            state = LetterState.Using;
            _animator.SetInteger("StateInt", 1);
        }
        else {
            state = LetterState.NotUsed;
            _animator.SetInteger("StateInt", 0);
        }
    }

    public void UseLetter() {
        state = LetterState.Used;
        _animator.SetInteger("StateInt", 2);
    }

    public void CompleteLetter() {
        state = LetterState.Complete;
        _animator.SetInteger("StateInt", 3);
    }
}
