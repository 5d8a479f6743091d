/*
 * One kill-feed entry. set fills both head sprites and a localized line naming the killer and the
 * victim. setTime starts fadeOut after the given time, and fadeOut enables the animator and later
 * marks isDead.
 */
using UnityEngine;

using UnityEngine.UI;

public class KillMsgSlot : UIBase
{
    public Animator anim;
    public UILabel valueText;
    public UISprite killerHead;
    public UISprite deadHead;
    [HideInInspector]
    public bool isDead;
    public Color[] rankColor;


    public void setTime(float time)
    {
        this.invoke(this.fadeOut, time, 0f);
    }

    public void setRank(int rank)
    {
    }

    public void set(Player playerA, Player playerB, string nameA, string nameB, bool isGhost)
    {
        this.setSprite(this.killerHead, playerA.heroData.headImg);
        this.setSprite(this.deadHead, playerB.heroData.headImg);
        if (isGhost)
        {
            killerHead.color = Color.red;
        }
        string s = string.Empty;
        // A ghost kill takes precedence over the same-player suicide text, and only a ghost kill
        // tints the killer head red.
        if (isGhost)
        {
            s = getStr("ui_killMsg_ghost");
        }
        else if (playerA == playerB)
        {
            s = getStr("ui_killMsg_suicide");
        }
        else
        {
            s = getStr("ui_killMsg_slain");
        }
        // nameA fills {0} and nameB fills {1} in whichever template was chosen.
        this.valueText.text = string.Format(s, nameA, nameB);
    }

    private void fadeOut()
    {
        this.anim.enabled = true;
        this.invoke(() => {
            this.isDead = true;
        }, 0.4f, 0f);
    }
}
