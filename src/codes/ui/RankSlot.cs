/*
 * One row of the in-game leaderboard for a single player. setPlayerInfo fixes the row's look: the
 * player's own row is coloured with rankColor[0], and other rows hide their rank number. set shows
 * either ready status or the rank value for the level's rankType, and picks the hover tip key.
 * setPosY tweens the row into place and refreshes the rank number halfway through the move, and
 * onHover shows or hides the shared TipUI.
 */
using UnityEngine;

public class RankSlot : UIBase
{
    public Color otherBGColor;
    public Color selfBGColor;
    public UISprite bg;
    public UISprite selfBg;
    public UISprite rect;
    public UISprite crown;
    public UILabel rankText;
    public UILabel nameText;
    public UILabel valueText;
    public UIPanel panel;
    public Animator popEffect;

    

    public ValueBar valueBar;

    public Color[] rankColor;
    public string[] crownImg;

    /// <summary>
    /// Starts at infinity so the first setPosY always tweens.
    /// </summary>
    float lastPosY = float.PositiveInfinity;

    private PlayerInfo playerInfo;

    float lastValue;

    protected override void start()
    {
        base.start();
        getEvent(this).onHover = onHover;
    }

    public void setPlayerInfo(PlayerInfo playerInfo)
    {
        nameText.text = playerInfo.userName;
        Player player = playerInfo.ent;

        if (player.isSelf)
        {
            // Only the player's own row gets rankColor[0] on its name, value, frame, bar and rank
            // number.
            Color c = rankColor[0];
            nameText.color = c;
            valueText.color = c;
            rect.color = c;
            valueBar.foreground.color = c;
            rankText.color = c;
            bg.color = selfBGColor;


            Vector2 v = crown.transform.localPosition;
            v.y = -22;
            crown.transform.localPosition = v;
        }
        else
        {
            // Other rows keep the rank number fully transparent.
            rankText.color = new Color(0f,0f,0f,0f);
            
            bg.color = otherBGColor;

            Vector2 v = crown.transform.localPosition;
            v.y = -17;
            crown.transform.localPosition = v;
        }

        // The crown shows the hero's head sprite; its y is -22 for the player's own row and -17
        // for others.
        crown.spriteName = player.heroData.headImg.name;

        this.playerInfo = playerInfo;

    }

    int rank;

    float bossPassScore;

    /// <summary>
    /// rank is zero-based: 0 shows "#1", and the -1 set by the ready form of set shows nothing.
    /// Runs when setPosY schedules it.
    /// </summary>
    public void refreshRank()
    {
        if (rank >= 0)
            rankText.text = "#"+(rank+1);
        else
            rankText.text = string.Empty;
    }

    /// <summary>
    /// Pre-ranking form: clears the rank, shows the ready string only for ready players, empties
    /// the bar and disables the hover tip.
    /// </summary>
    public void set(bool isReady)
    {
        rank = -1;
        nameText.text = playerInfo.userName;
        valueText.text = isReady ? getStr("ui_left_ready") : string.Empty;
        valueBar.setValue(0);
        tipStr = null;
    }

    string tipStr;

    /// <summary>
    /// rank is the zero-based position; maxValue and minValue are the extremes of the players' kill
    /// scores and are used only on killScore levels.
    /// </summary>
    public void set(int rank, float maxValue, float minValue)
    {
        this.rank = rank;
        nameText.text = playerInfo.userName;
        Player player = playerInfo.ent;
        string valueStr = string.Empty;

        MapLevelData m = myGame.ruleModule.levelData;
        tipStr = null;
        if (m != null)
        {

            if (m.rankType == RankType.hpPercent)
            {
                // hpPercent shows health as a floored percentage and leaves the bar and the tip
                // untouched.
                valueStr = Mathf.Floor((player.hp / player.hpMax) * 100) + "%";

            }
            else if (m.rankType == RankType.killScore)
            {
                valueStr = player.killScore + " ";
                // The score is health fraction plus kill score, the same formula RankUI uses for
                // the extremes. The bar spans from the lowest to the highest score: with scores
                // 1.2, 3.5 and 5.0, the middle row calls setValue(2.3, 3.8).
                float v = player.hp/player.hpMax + player.killScore;
                valueBar.setValue(v - minValue, maxValue - minValue);
                tipStr = "ui_left_tip_killScore";
            }
            else if (m.rankType == RankType.bossScore)
            {

                if (bossPassScore != myGame.ruleModule.bossPassScore)
                {
                    bossPassScore = myGame.ruleModule.bossPassScore;
                }

                // A summoner buff overrides the score display.
                if (player.hasBuff("bossAward_summoner"))
                {
                    valueStr = getStr("ui_left_summoner");
                    tipStr = "ui_left_tip_summoner";
                }
                else
                {
                    // Above the pass score the row shows the challenger text; at or below it, it
                    // shows "score/pass", such as "3/5".
                    if (player.bossScore > bossPassScore)
                    {                        
                        valueStr = getStr("ui_left_challenger");                       
                    }
                    else
                    {
                        valueStr = player.bossScore + "/" + bossPassScore;
                        
                    }
                    tipStr = "ui_left_tip_challenger";
                }
                // In every bossScore case the bar fills by boss score against the pass score.
                valueBar.setValue(player.bossScore, bossPassScore);
            }
        }


        valueText.text = valueStr;

        panel.alpha = 1;
    }

    private void onHover(GameObject obj, bool isOver)
    {
        if (isOver)
        {
            // Rows without a tip key show nothing on hover.
            if (string.IsNullOrEmpty(tipStr))
                return;
            TipUI tip = ui.getUI<TipUI>();
            tip.targetObj = obj;
            tip.transform.position = obj.transform.position;
            Vector3 position = tip.transform.localPosition;
            // The tip sits 150 units right of the row and 20 below it, in the tip's local space.
            position.x += 150;
            position.y += -20;
            tip.transform.localPosition = position;

            tip.showAndSetText(getStr(tipStr));

        }
        else
        {
            TipUI tip = ui.getUI<TipUI>();
            tip.hide();
        }
    }

    public void setPosY(float posY)
    {
        // Moves only when the target changes, since RankUI calls this every frame.
        if (lastPosY != posY)
        {
            Vector2 tmpPosition = transform.localPosition;
            tmpPosition.y = posY;
            TweenPosition tween = TweenPosition.Begin(gameObject, 0.5f, tmpPosition);
            tween.method = UITweener.Method.EaseInOut;

            // Cancelling first leaves a single pending refresh; at 0.25 s the 0.5 s tween is
            // halfway done.
            cancelInvoke(refreshRank);
            invoke(refreshRank, 0.25f);

            lastPosY = posY;
        }
    }

    protected void createDamageText(Color color, string sign, float value)
    {
        // The value is floored before display, so 12.7 with sign "-" shows "-12".
        value = Mathf.FloorToInt(value);

        PopTextUI popText = Instantiate(data.popText);
        MyWorld.add(popText);

        popText.setParent(this.transform);
        popText.transform.localPosition = transform.position + new Vector3(150, 0, 0);

        popText.setColor(color);
        popText.setValue(sign, value);
    }
}
