/*
 * Tracks and saves the player's progress through each tutorial sequence, and spawns the one
 * tutorial modal allowed on screen at a time. Each sequence is an enum step property. Load
 * restores it and Save writes it under a short key as its integer value, while the Next, Skip and
 * Restart methods move it between those calls. ShowTutorialModal and CloseTutoralModal switch the
 * game and grid flags on other singletons. The modal parent rect is pushed down by the banner
 * height last given to SetBannerHeight. Level IDs, word lists, gift amounts and modal prefabs are
 * inspector settings exposed through getters.
 */
using System.Collections.Generic;
using UnityEngine;
using MivoNor.Audio;

public class TutorialManager : SaveableSingleton<TutorialManager>
{
    /***
     *** Public properties
     ***/
    public bool IsTutorialDisabled { get { return disableTutorial; } }

    /// <summary>
    /// Each step property changes only through Load and the step methods below, and its value is
    /// what Save writes out.
    /// </summary>
    public TutorialLoginScreen LoginScreenStep { get; private set; }
    public TutorialFirstLevel FirstLevelStep { get; private set; }
    public TutorialHints HintsStep { get; private set; }
    public TutorialScoreAttack ScoreAttackStep { get; private set; }
    public TutorialTopicWords TopicWordsStep { get; private set; }
    public TutorialSwaps SwapsStep { get; private set; }
    public TutorialShuffles ShufflesStep { get; private set; }
    public TutorialWordLength WordLengthStep { get; private set; }
    public TutorialHangman HangmanStep { get; private set; }
    public TutorialTimeTrial TimeTrialStep { get; private set; }
    public TutorialBuddyTiles BuddyTileStep { get; private set; }
    public TutorialCharacterPowers CharacterPowerStep { get; private set; }
    /// <summary>
    /// Unlike the other steps, this setter is public, so outside code can put the active power
    /// tutorial at any step directly, without going through NextActivePowerStep's Complete check.
    /// </summary>
    public TutorialActivePower ActivePowerStep { get; set; }

    /// <summary>
    /// These getters return the serialized lists themselves, not copies, so a caller that edits one
    /// changes what every other caller sees for the rest of the session.
    /// </summary>
    public List<string> FirstLevelWords { get { return firstLevelWords; } }

    public List<string> OwlbertIntroPages { get { return owlbertIntroPages; } }

    public int HintTutorialLevelID { get { return hintTutorialLevelID; } }
    public int HintGiftAmount { get{ return hintGiftAmount; } }
    public GameObject HintGiftIcon { get { return hintGiftIcon; } }

    /// <summary>
    /// Level IDs are returned exactly as configured; nothing here checks that they are distinct or
    /// in any order.
    /// </summary>
    public int ScoreAttackLevelID { get { return scoreAttackLevelID; } }

    public int TopicsWordsLevelID { get { return topicWordsLevelID; } }
    public List<string> TopicWords { get { return topicWords; } }

    public int SwapTutorialLevelID { get { return swapTutorialLevelID; } }
    public int SwapGiftAmount { get { return swapGiftAmount; } }
    public GameObject SwapGiftIcon { get { return swapGiftIcon; } }

    public int ShuffleTutorialLevelID { get { return shuffleTutorialLevelID; } }
    public int ShuffleGiftAmount { get { return shuffleGiftAmount; } }
    public GameObject ShuffleGiftIcon { get { return shuffleGiftIcon; } }

    public int WordLengthLevelID { get { return wordLengthLevelID; } }
    public List<string> WordLengthLevelWords { get { return wordLengthLevelWords; } }

    public int HangmanLevelID { get { return hangmanLevelID; } }

    public int TimeTrailLevelID { get { return timeTrailLevelID; } }

    public int BuddyTileLevelID { get { return buddyTilesLevelID; } }

    public int CharacterPowerLevelID { get { return characterPowerLevelID; } }
    public List<string> CharacterPowerLevelWords { get { return characterPowerLevelWords; } }

