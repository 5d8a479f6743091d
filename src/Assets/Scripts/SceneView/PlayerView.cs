/*
 * Draws a player and keeps it in step with the game state. In awake it subscribes to the Player's
 * event callbacks. Each frame, update builds the hero model once hero data and a skin prefab
 * exist. It then syncs the freeze, speed-blur and size-blur effects, the tint, the name label and
 * the head hints. For the local player it also syncs the stealth and grayscale camera overlays,
 * the HP/MP/hero-value bar and the skill-cooldown spots. isSelf is copied from the Player 0.2
 * seconds after start, so self-only branches stay off for the first frames.
 */
using UnityEngine;
using System.Text;

public class PlayerView : CreatureView {

	public TextMesh mainNum;
	protected Player player;
	private bool showCamp = false;
	protected GameObject model;
	public TextMesh userNameText;
	public HeadHintControl headHintControl;
	private CameraFollow cam;
	public MyBlurEffect blurEffect;
	public MyBlurEffect blurBigEffect;
	/// <summary>
	/// Last addHpMax used to pick the size-blur level; the blur is cleared and re-leveled only when
	/// this differs from the current value.
	/// </summary>
	private int lastAddHpMaxValue = 0;
	public GameObject freezeEffect;
	private bool hasInit = false;
	public MeshRenderer userName;
    public AtkBuffDisplay userNameEffect;
    private bool isSettingNameEffect;

	public GameObject blockPrefab;
	public GameObject awardPrefab;

	protected Color selfTextColor = new Color(1, 1, 0.75f);
	CharacterColorVarity ccv;
	/// <summary>
	/// Tint vector last pushed to ccv; updateHeroColor reconfigures ccv only when the newly chosen
	/// vector differs from it.
	/// </summary>
	Vector3 lastVarietyColor = Vector3.zero;
	/// <summary>
	/// Cycles through 0, 1, 2 so successive boss-score popups appear at different heights.
	/// </summary>
	int addBossScorePosIndex;
	/// <summary>
	/// Bat state seen on the previous check, so the bat animation triggers fire only when the state
	/// changes.
	/// </summary>
	bool lastIsBat = false;
	float flashAlphaTimer;
	/// <summary>
	/// Stealth overlay strength, kept in 0..1 and eased toward 1 or 0 at 6 per second.
	/// </summary>
	float stealthOverlayInt;
	/// <summary>
	/// Direction of the revival-protection alpha pulse: positive rises, zero or negative falls, so
	/// the first swing goes down.
	/// </summary>
	int revialAlphaDir;
	protected override void awake() {
		base.awake();
		// The as cast yields null for a non-Player target, and the subscriptions below would then
		// throw.
		player = target as Player;
		player.onDeadAct += onDead;
		player.onRevivalAct += onRevival;
		player.onGhostAct += onGhost;
		player.onRevivalTimeShowAct += onRevivalTimeShow;
		player.onFlyToAct += onFlyTo;
		player.onHurtedEffectAct += onHurtedEffect;
		player.onAwardEffectAct += onAwardEffect;

		player.onAddBossScore += onCreateAddBossScoreText;
		player.onAwardAct += onAward;
		player.onBatEnd += onBatEnd;
		player.onLiftsAct += onLifts;
		// The hero effect prefab supplies the head hint, both blur effects and the freeze effect;
		// setupCharacter and update use blurEffect, blurBigEffect and freezeEffect without null
		// checks.
		if(data.heroEffect) {
			GameObject cpObj = Instantiate(data.heroEffect, Vector3.zero, Quaternion.identity) as GameObject;
			cpObj.transform.parent = transform;
			cpObj.transform.localPosition = Vector3.zero;
			headHintControl = cpObj.GetComponentInChildren<HeadHintControl>();
			var blurEffects = cpObj.transform.GetComponentsInChildren<MyBlurEffect>(true);
			// Blurs are sorted by isAddSpeedBlurMode: a speed-mode one becomes blurEffect and any
			// other becomes blurBigEffect; with several of one kind, the last found wins.
			for(int i=0;i < blurEffects.Length;i++) {
				if(blurEffects[i].isAddSpeedBlurMode) {
					blurEffect = blurEffects[i];
				}else {
					blurBigEffect = blurEffects[i];
				}
			}
			freezeEffect = cpObj.transform.Find("IceFreeze").gameObject;
		}
	}

