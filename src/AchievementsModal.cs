using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using MivoNor.UI;
using MivoNor.Utils;

/// <summary>
/// Modal that lists every achievement in four sections: collectable, in progress, not started and
/// completed. It borrows the level select screen's coin counter while it is open.
/// </summary>
public class AchievementsModal : UIModal
{
	#region Fields

	[Header("References")]

	// Game object that will spawn all Achievement List items.
	[SerializeField] GameObject achievementListItemPrefab;
	// References the parent of all achievement elements.
	[SerializeField] GameObject achievementsContainer;
	// References the collectable section which includes all collectable achievements.
	[SerializeField] AchievementSection collectableSection;
	// References the in progress section which includes all achievemnts in progress.
	[SerializeField] AchievementSection inProgressSection;
	// References the not started section which include all achievements not started.
	[SerializeField] AchievementSection notStartedSection;
	// References the completed section which includes all collected achievements.
	[SerializeField] AchievementSection completedSection;
	// References the scroll rect of the achievement list.
	[SerializeField] UnityEngine.UI.ScrollRect scrollRect;

	// Stores a local version of all of the Achievements found in the AchievementManager.
	private List<AchievementListItem> achievements = new List<AchievementListItem>();
	// Stores a local version of all of the collectable Achievements found in the AchievementManager.
	private List<AchievementListItem> collectableAchievements = new List<AchievementListItem>();
	// Stores a local version of all of the completed Achievements found in the AchievementManager.
	private List<AchievementListItem> completedAchievements = new List<AchievementListItem>();
	// Stores a local version of all of the in progress Achievements found in the AchievementManager.
	private List<AchievementListItem> inProgressAchievements = new List<AchievementListItem>();
	// Stores a local version of all of the not started Achievements found in the AchievementManager.
	private List<AchievementListItem> notStartedAchievements = new List<AchievementListItem>();

	/// <summary>
	/// Count of achievements that are complete but not yet collected. It is rebuilt from zero on
	/// each UpdateAchievements call.
	/// </summary>
	private int collectCount = 0;

	#endregion

	#region Accessors

	// Getter that returns the achievements list.
	public List<AchievementListItem> AchievementListItems { get { return achievements; } }

	#endregion

	#region Messages

	/// <summary>
	/// This will move the coin container to the modal and orient it correctly.
	/// It will also update the Achievement Modal and set it to the top of the window.
	/// </summary>
	protected override void OnEnable()
	{
		// Base setup runs first, so the scroll reset and coin move below act on the opened modal.
		base.OnEnable();

		// Sets the scroll rect back to the top of the view.
		scrollRect.verticalNormalizedPosition = 1;

		// Moves the coin count label to the front of the modal.
		Transform coinTransform = UIManager.Instance.LevelSelectScreen.coinsContainer;
		// The coin counter is reparented here while the modal is open. CR_ReturnCoinsContainer
		// puts it back after closing.
		coinTransform.SetParent(transform);
		// Index 1 puts the counter just above the first child, so it draws over the background but
		// under later children.
		coinTransform.SetSiblingIndex(1);

		// Refresh on every open, so progress made since the last view shows up.
		UpdateAchievements();
	}

	#endregion

	/// <summary>
	/// The badge is updated right away, but the coin counter only returns after the close
	/// animation.
	/// </summary>
	public override void CloseSelf()
	{
		base.CloseSelf();

		// Update Badge on LevelSelectScreen after closing modal.
		UIManager.Instance.LevelSelectScreen.UpdateAchievementsBadge();

		// Returning the counter immediately would pull it off the modal while the modal is still
		// animating out.
		StartCoroutine(CR_ReturnCoinsContainer());
	}

	/// <summary>
	/// The 0.25 second wait is meant to match the close animation length. Change both together.
	/// </summary>
	private System.Collections.IEnumerator CR_ReturnCoinsContainer()
	{
		// Wait for closing animation to finish...
		yield return new WaitForSeconds(0.25f);

		// Return coin container into LevelSelectScreen after the closing animation completes.
		UIManager.Instance.LevelSelectScreen.coinsContainer.SetParent(UIManager.Instance.LevelSelectScreen.transform);
	}

