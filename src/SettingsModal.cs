/*
 * Fills a settings and profile modal from game singletons each time it is enabled, and writes the
 * player's choices back to them. OnEnable chooses a guest or logged-in look, then UpdateToggles,
 * InitMyWords and LoadTotals copy the stored audio, haptic, battery, word and level data into
 * sliders and labels, while a coroutine fills in the profile once the PlayfabManager user has
 * loaded. The Toggle methods take slider changes, update AudioEngine, HapticManager or GameManager
 * and play a click sound. OnDisable scrolls back to the top and asks SaveManager to save, so
 * changes made while the modal was open are persisted when it goes away.
 */
using System.Collections;
using MivoNor.Audio;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MivoNor.UI;
using MivoNor.Utils;
using NaughtyAttributes;
using System;

public class SettingsModal : UIModal
{
    [Header("References")]
    [SerializeField] private ScrollRect mainScroll;
    [SerializeField] private TextMeshProUGUI versionNumberText;

    [BoxGroup("Player Profile")]
    [SerializeField] private Image profileImage;
    [BoxGroup("Player Profile")]
    [SerializeField] private TextMeshProUGUI playerNameText;
    [BoxGroup("Player Profile")]
    [SerializeField] private TextMeshProUGUI currentLevelText;
    [BoxGroup("Player Profile")]
    [SerializeField] private TextMeshProUGUI logoutButtonText;
    [BoxGroup("Player Profile")]
    [SerializeField] private TextMeshProUGUI totalWordsSpelled;
    [BoxGroup("Player Profile")]
    [SerializeField] private TextMeshProUGUI uniqueWordsSpelled;
    [BoxGroup("Player Profile")]
    [SerializeField] private TextMeshProUGUI dictionaryCompletion;

    [BoxGroup("Scoring")]
    [SerializeField] private TextMeshProUGUI longestWordText;
    [BoxGroup("Scoring")]
    [SerializeField] private TextMeshProUGUI longestWordLengthText;
    [BoxGroup("Scoring")]
    [SerializeField] private TextMeshProUGUI bestWordText;
    [BoxGroup("Scoring")]
    [SerializeField] private TextMeshProUGUI bestWordScoreText;

    [BoxGroup("Preferences")]
    [SerializeField] private CustomSlider sfxSlider;
    [BoxGroup("Preferences")]
    [SerializeField] private CustomSlider musicSlider;
    [BoxGroup("Preferences")]
    [SerializeField] private CustomSlider hapticSlider;
    [BoxGroup("Preferences")]
    [SerializeField] private CustomSlider batterySaveSlider;
    /// <summary>
    /// Shown only when HapticManager reports haptics as unavailable; UpdateToggles switches it on
    /// or off.
    /// </summary>
    [BoxGroup("Preferences")]
    [SerializeField] private GameObject hapticUnavailableText;

    [Header("Sounds")]
    [SerializeField] private SoundHelper toggleOnSound;
    [SerializeField] private SoundHelper toggleOffSound;

    [Header("Settings")]
    [SerializeField] private string facebookLink = "https://www.facebook.com/examplewordgame/";
    [SerializeField] private string twitterLink = "https://twitter.com/examplewordgame";
    [SerializeField] private string norreVoLink = "http://publisher.example/";
    [SerializeField] private string sydeRixLink = "https://studio.example/";
    [SerializeField] private string iOSRateUsLink = string.Empty;
    [SerializeField] private string androidRateUsLink = string.Empty;

    /// <summary>
    /// The login state is read from FacebookManager. The guest branch sets the same transparent
    /// image and "Guest" text as the logout branch of LoginLogout, so both paths look alike.
    /// Because everything is refreshed on every enable, stats gained since the last opening appear
    /// without further calls.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (MonoSingleton<FacebookManager>.Instance.IsLoggedIn)
        {
            logoutButtonText.text = "Logout";
            // The picture and name change only after the user data reports it has loaded, and
            // until then the labels keep whatever they already held.
            StartCoroutine(CR_LoadProfile());
        }
        else
        {
            logoutButtonText.text = "Login";
            profileImage.color = new Color(1f, 1f, 1f, 0f);
            playerNameText.text = "Guest";
        }

        versionNumberText.text = "v" + Application.version;

