/*
 * Store item cell. set fills the icon, name and price from a StoreGood. update copies isSelected
 * and isNew to their sprites every frame, so callers only change the flags.
 */
using UnityEngine;

public class GoodSlot : UIBase
{
    public int index;

    public UISprite image;

    public UILabel nameLabel;

    public UILabel levelLabel;

    public CoinMoney priceMoney;

    public UISprite newIcon;

    public BoxCollider box;

    public StoreGood good;

    public string spriteName;

    public UISprite selectImg;

    public bool isSelected;

    public bool isNew;

    protected override void  update()
    {
        base.update();
        this.selectImg.enabled = this.isSelected;
        this.newIcon.enabled = this.isNew;
    }

    protected override void start()
    {
        base.start();
        this.newIcon.enabled = false;
        this.selectImg.enabled = false;
    }

    public void set(StoreGood good)
    {
        this.good = good;

        // The icon is only replaced when a game is present. Otherwise the image keeps whatever
        // sprite it had.
        if (this.myGame)
        {
            string spriteName = data.getGoodSpriteName(good);
            this.image.spriteName = spriteName;
            this.spriteName = spriteName;
            this.image.enabled = true;
            this.image.MakePixelPerfect();
        }

        this.nameLabel.text = this.getStr(good.id);
        this.priceMoney.setMoney(good.price);

    }

    public void setLevel(string str)
    {
        this.levelLabel.text = str;
    }

    public void setMoneyEnough(bool b)
    {
        // The price turns red when the player cannot afford the item.
        this.priceMoney.label.color = b ? Color.white : Color.red;
    }
}
