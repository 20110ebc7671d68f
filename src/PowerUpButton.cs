/*
 * Drives a power-up button's count label and its animator states. UpdateCount shows the count, or
 * "+" at zero, and sets the out-of-items animation. SetAnimActive switches the active animation on
 * or off, and when it goes off it restores the out-of-items state if the label reads "+". When an
 * animator is assigned, SetOutOfItems makes the button interactable again before it changes the
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using MivoNor.Utils;

public class PowerUpButton : MonoBehaviour
{
    // ---------- Fields ----------

    private bool isDisabled = false;

    // ---------- Serialized Fields ----------

    [Header("Elements")]
    [SerializeField] private Button button = null;
    [SerializeField] private Image icon = null;
    [SerializeField] private TextMeshProUGUI countText = null;
    [Header("References")]
    [SerializeField] private Animator animator = null;
    [Header("Settings")]
    [SerializeField] private Sprite activeIcon = null;
    [SerializeField] private Sprite disabledIcon = null;
    [SerializeField] private Color transparentBGColour = Color.clear;

    // ---------- Properties ----------

    public bool IsDisabled
    {
        get { return isDisabled; }
    }

    public Button Button
    {
        get { return button; }
    }

    public void UpdateCount(int count)
    {
        // Zero shows "+" instead of a number, and SetAnimActive later reads that label back as the
        // out-of-items flag.
        if (count == 0)
        {
            countText.text = "+";
            SetOutOfItems(true);
        }
        else
        {
            countText.text = count.ToString();
            SetOutOfItems(false);
        }
    }

    public void SetButtonType(string type)
    {
        // type names an animator bool parameter, which this sets to true and never clears.
        animator.SetBool(type, true);
    }

    public void SetInteractable(bool isActive)
    {
        button.interactable = isActive;
    }

    public void SetAnimActive(bool isActive)
    {
        // Nothing is set before a GameManager instance exists.
        if (SaveableSingleton<GameManager>.Instance == null) return;

        // A button that isn't interactable keeps its animation and isDisabled unchanged.
        if (!button.interactable) return;

        // isDisabled is true while the active animation is on.
        isDisabled = isActive;
        if (isActive)
        {
            animator.SetBool("BoolIsActive", true);
        }
        else
        {
            animator.SetBool("BoolIsActive", false);

            if (countText.text == "+")
            {
                SetOutOfItems(true);
            }
        }
    }

    public void SetOutOfItems(bool outOfItems)
    {
        if (animator == null) return;

        SetInteractable(true);

        // Animator parameters are set only on an active, enabled object, but the interactable
        // change above still happens when it is inactive.
        if (!isActiveAndEnabled) return;

        animator.SetTrigger("TrigNormal");
        if (outOfItems)
        {
            animator.SetBool("BoolOutOfItems", true);
        }
        else
        {
            animator.SetBool("BoolOutOfItems", false);
        }
    }
}
