using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MivoNor.Utils;


/// <summary>
/// A leaderboard player. The name and picture stay empty until the Facebook callback runs; check
/// HasLoaded before showing them.
/// </summary>
public class PlayBookUser
{
    public string playfabID;        // PF set
    public string facebookID;       // FB set - gets user from Facebook on request
    public string fullname;         // Load from cache or request - orig name from PF
    public Sprite picture;          // Load from cache or request

    bool hasLoaded;
    public bool HasLoaded { get { return hasLoaded; } }

    public PlayBookUser(string playfabID, string facebookID)
    {
        this.playfabID = playfabID;
        this.facebookID = facebookID;
        this.picture = null;

        this.hasLoaded = false;
        // The request starts in the constructor, so every new instance makes its own call to
        // FacebookManager.
        LoadFacebookDetails();
    }

    void LoadFacebookDetails()
    {
        FacebookManager.Instance.GetFBDetails(this.facebookID, (fullname, picture) =>
        {
            this.fullname = fullname;
            this.picture = picture;
            // hasLoaded is set only in the callback, so it stays false forever if the callback
            // never fires.
            hasLoaded = true;
        });
    }
}


public class LeaderboardEntry
{

    public PlayBookUser user;
    /// <summary>
    /// Place is stored as given and is not derived from the entry's position in
    /// Leaderboard.entries.
    /// </summary>
    public int place;
    public int score;
}


public class Leaderboard
{
    public string name;
    public List<LeaderboardEntry> entries;

    public Leaderboard(string name)
    {
        this.name = name;
        this.entries = new List<LeaderboardEntry>();
    }
}