	void onBatEnd() {
		if(charAnim != null) {
			charAnim.setTrigger("t_bat_end");
		}
		// Clearing lastIsBat makes updateWolfTransfigure treat the next sighting of the wolf_bat
		// buff as a new change.
		lastIsBat = false;
	}

	protected override void start() {
		base.start();
		// isSelf is set only after 0.2 seconds, so self-only UI and camera work in update is
		// skipped until then.
		invoke(()=> {
			isSelf = player.isSelf;
		}, 0.2f);
	}
	void onDead() {
		// onRevival calls toSaturation with 1f and 0.4f as the counterpart to this call.
		myGame.viewModule.toSaturation(0.2f,0.8f);
	}

	protected override void onGameStart() {
		base.onGameStart();
	}

	/// <summary>
	/// Runs every frame from update. Only the local player's label is recolored here, using
	/// finalAlpha; other players keep the color that updateColor set.
	/// </summary>
	public void refreshUserNameText() {
		if(player.playerInfo != null) {
			StringBuilder sb = new StringBuilder();
			sb.Append(player.playerInfo.userName);
			userNameText.text = sb.ToString();
			if(isSelf) {
				Color clr = selfTextColor;
				clr.a = finalAlpha;
				userNameText.color = clr;
			}
		}
	}

	/// <summary>
	/// Maps 10..13 to A, B, C and D; any other value is written in decimal, e.g. 9 gives "9" and 14
	/// gives "14".
	/// </summary>
	string getAccStr(int i) {
		if(i == 12)
			return "C";
		if(i == 11)
			return "B";
		if(i == 10)
			return "A";
		if(i == 13)
			return "D";
		return i + string.Empty;
	}

	/// <summary>
	/// Called every frame. It returns early until heroData and a skin prefab exist, and the model
	/// check keeps instantiation to one time. charAnim, sprites and ccv come from the new model,
	/// and both blur fields must already be set.
	/// </summary>
	void setupCharacter() {
		if(player.heroData == null) {
			return;
		}
		GameObject prefab = player.heroData.getPrefab(player.playerInfo.skinIndex);

		if(prefab == null) {
			return;
		}
		if(model != null) {
			return;
		}
		GameObject cpObj = (GameObject)Instantiate(prefab);
		cpObj.transform.parent = transform;
		cpObj.transform.localPosition = Vector3.zero;
		cpObj.AddComponent<SpriteDepthController>();
		charAnim = cpObj.GetComponent<CharacterAnimAdapter>();
		blurEffect.caa = charAnim;
		blurBigEffect.caa = charAnim;
		sprites = charAnim.sprites;
		charAnim.setActTimer(player.actTimer);
		model = cpObj;
		ccv = cpObj.GetComponent<CharacterColorVarity>();
		isSettingNameEffect = false;
		refreshUserNameText();
	}

