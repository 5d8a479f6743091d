/*
 * Shows the end-of-game results screen: four hero slots in one of two layouts, a player card with
 * experience bars, and a staged series of reward tips. play reveals the slots one per second and
 * then starts perform. perform is a step machine driven by `process`: new medals, then player
 * experience with level-ups and unlocks, then hero experience, then the buttons. Each step moves
 * on directly, after a timed animation, or when newMedalTip calls onNewMedalTipDone. reset must
 * run before play so that `process` is 0 and the slots are hidden, and set fills the slots before
 * they are revealed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class FinalResultUI : MyPanel
{
    /// <summary>
    /// Indexed as [layout][slot]. Layout 0 is used when the game record has an escaper and layout 1
    /// otherwise.
    /// </summary>
    FinalResultHeroSlot[][] heroSlots;
    public FinalResultHeroSlot[] heroSlots0;
    public FinalResultHeroSlot[] heroSlots1;
    public GameObject resultsButton;
    public GameObject medalsButton;
    public GameObject exitButton;
    public Transform buttons;
    public Transform contentPane;
    public GameObject advCard;
    public FinalMedalSlot finalMedalSlotPrefab;
    FinalMedalSlot[] finalMedalSlots;
    public UILabel advNameLabel;
    public UISpriteAnimation advCharSprite;
    public UILabel advLevelLabel;
    public ValueBar advValueBar0;
    public ValueBar advValueBar1;
    public NewMedalTipUI newMedalTip;
    public GameObject medalOwnerTextObj;
    /// <summary>
    /// Filled from medalOwnerTextObj's children in start. The delayed steps in play write entries 0
    /// to 3, so at least four Text children are needed, and each heroSlots array needs as many
    /// entries as there are texts.
    /// </summary>
    [HideInInspector]
    public Text[] medalOwnerText;

    /// <summary>
    /// Writes the same owner data into both layouts, so whichever layout play picks is already
    /// filled. It expects at least four entries, and each playerIndex must index
    /// endGameRecord.playerInfos.
    /// </summary>
    public void set(FinalMetalOwenr[] metalOwner)
    {
        for (int j = 0; j < 4; j++)
        {
            PlayerInfo pinfo = myApp.endGameRecord.playerInfos[metalOwner[j].playerIndex];
            heroSlots[0][j].set(metalOwner[j].medal, metalOwner[j].type, pinfo);
            heroSlots[1][j].set(metalOwner[j].medal, metalOwner[j].type, pinfo);
        }
    }

    protected override void awake()
    {
        base.awake();

        // Built in awake so that the reset call in start can already index both layouts.
        this.heroSlots = new FinalResultHeroSlot[2][];
        this.heroSlots[0] = this.heroSlots0;
        this.heroSlots[1] = this.heroSlots1;
    }

    protected override void start()
    {
        base.start();
        this.reset();

        getEvent(this.exitButton).onClick = this.onExitClick;
        this.newMedalTip.onDone = this.onNewMedalTipDone;
        
        getEvent(this.medalsButton).onClick = this.onSwitchClick;
        getEvent(this.resultsButton).onClick = this.onSwitchClick;

        // Collected once and blanked. onHide and play clear the names again between games.
        this.medalOwnerText = medalOwnerTextObj.GetComponentsInChildren<Text>();
        for (int i = 0; i < this.medalOwnerText.Length; i++)
        {
            this.medalOwnerText[i].text = string.Empty;
        }
    }

    /// <summary>
    /// Both buttons share this handler. The medals button shows this panel's content and hides
    /// RoundResultUI, and the results button does the reverse; each branch leaves only the button
    /// for the other view visible.
    /// </summary>
    void onSwitchClick(GameObject obj)
    {
        if (obj == this.medalsButton)
        {
            this.medalsButton.SetActive(false);
            this.resultsButton.SetActive(true);
            this.contentPane.gameObject.SetActive(true);
            RoundResultUI rui = ui.getUI<RoundResultUI>();
            rui.hide();

            medalOwnerTextObj.SetActive(true);
        }
        else if (obj == this.resultsButton)
        {
            this.medalsButton.SetActive(true);
            this.resultsButton.SetActive(false);
            this.contentPane.gameObject.SetActive(false);
            RoundResultUI rui = ui.getUI<RoundResultUI>();
            rui.show();

            medalOwnerTextObj.SetActive(false);
        }
    }

    protected override void onGameStart()
    {
        base.onGameStart();
        this.reset();
    }

    protected override void onShow()
    {
        base.onShow();
        LoginBGUI loginBGUI = ui.getUI<LoginBGUI>();
        loginBGUI.showFinalBG(true);
        loginBGUI.showNow();

        this.medalOwnerTextObj.SetActive(true);
    }

    /// <summary>
    /// Undoes onShow's background, blanks the floating names and hides RoundResultUI so that it
    /// does not stay on screen after this panel closes.
    /// </summary>
    protected override void onHide()
    {
        base.onHide();
        LoginBGUI loginBGUI = ui.getUI<LoginBGUI>();
        loginBGUI.showFinalBG(false);
        for (int i = 0; i < this.medalOwnerText.Length; i++)
        {
            this.medalOwnerText[i].text = string.Empty;
        }

        RoundResultUI rui = ui.getUI<RoundResultUI>();
        rui.hide();
    }

    /// <summary>
    /// Returns the panel to its pre-play state: the content view is shown, all slots and buttons
    /// are hidden, and the avatar is loaded with the equipped skin. The sprite gets the prefix plus
    /// "01" as its first frame, and the animation gets the prefix alone. Setting `process` to 0
    /// makes the next perform call start at the medals step.
    /// </summary>
    public void reset()
    {
        this.contentPane.localPosition = Vector3.zero;
        this.contentPane.gameObject.SetActive(true);

        for (int i = 0; i < 4; i++)
        {
            this.heroSlots[0][i].gameObject.SetActive(false);
            this.heroSlots[1][i].gameObject.SetActive(false);
        }
        this.buttons.gameObject.SetActive(false);
        
        this.advNameLabel.text = myApp.playerAccount.userName;
        if (myApp.endGameRecord.myHeroData != null)
        {
            HeroData hd = myApp.endGameRecord.myHeroData;
            int skinIndex = myApp.playerAccount.heroSkinArr[hd.index];

            UISprite charSprite = this.advCharSprite.GetComponent<UISprite>();
            if (charSprite)
            {
                charSprite.spriteName = hd.getAnimPrefix(skinIndex) + "01";
                charSprite.MakePixelPerfect();
            }
            this.advCharSprite.namePrefix = hd.getAnimPrefix(skinIndex);
        }

        this.medalsButton.SetActive(false);
        this.resultsButton.SetActive(true);
        
        this.advCard.SetActive(false);
        this.process = 0;
    }

    void onExitClick(GameObject obj)
    {
        RoundResultUI rui = ui.getUI<RoundResultUI>();
        rui.hide();

        this.hide();
        // Tutorial-with-robot and single modes close the room. Every other mode returns to the
        // lobby.
        if (myApp.gameMode == GameMode.tutorSoloRobot || myApp.gameMode == GameMode.single)
        {
            myApp.lobbyModule.closeRoom();
        }else
        {
            myApp.lobbyModule.backToLobby();
        }
        this.soundMod.playMusic("music_menu");
    }
    
    /// <summary>
    /// Current step of perform: 0 medals, 1 player experience, 2 hero experience, 3 buttons.
    /// </summary>
    int process = 0;
    public void play()
    {
        int layout = 0;
        if (myApp.endGameRecord.hasEscaper)
        {
            layout = 0;
        }
        else
        {
            layout = 1;
        }
        // Each floating name is placed over its slot's username label by converting the label's
        // world position through the UI camera into a screen point.
        for (int i = 0; i < this.medalOwnerText.Length; i++)
        {
            Vector3 wPos = UICamera.currentCamera.WorldToScreenPoint(this.heroSlots[layout][i].usernameLabel.transform.position);
            this.medalOwnerText[i].rectTransform.anchoredPosition = wPos;
            this.medalOwnerText[i].text = string.Empty;
        }

        // Slots appear at 2, 3, 4 and 5 seconds, each with its name. At 6 seconds the card appears
        // and perform starts the reward steps.
        this.invoke(delegate
        {
            this.heroSlots[layout][0].gameObject.SetActive(true);
            this.medalOwnerText[0].text = this.heroSlots[layout][0].username;
        }, 2.0f);

        this.invoke(delegate
        {
            this.heroSlots[layout][1].gameObject.SetActive(true);
            this.medalOwnerText[1].text = this.heroSlots[layout][1].username;
        }, 3.0f);

        this.invoke(delegate
        {
            this.heroSlots[layout][2].gameObject.SetActive(true);
            this.medalOwnerText[2].text = this.heroSlots[layout][2].username;
        }, 4.0f);

        this.invoke(delegate
        {
            this.heroSlots[layout][3].gameObject.SetActive(true);
            this.medalOwnerText[3].text = this.heroSlots[layout][3].username;
        }, 5.0f);

        this.invoke(delegate
        {
            this.advCard.SetActive(true);
            perform();
        }, 6.0f);

        // getPlayerLevel returns the level and rewrites exp by reference, and that exp is then
        // shown against the level's cap. At the last level of the table the bar is drawn full
        // using the second-to-last cap: with 10 entries and level 9, exp and expMax both become
        // entry 8.
        int exp = MyApp.instance.playerAccount.playerExpFrom;
        int level = MyApp.instance.playerAccount.getPlayerLevel(ref exp);
        int expMax = data.playerLevelExpMax[level];
        if (level == data.playerLevelExpMax.Length - 1)
        {
            exp = expMax = data.playerLevelExpMax[data.playerLevelExpMax.Length - 2];
        }
        this.advValueBar0.setValue(exp, expMax);
        this.advLevelLabel.text = "LV." + level;
        
        int heroExpFrom = MyApp.instance.playerAccount.heroExpFrom;
        this.advValueBar1.setValue(heroExpFrom, data.heroExpMax);

    }

    void onNewMedalTipDone()
    {
        perform();
    } 

    void perform()
    {
        // Sums the delays of the steps scheduled in one call, so each later step starts when the
        // previous animation ends.
        float time = 0;
        
        // Queues every new medal. With none it calls itself at once to reach step 1; otherwise
        // newMedalTip's onDone resumes the chain.
        if (process == 0)
        {
            process = 1;

            for (int i = 0; i < MyApp.instance.endGameRecord.addMedals.Count; i++)
            {
                DungeonMedal medal = MyApp.instance.endGameRecord.addMedals[i];
                this.newMedalTip.add(NewMedalType.medal, medal);
            }

            if (MyApp.instance.endGameRecord.addMedals.Count == 0)
            {
                this.perform();
            }
            else
            {
                this.newMedalTip.show();
            }
        }
        else if (process == 1)
        {
            process = 2;

            int expFrom = MyApp.instance.playerAccount.playerExpFrom;
            int expTo = MyApp.instance.playerAccount.playerExpTo;
            int levelFrom = MyApp.instance.playerAccount.getPlayerLevel(ref expFrom);
            int levelTo = MyApp.instance.playerAccount.getPlayerLevel(ref expTo);

            // Within one level the bar sweeps for the gained share of that level's cap, in
            // seconds. For example, a cap of 200 and a gain from 50 to 150 give t = 0.5, and the
            // next step runs 0.5 s later. At the last level no animation plays.
            if (levelFrom == levelTo)
            {
                //same level
                if (levelFrom < data.playerLevelExpMax.Length - 1)
                {
                    int currExp = (int)data.playerLevelExpMax[levelFrom];
                    float t = ((expTo - expFrom) / (float)currExp) * 1.0f;
                    this.advValueBar0.setValueAnim(expFrom, expTo, currExp, t);

                    this.invoke(perform, t);
                }
                else
                {
                    this.perform();
                }
            }
            else
            {
                //diff level
                int advLevel = levelTo - levelFrom - 1;
                // advLevel counts the whole levels passed through. From level 2 at 30 of 100 to
                // level 5, the bar first fills level 2 in 0.7 s. Levels 3 and 4 then each take a 1
                // s full sweep, starting at 0.7 and 1.7, and level 5 starts at 2.7.
                int currLevel = (int)levelFrom;
                int currLevelMax = data.playerLevelExpMax[(int)currLevel];

                float t = ((currLevelMax - expFrom) / (float)currLevelMax) * 1.0f;
                this.advValueBar0.setValueAnim(expFrom, currLevelMax, currLevelMax, t);
                time += t;

                for (int i = 0; i < advLevel; i++)
                {
                    // The index is copied because each delegate runs later, after the loop has
                    // finished.
                    int _i = i;
                     this.invoke(delegate
                     {
                         currLevel = levelFrom + _i + 1;
                         currLevelMax = data.playerLevelExpMax[(int)currLevel];
                         this.advValueBar0.setValueAnim(0, currLevelMax, currLevelMax, 1.0f);

                         this.advLevelLabel.text = "LV." + currLevel;

                     }, time);

                     time++;
                }

                // If the final level is below the last one, the bar animates from 0 to expTo
                // within that level. At the last level only the label changes, to the top index.
                if (levelTo < data.playerLevelExpMax.Length - 1)
                {
                    t = ((expTo) / (float)currLevelMax) * 1.0f;
                    this.invoke(delegate
                    {
                        currLevel = levelTo;
                        currLevelMax = data.playerLevelExpMax[(int)currLevel];
                        t = ((expTo) / (float)currLevelMax) * 1.0f;
                        this.advValueBar0.setValueAnim(0, expTo, currLevelMax, t);

                        this.advLevelLabel.text = "LV." + currLevel;

                    }, time);
                    time += t;
                }
                else
                {
                    this.invoke(delegate
                    {
                        this.advLevelLabel.text = "LV." + (data.playerLevelExpMax.Length - 1);

                    }, time);
                }

                // Runs once the bar work is done. It queues store goods and emotions whose unlock
                // level lies in (levelFrom, levelTo]; going from 2 to 5 unlocks levels 3, 4 and 5.
                // With nothing queued it moves straight to step 2.
                this.invoke(delegate
                {
                    StoreGoodData goodData = data.storeGoodContainer.getDefaultGoodData();
                    StoreGood[] newGoods = goodData.allList;
                    for (int i = 0; i < newGoods.Length; i++)
                    {
                        StoreGood good = newGoods[i];
                        if (good.unlockLevel > levelFrom && good.unlockLevel <= levelTo)
                        {
                            this.newMedalTip.add(NewMedalType.item, good);
                        }
                    }

                    for (int i = 0; i < data.emotionName.Length; i++)
                    {
                        string emName = data.emotionName[i];
                        if (data.emotionLevel[i] > levelFrom && data.emotionLevel[i] <= levelTo)
                        {
                            this.newMedalTip.add(NewMedalType.emotion, emName);
                        }
                    }

                    if (this.newMedalTip.getCount() == 0)
                    {
                        this.perform();
                    }
                    else
                    {
                        this.newMedalTip.show();
                    }

                }, time);
            }
        }
        else if (process == 2)
        {
            // The hero bar sweeps for the gained share of heroExpMax, in seconds.
            process = 3;

            int expFrom = MyApp.instance.playerAccount.heroExpFrom;
            int expTo = MyApp.instance.playerAccount.heroExpTo;
            float t = ((expTo - expFrom) / (float)data.heroExpMax) * 1.0f;
            this.advValueBar1.setValueAnim(expFrom, expTo, data.heroExpMax, t);
            time += t;
            // Fires only when hero experience rose and landed exactly on the cap. Negative emotion
            // levels are hero-specific, with -level-1 giving the hero index: -1 means hero 0 and
            // -3 means hero 2. Only the current hero's emotions are queued.
            if (expFrom != expTo && expTo == data.heroExpMax)
            {
                invoke(delegate
                {
                    for (int i = 0; i < data.emotionName.Length; i++)
                    {
                        string emName = data.emotionName[i];
                        if (data.emotionLevel[i] < 0)
                        {
                            Debug.Log("BB:" + MyApp.instance.playerAccount.currHeroIndex);
                            if (-data.emotionLevel[i] - 1 == MyApp.instance.playerAccount.currHeroIndex)
                            {
                                this.newMedalTip.add(NewMedalType.emotion, emName);
                            }
                        }
                    }

                    newMedalTip.show();

                }, time);
            }
            else
            {
                perform();
            }
        }
        else if (process == 3)
        {
            this.invoke(delegate
            {
                this.buttons.gameObject.SetActive(true);
            }, 0.5f);
        }
    }
}
