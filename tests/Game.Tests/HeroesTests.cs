/*
 * The tests drive the menus through Play's input script and check the rendered screen text and the
 * game state. Hero picking is checked along with the saved preference that survives a restart. The
 * gallery texts are looked up through the string table. Pro content is unlocked by the Steam test
 * flag. Collection locks depend on a saved veteran count. An emotion set on the options page is
 * saved and then shown in a match. ui<T> fetches a screen from the app's UI, and slot builds the
 * click path of a hero's slot.
 */
using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// Heroes and skins, the hero gallery, the Pro DLC (unpaid), collections and emotions.
public class HeroesTests
{
    const string start = "frames 60", noTutor = "click UI/WarningUI/cancelButton";

    static T ui<T>() where T : UIBase { return MyApp.instance.ui.getUI<T>(); }

    /// <summary>
    /// randomSlot shifts the slot index up by one; the single-player pick page uses it and the
    /// gallery does not.
    /// </summary>
    static string slot(Hero hero, bool randomSlot)
    {
        return "click UI/HeroPickUI/heroSlotContainer/heroSlotPrefab(Clone)#" + ((int)hero + (randomSlot ? 1 : 0)) + "/btn";
    }

    [Fact]
    public void AFreeHeroIsPickedAndKeptAndALockedHeroOrAProSkinIsRefused()
    {
        // Wizard is locked while Pro is unpaid, so the click is refused and the page keeps showing
        // Prisoner.
        string output = Play.Boot(start, noTutor, "click UI/SceneModeUI/singleModeBtn", "frames 10", slot(Hero.Wizard, true), "screen");
        Assert.Contains("nameLabel: Prisoner", output);
        // skinButtons1 is a Pro skin, so it is refused and Profiteer's skin stays 0 while
        // Profiteer itself is picked and saved as preferHeroIndex.
        output = Play.Input(slot(Hero.Profiteer, true), "click UI/SingleCharUI/skinButtons1", "screen");
        Assert.Contains("nameLabel: Profiteer", output);
        Assert.Equal((int)Hero.Profiteer, MyApp.instance.saveModule.read("preferHeroIndex", 0));
        Assert.Equal(0, MyApp.instance.playerAccount.heroSkinArr[(int)Hero.Profiteer]);
        // After the restart the single-player page opens on the saved hero, and starting plays it.
        Assert.Contains("nameLabel: Profiteer", Play.Restart(start, "click UI/MenuUI/mainButtons0", "click UI/SceneModeUI/singleModeBtn", "frames 10", "screen"));
        Play.Input("click UI/SingleCharUI/startBtn", "frames 60");
        Assert.Equal(Hero.Profiteer, MyApp.instance.myGame.player.hero);
    }

    [Fact]
    public void TheGalleryShowsEveryHerosAbilitiesFeatureAndStory()
    {
        // mainButtons2 opens the gallery.
        string output = Play.Boot(start, noTutor, "click UI/MenuUI/mainButtons2", "frames 5");
        foreach (HeroData hero in Database.instance.heroDataContainer.dataArr) {
            output += Play.Input(slot(hero.hero, false));
            HeroUI heroUI = ui<HeroUI>();
            string screen = Play.Input("screen");
            // Expected texts go through the string table, so the check holds in whatever language
            // is loaded.
            Assert.Contains("nameLabel: " + MyApp.instance.stringTable.get(hero.hero.ToString()), screen);
            Assert.Contains("featureLabel: " + MyApp.instance.stringTable.get("ui_char_feature") + MyApp.instance.stringTable.get(hero.feature), screen);
            Assert.Contains(MyApp.instance.stringTable.get(hero.story), screen);
            foreach (HeroAbilityData ability in hero.abilityArr) {
                Assert.Contains("/describe: " + MyApp.instance.stringTable.get(ability.describe), screen);
            }
        }
        Assert.DoesNotContain("[error]", output);
    }