    public int ProgressBeforeForcedActiveModal { get { return progressBeforeForcedActiveModal; } }
    public int ActivePowerLevelID { get { return activePowerLevelID; } }

    /// <summary>
    /// Holds the spawned modal instance, not a prefab; null means no modal is open, which is the
    /// only state in which ShowTutorialModal will spawn another.
    /// </summary>
    public TutorialModal CurrentModal { get; private set; }
    /// <summary>
    /// These return the prefabs assigned in the inspector, meant to be passed to ShowTutorialModal,
    /// which shows a spawned copy rather than the object itself.
    /// </summary>
    public TutorialModal SelectTilesModal { get { return selectTilesModal; } }
    public TutorialModal UseBombModal { get { return useBombModal; } }
    public TutorialModal FinishFirstLevelModal { get { return finishFirstLevelModal; } }
    public TutorialModal HintsModal { get { return hintsModal; } }
    public TutorialModal ScoreAttackModal { get { return scoreAttackModal; } }
    public TutorialModal TopicWordsIntroModal { get { return topicWordsIntroModal; } }
    public TutorialModal QuickDefineModal { get { return quickDefineModal; } }
    public TutorialModal TopicWordsListModal { get { return topicWordListModal; } }
    public TutorialModal SwapsModal { get { return swapsModal; } }
    public TutorialModal ShufflesModal { get { return shufflesModal; } }
    public TutorialModal WordLengthModal { get { return wordLengthModal; } }
    public TutorialModal BombAddsToLengthModal { get { return bombAddsToLengthModal; } }
    public TutorialModal FinishWordLengthModal { get { return finishWordLengthModal; } }
    public TutorialModal HangmanModal { get { return hangmanModal; } }
    public TutorialModal TimeTrailModal { get { return timeTrailModal; } }
    public TutorialModal BuddyTileModal { get { return buddyTileModal; } }
    public TutorialModal CharacterIntroModal { get { return characterIntroModal; } }
    public TutorialModal CharacterSmallBombModal { get { return smallBombModal; } }
    public TutorialModal CharacterContinueModal { get { return continueModal; } }
    public TutorialModal CharacterWardrobeModal { get { return wardrobeModal; } }
    public TutorialModal ActivePowerIntroModal { get { return activePowerIntroModal; } }
    public TutorialModal ForcePowerModal { get { return forcePowerModal; } }
    public TutorialModal PowerUsedModal { get { return powerUsedModal; } }

    /***
     *** Private properties
     ***/
    RectTransform m_RectTransform;

    // Settings
    [Header("Settings")]
    [SerializeField] bool disableTutorial;
    /// <summary>
    /// Parent of every spawned modal, and also the rect whose top offset UpdateRectForBanner moves.
    /// </summary>
    [SerializeField] RectTransform spawnParent;

    // First Level Tutorial key data
    [Header("Tutorial Options")]
    [TextArea(2,4)]
    [SerializeField] List<string> owlbertIntroPages;
    /// <summary>
    /// Initializers like this one only set the defaults of a new component; values serialized in
    /// the inspector replace them.
    /// </summary>
    [SerializeField] List<string> firstLevelWords = new List<string> { "owls", "vowels", "spell" };

    // key ids for levels that required unlocking new game types.
    [Space(10)]
    [SerializeField] int scoreAttackLevelID = 4;

    [Space(10)]
    [SerializeField] int topicWordsLevelID = 6;
    [SerializeField] List<string> topicWords = new List<string> { "owlet", "beak", "parliament" };

    // key ids and data for power up tutorials
    [Space(10)]
    [SerializeField] int hintTutorialLevelID = 3;
    [SerializeField] int hintGiftAmount = 5;
    [SerializeField] GameObject hintGiftIcon;

