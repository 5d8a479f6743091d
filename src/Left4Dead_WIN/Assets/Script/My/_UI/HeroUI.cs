/*
 * Hero info screen that reuses HeroPickUI as its selector. onShow configures the picker (no random
 * slot, locked heroes pickable), moves it and selects the current hero. The picker's callback,
 * onHeroSelect, then fills the abilities, texts, experience bar, preview animation and skin
 * buttons. Skin clicks change the equipped skin, and a DLC purchase refreshes the picker and
 * skins. onHide puts the picker back.
 */
using UnityEngine;

public class HeroUI : MyPanel
{
    HeroPickUI heroPickUI;
    public HeroAbilitySlot abilitySlotPrefab;
    public UIGrid abilitySlotContainer;
    public UISpriteAnimation selectHero;
    public UISprite sprite;
    public UILabel nameLabel;
    public UILabel describeLabel;
    public UILabel featureLabel;
    public UILabel storyLabel;
    public ValueBar heroExp; 

    public GameObject dlcPurchasePane;
    public GameObject dlcPurchaseBtn;

    /// <summary>
    /// Starts at 0. onShow passes it to setSelectedSlot as a slot index.
    /// </summary>
    int currHeroIndex;

    public GameObject skinButtonsObj;
    public SkinButton[] skinButtons;
    public BoxCollider heroExpTip;

    HeroAbilitySlot[] abilitySlotArr = new HeroAbilitySlot[0];

    protected override void start()
    {
        base.start();
        this.clearContainer(this.abilitySlotContainer);
        this.heroPickUI = ui.getUI<HeroPickUI>();
        this.getEvent(this.dlcPurchaseBtn).onClick = this.onDLCPurchaseClick;

        for (int i = 0; i < this.skinButtons.Length; i++)
        {
            this.getEvent(this.skinButtons[i]).onClick = this.onSkinButtonClick;
        }

        this.getEvent(this.heroExpTip).onHover = this.onHeroExpHover;

        myApp.purchaseModule.onDLCPurchaseSuccess += this.onDLCPurchaseSuccess;
    }

    void onHeroExpHover(GameObject obj, bool isOver)
    {
        if (isOver)
        {
            TipUI tipUI = ui.getUI<TipUI>();
            tipUI.targetObj = obj;
            tipUI.transform.position = obj.transform.position;
            Vector3 loc = tipUI.transform.localPosition;
            // Places the tip 102 units left and 56 units down from the hover area.
            loc.x += -102;
            loc.y += -56;
            tipUI.transform.localPosition = loc;
            tipUI.showAndSetText(getStr("ui_heroExp_tip"));
        }
        else
        {
            TipUI tipUI = ui.getUI<TipUI>();
            tipUI.hide();
        }
    }

    /// <summary>
    /// The skin is the position of the clicked button, with 0 if no button matches. Only a change
    /// is saved, and then the buttons, the preview and the picker portraits are all refreshed to
    /// show the new skin.
    /// </summary>
    void onSkinButtonClick(GameObject obj)
    {
        int skin = 0;
        for (int i = 0; i < this.skinButtons.Length; i++)
        {
            if (this.skinButtons[i].gameObject == obj)
            {
                skin = i;
                break;
            }
        }

        int idx = this.currHeroIndex;
        if (myApp.playerAccount.heroSkinArr[idx] != skin)
        {
            myApp.playerAccount.setSkinIndex(idx, skin);
            this.refreshSkinButtons();

            int skinIndex = myApp.playerAccount.heroSkinArr[idx];
            HeroData hd = data.heroDataContainer.dataArr[idx];
            this.selectHero.namePrefix = hd.getAnimPrefix(skinIndex);
            this.selectHero.Reset();

            this.heroPickUI.refreshHeroSlots();
        }
    }

    void refreshSkinButtons()
    {
        int idx = this.currHeroIndex;
        if (idx >= 0)
        {
            this.skinButtonsObj.SetActive(true);

            HeroData hd = data.heroDataContainer.dataArr[idx];

            for (int i = 0; i < this.skinButtons.Length; i++)
            {
                // Without pro, only skin 0 is enabled; the other buttons show the "unlock" sprite.
                bool enable = myApp.isPro || i == 0;

                if (enable)
                {
                    this.skinButtons[i].sprite.spriteName = hd.hero.ToString() + "_" + i;
                    this.skinButtons[i].setEnable(true);
                }
                else
                {
                    this.skinButtons[i].sprite.spriteName = "unlock";
                    this.skinButtons[i].setEnable(false);
                }

                this.skinButtons[i].isSelected = false;
            }

            int skin = myApp.playerAccount.heroSkinArr[idx];
            // Marks the equipped skin. The stored index must be below skinButtons.Length.
            this.skinButtons[skin].isSelected = true;
        }
        else
        {
            this.skinButtonsObj.SetActive(false);
        }
    }
    void onDLCPurchaseClick(GameObject obj)
    {
        steam.web.showWeb(myApp.versionCheck.dlcURL);
        myApp.purchaseModule.onPurchaseDLCClick();
    }

