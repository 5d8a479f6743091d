/*
 * Shows kill messages as a stack of timed slots in a grid. Each trigger call makes a slot from the
 * prefab, gives it a five-second time and adds it to the tracked list. Each frame, update destroys
 * and removes the slots that report isDead, and the grid is repositioned on the following frame.
 * When the game ends, every remaining slot is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillMsgUI : MyPanel
{
    public KillMsgSlot killMsgSlotPrefab;

    public UIGrid rankSlotContainer;

    /// <summary>
    /// Set when slots are destroyed. The reposition waits until the next update, because Unity only
    /// destroys objects at the end of the frame, so the grid would otherwise still lay out the
    /// removed children.
    /// </summary>
    private bool hasChange;

    private List<KillMsgSlot> killMsgSlots = new List<KillMsgSlot>();

    protected override void start()
    {
        base.start();

        clearContainer(rankSlotContainer);
    }

    protected override void onGameEnd()
    {
        base.onGameEnd();

        for (int i = 0; i < killMsgSlots.Count; i++) {
            // Unity's overloaded bool test skips slots that were already destroyed somewhere else.
            if (killMsgSlots[i] && killMsgSlots[i].gameObject) {
                GameObject.Destroy(killMsgSlots[i].gameObject);
            }
        }
        killMsgSlots.Clear();
    }

    protected override void update()
    {
        base.update();

        if (hasChange) {
            rankSlotContainer.Reposition();
        }

        hasChange = false;

        // Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
        for (int i = killMsgSlots.Count - 1; i >= 0; i--) {
            if (killMsgSlots[i].isDead) {
                GameObject.Destroy(killMsgSlots[i].gameObject);
                killMsgSlots.RemoveAt(i);
                hasChange = true;
            }
        }
    }

    public void triggerSetting(Player playerA, Player playerB)
    {
        KillMsgSlot slot = createSlot();

        string nameA = playerA.playerInfo.userName;
        string nameB = playerB.playerInfo.userName;

        // Passes both players and their user names; the final flag is false here and true in the
        // Ghost overload.
        slot.set(playerA, playerB, nameA, nameB, false);
    }

    public void triggerSetting(Ghost playerA, Player playerB)
    {
        KillMsgSlot slot = createSlot();

        string nameA = playerB.playerInfo.userName;
        string nameB = playerB.playerInfo.userName;

        slot.set(playerB, playerB, nameA, nameB, true);
    }

    private KillMsgSlot createSlot()
    {
        // Repositions right away so a new message is placed in the same frame it is created.
        KillMsgSlot slot = (KillMsgSlot)GameObject.Instantiate(killMsgSlotPrefab);
        slot.setParent(rankSlotContainer);

        slot.setTime(5.0f);
        killMsgSlots.Add(slot);
        rankSlotContainer.Reposition();

        return slot;
    }
}