    [Space(10)]
    [SerializeField] int swapTutorialLevelID = 8;
    [SerializeField] int swapGiftAmount = 5;
    [SerializeField] GameObject swapGiftIcon;

    [Space(10)]
    [SerializeField] int shuffleTutorialLevelID = 10;
    [SerializeField] int shuffleGiftAmount = 5;
    [SerializeField] GameObject shuffleGiftIcon;

    // Word length tutorial key data
    [Space(10)]
    [SerializeField] int wordLengthLevelID = 11;
    [SerializeField] List<string> wordLengthLevelWords = new List<string> { "lengthy", "tiny", "explode" };

    [SerializeField] int hangmanLevelID = 20;

    [SerializeField] int timeTrailLevelID = 25;

    [SerializeField] int buddyTilesLevelID = 30;

    // Character powers
    [Space(10)]
    [SerializeField] int characterPowerLevelID = 15;
    [SerializeField] List<string> characterPowerLevelWords = new List<string> { "bomb", "explosion", "" }; // 3rd item is an edge case for having the speicifc tiles bomb explode message.

    // Active powers
    [Space(10)]
    [SerializeField] int activePowerLevelID = 45;
    [SerializeField] int progressBeforeForcedActiveModal = 4;

    // Sound effects
    [Header("Sounds")]
    [SerializeField] SoundHelper2D tutorialBoxIn;
    [SerializeField] SoundHelper2D tutorialBoxOut;

    // Tutorial popups
    [Header("First Level Modals")]
    [SerializeField] TutorialModal selectTilesModal;
    [SerializeField] TutorialModal useBombModal;
    [SerializeField] TutorialModal finishFirstLevelModal;

    [Header("Topic Words Modals")]
    [SerializeField] TutorialModal topicWordsIntroModal;
    [SerializeField] TutorialModal quickDefineModal;
    [SerializeField] TutorialModal topicWordListModal;

    [Header("Power Ups Modals")]
    [SerializeField] TutorialModal hintsModal;
    [SerializeField] TutorialModal swapsModal;
    [SerializeField] TutorialModal shufflesModal;

    [Header("Word Length Modals")]
    [SerializeField] TutorialModal wordLengthModal;
    [SerializeField] TutorialModal bombAddsToLengthModal;
    [SerializeField] TutorialModal finishWordLengthModal;

    [Header("New Game Type Modals")]
    [SerializeField] TutorialModal scoreAttackModal;
    [SerializeField] TutorialModal hangmanModal;
    [SerializeField] TutorialModal timeTrailModal;
    [SerializeField] TutorialModal buddyTileModal;

    [Header("Character Power Modals - Owl Capone")]
    [SerializeField] TutorialModal characterIntroModal;
    [SerializeField] TutorialModal smallBombModal;
    [SerializeField] TutorialModal continueModal;
    [SerializeField] TutorialModal wardrobeModal;

    [Header("Active Power Modals - Hoodini")]
    [SerializeField] TutorialModal activePowerIntroModal;
    [SerializeField] TutorialModal forcePowerModal;
    [SerializeField] TutorialModal powerUsedModal;

    // We use this value to offest the rect of the modals parent, so we apporiately position every
    // modal just below the banner ad.
    private float currentBannerHeight;

