using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MivoNor.LexicalSage;
using MivoNor.Utils;
using Newtonsoft.Json;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This handles the selection of players in the CharacterScreen, the game, and in the character store.
/// </summary>
public class CharacterManager : SaveableSingleton<CharacterManager>
{
    [Header("Character Settings")]
    [SerializeField, Tooltip("Set this bool to true if all the Owls are available in the game.")]
    private bool isUsingCharacters = false;

    [Header("Characters")]
    [SerializeField]
    private GameObject defaultCharacter;

    [SerializeField, ReorderableList]
    private List<GameObject> characterPrefabs;

    [SerializeField]
    private GameObject characterTutorialCharacter;

    [SerializeField]
    private GameObject activePowerTutorialCharacter;

    [SerializeField, ReorderableList]
    private List<CostumeData> costumes;
       
    [SerializeField] private string unlockRequirementsString = "Pass level {0} to unlock this character.";
    [SerializeField] private string comingSoonString = "COMING SOON";

    private GameObject savedCharacterGO;
    private Character savedCharacterData;

    private Character currentViewedCharacterData;
    private CostumeData currentCostume;

    // the list of GOs and data
    private List<Character> characters = new List<Character>();
    private List<CostumeData> unlockedCostumeItems = new List<CostumeData>();

    #region Accessors
    public bool IsUsingCharacters { get { return isUsingCharacters; } }
    public List<Character> Characters { get { return characters; } }
    public List<CostumeData> Costumes { get { return costumes; } }
    public GameObject SavedCharacterGO { get { return savedCharacterGO; } }
    public Character SavedCharacter { get { return savedCharacterData; } }

    public Character CurrentViewedCharacter
    {
        set
        {
            currentViewedCharacterData = value;
        }
        get
        {
            return currentViewedCharacterData;
        }
    }

    public CostumeData CurrentCostume
    {
        set
        {
            currentCostume = value;
        }
        get
        {
            return currentCostume;
        }
    }

    public List<CostumeData> UnlockedCostumeItems { get { return unlockedCostumeItems; } }
    public string UnlockRequirements { get { return unlockRequirementsString; } }

    /// <summary>
    /// Returns -1 when the saved GameObject is not in characterPrefabs, for example when it is
    /// defaultCharacter and that object is not in the list. Save writes that -1, and Load reads it
    /// back as an index, so the comparison in Load needs to handle negative values.
    /// </summary>
    public int SavedCharacterIndex { get { return characterPrefabs.IndexOf(savedCharacterGO); } }
    /// <summary>
    /// Returns -1 when currentCostume is null or not in the costumes list.
    /// </summary>
    public int SavedCostumeIndex { get { return costumes.IndexOf(currentCostume); } }

    #endregion

    protected override void Awake ()
    {
		base.Awake ();

        // characters is built in the same order as characterPrefabs, so an index into one is valid
        // for the other. Several methods depend on this by converting between the two lists with
        // IndexOf.
        for (int i = 0; i < characterPrefabs.Count; i++)
        {
            characters.Add(characterPrefabs[i].GetComponentInChildren<Character>());
        }

        // savedCharacterGO must already be set here, by an earlier Load or by the serialized
        // value, or GetComponent will throw on null.
        savedCharacterData = currentViewedCharacterData = savedCharacterGO.GetComponent<Character>();
    }

    /// <summary>
    /// Used for when browsing through characters in the CharacterScreen.
    /// </summary>
    /// <param name="forward">Is the character selection going forward</param>
    /// <param name="setAsCurrentCharacter"></param>
    /// <returns>The character to display in the CharacterScreen</returns>
    public GameObject GetNextChracter(bool forward, bool setAsCurrentCharacter = false)
    {
        // The index is -1 if the viewed character is not in the list. Going forward then returns
        // the first prefab, and going back returns null.
        int characterIndex = characters.IndexOf(currentViewedCharacterData);

        GameObject characterGO;

        if (forward)
        {
            // Browsing stops at either end and does not wrap. A null result means there is no
            // character in that direction.
            characterGO = characterIndex < (characterPrefabs.Count - 1) ? characterPrefabs[++characterIndex] : null;
        }
        else
        {
            characterGO = characterIndex > 0 ? characterPrefabs[--characterIndex] : null;
        }

        if (setAsCurrentCharacter && characterGO != null)
        {
            currentViewedCharacterData = characterGO.GetComponent<Character>();

            // A locked character becomes the viewed character but is not saved as the selection.
            // The caller gets the locked placeholder object instead of the prefab.
            if (currentViewedCharacterData.IsLocked)
            {
                return currentViewedCharacterData.GetLockedGameObject();
            }

            savedCharacterGO = characterGO;
            savedCharacterData = currentViewedCharacterData;
        }

        return characterGO;
    }
        
