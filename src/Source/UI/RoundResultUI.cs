/*
 * Shows the ranking table after each round and at the end, with the local player's money
 * breakdown, and lets the viewer switch between rounds. onGameStart builds one RoundResultSlot per
 * player. refreshRank then picks the round, its rank order and the header texts, and stores them
 * in fields that sortRank reads to fill the slots. perfromMoneyLabel builds money slots from the
 * RoundResult that refreshRank chose. onBackMarket animates that breakdown and later shows the
 * switch buttons, whose clicks redraw both parts without animation. Data comes from the live game
 * when myGame is set, otherwise from myApp.endGameRecord.
 */
using UnityEngine;

public class RoundResultUI : MyPanel
{
    public Transform content;
    public UILabel bigTitle;
    public UILabel damageLabel;
    public UILabel moneyLabel;
    public UILabel foodLabel;
    public UILabel rankBonusLabel;
    public RoundResultSlot slotPrefab;
    public UIGrid slotContainer;
    /// <summary>
    /// One slot per player, created in onGameStart; sortRank writes slots 0 to n-1, so there must
    /// be at least as many slots as entries in the list it sorts.
    /// </summary>
    RoundResultSlot[] slotArr;

    public ResultMoneySlot moneySlotPrefab;
    public UILabel moneyTotalLabel;
    public UISprite moneyIcon;
    public Transform moneyTrans;
    /// <summary>
    /// Set by refreshRank from the round's level data and read by sortRank and perfromMoneyLabel to
    /// pick the boss layout.
    /// </summary>
    bool isBossLevel;

    public GameObject moneyGrid;
    /// <summary>
    /// The self player's result chosen by refreshRank; perfromMoneyLabel builds nothing while it is
    /// null.
    /// </summary>
    RoundResult currPlayerResults;
    /// <summary>
    /// Null for the final and last-round views, which have no money breakdown; otherwise four slots
    /// in breakdown order.
    /// </summary>
    ResultMoneySlot[] moneySlots;

    public UIGrid buttonContainer;
    public GameObject buttonPrefab;
    /// <summary>
    /// Six switch buttons made once in start and reused; showButton decides how many are visible.
    /// </summary>
    GameObject[] buttons;

    /// <summary>
    /// Round being shown; a negative value means the final results.
    /// </summary>
    public int currRound;
    /// <summary>
    /// Number of round buttons; when showFinalResults is set, one extra button for the final
    /// results follows them.
    /// </summary>
    public int showButtonCount;
    public bool showFinalResults;

    public UILabel lastRoundTimeLabel;

    Vector3 bigTitleScale;

    public GameObject rankSortBtn;
    public GameObject playerSortBtn;

    /// <summary>
    /// isSortByRank is the chosen order and lastSortByRank the order last applied, so clicking the
    /// button that is already active does nothing.
    /// </summary>
    bool isSortByRank;
    bool lastSortByRank;

    /// <summary>
    /// Copied in by refreshRank together with isFinalResults and isLastRound, because sortRank
    /// reads only these fields.
    /// </summary>
    PlayerInfo[] rankList;
    PlayerInfo[] playerInfos;
    bool isFinalResults;
    bool isLastRound;

    protected override void start()
    {
        dontChangePanelAlpha = true;

        base.start();

        clearContainer(slotContainer);
        clearContainer(buttonContainer);

        // Buttons start hidden; showButton enables and labels the first few.
        buttons = new GameObject[6];
        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject tempObj = Object.Instantiate(buttonPrefab) as GameObject;
            tempObj.transform.SetParent(buttonContainer.transform);
            tempObj.transform.localScale = Vector3.one;
            tempObj.SetActive(false);
            UIEventListener.Get(tempObj).onClick = onSwitchButtonClick;
            buttons[i] = tempObj;
        }

        // Places the row 60 px below the top edge; showButton later also shifts it left to centre
        // the visible buttons.
        buttonContainer.transform.localPosition = new Vector3(0, Screen.height / 2 - 60);

        myApp.onLanguageChange += onLanguageChange;

        // Kept so the title can be reset to this scale after a language change and after layout in
        // onGameStart.
        bigTitleScale = bigTitle.transform.localScale;

