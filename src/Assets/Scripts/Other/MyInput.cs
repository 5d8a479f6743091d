/*
 * Reads player keyboard and mouse input during a game and turns it into skill, altar, bag and
 * emotion actions, and manages key rebinding through a RebindableData manager. start fetches the
 * current key and axis lists and the saved emotion choices; after that, setKey, getKeyName and
 * resetKey treat indices 0 to 3 as the four movement axis directions and 4 onward as
 * rebindKeys[index - 4]. update runs checkInput only while a game exists and input is not blocked
 * by lost focus, a control lock, a click over UI, rebinding or a selected input field. Key and
 * emotion changes are saved, and key changes are announced through onKeySetChange.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.EventSystems;

/// <summary>
/// 輸入模組
/// </summary>
public class MyInput : ModuleBase
{
    /// <summary>
    /// Names for button indices 0 to 5; checkInput uses the first five by loop index and reads
    /// trigger separately.
    /// </summary>
    public static string[] buttonName = new string[] { "mainAttack", "spAttack", "scroll0", "scroll1", "scroll2", "trigger" };
    public static string[] bagBtnName = new string[] { "bag0", "bag1", "bag2", "bag3", "bag4", "bag5" };
    public static string[] emoBtnName = new string[] { "emo0", "emo1", "emo2", "emo3", "emo4", "emo5" };

    /// <summary>
    /// Under setKey's index - 4 rule, skillKeyStart 4 reaches rebindKeys[0], triggerKey 9
    /// rebindKeys[5], bagKeyStart 10 rebindKeys[6] and emoKeyStart 16 rebindKeys[12].
    /// </summary>
    public static int moveKeyStart = 0;
    public static int skillKeyStart = 4;
    public static int bagKeyStart = 10;
    public static int emoKeyStart = 16;
    public static int triggerKey = 9;



    public List<RebindableKey> rebindKeys;
    public List<RebindableAxis> rebindAxis;

    public bool rebinding;
    /// <summary>
    /// Used by update to index rebindKeys directly, without the offset of 4 that setKey applies.
    /// </summary>
    public int rebindIndex;

    public System.Action onKeySetChange;

    public RebindableData manager;

    public bool isEmtionCD;

    /// <summary>
    /// Emotion id for each of the six emotion buttons, loaded in start and saved by setEmoIndex.
    /// </summary>
    public int[] emoIndex = new int[6];

    /// <summary>
    /// TriggerObj instances currently hovered; while the list is non-empty, every mouse-button
    /// press counts as over an object.
    /// </summary>
    static List<TriggerObj> hoverObjList = new List<TriggerObj>();

    public static void addHoverObj(TriggerObj obj)
    {
        hoverObjList.Add(obj);
    }

    public static void removeHoverObj(TriggerObj obj)
    {
        hoverObjList.Remove(obj);
    }

    /// <summary>
    /// 判定滑鼠是否停在GameObject上面
    /// </summary>
    public static bool isPointerOverGameObject()
    {
        //如果有滑鼠按下
        bool mouseDown = false;
        // Checks buttons 0 to 2; without a press this frame the method returns false, so it only
        // blocks clicks, not hovering.
        for (int i = 0; i < 3; i++)
        {
            if (Input.GetMouseButtonDown(i))
            {
                mouseDown = true;
                break;
            }
        }
        if (!mouseDown)
        {
            return false;
        }

        if (hoverObjList.Count > 0)
        {
            return true;
        }

        //如果滑鼠停在該遊戲物件上面
        if (UICamera.hoveredObject != null)
        {
            // A UI object tagged HoverObj lets the click pass through to gameplay; any other
            // hovered UI object blocks it.
            if (UICamera.hoveredObject.tag == "HoverObj")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 輸入框有沒有被選取
    /// </summary>
    public bool isInputFocused
    {
        get
        {
            // True while any UI element is selected in the EventSystem, which both update and
            // getAxis use to suppress game input.
            return EventSystem.current.currentSelectedGameObject != null;
        }
    }

    public void setKey(int index, KeyCode code)
    {
        // Indices 0 and 1 are the positive and negative keys of axis 0, while 3 and 2 are the
        // positive and negative keys of axis 1; index 4 and above maps to rebindKeys[index - 4],
        // e.g. 7 sets rebindKeys[3].
        if (index < 4)
        {
            if (index == 0)
            {
                rebindAxis[0].axisPos = code;
            }
            else if (index == 1)
            {
                rebindAxis[0].axisNeg = code;
            }
            else if (index == 2)
            {
                rebindAxis[1].axisNeg = code;
            }
            else if (index == 3)
            {
                rebindAxis[1].axisPos = code;
            }
            manager.SaveAxes();
        }
        else
        {
            rebindKeys[index - 4].input = code;
            manager.SaveKeys();
        }
        if (onKeySetChange != null)
        {
            onKeySetChange.Invoke();
        }
    }

    public string getKeyName(int index)
    {
        string text = string.Empty;
        try
        {
            if (index < 4)
            {
                if (index == 0)
                {
                    text = rebindAxis[0].axisPos.ToString();
                }
                else if (index == 1)
                {
                    text = rebindAxis[0].axisNeg.ToString();
                }
                else if (index == 2)
                {
                    text = rebindAxis[1].axisNeg.ToString();
                }
                else if (index == 3)
                {
                    text = rebindAxis[1].axisPos.ToString();
                }
            }
            else
            {
                text = rebindKeys[index - 4].input.ToString();
            }

            // Digit keys are reported with an Alpha prefix, so Alpha1 is shown as 1.
            if (text.StartsWith("Alpha"))
            {
                text = text.Substring(5); //把Alpha字串拿掉
            }
        }
        catch (System.ArgumentOutOfRangeException)
        {
            Debug.Log(index);
        }
        return text;
    }

    protected override void start()
    {
        base.start();
        manager = MyUtility.findComponent<RebindableData>("Rebindable Manager");
        rebindKeys = manager.GetCurrentKeys();
        rebindAxis = manager.GetCurrentAxes();

        for (int i = 0; i < emoIndex.Length; i++)
        {
            // Save keys run from emoIndex0 to emoIndex5, and an unsaved slot defaults to its own
            // number, so slot 3 shows emotion 3.
            emoIndex[i] = myApp.saveModule.read<int>("emoIndex" + i, i);
        }
    }

    public void setEmoIndex(int index, int _emoIndex)
    {
        emoIndex[index] = _emoIndex;
        //存檔
        myApp.saveModule.write("emoIndex" + index, _emoIndex);
    }

    protected override void update()
    {
        base.update();

        if (myGame)
        {

            if (!myApp.loseFocus && !myGame.isLockControl && !isPointerOverGameObject() && !rebinding && !isInputFocused)
            {
                checkInput();
            }
        }

        //按任何鍵時
        if (rebinding && Input.anyKeyDown)
        {
            KeyCode keyPressed = FetchPressedKey();
            rebindKeys[rebindIndex].input = keyPressed;
            rebinding = false;

            if (onKeySetChange != null)
            {
                onKeySetChange.Invoke();
            }
        }
    }

    void checkInput()
    {
        Player mainPlayer = myGame.player;
        if (mainPlayer)
        {
            // i selects buttonName[i]: 0 is the main skill, 1 the special skill, and 2 to 4 the
            // three scroll slots, which all report skillPos 2.
            for (int i = 0; i < 5; i++)
            {
                SkillData skill = null;
                byte skillPos = 0;
                if (i == 0)
                {
                    skill = myGame.player.mainSkill;
                    skillPos = 0;
                }
                else if (i == 1)
                {
                    skill = myGame.player.spSkill;
                    skillPos = 1;
                }
                else if (i == 2 || i == 3 || i == 4)
                {
                    ItemInfo item = null;
                    if (i == 2)
                    {
                        item = mainPlayer.equipBody.getEquip(EquipPart.Scroll, 0);
                    }
                    else if (i == 3)
                    {
                        item = mainPlayer.equipBody.getEquip(EquipPart.Scroll, 1);
                    }
                    else
                    {
                        item = mainPlayer.equipBody.getEquip(EquipPart.Scroll, 2);
                    }
                    // Empty scroll slots are skipped; an equipped scroll's value is read as a
                    // ushort skill id.
                    if (item != null)
                    {
                        skill = data.getSkillData((ushort)item.value);
                    }
                    else
                    {
                        continue;
                    }
                    skillPos = 2;
                }
                if (skill == null)
                    continue;


                bool hasTrigger = false;

                if (!hasTrigger)
                {

                    //使用主技能或魔法卷軸
                    if (RebindableInput.GetKeyDown(buttonName[i]))
                    {
                        UseSkillRequest request = new UseSkillRequest();
                        request.isUseWeapon = true;
                        request.skill = skill;
                        request.skillPos = skillPos;

                        // The cast target is chosen into the request before the player uses it.
                        myGame.castTargetSelector.select(request);

                        mainPlayer.useSkill(request);
                    }
                }
            }

            if (RebindableInput.GetKeyDown("trigger"))
            {
                mainPlayer.triggerAltar();
            }

            for (int i = 0; i < bagBtnName.Length; i++)
            {
                if (RebindableInput.GetKeyDown(bagBtnName[i]))
                {
                    BagUI bag = ui.getUI<BagUI>();
                    bag.clickSlot(i);
                }
            }

            for (int i = 0; i < emoBtnName.Length; i++)
            {
                // A press starts a 0.15 cooldown through invoke, during which every emotion key is
                // ignored.
                if (RebindableInput.GetKeyDown(emoBtnName[i]) && !isEmtionCD)
                {
                    mainPlayer.showEmotion((byte)emoIndex[i]);
                    isEmtionCD = true;
                    invoke(() =>
                    {
                        isEmtionCD = false;
                    }, 0.15f);
                }
            }
        }
    }



    public KeyCode FetchPressedKey()
    {
        //所有按鍵列舉
        int keyCodeCount = 330;

        //按任何鍵時，回傳按下的第一個按鍵
        for (int i = 0; i < keyCodeCount; i++)
        {
            // Values 128 to 255 are skipped; among the rest, the first pressed code in ascending
            // order is returned.
            if (i >= 128 && i <= 255)
                continue;

            KeyCode keyCodePressed = (KeyCode)i; //KeyCode的屬性值等於鍵盤列舉， 這邊遍歷鍵盤列舉

            if (Input.GetKeyDown(keyCodePressed))
            {
                return keyCodePressed;
            }
        }

        //判斷修飾鍵按下(shift ctrl alt)
        KeyCode modifierKey = (KeyCode)0;
        if (Input.GetKeyDown(KeyCode.LeftAlt))
        {
            modifierKey = KeyCode.LeftAlt;
        }

        if (Input.GetKeyDown(KeyCode.RightAlt))
        {
            modifierKey = KeyCode.RightAlt;
        }

        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            modifierKey = KeyCode.LeftShift;
        }

        if (Input.GetKeyDown(KeyCode.RightShift))
        {
            modifierKey = KeyCode.RightShift;
        }

        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            modifierKey = KeyCode.LeftControl;
        }

        if (Input.GetKeyDown(KeyCode.RightControl))
        {
            modifierKey = KeyCode.RightControl;
        }

        return modifierKey;
    }

    public void saveKey()
    {
        manager.SaveKeys();
    }

    public void resetKey()
    {
        // Defaults are activated, the cached lists are refreshed from the manager, and both are
        // saved before listeners are told.
        manager.ActivateDefaultAxes();
        manager.ActivateDefaultKeys();
        rebindKeys = manager.GetCurrentKeys();
        rebindAxis = manager.GetCurrentAxes();
        manager.SaveKeys();
        manager.SaveAxes();
        if (onKeySetChange != null)
        {
            onKeySetChange.Invoke();
        }
    }

    public float getAxis(string str)
    {
        // Only the two named axes are read; any other name, or any call while an input field is
        // selected, returns 0.
        if (!isInputFocused)
        {
            if (str == "Horizontal")
            {
                return RebindableInput.GetAxis("Horizontal");
            }
            else if (str == "Vertical")
            {
                return RebindableInput.GetAxis("Vertical");
            }
        }
        return 0;
    }
}