	protected override void update() {
		base.update();
		// setupCharacter runs first so that charAnim and ccv exist for the color and wolf updates
		// on the frame the model is built.
		setupCharacter();
		updateColor();
		updateWolfTransfigure();
		updateHeroColor();
		if(player.buffSub.isFreeze) {
			freezeEffect.SetActive(true);
		}else {
			freezeEffect.SetActive(false);
		}

		if(isSelf) {
			if(player.buffSub.isStealth) {
				// At 6 per second the overlay fades fully in or out in about 1/6 second; e.g. with
				// deltaTime 0.02, 0.5 rises to 0.62.
				stealthOverlayInt += 6 * Time.deltaTime;
				if(stealthOverlayInt > 1)
					stealthOverlayInt = 1;
			}else {
				stealthOverlayInt -= 6 * Time.deltaTime;
				if(stealthOverlayInt < 0)
					stealthOverlayInt = 0;
			}
			myGame.camc.setStealthOverlayInt(stealthOverlayInt);

			if(player.isDead) {
				myGame.camc.setGrayscaleEnable(true);

			}else {
				myGame.camc.setGrayscaleEnable(false);
			}
		}
		if(player.isGhost) {
			alpha = 0.5f;
			Debug.Log(alpha);
		}
		// Speed blur is shown only while speedMagni is above 1 and the player is visible.
		if(player.buffSub.speedMagni > 1 && player.isVisible) {
			blurEffect.gameObject.SetActive(true);
		}else {
			blurEffect.gameObject.SetActive(false);
		}
		if(player.addHpMax > 0 && player.isVisible) {
			// The level is re-chosen only when addHpMax changes: above 99 gives 2, 67..99 gives 1
			// and 1..66 gives 0; e.g. 80 selects level 1.
			if(lastAddHpMaxValue != player.addHpMax) {
				blurBigEffect.clear();
				if(player.addHpMax > 99) {
					blurBigEffect.biggerLevel = 2;
				}else if(player.addHpMax > 66) {
					blurBigEffect.biggerLevel = 1;
				}else {
					blurBigEffect.biggerLevel = 0;
				}
				lastAddHpMaxValue = player.addHpMax;
			}
			blurBigEffect.gameObject.SetActive(true);
		}else {
			blurBigEffect.gameObject.SetActive(false);
		}
		updateHeadHint();

        if ((bool)userNameEffect) {

            // The name effect follows soulAccLevel every frame.
            userNameEffect.setEffectLevel(player.soulAccLevel);
            isSettingNameEffect = true;		
            if (!isSettingNameEffect && player.playerInfo != null) {
                Encoding big5 = Encoding.GetEncoding("big5");
                byte[] codes = big5.GetBytes(player.playerInfo.userName);
                int len = codes.Length;
                if (len > 0) {
                    userNameEffect.setEffectSize(len * 0.23f);
                }
            }
        }

        if ((bool)headHintControl) {
			headHintControl.setAlpha(finalAlpha);
		}
		refreshUserNameText();

		if(player.hero == Hero.Engineer && charAnim != null) {
			if(player.hasBuff("engineer_sleep")) {
				charAnim.setBool("b_sleep", true);
			}else {
				charAnim.setBool("b_sleep", false);

			}
		}
		// The state bar is created on the first frame isSelf holds, then refreshed every frame
		// after that.
		if(isSelf) {
			if(stateBar == null) {
				stateBar = ui.getUI<EntityStateUI>().createBar(player);
			}
			int fcnt;
			float hvPercent, hvPercent2;
			getHeroValuePercent(out hvPercent, out hvPercent2, out fcnt);
			stateBar.hpBar.setValue(player.hp, player.hpMax);
			stateBar.mpBar.setValue((float)player.mp, (float)player.mpMax);
			stateBar.hvBar.setValue(hvPercent);
			stateBar.hvBar2.setValue(hvPercent2);
			stateBar.setFrameCount(fcnt);
			// Frame type 2 is used when the hero has no hero-value segments (fcnt 0), and type 3
			// otherwise.
			if(fcnt == 0) {
				stateBar.setFrameType(2);
			}else {
				stateBar.setFrameType(3);
			}

			SkillData sd;
			sd = player.spSkill;
			// Spot 0 is the special skill: state 1 while a cooldown timer exists for it, and 2
			// when there is none.
			CDTimer cdt = player.cdModule.getCDTime(sd);
			if(cdt != null) {
				stateBar.setSkillSpot(0, 1);
			}else {
				stateBar.setSkillSpot(0, 2);
			}

			// Spots 1..3 mirror the three scroll equip slots. An empty slot gives 0; otherwise the
			// state is 1 or 2 by cooldown, as for spot 0.
			for(int i = 0;i < 3;i++) {
				ItemInfo item = player.equipBody.getEquip(EquipPart.Scroll, i);
				if(item == null) {
					stateBar.setSkillSpot(i + 1, 0);
				}else {
					sd = data.getSkillData((ushort)item.value);
					cdt = player.cdModule.getCDTime(sd);
					if(cdt != null) {
						stateBar.setSkillSpot(i + 1, 1);
					}else {
						stateBar.setSkillSpot(i + 1, 2);
					}
				}
			}
		}
		// During revival protection, revivalAlpha ping-pongs between 0.5 and 1 at revivalAlphaFeq
		// per second; at 6 per second each half swing takes about 1/12 second. Outside protection
		// it is pinned at 1.
		if(player.isRevivalProtect) {
			if(revialAlphaDir > 0) {
				revivalAlpha += revivalAlphaFeq * Time.deltaTime;
				if(revivalAlpha >= 1) {
					revivalAlpha = 1;
					revialAlphaDir = -1;
				}
			}else {
				revivalAlpha -= revivalAlphaFeq * Time.deltaTime;
				if(revivalAlpha <= 0.5f) {
					revivalAlpha = 0.5f;
					revialAlphaDir = 1;
				}
			}
			revivalAlpha = revivalAlpha;
		}else {
			revivalAlpha = 1;
		}
	}
	float revivalAlphaFeq = 6;
	/// <summary>
	/// Fills two bar values and a segment count for the current hero, usually as (acc + 1) / accMax
	/// of a buff, e.g. acc 1 of accMax 4 gives 0.5. Unlisted heroes fall back to heroValue /
	/// heroValueMax; if that max is not positive, all outputs stay zero.
	/// </summary>
	void getHeroValuePercent(out float heroValue, out float heroValue2, out int frameCount) {
		heroValue = 0;
		heroValue2 = 0;
		frameCount = 0;
		if(player.hero == Hero.Prisoner) {
			float v = 1;
			float v2 = 0;
			CDTimer cdt = player.cdModule.getCDTime(player.spSkill);
			// v is cooldown progress, 1 when no timer exists; e.g. time 3 of timeMax 4 gives 0.25.
			if(cdt != null)
				v = 1 - cdt.time / cdt.timeMax;
			Buff b = player.buffSub.getBuff("prisoner_dash_plus");
			if(b != null) {
				v2 = 1;
			}else {
				b = player.buffSub.getBuff("prisoner_dash_count");
				if(b != null)
					v2 = (b.acc + 1) / (float)(b.accMax);
			}
			// Each part has half weight; e.g. a ready skill with no dash buff gives 0.5.
			heroValue = v * 0.5f + v2 * 0.5f;
			frameCount = 2;
		}else if(player.hero == Hero.Profiteer) {
			Buff b = player.buffSub.getBuff("profiteer_getCoin");
			if(b != null) {
				heroValue = (b.acc + 1) / (float)(b.accMax);
				// The second bar is heroValue scaled by 1 - lifeTime / buffTime; e.g. 0.5 with
				// lifeTime 2 of buffTime 8 gives 0.375.
				heroValue2 = (1f - b.lifeTime / b.data.buffTime) * heroValue;
			}
			frameCount = 4;
		}else if(player.hero == Hero.Princess) {
			Buff b = player.buffSub.getBuff("princess_stack");
			if(b != null) {
				heroValue = (b.acc + 1) / (float)(b.accMax);
			}
			frameCount = 4;
		}else if(player.hero == Hero.Wolf) {
			Buff b = player.buffSub.getBuff("wolf_getBlood");
			if(b != null) {
				heroValue = (b.acc + 1) / (float)(b.accMax);
				heroValue2 = (1f - b.lifeTime / b.data.buffTime) * heroValue;
			}
			frameCount = 3;
		}else if(player.hero == Hero.Assassin) {
			float v = 1;
			float v2 = 0;
			CDTimer cdt = player.cdModule.getCDTime(player.spSkill);
			if(cdt != null)
				v = 1 - cdt.time / cdt.timeMax;
			Buff b = player.buffSub.getBuff("assassin_plus");
			if(b != null) {
				// Each plus stack adds 0.5, and the count buff adds up to 0.5 more. The total is
				// weighted 0.66 against 0.34 for cooldown progress, so a ready skill with no buffs
				// gives 0.34.
				v2 = ((b.acc + 1) * 0.5f);
			}

			b = player.buffSub.getBuff("assassin_count");

			if(b != null) {
				v2 += ((b.acc + 1) / (float)(b.accMax)) * 0.5f;
			}

			heroValue = v * 0.34f + v2 * 0.66f;
			frameCount = 3;
		}else if(player.hero == Hero.Samurai) {
			// While the curse sword is on, the value moves to the second bar.
			Buff b = player.buffSub.getBuff("samurai_curseSwordOn");
			if(b != null) {
				heroValue = 0;
				heroValue2 = player.heroValue / (float)(player.heroValueMax);
			}else {
				heroValue = player.heroValue / (float)(player.heroValueMax);
				heroValue2 = 0f;
			}
			frameCount = 1;
		}else if(player.hero == Hero.Engineer) {
			Buff b = player.buffSub.getBuff("engineer_overload");
			if(b != null) {
				// During overload the value swaps bars each time Round(time * 10) changes parity,
				// so it blinks every tenth of a second.
				if(Mathf.Round(Time.time * 10f) % 2 == 0) {
					heroValue = 0;
					heroValue2 = player.heroValue / (float)(player.heroValueMax);
				}else {
					heroValue = player.heroValue / (float)(player.heroValueMax);
					heroValue2 = 0;
				}
			}else {
				heroValue = player.heroValue / (float)(player.heroValueMax);
				heroValue2 = 0;
			}
			frameCount = 1;
		}else if(player.heroValueMax > 0) {
			heroValue = player.heroValue / (float)(player.heroValueMax);
			frameCount = 1;
		}
	}
	/// <summary>
	/// Sets the name effect's visibility and the label color with visibleAlpha;
	/// refreshUserNameText, later in the same frame, sets the local player's color again with
	/// finalAlpha.
	/// </summary>
	void updateColor() {
		if((bool)userNameEffect) {
			userNameEffect.setVisible(player.isVisible);
		}
		if((bool)userName) {
			Color c = isSelf ? selfTextColor : Color.white;
			c.a = visibleAlpha;
			userNameText.color = c;
		}
	}
	void onHurtedEffect(Vector2 dir) {
		if(blockPrefab != null) {

			// The block effect is rotated to face the hit direction and spawned half a unit above
			// the player.
			float angle = MyUtility.v2ToAngle(dir.normalized);
			GameObject go = Instantiate(blockPrefab, player.pos + new Vector2(0, 0.5f), Quaternion.Euler(0, 0, angle)) as GameObject;
			go.transform.SetParent(transform);
		}
	}

