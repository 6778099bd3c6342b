/*
 * Relays player authentication, logout and friend-loading outcomes to subscribers through static
 * events. The private On handlers raise these events via SafeFireEvent, which skips the call when
 * no handler is attached. Friend-loading success and failure are one-shot: whichever outcome
 * arrives first clears both events. The query methods return fixed values: not authenticated, with
 * an empty alias and identifier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameCenterUtil {
    public static event Action PlayerAuthenticated;
    public static event Action<string> PlayerFailedToAuthenticate;
    public static event Action PlayerLoggedOut;
    /// <summary>
    /// Private, so only code inside this class can attach handlers, and each one is dropped after
    /// the first load result.
    /// </summary>
    private static event Action<List<GameCenterPlayer>> RetrieveFriendsSuccess;
    private static event Action RetrieveFriendsFailure;

    public static void AuthenticateLocalPlayer() {}

    public static bool IsPlayerAuthenticated() { return false; }

    public static string PlayerAlias() { return string.Empty;}

    public static string PlayerIdentifier() { return string.Empty;}

    public static void RetrieveFriends(bool loadProfileImages, Action<List<GameCenterPlayer>> successDelegate, Action failureDelegate, bool loadLargeProfileImages = true) {}

    /// <summary>
    /// Passing the event in as a parameter copies the delegate, so the null check and the call see
    /// the same handler list.
    /// </summary>
    public static void SafeFireEvent(Action ev) {
        if (ev != null) {
            ev();
        }
    }

    public static void SafeFireEvent<T1>(Action<T1> ev, T1 p1) {
        if (ev != null) {
            ev(p1);
        }
    }

    /*
    * GameCenter Events
    */

    private static void OnPlayerAuthenticated() {
        SafeFireEvent(PlayerAuthenticated);
    }
    private static void OnPlayerFailedToAuthenticate(string error) {
        SafeFireEvent(PlayerFailedToAuthenticate, error);
    }
    private static void OnPlayerLoggedOut() {
        SafeFireEvent(PlayerLoggedOut);
    }
    private static void OnPlayerDataLoaded(List<GameCenterPlayer> players) {
        SafeFireEvent(RetrieveFriendsSuccess, players);

        // Clear callbacks since we only want to notify on the first event received
        RetrieveFriendsSuccess = null;
        RetrieveFriendsFailure = null;
    }
    private static void OnLoadPlayerDataFailed(string error) {
        SafeFireEvent(RetrieveFriendsFailure);

        // Clear callbacks since we only want to notify on the first event received
        RetrieveFriendsSuccess = null;
        RetrieveFriendsFailure = null;
    }
}
