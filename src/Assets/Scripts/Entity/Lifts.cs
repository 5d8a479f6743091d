/*
 * Implements a lift that ends a market stage once enough human players have gathered on it. The
 * server tracks the humans inside its collider in inRangeList and sends the count and timer to
 * clients. update advances time at a speed set by the share of humans present. When time passes
 * timeMax, an RPC locks every player, pulls the absent humans onto the lift, plays the transition
 * and later reports the market as done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Lifts : Entity
{
    public float timeMax;
    protected float[] timeArr;
    public float time;
    /// <summary>
    /// Count of distinct humans currently inside the collider; the server keeps it in step with
    /// inRangeList.
    /// </summary>
    public byte inRangePlayerSum;
    public float timeCountSpeed;
    private PlayerInfo[] playerInfos;
    private bool isAcitve;
    [ShowInInspector("coll")]
    public ColliderListener coll;
    public Action onTriggerAnimAct;
    public Action onTipOpenAct;
    public Action onTipCloseAct;
    private float lastSize;
    /// <summary>
    /// Number of human players that are not robots and not disconnected; it is recomputed on start
    /// and on every entry.
    /// </summary>
    public byte myHumanPlayerCount;

    protected override void awake()
    {
        base.awake();

        // The collider only reports Player objects to onEnter and onExit.
        coll.type = typeof(Player);
        coll.onEnter = onEnter;
        coll.onExit = onExit;

        timeMax = 90;
        time = 0;
        playerInfos = myGame.playerInfos;
    }

    protected override void start()
    {
        base.start();

        if(myApp.tutorModule.underTipLimitLevel()
            && !myGame.ruleModule.nextStasgeIsBoss)
        {
            ui.getUI<TutorBobTipUI>().createBobTip(new Vector2(0.5f, 2), this, "ui_marketTip_lifts");
        }

        myHumanPlayerCount = 0;
        for (int c = 0; c < playerInfos.Length; c++)
        {
            var ent = playerInfos[c].ent;
            if (!ent.isRobot && !playerInfos[c].isDisconnected)
            {
                myHumanPlayerCount++;
            }
            
        }
    }

    protected override void update()
    {
        if (isAcitve == false)
        {
            // The time step uses the speed chosen on the previous frame. All humans present gives
            // 15, at least half gives 3, any fewer but one or more gives 1, and none gives 0. For
            // example, 2 of 4 humans gives speed 3, reaching timeMax 90 in 30 seconds.
            time += Time.deltaTime * timeCountSpeed;
            if (inRangePlayerSum >= myHumanPlayerCount)
            {
                timeCountSpeed = 15;
            }
            else if((float)inRangePlayerSum / (float)myHumanPlayerCount >= 0.5f)
            {
                timeCountSpeed = 3;
            }
            else if (inRangePlayerSum > 0)
            {
                timeCountSpeed = 1;
            }
            else
            {
                timeCountSpeed = 0;
            }

            if (time > timeMax)
            {
                lockPlayerReadyToTeleport();
                // Pinning time just past timeMax keeps it from growing further while the lock RPC
                // takes effect.
                time = timeMax + 1;
            }
        }

        base.update();
    }

    private void onEnter(object obj)
    {
        // The human count is refreshed on every entry, so a disconnect lowers the threshold that
        // triggers the fastest speed.
        myHumanPlayerCount = 0;
        for (int c = 0; c < playerInfos.Length; c++)
        {
            var ent = playerInfos[c].ent;
            if (!ent.isRobot && !playerInfos[c].isDisconnected)
            {
                myHumanPlayerCount++;
            }
        }

        Player player = obj as Player;
    
        if (player)
        {
            player.isLiftReady = true;
            if (player.isRobot == false)
            {
                if (base.isServer)
                {
                    // inRangeList stops a repeated entry of the same player from counting twice;
                    // robots are never counted.
                    if (!inRangeFilter(player))
                    {
                        inRangePlayerSum++;
                        inRangeList.Add(player);
                    }
                    // Clients receive the server's time along with both counts, so their timers
                    // stay in step.
                    Rpc_onSynTime(time, inRangePlayerSum, myHumanPlayerCount);
                }
            }
        }
        if (player.isSelf)
        {
            onTipCloseAct();
        }
    }

    private void onExit(object obj)
    {
        Player player = obj as Player;
        if (player)
        {
            player.isLiftReady = false;
            if (base.isServer)
            {
                if (inRangeFilter(player))
                {
                    // The sum never goes below zero, even if the counts drift.
                    if (inRangePlayerSum > 0)
                    {
                        inRangePlayerSum--;
                    }
                    else
                    {
                        inRangePlayerSum = 0;
                    }
                    inRangeList.Remove(player);
                    Rpc_onSynTime(time, inRangePlayerSum, myHumanPlayerCount);
                }
            }
            if (player.isSelf)
            {
                onTipOpenAct();
            }
        }
    }

    void lockPlayerReadyToTeleport()
    {
        if (base.isServer)
        {
            Rpc_onLockPlayerReadyToTeleport();
        }
    }

    bool inRangeFilter(Player p)
    {

        // Matches by reference with a linear scan over the players inside.
        for (int c = 0; c < inRangeList.Count; c++)
        {
            if (inRangeList[c] == p)
                return true;
        }

        return false;
    }


    private List<Player> inRangeList = new List<Player>();

    [ClientRpc]
    private void Rpc_onLockPlayerReadyToTeleport()
    {

        myGame.isLockControl = true;
        isAcitve = true;
        soundMod.stopMusic();

        #region 壓control
        // Runs on every client, so each one locks the game and all players locally.
        for (int p = 0; p < playerInfos.Length; p++)
        {
            playerInfos[p].ent.isLockControl = true;
        }

        //強制傳送剩下的玩家
        if (base.isServer)
        {
            for (int p = 0; p < playerInfos.Length; p++)
            {
                Player player = playerInfos[p].ent;
                if (inRangeFilter(player) == false)
                {
                    if (player.isRobot == false)
                    {
                        // Only the server moves humans who are not on the lift, hiding each one
                        // and flying it to a random point near the lift.
                        Vector2 targetPos = pos + MyUtility.getRandomVector2(1, false);
                        player.teleportHide(0.25f, true);
                        player.flyTo(targetPos, true);
                    }
                }
            }
        }

        #endregion

        invoke(delegate
        {

            //影片順序不要變
            onTriggerAnimAct();
            BlackMask blackMask = ui.getUI<BlackMask>("BlackMask");
            blackMask.fadeIn(1, Color.black);
            ui.getUI<StoreUI>().hide();

            // The fade, the store closing and each player's lift action begin 1 second after the
            // lock.
            foreach (var item in playerInfos)
            {
                item.ent.doLifts();
            }

        }, 1);

        
        if (base.isServer)
        {
            //強制砍死takebreath怪
            foreach (var item in myGame.world.allEntList)
            {
                Minion breathMinion = item as Minion;
                if(breathMinion && distance(breathMinion, this) <= 2)
                {
                    breathMinion.dead();
                }
            }
            invoke(delegate
            {
                myGame.ruleModule.onMarketDone();
            }, 2);
        }

        
    }

    [ClientRpc]
    private void Rpc_onSynTime(float time, byte inRangePlayerSum, byte myHumanPlayerCount)
    {
        // The host already holds these values, so only pure clients overwrite their fields.
        if (!base.isServer)
        {
            this.time = time;
            this.inRangePlayerSum = inRangePlayerSum;
            this.myHumanPlayerCount = myHumanPlayerCount;
        }
    }

}
