/*
 * Presents the word of the day in one of three states read from WordManager: not yet spelled,
 * spelled with the coin reward still uncollected, or spelled and collected. OnEnable rebuilds
 * every label each time the modal is enabled. OpenFromLevelSelect and OpenSuccess set a flag
 * before calling OpenSelf, and OnEnable turns that flag into an animator bool and then clears it.
 * The footer button either pays out the reward and closes the modal, or opens the word's
 * definition.
 */
using MivoNor.UI;
using MivoNor.Utils;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class WordOfTheDayModal : UIModal
{
    [Header("Elements")]
    [SerializeField] private TextMeshProUGUI wordOfTheDay;
    [SerializeField] private TextMeshProUGUI buttonText;
    [SerializeField] private Button button;
    [SerializeField] private TextMeshProUGUI headText;
    [SerializeField] private TextMeshProUGUI footText;
    [SerializeField] private GameObject closeButton;
    [SerializeField] private GameObject strikeThrough;

    [Header("Settings")]
    [SerializeField] private int baseCoinReward = 10;

    private int currentCoinReward;

    private bool isOpeningFromLevelSelect;
    private bool isOpeningToSuccess;
    protected override void OnEnable()
    {
        base.OnEnable();
        // Without a WordManager the method returns before any label is filled and before the two
        // open flags are cleared.
        if(SaveableSingleton<WordManager>.Instance == null)
        {
            return;
        }
        // The reward grows by 2 for each streak day after the first: with a base of 10 and a
        // streak of 4, the reward is 10 + 3 × 2 = 16.
        currentCoinReward = baseCoinReward + (SaveableSingleton<WordManager>.Instance.CurrentWOTDStreak - 1) * 2;

        wordOfTheDay.text = SaveableSingleton<WordManager>.Instance.WordOfTheDay.ToUpper();
        // The button is enabled again on every opening because collecting the reward disables it.
        button.interactable = true;

        if (SaveableSingleton<WordManager>.Instance.HasSpelledWOTD == true)
        {
            if (SaveableSingleton<WordManager>.Instance.HasCollectedWOTDReward == true)
            {
                headText.text = "Well done! You spelled today's word of the day. Check back tomorrow.";
                wordOfTheDay.text = SaveableSingleton<WordManager>.Instance.WordOfTheDay.ToUpper();
                strikeThrough.SetActive(true);
                buttonText.text = string.Format("What does \"{0}\" mean?", SaveableSingleton<WordManager>.Instance.WordOfTheDay.ToLower());
                closeButton.SetActive(true);
            }
            else
            {
                headText.text = "You spelled the word of the day:";
                // The sprite tag draws the coin icon inside the TextMeshPro label.
                buttonText.text = string.Format("Collect {0} <sprite name=\"Icon - Coin\">", currentCoinReward);
                closeButton.SetActive(false);
                strikeThrough.SetActive(false);
            }
            // The streak line appears only from a two-day streak upward.
            if (SaveableSingleton<WordManager>.Instance.CurrentWOTDStreak > 1)
            {
                footText.gameObject.SetActive(true);
                footText.text = string.Format("You're on a {0} day streak!", SaveableSingleton<WordManager>.Instance.CurrentWOTDStreak);
            }
            else
            {
                footText.gameObject.SetActive(false);
            }
        }
        else
        {
            // The not-yet-spelled state always offers the definition button and advertises the
            // current reward.
            headText.text = "The word of the day is:";
            footText.gameObject.SetActive(true);
            footText.text = "Spell it to win <sprite name=\"Icon - Coin\"> " + currentCoinReward;
            buttonText.text = string.Format("What does \"{0}\" mean?", SaveableSingleton<WordManager>.Instance.WordOfTheDay.ToLower());
            closeButton.SetActive(true);
            strikeThrough.SetActive(false);
        }

        // The flags are set just before OpenSelf, so they are read here when the modal is enabled
        // and then cleared, so that a later plain opening uses neither bool.
        if (isOpeningFromLevelSelect == true)
        {
            _animator.SetBool("IsOpen", true);
        }

        if(isOpeningToSuccess == true)
        {
            _animator.SetBool("BoolIsSuccessOpen", true);
        }

        isOpeningFromLevelSelect = false;
        isOpeningToSuccess = false;
    }

    public void OpenFromLevelSelect()
    {
        isOpeningFromLevelSelect = true;
        OpenSelf(true);
    }

    public void OpenSuccess()
    {
        isOpeningToSuccess = true;
        OpenSelf(true);
    }

    public override void CloseSelf()
    {
        // Both bools are cleared so that the next opening starts from neither animation state.
        _animator.SetBool("IsOpen", false);
        _animator.SetBool("BoolIsSuccessOpen", false);
        base.CloseSelf();
    }

    public void FooterButtonPressed()
    {
        // The reward pays out only while the word is spelled and the reward is uncollected;
        // disabling the button blocks repeated taps before the close finishes, and every other
        // state shows the definition instead.
        if (SaveableSingleton<WordManager>.Instance.HasSpelledWOTD == true && SaveableSingleton<WordManager>.Instance.HasCollectedWOTDReward == false)
        {
            SaveableSingleton<GameManager>.Instance.AddCoins(currentCoinReward);
            AnalyticsManager.Instance.VirtualCurrencyReceive("Coins", currentCoinReward, "Reward", "WordOfTheDay");
            button.interactable = false;
            SaveableSingleton<WordManager>.Instance.CollectedWOTDReward();
            CloseSelf();
        }
        else
        {
            DefineWordOfTheDay();
        }
    }

    public void DefineWordOfTheDay()
    {
        UIManager.Instance.QuickDefineModal.DefineWord(SaveableSingleton<WordManager>.Instance.WordOfTheDay);
    }
}
