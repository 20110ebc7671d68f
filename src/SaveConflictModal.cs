/*
 * Lets the player pick between cloud and local save data when the two differ. Init shows both
 * summaries and keeps the cloud data. UseCloudSave hands that data to SaveManager.ReplaceSaveData,
 * and UseLocalSave calls Save on the current data. Both then set the "LP" achievement to the
 * highest unlocked level number and close.
 */
using System.Collections.Generic;
using MivoNor.UI;
using MivoNor.Utils;
using TMPro;
using UnityEngine;



public class SaveConflictModal : UIModal
{    
    #region Variables - Private - References
    [Header("References")]
    [SerializeField] TextMeshProUGUI remoteDataInfo;
    [SerializeField] TextMeshProUGUI localDataInfo;
    /// <summary>
    /// The cloud data stored by Init and used only if the player chooses the cloud save.
    /// </summary>
    Dictionary<string, Dictionary<string, string>> saveData;
    #endregion

    #region Functions - Public
    public void Init(string cloudDataString, string localDataString, Dictionary<string, Dictionary<string, string>> saveData)
    {
        remoteDataInfo.text = cloudDataString;
        localDataInfo.text = localDataString;

        this.saveData = saveData;
        OpenSelf(true);
    }

    public void UseCloudSave()
    {
        MonoSingleton<SaveManager>.Instance.ReplaceSaveData(saveData);
        // This runs after the replacement, so the level number comes from LevelManager once the
        // cloud data is in place.
        AchievementManager.Instance.UpdateAchievementProgressByID("LP", LevelManager.Instance.HighestUnlockedLevel.LevelNumber);
        CloseSelf();
    }

    public void UseLocalSave()
    {
        MonoSingleton<SaveManager>.Instance.Save();
        AchievementManager.Instance.UpdateAchievementProgressByID("LP", LevelManager.Instance.HighestUnlockedLevel.LevelNumber);
        CloseSelf();
    }
    #endregion
}
