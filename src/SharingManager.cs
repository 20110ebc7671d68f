using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Shares a screenshot through the platform's share sheet; with none here the share is one log line naming the file.
/// </summary>
public class SharingManager : MivoNor.Utils.MonoSingleton<SharingManager>
{
    private const string SCREENSHOT_FILE = "share.png";

    public void ShareScreenshot()
    {
        StartCoroutine(CR_ShareScreenshot());
    }

    /// <summary>
    /// The screen is read once the frame is drawn, written to the data folder, then handed to the share sheet.
    /// </summary>
    private IEnumerator CR_ShareScreenshot()
    {
        yield return new WaitForEndOfFrame();

        string path = Path.Combine(Application.persistentDataPath, SCREENSHOT_FILE);
        File.WriteAllBytes(path, ScreenCapture.CaptureScreenshotAsTexture().EncodeToPNG());
        Debug.Log("[SharingManager]::Share screenshot: " + path + " (no share sheet on this platform)");
    }
}