    /// <summary>
    /// Spawns a character for the game scene.
    /// </summary>
    public void InitCharacter()
    {
        // A tutorial level that has not been finished forces its fixed character over the player's
        // saved choice. On every other level the saved character is left alone.
        if (SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber == SaveableSingleton<TutorialManager>.Instance.ActivePowerLevelID
            && SaveableSingleton<TutorialManager>.Instance.ActivePowerStep != TutorialActivePower.Complete)
        {
            SetSpecificCharacter(characters[characterPrefabs.IndexOf(activePowerTutorialCharacter)]);
        }
        else if (SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber == SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelID
                 && SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep != TutorialCharacterPowers.Complete)
        {
            SetSpecificCharacter(characters[characterPrefabs.IndexOf(characterTutorialCharacter)]);
        }
    }

    /// <summary>
    /// Finds a specific character for the character store and display.
    /// </summary>
    /// <param name="characterIndex">The index of the character you want to find</param>
    public GameObject FindSpecificCharacterGO(int characterIndex)
    {
        // A negative index, the -1 saved for a default character outside the list, gives the
        // default character; an index past the end gives null.
        return characterIndex < 0 ? defaultCharacter : characterIndex < characters.Count ? characters[characterIndex].gameObject : null;
    }
    
    public GameObject FindSpecificCharacterGO(Character character)
    {
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i] == character)
            {
                return characters[i].gameObject;
            }
        }

        return null;
    }
    
    public void SetSpecificCharacter(Character character)
    {
        int characterIndex = characters.IndexOf(character);
        // IndexOf returns -1 for a character not in the list, and using that as an index throws
        // before the null check below is reached.
        GameObject characterGO = characterPrefabs[characterIndex];

        if (characterGO != null)
        {
            currentViewedCharacterData = characterGO.GetComponent<Character>();
            savedCharacterGO = characterGO;
            savedCharacterData = currentViewedCharacterData;
        }
    }

    public string GetUnlockDescription()
    {
        // LevelUnlocked appears to be the level that opens once the character is unlocked, so the
        // text names the level before it. For example, LevelUnlocked 5 gives "Pass level 4".
        return isUsingCharacters ? string.Format(unlockRequirementsString, currentViewedCharacterData.LevelUnlocked-1) : comingSoonString;
    }

    #region Costumes

    /// <summary>
    /// Check if a costume is ready to be unlocked. Used after completing level.
    /// </summary>
    /// <returns>The costume holder</returns>
    public CostumeData CheckForNewUnlockedCostume()
    {

        for (int i = 0; i < costumes.Count; ++i)
        {
            // The highest unlocked level minus one is the level that was just completed. For
            // example, if level 8 is now unlocked, a costume with LevelUnlocked 7 is returned.
            if (costumes[i].CostumeUnlockType == CostumeData.UnlockType.CompleteLevel &&
                costumes[i].LevelUnlocked == SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.LevelNumber - 1)
            {
                return costumes[i];
            }
            List<Level> levels = SaveableSingleton<LevelManager>.Instance.Levels;

            // Finishing the last level unlocks no further level, so the level-number test above
            // can never match the final level. This branch checks the last level's completed or
            // skipped flag directly. Only the first matching costume is returned.
            if (costumes[i].CostumeUnlockType == CostumeData.UnlockType.CompleteLevel && costumes[i].LevelUnlocked == levels.Count)
            {
                if (levels[levels.Count - 1].IsComplete || levels[levels.Count - 1].IsSkipped)
                {
                    return costumes[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Unlocks a costume.
    /// </summary>
    /// <param name="costume">The costume holder</param>
    /// <param name="openModalImmediate">Open its unlocked modal immediately</param>
    public void UnlockCostume(CostumeData costume, bool openModalImmediate = false)
    {
        // Costumes that are not in the configured list are ignored, and adding the same costume
        // twice does nothing, so the modal opens only on the first unlock.
        if (costumes.Contains(costume) && !unlockedCostumeItems.Contains(costume))
        {
            unlockedCostumeItems.Add(costume);

            if (openModalImmediate)
            {
                MonoSingleton<UIManager>.Instance.CostumeUnlockedModal.Load(costume);
            }
        }
    }
    
    /// <summary>
    /// Check which costumes should be unlocked. Is called at the end of Load.
    /// </summary>
    private IEnumerator CR_CheckUnlockedCostumes()
    {
        // wait until the Level Manager is loaded and then we check if any of the costumes are unlocked.

        yield return new WaitUntil(() => SaveableSingleton<LevelManager>.Instance != null);

        for (int i = 0; i < costumes.Count; i++)
        {
            if (!unlockedCostumeItems.Contains(costumes[i]))
            {
                if (costumes[i].CostumeUnlockType == CostumeData.UnlockType.CompleteLevel)
                {
                    // A LevelUnlocked of 0 means the costume is available from the start.
                    if (costumes[i].LevelUnlocked == 0)
                    {
                        unlockedCostumeItems.Add(costumes[i]);
                    }
                    else
                    {
                        // If no level has this number, the costume stays locked.
                        Level level = SaveableSingleton<LevelManager>.Instance.Levels.Find(l => l.LevelNumber == costumes[i].LevelUnlocked);

                        if (level != null)
                        {
                            if (level.IsComplete || level.IsSkipped)
                            {
                                unlockedCostumeItems.Add(costumes[i]);
                            }
                        }
                    }
                }
                else if (costumes[i].CostumeUnlockType == CostumeData.UnlockType.EarnAchievement)
                {
                    AchievementData ach = SaveableSingleton<AchievementManager>.Instance.AchievementData.Find(a => a.ID == costumes[i].LinkedAchievement.ID);

                    if (ach != null && ach.CheckIfComplete(costumes[i].LinkedAchievement))
                    {
                        unlockedCostumeItems.Add(costumes[i]);
                    }
                }
                else if (costumes[i].CostumeUnlockType == CostumeData.UnlockType.PurchasedInStore)
                {

                }
            }
        }

        // lastly we make sure that the costume being worn is an unlocked costume. Otherwise we just select the first unlocked one.

        if (currentCostume == null || !unlockedCostumeItems.Contains(currentCostume))
        {
            // This throws if nothing is unlocked. At least one costume needs to unlock by default,
            // for example one with LevelUnlocked 0.
            currentCostume = unlockedCostumeItems[0];
        }
    }

    #endregion

    /// <summary>
    /// Loads the character data. Loads unlocked costumes and used character.
    /// </summary>
    /// <param name="data">The data to be loaded</param>
    public override void Load(Dictionary<string, string> data)
    {
        // A null data value means there is no save yet. The default character and the first
        // costume are used, and unlocks are worked out again from scratch.
        if (data == null)
        {
            savedCharacterGO = defaultCharacter;
            savedCharacterData = currentViewedCharacterData = savedCharacterGO.GetComponent<Character>();

            currentCostume = costumes[0];
            unlockedCostumeItems = new List<CostumeData>();
            
            StartCoroutine(CR_CheckUnlockedCostumes());

            return;
        }

        // if we aren't using the characters then we just use the default character as the Saved Character.
        if (!isUsingCharacters)
        {
            savedCharacterGO = defaultCharacter;
            savedCharacterData = currentViewedCharacterData = savedCharacterGO.GetComponent<Character>();
        }
        else
        {
            // We load the saved character GameObject
            if (data.ContainsKey("SCh"))
            {
                int savedCharIndex = Convert.ToInt32(data["SCh"]);

                // Indexes past the end, and the -1 saved for a default character outside the list,
                // fall back to the default character.
                savedCharacterGO = savedCharIndex >= 0 && savedCharIndex < characterPrefabs.Count ? characterPrefabs[savedCharIndex] : defaultCharacter;
            }
            else
            {
                savedCharacterGO = defaultCharacter;
            }

            savedCharacterData = currentViewedCharacterData = savedCharacterGO.GetComponent<Character>();
        }

        // Load the costume index and unlocked ones and assign to current costume
        if (data.ContainsKey("CCo"))
        {
            int savedCostumeIndex = Convert.ToInt32(data["CCo"]);

            // Indexes past the end, and the -1 saved for a costume outside the list, fall back to the
            // first costume. CR_CheckUnlockedCostumes later replaces any costume that is not unlocked.
            currentCostume = savedCostumeIndex >= 0 && savedCostumeIndex < costumes.Count ? costumes[savedCostumeIndex] : costumes[0];
        }
        else
        {
            currentCostume = costumes[0];
        }

        if (data.ContainsKey("UCo"))
        {
            // Unlocked costumes are stored by name, not by index, so reordering the costumes list
            // does not change them. Names that no longer match any costume are dropped without
            // error.
            List<string> unlockedCostumeNames = JsonConvert.DeserializeObject<List<string>>(data["UCo"]);

            unlockedCostumeItems = new List<CostumeData>();

            for (int i = 0; i < unlockedCostumeNames.Count; i++)
            {
                CostumeData costume = costumes.Find(c => c.CostumeName == unlockedCostumeNames[i]);

                if (costume != null)
                {
                    unlockedCostumeItems.Add(costume);
                }
            }
        }

        // This runs even when the save has no "UCo" key. Unlocks that come from level or
        // achievement state are worked out again on every load, on top of what was saved.
        StartCoroutine(CR_CheckUnlockedCostumes());
    }

    /// <summary>
    /// Saves the character data to disk.
    /// </summary>
    /// <returns>A dictionary that represents the data</returns>
    public override Dictionary<string, string> Save()
    {
        // The keys here must match the ones Load reads: "SCh" is the character index, "CCo" is the
        // costume index, and "UCo" is a JSON list of costume names.
        Dictionary<string, string> returnVal = new Dictionary<string, string>
        {
            {"SCh", SavedCharacterIndex.ToString()},
            {"CCo", SavedCostumeIndex.ToString()},
            {"UCo", JsonConvert.SerializeObject(unlockedCostumeItems.Select(o => o.CostumeName).ToList()) }
        };

        return returnVal;
    }
}
