/*
 * Fills a result card with a player's medal, its localized title and description, and the hero
 * portrait.
 */
using UnityEngine;

public class FinalResultHeroSlot : UIBase
{
    public UILabel medalLabel;
    public UILabel medalDesLabel;
    public UISprite medalSprite;

    public UISprite heroSprite;
    public UILabel usernameLabel;
    public string username;

    public void set(DungeonMedal medal, byte type, PlayerInfo pInfo)
    {
        var medalTableStr = MedalModule.getMedalStr(medal);
        var medalStr = getStr(medalTableStr);
        medalLabel.text = medalStr;
        // The description key is the medal key plus an underscore and the type, so type 2 appends
        // _2.
        medalDesLabel.text = getStr(medalTableStr + "_" + type);

        var medalSpriteName = "ui_flag_" + medal;
        medalSprite.spriteName = medalSpriteName;
        medalSprite.gameObject.SetActive(true);

        var hero = data.heroDataContainer.dataArr[pInfo.heroIndex];
        heroSprite.spriteName = hero.headImg.name;

        // The name label is cleared while the name itself is kept in username.
        usernameLabel.text = string.Empty;
        username = pInfo.userName;
    }
}
