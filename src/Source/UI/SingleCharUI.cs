/*
 * Single player setup screen: the player picks an AI level, a player count, a hero and a skin,
 * then starts the game. The choices live in lobbyModule and playerAccount; this panel writes them
 * and mirrors them in button states. Hero picking goes through the shared HeroPickUI, whose
 * onHeroSelect callback is pointed at this panel each time it is shown. Skin buttons are rebuilt
 * after every hero, skin or purchase change.
 */
using UnityEngine;

public class SingleCharUI : MyPanel
{
    HeroPickUI heroPickUI;
    public UISpriteAnimation selectHero;
    public UILabel nameLabel;
    public UILabel featureLabel;
    public ValueBar heroExp;

    public GameObject aiLevelBtn0;
    public GameObject aiLevelBtn1;

    public GameObject playerCount4;
    public GameObject playerCount6;

    public GameObject startBtn;

    public GameObject skinButtonsObj;
    public SkinButton[] skinButtons;

    public BoxCollider heroExpTip;

    protected override void start()
    {
        base.start();

        // Looked up once; onShow sets its callback and options each time this panel appears.
        heroPickUI = ui.getUI<HeroPickUI>();

        UIEventListener.Get(aiLevelBtn0).onClick = onAILevelClick;
        UIEventListener.Get(aiLevelBtn1).onClick = onAILevelClick;

        UIEventListener.Get(playerCount4).onClick = onPlayerCountClick;
        UIEventListener.Get(playerCount6).onClick = onPlayerCountClick;

        UIEventListener.Get(startBtn).onClick = onStartClick;

        for (int i = 0; i < skinButtons.Length; i++)
        {
            UIEventListener.Get(skinButtons[i].gameObject).onClick = onSkinButtonClick;
        }

        UIEventListener.Get(heroExpTip.gameObject).onHover = onHeroExpHover;

        // After a purchase, both the hero slots and the skin buttons are redrawn.
        myApp.purchaseModule.onDLCPurchaseSuccess += onDLCPurchaseSuccess;
    }

    void onDLCPurchaseSuccess()
    {
        heroPickUI.refreshHeroSlots();
        refreshSkinButtons();
    }

    void onHeroExpHover(GameObject obj, bool isOver)
    {
        if (isOver)
        {
            TipUI tipUI = ui.getUI<TipUI>();
            tipUI.targetObj = obj;
            // The tip is moved to the hovered object's world position, then shifted by -102, -56
            // in its local space.
            tipUI.transform.position = obj.transform.position;

            Vector3 pos = tipUI.transform.localPosition;
            pos.x += -102;
            pos.y += -56;
            tipUI.transform.localPosition = pos;


            tipUI.showAndSetText(getStr("ui_heroExp_tip"));
        }
        else
        {
            TipUI tipUI = ui.getUI<TipUI>();
            tipUI.hide();
        }
    }

    void onAILevelClick(GameObject obj)
    {
        if (obj == aiLevelBtn0)
        {
            myApp.lobbyModule.singleAILevel = 0;
        }
        else if (obj == aiLevelBtn1)
        {
            myApp.lobbyModule.singleAILevel = 1;
        }

        updateButtonState();
    }

    void onPlayerCountClick(GameObject obj)
    {
        if (obj == playerCount4)
        {
            myApp.lobbyModule.singlePlayerCount = 4;
        }
        else if (obj == playerCount6)
        {
            myApp.lobbyModule.singlePlayerCount = 6;
        }

        updateButtonState();
    }

    /// <summary>
    /// AI level values other than 0 or 1, and counts other than 4 or 6, leave those buttons
    /// untouched.
    /// </summary>
    void updateButtonState()
    {
        if (myApp.lobbyModule.singleAILevel == 0)
        {
            setButtonSelected(aiLevelBtn0, true);
            setButtonSelected(aiLevelBtn1, false);
        }
        else if (myApp.lobbyModule.singleAILevel == 1)
        {
            setButtonSelected(aiLevelBtn0, false);
            setButtonSelected(aiLevelBtn1, true);
        }


        if (myApp.lobbyModule.singlePlayerCount == 4)
        {
            setButtonSelected(playerCount4, true);
            setButtonSelected(playerCount6, false);
        }
        else if (myApp.lobbyModule.singlePlayerCount == 6)
        {
            setButtonSelected(playerCount4, false);
            setButtonSelected(playerCount6, true);
        }
    }

    void onStartClick(GameObject obj)
    {
        myApp.lobbyModule.startSingleMode(GameMode.single);
    }