    void onDLCPurchaseSuccess()
    {
        this.dlcPurchasePane.SetActive(false);
        this.heroPickUI.refreshHeroSlots();
        this.refreshSkinButtons();
    }

    void onHeroSelect(HeroData heroData)
    {
        if (heroData == null)
        {
            return;
        }


        this.currHeroIndex = heroData.index;

        bool isLock = !myApp.purchaseModule.canUseHero(heroData.index);
            this.abilitySlotContainer.gameObject.SetActive(true);

            HeroAbilityData[] hads = heroData.abilityArr;
            if (hads != null)
            {
                this.resizeList(ref this.abilitySlotArr, hads.Length, this.abilitySlotPrefab, this.abilitySlotContainer);

                for (int i = 0; i < hads.Length; i++)
                {
                    this.abilitySlotArr[i].set(hads[i]);
                }
            }
            else
            {
                this.resizeList(ref this.abilitySlotArr, 0, this.abilitySlotPrefab, this.abilitySlotContainer);
            }

        if (hads != null && hads.Length > 0)
        {
            // Shares 330 units of height among the abilities with integer division: 4 abilities
            // give 82. With none, the previous height stays.
            this.abilitySlotContainer.cellHeight = 330 / hads.Length;
        }
        Vector3 pos = this.abilitySlotContainer.transform.localPosition;
        // With a cell height of 82: 165 - 41 - 64 - 36 - 20 = 4.
        pos.y = 165.0f - this.abilitySlotContainer.cellHeight * 0.5f - 64 - 36 - 20;
        this.abilitySlotContainer.transform.localPosition = pos;

        this.abilitySlotContainer.Reposition();
        NGUITools.MakePixelPerfect(this.abilitySlotContainer.transform);

        this.nameLabel.text = this.getStr(heroData.hero.ToString());
        this.featureLabel.text = this.getStr("ui_char_feature") + this.getStr(heroData.feature);
        this.describeLabel.text = this.getStr("ui_char_describe") + this.getStr(heroData.describe);

        this.storyLabel.text = MyUtility.toStoryFromat(this.getStr(heroData.story));

        int heroIndex = heroData.index;
        float exp = myApp.playerAccount.heroExpList[heroIndex];
        // Experience is held as a float, so the bar gets a fraction of heroExpMax rather than an
        // integer quotient.
        this.heroExp.setValue(exp / data.heroExpMax);

        int skinIndex = myApp.playerAccount.heroSkinArr[heroIndex];
        this.selectHero.namePrefix = heroData.getAnimPrefix(skinIndex);
        this.selectHero.Reset();
        this.sprite.color = Color.white;

        this.refreshSkinButtons();
    }

    public void refresh()
    {
        this.heroPickUI.refreshHeroSlots();
        this.refreshSkinButtons();
    }

    protected override void onShow()
    {
        base.onShow();
        
        this.heroPickUI.setReady(false);
        // The callback is set before setSelectedSlot below, so selecting the current hero
        // immediately fills this screen.
        this.heroPickUI.onHeroSelect = this.onHeroSelect;
        this.heroPickUI.showRandomSlot = false;
        this.heroPickUI.canPickLocked = true;
        this.heroPickUI.refreshHeroSlots();
        this.heroPickUI.setSelectedSlot(this.currHeroIndex, true);

        this.heroPickUI.transform.localPosition = new Vector3(42.0f, 25.0f, 0);

        

        // The DLC purchase pane is shown only to non-pro players.
        if (myApp.isPro)
        {
            this.dlcPurchasePane.SetActive(false);
        }
        else
        {
            this.dlcPurchasePane.SetActive(true);
        }

        this.refreshSkinButtons();
    }

    protected override void onHide()
    {
        base.onHide();
        this.heroPickUI.transform.localPosition = new Vector3(0,0,0);
        // Restores the picker's default of not picking locked heroes, for other screens that use
        // it.
        this.heroPickUI.canPickLocked = false;
    }


}
