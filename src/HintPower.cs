using MivoNor.Utils;
using UnityEngine;

public class HintPower : Power
{
    [Header("Settings")]
    [SerializeField] private int activatePowerTime = 10;
    [SerializeField] private int activatePowerTurn = 1;
    
    public HintPower()
    {
        powerType = PowerType.FinalHint;
        used = false;
    }

    /// <summary>
    /// Checks with Referee if hint power should activate.
    /// </summary>
    /// <returns>Whether the power can be used or not</returns>
    public override bool CanActivelyUse()
    {
        // The Referee decides whether the remaining turns or time have reached the trigger point.
        // The ready animation starts whenever this returns true, so calling it again replays the
        // trigger.
        if (base.CanActivelyUse() && SaveableSingleton<GameManager>.Instance.Game.Referee.ActivateHintPower(activatePowerTurn, activatePowerTime))
        {
            MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.SetBool("BoolSpectrePowerReady", true);
            MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.SetTrigger("TrigSpectrePowerReady");

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Shows a hint word to the user 
    /// </summary>
    public override void UsePower()
    {
        if (!used)
        {
            base.UsePower();
            MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.SetBool("BoolSpectrePowerReady", false);

            // An empty word combined with true asks PowerUpManager to pick the hint itself.
            SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(string.Empty, true);
        }
    }
}