    void onHeroSelect(HeroData heroData)
    {
        // A null hero stands for the random pick: placeholder text, empty bar, random animation
        // and a stored preference of -1.
        if (heroData == null)
        {
            nameLabel.text = getStr("ui_hero_random");
            featureLabel.text = string.Empty;
            heroExp.setValue(0);
            selectHero.namePrefix = "random_";
            selectHero.Reset();
            myApp.lobbyModule.setPreferHero(-1);
        }
        else
        {
            nameLabel.text = getStr(heroData.hero.ToString());
            featureLabel.text = getStr("ui_char_feature") + getStr(heroData.feature);

            // The feature text is placed 16 px to the right of the name's measured width, so it
            // moves with the name length.
            Vector3 pos = featureLabel.transform.localPosition;
            pos.x = nameLabel.transform.localPosition.x + UIUtility.getLabelSize(nameLabel).x + 16;
            featureLabel.transform.localPosition = pos;
            int index = heroData.index;

            float exp = myApp.playerAccount.heroExpList[index];
            // Bar fill is experience over the data's maximum; for example, 250 of 1000 gives 0.25.
            heroExp.setValue(exp / data.heroExpMax);

            // The animation uses the skin stored for this hero.
            int skinIndex = myApp.playerAccount.heroSkinArr[index];

            selectHero.namePrefix = heroData.getAnimPrefix(skinIndex);
            selectHero.Reset();

            if (index >= 0)
            {
                myApp.lobbyModule.setPreferHero(index);  // 保存选中的英雄到本地
            }
        }

        refreshSkinButtons();
    }

    protected override void onShow()
    {
        base.onShow();

        ui.getUI<MenuUI>().onReturnClick = onReturnClick;

        heroPickUI.onHeroSelect = onHeroSelect;
        heroPickUI.showRandomSlot = true;
        heroPickUI.refreshHeroSlots();

        heroPickUI.transform.localPosition = new Vector3(0, 10, 0);

        // A stored hero that can't be used falls back to hero 0; a negative index, the random
        // pick, skips the check.
        int index = myApp.playerAccount.heroIndex;
        if (index >= 0 && !myApp.purchaseModule.canUseHero(index))
        {
            myApp.playerAccount.heroIndex = index = 0;
        }
        // The slot number is the hero index plus one, so index -1 selects slot 0.
        heroPickUI.setSelectedSlot(index + 1, true);



        updateButtonState();
        refreshSkinButtons();
    }

    void onReturnClick()
    {
        myApp.lobbyModule.closeRoom();
        ui.switchPage(10);
    }

    void onSkinButtonClick(GameObject obj)
    {
        // Index of the clicked button, or 0 if none matches.
        int skinIndex = 0;
        for (int i = 0; i < skinButtons.Length; i++)
        {
            if (skinButtons[i].gameObject == obj)
            {
                skinIndex = i;
                break;
            }
        }

        int heroIndex = myApp.playerAccount.heroIndex;
        // Clicking the skin that is already chosen does nothing.
        if (myApp.playerAccount.heroSkinArr[heroIndex] != skinIndex)
        {
            myApp.playerAccount.setSkinIndex(heroIndex, skinIndex);

            refreshSkinButtons();

            // The skin is read back from the account after saving, so the animation shows what was
            // stored.
            int index = myApp.playerAccount.heroSkinArr[heroIndex];
            
            HeroData heroData = data.heroDataContainer.dataArr[heroIndex];
            selectHero.namePrefix = heroData.getAnimPrefix(index);
            selectHero.Reset();

            heroPickUI.refreshHeroSlots();
        }
    }

    void refreshSkinButtons()
    {
        int heroIndex = myApp.playerAccount.heroIndex;
        // Skin buttons are hidden for the random pick, which has a negative index.
        if (heroIndex >= 0)
        {
            skinButtonsObj.SetActive(true);
            HeroData heroData = data.heroDataContainer.dataArr[heroIndex];
            for (int i = 0; i < skinButtons.Length; i++)
            {
                // Without isPro only the first skin is usable; the others show the unlock sprite
                // and have their collider turned off.
                bool enable = myApp.isPro || i == 0;
                if (enable)
                {
                    // The sprite name is the hero name, an underscore and the skin number.
                    skinButtons[i].sprite.spriteName = heroData.hero.ToString() + "_" + i;
                    skinButtons[i].setEnable(true);
                }
                else
                {
                    skinButtons[i].sprite.spriteName = "unlock";
                    skinButtons[i].setEnable(false);
                }

                // All selections are cleared first, then the stored skin's button is marked.
                skinButtons[i].isSelected = false;
            }

            int skinIndex = myApp.playerAccount.heroSkinArr[heroIndex];
            skinButtons[skinIndex].isSelected = true;
        }
        else
        {
            skinButtonsObj.SetActive(false);
        }
    }
}
