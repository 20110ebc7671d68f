/*
 * A singleton holding app-wide inspector settings: a debug level, where any level but None counts
 * as debugging, and a dev-hacks flag that Init forces off in any non-development build.
 */
using MivoNor.LexicalSage;
using MivoNor.Utils;
using UnityEngine;

/// <summary>
/// Holds the app-wide settings.
/// </summary>
public class Core : MonoSingleton<Core>
{
    [Header("App-Wide Settings")]

    [SerializeField]
    private DebugLevel debugLevel;

    [SerializeField]
    private bool isDevHacksEnabled;
    
    public DebugLevel DebugLevel { get { return debugLevel; } }
    public bool IsDebugging { get { return debugLevel != DebugLevel.None; } }
    public bool IsDevHacksEnabled { get { return isDevHacksEnabled; } }

    // Use this for initialization
    protected override void Init()
    {
        if (!Debug.isDebugBuild)
        {
            isDevHacksEnabled = false;
        }
    }
}