    /***
     *** MonoSingleton / Unity methods
     ***/
    public override void Load(Dictionary<string, string> data)
    {
        // A null dictionary means nothing was saved yet, so every sequence starts at Step1.
        if (data == null)
        { 
            LoginScreenStep = TutorialLoginScreen.Step1;

            HintsStep = TutorialHints.Step1;
            SwapsStep = TutorialSwaps.Step1;
            ShufflesStep = TutorialShuffles.Step1;

            FirstLevelStep = TutorialFirstLevel.Step1;
            ScoreAttackStep = TutorialScoreAttack.Step1;
            TopicWordsStep = TutorialTopicWords.Step1;

            WordLengthStep = TutorialWordLength.Step1;
            HangmanStep = TutorialHangman.Step1;
            TimeTrialStep = TutorialTimeTrial.Step1;
            BuddyTileStep = TutorialBuddyTiles.Step1;

            CharacterPowerStep = TutorialCharacterPowers.Step1;
            ActivePowerStep = TutorialActivePower.Step1;
        }
        else
        {
            // Save writes each step as integer text, and Enum.Parse accepts that numeric form, so
            // a stored "2" under "LS" becomes the TutorialLoginScreen with value 2. A missing key
            // falls back to Step1, while text that is neither a number nor a member name makes
            // Enum.Parse throw.
            LoginScreenStep = (data.ContainsKey("LS")) ? (TutorialLoginScreen)System.Enum.Parse(typeof(TutorialLoginScreen), data["LS"]) : TutorialLoginScreen.Step1;

            // Each key here must match the one Save writes for the same property, or that step
            // goes back to Step1 on every load.
            HintsStep = (data.ContainsKey("H")) ? (TutorialHints)System.Enum.Parse(typeof(TutorialHints), data["H"]) : TutorialHints.Step1;
            SwapsStep = (data.ContainsKey("Sw")) ? (TutorialSwaps)System.Enum.Parse(typeof(TutorialSwaps), data["Sw"]) : TutorialSwaps.Step1;
            ShufflesStep = (data.ContainsKey("Sh")) ? (TutorialShuffles)System.Enum.Parse(typeof(TutorialShuffles), data["Sh"]) : TutorialShuffles.Step1;

            FirstLevelStep = (data.ContainsKey("FL")) ? (TutorialFirstLevel)System.Enum.Parse(typeof(TutorialFirstLevel), data["FL"]) : TutorialFirstLevel.Step1;
            ScoreAttackStep = (data.ContainsKey("SA")) ? (TutorialScoreAttack)System.Enum.Parse(typeof(TutorialScoreAttack), data["SA"]) : TutorialScoreAttack.Step1;
            TopicWordsStep = (data.ContainsKey("TW")) ? (TutorialTopicWords)System.Enum.Parse(typeof(TutorialTopicWords), data["TW"]) : TutorialTopicWords.Step1;

            WordLengthStep = (data.ContainsKey("WL")) ? (TutorialWordLength)System.Enum.Parse(typeof(TutorialWordLength), data["WL"]) : TutorialWordLength.Step1;
            HangmanStep = (data.ContainsKey("Ha")) ? (TutorialHangman)System.Enum.Parse(typeof(TutorialHangman), data["Ha"]) : TutorialHangman.Step1;
            TimeTrialStep = (data.ContainsKey("TT")) ? (TutorialTimeTrial)System.Enum.Parse(typeof(TutorialTimeTrial), data["TT"]) : TutorialTimeTrial.Step1;
            BuddyTileStep = (data.ContainsKey("BT")) ? (TutorialBuddyTiles)System.Enum.Parse(typeof(TutorialBuddyTiles), data["BT"]) : TutorialBuddyTiles.Step1;

            CharacterPowerStep = (data.ContainsKey("CP")) ? (TutorialCharacterPowers)System.Enum.Parse(typeof(TutorialCharacterPowers), data["CP"]) : TutorialCharacterPowers.Step1;
            ActivePowerStep = (data.ContainsKey("AP")) ? (TutorialActivePower)System.Enum.Parse(typeof(TutorialActivePower), data["AP"]) : TutorialActivePower.Step1;
        }
    }
    /// <summary>
    /// Writes all thirteen keys on every call, so a later Load finds each one; Add throws on a
    /// repeated key, so each key must appear only once.
    /// </summary>
    public override Dictionary<string, string> Save()
    {
        var data = new Dictionary<string, string>();

        // Steps are stored as their underlying integers rather than member names, so renaming an
        // enum member keeps old saves loadable, but reordering members changes what saved numbers
        // mean.
        data.Add("LS", ((int)LoginScreenStep).ToString());

        data.Add("H", ((int)HintsStep).ToString());
        data.Add("Sw", ((int)SwapsStep).ToString());
        data.Add("Sh", ((int)ShufflesStep).ToString());

        data.Add("FL", ((int)FirstLevelStep).ToString());
        data.Add("SA", ((int)ScoreAttackStep).ToString());
        data.Add("TW", ((int)TopicWordsStep).ToString());

        data.Add("WL", ((int)WordLengthStep).ToString());
        data.Add("Ha", ((int)HangmanStep).ToString());
        data.Add("TT", ((int)TimeTrialStep).ToString());
        data.Add("BT", ((int)BuddyTileStep).ToString());

        data.Add("CP", ((int)CharacterPowerStep).ToString());
        data.Add("AP", ((int)ActivePowerStep).ToString());

        return data;
    }

