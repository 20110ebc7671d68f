/*
 * Holds one character's display data, unlock threshold, power prefab and six costume anchor
 * transforms, exposing them through read-only properties. Lock state is not stored but worked out
 * on every read of IsLocked from the CharacterManager and LevelManager singletons. ApplyCostume
 * adds prefab copies under the matching anchors and never removes anything, so calling it twice
 * stacks pieces. ClearCostume is the only way to remove them, so call it before applying a
 * different costume.
 */
using MivoNor.Audio;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Serialization;

public class Character : MonoBehaviour {
	[Header("References")]
	[SerializeField] private RectTransform rectTransform;
	[SerializeField] private Animator animator;

	[Header("Settings")]
	[SerializeField] private int levelUnlocked;
	[SerializeField] private GameObject lockedGO;
	[SerializeField] private Vector2 offset;
	[SerializeField] private Sprite powerUpIcon;
	
	[Header("Character Traits")]
	[SerializeField] private string characterName;
	[ResizableTextArea]
	[SerializeField] private string powerDescription;
	[ResizableTextArea]
	[SerializeField] private string characterDescription;
	[SerializeField] private GameObject characterPowerPrefab;

	[Header("Costume Locations")]
    [SerializeField] private Transform hatBehindAnchor;
    [SerializeField] private Transform hatFrontAnchor;
    [SerializeField] private Transform eyewearAnchor;
    [SerializeField] private Transform neckwearAnchor;
    [SerializeField] private Transform moustacheAnchor;
    [SerializeField] private Transform helmetAnchor;

	//////////////////////////////

	public RectTransform RectTransform { get { return rectTransform; } }
	public Animator Animator { get { return animator; } }
	public Vector2 Offset { get { return offset; } }

	public Sprite PowerUpIcon { get { return powerUpIcon; } }
	public string CharacterName { get { return characterName; } }
	public string PowerDescription { get { return powerDescription; } }
	public string CharacterDescription { get { return characterDescription; } }

	public Transform HatBehind { get { return hatBehindAnchor; } }
	public Transform HatFront { get { return hatFrontAnchor; } }
	public Transform Eyewear { get { return eyewearAnchor; } }
	public Transform Neckwear { get { return neckwearAnchor; } }
	public Transform Moustache { get { return moustacheAnchor; } }
	public Transform Helmet { get { return helmetAnchor; } }

	public int LevelUnlocked { get { return levelUnlocked; } }
	/// <summary>
	/// With IsUsingCharacters set, the character stays locked while the highest unlocked level
	/// number is below levelUnlocked. For example, with levelUnlocked 5 it is locked at highest
	/// level 4 and unlocked at 5. Otherwise any levelUnlocked above zero locks it permanently, and
	/// zero or below unlocks it.
	/// </summary>
	public bool IsLocked {	// Scales with level unlock feature flag
		get { 
			// If using levels
			if (CharacterManager.Instance.IsUsingCharacters) {
				return LevelManager.Instance.HighestUnlockedLevel.LevelNumber < levelUnlocked;
			}

			// If using prestiges
			return levelUnlocked > 0;
		}
	}
	
	public GameObject CharacterPowerPrefab { get { return characterPowerPrefab; } }

	// Apply a character costume
	public void ApplyCostume(
		GameObject hatBehind, 
		GameObject hatFront, 
		GameObject eyewear, 
		GameObject neckwear, 
		GameObject moustache, 
		GameObject helmet,
		bool forceCostume = false) {
	
		// forceCostume skips the lock check. A null prefab skips its anchor and leaves whatever is
		// already attached there.
		if (!IsLocked || forceCostume) {
			// HatBehind
			if (hatBehind != null) {
				// Passing false for worldPositionStays keeps the prefab's own local position,
				// rotation and scale relative to the anchor.
				Instantiate(hatBehind, hatBehindAnchor, false);
			}

			// HatFront
			if (hatFront != null) {
				Instantiate(hatFront, hatFrontAnchor, false);
			}

			// Eyewear
			if (eyewear != null) {
				Instantiate(eyewear, eyewearAnchor, false);
			}

			// Neckwear
			if (neckwear != null) {
				Instantiate(neckwear, neckwearAnchor, false);
			}

			// Moustache
			if (moustache != null) {
				Instantiate(moustache, moustacheAnchor, false);
			}

			// Helmet
			if (helmet != null) {
				Instantiate(helmet, helmetAnchor, false);
			}
		}
	}

	// Remove costume
	public void ClearCostume() {
		// HatBehind
		foreach (Transform child in hatBehindAnchor) {
            // Unity's Destroy is deferred to the end of the frame, so this loop can safely walk
            // the anchor's children. Those children still count under the anchor until then.
            Destroy(child.gameObject);
        }

		// HatFront
		foreach (Transform child in hatFrontAnchor) {
            Destroy(child.gameObject);
        }

		// Eyewear
		foreach (Transform child in eyewearAnchor) {
            Destroy(child.gameObject);
        }

		// Neckwear
		foreach (Transform child in neckwearAnchor) {
            Destroy(child.gameObject);
        }

		// Moustache
		foreach (Transform child in moustacheAnchor) {
            Destroy(child.gameObject);
        }

		// Helmet
		foreach (Transform child in helmetAnchor) {
            Destroy(child.gameObject);
        }
	}

	// Retrieve the corresponding LockedCharacterButton
	public GameObject GetLockedGameObject() {
		return lockedGO;
	}
}
