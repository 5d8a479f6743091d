/*
 * A networked tutorial marker that shows a quest tip when the local player walks into it. In
 * start, the entity's level becomes the index into textTipCode, the collider is set to report
 * Player objects, and the guide image is shown only in the solo-robot tutorial or while the tutor
 * module's tip limit applies. The first qualifying entry in a tutorial mode opens the tip and then
 * unhooks the listener, so each marker shows its tip once.
 */
using UnityEngine;
using UnityEngine.Networking;


public class DummyTip : Entity {
    [ShowInInspector("coll")]
    public ColliderListener coll;
    public int textCodeIndex;
    public string[] textCodeList;
    [ShowInInspector("指引圖像")]
    public GameObject imageObjectTip;
    public class TextTipCode {
        public string str;
        public bool isPop;
        public bool isImage;
        public string imageName;
        public TextTipCode(string str, bool isPop, string imageName = null) {
            this.str = str;
            this.isPop = isPop;
            this.imageName = imageName;
        }
    }

    /// <summary>
    /// Tip table indexed by the marker's level. The optional third argument names a teaching image
    /// that is passed on to the UI; entries without one pass null.
    /// </summary>
    public static TextTipCode[] textTipCode = new TextTipCode[] {
        new TextTipCode("str_tip_nootTeach", true),
        new TextTipCode("str_tip_attacking", true),
        new TextTipCode("str_tip_strikteLava", true, "teachImage_spSkill"),
        new TextTipCode("str_tip_attackSoul", true, "teachImage_atttackSoul"),
        new TextTipCode("str_tip_shopping", true, "teachImage_talkToStore"),
        new TextTipCode("str_tip_shopping02", true, "teachImage_killAward"),
        new TextTipCode("str_tip_finalLevel01", true, "teachImage_finalTeach01"),
        new TextTipCode("str_tip_cursorPass", true, "teachImage_cursorPass"),
        new TextTipCode("str_tip_exitGame", true, "teachImage_exitGame")
    };


    protected override void start() {
        base.start();
        this.textCodeIndex = level;
        if (coll) {
            coll.type = typeof(Player);
            coll.onEnter = onEnter;
        }

        if (imageObjectTip) {
            imageObjectTip.SetActive(false);

            if (myApp.gameMode == GameMode.tutorSoloRobot || myApp.tutorModule.underTipLimitLevel()) {
                imageObjectTip.SetActive(true);
            }
        }

    }
    private void onEnter(object _obj) {
        Player player = _obj as Player;
        // Only the local player's own character triggers a tip; other players entering are
        // ignored.
        if (player && player.isSelf) {
            //最後一關不出現, 太醜ㄌ qq

            if (textCodeIndex == 9) {
                return;
            }

            if (myApp.gameMode == GameMode.tutorSoloRobot || myApp.gameMode == GameMode.tutor) {
                //菜鳥教學



                QuestTipUI ui = this.ui.getUI<QuestTipUI>();
                ui.triggerUI(textTipCode[textCodeIndex].str, -1, true, textTipCode[textCodeIndex].isPop, textTipCode[textCodeIndex].imageName);
                coll.onEnter = null;
            }
        }
    }
    private void UNetVersion() {}
    /// <summary>
    /// Adds no state of its own to the network stream and reports dirty only when the base entity
    /// does.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        bool dirty = false;
        bool baseDirty = base.OnSerialize(writer, forceAll);
        return dirty | baseDirty;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        base.OnDeserialize(reader, initialState);
    }
}
