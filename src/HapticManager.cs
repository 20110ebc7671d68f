using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved haptics switch; a haptic impulse is one log line.
/// </summary>
public class HapticManager : SaveableSingleton<HapticManager>
{
    private const string ENABLED_KEY = "HE";

    private bool isEnabled = true;

    public bool IsEnabled
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    /// <summary>
    /// Only phones vibrate.
    /// </summary>
    public bool IsAvailable
    {
        get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
    }

    /// <summary>
    /// Plays the impulse while haptics are switched on.
    /// </summary>
    public void Trigger(HapticType type)
    {
        if (!isEnabled)
        {
            return;
        }
        Debug.Log("[HapticManager]::" + type + (IsAvailable ? string.Empty : " (no haptics on this platform)"));
    }

    #region Load / Save
    public override Dictionary<string, string> Save()
    {
        return new Dictionary<string, string> { { ENABLED_KEY, isEnabled ? "1" : "0" } };
    }

    public override void Load(Dictionary<string, string> data)
    {
        string value;
        isEnabled = data == null || !data.TryGetValue(ENABLED_KEY, out value) || value != "0";
    }
    #endregion
}
