/*
 * Sell confirmation dialog: setItem stores the item and builds the prompt from the store's auction
 * price. Confirm sells that stored item through the player and hides the dialog. Button captions
 * are set in start and again on each language change.
 */
using UnityEngine;

public class SellUI : MyPanel
{
    public UILabel label;
    public GameObject confirmButton;
    public GameObject cancelButton;

    ItemInfo tempItem;

    protected override void start()
    {
        base.start();

        UIEventListener.Get(confirmButton).onClick = _onConfirmClick;
        UIEventListener.Get(cancelButton).onClick = _onCancelClick;

        myApp.onLanguageChange += onLanguageChange;
        onLanguageChange();
    }

    void onLanguageChange()
    {
        UILabel label = confirmButton.GetComponentInChildren<UILabel>(true);
        label.text = getStr("ui_warning_confirm");

        label = cancelButton.GetComponentInChildren<UILabel>(true);
        label.text = getStr("ui_warning_cancel");
    }

    /// <summary>
    /// Returns false without changing the text when the store finds no good for the item; the item
    /// is stored either way.
    /// </summary>
    public bool setItem(ItemInfo item)
    {
        tempItem = item;
        StoreGood goodData = null;
        int level = 0;
        int money = myGame.storeModule.getAuctionPrice(item, ref goodData, ref level);
        if (goodData == null)
        {
            return false;
        }

        // A negative level leaves the level out of the prompt; otherwise it is shown one-based, so
        // level 0 appears as 1. A price of 0 uses its own text key.
        if (level < 0)
        {
            if (money == 0 )
            {
                label.text = string.Format(getStr("ui_sell_0"), goodData.name, money);
            }
            else
            {
                label.text = string.Format(getStr("ui_sell"), goodData.name, money);
            }
        }
        else
        {
            if (money == 0)
            {
                label.text = string.Format(getStr("ui_sell_level_0"), goodData.name, money, level + 1);
            }
            else
            {
                label.text = string.Format(getStr("ui_sell_level"), goodData.name, money, level + 1);
            }
        }


        return true;
    }

    void _onConfirmClick(GameObject obj)
    {
        if (tempItem != null)
        {
            myGame.player.sell(tempItem);
        }
        // Cleared, so a second confirm sells nothing.
        tempItem = null;
        hide();
    }

    void _onCancelClick(GameObject obj)
    {
        hide();
    }
}
