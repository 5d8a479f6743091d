/*
 * Shows queued unlock notices one at a time: medals, hero-map entries, store goods and emotions.
 * add appends an entry. Whenever nothing is playing, update takes the oldest entry, chooses the
 * visible sprites and label text for its type, and scales the panel from flat to full height over
 * 0.3 seconds. Once 0.4 seconds have passed, a key press collapses the panel and clears isPlaying,
 * so the next update can start the next entry. When a press empties the queue, the tween is
 * destroyed and onDone is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NewMedalTipUI : UIBase
{

    public UISprite itemSprite;
    public UISprite headSprite;
    public UISprite medalSprite;
    public UISprite newIcon;
    public UISprite lockIcon;
    public UISprite emotionIcon;
    public UILabel label0;
    public UILabel label1; 
    /// <summary>
    /// True from the moment an entry is shown until the key press that dismisses it; while true, no
    /// entry is dequeued.
    /// </summary>
    private bool isPlaying;
    /// <summary>
    /// Set by the delayed callback 0.4 s after an entry starts, so presses during the 0.3 s grow
    /// tween are ignored.
    /// </summary>
    private bool waitPress;
    public Action onDone;
    private TweenScale tween;
    
    /// <summary>
    /// Queue item pairing the notice kind with its payload; the payload's type depends on the kind,
    /// as the casts in update show.
    /// </summary>
    class Entry
    {
        public NewMedalType type;
        public object obj;
    }

    private List<Entry> objList = new List<Entry>();

    protected override void start()
    {
        base.start();
        // Starts flattened on the y axis, so nothing is visible until the first entry tweens the
        // scale to one.
        this.gameObject.transform.localScale = new Vector3(1, 0, 1);
    }

    public int getCount() 
    {
        return objList.Count;
    }

    public void add(NewMedalType type, object obj)
    {
        Entry t = new Entry();
        t.type = type;
        t.obj = obj;
        objList.Add(t);
    }

    protected override void update()
    {
        base.update();
        if (waitPress)
        {
            // Held keys count as well as new presses, so a key kept down dismisses each notice as
            // soon as waitPress turns on.
            if(Input.anyKeyDown || Input.anyKey) 
            {
                isPlaying = false;
                // Collapses back to zero height; if another entry is queued, the dequeue block
                // below starts it in this same update call.
                this.gameObject.transform.localScale = new Vector3(1,0,1);
                // onDone fires only when the dismissed notice was the last queued one; entries
                // added later start a new round.
                if (objList.Count == 0)
                {
                    if(tween != null)
                    Destroy(tween);
                    if (onDone != null)
                        onDone();
                }
                waitPress = false;
            }
            
        }
        // Entries are removed from the front, so they show in the order add was called.
        if (!isPlaying && objList.Count > 0)
        {
            Entry t = objList[0];
            
            object obj = t.obj;
            NewMedalType type = t.type;
            objList.RemoveAt(0);
            if (type == NewMedalType.medal)
            {
                // Medal payloads must be boxed ints, since unboxing anything else throws
                // InvalidCastException; the enum name also forms the sprite name after the
                // "ui_medal_" prefix.
                DungeonMedal _dm = (DungeonMedal)((int)obj);
                medalSprite.spriteName = "ui_medal_" + _dm.ToString();
                medalSprite.gameObject.SetActive(true);
                itemSprite.gameObject.SetActive(false);
                headSprite.gameObject.SetActive(false);
                newIcon.gameObject.SetActive(false);
                lockIcon.gameObject.SetActive(false);
                emotionIcon.gameObject.SetActive(false);
                string medalTip = MedalModule.getMedalStr(_dm);
                label0.text = string.Format(getStr("ui_getMedal"), getStr(medalTip));
                label1.text = string.Empty;

            }
            else if (type == NewMedalType.heroMap)
            {
                HeroData hd = obj as HeroData;
                
                medalSprite.gameObject.SetActive(false);
                itemSprite.gameObject.SetActive(false);
                headSprite.gameObject.SetActive(true);
                newIcon.gameObject.SetActive(true);
                emotionIcon.gameObject.SetActive(false);
                // The lock line appears only for skins marked skinForPro when the app is not the
                // pro build.
                bool canUnlock = true;
                if (hd.skinForPro)
                {
                    if (!myApp.isPro)
                        canUnlock = false;
                }
                headSprite.spriteName = hd.headImg.name;
                string sHeroName = "heroMap_" + hd.hero.ToString();
                label0.text = string.Format(getStr("ui_unlockHeroMap"),getStr(sHeroName));
                if (!canUnlock)
                {
                    label1.text = getStr("ui_unlockOnlyPro");

                    Bounds b = NGUIMath.CalculateRelativeWidgetBounds(label1.transform);
                    
                    Vector3 v = lockIcon.transform.localPosition;
                    // Places the lock icon left of label1: the label's x minus half its scaled
                    // rendered width minus an 8 unit gap. With x 0, width 200 and scale 1, the
                    // icon lands at x -108.
                    v.x = label1.transform.localPosition.x-b.size.x*label1.transform.localScale.x/2-8;
                    lockIcon.transform.localPosition = v;
                    
                    lockIcon.gameObject.SetActive(true);
                }
                else
	            {
                    label1.text = string.Empty;
                    lockIcon.gameObject.SetActive(false);
	            }

            }
            else if(type == NewMedalType.item)
            {
                StoreGood t1 = obj as StoreGood;
                medalSprite.gameObject.SetActive(false);
                itemSprite.gameObject.SetActive(true);
                headSprite.gameObject.SetActive(false);
                newIcon.gameObject.SetActive(true);
                lockIcon.gameObject.SetActive(false);
                emotionIcon.gameObject.SetActive(false);

                // The sprite comes from the good itself; the label template depends on goodType,
                // with scroll and equip having their own strings and every other type sharing
                // ui_unlockItem.
                itemSprite.spriteName = data.getGoodSpriteName(t1);

                if(t1.goodType == StoreGoodType.scroll)
                {
                    label0.text = string.Format(getStr("ui_unlockScroll"), getStr(t1.id));
                }
                else if (t1.goodType == StoreGoodType.equip)
                {
                    label0.text = string.Format(getStr("ui_unlockEquip"), getStr(t1.id));
                }
                else
                {
                    label0.text = string.Format(getStr("ui_unlockItem"), getStr(t1.id));
                }
                label1.text = string.Empty;

            }
            else if (type == NewMedalType.emotion)
            {
                // Emotion payloads are sprite names and are applied directly to emotionIcon.
                string s1 = obj as string;
                medalSprite.gameObject.SetActive(false);
                itemSprite.gameObject.SetActive(false);
                headSprite.gameObject.SetActive(false);
                newIcon.gameObject.SetActive(true);
                lockIcon.gameObject.SetActive(false);
                emotionIcon.gameObject.SetActive(true);

                emotionIcon.spriteName = s1;

                label0.text = string.Format(getStr("ui_unlockEmotion"));
 
            }
            
            isPlaying = true;
            // The tween is kept so it can be destroyed when the queue runs dry.
            tween = TweenScale.Begin(gameObject, 0.3f, Vector3.one);
            
            // The 0.4 s delay is longer than the 0.3 s tween, so input is accepted only after the
            // notice is fully open.
            invoke(() =>
            {
                waitPress = true;
            }, 0.4f,0f);

        }
    }
}
