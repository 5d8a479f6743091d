/*
 * Builds one FinalMedalSlot per entry of the account's medal count array at start, sizing
 * medalSlotArr to that length. Each time the panel is shown, it fills slot i with medal kind i,
 * cast from the index, and the current count for that medal.
 */
using UnityEngine;

public class MedalCollectUI : MyPanel
{
    public UIGrid container;
    public FinalMedalSlot medalSlotPrefab;

    public FinalMedalSlot[] medalSlotArr;

    protected override void start()
    {
        base.start();

        clearContainer(container);

        int[] count = myApp.playerAccount.medalCount;

        medalSlotArr = new FinalMedalSlot[count.Length];

        for (int i = 0; i < count.Length; i++) {
            FinalMedalSlot medalSlot = (FinalMedalSlot)GameObject.Instantiate(medalSlotPrefab);
            medalSlot.setParent(container);
            medalSlotArr[i] = medalSlot;
        }

        // Asks the grid to lay out the new children instead of repositioning right away.
        container.repositionNow = true;
    }

    protected override void onShow()
    {
        base.onShow();

        int[] count = myApp.playerAccount.medalCount;

        for (int i = 0; i < count.Length; i++) {
            medalSlotArr[i].set((DungeonMedal)i, count[i]);
        }
    }
}