	void onAwardEffect() {
		if(awardPrefab != null) {

			GameObject go = Instantiate(awardPrefab, (Vector3)player.pos + new Vector3(0, 0), Quaternion.Euler(0, 0, 0)) as GameObject;
			// The award effect goes to the world, not under this view, so it is not parented to
			// the player.
			MyWorld.add(go);
		}
	}

	/// <summary>
	/// Chooses a tint vector and mode from the hero and its buffs, with mode 1 by default. A z of 0
	/// turns ccv off; otherwise x, y and z go to ccv.setting.
	/// </summary>
	public void updateHeroColor() {
		Hero hero = player.hero;
		Vector3 v = Vector3.zero;
		int mode = 1;
		// Tutorial robots get a fixed tint that takes priority over every hero rule.
		if(player.isRobot && myApp.gameMode == GameMode.tutor) {
			v = new Vector3(0.1f, 0.1f, 1);
		}else if(hero == Hero.Wolf) {
			// -1 gives a zero vector, and any stack count above 2 also leaves v at zero, which
			// turns tinting off.
			int wolfAcc = player.buffSub.getBuffAcc("wolf_getBlood");
			if(wolfAcc == -1) {
				v = Vector3.zero;
			}else if(wolfAcc == 0) {
				v = new Vector3(1f, 2f, 1.5f);
			}else if(wolfAcc == 1) {
				v = new Vector3(1f, 2f, 2.5f);
			}else if(wolfAcc == 2) {
				v = new Vector3(1f, 2f, 4f);
			}
			mode = 0;
		}else if(hero == Hero.Samurai) {
			if(player.buffSub.hasBuff("samurai_curseSwordOn")) {
				mode = 2;
				v = new Vector3(1.5f, 1f, 0.5f);
			}else {
				v = Vector3.zero;
			}
		}else if(hero == Hero.Princess) {
			int acc = player.buffSub.getBuffAcc("princess_stack");
			if(acc == -1) {
				v = new Vector3();
			}else if(acc == 0) {
				v = new Vector3(1.25f, 1f, 1.5f);
			}else if(acc == 1) {
				v = new Vector3(1.5f, 1f, 1.5f);
			}else if(acc == 2) {
				v = new Vector3(1.75f, 1f, 1.5f);
			}else if(acc == 3) {
				v = new Vector3(2f, 1f, 1.5f);
			}
		}else if(hero == Hero.Wizard) {
			if(player.buffSub.hasBuff("wizard_spAttack")) {
				mode = 0;
				v = new Vector3(2f, 1f, 2f);
			}else {
				v = Vector3.zero;
			}
		}else if(hero == Hero.Knight) {
			if(player.buffSub.hasBuff("kinght_buff_cover")) {
				mode = 0;
				v = new Vector3(1.25f, 1f, 1f);
			}else {
				v = Vector3.zero;
			}
		}else if(hero == Hero.Engineer) {
			if(player.buffSub.hasBuff("engineer_overload")) {
				mode = 0;
				v = new Vector3(2f, 1f, 4f);
			}else {
				v = Vector3.zero;
			}
		}
		// Only v is compared, so a mode change with an identical v is not pushed to ccv.
		if(ccv && lastVarietyColor != v) {
			Vector3 v2 = v;
			if(v2.z == 0) {
				ccv.isWork = false;
			}else {
				ccv.setting(v2.x, v2.y, v2.z);
				ccv.isWork = true;
			}
			ccv.mode = mode;
			lastVarietyColor = v;
		}
	}
	/// <summary>
	/// t_bat fires when wolf_bat appears. When it goes away, t_bat_end fires only if heroValue is 1
	/// or less, yet lastIsBat is updated either way.
	/// </summary>
	void updateWolfTransfigure() {
		if(player.hero == Hero.Wolf) {
			bool isBat = player.hasBuff("wolf_bat");
			if(lastIsBat != isBat) {
				if(isBat) {
					if(charAnim != null) {
						charAnim.setTrigger("t_bat");
					}
				}else {
					if(player.heroValue <= 1) {
						if(charAnim != null) {
							charAnim.setTrigger("t_bat_end");
						}
					}
				}
				lastIsBat = isBat;
			}
		}
	}
	void onGhost() {
		if(charAnim != null)
			charAnim.setTrigger("t_idle");
	}
	void onRevival() {
		if(charAnim != null)
			charAnim.repeatTrigger("t_idle", 0.1f, 2);
		// Restores the saturation that onDead lowered.
		myGame.viewModule.toSaturation(1f,0.4f);

	}
	void updateHeadHint() {
		if(headHintControl != null) {
			headHintControl.checkHeadHint(player);
		}
	}
	void onRevivalTimeShow(float time) {
		// A zero time shows nothing; otherwise the value appears as white damage-style text.
		if(time != 0)
			createDamageText(Color.white, string.Empty, time, false);
	}

