/*
 * Runs an ice dragon boss whose shield depends on defender minions. On the server it applies its
 * opening buffs and shield skill, summons two defenders at random corners of a square around the
 * map centre, and has checkShield keep the shield buff only while any defender exists. think is a
 * state machine on the base-class state value. Its attack states call skillShot, which locks
 * movement, parks the boss in idle state 5 and after a delay returns it to state 0. The action-2
 * attack roars, drops timed frozen bombs in patterns over a 5x5 grid, then breaks the ice on every
 * client and summons the defenders again.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
public class BossIceDragon : Boss {
  public Minion iceDefender;
  /// <summary>
  /// Set when the boss starts walking back to the centre, so the AI path is cleared only on the
  /// first step of a return; doBossMove resets it for the next return.
  /// </summary>
  private bool isMoveBack;
  /// <summary>
  /// Holds four candidate defender spots; summnonDefend shuffles this list in place and summons at
  /// its first two entries.
  /// </summary>
  private List<DefendPos> defendPos = new List<DefendPos>();
  protected override void awake() {
    base.awake();
    hpMax = hpMax;
  }
  protected override void start () {
    base.start ();
    // Builds the corners of a square 8 cells wide centred on Map.CENTER, in the order (-4,-4),
    // (+4,-4), (+4,+4), (-4,+4). Values are truncated to int, so a centre x of 10.5 gives corners
    // at x 6 and 14.
    int[] arx = new int[4]{
      (int)(Map.CENTER.x - 4),
      (int)(Map.CENTER.x + 4),
      (int)(Map.CENTER.x + 4),
      (int)(Map.CENTER.x - 4)
    };
    int[] ary = new int[4]{
      (int)(Map.CENTER.y - 4),
      (int)(Map.CENTER.y - 4),
      (int)(Map.CENTER.y + 4),
      (int)(Map.CENTER.y + 4)
    };
    for (int i = 0;i < 4;i++) {
      DefendPos dp = new DefendPos();
      dp.pos = new Vector2(arx[i], ary[i]);
      defendPos.Add(dp);
    }
    // The buffs, the opening shield skill and the shield check scheduled at 0.5 seconds are set up
    // only on the server.
    if (isServer) {
      Buff buff = myGame.buffModule.createBuff("boss_commonDefend", null, 0, 99);
      addBuff(buff);
      buff = myGame.buffModule.createBuff("boss_redDragonShield", null, 0, 99);
      addBuff(buff);
      buff = myGame.buffModule.createBuff("bossBlueDradonRoar", null, 0, 99);
      addBuff(buff);
      SkillData skillData = data.getSkillData("boss_blueDragon_shield", 0);
      myGame.battleModule.performNextSkill(this, skillData, false, false);
      invoke(checkShield, 0.5f, 0.5f);
    }
    if (isServer) {
      summnonDefend();
    }
  }
  protected override void update () {
    base.update ();
    // Called every frame with whether the shield buff is present; BossView subscribes and switches
    // its colour effect on or off with this value.
    if (onFlicker != null) {
      onFlicker(hasBuff("boss_redDragonShield"));
    }
    
  }

  protected override void think() {
    // State 0 picks targets and starts a 2-second boss move. State 1 chases, state 5 idles, and
    // states 2 and 6 attack. Which state follows 0 is set outside this class.
    switch (state) {
      case 0:
        findOtherPlayerList();
        doBossMove(2f);
        break;
      case 1:
        if (canMove() && !lockMove) {
          // The chase is tied to the centre: the boss follows its target only while it is within
          // 1.25 units of Map.CENTER. At 2 units out it walks back even when it has a target.
          float lDisToCenter = Vector2.Distance(Map.CENTER, pos);
          if (targetEnt != null && lDisToCenter < 1.25f) {
            ai.moveTo(targetEnt.pos);
          } else {
            if (!isMoveBack){
              ai.path = null;
              isMoveBack = true;
            }
            ai.moveTo(Map.CENTER);
          }
        }
        break;
      case 5:
        doStay();
        break;
      case 2:
        // State 2 always uses action 0 with a 2-second lock; when attackCount is 2 the EX ice ball
        // replaces the normal one.
        if (attackCount == 2) {
          skillShot("boss_blueDragon_iceBallEX", 0, 2);
        } else {
          skillShot("boss_blueDragon_iceBall", 0, 2);
        }
        break;
      case 6:
        // Action 2 starts the roar, the bomb rain and the defender respawn. It holds the boss for
        // 9.5 s, longer than the last scheduled bomb at 4 + 1.6 = 5.6 s.
        skillShot("blueDragon_iceFrozenBombAction", 2, 9.5f);
        break;

    }
  }

  protected override void checkShield() {
    // Counts defender minions by kind across all world entities. Any count above zero adds the
    // shield buff again and zero removes it, so killing both defenders drops the shield until the
    // next summon.
    int lCount = 0;
    foreach(Entity target in myGame.world.allEntList) {
      if (target.kindID == "blueDragonDefendMinion") {
        lCount++;
      }
    }
    
    if (lCount == 0) {
      removeBuff("boss_redDragonShield");
    } else {
      Buff buff = myGame.buffModule.createBuff("boss_redDragonShield", null, 0, 99);
      addBuff(buff);
    }
  }
  protected override void doBossMove(float time) {
    // Starting a new move clears isMoveBack, so the next return to the centre resets the path
    // again.
    isMoveBack = false;
    base.doBossMove(time);
  }
  /// <summary>
  /// Left empty, so in state 5 the boss does nothing until the skillShot timer sets the state back
  /// to 0.
  /// </summary>
  protected override void doStay() {
  }
  /// <summary>
  /// Runs only on the server. Aims at the current position of targetEnt, freezes movement, casts
  /// the skill and parks the boss in state 5. After time seconds the callback releases the lock and
  /// returns to state 0. For action 2 it checks isDead first, so a dead boss skips the ice break,
  /// the respawn and the reset.
  /// </summary>
  private void skillShot(string skillName, byte action, float time) {
    if (isNotServer) {
      return;
    }
    SkillData skillData = data.getSkillData(skillName, 0);

    // The direction is the raw offset to the target and is not normalised here.
    Vector2 lDir = targetEnt.pos - pos;
    lockMove = true;
    movingDir = Vector2.zero;
    bossUseSkill(skillData, this, lDir, action);
    state = 5;
    invoke(() => {
      if (action == 2) {
        if (isDead) {
          return;
        }
        iceBroken();
        if (isServer) {
          summnonDefend();
        }
      }
      lockMove = false;
      state = 0;
    }, time);
  }
  /// <summary>
  /// After the base cast, action 2 adds two things on the server: the roar summon at the boss
  /// position and the ice-ball rain. It also plays the roar sound with broadcast set wherever this
  /// runs.
  /// </summary>
  protected override void bossUseSkill(SkillData skill, AssetsPoint target, Vector2 dir, byte action) {
    base.bossUseSkill(skill, target, dir, action);
    if (action == 2) {
      if (isServer) {
        doRoarSkill(pos);
        skillIceBall();
      }
      SoundRequest req = new SoundRequest();
      req.name = "char_dragon_roar02";
      req.broadcast = true;
      playSound(req);
      
    }
    
  }

  /// <summary>
  /// Schedules three waves of frozen bombs, starting at 0, 2 and 4 seconds.
  /// </summary>
  private void skillIceBall() {
    int lAreaCount = 5;
    List<int> lAreaOrder = new List<int>();
    for (int i = 0; i < 6; i++) {
      lAreaOrder.Add(i);
    }
    int[] lFallOrder = new int[3];
    int[][] orders = new int[][]{
       new int[]{0, 5, 6, 9},
       new int[]{1, 4, 7, 10},
       new int[]{2, 3, 8, 11}
    };
    // Picks one column of orders at random, and its three entries set the pattern of each wave.
    // For example index1 = 2 gives patterns 6, 7, 8: the centre line, then the two lines beside
    // it, then the two edge lines. index1 = 1 gives 5, 4, 3: the centre, the inner ring, then the
    // outer ring.
    int index1 = UnityEngine.Random.Range(0, orders[0].Length);
    lFallOrder[0] = orders[0][index1];
    lFallOrder[1] = orders[1][index1];
    lFallOrder[2] = orders[2][index1];

    // Makes a 5x5 grid of points spaced 3 cells apart, from -6 to +6 around the centre on both
    // axes, with index = 5 * xStep + yStep. xStep 2 and yStep 2 give index 12, the centre cell,
    // and index 0 is the corner at (-6, -6). Map.getIndex followed by getPos snaps each point to a
    // map cell position.
    Vector2[] fallPos = new Vector2[lAreaCount * lAreaCount];

    for (int lRow = 0; lRow < lAreaCount; lRow++) {
      for (int lCol = 0; lCol < lAreaCount; lCol++) {
        int x = (int)(Map.CENTER.x - 6 + lRow * 3);
        int y = (int)(Map.CENTER.y - 6 + lCol * 3);
        int index = Map.getIndex(x, y);
        Vector2 lPos = Map.getPos(index);
        fallPos[lAreaCount * lRow + lCol] = lPos;
      }
    }

    // lTime is declared inside each iteration, so every lambda captures the start time of its own
    // wave and not the last one.
    float[] lTimeArr = {0, 2, 4};
    for (int i = 0; i < 3;i++) {
      float lTime = lTimeArr[i];
      switch (lFallOrder[i]) {
        // Pattern 0 hits the four cells next to the centre, one every 0.1 s.
        case 0:
          invoke(() => {
            doSkillIceBall(fallPos[17]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[11]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[7]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[13]);
          }, lTime + 0.4f);
          break;
        // Pattern 1 walks a diamond of eight cells, one every 0.1 s.
        case 1:
          invoke(() => {
            doSkillIceBall(fallPos[22]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[16]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[10]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[6]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[2]);
          }, lTime + 0.5f);
          invoke(() => {
            doSkillIceBall(fallPos[8]);
          }, lTime + 0.6f);
          invoke(() => {
            doSkillIceBall(fallPos[14]);
          }, lTime + 0.7f);
          invoke(() => {
            doSkillIceBall(fallPos[18]);
          }, lTime + 0.8f);
          break;
        // Pattern 2 covers the outer ring except the middle cell of each side (10, 22, 14, 2). The
        // last nine cells all land at +0.4 s.
        case 2:
          invoke(() => {
            doSkillIceBall(fallPos[15]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[20]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[21]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[23]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[24]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[19]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[9]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[4]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[3]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[1]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[0]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[5]);
          }, lTime + 0.4f);
          break;
        // Pattern 3 walks the full 16-cell outer ring from corner 0 around to cell 1, one cell
        // every 0.1 s, and ends at +1.6 s.
        case 3:
          invoke(() => {
            doSkillIceBall(fallPos[0]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[5]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[10]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[15]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[20]);
          }, lTime + 0.5f);
          invoke(() => {
            doSkillIceBall(fallPos[21]);
          }, lTime + 0.6f);
          invoke(() => {
            doSkillIceBall(fallPos[22]);
          }, lTime + 0.7f);
          invoke(() => {
            doSkillIceBall(fallPos[23]);
          }, lTime + 0.8f);
          invoke(() => {
            doSkillIceBall(fallPos[24]);
          }, lTime + 0.9f);
          invoke(() => {
            doSkillIceBall(fallPos[19]);
          }, lTime + 1f);
          invoke(() => {
            doSkillIceBall(fallPos[14]);
          }, lTime + 1.1f);
          invoke(() => {
            doSkillIceBall(fallPos[9]);
          }, lTime + 1.2f);
          invoke(() => {
            doSkillIceBall(fallPos[4]);
          }, lTime + 1.3f);
          invoke(() => {
            doSkillIceBall(fallPos[3]);
          }, lTime + 1.4f);
          invoke(() => {
            doSkillIceBall(fallPos[2]);
          }, lTime + 1.5f);
          invoke(() => {
            doSkillIceBall(fallPos[1]);
          }, lTime + 1.6f);
          break;
        // Pattern 4 hits the eight cells around the centre in three bursts, at +0.2, +0.4 and +0.6
        // s.
        case 4:
          invoke(() => {
            doSkillIceBall(fallPos[16]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[11]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[6]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[7]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[8]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[13]);
          }, lTime + 0.6f);
          invoke(() => {
            doSkillIceBall(fallPos[18]);
          }, lTime + 0.6f);
          invoke(() => {
            doSkillIceBall(fallPos[17]);
          }, lTime + 0.6f);
          break;
        // Pattern 5 is the centre cell alone.
        case 5:
          invoke(() => {
            doSkillIceBall(fallPos[12]);
          }, lTime + 0.2f);
          break;
        // Pattern 6 is the line through the centre at xStep 2, one cell every 0.1 s. Patterns 7
        // and 8 are the two lines beside it and the two edge lines, each pair falling in step.
        case 6:
          invoke(() => {
            doSkillIceBall(fallPos[10]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[11]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[12]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[13]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[14]);
          }, lTime + 0.5f);
          break;
        case 7:
          invoke(() => {
            doSkillIceBall(fallPos[15]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[16]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[17]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[18]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[19]);
          }, lTime + 0.5f);
          invoke(() => {
            doSkillIceBall(fallPos[5]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[6]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[7]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[8]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[9]);
          }, lTime + 0.5f);
          break;
        case 8:
          invoke(() => {
            doSkillIceBall(fallPos[20]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[21]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[22]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[23]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[24]);
          }, lTime + 0.5f);
          invoke(() => {
            doSkillIceBall(fallPos[0]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[1]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[2]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[3]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[4]);
          }, lTime + 0.5f);
          break;
        // Patterns 9 to 11 repeat 6 to 8 on the other axis: the line at yStep 2, then yStep 1 and
        // 3, then the edges at yStep 0 and 4.
        case 9:
          invoke(() => {
            doSkillIceBall(fallPos[22]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[17]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[12]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[7]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[2]);
          }, lTime + 0.5f);
          break;
        case 10:
          invoke(() => {
            doSkillIceBall(fallPos[21]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[16]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[11]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[6]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[1]);
          }, lTime + 0.5f);
          invoke(() => {
            doSkillIceBall(fallPos[23]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[18]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[13]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[8]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[3]);
          }, lTime + 0.5f);
          break;
        case 11:
          invoke(() => {
            doSkillIceBall(fallPos[20]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[15]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[10]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[5]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[0]);
          }, lTime + 0.5f);
          invoke(() => {
            doSkillIceBall(fallPos[24]);
          }, lTime + 0.1f);
          invoke(() => {
            doSkillIceBall(fallPos[19]);
          }, lTime + 0.2f);
          invoke(() => {
            doSkillIceBall(fallPos[14]);
          }, lTime + 0.3f);
          invoke(() => {
            doSkillIceBall(fallPos[9]);
          }, lTime + 0.4f);
          invoke(() => {
            doSkillIceBall(fallPos[4]);
          }, lTime + 0.5f);
          break;
      }
    }
    
  }

  private void iceBroken() {
    Rpc_iceBroken();
  }

  /// <summary>
  /// Runs on every client. It fades the in-game mask to a pale blue tint over BLOCK_TIME, fades it
  /// out over 0.3 s once BLOCK_TIME has passed, and swaps the tip text.
  /// </summary>
  [ClientRpc]
  private void Rpc_iceBroken() {
    
    BlackMask lBlackMask = ui.getUI<BlackMask>("InGameMask");
    lBlackMask.fadeInByColor(BLOCK_TIME, new Color(0.8f, 0.8f, 1f, 0.75f));
    invoke(() => {
      lBlackMask.fadeOutByColor(0.3f, new Color(0.8f, 0.8f, 1f, 0.75f));
    }, BLOCK_TIME);
    ui.getUI<TutorBobTipUI>().resetStringByOnly("ui_loaddingTip_iceDragon_tip02_desc");
  }
  private void doSkillIceBall(Vector2 pos, float dis = 0) {
    // This check is needed because bombs are scheduled seconds ahead and the boss may die in the
    // meantime. With the default dis of 0 the random offset is Range(-0, 0), so a bomb lands
    // exactly on its grid point.
    if (isDead) {
      return;
    }
    float lOffsetX = UnityEngine.Random.Range(-dis, dis);
    float lOffsetY = UnityEngine.Random.Range(-dis, dis);
    pos = pos + new Vector2(lOffsetX, lOffsetY);
    UseSkillRequest req = new UseSkillRequest();
    SkillData skillData = data.getSkillData("blueDragon_iceFrozenBomb", 0);
    req.skill = skillData;
    myGame.battleModule.sysSummon(this, req, pos);
  }

  /// <summary>
  /// First removes existing defenders, but only those that cast to ServantMinion, with
  /// isRunDeadEvent cleared before dead(). Then it summons new defenders at two distinct corners,
  /// since it shuffles the four positions and takes the first two.
  /// </summary>
  private void summnonDefend() {
    foreach(Entity target in myGame.world.allEntList) {
      if (target.kindID == "blueDragonDefendMinion") {
        ServantMinion lSm = target as ServantMinion;
        if (lSm != null) {
          lSm.isRunDeadEvent = false;
          lSm.dead();
        }

      }
    }
    
    MyUtility.shuffle(defendPos);
    for (int i = 0; i < 2; i++) {
      doSummnonDefend(defendPos[i].pos);
    }
  }

  private void doSummnonDefend(Vector2 pos) {
    UseSkillRequest req = new UseSkillRequest();
    SkillData skillData = data.getSkillData("blueDragon_summonDefend", 0);
    req.skill = skillData;
    myGame.battleModule.sysSummon(this, req, pos);
  }

  protected void doRoarSkill(Vector2 pos) {
    UseSkillRequest req = new UseSkillRequest();
    SkillData skillData = data.getSkillData("boss_blueDragon_Roar", 0);
    req.skill = skillData;
    myGame.battleModule.sysSummon(this, req, pos);
  }

  protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp) {
    base.onHurt(attackInfo, beforeHp, afterHp);
  }

  /// <summary>
  /// Destroys leftover entities of the listed ice thorn and frozen bomb kinds before running the
  /// base exit.
  /// </summary>
  public override void bossExit(bool isDontTriggerDeadEvent = true) {
    foreach(Entity target in myGame.world.allEntList) {
      if (target.kindID == "iceThornMinion_Boss" ||
      target.kindID == "iceThornMinion" ||
      target.kindID == "iceFrozenBombMinion_Boss") {
        target.destroy(false);
      }
    }
    
    base.bossExit(isDontTriggerDeadEvent);
  }

  /// <summary>
  /// Mutable holder for one corner position, kept in the list that summnonDefend shuffles.
  /// </summary>
  private class DefendPos {
    public Vector2 pos;
  }
}