        // The sort order is restored from save data and defaults to rank order.
        lastSortByRank = isSortByRank = save.read<bool>("isSortByRank", true);
        refreshRankBtn();
        UIEventListener.Get(rankSortBtn).onClick = onSortBtnClick;
        UIEventListener.Get(playerSortBtn).onClick = onSortBtnClick;
    }
    void onSortBtnClick(GameObject obj)
    {
        if (rankSortBtn == obj)
        {
            isSortByRank = true;

        }
        else
        {
            isSortByRank = false;
        }

        // Re-sorts and saves only when the chosen order has changed.
        if (lastSortByRank != isSortByRank)
        {
            refreshRankBtn();
            sortRank();
            save.write("isSortByRank", isSortByRank);
        }

        lastSortByRank = isSortByRank;
    }
    void refreshRankBtn()
    {

        UISprite rankSortBtnSprite = rankSortBtn.GetComponentInChildren<UISprite>();
        UISprite playSortBtnSprite = playerSortBtn.GetComponentInChildren<UISprite>();

        if (isSortByRank)
        {
            rankSortBtnSprite.enabled = true;
            playSortBtnSprite.enabled = false;
        }
        else
        {
            rankSortBtnSprite.enabled = false;
            playSortBtnSprite.enabled = true;
        }
    }

    void onLanguageChange()
    {
        bigTitle.transform.localScale = bigTitleScale;
    }

    protected override void onGameEnd()
    {
        base.onGameEnd();
    }

    protected override void onGameStart()
    {
        base.onGameStart();

        // The panel is shown at alpha 0 while the slots are built, so the layout happens on an
        // active panel without being seen.
        if (!isShow)
        {
            show();
        }

        panel.alpha = 0;
        int playerCount = myGame.playerInfos.Length;
        slotArr = new RoundResultSlot[playerCount];
        clearContainer(slotContainer);
        for (int i = 0; i < playerCount; i++)
        {
            RoundResultSlot slotObj = Object.Instantiate(slotPrefab) as RoundResultSlot;
            slotObj.setIndex(i);
            slotObj.setParent(slotContainer);
            slotObj.panel.alpha = 0;
            slotArr[i] = slotObj;
        }
        slotContainer.Reposition();
        // The money block and close button sit below the table, one cell height per player; with a
        // cell height of 40 and 4 players they land at y -372 and -440.
        moneyTrans.transform.localPosition = new Vector3(0, -212 - slotContainer.cellHeight * playerCount, 0);

        closeButton.transform.localPosition = new Vector3(0, -280 - slotContainer.cellHeight * playerCount, 0);

        // After 0.5 s the content is moved up by half the table height plus 140 (220 in the
        // example above). The title scale is restored, the panel hidden and all alphas set back to
        // 1, so a later show() displays it fully laid out.
        invoke(() =>
        {
            content.transform.localPosition = new Vector3(0, slotContainer.cellHeight * playerCount / 2 + 200 - 60, 0);

            // 使面板原始位置为0，0的像素坐标。
            NGUITools.MakePixelPerfect(transform);

            bigTitle.transform.localScale = bigTitleScale;

            hide();
            slotContainer.Reposition();
            for (int i = 0; i < slotArr.Length; i++) { slotArr[i].panel.alpha = 1; }
            panel.alpha = 1;
        }, 0.5f);

        showFinalResults = false;
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetActive(false);
        }
    }

    public void onBackMarket()
    {
        // Animated breakdown; the total fades in after 4.5 s, before the buttons appear at 5 s.
        perfromMoneyLabel(true);
        invoke(() =>
        {
            showButton();

            // For a robot player the round is marked done here, with the same call onCloseClick
            // makes.
            if (myGame && myGame.player && myGame.player.isRobot)
            {
                myGame.ruleModule.onRankResultDone();
            }

        }, 5f);
    }

    public void showButton()
    {
        // Example: showButtonCount 5 with showFinalResults gives 6 visible buttons. Buttons 0 to 3
        // get ui_result_btn_0 to 3, button 4 the last-round text and button 5 the final text.
        int count = showButtonCount;
        if (showFinalResults) { count++; }

        for (int i = 0; i < buttons.Length; i++)
        {
            if (i < count)
            {
                buttons[i].SetActive(true);
                UILabel label = buttons[i].GetComponentsInChildren<UILabel>(true)[0];
                if (label)
                {
                    if (showFinalResults && i >= count - 2)
                    {
                        if (i == count - 1)
                        {
                            label.text = getStr("ui_result_btn_final");
                        }
                        else if (i == count - 2)
                        {
                            label.text = getStr("ui_result_btn_last");
                        }
                    }
                    else
                    {
                        label.text = getStr("ui_result_btn_" + i);
                    }
                }
            }
            else
            {
                buttons[i].SetActive(false);
            }
        }
        // Shifts the row left by half the span of the visible buttons at 160 px each; for example,
        // 6 buttons give x -400.
        buttonContainer.transform.localPosition = new Vector3(-(count - 1) * 160 * 0.5f, Screen.height / 2 - 60);
        buttonContainer.repositionNow = true;

        // The close button is shown only while there is no final results button.
        if (!showFinalResults)
        {
            closeButton.gameObject.SetActive(true);
        }
        else
        {
            closeButton.gameObject.SetActive(false);
        }
    }

    public void refreshRank(int _currRound, bool showAnim = true)
    {
        currRound = _currRound;
        // These locals shadow the fields of the same names until they are copied in further down.
        bool isFinalResults = currRound < 0;

        int roundCount;
        // Without a live game, the stored end game record supplies round count, players, rank
        // lists and level data.
        if (myGame)
        {
            roundCount = myGame.ruleModule.roundCount;
        }
        else
        {
            roundCount = myApp.endGameRecord.roundCount;
        }

        bool isLastRound = currRound == roundCount - 1;

        if (!isFinalResults)
        {
            bigTitle.text = getStr("ui_roundResult_title");
        }
        else
        {
            bigTitle.text = getStr("ui_roundResult_final");
        }

        PlayerInfo[] currPlayerInfos = null;
        PlayerInfo[] currRankList = null;

        if (myGame)
        {
            currPlayerInfos = myGame.playerInfos;
        }
        else
        {
            currPlayerInfos = myApp.endGameRecord.playerInfos;
        }
        // For the last round and the final view, the player list order itself serves as the rank
        // order; other rounds use the stored per-round list.
        if (isLastRound || isFinalResults)   // 最后排名
        {
            currRankList = currPlayerInfos;
        }
        else
        {
            if (myGame)
            {
                currRankList = myGame.ruleModule.allRankList[currRound];
            }
            else
            {
                currRankList = myApp.endGameRecord.allRankList[currRound];
            }
        }

        // Takes the first player marked isSelf; its record supplies the money breakdown.
        PlayerInfo selfInfo = null;
        for (int i = 0; i < currPlayerInfos.Length; i++)
        {
            if (currPlayerInfos[i].isSelf)
            {
                selfInfo = currPlayerInfos[i];
                break;
            }
        }

        // Final results have no level, so they never use the boss layout.
        isBossLevel = false;
        if (!isFinalResults)
        {
            MapLevelData lvData;
            if (myGame)
            {
                lvData = myGame.ruleModule.levelDataList[currRound];
            }
            else
            {
                lvData = myApp.endGameRecord.levelDataList[currRound];
            }
            isBossLevel = lvData.rankType == RankType.bossScore;
        }

        // The last round is checked before the boss case and uses its own captions with no rank
        // bonus caption.
        if (isLastRound)      // 最后一轮的字是圣物
        {
            damageLabel.text = getStr("str_roundResult_damage");
            moneyLabel.text = getStr("str_roundResult_altarCount");
            rankBonusLabel.text = string.Empty;
        }
        else
        {
            if (isBossLevel)   // 大boss关的样式
            {
                damageLabel.text = getStr("str_roundResult_damageToBoss");
                moneyLabel.text = getStr("str_roundResult_bossScore");
                rankBonusLabel.text = getStr("str_roundResult_rankMoney");
            }
            else if (isFinalResults)
            {
                damageLabel.text = getStr("str_roundResult_damage");
                moneyLabel.text = getStr("str_roundResult_money");
                rankBonusLabel.text = getStr("str_roundResult_jellyAndBox");
            }
            else     // 普通关的样式
            {
                damageLabel.text = getStr("str_roundResult_damage");
                moneyLabel.text = getStr("str_roundResult_money");
                rankBonusLabel.text = getStr("str_roundResult_rankMoney");
            }
        }

        // Stored before sortRank runs, since sortRank reads these fields and not the locals.
        rankList = currRankList;
        playerInfos = currPlayerInfos;
        this.isFinalResults = isFinalResults;
        this.isLastRound = isLastRound;

        sortRank();

        if (!isFinalResults)
        {
            currPlayerResults = selfInfo.record.roundResults[currRound];
        }
        else
        {
            currPlayerResults = selfInfo.record.finalResults;
        }

        // 隐藏总金钱文本
        Color targetColor = moneyTotalLabel.color;
        targetColor.a = 0;
        moneyTotalLabel.color = targetColor;
        moneyIcon.color = targetColor;

        // 重置
        if (moneySlots != null)
        {
            for (int i = 0; i < moneySlots.Length; i++)
            {
                Color color = targetColor;

                moneySlots[i].color = color;
                moneySlots[i].targetColor = color;
            }
        }

        // Without animation, as after a switch button click, the buttons keep their current state.
        if (showAnim)
        {
            closeButton.gameObject.SetActive(false);
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].SetActive(false);
            }
        }


        if (isLastRound)
        {
            if (myApp.endGameRecord.hasEscaper)
            {
                // Time left is 300 minus the recorded timeCount, shown from getMinSec's three
                // parts as min:ss'xx; a timeCount of 180 leaves 120.
                float timeLeft = 300 - myApp.endGameRecord.timeCount;

                int min, sec, sec100;
                MyUtility.getMinSec(timeLeft, out  min, out sec, out sec100);
                string timeStr = string.Format("{0}:{1:00}'{2:00}", min, sec, sec100);
                lastRoundTimeLabel.text = string.Format(getStr("ui_roundResult_escapeTime"), timeStr);
            }
            else
            {
                lastRoundTimeLabel.text = getStr("ui_roundResult_noEscaper");
            }
        }
        else
        {
            lastRoundTimeLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Fills slot i with the i-th player of the chosen order and passes that player's position in
    /// rankList as the rank, so the rank numbers stay the same whichever order is shown.
    /// </summary>
    void sortRank()
    {
        PlayerInfo[] playerInfos;
        if ( isSortByRank)
        {
            playerInfos = this.rankList;
        }
        else
        {
            playerInfos = this.playerInfos;
        }
        for (int i = 0; i < playerInfos.Length; i++)
        {
            PlayerInfo info = playerInfos[i];

            RoundResult roundResult;
            if (!isFinalResults)
            {
                roundResult = info.record.roundResults[currRound];
            }
            else
            {
                roundResult = info.record.finalResults;
            }

            // Stays 0 if the player is not in rankList; if the player is listed twice, the last
            // position wins.
            int rankIndex = 0;
            for (int j = 0; j < rankList.Length; j++)
            {
                if (playerInfos[i] == rankList[j])
                {
                    rankIndex = j;
                }
            }
            slotArr[i].set(rankIndex, info, roundResult, isBossLevel, isLastRound, isFinalResults);
        }
    }

    /// <summary>
    /// Rebuilds the self player's breakdown under moneyGrid. With showAnim, slots get order indices
    /// 0 to 3 (otherwise -1) and the total fades in after 4.5 s instead of at once.
    /// </summary>
    void perfromMoneyLabel(bool showAnim)
    {
        clearContainer(moneyGrid);

        if (currPlayerResults == null) { return; }

        // Recomputed from currRound rather than read from the fields.
        bool isFinalResults = currRound < 0;
        int roundCount;
        if (myGame)
        {
            roundCount = myGame.ruleModule.roundCount;
        }
        else
        {
            roundCount = myApp.endGameRecord.roundCount;
        }
        bool isLastRound = currRound == roundCount - 1;

        Color targetColor = moneyTotalLabel.color;

        RoundResult selfResult = currPlayerResults;

        float fromX = 0;
        float posY = 0;
        targetColor.a = 1;

        // Final and last-round views get no breakdown, and their total label and icon stay
        // transparent.
        if (isFinalResults || isLastRound)
        {
            moneySlots = null;
        }
        else if (isBossLevel)
        {
            moneySlots = new ResultMoneySlot[4];

            // Four slots 64 apart starting at -4*64/2-20 = -148 sit at -148, -84, -20 and 44, and
            // fromX ends at 108.
            fromX = -moneySlots.Length * 64 * 0.5f - 20;
            for (int i = 0; i < moneySlots.Length; i++)
            {
                ResultMoneySlot slot = Instantiate(moneySlotPrefab) as ResultMoneySlot;
                slot.setParent(moneyGrid);
                moneySlots[i] = slot;
                slot.transform.localPosition = new Vector3(fromX, posY);
                slot.targetColor = targetColor;

                fromX += 64;
            }

            // The boss layout differs from the normal one only in the second slot's caption.
            moneySlots[0].set(selfResult.damageMoney, getStr("ui_roundResult_battleBonus"), "+", showAnim ? 0 : -1);
            moneySlots[1].set(selfResult.jellyMoney, getStr("ui_roundResult_bossBonus"), "+", showAnim ? 1 : -1);
            moneySlots[2].set(selfResult.otherMoney, getStr("ui_roundResult_otherBonus"), "+", showAnim ? 2 : -1);
            moneySlots[3].set(selfResult.rankMoney, getStr("ui_roundResult_rankBonus"), "=", showAnim ? 3 : -1);

            // The total shown is earnedMoney plus rankMoney.
            moneyTotalLabel.text = (selfResult.earnedMoney + selfResult.rankMoney) + (string.Empty);

        }
        else
        {
            moneySlots = new ResultMoneySlot[4];

            fromX = -moneySlots.Length * 64 * 0.5f - 20;
            for (int i = 0; i < moneySlots.Length; i++)
            {
                ResultMoneySlot slot = Instantiate(moneySlotPrefab) as ResultMoneySlot;
                slot.setParent(moneyGrid);
                moneySlots[i] = slot;
                slot.transform.localPosition = new Vector3(fromX, posY);
                slot.targetColor = targetColor;

                fromX += 64;
            }

            moneySlots[0].set(selfResult.damageMoney, getStr("ui_roundResult_battleBonus"), "+", showAnim ? 0 : -1);
            moneySlots[1].set(selfResult.jellyMoney, getStr("ui_roundResult_monsterBonus"), "+", showAnim ? 1 : -1);
            moneySlots[2].set(selfResult.otherMoney, getStr("ui_roundResult_otherBonus"), "+", showAnim ? 2 : -1);
            moneySlots[3].set(selfResult.rankMoney, getStr("ui_roundResult_rankBonus"), "=", showAnim ? 3 : -1);
            moneyTotalLabel.text = (selfResult.earnedMoney + selfResult.rankMoney) + (string.Empty);
        }
        // The total label starts 16 px left of the next free slot position (92 after four slots,
        // -16 with none), and the icon follows 4 px after the label's scaled width.
        fromX -= 16;

        Bounds bd = NGUIMath.CalculateRelativeWidgetBounds(moneyTotalLabel.transform);
        float labelLen = bd.size.x * moneyTotalLabel.transform.localScale.x;
        Vector3 pos = moneyTotalLabel.transform.localPosition;
        pos.x = fromX;
        moneyTotalLabel.transform.localPosition = pos;

        pos = moneyIcon.transform.localPosition;
        pos.x = fromX + labelLen + 4;
        moneyIcon.transform.localPosition = pos;

        NGUITools.MakePixelPerfect(moneyTrans);


        if (!isFinalResults && !isLastRound)
        {
            // Fades the total back in with its own colour at full alpha, and the icon as plain
            // white.
            invoke(() =>
            {
                moneyTotalLabel.color = targetColor;
                moneyIcon.color = Color.white;
            }, showAnim ? 4.5f : 0);
        }
    }

    public override void onCloseClick(GameObject obj)
    {
        base.onCloseClick(obj);

        // Only a live game is told that the result screen is done.
        if (myGame)
        {
            myGame.ruleModule.onRankResultDone();
        }
    }

    public void onSwitchButtonClick(GameObject obj)     // 切换显示的排名界面
    {
        int count = showButtonCount;
        if (showFinalResults)
        {
            count++;
        }

        // Stays 0 if obj is not one of the visible buttons.
        int index = 0;
        for (int i = 0; i < count; i++)
        {
            if (buttons[i] == obj)
            {
                index = i;
                break;
            }
        }

        // The button after the round buttons is the final results button and maps to round -1;
        // with showButtonCount 5, button 5 gives -1.
        if (index == showButtonCount)
        {
            index = -1;
        }

        // Redraws without animation, so the buttons stay visible.
        refreshRank(index, false);
        perfromMoneyLabel(false);
    }
}