    /***
     *** Public methods
     ***/
    public void NextHintsScreenStep()
    {
        // Moves to the next underlying enum value; once the step equals Complete, further calls
        // change nothing. Each Next method below follows the same pattern.
        if(HintsStep != TutorialHints.Complete)
            HintsStep = HintsStep + 1;
    }

    public void NextSwapsScreenStep()
    {
        if(SwapsStep != TutorialSwaps.Complete)
            SwapsStep = SwapsStep + 1;
    }

    public void NextShufflesScreenStep()
    {
        if(ShufflesStep != TutorialShuffles.Complete)
            ShufflesStep = ShufflesStep + 1;
    }

    public void NextLoginScreenStep()
    {
        if(LoginScreenStep != TutorialLoginScreen.Complete)
            LoginScreenStep = LoginScreenStep + 1;
    }

    public void NextFirstScreenStep()
    {
        if(FirstLevelStep != TutorialFirstLevel.Complete)
            FirstLevelStep = FirstLevelStep + 1;
    }

    public void NextScoreAttackStep()
    {
        if(ScoreAttackStep != TutorialScoreAttack.Complete)
            ScoreAttackStep = ScoreAttackStep + 1;
    }

    public void NextWordLengthStep()
    {
        if(WordLengthStep != TutorialWordLength.Complete)
            WordLengthStep = WordLengthStep + 1;
    }

    public void NextHangmanStep()
    {
        if(HangmanStep != TutorialHangman.Complete)
            HangmanStep = HangmanStep + 1;
    }

    public void NextTimeTrialStep()
    {
        if (TimeTrialStep != TutorialTimeTrial.Complete)
            TimeTrialStep = TimeTrialStep + 1;
    }

    public void NextBuddyTileStep()
    {
        if (BuddyTileStep != TutorialBuddyTiles.Complete)
            BuddyTileStep = BuddyTileStep + 1;
    }

    public void NextTopicWordsStep()
    {
        if(TopicWordsStep != TutorialTopicWords.Complete)
            TopicWordsStep = TopicWordsStep + 1;
    }

    public void NextCharacterPowerStep()
    {
        if(CharacterPowerStep != TutorialCharacterPowers.Complete)
            CharacterPowerStep = CharacterPowerStep + 1;
    }

    public void NextActivePowerStep()
    {
        if(ActivePowerStep != TutorialActivePower.Complete)
            ActivePowerStep = ActivePowerStep + 1;
    }

    public void SkipActivePowerReminder()
    {
        // Jumps from Step2 straight to Step4, passing over Step3; at any other step the call does
        // nothing.
        if(ActivePowerStep == TutorialActivePower.Step2)
            ActivePowerStep = TutorialActivePower.Step4;
    }

    /// <summary>
    /// The Restart methods set their sequence back to Step1 unconditionally, even from Complete,
    /// and save nothing themselves; the reset is kept only when Save next runs.
    /// </summary>
    public void RestartFirstScreenSteps()
    {
        FirstLevelStep = TutorialFirstLevel.Step1;
    }

