/*
 * Tip box at the bottom of the screen, with a queue for tips that arrive while one is showing.
 * triggerUI shows a tip at once or queues it, and autoClose hides it and shows the next queued
 * one. A locked tip freezes control and damage under a dark mask until its close button is
 * pressed. Closing restores the saved state and, 0.5 s later, opens the next tip added by
 * addQueueTimeStopTip, itself locked. At game end every queue is cleared and two teaching flags
 * reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestTipUI : MyPanel
{

    public UISprite background;

    public UISprite closebutton;
    public UISprite teachImage;
    public UISprite teachImageBG;
    public UILabel tipMessage;

    /// <summary>
    /// True while a tip is on screen; triggerUI calls made meanwhile queue their tip instead of
    /// replacing the current one.
    /// </summary>
    private bool isInvoke;
    public Animator anim;
    public bool isLocking;

    /// <summary>
    /// Queued tip; time is its auto-close delay, negative for none.
    /// </summary>
    class TipData
    {
        public string str;
        public float time;
    }

    /// <summary>
    /// Locked tip with an optional image, waiting for the current locked tip to be closed.
    /// </summary>
    class TimeStopTipData
    {
        public TimeStopTipData(string text, string img) {
            this.str = text;
            this.imgName = img;
        }
        public string str;
        public string imgName;
    }

    private List<TipData> questList = new List<TipData>();
    private List<TimeStopTipData> timeStopTipList = new List<TimeStopTipData>();

    public bool isTriggerPop;
    public bool isTeachUseItem;
    public bool isTeachTakeItem;
    public bool isTeachGetFragment;
    public bool isTeachSpell;
    public bool isTeachMoney;
    public bool isTriggerQ;
    public bool isTipWallHurt;
    public bool isTipRevive;
    public bool isTipHurtAward;

    public bool isSoloRobot_shop;
    public bool isSoloRobot_battle;
    public bool isSoloRobot_road;
    public bool isSoloRobot_finalround;

    public bool isTip_battle;

    private bool lastIsLockControl;
    private bool lastStopDamage;

    protected override void onGameEnd()
    {
        base.onGameEnd();
        clearTip();
        initOnceTip();
    }

    public void addQueueTimeStopTip(string text, string imageName)
    {
        TimeStopTipData t = new TimeStopTipData(text, imageName);
        timeStopTipList.Add(t);
    }


    public void triggerUI(string text, float times = -1, bool clearPrev = false, bool isLock = false, string imageName = null)
    {
        // Repositioned before the notip check, so the position changes even when tips are
        // disabled.
        this.transform.localPosition = new Vector2(transform.localPosition.x, -Screen.height / 2);

        if (DebugModule.info.notip)
        {
            return;
        }

        bool isImg = !string.IsNullOrEmpty(imageName);
        if (isImg)
        {
            teachImage.spriteName = imageName;
        }
        teachImage.gameObject.SetActive(isImg);
        teachImageBG.gameObject.SetActive(isImg);

        // Drops queued tips and forces the new tip to show now instead of waiting its turn.
        if (clearPrev)
        {
            questList.Clear();
            isInvoke = false;
        }


        // A second locked tip while one is already locking does not overwrite the saved state, so
        // closing restores what was there before the first lock.
        if (isLock && !isLocking)
        {
            lastIsLockControl = myGame.isLockControl;
            lastStopDamage = myGame.ruleModule.stopDamage;
            myGame.isLockControl = true;
            myGame.ruleModule.stopDamage = true;
            BlackMask blackMask = ui.getUI<BlackMask>("BlackMask");
            blackMask.fadeInByColor(0.15f, new Color(0, 0, 0, 0.75f));
            blackMask.img.depth = 127;
            isLocking = isLock;
            // If the panel is already visible, the pop plays at once; otherwise isTriggerPop makes
            // onShow play it.
            if (isShow)
                anim.SetTrigger("t_pop");
            isTriggerPop = true;

        }
        else
        {
            isTriggerPop = false;
        }

        if (!isInvoke)
        {
            // Cancels the pending auto-close of the tip being replaced, so it cannot hide the new
            // one early.
            cancelInvoke(autoClose);
            isInvoke = true;
            tipMessage.text = getStr(text);

            // Sizing waits 0.1 s after the new text is set, then uses the rendered label height
            // plus 40. A height of 60 at scale 1 gives a background 100 tall and puts the close
            // button at y 50.
            invoke(() =>
            {
                //根据文本长度设置背景框大小
                Bounds b = NGUIMath.CalculateRelativeWidgetBounds(tipMessage.transform);
                
                Vector3 v = background.transform.localScale;
                v.y = b.size.y * tipMessage.transform.localScale.y + 40;
                background.transform.localScale = v;

                if (closeButton)
                {
                    Vector3 position = closeButton.transform.localPosition;
                    position.y = v.y * 0.5f;
                    closeButton.transform.localPosition = position;
                }

            }, 0.1f);



            show();
            // The default of -1 leaves the tip up until it is closed.
            if (times >= 0)
            {
                invoke(autoClose, times);
            }
        }
        else
        {

            // Only text and time are queued, so a queued call's image and lock arguments are lost
            // and the tip later shows without an image.
            TipData t = new TipData();
            t.str = text;
            t.time = times;
            questList.Add(t);
        }
    }

    protected override void onShow()
    {
        base.onShow();
        if (isTriggerPop)
            anim.SetTrigger("t_pop");
    }

    public void autoClose()
    {
        hide();

        isInvoke = false;

        // With no current game, the queue is not advanced.
        if (!myGame)
            return;

        if (questList.Count != 0)
        {
            TipData tipData = questList[0];
            questList.RemoveAt(0);

            // The next queued tip reopens through triggerUI with its own delay, because isInvoke
            // is false again.
            triggerUI(tipData.str, tipData.time);

        }
            
    }

    public override void onCloseClick(GameObject obj)
    {
        base.onCloseClick(obj);
        autoClose();
        if (isLocking)
        {
            myGame.isLockControl = lastIsLockControl;
            myGame.ruleModule.stopDamage = lastStopDamage;
            BlackMask blackMask = ui.getUI<BlackMask>("BlackMask");
            blackMask.fadeOutByColor(0.15f, new Color(0, 0, 0, 0.75f));
            isLocking = false;
            if (timeStopTipList.Count > 0) 
            {
                // Locked tips from timeStopTipList chain: each one closes, then the next opens 0.5
                // s later with clearPrev and lock set.
                invoke(() =>
                {
                    triggerUI(timeStopTipList[0].str,-1,true,true, timeStopTipList[0].imgName);
                    timeStopTipList.Remove(timeStopTipList[0]);
                }, 0.5f);
            }
        }
    }

    public void clearTip()
    {
        cancelInvoke(autoClose);
        questList.Clear();
        timeStopTipList.Clear();
        isInvoke = false;
        hide();
    }

    /// <summary>
    /// Only these two teaching flags reset per game; the other flags keep their values.
    /// </summary>
    private void initOnceTip()
    {
        isTeachUseItem = false;
        isTeachTakeItem = false;
    }



}