    [Fact]
    public void TheDlcButtonPollsSteamWhichAnswersUnpaidUntilATestSaysOtherwise()
    {
        // After 300 frames of polling, the Steam stub still reports the DLC as not installed.
        Play.Boot(start, noTutor, "click UI/MenuUI/mainButtons2", "frames 5", "click UI/HeroUI/dlcPurchaseBtn", "frames 300");
        HeroSlot wizard = ui<HeroPickUI>().GetComponentsInChildren<HeroSlot>().Single(s => s.heroData.hero == Hero.Wizard);
        Assert.False(MyApp.instance.isPro);
        Assert.True(wizard.isLocked);
        Assert.True(ui<HeroUI>().dlcPurchasePane.activeSelf);
        try {
            // Within 150 frames the poll sees the flag: Pro turns on, Wizard unlocks, the purchase
            // pane hides and the Pro skin button is enabled.
            SteamApps.dlcInstalledByTest = true;
            Play.Input("frames 150");
            Assert.True(MyApp.instance.isPro);
            Assert.False(wizard.isLocked);
            Assert.False(ui<HeroUI>().dlcPurchasePane.activeSelf);
            Assert.True(ui<SingleCharUI>().skinButtons[1].box.enabled);
        } finally {
            // The flag is static, so it is reset even on failure to keep later tests unpaid.
            SteamApps.dlcInstalledByTest = false;
        }
    }

    [Fact]
    public void CollectionsLockGoodsAboveThePlayersLevelAndCountMedals()
    {
        Play.Boot(start, noTutor);
        // The restart reads the veteran count written here.
        MyApp.instance.saveModule.write("veteran_count", 2);
        Play.Input("frames 1");
        Play.Restart(start, noTutor, "click UI/MenuUI/mainButtons3", "frames 5");
        ItemCollectSlot[] equips = ui<ItemCollectUI>().GetComponentsInChildren<ItemCollectSlot>();
        Assert.Equal(new[] { "equip_fireBoot", "equip_iceBoot", "equip_samurai_cursedSword" }, equips.Select(s => s.good.id));
        // Only equip_fireBoot is open; the other two goods are locked above the player's level.
        Assert.Equal(new[] { false, true, true }, equips.Select(s => s.lockIcon.gameObject.activeSelf));
        // The hover is raised directly through the slot's listener, and it opens the tip with the
        // item's name.
        UIEventListener.Get(equips[0].gameObject).onHover(equips[0].gameObject, true);
        Assert.True(ui<TipUI>().gameObject.activeSelf);
        Assert.Contains(MyApp.instance.stringTable.get("equip_fireBoot"), ui<TipUI>().label.text);
        // The second tab lists scrolls, where scroll_whiteShield is locked.
        Play.Input("click UI/MenuUI/collectButtonArr1", "frames 5");
        ItemCollectSlot[] scrolls = ui<ItemCollectUI>().GetComponentsInChildren<ItemCollectSlot>();
        Assert.Contains(scrolls, s => s.good != null && s.good.id == "scroll_whiteShield" && s.lockIcon.gameObject.activeSelf);
        // The third tab shows the medal count, x2 from the veteran_count of 2.
        string output = Play.Input("click UI/MenuUI/collectButtonArr2", "frames 5", "screen");
        Assert.Contains("label: x2", output);
    }

    [Fact]
    public void AnEmotionSetOnTheOptionsPageIsShownInAMatchAndALockedOneIsRefused()
    {
        // The pick of #7 is refused, so slot 1 keeps index 1.
        Play.Boot(start, noTutor, "click UI/MenuUI/mainButtons4", "click UI/MenuUI/optionButtonArr0", "frames 70",
            "click UI/EmotionSetUI/setSlotArr1", "click UI/EmotionSetUI/pickGrid/emoTableSlotPrefab(Clone)#7");
        // emo_shock waits for level 6.
        Assert.Equal(1, MyApp.instance.input.emoIndex[1]);
        // #5 is open: slot 1 takes it, shows emo_cool and saves 5 under emoIndex1.
        Play.Input("click UI/EmotionSetUI/pickGrid/emoTableSlotPrefab(Clone)#5");
        Assert.Equal(5, MyApp.instance.input.emoIndex[1]);
        Assert.Equal("emo_cool", ui<EmotionSetUI>().setSlotArr[1].emoSprite.spriteName);
        Assert.Equal(5, MyApp.instance.saveModule.read("emoIndex1", 0));
        // In the match, X shows slot 1's emotion on a pad over the player's hero.
        Play.Input("click UI/MenuUI/mainButtons0", "click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn", "frames 60", "key X");
        EmotionPad pad = ui<EmotionUI>().GetComponentsInChildren<EmotionPad>().Last();
        Assert.Same(MyApp.instance.myGame.player, pad.target);
        Assert.Equal("emo_cool", pad.image.spriteName);
    }
}
