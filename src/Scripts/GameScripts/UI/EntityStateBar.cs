/*
 * Floating status bar for an entity with hp, mp and two extra bars, a background chosen by frame
 * type, frame overlays chosen by count, and coloured skill spots. EntityStateUI creates and
 * positions it; setShowTime makes it visible for a set time before it deactivates itself. start
 * resets it to no frame and the small hp layout.
 */
using UnityEngine;

public class EntityStateBar : UIBase
{
    /// <summary>
    /// Frame type codes for setFrameType; FRAME_TYPE_HP_S is the narrower hp-only layout.
    /// </summary>
    public const int FRAME_TYPE_HP = 0;
    public const int FRAME_TYPE_HP_S = 1;
    public const int FRAME_TYPE_HPMP = 2;
    public const int FRAME_TYPE_HPMPHV = 3;
    public ValueBar hpBar;
    public ValueBar mpBar;
    public ValueBar hvBar;
    public ValueBar hvBar2;
    public UISprite bg;
    public GameObject[] frameArr;
    public GameObject skillSpotObj;
    public UISprite[] skillSpot;
    public Color[] skillStateColor;

    [HideInInspector]
    public Entity ent;

    private UIPanel panel;
    /// <summary>
    /// Seconds left before the bar hides itself; a negative value means no countdown.
    /// </summary>
    float visibleTime = -1f;

    /// <summary>
    /// Starting at -2 makes any real value differ, so the first setFrameType and setFrameCount
    /// calls apply their layout.
    /// </summary>
    int _frameType = -2;
    int _frameCount = -2;

    protected override void awake()
    {
        base.awake();
        panel = GetComponent<UIPanel>();
    }

    protected override void start()
    {
        base.start();
        setFrameCount(0);
        setFrameType(FRAME_TYPE_HP_S);
        skillSpotObj.SetActive(false);
    }

    protected override void update()
    {
        base.update();
        if (visibleTime >= 0f)
        {
            visibleTime -= Time.deltaTime;
            // Deactivating the object also stops its updates until setShowTime activates it again.
            if (visibleTime <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
    public void setShowTime(float time)
    {
        // A negative time shows the bar with no timeout.
        visibleTime = time;
        gameObject.SetActive(true);
    }
    public void setAlpha(float alpha)
    {
        if (panel != null)
        {
            panel.alpha = alpha;
        }
    }

    public void setSkillSpot(int index, int state)
    {
        // state picks the colour from skillStateColor for the spot at index.
        skillSpot[index].color = skillStateColor[state];
    }

    public void setFrameType(int type)
    {
        // The layout is rebuilt only when the type changes; an unknown type still records the type
        // and pixel-fits the background without touching any sprite.
        if (_frameType != type)
        {
            _frameType = type;

            if (type == FRAME_TYPE_HP)
            {
                bg.spriteName = "ui_entStateBar_hp";
                hpBar.transform.localPosition = new Vector3(-35, -2);
                hpBar.setWidth(70);
                mpBar.gameObject.SetActive(false);
                hvBar.gameObject.SetActive(false);
                hvBar2.gameObject.SetActive(false);
            }
            if (type == FRAME_TYPE_HPMP)
            {
                bg.spriteName = "ui_entStateBar_hpmp";
                hpBar.transform.localPosition = new Vector3(-35, -2);
                hpBar.setWidth(70);
                mpBar.gameObject.SetActive(true);
                hvBar.gameObject.SetActive(false);
                hvBar2.gameObject.SetActive(false);
            }
            if (type == FRAME_TYPE_HPMPHV)
            {
                bg.spriteName = "ui_entStateBar_hpmphv";
                hpBar.transform.localPosition = new Vector3(-35, -2);
                hpBar.setWidth(70);
                mpBar.gameObject.SetActive(true);
                hvBar.gameObject.SetActive(true);
                hvBar2.gameObject.SetActive(true);
            }
            if (type == FRAME_TYPE_HP_S)
            {
                bg.spriteName = "ui_entStateBar_hp_s";
                // The small layout moves the hp bar to -20 and narrows it to 40 wide, against 70
                // in the other layouts.
                hpBar.transform.localPosition = new Vector3(-20, -1);
                hpBar.setWidth(40);
                mpBar.gameObject.SetActive(false);
                hvBar.gameObject.SetActive(false);
                hvBar2.gameObject.SetActive(false);
            }

            // Resizes the background to its new sprite's native size.
            bg.MakePixelPerfect();
        }

    }

    public void setFrameCount(int count)
    {
        if (_frameCount != count)
        {
            _frameCount = count;
            for (int i = 0; i < frameArr.Length; i++)
            {
                // Only frameArr[count - 2] is shown, so count 3 shows frameArr[1], while 0 and 1
                // hide every frame.
                if (i == count - 2)
                {
                    frameArr[i].SetActive(true);
                }
                else
                {
                    frameArr[i].SetActive(false);
                }
            }
        }
    }
}
