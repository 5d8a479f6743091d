/*
 * Spawns coin effects for an amount of money and credits the player as they land. update destroys
 * each effect whose isDead is set and adds its moneyValue to the player when a game and player
 * exist. clear credits and destroys every remaining effect at once, so coins still in flight are
 * not dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoneyPerformUI : MyPanel
{
    public MoneyEffect moneyPrefabSmall;
    public MoneyEffect moneyPrefabMiddle;
    public MoneyEffect moneyPrefabBig;

    private List<MoneyEffect> moneyList = new List<MoneyEffect>();

    public Transform target;

    public void clear()
    {
        // Credits each remaining coin only when myGame.player is present, then destroys it whether
        // or not it was credited.
        for (int i = moneyList.Count - 1; i >= 0; i--) {
            MoneyEffect money = moneyList[i];

            if (myGame.player) {
                myGame.player.addMoney(money.moneyValue, false);
            }
           
            GameObject.Destroy(money.gameObject);
        }

        moneyList.Clear();
    }

    protected override void update()
    {
        base.update();

        // Walks backwards so that RemoveAt does not skip entries.
        for (int i = moneyList.Count - 1; i >= 0; i--) {
            MoneyEffect money = moneyList[i];
            if (money.isDead) {
                if (myGame && myGame.player) {
                    myGame.player.addMoney(money.moneyValue, false);
                }
                GameObject.Destroy(money.gameObject);
                moneyList.RemoveAt(i);
            }
        }
    }

    public void createMoney(int value, Vector3 pos, Vector2 dir = new Vector2())
    {
        // The value is split into coins worth 1 and 10: 37 gives 7 small coins and 3 big ones. A
        // value of 0 or less spawns nothing.
        int deltaSmall = (int)(value % 10);
        int deltaBig = (int)(value / 10);

        for (int i = 0; i < deltaSmall; i++) {
            MoneyEffect money = (MoneyEffect)GameObject.Instantiate(moneyPrefabSmall);
            money.initDir = dir;
            money.moneyValue = 1;
            initMoneyEffect(money, pos);
        }

        for (int i = 0; i < deltaBig; i++) {
            MoneyEffect money = (MoneyEffect)GameObject.Instantiate(moneyPrefabBig);
            money.initDir = dir;
            money.moneyValue = 10;
            initMoneyEffect(money, pos);
        }

    }

    private void initMoneyEffect(MoneyEffect money, Vector3 pos)
    {
        money.setParent(transform);
        // Starts at the screen position of a point one unit above the world position and flies to
        // a fixed spot 160 units right of the screen centre at y 23.
        money.transform.localPosition = Camera.main.WorldToScreenPoint(pos + new Vector3(0, 1.0f, 0));
        money.targetPos = new Vector2(Screen.width / 2 + 160, 23);
        moneyList.Add(money);
    }
}