	/// <summary>
	/// This will reset the achievment count and then updates all of the achievements.
	/// Once everything is updated, it sorts them into their proper sections.
	/// </summary>
	/// <returns>Returns the number of collectable achievements.</returns>
	public int UpdateAchievements()
	{
		// Reset the collect count back to 0.
		collectCount = 0;

		// Update achievements based on local dictionary information.
		LoadDictionaryAchievements();

		// Initialize our list of achievement list items for the UI.
		if (achievements.Count == 0) InitAchievements();

		// Load / update all of the achievement list items on the local side.
		for (int i = 0; i < achievements.Count; i++)
		{
			// Each item reloads its state before it is counted, so the counts and sorting below
			// use current values.
			achievements[i].LoadAchievement();
			// Update how many collectable achievements there are.
			if (achievements[i].Achievement.IsComplete && !achievements[i].Achievement.Collected) { collectCount++; }
		}

		// Put them into their proper sections.
		SortAchievements();

		// For example, three achievements that are complete and one of them collected returns 2.
		return collectCount;
	}

	/// <summary>
	/// This will clear the achievement sections.
	/// Then it will create a new list of AchievementListItem components using the AchievementManager's Achievements.
	/// Finally it will sort the achievements into their proper sections.
	/// </summary>
	public void InitAchievements()
	{
		// The sections are reset before new items are parented into them.
		collectableSection.Init();
		inProgressSection.Init();
		notStartedSection.Init();
		completedSection.Init();

		// A fresh list replaces the old one. Items come from the pool, so they are reused instead
		// of created.
		achievements = new List<AchievementListItem>();

		// One list item per AchievementManager achievement, in the manager's order. Sorting
		// happens later.
		for (int i = 0; i < SaveableSingleton<AchievementManager>.Instance.Achievements.Count; i++)
		{
			AchievementListItem item = PoolingManager.Instance.GetNextInactive(achievementListItemPrefab).GetComponent<AchievementListItem>();

			// Every item starts under the collectable section. SetAchievements moves it to its
			// real section afterwards.
			item.gameObject.transform.SetParent(collectableSection.AchievementContainer);
			// The scale is reset because a reparented pooled object can carry a scale from its
			// previous parent.
			item.gameObject.transform.localScale = Vector3.one;

			// Binds the UI item to its achievement data. LoadAchievement and sorting rely on this
			// reference.
			item.Init(SaveableSingleton<AchievementManager>.Instance.Achievements[i]);

			achievements.Add(item);
		}

		// UpdateAchievements sorts again after InitAchievements returns, so a first call sorts
		// twice.
		SortAchievements();
	}

