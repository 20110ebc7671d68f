/*
 * Runs the login screen. On enable it either plays a paged intro from the TutorialManager or waits
 * for the FacebookManager to load, logging straight in when a session already exists. Login goes
 * through PlayfabManager.Login, which is handed the loading label. On success it stores character
 * data and continues through GoToLevelSelect; on failure it restores the login content and copies
 * that label's text into the error text. GoToLevelSelect either starts the first level, with a 50
 * coin reward modal first for new users, or loads the level select screen.
 */
using System.Collections;
using System.Collections.Generic;
using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Represents a screen where user can login using their Facebook. Will return to main menu once logged in.
/// </summary>
public class LoginScreen : UIScreen
{
    [Header("References")]
    [SerializeField] private GameObject content;
    [SerializeField] private TextMeshProUGUI loadingElement;
    [SerializeField] private TextMeshProUGUI errorText;
    [SerializeField] private CharacterOccurance characterOccurance;

    [Header("Tutorial")]
    [SerializeField] private GameObject tutorialContainer;
    [SerializeField] private TextMeshProUGUI textContainer;
    [SerializeField] private TextMeshProUGUI pageCounter;
    private int currentTutorialPage = 0;

    [Header("Login Reward")]
    [SerializeField] private TextMeshProUGUI facebookButtonLabel;
    [SerializeField] private GameObject facebookPrefab;

    [Header("Sounds")]
    [SerializeField] private SoundHelper2D startGameSound;

    /// <summary>
    /// Called when the screen is enabled
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        // The character coroutine runs alongside whichever branch below is taken. It waits until
        // the character occurrence has a current character, then activates it and fires its fly-in
        // trigger.
        StartCoroutine(CR_WaitForCharacter());

        startGameSound.Play();