        UpdateToggles();
        InitMyWords();
        LoadTotals();
    }

    private void OnDisable()
    {
        // A value of 1 is the top of a vertical ScrollRect, so the next opening starts at the top.
        mainScroll.verticalNormalizedPosition = 1f;
        MonoSingleton<SaveManager>.Instance.Save();
    }

    /// <summary>
    /// Driven by the SFX slider. It mutes or unmutes the Sfx group and stores SfxEnabled, which
    /// UpdateToggles reads on the next opening.
    /// </summary>
    public void ToggleSfx(bool isOn)
    {
        if (!isOn)
        {
            SaveableSingleton<AudioEngine>.Instance.MuteAudioGroup(SoundType.Sfx);
            SaveableSingleton<AudioEngine>.Instance.SfxEnabled = false;
            toggleOffSound.Play();
        }
        else
        {
            SaveableSingleton<AudioEngine>.Instance.UnmuteAudioGroup(SoundType.Sfx);
            SaveableSingleton<AudioEngine>.Instance.SfxEnabled = true;
            toggleOnSound.Play();
        }
    }
    /// <summary>
    /// One flag, MusicEnabled, covers both the Music and Ambience groups, so this method always
    /// mutes or unmutes the two together.
    /// </summary>
    public void ToggleMusic(bool isOn)
    {
        if (!isOn)
        {
            SaveableSingleton<AudioEngine>.Instance.MuteAudioGroup(SoundType.Music);
            SaveableSingleton<AudioEngine>.Instance.MuteAudioGroup(SoundType.Ambience);
            SaveableSingleton<AudioEngine>.Instance.MusicEnabled = false;
            toggleOffSound.Play();
        }
        else
        {
            SaveableSingleton<AudioEngine>.Instance.UnmuteAudioGroup(SoundType.Music);
            SaveableSingleton<AudioEngine>.Instance.UnmuteAudioGroup(SoundType.Ambience);
            SaveableSingleton<AudioEngine>.Instance.MusicEnabled = true;
            toggleOnSound.Play();
        }
    }
    public void ToggleHapticFeedback(bool isOn)
    {
        if (!isOn)
        {
            SaveableSingleton<HapticManager>.Instance.IsEnabled = false;
            toggleOffSound.Play();
        }
        else
        {
            SaveableSingleton<HapticManager>.Instance.IsEnabled = true;
            // A medium impact fires right after enabling, with the setting already on, so the
            // player feels the change. No impact fires when disabling.
            SaveableSingleton<HapticManager>.Instance.Trigger(HapticType.ImpactMedium);
            toggleOnSound.Play();
        }
    }
    public void ToggleBatterySaver(bool isOn)
    {
        if (!isOn)
        {
            toggleOffSound.Play();
        }
        else
        {
            toggleOnSound.Play();
        }

        // The click sound plays first in both states, and then GameManager.SetBatterySave receives
        // the new flag. UpdateToggles later reads the stored state back from
        // GameManager.BatterySaver.
        SaveableSingleton<GameManager>.Instance.SetBatterySave(isOn);
    }

    public void GoToRateUs()
    {
        Application.OpenURL(androidRateUsLink);
    }
    public void GoToContactUs()
    {
        Application.OpenURL("mailto:support@publisher.example");
    }
    public void GoToPrivacyPolicy()
    {
        Application.OpenURL("https://privacy.example/privacy-policy");
    }

    public void ResetProgress()
    {
        MonoSingleton<UIManager>.Instance.ResetProgressModal.Show();
    }

    /// <summary>
    /// The branch depends on FacebookManager's login state, but the logout itself goes through
    /// PlayfabManager. The labels switch to guest right after Logout returns.
    /// </summary>
    public void LoginLogout()
    {
        if (MonoSingleton<FacebookManager>.Instance.IsLoggedIn)
        {
            MonoSingleton<PlayfabManager>.Instance.Logout();
            logoutButtonText.text = "Login";
            profileImage.color = new Color(1f, 1f, 1f, 0f);
            playerNameText.text = "Guest";
        }
        else
        {
            CloseSelf();
            MonoSingleton<UIManager>.Instance.LoginScreen.OpenSelf();
        }
    }

    public void GoToFacebook()
    {
        Application.OpenURL(facebookLink);
    }
    public void GoToTwitter()
    {
        Application.OpenURL(twitterLink);
    }
    public void GoToNorreVo()
    {
        Application.OpenURL(norreVoLink);
    }
    public void GoToSydeRix()
    {
        Application.OpenURL(sydeRixLink);
    }

    /// <summary>
    /// Does nothing while no best word is stored, and otherwise hands the word to QuickDefineModal.
    /// DefineLongestWord follows the same rule for the longest word.
    /// </summary>
    public void DefineBestWord()
    {
        if (!string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.HighestScoringWord))
        {
            MonoSingleton<UIManager>.Instance.QuickDefineModal.DefineWord(SaveableSingleton<GameManager>.Instance.HighestScoringWord);
        }
    }
    public void DefineLongestWord()
    {
        if (!string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.LongestWord))
        {
            MonoSingleton<UIManager>.Instance.QuickDefineModal.DefineWord(SaveableSingleton<GameManager>.Instance.LongestWord);
        }
    }

    /// <summary>
    /// Each label falls back to a placeholder when its word is null or empty. For example, a
    /// longest word "banana" shows "BANANA" and "LONGEST WORD - 6 letters", and a best word scoring
    /// 42 shows "BEST WORD - 42 points". The level label shows the number of the highest unlocked
    /// level.
    /// </summary>
    private void InitMyWords()
    {
        longestWordText.text = string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.LongestWord)
            ? "-"
            : SaveableSingleton<GameManager>.Instance.LongestWord.ToUpper();

        longestWordLengthText.text = string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.LongestWord)
            ? "LONGEST WORD"
            : "LONGEST WORD - " + SaveableSingleton<GameManager>.Instance.LongestWord.Length + " letters";

        bestWordText.text = string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.HighestScoringWord)
            ? "-"
            : SaveableSingleton<GameManager>.Instance.HighestScoringWord.ToUpper();
        
        bestWordScoreText.text = string.IsNullOrEmpty(SaveableSingleton<GameManager>.Instance.HighestScoringWord)
            ? "BEST WORD"
            : "BEST WORD - " + SaveableSingleton<GameManager>.Instance.HighestWordScore + " points";

        currentLevelText.text = SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.LevelNumber.ToString();
    }
    /// <summary>
    /// The unique count is fetched once and reused. Completion is unique words divided by the
    /// dictionary's total word count, times 100, shown with two decimals: 1,500 unique out of
    /// 150,000 words gives "1.00%".
    /// </summary>
    private void LoadTotals()
    {
        long unique = MonoSingleton<DictionaryManager>
            .Instance.GetUniqueWordsSpelled();

        totalWordsSpelled.text = string.Format("{0} words spelled",
            MonoSingleton<DictionaryManager>.Instance.GetTotalWordsSpelled());

        uniqueWordsSpelled.text = string.Format("{0} unique spelled",
            unique);

        dictionaryCompletion.text = string.Format("Spelled {0:0.00}% of English words",
            (float)unique / (float)MonoSingleton<DictionaryManager>.Instance.GetTotalWords() * 100f);
    }

    /// <summary>
    /// WaitUntil checks HasLoaded once per frame, so this can wait for a long time. Unity stops the
    /// coroutine if this object's GameObject is deactivated first.
    /// </summary>
    private IEnumerator CR_LoadProfile()
    {
        yield return new WaitUntil(() => { return MonoSingleton<PlayfabManager>.Instance.CurrentUser.HasLoaded; });

        // With no picture the Image is made fully transparent, because an Image with no sprite
        // draws as a plain rectangle. The sprite is still assigned, even when it is null.
        profileImage.color = MonoSingleton<PlayfabManager>.Instance.CurrentUser.picture == null
            ? new Color(1f, 1f, 1f, 0f)
            : new Color(1f, 1f, 1f, 1f);

        profileImage.sprite = MonoSingleton<PlayfabManager>.Instance.CurrentUser.picture;
        
        playerNameText.text = MonoSingleton<PlayfabManager>.Instance.CurrentUser.fullname;
    }

    /// <summary>
    /// The sliders are set from stored state on every opening. When haptics are unavailable, a
    /// second SetState forces the haptic slider off and locks it, whatever the stored IsEnabled
    /// value, and the unavailable notice is shown instead.
    /// </summary>
    private void UpdateToggles()
    {
        sfxSlider.SetState(SaveableSingleton<AudioEngine>.Instance.SfxEnabled, false);
        musicSlider.SetState(SaveableSingleton<AudioEngine>.Instance.MusicEnabled, false);
        hapticSlider.SetState(SaveableSingleton<HapticManager>.Instance.IsEnabled, false);
        batterySaveSlider.SetState(SaveableSingleton<GameManager>.Instance.BatterySaver, false);

        if (SaveableSingleton<HapticManager>.Instance.IsAvailable)
        {
            hapticSlider.interactable = true;
            hapticUnavailableText.SetActive(false);
        }
        else
        {
            hapticUnavailableText.SetActive(true);
            hapticSlider.SetState(false, false);
            hapticSlider.interactable = false;
        }
    }
}
