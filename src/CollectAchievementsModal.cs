using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;

/// <summary>
/// Lets the player collect finished achievements one at a time, and closes itself when all are
/// collected.
/// </summary>
public class CollectAchievementsModal : UIModal
{
	#region Fields

	[Header("References")]
	// References the achievements container so the display size can be tweaked based on the number of achievements.
	[SerializeField] AchievementSection achievementsSection;
	// References the scroll rect to toggle being enabled if there is not a minimum number of achievements.
	[SerializeField] ScrollRect scrollRect;
	/// <summary>
	/// Cached from scrollRect the first time Load runs. UpdateScrollView relies on it being set.
	/// </summary>
	private RectTransform scrollRectTransform;

	[Header("Sounds")]
	// Sound that plays when opening modal.
	[SerializeField] SoundHelper openSound;

	// Local list of achievements to collect.
	private List<AchievementListItem> achievements;
	// Counter for how many achievements have been collected.
	private int numCollected;

	[Header("Settings")]
	// If this number of achievements are met, then the scroll rect should be enabled.
	[SerializeField] int minScrollableAchievements = 3;
    
	#endregion

	#region Messages

	/// <summary>
	/// When this modal is disabled it should return the coinsContainer back to the level select screen.
	/// </summary>
	protected void OnDisable()
	{
		// The coin counter goes back to the level select screen however the modal was closed.
		UIManager.Instance.LevelSelectScreen.coinsContainer.SetParent(UIManager.Instance.LevelSelectScreen.transform);
		// So do the flag and the handler: a modal replaced by another (the Facebook prompt) would
		// else keep them, and the next Load would add a second handler over items it destroys.
		SaveableSingleton<AchievementManager>.Instance.IsCollectModalOpen = false;
		AchievementListItem.OnAchievementCollected -= OnAchievementCollected;
	}

	#endregion

	#region Methods

	/// <summary>
	/// This opens the modal and loads any achievements and values necessary.
	/// </summary>
	public void Load()
	{
		// Cached here rather than in Awake, so it is ready before DisplayAchievements calls
		// UpdateScrollView.
		if (scrollRectTransform == null) scrollRectTransform = scrollRect.GetComponent<RectTransform>();
		// This flag must be set before UpdateAchievements, so SortAchievements sends the
		// collectables to this modal.
		SaveableSingleton<AchievementManager>.Instance.IsCollectModalOpen = true;
		numCollected = 0;

		// Resets the scroll rect back to the original setup.
		scrollRect.verticalNormalizedPosition = 1;
		// The section is reset before DisplayAchievements fills it.
		achievementsSection.Init();
		// This call reaches DisplayAchievements through SortAchievements, but only when there are
		// collectables.
		UIManager.Instance.AchievementsModal.UpdateAchievements();
		OpenSelf();

		// Moves the coin count label to the front of the modal.
		Transform coinTransform = UIManager.Instance.LevelSelectScreen.coinsContainer;
		// The counter goes to this modal's parent rather than to the modal itself, which is the
		// opposite of AchievementsModal.
		coinTransform.SetParent(transform.parent);

		// Create a delegate function with the OnCollected event in the achievment list items.
		AchievementListItem.OnAchievementCollected += OnAchievementCollected;

		if (openSound != null) openSound.Play();
	}

	/// <summary>
	/// This displays all of the achievements that are to be collected.
	/// It also updates the size of the scroll rect by calling <see cref="UpdateScrollView(int)"/>.
	/// </summary>
	/// <param name="collectableAchievements">List of achievements to be displayed.</param>
	public void DisplayAchievements(List<AchievementListItem> collectableAchievements)
	{
		// This list is the same list object that AchievementsModal built. The two modals share it.
		achievements = collectableAchievements;
		achievementsSection.SetAchievements(achievements);
		UpdateScrollView(achievements.Count);
	}

	/// <summary>
	/// This is called when an achievement is collected.  This from data in <see cref="AchievementListItem"/>.  See <see cref="AchievementListItem.AchievementCollectedDelegate"/>.
	/// It will then deactivate the achievement that was collected and check to see if all of the achievements have been collected.
	/// If complete it automatically closes the modal and if not it updates the scroll view.
	/// </summary>
	/// <param name="achievement">The specific achievement that was collected.</param>
	/// <param name="listItem">The specific listItem that was collected.</param>
	private void OnAchievementCollected(Achievement achievement, AchievementListItem listItem)
	{
		// The collected item is hidden rather than removed, so achievements.Count stays at the
		// original number.
		listItem.gameObject.SetActive(false);

		numCollected++;

		// For example, with 3 collectables the modal closes on the third collect and shrinks after
		// each earlier one.
		if(numCollected == achievements.Count)
		{
			CloseAndUpdateBadge();
		}
		else
		{
			UpdateScrollView(achievements.Count - numCollected);
		}
	}

	/// <summary>
	/// This closes the modal and does the final updates to the achievements modal and level select achievements badge.
	/// It also removes the delegate for the achievement collected in the scenario it opens again.
	/// </summary>
	private void CloseAndUpdateBadge()
	{
		CloseSelf();
		// Clearing this flag makes later sorts go back to the achievements modal's own section.
		SaveableSingleton<AchievementManager>.Instance.IsCollectModalOpen = false;

		// Removes the current state of the achievements badge and will rebuild it if there are collectable achievements.
		UIManager.Instance.LevelSelectScreen.UpdateAchievementsBadge();

		// Removes the delegate function that is called when an achievement gets collected.
		AchievementListItem.OnAchievementCollected -= OnAchievementCollected;
	}

	/// <summary>
	/// This checks to see if the min amount of collectable achievements is met.
	/// Based on the custom implementation of the scroll rect, the size of the window can be nicely tweaked to the number of results.
	/// </summary>
	/// <param name="achievementCount">Number of collectable achvievments found.</param>
	private void UpdateScrollView(int achievementCount)
	{
		// With fewer than minScrollableAchievements items, scrolling is off because everything
		// fits.
		scrollRect.enabled = (achievementCount >= minScrollableAchievements);

		// Height is 20 + 110 per item, clamped to 130 to 240. One item gives 130, two give 240,
		// and three or more stay at 240.
		float height = Mathf.Clamp(20 + (achievementCount * 110), 130, 240);
		scrollRectTransform.sizeDelta = new Vector2(scrollRectTransform.sizeDelta.x, height);
	}

	#endregion
}
