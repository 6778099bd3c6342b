/*
 * Holds a player's id, alias, display name and friend flag as public fields, while the photo
 * properties report no photo, a null texture and an empty path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCenterPlayer {

    public string playerId;
    public string alias;
    public string displayName;
    public bool isFriend;

    public bool hasProfilePhoto {
        get { return false; }
    }

    public Texture2D profilePhoto {
        get { return null; }
    }

    public string profilePhotoPath {
        get { return string.Empty; }
    }

    public GameCenterPlayer(Dictionary<string,System.Object> dict) {

    }
    /// <summary>
    /// Returns a new empty list, whatever the input string holds.
    /// </summary>
    public static List<GameCenterPlayer> fromJSON(string json) { return new List<GameCenterPlayer>(); }
}
