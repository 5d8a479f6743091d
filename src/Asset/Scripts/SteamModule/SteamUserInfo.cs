/*
 * Thin readers of the current Steam user's game language, persona name and small avatar. Name and
 * avatar return null when isWork is false, while the language call has no such check.
 */
using UnityEngine;
using Steamworks;

public class SteamUserInfo : SteamModule {

    public override void setup() {

    }

    public string getGameLanguage() {
        return SteamApps.GetCurrentGameLanguage();
    }

    public string getMyUsername() {
        if(!isWork)
            return null;
        return SteamFriends.GetPersonaName();
    }

    public Texture2D getMyAvatar() {
        if(!isWork)
            return null;
        Texture2D tex = null;

        // get our avatar
        CSteamID steamId = SteamUser.GetSteamID();
        // If the image isn't available, the size check fails or gives zero dimensions, and the
        // method returns null.
        int friendAvatar = SteamFriends.GetSmallFriendAvatar(steamId);
        uint imageWidth;
        uint imageHeight;
        bool success = SteamUtils.GetImageSize(friendAvatar, out imageWidth, out imageHeight);

        // Success check
        if(success && imageWidth > 0 && imageHeight > 0) {
            // RGBA uses 4 bytes per pixel; a 32×32 avatar needs 4096 bytes.
            byte[] image = new byte[imageWidth * imageHeight * 4];
            success = SteamUtils.GetImageRGBA(friendAvatar, image, (int)(imageWidth * imageHeight * 4));

            // The final true makes the texture linear, and false means no mipmaps, to match the
            // raw RGBA data loaded next.
            tex = new Texture2D((int)imageWidth, (int)imageHeight, TextureFormat.RGBA32, false, true);
            tex.LoadRawTextureData(image);
            tex.Apply();
        }
        return tex;
    }
}
