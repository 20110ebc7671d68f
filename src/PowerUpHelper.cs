/*
 * Connects the in-game power-up UI to the game's PowerUpManager. InitButtons positions the
 * power-up buttons and shows the character power slot only for the hammer and final-hint powers.
 * Hint, Shuffle and ShowSwapOptions pass taps on to PowerUpManager unless a modal is open or no
 * game is running. Before each swap request the confirm and cancel buttons are wired again, so
 * that they call ConfirmSwap and CancelSwap.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MivoNor.Utils;

public class PowerUpHelper : MonoBehaviour
{
    #region Serialized Fields

    [Header("References")]
    [SerializeField] private RectTransform powerUpContainer = null;
    [SerializeField] private Animator powerUpAnimator = null;
    [SerializeField] private PowerUpButton hintButton = null;
    [SerializeField] private PowerUpButton shuffleButton = null;
    [SerializeField] private PowerUpButton swapButton = null;
    [SerializeField] private Animator characterPowerAnimator = null;
    [SerializeField] private Image characterPowerIcon = null;
    [SerializeField] private Button confirmSwapButton = null;
    [SerializeField] private Button cancelSwapButton = null;
    [SerializeField] private Image confirmSwapIcon = null;
    [SerializeField] private Image cancelSwapIcon = null;
    [Header("Settings")]
    [SerializeField] private Vector2 defaultPowerOffset = Vector2.zero;
    [SerializeField] private Vector2 characterPowerOffset = new Vector2(1.5f, 0);

    #endregion

    #region Properties

    public PowerUpButton HintButton
    {
        get { return hintButton; }
    }

    public PowerUpButton ShuffleButton
    {
        get { return shuffleButton; }
    }

    public PowerUpButton SwapButton
    {
        get { return swapButton; }
    }

    public Button ConfirmSwapButton
    {
        get { return confirmSwapButton; }
    }

    public Image ConfirmSwapIcon
    {
        get { return confirmSwapIcon; }
    }

    public Button CancelSwapButton
    {
        get { return cancelSwapButton; }
    }

    public Image CancelSwapIcon
    {
        get { return cancelSwapIcon; }
    }

    public Animator PowerUpAnimator
    {
        get { return powerUpAnimator; }
    }

    #endregion

    #region Public Methods

    public void InitButtons()
    {
        // Two power types share the shifted layout; every other type uses the default offset and
        // hides the character power.
        switch (GameManager.Instance.Game.Power.PowerType)
        {
            case PowerType.HammerPower:
            case PowerType.FinalHint:
                // With the default settings the container moves 1.5 units right to make room for
                // the character power.
                powerUpContainer.anchoredPosition = characterPowerOffset;
                characterPowerAnimator.gameObject.SetActive(true);
                characterPowerIcon.sprite = CharacterManager.Instance.SavedCharacter.PowerUpIcon;
                break;

            default:
                powerUpContainer.anchoredPosition = defaultPowerOffset;
                characterPowerAnimator.gameObject.SetActive(false);
                break;
        }
    }

    public void InitConfirmCancelButtons(UnityAction onConfirm, UnityAction onCancel)
    {
        // Removing the listeners first keeps one handler per button; without it each call would
        // add another, and one tap would fire several times.
        confirmSwapButton.onClick.RemoveAllListeners();
        confirmSwapButton.onClick.AddListener(onConfirm);

        cancelSwapButton.onClick.RemoveAllListeners();
        cancelSwapButton.onClick.AddListener(onCancel);
    }

    public void Hint(bool isPower = false)
    {
        // Taps are ignored while a modal is open or when no game is running.
        if (UIManager.Instance.ScreenManager.HasModalOpen ||
            !GameManager.Instance.IsInGame) return;

        // Shuffle and swap are locked while a hint is requested, and nothing in this class turns
        // them back on.
        ShuffleButton.Button.interactable = false;
        SwapButton.Button.interactable = false;

        GameManager.Instance.PowerUpManager.GetHint(isPower: isPower);
    }

    public void Shuffle()
    {
        if (UIManager.Instance.ScreenManager.HasModalOpen ||
            !GameManager.Instance.IsInGame) return;

        GameManager.Instance.PowerUpManager.Shuffle();
    }

    public void ShowSwapOptions()
    {
        // The confirm and cancel buttons are wired again even when the check below returns early.
        InitConfirmCancelButtons(() =>
        {
            ConfirmSwap();
        },
        () =>
        {
            CancelSwap();
        });

        // Swap is also refused while any tiles are selected.
        if (UIManager.Instance.ScreenManager.HasModalOpen ||
            GameManager.Instance.Game.SelectedTiles.Count > 0 ||
            !GameManager.Instance.IsInGame) return;

        GameManager.Instance.PowerUpManager.ShowSwapOptions();
    }

    public void ConfirmSwap()
    {
        GameManager.Instance.PowerUpManager.ConfirmSwap();
    }

    public void CancelSwap()
    {
        GameManager.Instance.PowerUpManager.CancelSwap();
    }

    #endregion

}
