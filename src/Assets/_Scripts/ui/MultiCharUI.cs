/*
 * Multiplayer hero pick page. On show, it claims the menu's return callback and the shared
 * HeroPickUI's selection callback, turns on the random slot and reselects the account's hero.
 * onHeroSelect shows the chosen hero's name, feature, experience and animation, and tells
 * lobbyModule the preferred hero, with -1 for random. onStartCountdown disables the buttons and
 * updates a countdown message once per second.
 */
using UnityEngine;

public class MultiCharUI : MyPanel
{
    private HeroPickUI heroPickUI;

    public UILabel nameLabel;
    public UILabel featureLabel;
    public ValueBar heroExp;

    private HeroSlot[] slotArr;

    private float scrollDir;
    private float scrollPaneY;

    public UISpriteAnimation selectHero;

    public GameObject match4Btn;
    public GameObject match6Btn;

    public UILabel msgLabel;
    public GameObject cancelBtn;

    protected override void start()
    {
        base.start();

        heroPickUI = ui.getUI<HeroPickUI>();

        getEvent(match4Btn).onClick = onConfirmClick;
        getEvent(match6Btn).onClick = onConfirmClick;
        getEvent(cancelBtn).onClick = onCancelClick;

        msgLabel.gameObject.SetActive(false);
        cancelBtn.gameObject.SetActive(false);
    }

    protected override void onShow()
    {
        base.onShow();

        ui.getUI<MenuUI>().onReturnClick = onReturnClick;

        heroPickUI.onHeroSelect = onHeroSelect;
        heroPickUI.showRandomSlot = true;
        heroPickUI.refreshHeroSlots();

        // The slot index is the account's heroIndex plus one.
        heroPickUI.setSelectedSlot(myApp.playerAccount.heroIndex + 1, true);

        // The six-player match button is disabled every time the page is shown.
        setButtonEnabled(match6Btn, false);
    }

    protected override void update()
    {
        base.update();
    }

    private void onHeroSelect(HeroData heroData)
    {
        // A null selection means random: the name is set, the feature cleared, experience set to
        // 0, random animation frames used and -1 given as the preferred hero.
        if (heroData == null) {
            nameLabel.text = "隨機";
            featureLabel.text = string.Empty;
            heroExp.setValue(0);
            selectHero.namePrefix = "random_";
            selectHero.Reset();

            myApp.lobbyModule.setPreferHero(-1);
        } else {
            nameLabel.text = getStr(heroData.hero.ToString());
            featureLabel.text = getStr("ui_char_feature") + getStr(heroData.feature);

            Vector3 lPos = featureLabel.transform.localPosition;
            // Places the feature label 16 units right of the name label's measured width: a name
            // at x 100 with width 80 puts it at 196.
            lPos.x = nameLabel.transform.localPosition.x + UIUtility.getLabelSize(nameLabel).x + 16;
            featureLabel.transform.localPosition = lPos;

            int heroIndex = heroData.index;

            // Float division, so the bar gets the fraction of heroExpMax reached.
            float heroExp = myApp.playerAccount.heroExpList[heroIndex];
            this.heroExp.setValue(heroExp / data.heroExpMax);
            selectHero.namePrefix = heroData.getAnimPrefix(0);
            selectHero.Reset();

            // The preferred hero is only sent for a non-negative index.
            if (heroIndex >= 0) {
                myApp.lobbyModule.setPreferHero(heroIndex);
            }
        }


    }

    private void onConfirmClick(GameObject obj)
    {
    }

    private void onCancelClick(GameObject obj)
    {
        myApp.lobbyModule.stopQuickMatch();

    }

    private void onReturnClick()
    {

    }

    private void onReturnCheck(bool result)
    {
        // On a yes answer, stops quick matching and goes back to the SCENE_MODE2 page.
        if (result) {
            myApp.lobbyModule.stopQuickMatch();

            ui.switchPage(PageType.SCENE_MODE2);   
        }
    }

    public void onStartCountdown()
    {
        countdownCount = 3;
        // Starts at 3. Successive calls show 3, 2, 1 and 0, play the join sound for 3, 2 and 1,
        // and cancel themselves once the count drops to -1.
        invoke(updateCountdonw, 0.0f, 1.0f);

        setButtonEnabled(match4Btn, false);
        setButtonEnabled(match6Btn, false);
        setButtonEnabled(cancelBtn, false);
    }

    private int countdownCount;

    private void updateCountdonw()
    {
        cancelBtn.gameObject.SetActive(false);
        msgLabel.text = "遊戲即將開始..." + countdownCount;

        if (countdownCount > 0) {
            NGUITools.PlaySound(data.joinSound);
        }

        countdownCount--;

        if (countdownCount <= -1) {
            cancelInvoke(updateCountdonw);
        }
    }

    private bool lastIsQuickMatch;
    private bool lastIsInQMRoom;
}