	/// <summary>
	/// On the local player's first fly-to, the main camera's CameraFollow is bound to this player
	/// and snapped to it. After that, it snaps only when cameraFollow is set.
	/// </summary>
	void onFlyTo(Vector2 prevPos, bool cameraFollow) {
		if(isSelf && cam == null) {
			cam = Camera.main.GetComponent<CameraFollow>();
			cam.target = player;
			cam.jumpToTarget();
		}
		if(cameraFollow && cam) {
			cam.jumpToTarget();
		}
	}

	/// <summary>
	/// Debug info shows money plus one line per equipped item: scrolls as skill name and level,
	/// other items as kindID and value.
	/// </summary>
	protected override void onGUI() {
		base.onGUI();
		info("money", player.money);
		string name = "\n";
		foreach(EquipSlot eq in player.equipBody.equipSlotArr) {
			if(eq.item != null) {
				if(eq.type == EquipPart.Scroll) {
					SkillData sd = data.getSkillData((ushort)eq.item.value);
					name += sd.skillName + ":" + sd.level + "\n";
				}else {
					name += eq.item.kindID + ":" + eq.item.value + "\n";
				}
			}
		}
		info("v", name);
	}

	void onGetScore(float value) {
		if(value > 0) {
			createDamageText(Color.white, "+", value, false);
		}else {
			createDamageText(Color.white, "-", value, false);

		}
	}

	void onLifts() {
	}

	/// <summary>
	/// Only the local player gets popups. Successive ones sit 0.75, 0.5 and 0.25 above ap.pos and
	/// then wrap, so the fourth uses 0.75 again. Values of zero or less get no sign prefix.
	/// </summary>
	protected void onCreateAddBossScoreText(int value) {
		if(!player.isSelf) {
			return;
		}
		float[] dyArr = new float[] {
			0.75f,
			0.5f,
			0.25f
		};
		value = Mathf.FloorToInt(value);
		Vector3 v = ap.pos;
		if(addBossScorePosIndex >= dyArr.Length) {
			addBossScorePosIndex = 0;
		}
		v.y += dyArr[addBossScorePosIndex];
		addBossScorePosIndex++;
		DamageText aaText = Instantiate<DamageText>(data.damageText);
		aaText.isSide = true;
		MyWorld.add(aaText);
		aaText.transform.position = v;
		if(value > 0) {
			aaText.setValue("+", value);
		}else {
			aaText.setValue(string.Empty, value);
		}
	}
}