    public void RestartScoreAttackSteps()
    {
        ScoreAttackStep = TutorialScoreAttack.Step1;
    }

    public void RestartWordLengthSteps()
    {
        WordLengthStep = TutorialWordLength.Step1;
    }

    public void RestartHangmanSteps()
    {
        HangmanStep = TutorialHangman.Step1;
    }

    public void RestartTimeTrialSteps()
    {
        TimeTrialStep = TutorialTimeTrial.Step1;
    }

    public void RestartBuddyTileSteps()
    {
        BuddyTileStep = TutorialBuddyTiles.Step1;
    }

    public void RestartTopicsWordsTutorial()
    {
        TopicWordsStep = TutorialTopicWords.Step1;
    }

    public void RestartCharacterSteps()
    {
        CharacterPowerStep = TutorialCharacterPowers.Step1;
    }

    public void RestartActivePowerSteps()
    {
        ActivePowerStep = TutorialActivePower.Step1;
    }

    /// <summary>
    /// Instantiates a new TutorialModal as a child of the spawn parent.
    /// </summary>
    public void ShowTutorialModal(TutorialModal modal)
    {
        // Only one modal at a time: while CurrentModal is set, the call returns without spawning,
        // and the requested modal is dropped rather than queued.
        if (CurrentModal == null)
        {
            // Spawns a copy of the prefab under spawnParent; the argument itself is never shown or
            // changed.
            GameObject instance = Instantiate(modal.gameObject, spawnParent.transform);
            // Forces unit local scale under the parent, whatever the root scale of the prefab.
            instance.transform.localScale = Vector3.one;

            // Applies the latest banner height each time a modal spawns, so a height set after an
            // earlier modal still takes effect here.
            UpdateRectForBanner();
            tutorialBoxIn.Play();

            // CurrentModal is the copy's component, so CloseTutoralModal destroys the copy and not
            // the prefab.
            CurrentModal = instance.GetComponent<TutorialModal>();
            CurrentModal.Init();

            // Make sure the game knows were not in game, and the grid isn't interactable
            GameManager.Instance.IsInGame = false;
            // Both flags stay false until CloseTutoralModal sets them back to true.
            GridManager.Instance.IsInteractable = false;
        }
    }

    /// <summary>
    /// Plays the closing sound without touching the modal; CloseTutoralModal does not play it, so
    /// callers wanting the sound must call both.
    /// </summary>
    public void PlayCloseTutorialSound()
    {
        tutorialBoxOut.Play();
    }

    /// <summary>
    /// The parameter is not read; whatever modal is current gets closed.
    /// </summary>
    public void CloseTutoralModal(TutorialModal modal)
    {
        // Unity defers Destroy to the end of the frame, but CurrentModal is cleared right away, so
        // ShowTutorialModal can spawn the next modal in the same frame.
        if (CurrentModal != null)
        {
            Destroy(CurrentModal.gameObject);
            CurrentModal = null;
        }

        // Game tut remainder that we can set these to true because we're in game now.
        GameManager.Instance.IsInGame = true;
        // The flags are restored even when no modal was open, so calling this outside a tutorial
        // still marks the game as in play and the grid as interactable.
        GridManager.Instance.IsInteractable = true;
    }

    /// <summary>
    /// Only stores the height; the modal rect moves the next time ShowTutorialModal runs, not now.
    /// </summary>
    public void SetBannerHeight(float height)
    {
        currentBannerHeight = height;
    }

    private void UpdateRectForBanner()
    {
        // Keeps the right offset and sets the top offset to minus the height, lowering the top
        // edge. A 150 unit banner gives offsetMax (x, -150), so modals sit 150 units below the top
        // anchor. The default of zero leaves the top edge on its anchor.
        spawnParent.offsetMax = new Vector2(spawnParent.offsetMax.x, -currentBannerHeight);
    }
}
