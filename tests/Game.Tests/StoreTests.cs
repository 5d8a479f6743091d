/*
 * Drives a single-player match through the host's input lines. The store opens with a click on its
 * keeper, goods are picked by slot and bought, and each result is read back from the player's
 * money, bag slots and equipment body. Each test boots anew through startMatch. The tests that
 * pick up, use or wear items also go through untilBattle, which holds the robots and clears the
 * level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Items and the store: buy, pick up, use, drag between slots, sell.
public class StoreTests
{
    static MyGame game { get { return MyApp.instance.myGame; } }

    /// <summary>
    /// Input lines that open the store by clicking the keeper in the world and that press the buy
    /// button.
    /// </summary>
    const string store = "click MyWorld/storeMan(Clone)", buy = "click UI/StoreUI/buyBtn";

    /// <summary>
    /// A click on the good slot with index i in the open tab; bagSlot builds the same kind of path
    /// for a bag slot.
    /// </summary>
    static string good(int i) { return "click UI/StoreUI/goodSlotContainer/goodSlotPrefab(Clone)#" + i; }

    static string bagSlot(int i) { return "UI/BagUI/table/slotPrefab(Clone)#" + i; }

    /// <summary>
    /// Reads the bag as one array, "-" for an empty slot, so that a whole bag compares in one
    /// assertion, e.g. {"potionRed","potionBlue","-","-","-","-"}.
    /// </summary>
    static string[] bag() { return game.player.storage.slots.Select(s => s.item == null ? "-" : s.item.kindID).ToArray(); }

    static string startMatch()
    {
        return Play.Boot("frames 60", "click UI/WarningUI/cancelButton", "click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn", "frames 60");
    }

    static void untilBattle()
    {
        Play.UntilBattle();
        Play.Input("frames 60");
        CombatTests.holdRobots();
        CombatTests.clearLevel();
        // The shots that the robots fired land first.
        Play.Input("frames 120");
    }

    [Fact]
    public void TheStoreKeeperSellsGoodsForMoneyAndRefusesWhatCannotBePaidOrCarried()
    {
        string output = startMatch() + Play.Input(store, "frames 2", "screen");
        Assert.Contains("[StoreUI] UI/StoreUI", output);
        Assert.Contains("describeText: Drink to restore health.", output);
        // The first buy takes the good already selected when the store opens, the potion whose
        // description shows. good(1) then selects the blue potion, which the second buy takes; the
        // two cost 160 together.
        Play.Input(buy, good(1), buy);
        Assert.Equal(RuleModule.START_MONEY - 160, game.player.money);
        Assert.Equal(new[] { "potionRed", "potionBlue", "-", "-", "-", "-" }, bag());
        // The third tab's first good is the fireball scroll. It goes to scroll slot 0 and costs
        // 300, the step from 160 to 460.
        Play.Input("click UI/StoreUI/tabGroup/tabs2", buy, good(1), buy);
        Assert.Equal("common_fireball", Database.instance.getSkillData((ushort)game.player.equipBody.getEquip(EquipPart.Scroll, 0).value).skillName);
        // 40 coins left: Blink (250) is refused.
        Assert.Equal(RuleModule.START_MONEY - 460, game.player.money);
        Assert.Null(game.player.equipBody.getEquip(EquipPart.Scroll, 1));
        // Four cheeses fill the last four of the six slots and the money is set to 500, so only a
        // full bag can refuse the next buy, and the money stays at 500.
        for (int i = 0; i < 4; i++) {
            game.player.addItem(game.itemModule.create("cheese"));
        }
        game.player.setMoney(500);
        output = Play.Input("click UI/StoreUI/tabGroup/tabs0", buy, "frames 2", "screen");
        Assert.Contains("label: " + MyApp.instance.stringTable.get("ui_store_bag_full"), output);
        Assert.Equal(500, game.player.money);
        Assert.DoesNotContain("[error]", output);
    }

    [Fact]
    public void ItemsArePickedUpUsedAndDraggedBetweenSlots()
    {
        startMatch();
        untilBattle();
        Player p = game.player;
        int money = p.money;
        // Two potions and five coins drop where the player stands, and 90 frames let them be
        // picked up. The coins go to the money or the otherMoney tally, not to the bag.
        game.itemModule.drop(p.pos, game.itemModule.create("potionRed"), 0, 0, 0);
        game.itemModule.drop(p.pos, game.itemModule.create("potionRed"), 0, 0, 0);
        game.itemModule.drop(p.pos, game.itemModule.create("coin", 5), 0, 0, 0);
        Play.Input("frames 90");
        Assert.Equal(new[] { "potionRed", "potionRed", "-", "-", "-", "-" }, bag());
        Assert.True(p.playerResults.otherMoney > 0 || p.money > money);
        // A hit of 40 leaves health for the potion to restore.
        p.hurt(new AttackInfo { damage = 40, skill = Database.instance.getSkillData("prisoner_hit"), attackDir = Vector2.up });
        Play.Input("frames 60");
        float hp = p.hp;
        Play.Input("key Alpha1", "frames 40");
        Assert.True(p.hp > hp, hp + " -> " + p.hp);
        Assert.True(p.cdModule.isInCDTime(Database.instance.getEntityData<ItemData>("potionRed")));
        // Using slot 0 empties it without shifting the other potion down.
        Assert.Equal(new[] { "-", "potionRed", "-", "-", "-", "-" }, bag());
        // The wolf's blood ball is the wolf's alone: the prisoner can't use it.
        p.addItem(game.itemModule.create("wolf_bloodBallItem"));
        Play.Input("key Alpha1", "frames 40");
        Assert.Equal(new[] { "wolf_bloodBallItem", "potionRed", "-", "-", "-", "-" }, bag());
        Play.Input("drag " + bagSlot(1) + " " + bagSlot(4));
        Assert.Equal(new[] { "wolf_bloodBallItem", "-", "-", "-", "potionRed", "-" }, bag());
    }

    [Fact]
    public void ABoughtScrollIsDraggedBetweenItsSlots()
    {
        startMatch();
        Play.Input(store, "frames 2", "click UI/StoreUI/tabGroup/tabs2", buy);
        Play.Input("drag UI/StatusInfoUI/scrollSlotArr0 UI/StatusInfoUI/scrollSlotArr2");
        Assert.Null(game.player.equipBody.getEquip(EquipPart.Scroll, 0));
        Assert.NotNull(game.player.equipBody.getEquip(EquipPart.Scroll, 2));
    }

    [Fact]
    public void BoughtGoodsAreUpgradedWornAndSoldAtTheCodesPrice()
    {
        startMatch();
        Player p = game.player;
        p.setMoney(2000);
        Play.Input(store, "frames 2", "click UI/StoreUI/tabGroup/tabs2", buy, "frames 2", "click UI/StoreUI/upgradeBtn", "frames 2");
        Assert.Equal(1, Database.instance.getSkillData((ushort)p.equipBody.getEquip(EquipPart.Scroll, 0).value).level);
        Play.Input("click UI/StoreUI/tabGroup/tabs1", buy, "frames 2", "click UI/StoreUI/upgradeBtn", "frames 2");
        // For equipment the upgrade level sits in the equip's value. The two buys with their
        // upgrades cost 1400 of the 2000.
        Assert.Equal(1, p.equipBody.getEquip(EquipPart.Equip, 0).value);
        Assert.Equal(2000 - 600 - 800, p.money);
        untilBattle();
        p.equipBody.destroyEquip(p.equipBody.getEquip(EquipPart.Equip, 0));
        p.addItem(game.itemModule.create("equip_iceBoot"));
        // Clicking a bag slot wears the equipment in it, in the equip slot that the destroyed
        // piece left empty.
        Play.Input("click " + bagSlot(0), "frames 2");
        Assert.Equal("equip_iceBoot", p.equipBody.getEquip(EquipPart.Equip, 0).kindID);
        int money = p.money;
        string output = Play.Input("click UI/StatusInfoUI/equipSlotArr0", "frames 2", "screen");
        Assert.Contains("label: " + string.Format(MyApp.instance.stringTable.get("ui_sell_level_0"), "Ice boots", 0, 1), output);
        Play.Input("click UI/SellUI/confirmButton", "frames 2");
        Assert.Null(p.equipBody.getEquip(EquipPart.Equip, 0));
        // The sale label is formatted with the boots' name, 0 and 1, and selling leaves the money
        // as it was.
        Assert.Equal(money, p.money);
    }
}
