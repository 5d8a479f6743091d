/*
 * Prepares tutorial content when a map level is assigned; only level index 28 gets any content.
 * For that level it registers three spawners with the entity-born module and fills a storage box
 * at every 'e' code position with a hero fragment. It also sets the player's stats and money,
 * schedules a quest tip, and sends a robot player to the 'j' position with a fragment of its own.
 * Finally it resets the tutor tips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class TutorLevel : NetModuleBase
{
    /// <summary>
    /// Protected, so subclasses can read the level that was last assigned.
    /// </summary>
    protected MapLevelData levelData;

    public void onSetLevel(MapLevelData levelData)
    {
        this.levelData = levelData;
        // Other indices only store the level data and set up nothing.
        if(levelData.index == 28)
        {
            this.soundMod.playMusic("music_shop");

            // Each spawner names a kind, a rect taken from the level data by name, and its counts;
            // a new instance is made before each set of fields is filled.
            var borning = new EntityBornInfo();
            borning.freq = 30;
            borning.maxCount = 3;
            borning.initCount = 3;
            borning.kindID = "jellyFish";
            borning.area = levelData.getRect("area1");
            borning.moveInArea = true;
            this.myGame.entityBornModule.add(borning);
            borning = new EntityBornInfo();
            borning.freq = 8;
            borning.maxCount = 3;
            borning.initCount = 3;
            borning.kindID = "mouse";
            borning.area = levelData.getRect("area2");
            borning.moveInArea = true;
            this.myGame.entityBornModule.add(borning);
            borning = new EntityBornInfo();
            borning.freq = 8;
            borning.maxCount = 3;
            borning.initCount = 3;
            borning.kindID = "storageBox";
            borning.area = levelData.getRect("area0");
            borning.onGrid = true;
            borning.dodgeMess = true;
            // The delegate builds five new items on every call, so each spawned box gets its own
            // item objects.
            borning.getItemInfos = () =>
            {
                var list = new List<ItemInfo>();
                ItemInfo item = null;
                item = this.myGame.itemModule.create("cheese", 0);
                list.Add(item);
                item = this.myGame.itemModule.create("bread", 0);
                list.Add(item);
                item = this.myGame.itemModule.create("meat", 0);
                list.Add(item);
                item = this.myGame.itemModule.create("potionRed", 0);
                list.Add(item);
                item = this.myGame.itemModule.create("redLeaf", 0);
                list.Add(item);

                return list.ToArray();
            };
            this.myGame.entityBornModule.add(borning);

            // Places one storage box per 'e' code position, each holding a single heroFragment
            // with value 0.
            var points = this.myGame.mapLevel.getCodePosArr(levelData, 'e');
            for(int i = 0; i < points.Length; i++)
            {
                var list = new List<ItemInfo>();
                ItemInfo item = null;
                item = this.myGame.itemModule.create("heroFragment", 0);
                list.Add(item);

                var storageBox = this.myGame.entityFactory.create("storageBox", points[i]) as StorageBox;
                storageBox.addItemInfos(list.ToArray());
            }
            
            // The stats are applied after 0.2 seconds, while money and revival time below are set
            // right away.
            this.invoke(()=> {
                this.myGame.player.hp = 125;
                this.myGame.player.mp = 0;
                this.myGame.player.sp = 15;
                this.myGame.player.Networkcamp = 1;
                this.myGame.player.spReduceRate = 0.1f;
            }, 0.2f);
            
            this.myGame.player.setMoney(35);
            this.myGame.player.revivalTime = 5f;

            var qt = this.ui.getUI<QuestTipUI>();
            qt.clearTip();
            // The tip is cleared first and then shown 2 seconds later.
            this.invoke(()=> {
                qt.triggerUI("str_tip_nootTeach", -1f);
            }, 2f);

            Robot robot = null;
            // With several robots, the last one in playerInfos is the one used.
            foreach(var pInfo in this.myGame.playerInfos) {
                if(pInfo.isRobot) {
                    robot = pInfo.ent as Robot;
                }
            }
            if(robot != null) {
                Vector2 robotKindlyPos = this.myGame.mapLevel.getCodePos(levelData, 'j');
                // Vector2.zero is treated as no 'j' position, so the robot stays where it is.
                if(robotKindlyPos != Vector2.zero) {
                    robot.flyTo(robotKindlyPos);
                }

                // The robot's fragment stores its player index as its value, unlike the value 0
                // fragments in the boxes.
                short index = (short)robot.playerIndex;
                var item = this.myGame.itemModule.create("heroFragment", index);
                robot.onGetHeroFragment(item);
            }

            var tui = ui.getUI<TutorUI>();
            tui.resetTriggerTip();
        }
    }
}
