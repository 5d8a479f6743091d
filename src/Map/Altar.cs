/*
 * A networked altar where a player holding hero fragments channels for a time set by their
 * fragment count. The server watches the inner collider; if the champion leaves, dies or loses
 * every fragment, it removes the shield buff, drops the champion's fragments and starts a reset.
 * State changes reach every peer through Rpc_synState, which drives the screen mask, camera shake,
 * tutorial tips and the rule module's timer. Every peer advances ariaTime locally, while only the
 * server reports the win.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Altar : TriggerObj {
    /// <summary>
    /// States run NONE, then ARISING on trigger, then RESETING when the channel breaks, then back
    /// to NONE once ariaTime drains.
    /// </summary>
    public const byte STATE_NONE = 0;
    public const byte STATE_ARISING = 1;
    public const byte STATE_RESETING = 2;
    [ShowInInspector("coll")]
    public ColliderListener coll;
    [ShowInInspector("coll2")]
    public ColliderListener coll2;
    public float ariaTimeMax = 0;
    protected float[] ariaTimeArr;
    public float ariaTime;
    public bool isArising;
    bool isLock;
    byte state;
    public Player champion;
    public System.Action onTipOutsideAct;
    public System.Action onTipInsideAct;
    public System.Action onTipCloseAllAct;


    protected override void awake() {
        base.awake();
        coll.type = typeof(Player);
        coll.onEnter = onEnter;
        coll.onExit = onExit;
        myGame.ruleModule.altar = this;
    }

    protected override void start() {
        base.start();
        FragmentTipUI ui = this.ui.getUI<FragmentTipUI>();
        ui.setFragmentCount((byte)4);

        //UI互動
        ui.show();

        // Only the server reads coll2.list, so only the server sets the inner collider's filter.
        if (isServer) {
            coll2.type = typeof(Player);
        }
    }

    private void onEnter(object obj) {
        Player p = obj as Player;

        if (p != null) {
            p.altar = this;
            // The key hint opens only for the local player carrying at least one fragment.
            if (p.isSelf && p.heroFragList.Count > 0) {
                TutorUI tutorUI = ui.getUI<TutorUI>();
                tutorUI.openTriggerKey();
            }
        }
    }

    private void onExit(object obj) {
        Player p = obj as Player;

        if (p != null) {
            p.altar = null;
            if (p.isSelf) {
                TutorUI tutorUI = ui.getUI<TutorUI>();
                tutorUI.closeTriggerKey();
            }
        }
    }

    public void trigger(Player p) {
        // altarCount rises on every call, even while a channel is already running.
        p.playerResults.altarCount++;
        if (this.state == STATE_NONE) {
            champion = p;
            int fragCount = p.heroFragList.Count;
            if (champion != null) {

                // Fragment count picks the channel length: one fragment uses index 0, and four or
                // more use index 3. Zero fragments are logged and treated as one.
                int ariaIndex = fragCount - 1;
                if (ariaIndex < 0) { Debug.LogError("Altar level < 0 : " + ariaIndex); ariaIndex = 0; }
                if (ariaIndex >= 3) {
                    ariaIndex = 3;
                }
                ariaTimeMax = ariaTimeArr[ariaIndex];

                Buff buff = myGame.buffModule.createBuff(data.defaultAltarShield, null, ariaIndex, 99);
                champion.addBuff(buff);

                // state is not changed here. It changes when Rpc_synState runs, and that call also
                // carries the fragment count and the rule module's current time count.
                Rpc_synState(STATE_ARISING, champion.gameObject, (byte)fragCount, myGame.ruleModule.timeCount);
            }
        }
    }


    protected override void update() {
        base.update();
        if (isServer) {
            // While control is locked and damage is stopped, as after a tutorial win, the inside
            // check is paused.
            if (myGame.isLockControl && myGame.ruleModule.stopDamage) {
                return;
            }
            if (state == STATE_ARISING) {
                bool isAliveInside = false;
                if (champion != null) {
                    // The champion counts as inside only if found in the inner collider, alive and
                    // still holding fragments.
                    for (int i = 0; i < coll2.list.Count; i++) {
                        Player p = coll2.list[i] as Player;
                        if (p == null) continue;
                        int fragCount = p.heroFragList.Count;
                        if (fragCount == 0 || p.isDead) continue;
                        if (p == champion) {
                            isAliveInside = true;
                            break;
                        }
                    }
                } else {
                    isAliveInside = false;
                }


                if (!isAliveInside) {
                    myGame.ruleModule.altarState = state = STATE_RESETING;
                    if (champion != null) {
                        champion.removeBuff(data.defaultAltarShield);
                        champion.dropAllFragment(true);

                    }
                    champion = null;
                    Rpc_synState(STATE_RESETING, null, 0, 0);
                }
            }
        }


        if (state == STATE_ARISING) {
            ariaTime = ariaTime + Time.deltaTime;
            
            // isLock makes the win report fire only once for this altar.
            if (isServer && ariaTime >= ariaTimeMax && !isLock) {
                myGame.ruleModule.taskAchieved(champion);
                isLock = true;

                if(myApp.gameMode == GameMode.tutor) {
                    myGame.isLockControl = true;
                    myGame.ruleModule.stopDamage = true;
                }
            }
            if (ariaTime > ariaTimeMax) {
                ariaTime = ariaTimeMax;
            }
        } else if (state == STATE_RESETING) {
            // Resetting drains ten times faster than charging: a full 6 second bar empties in 0.6
            // seconds.
            ariaTime = ariaTime - Time.deltaTime * 10;
            if (ariaTime <= 0) {
                ariaTime = 0;
                state = STATE_NONE;
                champion = null;
            }
        }
    }

    [ClientRpc]
    void Rpc_synState(byte state, GameObject championObj, byte fragCount, float synTime) {
        Player champ = null;
        if (championObj) {
            champ = championObj.GetComponent<Player>();
        }
        this.state = state;
        myGame.ruleModule.setAltarState(this, state, champ);
        BlackMask bkMask = ui.getUI<BlackMask>("BlackMask");
        if (state == STATE_ARISING) {
            Camera.main.GetComponent<CameraFollow>().shake(1.5f, 10.0f, 0.025f);
            
            //教學提示
            if (myApp.gameMode == GameMode.tutor || myApp.tutorModule.underTipLimitLevel()) {
                // isTeachSpell limits the spell tip to its first showing.
                QuestTipUI qtUI = ui.getUI<QuestTipUI>();
                if (!qtUI.isTeachSpell) {
                    qtUI.triggerUI("str_tip_finalLevel04", -1);
                    qtUI.isTeachSpell = true;
                }

                if (onTipOutsideAct != null) {
                    onTipOutsideAct();
                }
                if(myApp.gameMode == GameMode.tutor) {
                    ui.getUI<TutorBobTipUI>().destoryBobTip(this);
                    ui.getUI<TutorBobTipUI>().addStringList("ui_active_bobTip");
                } else {
                    ui.getUI<TutorBobTipUI>().destoryBobTip(this);
                    ui.getUI<TutorBobTipUI>().addStringList("ui_active_bobTip02");
                }
            }

            bkMask.gradual(2f, new Color(0.008f, 0.02f, 0.13f, 0.35f));
            // Clients recompute the channel length here, because only the server runs trigger.
            int ariaIndex = fragCount - 1;
            if (ariaIndex >= 3) {
                ariaIndex = 3;
            }
            ariaTimeMax = ariaTimeArr[ariaIndex];
            myGame.ruleModule.isStopTimeCount = true;
            // A zero synTime leaves the local time count as it is.
            if (synTime != 0) {
                myGame.ruleModule.timeCount = synTime;
            }

            //祭壇啟動時怪要消失掉
            if (isServer) {
                // On activation, the server kills every minion within 3.6 units of the altar.
                foreach (Entity e in myGame.world.allEntList) {
                    Minion m = e as Minion;
                    if (m) {
                        if (distance(m, this) <= 3.6f) {
                            m.dead();
                        }
                    }
                }
            }
        } else if(state == STATE_RESETING) {
            bkMask.gradual(2f, new Color(0, 0, 0, 0));
            myGame.ruleModule.isStopTimeCount = false;

            //教學閉關或祭壇解除
            if (myApp.gameMode == GameMode.tutor || myApp.tutorModule.underTipLimitLevel()) {
                if(onTipInsideAct != null) {
                    onTipInsideAct();
                }

                ui.getUI<TutorBobTipUI>().resetString("ui_active_bobTip02");
                ui.getUI<TutorBobTipUI>().createBobTip(new Vector2(0, 1.5f), this, "ui_active_bobTip02",false ,true);

            }
        }
        // The reset call passes no champion object, so this clears champion on every peer.
        champion = champ;
    }

    void UNetVersion() {}
}
