/*
 * Manages tutorial speech tips (BobTip instances) attached to entities. Two string lists gate
 * creation: clearStringList blocks a text outright, and hasAddStringList records texts meant to
 * appear only once. update destroys any live tip whose text has become blocked or that was flagged
 * dead, so destoryBobTip only marks a tip and removal happens on the next update.
 * createBobTipSameTime unblocks a text and attaches it to entities found by kind ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorBobTipUI : MyPanel
{
    public BobTip bobTipData;

    public Transform target;

    /// <summary>
    /// Blocked texts: no tip with one of these is created, and live tips with them are removed in
    /// update.
    /// </summary>
    public List<string> clearStringList = new List<string>();
    /// <summary>
    /// Texts created with isOnly true; each stays out of createBobTip until resetStringByOnly
    /// removes it.
    /// </summary>
    public List<string> hasAddStringList = new List<string>();

    private List<BobTip> bobTipList = new List<BobTip>();

    public void clear() {
        // Destroys every live tip and empties both lists, so blocked and once-only texts become
        // allowed again.
        for (int i = bobTipList.Count - 1; i >= 0; i--) {
            BobTip back = bobTipList[i];
            Destroy(back.gameObject);
        }
        bobTipList.Clear();
        clearStringList.Clear();
        hasAddStringList.Clear();
    }
	    
	protected override void update () 
    {
        base.update();
        // Walks backward so RemoveAt does not skip the next element.
        for (int i = bobTipList.Count - 1; i >= 0; i--)
        {
            BobTip back = bobTipList[i];
            if (!checkStringList(back.settingText) || back.isDead) {
                Destroy(back.gameObject);
                bobTipList.RemoveAt(i);
            }
        }
    }
    
    public void createBobTip(Vector2 adjustPos, Entity ent, string str, bool isOnly = true, bool onlyTutorLevel = true) {

        // onlyTutorLevel limits creation to the tutor game mode; createBobTipSameTime passes false
        // to skip that check.
        if (onlyTutorLevel == true) {
            if (myApp.gameMode != GameMode.tutor) {
                return;
            }
        }

        // Ignores blocked texts and once-only texts that were already shown.
        if (checkStringList(str) == true && checkHasAddStringList(str) == true)
        {
            BobTip back = Instantiate(bobTipData);
            back.setText(str);
            initBobTip(back, adjustPos, ent);
            if (isOnly == true)
            {
                hasAddStringList.Add(str);
            }
        }
    }

    private void initBobTip(BobTip bobTip, Vector2 adjustPos, Entity ent)
    {
        bobTip.setParent(transform);
        bobTip.adjustPos = adjustPos;
        bobTip.ent = ent;
        bobTipList.Add(bobTip);
    }

    private bool checkStringList(string str) {
        for (int i = 0; i < clearStringList.Count; i++) {
            if (clearStringList[i] == str) {
                return false;
            }
        }
        return true;
    }

    private bool checkHasAddStringList(string str) {
        for (int i = 0; i < hasAddStringList.Count; i++) {
            if (hasAddStringList[i] == str)
            {
                return false;
            }
        }
        return true;
    }

    //添加屏蔽提示字符
    public void addStringList(string str) {
        // Skips texts already in the list, so addStringList never adds a duplicate.
        if (checkStringList(str) == true) {
            clearStringList.Add(str);
        }
    }

    //重置屏蔽提示只符
    public void resetString(string str) {
        // Removes the matching entry; addStringList keeps duplicates out, so one removal lifts the
        // block.
        for (int i = 0; i < clearStringList.Count; i++)
        {
            if (clearStringList[i] == str)
            {
                clearStringList.Remove(clearStringList[i]);
            }
        }
    }

    //重置屏蔽提示只能出现一次字符
    public void resetStringByOnly(string str) {
        for (int i = 0; i < hasAddStringList.Count;i++) {
            if (hasAddStringList[i] == str) {
                hasAddStringList.Remove(hasAddStringList[i]);
            }
        }
    }

    public void destoryBobTip(Entity ent) {
        // Searches from the newest tip and flags only the first one bound to ent; update destroys
        // it on the next frame.
        for (int i = bobTipList.Count - 1; i >= 0; i--)
        {
            BobTip back = bobTipList[i];
            if (back.ent == ent) {
                bobTipList[i].isDead = true;
                break;
            }
        }
    }

    public bool checkEntityBobTip(Entity ent) {
        for (int i = bobTipList.Count -1; i >= 0; i--)
        {
            BobTip back = bobTipList[i];
            if (back.ent == ent) {
                return true;
            }
        }
        return false;
    }

    public void createBobTipSameTime(Vector2 adjustPos, string entName,string str, bool isOnly = false) {

        // Unblocks str first, then creates the tip on each entity whose kindID equals entName.
        // With isOnly it stops after the first match, even if that call created nothing because
        // the text was shown before.
        resetString(str);

        var listEnt = myGame.world.allEntList;
        foreach (Entity enemy in listEnt)
        {
            string id = enemy.kindID;
            if (id == entName)
            {
                createBobTip(adjustPos, enemy, str, isOnly, false);
                if (isOnly) {
                    return;
                }
            }
        }
    }
}