        // The intro runs only when a TutorialManager exists, tutorials are enabled and the login
        // step is still Step1. CR_WaitForOwlbert advances that step at once, so the next enable
        // takes the Facebook branch instead.
        if (SaveableSingleton<TutorialManager>.Instance != null
            && !SaveableSingleton<TutorialManager>.Instance.IsTutorialDisabled
            && SaveableSingleton<TutorialManager>.Instance.LoginScreenStep == TutorialLoginScreen.Step1)
        {
            StartCoroutine(CR_WaitForOwlbert());
        }
        else
        {
            content.SetActive(false);
            loadingElement.gameObject.SetActive(true);
            tutorialContainer.SetActive(false);
            loadingElement.text = "Getting data from Facebook...";
            StartCoroutine(CR_WaitForLoad());
        }
    }

    /// <summary>
    /// Called before <see cref="OnEnable"/>
    /// </summary>
    protected void Start()
    {
        // The 50 in this label is a literal, and GoToLevelSelect grants its own literal 50, so
        // changing the reward means changing both.
        facebookButtonLabel.text = string.Format("Connect With Facebook\n+{0} <size=\"18\">{1}</size>", 50, "<sprite name=\"Icon - Coin\">");
    }

    /// <summary>
    /// Called when this behaviour gets disabled
    /// </summary>
    protected void OnDisable()
    {
        // Destroys the first child of the character occurrence transform, if there is one. Destroy
        // takes effect at the end of the frame, so childCount still includes that child until
        // then.
        if (characterOccurance.transform.childCount > 0)
        {
            Destroy(characterOccurance.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Skips the intro scene
    /// </summary>
    public void SkipTutorial()
    {
        tutorialContainer.SetActive(false);
        content.SetActive(true);
    }

    /// <summary>
    /// Switches to the next intro page
    /// </summary>
    public void NextTutorialPage()
    {
        // Advances while a later page exists and updates the counter, which is 1-based; pressing
        // on the last page closes the intro instead. With three pages, presses show 2 / 3, then 3
        // / 3, and a third press calls SkipTutorial.
        if (currentTutorialPage < SaveableSingleton<TutorialManager>.Instance.OwlbertIntroPages.Count - 1)
        {
            currentTutorialPage++;
            textContainer.text = SaveableSingleton<TutorialManager>.Instance.OwlbertIntroPages[currentTutorialPage];
            pageCounter.text = string.Format("{0} / {1}", currentTutorialPage + 1, SaveableSingleton<TutorialManager>.Instance.OwlbertIntroPages.Count);
        }
        else
        {
            SkipTutorial();
        }
    }

    private IEnumerator CR_WaitForOwlbert()
    {
        SaveableSingleton<TutorialManager>.Instance.NextLoginScreenStep();
        content.SetActive(false);
        loadingElement.gameObject.SetActive(false);
        tutorialContainer.SetActive(false);
        errorText.text = string.Empty;
        // All three panels stay hidden for 1.5 seconds. Then the intro opens at index 0, which the
        // counter shows as page 1 of the total.
        yield return new WaitForSeconds(1.5f);
        content.SetActive(false);
        loadingElement.gameObject.SetActive(false);
        tutorialContainer.SetActive(true);
        currentTutorialPage = 0;
        textContainer.text = SaveableSingleton<TutorialManager>.Instance.OwlbertIntroPages[currentTutorialPage];
        pageCounter.text = string.Format("{0} / {1}", currentTutorialPage + 1, SaveableSingleton<TutorialManager>.Instance.OwlbertIntroPages.Count);
    }

    private IEnumerator CR_WaitForLoad()
    {
        //let the frame end so it doesn't loop forever if there's issues
        yield return null;
        // Polls once per frame until the Facebook manager reports it has loaded. A session that is
        // already logged in goes straight to LoginWithFB; otherwise the login content is shown
        // with the error text cleared.
        yield return new WaitUntil(() => MonoSingleton<FacebookManager>.Instance.HasLoaded);

        if (MonoSingleton<FacebookManager>.Instance.IsLoggedIn)
        {
            LoginWithFB();
        }
        else
        {
            content.SetActive(true);
            loadingElement.gameObject.SetActive(false);
            errorText.text = string.Empty;
        }
    }

    private IEnumerator CR_WaitForCharacter()
    {
        yield return new WaitUntil(() => characterOccurance.CurrentCharacter != null);
        characterOccurance.CurrentCharacter.gameObject.SetActive(true);
        characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigFlyInFromSide");
    }

    /// <summary>
    /// Attempts login via FB
    /// </summary>
    public void LoginWithFB()
    {
        content.SetActive(false);
        loadingElement.gameObject.SetActive(true);
        // The panels are swapped before the call so the loading label is visible while login runs.
        // On failure, errorText takes whatever text the loading label holds when the callback
        // runs.
        MonoSingleton<PlayfabManager>.Instance.Login(loadingElement, (bool isSuccess) => 
        {
            if (isSuccess)
            {
                MonoSingleton<PlayfabManager>.Instance.SetUserCharacterData();
                GoToLevelSelect();
            }
            else
            {
                content.SetActive(true);
                loadingElement.gameObject.SetActive(false);
                errorText.text = loadingElement.text;
            }
        });
    }

    /// <summary>
    /// Exits this screen and goes to the level select screen
    /// </summary>
    public void GoToLevelSelect() 
    {
        // The first-level tutorial path runs only while its step is still Step1. On that path the
        // login step is advanced, then a new user gets 50 coins, an analytics entry and the
        // success modal before the first level starts, while a returning user starts the first
        // level directly. Any other case loads the level select screen.
        if (SaveableSingleton<TutorialManager>.Instance != null
            && !SaveableSingleton<TutorialManager>.Instance.IsTutorialDisabled
            && SaveableSingleton<TutorialManager>.Instance.FirstLevelStep == TutorialFirstLevel.Step1) 
        {
            SaveableSingleton<TutorialManager>.Instance.NextLoginScreenStep();
            if (MonoSingleton<PlayfabManager>.Instance.IsUserNew)
            {
                //give 50 coins
                SaveableSingleton<GameManager>.Instance.AddCoins(50);
                MonoSingleton<AnalyticsManager>.Instance.VirtualCurrencyReceive("Coins", 50, "Reward", "FacebookLogin");
                string message = "Thanks for logging in with Facebook";
                MonoSingleton<UIManager>.Instance.PurchaseSuccessModal.InitSuccess(50, message, facebookPrefab);

                StartCoroutine(CR_WaitForRewardCollected());
            }
            else
            {
                SaveableSingleton<LevelManager>.Instance.StartFirstLevel();
            }
        }
        else
        {
            MonoSingleton<UIManager>.Instance.LevelSelectScreen.LoadScreen(true);
        }
    }

    private IEnumerator CR_WaitForRewardCollected()
    {
        // Polls each frame while the success modal is active, so the first level starts only after
        // that modal has been deactivated.
        while(MonoSingleton<UIManager>.Instance.PurchaseSuccessModal.gameObject.activeSelf)
        {
            yield return null;
        }

        SaveableSingleton<LevelManager>.Instance.StartFirstLevel();
    }
}
