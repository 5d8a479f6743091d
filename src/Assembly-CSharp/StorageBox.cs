/*
 * Models a breakable storage box whose hit points stand for its stock of coins and food. When the
 * owner starts it, the box fills its item storage with default items and sets each stock to
 * capacity. On the server, each hit drops coins and food in proportion to the hit points lost.
 * Death then starts a timed loop in update that ejects the stored items one slot per tick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
//hp代表一種退化:每1hp = N 金幣/幣食/食物。

/// <summary>
/// 倉庫箱
/// </summary>
public class StorageBox : AssetsPoint {
    /// <summary>
    /// 預設會出現的物品
    /// </summary>
    [ShowInInspector("預設物品")]
    public ItemEntry[] itemList;
    /// <summary>
    /// 金幣容量
    /// </summary>
    public int coinStorageMax = 0;
    /// <summary>
    /// 食物容量
    /// </summary>
    public int foodStorageMax = 0;

    /// <summary>
    /// 用來查看現在的物品
    /// </summary>
    public Storage storage;
    /// <summary>
    /// 目前的金幣
    /// </summary>
    public int coinStorage = 0;

    /// <summary>
    /// 目前的食物
    /// </summary>
    public int foodStorage = 0;

    /// <summary>
    /// 幾HP=1金幣
    /// </summary>
    float coinCut = 0;
    /// <summary>
    /// 幾HP=1食物
    /// </summary>
    float foodCut = 0;
    /// <summary>
    /// 掉落計時
    /// </summary>
    float dropTimeDelta = 0;

    /// <summary>
    /// 倉庫容量
    /// </summary>
    [ShowInInspector("倉庫容量")]
    public int capacity = 9;
    /// <summary>
    /// 判斷是否還有物品沒打下來
    /// </summary>
    int dropItemIndex = -1;

    protected override void awake() {
        base.awake();

        // Placeholder stock that start overwrites with coinStorageMax on the owning instance.
        coinStorage = 15;

        // The storage is built here in awake rather than start, so addItemInfos works as soon as
        // the object exists.
        storage = gameObject.AddComponent<Storage>();
        storage.capacity = capacity;
        // Sync is off, so the stored items exist only on this instance.
        storage.doSync = false;
        this.addSub(storage);
    }

    protected override void start() {
        base.start();

        // Only the owning instance fills the default items and computes the hit-points-per-unit
        // ratios; elsewhere coinCut and foodCut stay 0.
        if (isMine) {
            try {
                foreach (var item in itemList) {
                    if (beDropped(item)) {
                        var iteminfo = myGame.itemModule.create(item.kindID,item.value);
                        storage.add(iteminfo);
                    }
                }
            } catch (Exception ex) {
                // A bad entry stops the fill and is logged with the object's name and type, so the
                // ratio setup below still runs.
                Debug.LogError(string.Format("{0}的{1}有問題:{2}",name,GetType(),ex.Message));
            }
            // Hit points per coin, e.g. hpMax 100 and coinStorageMax 20 give 5.
            coinCut = hpMax / coinStorageMax;
            coinStorage = coinStorageMax;

            foodCut = hpMax / foodStorageMax;
            foodStorage = foodStorageMax;


        }
        // Outside tutorial mode, the storage tip is shown above the box under the tutor module's
        // level limit once the player has seen the sp tip.
        if (myApp.gameMode != GameMode.tutor) {
            if (myApp.tutorModule.underTipLimitLevel() && myGame.player.hasShowAboutSpTip) {
                ui.getUI<TutorBobTipUI>().resetString("ui_storage_bobTip02");
                ui.getUI<TutorBobTipUI>().createBobTip(new Vector2(0,bobTipAdjustHeight),this, "ui_storage_bobTip02");

            }
        }
    }


    /// <summary>
    /// 受傷反應
    /// </summary>
    /// <param name="attackInfo"></param>
    /// <param name="beforeHp"></param>
    /// <param name="afterHp"></param>
    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp) {
        base.onHurt(attackInfo, beforeHp, afterHp);
        string sound = "char_hurt_hitWall";
        playSound(sound, 1, 1);
        if (isServer) {
            //打被掉落的金幣數
            var afterNum = (float)afterHp / (float)coinCut;
            if (coinStorage > 0) {
                if (afterNum < coinStorage) {
                    var coinNum = (int)(coinStorage - afterNum);
                    for (int i = 0; i < coinNum; i++) {
                        // Guards against the truncated count exceeding what is left.
                        if (coinStorage > 0) {
                            coinStorage -= 1;
                        } else {
                            break;
                        }
                        var item = myGame.itemModule.create("coin");
                        dropItem(item, 1f, 1f, 1f);
                    }
                }
            }
            //打被掉落的食物
            var afterNum1 = (float)afterHp/ (float)foodCut;
            // Same proportional scheme for food, each unit dropped as a random leaf, bread or
            // meat.
            if (foodStorage >0) {
                if (afterNum1 < foodStorage) {
                    var foodNum = (int)(foodStorage - afterNum1);
                    for (int i = 0; i < foodNum; i++) {
                        if (foodStorage > 0) {
                            foodStorage -= 1;
                        } else {
                            break;
                        }
                        // Default item, always replaced by one of the branches below.
                        var item = myGame.itemModule.create("coin");
                        var percent = MyUtility.random(0,3);
                        if (percent < 1) {
                            percent = MyUtility.random(0,2);
                            string k = null;
                            switch (percent) {
                                case 0:
                                    k = "redLeaf";
                                    break;
                                case 1:
                                    k = "blueLeaf";
                                    break;
                            }
                            item = myGame.itemModule.create(k);
                        } else if (percent < 2) {
                            item = myGame.itemModule.create("bread");
                        } else 
                        item = myGame.itemModule.create("meat");
                        dropItem(item, 1f, 1f, 1f);
                    }
                }
            }

        }
    }
    protected override void update() {
        base.update();
        if (isServer) {
            dropTimeDelta += Time.deltaTime;
            // Throttles ejection to at most one slot every 0.04 seconds.
            if (dropTimeDelta > 0.04f) {
                dropTimeDelta = 0;
                var slots = storage.getList();
                // The index stays -1 until onDead sets it to 0. It stops advancing once it passes
                // the last slot, so each slot is visited once.
                if (dropItemIndex >= 0 && dropItemIndex < slots.Length) {
                    var slot = slots[dropItemIndex];
                    // Empty slots are skipped but still consume a tick.
                    if (slot.item != null) {
                        dropItem(slot.item, 1.25f, 1.25f, 1.25f);
                    }
                    dropItemIndex++;
                }
            }
        }
    }
    protected override void onDead() {
        base.onDead();
        // Starts the slot-by-slot ejection in update.
        dropItemIndex = 0;

    }

    protected override void onDestroy() {
        base.onDestroy();
        // Only deaths by wall or lava increment the rule module's box counter, and only on the
        // server.
        if (myGame && isDeadByWallorLava) {
            if (isServer) {
                myGame.ruleModule.boxTempQueneNum += 1;
            }

        }
    }
    /// <summary>
    /// Appends each item in array order.
    /// </summary>
    public void addItemInfos(ItemInfo[] items) {
        for (int i = 0; i <items.Length; i++) {
            storage.add(items[i]);
        }
    }


    private void UNetVersion() {

    }

    /// <summary>
    /// No box fields are written here, so the coin, food and drop state is not sent to clients by
    /// this class.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        bool isDirty = default(bool);

        isDirty = base.OnSerialize(writer, forceAll);

        return isDirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        base.OnDeserialize(reader, initialState);
    }
}
