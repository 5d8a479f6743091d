/*
 * Handles store purchases, upgrades and sales for a player, using goods looked up by index or by
 * kind. Each transaction is appended to the player's buy records with a prefix that marks its
 * kind, and money is adjusted. buy returns a result code (0 success, 1 bag full, 2 scroll slot
 * taken, 3 equipment slot taken), which showStoreWarning turns into a warning message. start loads
 * "mainStore", and showStore loads store data again only when the store name changes.
 */
using UnityEngine;
using UnityEngine.Networking;

public class StoreModule : NetModuleBase {
    /// <summary>
    /// Multiplier in getAuctionPrice; with it at 0, every sale price floors to 0, e.g. level 2 and
    /// price 100 give 3 * 100 * 0 = 0.
    /// </summary>
    public const float AUCTION_PRICE = 0f;

    public StoreGoodData storeData;
    /// <summary>
    /// Starts null, so the first showStore call always loads and refreshes the store.
    /// </summary>
    private string lastStoreName;

    protected override void start() {
        base.start();
        setStore("mainStore");
    }

    public void test() {
        Cmd_test();
    }

    /// <summary>
    /// As a UNet Command, a call made on the client runs on the server.
    /// </summary>
    [Command]
    void Cmd_test() {
        Debug.Log( "Test" );
    }

    /// <summary>
    /// When costMoney is false, the price check and the deduction are both skipped, so the good is
    /// free.
    /// </summary>
    public int buy(Player player, ushort goodIndex, bool costMoney) {
        int result = 0;
        StoreGood good = data.storeGoodContainer.getGood( goodIndex );
        if(player.money >= good.price ||
           !costMoney) {
            ItemInfo item = null;
            // A scroll good becomes the default scroll item, with the skill's index stored as its
            // value; any other good becomes an item of its own id with value 0.
            if(good.goodType == StoreGoodType.scroll) {
                SkillData skillData = data.getSkillData( good.id, 0 );
                item = myGame.itemModule.create( data.defaultScrollID,
                                                        (short)skillData.index );
            }else {
                item = myGame.itemModule.create( good.id, 0 );
            }
            // Consumables and food go into storage only if a slot is empty; otherwise the code is
            // 1.
            if(good.goodType == StoreGoodType.consumable ||
               good.goodType == StoreGoodType.food) {
                if(player.storage.hasEmptySlot()) {
                    player.addItem( item );
                }else {
                    result = 1;
                }
            } else {
                // Every other good type is handled as equipment, and a scroll part also triggers
                // the tutor scroll tip.
                EquipData equipData = item.data as EquipData;
                if(equipData.part == EquipPart.Scroll) {
                    TutorUI tui = ui.getUI<TutorUI>();
                    tui.triggerTipScroll();
                }
                // The item is worn only if a slot of the same part has no item; otherwise scrolls
                // give code 2 and other equipment gives code 3.
                bool hasEmptyPart = false;
                foreach(var part in player.equipBody.equipSlotArr) {
                    if(part.type == equipData.part && part.item == null) {
                        hasEmptyPart = true;
                        break;
                    }
                }
                if(hasEmptyPart) {
                    player.wear( item );
                }else {
                    if(good.goodType == StoreGoodType.scroll) {
                        result = 2;
                    }else {
                        result = 3;
                    }
                }
            }
            // Records and charges only on success, so a full bag or a taken slot costs nothing.
            if(result == 0) {
                player.playerInfo.record.buyRecordsSB.Append(
                    "_>" + good.id + "\t"
                );
                player.playerInfo.record.buyRecords.Add( good );
                if(costMoney) {
                    player.addMoney( -good.price );
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Only equip and scroll goods reach equipBody.upgrade, which reports through result; 1 is
    /// recorded with "_&gt;&gt;" and 2 with "_&gt;&gt;&gt;".
    /// </summary>
    public void upgrade(Player player, ushort goodIndex, bool costMoney) {
        StoreGood good = data.storeGoodContainer.getGood( goodIndex );
        int result = 0;
        if(good.goodType == StoreGoodType.equip) {
            player.equipBody.upgrade( EquipPart.Equip, good.id, ref result );
        } else if(good.goodType == StoreGoodType.scroll) {
            player.equipBody.upgrade( EquipPart.Scroll, good.id, ref result );
        }
        if(result == 1) {
            player.playerInfo.record.buyRecordsSB.Append(
                "_>>" + good.id + "\t"
            );
            player.playerInfo.record.buyRecords.Add( good );
        }
        else if(result == 2) {
            player.playerInfo.record.buyRecordsSB.Append(
                "_>>>" + good.id + "\t"
            );
            player.playerInfo.record.buyRecords.Add( good );
        }
        if(costMoney) {
            player.addMoney( -good.price );
        }
    }

    /// <summary>
    /// Returns -1 for a null item or an unknown good, otherwise the floored price; good and level
    /// are written back through ref. Skill-index items are matched by skill name rather than kind
    /// id.
    /// </summary>
    public int getAuctionPrice(ItemInfo item, ref StoreGood good, ref int level) {
        if(item == null) return -1;
        string kindID = item.kindID;
        if(item.valueType == ItemValueType.SkillIndex) {
            SkillData skillData = data.getSkillData( (ushort)item.value );
            kindID = skillData.skillName;
        }
        good = storeData.getStoreGood( kindID );
        if(good == null) {
            return -1;
        }
        int pow;
        myGame.itemModule.getItemLevel( item, out level, out pow );
        // Level is offset by one, so a level 0 item is still priced at one unit of the good's
        // price times the multiplier.
        return Mathf.FloorToInt( (level + 1) * good.price * StoreModule.AUCTION_PRICE );
    }

    /// <summary>
    /// An empty slot gives a null item, so getAuctionPrice returns before setting good, and the
    /// method leaves the equipment and money untouched.
    /// </summary>
    public void sell(Player player, byte index) {
        StoreGood good = null;
        int level = 0;
        ItemInfo item = player.equipBody.equipSlotArr[index].item;
        int price = myGame.storeModule.getAuctionPrice( item, ref good, ref level );
        if(good == null) return;
        player.equipBody.destroyEquip( item );
        player.playerInfo.record.buyRecordsSB.Append(
            "_<" + good.id + "\t"
        );
        player.playerInfo.record.buyRecords.Add( good );
        player.addMoney( price );
    }

    public void setStore(string storeName) {
        storeData = data.storeGoodContainer.getStoreData( storeName );
    }

    public void showStore(string storeName) {
        StoreUI store = ui.getUI<StoreUI>();
        // Refreshing only on a name change keeps the open store UI from rebuilding every time it
        // is shown.
        if(lastStoreName != storeName) {
            setStore( storeName );
            store.refresh();
            lastStoreName = storeName;
        }
        store.show();
    }

    public void showStoreWarning(int result) {
        // Code 0 means success, so no warning is shown.
        if(result == 0) return;
        string str = null;
        if(result == 1) {
            str = getStr( "ui_store_bag_full" );
        }else if(result == 2) {
            str = getStr( "ui_store_scroll_full" );
        }else if(result == 3) {
            str = getStr( "ui_store_equip_full" );
        }
        WarningUI warning = ui.getUI<WarningUI>();
        warning.set( str );
        warning.show();
    }
}
