using UnityEngine;

public abstract class Power : MonoBehaviour
{
    protected bool used;
    protected PowerType powerType;

    public PowerType PowerType { get { return powerType; } }

    /// <summary>
    /// Activates the power.
    /// </summary>
    public virtual void UsePower()
    {
        // This sets used so the power is not offered again until ResetPower is called.
        used = true;
    }

    /// <summary>
    /// Used to display the power button.
    /// </summary>
    /// <returns>Whether the power should be displayed as an action button</returns>
    public virtual bool CanActivelyUse()
    {
        return !used;
    }
    
    /// <summary>
    /// Resets the powers.
    /// </summary>
    public virtual void ResetPower()
    {
        used = false;
    }
}
