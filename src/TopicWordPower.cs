/*
 * A passive TopicWords power whose use only plays the character's power-ready animation. A
 * coroutine sets the ready bool and trigger, waits to the end of the frame and clears the bool
 * again. CanActivelyUse always returns false, so this power never offers an action button.
 */
using System.Collections;
using System.Collections.Generic;
using MivoNor.LexicalSage;
using MivoNor.Utils;
using UnityEngine;

public class TopicWordPower : Power
{
    public TopicWordPower()
    {
        powerType = PowerType.TopicWords;
        used = false;
    }

    /// <summary>
    /// Plays the character's power animation.
    /// </summary>
    public override void UsePower()
    {
        base.UsePower();
        StartCoroutine(CR_AnimateHoo());
    }

    private IEnumerator CR_AnimateHoo()
    {
        MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.SetBool("BoolSpectrePowerReady", true);
        MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.SetTrigger("TrigSpectrePowerReady");
        // Keeping the bool set for one frame lets the animator pick up the trigger before the bool
        // is cleared.
        yield return new WaitForEndOfFrame();
        MonoSingleton<UIManager>.Instance.InGameScreen.CurrentCharacterAnimator.SetBool("BoolSpectrePowerReady", false);
    }

    public override bool CanActivelyUse()
    {
        return false;
    }
}
