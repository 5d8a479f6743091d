/*
 * Leaderboard panel that builds one RankSlot per player at game start, stacked 39 units apart.
 * setTitle picks the mode. In "state" mode players appear in playerInfos order with their ready
 * status; in "rank" mode they appear in the rule module's rankList order with their rank values.
 * lateUpdate refreshes every slot each frame and passes its target row position, and a slot only
 * tweens when that position changes. clearContainer removes the slots at start and at game end.
 */
using UnityEngine;

public class RankUI : MyPanel
{
    public UILabel label;
    public RankSlot rankSlotPrefab;
    public Transform rankSlotContainer;
    /// <summary>
    /// Slots are created in playerInfos order and looked up by PlayerInfo.index, so the two must
    /// match.
    /// </summary>
    private RankSlot[] rankSlots;

    protected override void start()
    {
        base.start();
        clearContainer(rankSlotContainer);
    }
    protected override void onGameEnd()
    {
        base.onGameEnd();
        clearContainer(rankSlotContainer);
    }

    protected override void onGameStart()
    {
        base.onGameStart();
        int len = myGame.playerInfos.Length;
        rankSlots = new RankSlot[len];
        float posY = 0;
        for (int i = 0; i < len; i++)
        {
            RankSlot slot = Instantiate(rankSlotPrefab) as RankSlot;
            slot.setPlayerInfo(myGame.playerInfos[i]);
            slot.setParent(rankSlotContainer);
            rankSlots[i] = slot;
            slot.transform.localPosition = Vector2.zero;
            slot.setPosY(posY);
            posY -= 39;
        }
        // Centres the list vertically: with 4 players, 4*39*0.5 = 78, and subtracting 18 gives y
        // 60.
        transform.localPosition = new Vector3(0, ((int)(len * 39 * 0.5f)) - 18, 0);
    }

    /// <summary>
    /// Mode string set by setTitle; any value other than "state" or "rank" makes lateUpdate do
    /// nothing.
    /// </summary>
    string state;

    protected override void lateUpdate()
    {
        base.update();

        float posY = 0;
        if (myGame)
        {
            if (myGame.player)
            {

                PlayerInfo[] arr = null;
                if (state == "state")
                {

                    arr = myGame.playerInfos;
                    for (int i = 0; i < arr.Length; i++)
                    {
                        PlayerInfo pi = arr[i];
                        rankSlots[pi.index].set(pi.ent.isLiftReady);
                        rankSlots[pi.index].setPosY(posY);
                        posY -= 39;
                    }
                }
                else if (state == "rank")
                {
                    arr = myGame.ruleModule.rankList;
                    // With no rank list yet, nothing is updated this frame.
                    if (arr == null)
                        return;

                    // The extremes start at +infinity and 0; on non-killScore levels they stay
                    // that way and set ignores them.
                    float minValue = float.PositiveInfinity;
                    float maxValue = 0;

                    MapLevelData m = myGame.ruleModule.levelData;
                    if (m != null)
                    {
                        for (int i = 0; i < arr.Length; i++)
                        {
                            PlayerInfo pi = arr[i];
                            Player player = pi.ent;
                            if (m.rankType == RankType.killScore)
                            {
                                float score = player.hp / player.hpMax + player.killScore;
                                maxValue = Mathf.Max(score, maxValue);
                                minValue = Mathf.Min(score, minValue);

                            }

                        }
                    }

                    // Position in rankList is the rank, so the first entry is shown as "#1" at the
                    // top.
                    for (int i = 0; i < arr.Length; i++)
                    {
                        PlayerInfo pi = arr[i];
                        rankSlots[pi.index].set(i, maxValue, minValue);
                        rankSlots[pi.index].setPosY(posY);
                        posY -= 39;
                    }
                }

            }
        }

    }

    /// <summary>
    /// An unknown string keeps the old title text but still changes the mode.
    /// </summary>
    public void setTitle(string str)
    {
        state = str;
        if (state == "rank")
        {
            label.text = getStr("ui_left_rank");
        }
        else if (state == "state")
        {
            label.text = getStr("ui_left_state");
        }
    }

}
