/*
 * Opens the given URL in the Steam overlay's web page view.
 */
using UnityEngine;
using Steamworks;

public class SteamWeb : SteamModule{
    public void showWeb(string url) {
        SteamFriends.ActivateGameOverlayToWebPage(url);

    }
}
