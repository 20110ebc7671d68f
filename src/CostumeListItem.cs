/*
 * Drives one tile in the wardrobe list. Init picks a state from the character manager's unlocked
 * costumes and current costume, and SetState rewires the button and visuals to match. Locked tiles
 * open a tooltip with the costume's unlock requirements. Unlocked tiles report themselves to the
 * wardrobe modal as the new selection. A selected tile disables its button and registers itself as
 * the modal's current item.
 */
using UnityEngine;
using UnityEngine.UI;
using MivoNor.Utils;

public class CostumeListItem : MonoBehaviour
{
    #region Enums
    public enum CostumeItemState
    {
        Locked,
        Unlocked,
        Selected
    }
    #endregion

    #region Inspector
    [SerializeField] private Button button;
    [SerializeField] private Image costumeImage;
    [SerializeField] private Image selectedImage;

    [SerializeField] private Color lockedTint;
    #endregion

    #region Members
    /// <summary>
    /// Costume shown by this tile; it is kept between Init calls so that a parameterless Init
    /// re-evaluates the same costume.
    /// </summary>
    private CostumeData costumeItem;
    /// <summary>
    /// Column index passed to the tooltip so it can be placed beside this tile.
    /// </summary>
    int column;
    #endregion

    #region Accessors
    #endregion

    #region Unity Functions
    #endregion

    #region Public Functions
    /// <summary>
    /// Both parameters are optional: a negative column or a null costume keeps the stored one, so
    /// Init() re-reads unlock and selection status after a change. The costume must have been set
    /// at least once before, since every path reads costumeItem.
    /// </summary>
    public void Init(int columnNo = -1, CostumeData costume = null)
    {
        if(costume != null)
        {
            costumeItem = costume;
        }

        if(columnNo >= 0)
        {
            column = columnNo;
        }

        // An unlocked costume equal to the current one becomes Selected, any other unlocked one
        // becomes Unlocked, and anything not in the list is Locked.
        if (SaveableSingleton<CharacterManager>.Instance.UnlockedCostumeItems.Contains(costumeItem))
        {
            if(costumeItem == SaveableSingleton<CharacterManager>.Instance.CurrentCostume)
            {
                SetState(CostumeItemState.Selected);
            }
            
            else
            {
                SetState(CostumeItemState.Unlocked);
            }
        }
        else
        {
            SetState(CostumeItemState.Locked);
        }
        costumeImage.sprite = costumeItem.GetListItemSprite();
    }

    private void Select()
    {
        // Hands both the tile and its costume to the modal, then hides any open tooltip.
        MonoSingleton<UIManager>.Instance.WardrobeModal.SetSelectedListItem(this, costumeItem);
        MonoSingleton<UIManager>.Instance.WardrobeModal.HideTooltip(Vector2.zero);
    }

    private void ShowTooltip()
    {
        // Places the tooltip using the stored column and this tile's world y position.
        MonoSingleton<UIManager>.Instance.WardrobeModal.ShowTooltip(column, transform.position.y, costumeItem.GetUnlockRequirements());
    }

    /// <summary>
    /// Sets the state of the item so that it can display the right UI elements and behaviour
    /// </summary>
    /// <param name="state">CostumeIteState to check against</param>
    public void SetState(CostumeItemState state)
    {
        // Clearing listeners first keeps repeated SetState calls from stacking handlers.
        // Interactable is reset here, and only the Selected case turns it off.
        button.onClick.RemoveAllListeners();
        button.interactable = true;
        switch (state)
        {
            case CostumeItemState.Locked:
                button.onClick.AddListener(ShowTooltip);
                selectedImage.gameObject.SetActive(false);
                
                // Locked tiles keep whatever sprite is already set and are only tinted.
                costumeImage.color = lockedTint;
                break;
            case CostumeItemState.Unlocked:
                button.onClick.AddListener(Select);
                selectedImage.gameObject.SetActive(false);
                
                costumeImage.color = Color.white;
                costumeImage.sprite = costumeItem.GetListItemSprite();

                break;
            case CostumeItemState.Selected:
                button.interactable = false;
                selectedImage.gameObject.SetActive(true);
                
                costumeImage.sprite = costumeItem.GetListItemSprite();
                costumeImage.color = Color.white;
                // Only this case updates the modal's current item, so the modal learns of the
                // selection when a tile enters Selected.
                MonoSingleton<UIManager>.Instance.WardrobeModal.CurrentlySelectedItem = this;
                break;
        }
    }

    #endregion

    #region Private Functions

    #endregion
}
