using TMPro;
using UnityEngine;
using UnityEngine.UI;

using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;

/// <summary>
/// Shows an unlocked costume as a present that can be opened and worn right away.
/// </summary>
public class CostumeUnlockedModal : UIModal
{
	#region Fields

	[Header("References")]
	// References our components to make the modal a cool "surprise".
	[SerializeField] Animator animator;

	// References our costume sprite to update the costume.
	[SerializeField] SpriteRenderer costumeSpriteRenderer;

	// References our name label to set the name.
	[SerializeField] TextMeshProUGUI costumeNameLabel;

	[Header("Sounds")]
	// Sound that plays when opening the modal.
	[SerializeField] SoundHelper openSound;

	// Sound effect for when the costume is worn.
	[SerializeField] SoundHelper wearNowSound;

	// Sound effect for when the gift is opened.
	[SerializeField] SoundHelper presentOpenedSound;

	// The local version of the unlocked costume.
	private CostumeData unlockedCostume;

	// Stores delegate from call that opens this modal that will be called once this one closes.
	private System.Action onCloseModal;

	#endregion

	#region Methods

	/// <summary>
	/// Loads up the modal with all of our necessary setup.
	/// Sets up the sprite, sound, and label components.
	/// Stores a local version of the newly observed costume.
	/// </summary>
	/// <param name="newCostume">Costume that has been saved in the SaveableSingleton...</param>
	/// <param name="onClose">Action to add on Closing</param>
	public void Load(CostumeData newCostume, System.Action onClose = null)
	{
		// Stored so WearItNow can equip the costume after the modal is open.
		unlockedCostume = newCostume;

		// The sprite and name are set before the modal opens, so it never shows the previous
		// costume.
		costumeSpriteRenderer.sprite = newCostume.GetListItemSprite();
		costumeNameLabel.text = newCostume.CostumeName;

		// This callback runs after every close, whether or not the costume is worn.
		onCloseModal = onClose;

		openSound.Play();
		// Opened with false, unlike the other modals, which use the default or true.
		OpenSelf(false);
	}

	/// <summary>
	/// Called on click.  Made a function so we can experiment with different ways to make the costume unlock more prestigious.
	/// </summary>
	public void UnwrapPresent()
	{
		// This trigger plays the gift opening. The costume is already set, so no data changes
		// here.
		animator.SetTrigger("TrigGiftOpen");

		presentOpenedSound.Play();
	}

	/// <summary>
	/// Called when OnClick event is called.
	/// Sets in motion the wearing of the costume and saves it.
	/// </summary>
	public void WearItNow()
	{
		// The costume is set before CloseSelf, so the level select screen and the saved data both
		// get the new costume.
		SaveableSingleton<CharacterManager>.Instance.CurrentCostume = unlockedCostume;

		wearNowSound.Play();

		CloseSelf();
	}

	/// <summary>
	/// Overridden CloseSelf to update MakeWord and Level Select screens with new costume.
	/// </summary>
	public override void CloseSelf()
	{
		// Update LevelSelectScreen with new costume.
		UIManager.Instance.LevelSelectScreen.UpdateCharacter();
		// Character data is sent on every close, even when the costume was not worn.
		MonoSingleton<PlayfabManager>.Instance.SetUserCharacterData();

		// The base close runs before the callback, so the next modal opens after this one starts
		// closing.
		base.CloseSelf();

		if (onCloseModal != null) { onCloseModal(); }
	}

	#endregion
}
