using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook sign-in and the names and pictures of Facebook users. The session is kept by the SDK across runs.
/// </summary>
public class FacebookManager : MivoNor.Utils.MonoSingleton<FacebookManager>
{
    private const string UNKNOWN_NAME = "Facebook User";

    [SerializeField] private List<string> readPermissions = new List<string> { "public_profile", "user_friends" };

    private bool hasLoaded;

    public bool HasLoaded { get { return hasLoaded; } }
    public bool IsLoggedIn { get { return FB.IsInitialized && FB.IsLoggedIn; } }
    public string AccessTokenString { get { return IsLoggedIn ? AccessToken.CurrentAccessToken.TokenString : null; } }

    /// <summary>
    /// Each start reads the saved session afresh; HasLoaded turns true when the SDK reports back.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        FB.Init(OnInitComplete);
    }

    private void OnInitComplete()
    {
        Debug.Log("[FacebookManager]::Initialised, " + (IsLoggedIn ? "logged in as " + AccessToken.CurrentAccessToken.UserId : "not logged in"));
        hasLoaded = true;
    }

    /// <summary>
    /// onComplete gets success and, on failure, the reason.
    /// </summary>
    public void Login(Action<bool, string> onComplete)
    {
        FB.LogInWithReadPermissions(readPermissions, result =>
        {
            bool success = result.Error == null && !result.Cancelled && result.AccessToken != null;
            string message = success ? string.Empty : (result.Error ?? (result.Cancelled ? "Login cancelled" : "No access token"));
            Debug.Log("[FacebookManager]::Login " + (success ? "succeeded as " + result.AccessToken.UserId : "failed: " + message));
            if (onComplete != null)
            {
                onComplete(success, message);
            }
        });
    }

    public void Logout()
    {
        FB.LogOut();
        Debug.Log("[FacebookManager]::Logged out");
    }

    /// <summary>
    /// The callback always comes: with the user's name and picture, or a stand-in name and no picture if Facebook cannot tell them.
    /// </summary>
    public void GetFBDetails(string id, Action<string, Sprite> onComplete)
    {
        if (string.IsNullOrEmpty(id) || !IsLoggedIn)
        {
            onComplete(UNKNOWN_NAME, null);
            return;
        }
        FB.API(id + "?fields=id,name", HttpMethod.GET, result =>
        {
            object value;
            if (result.Error == null && result.ResultDictionary != null && result.ResultDictionary.TryGetValue("name", out value) && value != null)
            {
                string name = value.ToString();
                FB.API(id + "/picture?type=square", HttpMethod.GET, picture =>
                {
                    Texture2D texture = picture.Error == null ? picture.Texture : null;
                    onComplete(name, texture != null ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : null);
                });
            }
            else
            {
                Debug.LogWarning("[FacebookManager]::No details for " + id + ": " + result.Error);
                onComplete(UNKNOWN_NAME, null);
            }
        });
    }
}
