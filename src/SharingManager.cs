using UnityEngine;

/// <summary>
/// Shares a screenshot through the platform's share sheet; with none here it is one log line.
/// </summary>
public class SharingManager : MivoNor.Utils.MonoSingleton<SharingManager>
{
    public void ShareScreenshot()
    {
        Debug.Log("[SharingManager]::Share screenshot: no share sheet on this platform, nothing shared.");
    }
}
