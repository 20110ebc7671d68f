/*
 * Holds one costume as an editor asset: its display name and list sprite, the rule that unlocks
 * it, and up to six part prefabs that are handed to a Character to wear. The unlock type decides
 * which of the level number, linked achievement or store cost the inspector shows. It also decides
 * which one GetUnlockRequirements reads. The unlocked flag lives only at runtime and is set from
 * outside through IsUnlocked.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "Costume_", menuName = "Owls and Vowels/Costumes", order = 3)]
[System.Serializable]
public class CostumeData : ScriptableObject {

	public enum UnlockType { CompleteLevel, EarnAchievement, PurchasedInStore, ChristmasItem }


	/* ---------------------------------- */
	// Costume Details
	/* ---------------------------------- */

	// basic info
	[Header("Costume Details")]
	[SerializeField] string costumeName;
	[SerializeField] Sprite listItemSprite;

	// unlock conditions
	[SerializeField] UnlockType unlockType;
	/// <summary>
	/// The ShowIf attributes name the private methods at the end of this class as strings, so
	/// renaming those methods hides or breaks these fields in the inspector.
	/// </summary>
	[SerializeField] [ShowIf("ShowIfUnlockedByLevel")] int levelUnlocked;
	[SerializeField] [ShowIf("ShowIfUnlockedByAchievement")] AchievementData	linkedAchievement;

	public string CostumeName
	{
		get { return costumeName; }
	}

	public UnlockType CostumeUnlockType
	{
		get { return unlockType; }
	}

	public int StoreCost
	{
		get { return storeCost; }
	}

	public AchievementData LinkedAchievement
	{
		get { return linkedAchievement; }
	}

	public int LevelUnlocked
	{
		get { return levelUnlocked; }
	}

	/* ---------------------------------- */
	// Costume prefabs
	/* ---------------------------------- */

	[Header("Costume Parts")]
	[SerializeField] GameObject hatBehind;
	[SerializeField] GameObject hatFront;
	[SerializeField] GameObject eyewear;
	[SerializeField] GameObject neckwear;
	[SerializeField] GameObject moustache;
	[SerializeField] GameObject helmet;

	/// <summary>
	/// Both overloads first clear whatever the character wears, so parts from an earlier costume
	/// never stay on. This overload needs a Character component on the object and throws if it is
	/// missing.
	/// </summary>
	public void ApplyCostumeToCharacter(GameObject characterGO, bool forceCostume = false)
	{
		Character	character	= characterGO.GetComponent<Character>();

		character.ClearCostume();
		character.ApplyCostume(hatBehind, hatFront, eyewear, neckwear, moustache, helmet, forceCostume);
	}

	public void ApplyCostumeToCharacter(Character character, bool forceCostume = false)
	{
		character.ClearCostume();
		character.ApplyCostume(hatBehind, hatFront, eyewear, neckwear, moustache, helmet, forceCostume);
	}


	/* ---------------------------------- */
	// Costume State
	/* ---------------------------------- */

	// is costume active
	bool 	isUnlocked;
	[ShowIf("ShowIfPurchasedInStore")] [SerializeField] int storeCost = 100;

	/// <summary>
	/// The flag is private and has no SerializeField, so it is not stored in the asset and must be
	/// set from saved progress.
	/// </summary>
	public bool IsUnlocked
	{
		get { return isUnlocked; }
		set { isUnlocked = value; }
	}


	/* ---------------------------------- */
	// Helpers
	/* ---------------------------------- */
	public Sprite	GetListItemSprite()
	{
		return listItemSprite;
	}

	// Returns str with requirements to unlock
	public string GetUnlockRequirements()
	{
		// For example, a CompleteLevel costume with levelUnlocked 12 returns "Pass Level 12.". An
		// EarnAchievement costume with no linked achievement throws, and a value outside the four
		// cases returns null.
		switch (unlockType)
		{
			case UnlockType.CompleteLevel:
				return string.Format("Pass Level {0}.", levelUnlocked);
			case UnlockType.EarnAchievement:
				return linkedAchievement.Description;
			case UnlockType.PurchasedInStore:
				return "Purchase in store.";
			case UnlockType.ChristmasItem:
				return "Unlock during the festive season.";
		}

		return null;
	}

	public bool ShouldUnlock()
	{
		// Returns the inverse of the unlocked flag, so a costume that is already unlocked is never
		// unlocked twice.
		if ( isUnlocked )	return false;

		return true;
	}

	/* ---------------------------------- */
	// Editor
	/* ---------------------------------- */
	
	bool ShowIfUnlockedByLevel() {
		return unlockType == UnlockType.CompleteLevel;
	}

	bool ShowIfUnlockedByAchievement() {
		return unlockType == UnlockType.EarnAchievement;
	}

	bool ShowIfPurchasedInStore() {
		return unlockType == UnlockType.PurchasedInStore;
	}

	[Button()]
	public void BindToAchievement()
	{
		// Runs from an inspector button. It only acts when the costume is achievement-unlocked and
		// has an achievement set, and then passes this costume to that achievement.
		if ( unlockType == UnlockType.EarnAchievement && linkedAchievement != null )
		{
			linkedAchievement.SetLinkedCostume(this);
		}
	}

	public void SetLinkedAchievement( AchievementData link )
	{
		// Setting a link also switches the unlock type, so any level number or store cost already
		// set stops being used.
		unlockType 			= UnlockType.EarnAchievement;
		linkedAchievement	= link;
	}
}
