/*
 * Trigger that, on the server, acts the first time a player holding the route-key buff enters. It
 * advances the route, grants or removes the boss challenge buff depending on nextStasgeIsBoss, and
 * gives the player an invincibility buff. Every entering player, on any peer, also sets bossCamp
 * to their camp.
 */
using UnityEngine;
using UnityEngine.Networking;

public class TeleportBackShop : Entity{
    [ShowInInspector("coll")]
    public ColliderListener coll;
    [ShowInInspector("屬性")]
    public LevelElement levelElement;
    public bool nextStasgeIsBoss;
    /// <summary>
    /// Latch so only the first qualifying entry changes the route.
    /// </summary>
    bool keyOnce = true;

    protected override void awake() {
        // The listener reports only Player colliders to onEnter.
        coll.type = typeof(Player);
        coll.onEnter = onEnter;
    }

    void onEnter(object obj) {
        Player p = obj as Player;
        if(isServer && p.hasBuff(data.routeKey) && keyOnce) {
            //server移除玩家buff
            myGame.ruleModule.routeTeleplot(levelElement, nextStasgeIsBoss);
            keyOnce = false;
            if(nextStasgeIsBoss)
                myGame.ruleModule.playerGetBossChallengeBuff(p, levelElement);
            else
                myGame.ruleModule.playerRemoveBossChallengeBuff();

            //獲得無敵
            Buff buff = myGame.buffModule.createBuff("levelAward_champion");
            p.addBuff(buff);
        }

        //取得玩家鍵值
        if(p)
            myGame.ruleModule.bossCamp = p.camp;
    }
}