	/// <summary>
	/// Sorts all of the achievements into 4 categories.
	/// Collectable, In Progress, Not Started, Completed.
	/// They are first sorted into their category and then further sorted.
	/// </summary>
	public void SortAchievements()
	{
		// The category lists are rebuilt from scratch, so an item never stays in a stale category.
		collectableAchievements.Clear();
		completedAchievements.Clear();
		inProgressAchievements.Clear();
		notStartedAchievements.Clear();

		for (int i = 0; i < achievements.Count; i++)
		{
			// Complete achievements are split by whether they are collected. Incomplete ones are
			// split by whether they have any progress.
			if (achievements[i].Achievement.IsComplete)
			{
				if (achievements[i].Achievement.Collected)
					completedAchievements.Add(achievements[i]);
				else
					collectableAchievements.Add(achievements[i]);
			}
			else
			{
				// Zero progress counts as not started. Any positive progress counts as in
				// progress.
				if (achievements[i].Achievement.Progress > 0)
					inProgressAchievements.Add(achievements[i]);
				else
					notStartedAchievements.Add(achievements[i]);
			}
		}

		// Sort the achievements using linq sorting.  This will order the achievements from lowest to highest based on whatever the function returns in order to sort.
		if (collectableAchievements.Count > 0)
		{
			// Collectable, not started and completed sections are sorted alphabetically by name.
			collectableAchievements = collectableAchievements.OrderBy(x => x.Achievement.Data.AchievementName).ToList();
			// While the collect modal is open, that modal shows the collectables instead of this
			// screen's section.
			if (SaveableSingleton<AchievementManager>.Instance.IsCollectModalOpen)
			{
				UIManager.Instance.CollectAchievementsModal.DisplayAchievements(collectableAchievements);
			}
			else
			{
				// The section is shown before its items are set, so they are placed under an
				// active object.
				collectableSection.gameObject.SetActive(true);
				collectableSection.SetAchievements(collectableAchievements);
			}
		}
		else
		{
			collectableSection.gameObject.SetActive(false);
		}

		// Each of the remaining sections is hidden when it has no items, so empty headers never
		// show.
		if (inProgressAchievements.Count > 0)
		{
			inProgressSection.gameObject.SetActive(true);
			// List is ordered by less progress to most progress.
			inProgressAchievements = inProgressAchievements.OrderBy(x => x.Achievement.Progress / x.Achievement.Goal).ToList();
			// Reverses the order so the achievement with the most progress is first.
			inProgressAchievements.Reverse();
			// Ordered by Progress / Goal, highest first. For example, 8/10 comes before 3/10.
			inProgressSection.SetAchievements(inProgressAchievements);
		}
		else
		{
			inProgressSection.gameObject.SetActive(false);
		}

		if (notStartedAchievements.Count > 0)
		{
			notStartedSection.gameObject.SetActive(true);
			// Same name ordering as the collectable section.
			notStartedAchievements = notStartedAchievements.OrderBy(x => x.Achievement.Data.AchievementName).ToList();
			notStartedSection.SetAchievements(notStartedAchievements);
		}
		else
		{
			notStartedSection.gameObject.SetActive(false);
		}

		if (completedAchievements.Count > 0)
		{
			completedSection.gameObject.SetActive(true);
			// Same name ordering as the collectable section.
			completedAchievements = completedAchievements.OrderBy(x => x.Achievement.Data.AchievementName).ToList();
			completedSection.SetAchievements(completedAchievements);
		}
		else
		{
			completedSection.gameObject.SetActive(false);
		}

		// The classes above that set ui elements do not automatically update the layout so we have to manually do it.
		if (gameObject.activeSelf) StartCoroutine(CR_UpdateSize());
	}

	/// <summary>
	/// This will create a visual shift so that the <see cref="ContentSizeFitter"/> will update the scroll rect.
	/// After adjusting, the layout group is recalculated so that its items are in their correct position.
	/// </summary>
	/// <returns></returns>
	public System.Collections.IEnumerator CR_UpdateSize()
	{
		// Adjusting the achievementContainer initiates a resize of the container.
		achievementsContainer.SetActive(false);
		// Turning the container off and on again forces the ContentSizeFitter to recompute its
		// size.
		achievementsContainer.SetActive(true);

		// Waiting one frame lets the size change apply before the layout is rebuilt.
		yield return new WaitForEndOfFrame();

		// Recalculates the linear layout group so all of the achievement elements are in the correct position.
		UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)achievementsContainer.transform);

		// A second wait lets the rebuilt layout render before the final toggle.
		yield return new WaitForEndOfFrame();

		// This final visual adjust fixes any visual bugs that were incurred during the rebuilding of the layout group.
		achievementsContainer.SetActive(false);
		achievementsContainer.SetActive(true);
	}

	/// <summary>
	/// This checks the achivements that are power based and updates them based upon information contained in the DictionaryManger.
	/// </summary>
	private void LoadDictionaryAchievements()
	{
		// This runs before InitAchievements, so when the item list is empty (the first call) no
		// progress is updated here.
		for (int i = 0; i < achievements.Count; i++)
		{
			// Progress for "UW" and "WC" comes from the dictionary's word counts rather than from
			// tracked events.
			if (achievements[i].Achievement.Data.ID == "UW")
			{
				SaveableSingleton<AchievementManager>.Instance.UpdateAchievementProgressByID("UW", MonoSingleton<DictionaryManager>.Instance.GetUniqueWordsSpelled());
			}
			else if (achievements[i].Achievement.Data.ID == "WC")
			{
				SaveableSingleton<AchievementManager>.Instance.UpdateAchievementProgressByID("WC", MonoSingleton<DictionaryManager>.Instance.GetTotalWordsSpelled());
			}
		}
	}
}
