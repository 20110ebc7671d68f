/*
 * Shows one character at a time under owlPosition next to a grid of costume entries, and lets the
 * player page through characters and pick a costume. Awake builds the grid once, and OnEnable
 * resets the view to the saved character, refreshes each entry's state, collapses the description
 * and subscribes to scroll and long-press events, which OnDisable removes again. Each
 * ChangeCharacter overload replaces the shown instance and sets currentCharacter, which
 * SetSelectedListItem later dresses and animates. Whether the costume grid accepts input depends
 * on two things: the viewed character's lock state and whether the description is expanded.
 */
using System.Collections.Generic;

using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class WardrobeModal : UIModal
{
    [Header("References")]
    [SerializeField] private Button forwardArrow;
    [SerializeField] private Button backwardArrow;
    [SerializeField] private Button expandButton;
    [Space]
    [SerializeField] private Transform owlPosition;
    [SerializeField] private TextMeshProUGUI characterNameLabel;
    [SerializeField] private TextMeshProUGUI powerUpDescription;
    [SerializeField] private Animator expandedDescriptionAnimator;
    [SerializeField] private TextMeshProUGUI characterDescriptionLabel;
    [Space]
    [SerializeField] private ScrollRect costumeScroll;
    [SerializeField] private GridLayoutGroup gridLayout;
    [SerializeField] private CanvasGroup costumeCanvasGroup;
    [SerializeField] private RectTransform tooltipContainer;
    [SerializeField] private Transform arrow;
    [SerializeField] private List<Transform> arrowPositions;
    [SerializeField] private TextMeshProUGUI tooltipLabel;

    [Header("Prefabs")]
    [SerializeField] private GameObject listItemPrefab;

    [Header("Sounds")]
    [SerializeField] private SoundHelper changeCostumeSound;
    [SerializeField] private SoundHelper costumeLockedSound;
    [SerializeField] private SoundHelper changeCharacterSound;

    private Transform currentCharacterTransform;
    private Character currentCharacter;
    private CostumeListItem currentlySelected;

    [Header("Tooltip")]
    [SerializeField] private float tooltipOffset = 30;

    List<CostumeListItem> listItems = new List<CostumeListItem>();
    private bool isExpanded = true;

    public CostumeListItem CurrentlySelectedItem { get => currentlySelected; set => currentlySelected = value; }

    protected override void Awake()
    {
        // One entry per costume is taken from the pool here, once per component lifetime, so later
        // openings only refresh their states through LoadCostumeStates; i % 5 gives a five-wide
        // column, e.g. costume 7 lands in column 2.
        for (int i = 0; i < CharacterManager.Instance.Costumes.Count; i++)
        {
            CostumeListItem item = PoolingManager.Instance.GetNextInactive(listItemPrefab).GetComponent<CostumeListItem>();
            int column = i % 5;

            item.Init(column, CharacterManager.Instance.Costumes[i]);
            // SetParent keeps world-space size by default, so the local scale is reset to one
            // afterwards to undo any rescale from the grid's transform.
            item.transform.SetParent(gridLayout.transform);
            item.transform.localScale = Vector3.one;
            item.gameObject.SetActive(true);
            
            listItems.Add(item);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Every opening starts on the saved character, so characters paged to in a previous
        // opening are not kept.
        CharacterManager.Instance.CurrentViewedCharacter = CharacterManager.Instance.SavedCharacter;
        ChangeCharacter(CharacterManager.Instance.SavedCharacterGO);

        LoadCostumeStates();
        HideTooltip(Vector2.zero);

        // Setting true and then toggling leaves the description collapsed and recomputes the
        // grid's interactability in the same step.
        isExpanded = true;
        ToggleDescription();
        costumeScroll.verticalNormalizedPosition = 1;
        // HideTooltip takes a Vector2 only so it matches this scroll event, which means any scroll
        // movement closes the tooltip.
        costumeScroll.onValueChanged.AddListener(HideTooltip);
        TouchKitManager.OnLongPress += OnPress;
    }

    private void OnDisable()
    {
        TouchKitManager.OnLongPress -= OnPress;
        costumeScroll.onValueChanged.RemoveListener(HideTooltip);
        // Character data is sent on every disable, whatever changed.
        PlayfabManager.Instance.SetUserCharacterData();
    }

    public override void CloseSelf()
    {
        base.CloseSelf();
        UIManager.Instance.LevelSelectScreen.UpdateCharacter();
    }

    public void ChangeCharacter(GameObject character)
    {
        // Clears the previous instance; Destroy takes effect at the end of the frame, so the old
        // child still exists for the rest of this one.
        foreach (Transform child in owlPosition)
        {
            Destroy(child.gameObject);
        }
        currentCharacterTransform = Instantiate(character, owlPosition).transform;
        currentCharacter = currentCharacterTransform.GetComponent<Character>();
        UpdateCharacterUI(currentCharacterTransform);
        UpdateArrows();
    }

    /// <summary>
    /// Unlike the other overload, this one takes the character from CharacterManager's
    /// next-or-previous lookup and plays the change sound, so the initial load in OnEnable stays
    /// silent.
    /// </summary>
    public void ChangeCharacter(bool forward)
    {
        foreach(Transform child in owlPosition)
        {
            Destroy(child.gameObject);
        }

        currentCharacterTransform = Instantiate(CharacterManager.Instance.GetNextChracter(forward, true), owlPosition).transform;
        currentCharacter = currentCharacterTransform.GetComponent<Character>();
        UpdateCharacterUI(currentCharacterTransform);
        changeCharacterSound.Play();
        UpdateArrows();
    }

    public void ToggleDescription()
    {
        isExpanded = !isExpanded;
        expandedDescriptionAnimator.SetBool("IsOpen", isExpanded);
        // The grid is usable only while the description is collapsed and the viewed character is
        // unlocked.
        costumeCanvasGroup.interactable = !isExpanded && (!CharacterManager.Instance.CurrentViewedCharacter.IsLocked);
    }

    /// <summary>
    /// The previous selection is put back to Unlocked before the new one is marked, so only one
    /// entry shows Selected; the costume goes onto the instance currently under owlPosition and
    /// becomes CharacterManager's current costume.
    /// </summary>
    public void SetSelectedListItem(CostumeListItem newlySelected, CostumeData costume)
    {
        if (currentlySelected != null)
        {
            currentlySelected.SetState(CostumeListItem.CostumeItemState.Unlocked);
        }

        currentlySelected = newlySelected;
        currentlySelected.SetState(CostumeListItem.CostumeItemState.Selected);
        costume.ApplyCostumeToCharacter(currentCharacterTransform.gameObject);
        currentCharacter.Animator.SetTrigger("TrigHappyJump");
        changeCostumeSound.Play();
        CharacterManager.Instance.CurrentCostume = costume;
    }

    public void ShowTooltip(int column, float yPosition, string unlockString)
    {
        // Passing false makes the arrow take the anchor's local placement, so it points at the
        // tapped entry's column.
        arrow.SetParent(arrowPositions[column], false);
        tooltipLabel.text = unlockString;

        // Only the height changes: for yPosition 400 and an offset of 30 the box sits at 430, its
        // x stays, and z becomes 0.
        tooltipContainer.position = new Vector3(tooltipContainer.position.x, yPosition + tooltipOffset);
        tooltipContainer.gameObject.SetActive(true);
        costumeLockedSound.Play();
    }

    public void HideTooltip(Vector2 vector)
    {
        tooltipContainer.gameObject.SetActive(false);
    }

    private void UpdateArrows()
    {
        // Each arrow is enabled only when the lookup finds a character in that direction.
        forwardArrow.interactable = (CharacterManager.Instance.GetNextChracter(true, false) != null);
        backwardArrow.interactable = (CharacterManager.Instance.GetNextChracter(false, false) != null);
    }

    private void UpdateCharacterUI(Transform newCharacter)
    {
        var owlbert = CharacterManager.Instance.CurrentViewedCharacter;
        bool isLocked = owlbert.IsLocked;

        newCharacter.localScale = Vector3.one;
        expandButton.gameObject.SetActive(!isLocked);
        // A locked character shows "???" and the unlock hint instead of its name and power, while
        // its description text is still set.
        characterNameLabel.text = isLocked ? "???" : owlbert.CharacterName;
        powerUpDescription.text = isLocked ? CharacterManager.Instance.GetUnlockDescription() : owlbert.PowerDescription;
        characterDescriptionLabel.text = owlbert.CharacterDescription;

        if (!isLocked)
        {
            // Only unlocked characters are dressed in the current costume.
            CharacterManager.Instance.CurrentCostume.ApplyCostumeToCharacter(newCharacter.gameObject);
        }

        // As in ToggleDescription, the grid stays shut while the description is expanded.
        costumeCanvasGroup.interactable = !isLocked && !isExpanded;
    }

    private void LoadCostumeStates()
    {
        for (int i = 0; i < listItems.Count; i++)
        {
            listItems[i].Init();
        }
    }

    private void OnPress(Vector2 tapLocation)
    {
        // The z value is the camera's distance to the world plane z = 0, so the tap is mapped onto
        // that plane before the 2D overlap test.
        var worldTap = Camera.main.ScreenToWorldPoint(new Vector3(tapLocation.x, tapLocation.y, -Camera.main.transform.position.z));
        Collider2D other = Physics2D.OverlapPoint(worldTap);
        // A long press on a costume entry leaves the tooltip alone, and a press anywhere else
        // hides it.
        if (other != null)
        {
            CostumeListItem item = other.GetComponent<CostumeListItem>();
            if (item == null)
            {
                HideTooltip(Vector2.zero);
            }
        }
        else
        {
            HideTooltip(Vector2.zero);
        }
    }
}
