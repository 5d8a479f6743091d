/*
 * Defines a networked 2D creature that is moved by physics forces and adds MP/SP pools, dashing,
 * blocking, knockback on hit, skill and item use, buffs, black-hole pulls and teleport hiding on
 * top of AssetsPoint. Its helper components are created in awake and registered as subs in start.
 * Each update the owner computes a move force, and fixedUpdate applies it along with the summed
 * black-hole force. A skill or item request is checked on the owner, re-checked in a Command, then
 * started by a ClientRpc on every client. From there the ActTimer phase callbacks run the effect
 * at phase 0 and finish the action at phase 2.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

//生物(如果需要打擊感,就繼承此類)
[RequireComponent (typeof(Rigidbody2D))]
public class Creature : AssetsPoint
{
	public const float FIXED_TIMESTEP = 2.0f;
	
	private const float COLLIDE_WALL_HURT = 12;	
	public const float DASH_FORCE = 24; //衝刺力度
	public const float BLOCK_TIME = 0.15f;
	public const float BLOCK_ANGLE = 30;

	public const float LINE_DRAG_MAGNI = 16;
	public const float ATTACK_BACK_FORCE_MAGNI = 1400; //受擊後退力度	
	public const float MOVE_FORCE_MAGNI = 12f; //移動力度
	public const float DASH_FORCE_MAGNI = 160f; //衝刺力度
	public const float DASH_BREAK_MAGNI = 0.4f; //衝刺煞車力道

	public const float BASE_ADJUST = 2f;
	
	public const float HURT_TO_BACKBEAR = 0.02f; //根據傷害計算相應的後退距離
	public const float HURT_TIME_MAGNI = 4; //根據後退距離計算相應的按鍵受限時間
	public const float HURT_ANIMATIONTIME_MAGNI = 8; //根據後退距離計算受傷動畫的持續時間

	[ShowInInspector("MP")]
	public float mpMax = 1000;
	[ShowInInspector("MP回復率")]	
	public float[] mpReduceRate = new float[] { 10, 10, 10 };	
	[ShowInInspector("移動速度")]
	public float movingSpeed = 3;	
	[ShowInInspector("受傷不改變面向")]
	public bool ignoreHurtDir;
	[ShowInInspector("僵直防禦值")]	
	public float hurtDefendValueMax = 100;
	
	[ShowInInspector("SP")]
	public float spMax = 100;
	[ShowInInspector("SP消耗率")]
	public float spReduceRate = 0.25f;

	public float lineDragMagni = 1f;
	public float moveForceMagni = 1f;
	
	private float _mp;
	/// <summary>
	/// Clamped to [0, mpMax], so cures and costs can never push MP past its bounds.
	/// </summary>
	public float mp
	{
		get
		{
			return _mp;
		}
		set
		{
			if (value > mpMax)
				_mp = mpMax;
			else if (value < 0)
				_mp = 0;
			else
				_mp = value;
		}
	}	
	
	private float _sp;
	/// <summary>
	/// Clamped to [0, spMax]; onHurt reads the ratio sp / spMax to scale knockback.
	/// </summary>
	public float sp
	{
		get
		{
			return _sp;
		}
		set
		{
			if (value > spMax)
				_sp = spMax;
			else if (value < 0)
				_sp = 0;
			else
				_sp = value;
		}
	}	

	/// <summary>
	/// Teleport hiding or a stealth buff hide the creature whatever the base visibility says.
	/// </summary>
	public override bool isVisible
	{
		get
		{
			if (isTeleportHide)
				return false;
			if (buffSub.isStealth)
				return false;
			return base.isVisible;
		}
	}
	
	public Vector2 movingDir;
	
	public UseSkillRequest useSkillRequest;
	private UseItemRequest useItemRequest;
	
	public bool isActing;
	public bool isAttackBack;
	public bool cantAttackBack; //當前是Attack Back狀態時，是否允許新的Attack Back

	public float attackBackTime; //計算現在已經後退多少時間
	public float attackBackTimeMax; //計算需要後退多少時間
	

	public EquipBody equipBody;
	public BuffSubModule buffSub;
	public CDTimeModule cdModule;
	
	public bool isBlocking;	
	public Vector2 blockDir;
	
	public bool isDashing;
	private bool lastIsStopped;	

	[NonSerialized]
	public bool isStopped;	
	
	public ActTimer actTimer;
	
	protected float tempReqTimer = 0;
	protected UseSkillRequest tempUseSkillReq;
	protected UseSkillRequest cdUseSkillReq;

	bool hasCollideWall;
	protected float preMagnitude;

	protected Collider2D attackBackCollider;

	bool prevIsFreeze;
	Vector2 freezePos;
	
	public AttackArea atkArea;	
	public bool isTeleportHide;	
	public bool isTeleportLock;	
	bool showTeleportEffect;

	bool isDoMove;
	Vector2 moveForce;

	public bool isLockControl;
	public bool isRevivalProtect;	
	public bool isUnstopable;	
	Vector2 totalBlackHoleForce;
	
	protected string cantActReason;

	public string walkSoundName;
	public float walkPitchValue;	

	byte lastForward;

	public float unstopableValue;	
	public float unstopableValueMax;
	
	public Action<UseSkillRequest> onUseSkill;
	public Action<UseItemRequest> onUseItem;
	public Action<AttackInfo> onPerfomHurt;	

	protected override void awake() {
		base.awake();


		equipBody = gameObject.AddComponent<EquipBody>();
		buffSub = gameObject.AddComponent<BuffSubModule>();
		actTimer = gameObject.AddComponent<ActTimer>();
		cdModule = gameObject.AddComponent<CDTimeModule>();	
	}
	
	/// <summary>
	/// The sub-modules are registered here rather than in awake so that base.start has already run.
	/// </summary>
	protected override void start()
	{
		base.start();
		
		addSub(equipBody);
		addSub(buffSub);
		
		cdModule.onCDEnd = onCDEnd;
		addSub(cdModule);	
		
		actTimer.onActPhase += onActPhase;
		addSub(actTimer);	
		
		mp = mpMax;
		forward = -Vector2.up;	
		
		// Colliders are split by physics material: the one with a shared material serves only for
		// knockback and stays disabled until onHurt starts it. Any collider without one becomes
		// mainCollider, so if there are several, the last one wins.
		Collider2D[] cols = GetComponents<Collider2D>();
		foreach(Collider2D col in cols)
		{
			if (col.sharedMaterial) { //AttackBack都是用Material為BounceMaterial的碰撞盒
				attackBackCollider = col;
				attackBackCollider.enabled = false;
			}
			else { //沒有Material的都是mainCollider)
				mainCollider = col;
			}
		}
	}
	
	protected override void update()
	{
		base.update();		
		
		// isDoMove is cleared every frame, so doMoveFixed pushes only in frames where doMove found
		// a non-zero velocity.
		isDoMove = false;
		moving();	
		updateAttackBack();
		updateRequestTimer();
		updateLineDrag();
		updateFreezeState();	
		updateBlackHoleForce();
		updateWalkSound();	
		syncForward();
		
		addHpMax = buffSub.hpMaxAdd;
	}
	
	protected override void fixedUpdate()
	{
		base.fixedUpdate();	
		
		doMoveFixed();	
		
		if (isMine)
			myRigidbody2D.AddForce(totalBlackHoleForce);
	}	
	
	public override Vector2 pos
	{
		get
		{	
			return myRigidbody2D.position;
		}
		set
		{
			transform.position = value;
			myRigidbody2D.position = value;	
		}
	}	

	/// <summary>
	/// Only a non-DOT hit from a Creature is rescaled by the buff module. After that the damage is
	/// floored at 0 and capped by fixedDamage when that is positive. Non-DOT damage then becomes
	/// (damage + hurtAdd) * hurtMagni * hurtPercentReduce; for example (20 + 5) * 1.2 * 0.5 = 15 HP
	/// lost.
	/// </summary>
	protected override void processHurt(AttackInfo attackInfo)
	{
		float damage = attackInfo.damage;	

		Creature owner = attackInfo.owner as Creature;
		if (owner != null && !attackInfo.isDOT)
			damage = Mathf.Round(myGame.buffModule.getDamageMagni(this, owner, attackInfo.damage, attackInfo.skill));	
		
		if (damage < 0)
			damage = 0;

		if (fixedDamage > 0)
			damage = Mathf.Min(fixedDamage, damage);		
			
		if (attackInfo.isDOT)
		{				
			hp -= damage;
		}
		else
		{
			float totalDamage = (damage + buffSub.hurtAdd) * buffSub.hurtMagni * buffSub.hurtPercentReduce;
			if (totalDamage  < 0)
				totalDamage = 0;			
		
			hp -= totalDamage;
		}
	}
	
	protected override string getHitEffect(AttackInfo attackInfo)
	{
		string hitEffect = base.getHitEffect(attackInfo);		
		if (string.IsNullOrEmpty(hitEffect))		
			hitEffect = myGame.buffModule.getHitEffect(this, attackInfo.owner as Creature, attackInfo.skill);		
		
		return hitEffect;
	}
	
	/// <summary>
	/// Cure type 1 restores MP and reports the clamped before/after values through the ref
	/// parameters. _processCure then applies the received current value directly.
	/// </summary>
	protected override void processCure(byte type, float value, ref float prevValue, ref float currValue)
	{
		base.processCure(type, value, ref prevValue, ref currValue);
		
		if (type == 1)
		{
			prevValue = mp;
			mp += value;
			currValue = mp;
		}
	}
	
	protected override void _processCure(byte type, float prevValue, float currValue)
	{
		base._processCure(type, prevValue, currValue);
		
		if (type == 1)
			mp = currValue;
	}			
	
	/// <summary>
	/// The direction is sent as a byte angle, so it is quantized. A zero or negative power sends
	/// nothing.
	/// </summary>
	public void dash(Vector2 dir, float dashPower)
	{
		if (dashPower > 0)
			this.CallRpc_dash(pos, MyUtility.v2ToAngleB(dir), dashPower);
	}	
	
	public void CallRpc_dash(Vector2 currPos, byte angle, float dashPower) { Rpc_dash(currPos, angle, dashPower); }
	/// <summary>
	/// A dash started while one is running is ignored. The position is first set to the sender's
	/// position. The force is dir * 24 * power * 160, or zero when imprisoned; power 2 gives 7680.
	/// After power / 10 seconds (0.2 s here) the velocity is cut to 40%.
	/// </summary>
	[ClientRpc]
	void Rpc_dash(Vector2 currPos, byte angle, float dashPower)
	{
		if (isDashing)
			return;
		
		isDashing = true;	

		pos = currPos;
		
		float brakeTime = dashPower / 10f;

		Vector2 force = MyUtility.angleToV2B(angle) * DASH_FORCE * dashPower * isImprisonment();
		myRigidbody2D.AddForce(force * DASH_FORCE_MAGNI);
		
		invoke(delegate()
		{
			
			isDashing = false;
			myRigidbody2D.velocity = myRigidbody2D.velocity *  DASH_BREAK_MAGNI;
		}, brakeTime);
	}

	/// <summary>
	/// A blocked hit calls onBlock and returns false, so no damage or knockback follows.
	/// </summary>
	protected override bool beforeHurt( AttackInfo attackInfo )
	{
		if (tryBlock( attackInfo ))
		{
			onBlock();
			return false;
		}


		return base.beforeHurt( attackInfo );
	}

	/// <summary>
	/// Only Shoot-type skills can be blocked, and only when the reversed attack direction lies
	/// within 30 degrees of blockDir while a block is active.
	/// </summary>
	private bool tryBlock(AttackInfo attackInfo)
	{
		if (isBlocking && Vector2.Angle(-attackInfo.attackDir, blockDir) < BLOCK_ANGLE && attackInfo.skill != null && attackInfo.skill.type == SkillType.Shoot)
			return true;
		
		return false;
		
	}

	public void onBlockBullet()
	{
		CallRpc_onBlockBullet();
	}

	public void CallRpc_onBlockBullet() { Rpc_onBlockBullet(); }
	[ClientRpc]
	void Rpc_onBlockBullet()
	{
		onBlock();
	}

	public virtual void onBlock()
	{


	}

	public void block(Vector2 dir, float time = BLOCK_TIME)
	{		
		CallRpc_block(MyUtility.v2ToAngleB(dir), time);
	}
	
	public void CallRpc_block(byte angle, float time) { Rpc_block(angle, time); }
	/// <summary>
	/// A block lasts `time` seconds (0.15 by default). A new block requested during an active one
	/// is ignored, so a block cannot be extended.
	/// </summary>
	[ClientRpc]
	void Rpc_block(byte angle, float time)
	{		
		
		if (isBlocking)
			return;		
		
		isBlocking = true;
		blockDir = MyUtility.angleToV2B(angle);
		
		invoke(delegate()
		{					
			isBlocking = false;
		}, time);	
	}	

	/// <summary>
	/// Knockback distance starts as damage * 0.02 + attackBackPower. For 50 damage and 0 power that
	/// gives 1; at half SP the factor is 2 - 2.5 * 0.3 = 1.25. That makes 1 * 1.25 * 1.25 * 2 =
	/// 3.125, which stays under the cap of 4, before the buff multiplier. The push is then 3.125 *
	/// 1400 = 4375 along the attack direction, and knockback lasts 3.125 / 4 ≈ 0.78 s.
	/// </summary>
	protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
	{		
		float damage = attackInfo.damage;
		float backBearDistance = (damage * HURT_TO_BACKBEAR) + attackInfo.attackBackPower;
		
		//扣血傷害大於0，且沒有無後退效果時，需要進入AttackBack狀態(無法操作)
		if (attackInfo.attackBackPower >= 0 && !attackInfo.isDOT && !attackInfo.isCollideWall && !cantAttackBack)
		{
			if (backBearDistance > 0 && !buffSub.isEndure)
			{
				isAttackBack = true;
				cantAttackBack = true;
				
				if (attackBackCollider) 
					attackBackCollider.enabled = true; //開啟後退的碰撞盒
                
                // Clearing this allows one wall-collision hit per knockback through
                // OnCollisionEnter2D.
                hasCollideWall = false;
				if(!ignoreHurtDir && !isActing)
				    forward = -attackInfo.attackDir;	//調整角色面向方向				


				// Below 20% SP knockback is doubled and above 60% it is unchanged. Between them it
				// falls linearly from 2 to 1, for example 1 at exactly 60%.
				float spRate = sp / spMax;
				float spStatusValue = 1;
				if(spRate < 0.2f)
				{
					spStatusValue = 2f;
				}
				else if(spRate > 0.6f)
				{
					spStatusValue = 1f;
				}
				else
				{
					spStatusValue = 2f - 2.5f * (spRate - 0.2f);
				}
				
				backBearDistance = backBearDistance * spStatusValue * 1.25f * 2f;
				if(backBearDistance > 4)
				    backBearDistance = 4;		
				backBearDistance *= buffSub.attackBackBearMagni;
					
				Vector2 backVelocity = attackInfo.attackDir.normalized * backBearDistance * ATTACK_BACK_FORCE_MAGNI;				
				myRigidbody2D.AddForce(backVelocity);		
				
				attackBackTime = 0;
				attackBackTimeMax = backBearDistance / 4f;				
				
				invoke(delegate { cantAttackBack = false; }, 0.1f);
			}
			
			//後退時間計算（僅做紀錄使用）			
			attackInfo.hurtTime = backBearDistance / HURT_ANIMATIONTIME_MAGNI;
		}		
		
		
		if (attackInfo.skill != null && !attackInfo.skill.isNotHurt && !attackInfo.isDOT)
		{		
			if (isServer)
				buffSub.onHurt();
			
			// The sound tier is picked by raw damage: up to 15 is light, up to 30 (the BLOCK_ANGLE
			// value) is medium, and above that is heavy. For example, 10 damage plays the light
			// sound at volume 0.5 + 0.5 * 10 / 15 ≈ 0.83.
			if (damage <= 15f)
			{
				string hurtSoundName = "char_hurt_light";
				float volScale = 0.5f + 0.5f * (damage / 15f);
				playSound(hurtSoundName, volScale); //受傷音效														
			}		
			else if (damage <= BLOCK_ANGLE)
			{
				string hurtSoundName = "char_hurt_medium";
				float volScale =  0.5f + 0.5f * (damage / BLOCK_ANGLE);
				playSound(hurtSoundName, volScale); //受傷音效														
			}
			else
			{
				string hurtSoundName = "char_hurt_heavy";
				playSound(hurtSoundName); //受傷音效														
			}	
		}
		
			if (attackInfo.skill != null)
				myGame.battleModule.applySkillBuff(attackInfo.skill, attackInfo.owner, this);
			
			if (isServer && attackInfo.owner is Creature)
			{
				myGame.buffModule.getAddBuffByEnemy(this, attackInfo.owner as Creature, attackInfo.skill);
				myGame.buffModule.getStealValue(this, attackInfo.owner as Creature, attackInfo.skill);
				myGame.buffModule.getDropItemByEnemy(this, attackInfo.owner as Creature, attackInfo.skill);
			}
			
			// Poise check: non-DOT damage builds up against the limit set when a skill starts
			// (first act phase time * 50). Reaching it cancels the block, the skill and its attack
			// area. The limit is then reset to 0, as onEndUseSkill also does, so later non-DOT
			// hits normally meet it at once.
			if (!attackInfo.isDOT)
				unstopableValue += damage;
			
			if (!attackInfo.isDOT && !isUnstopable && unstopableValue >= unstopableValueMax)
			{
				isBlocking = false;
				
				if (useSkillRequest != null)
				{
					useSkillRequest = null;
				}
				
				actTimer.interrupt();
				isActing = false;
				
				if (atkArea != null)
					atkArea.isDead = true;
				
				if (onPerfomHurt != null)
					onPerfomHurt(attackInfo);
				
				unstopableValueMax = 0;
			}
		
		
		base.onHurt(attackInfo, beforeHp, afterHp);		
	}
	
	protected override void onDead()
	{
		base.onDead();	
			
		if (isServer)
			buffSub.onDead();
		
		soundMod.stopWalkSound(this);	
	} 

	/// <summary>
	/// Knockback ends once elapsed time reaches the limit computed in onHurt, and the knockback
	/// collider is switched off again.
	/// </summary>
	void updateAttackBack()
	{
		if (isAttackBack)
		{
			attackBackTime += Time.deltaTime;
			
			if (attackBackTime >= attackBackTimeMax)			
			{				
				isAttackBack = false;
				attackBackTimeMax = 0;

				if (attackBackCollider) 
					attackBackCollider.enabled = false; //關閉後退的碰撞盒
			}			
		}
	}
	
	/// <summary>
	/// Phase 0 applies the pending skill or item and phase 2 ends it. A skill whose soundPhase is n
	/// plays its sound at phase n - 1; soundPhase 0 is handled in Rpc_useSkill instead.
	/// </summary>
	void onActPhase(int phase)
	{		
		if (phase == 0)
		{
			if (useSkillRequest != null)			
				doUseSkill();
			else if (useItemRequest != null)
				doUseItem();
		}
		if (phase == 2)
		{
			if (useSkillRequest != null)
				endUseSkill();
			else if (useItemRequest != null)
				endUseItem();		
		}

		if (useSkillRequest != null) {
			SkillData skill = useSkillRequest.skill;

			if (skill != null && skill.soundPhase == phase + 1) {
				if(myGame.battleModule.isPlayOnActing(skill))
					myGame.battleModule.playSkillSound(skill, this, false);
				else
					myGame.battleModule.playSkillSound(skill, useSkillRequest.pos, false);
			}
		}
	
	}	
			
	/// <summary>
	/// Checked twice on the owner: item usability first, then the client-side canActing, which also
	/// refuses while acting or in knockback.
	/// </summary>
	public void useItem(UseItemRequest request)
	{		
		if (!myGame.itemUsageModule.checkCanUse(this, request))
			return;
		if (!canActing(false))
			return;
		
		CallCmd_useItem(request); 
	}
		
	public void CallCmd_useItem(UseItemRequest request) { Cmd_useItem(request); }
	[Command]
	void Cmd_useItem(UseItemRequest request)
	{
		CallRpc_useItem( request );
	}	

	public void CallRpc_useItem(UseItemRequest request) { Rpc_useItem(request); }
	[ClientRpc]
	void Rpc_useItem(UseItemRequest request)
	{	
		useItemRequest = request;
		isActing = true;
		
		if (onUseItem != null)
			onUseItem(request);
		
		ItemData item = request.item.data as ItemData;

		if (item != null)		
			actTimer.play(item.actTimeArr);			
	}	
	
	public void doUseItem()
	{				
		if (isServer)
			myGame.itemUsageModule.use(this, useItemRequest);		
	}
	
	public void endUseItem()
	{
		isActing = false;
		useItemRequest = null;		
	}			
	
	public void cancelUseSkill()
	{
	}
	
	/// <summary>
	/// While acting, at most one request is buffered, and only when less than 0.25 s remains or the
	/// action is over 60% done. It is fired from endUseSkill. Starting a skill sets a 0.1 s window
	/// during which no buffer is accepted, so a repeated press right after casting is dropped.
	/// </summary>
	public void useSkill(UseSkillRequest request)
	{

		if (isActing)
		{
			if (tempUseSkillReq == null && cdUseSkillReq == null && tempReqTimer <= 0) {


				if (actTimer.getRemainTime() < 0.25f || actTimer.percent > 0.6f)
					tempUseSkillReq = request;
			}
		}
		else
		{
			tempReqTimer = 0.1f;
			useSkillCheck(request);
		}
	}
	
	void useSkillCheck(UseSkillRequest request)
	{
		NoSkillReason reason;
		if (!canUseSkill(request, true, false, out reason))
		{
			// A request refused only by a cooldown with under 0.8 s left is kept and fired by
			// onCDEnd when that cooldown ends.
			if (reason == NoSkillReason.inCD)
			{
				CDTimer timer = cdModule.getCDTime(request.skill);	
				if (timer != null)
				{
					float cdTime = timer.time;
					
					if (cdTime > 0 && cdTime < 0.8f && cdUseSkillReq == null)
					{
						cdUseSkillReq = request;
						return;
					}
				}
			}
			return;
		}
		
		CallCmd_useSkillCheck(request);
	}
	
	public void CallCmd_useSkillCheck(UseSkillRequest request) { Cmd_useSkillCheck(request); }
	[Command]
	void Cmd_useSkillCheck(UseSkillRequest request)
	{
		NoSkillReason reason;
		if (!canUseSkill(request, false, true, out reason)) //連點保庫機制：如果判斷要CD當中才請求，所以不顯示訊息
		{			
			float cdTime = -100;
			CDTimer timer = cdModule.getCDTime(request.skill);
			if (timer != null)
				cdTime = timer.time;			
			
			CallRpc_onNoSkillReason(request.skill.index, reason, cdTime, cantActReason);
			
			return;
		}

		CallRpc_useSkill(request);
	}		
	
	public void CallRpc_onNoSkillReason(ushort skillIndex, NoSkillReason reason, float cdTime, string msg) { Rpc_onNoSkillReason(skillIndex, reason, cdTime, msg); }
	[ClientRpc]
	void Rpc_onNoSkillReason(ushort skillIndex, NoSkillReason reason, float cdTime, string msg)
	{
		SkillData skillData = data.getSkillData(skillIndex);
		
		if (isSelf)
		{
			if (reason == NoSkillReason.inCD)
			{
				float nowCDTimer = -100;
				
				CDTimer timer = cdModule.getCDTime(skillData);
				if (timer != null)				
					nowCDTimer = timer.time;	
			}
		}
	}
	
	public void CallRpc_useSkill(UseSkillRequest request) { Rpc_useSkill(request); }
	[ClientRpc]
	void Rpc_useSkill(UseSkillRequest request)
	{
		SkillData skill = request.skill;		

		unstopableValueMax = request.skill.actTimeArr[0] * 50;
		unstopableValue = 0;	
		
		if (request.skill.castWay == CastWay.Dir)
			forward = request.dir;	
		
		useSkillRequest = request;		
		
		if (isServer)
			buffSub.onUseSkill();
	
		
		isActing = true;	

		if (onUseSkill != null)
			onUseSkill(request);	
		
		actTimer.play(skill.actTimeArr);
		

		if (skill.soundPhase == 0)
		{
			if(myGame.battleModule.isPlayOnActing(skill))
				myGame.battleModule.playSkillSound(skill, this, false);
			else
				myGame.battleModule.playSkillSound(skill, request.pos, false);
		}			
		
		// With the debug delay set, this creature is hit by the player's main skill after that
		// delay.
		if (DebugModule.delayAttackTime > 0)
		{
			invoke(delegate() 
			{
				AttackInfo attackInfo = new AttackInfo();
				attackInfo.skill = myGame.player.mainSkill;
				hurt(attackInfo);
			}, DebugModule.delayAttackTime);
		}
	}
	
	/// <summary>
	/// Runs at act phase 0: it applies the skill through the battle module, then the subclass hook,
	/// weapon cost and resource cost. On the server it also puts the skill on full cooldown unless
	/// a quick-load check consumes it.
	/// </summary>
	void doUseSkill()
	{
		
		SkillData skill = useSkillRequest.skill;
		
		myGame.battleModule.useSkill(this, useSkillRequest);
		
		
		
		onDoUseSkill(useSkillRequest);
		if (useSkillRequest.isUseWeapon)
		{
			doBulletCost();
		}
		
		doSkillCost(skill);
		
		if (isServer)
		{
			bool hasQuick = cdModule.checkQuickLoad(skill);
			

			if (!hasQuick)
			{
				cdModule.setCDTimePercent(skill, 1f);
			}
		}
	}
	
	/// <summary>
	/// With dragMagni fixed at 1 this gives lineDragMagni * 16 * (0.6 + 0.4), i.e. a drag of 16 at
	/// the default multiplier.
	/// </summary>
	void updateLineDrag()
	{		


		var dragMagni = 1f;

		myRigidbody2D.drag = lineDragMagni * LINE_DRAG_MAGNI * (dragMagni * 0.6f + DASH_BREAK_MAGNI);
	}
	
	/// <summary>
	/// On the frame freezing starts, the current position is stored. Every frozen frame then snaps
	/// back to it, which also cancels any forces.
	/// </summary>
	void updateFreezeState()
	{
		bool isFreeze = this.isFreeze();
		if (!prevIsFreeze && isFreeze)
		{
			freezePos = pos;
			prevIsFreeze = isFreeze;
		}	
		prevIsFreeze = isFreeze;
		
		if (isFreeze)	
			pos = freezePos;
	}

	void updateRequestTimer()
	{
		if (tempReqTimer > 0) {
			tempReqTimer -= Time.deltaTime;
		}
	}

	protected virtual void onDoUseSkill(UseSkillRequest request) {
		
	}
	
	/// <summary>
	/// Clearing isActing before selecting the buffered request lets that request pass the acting
	/// check.
	/// </summary>
	void endUseSkill()
	{
		onEndUseSkill(useSkillRequest);
		
		isActing = false;
		useSkillRequest = null;
				
		if (tempUseSkillReq != null)
		{
			myGame.castTargetSelector.select(tempUseSkillReq);
			tempUseSkillReq = null;
		}
	}
	
	void onCDEnd(string cdName)
	{
		if (cdUseSkillReq != null && CDTimeModule.getCDName(cdUseSkillReq.skill) == cdName)
		{			
			myGame.castTargetSelector.select(cdUseSkillReq);
			cdUseSkillReq = null;		
		}
	}

	protected virtual void onEndUseSkill(UseSkillRequest request)
	{
		unstopableValueMax = 0;
	}	
	
	/// <summary>
	/// Builds cantActReason by appending every blocking state, without separators; canUseSkill
	/// clears it first. Acting and knockback refuse only the client-side check. Freeze can be
	/// overridden by highest-priority skills, while the other listed states refuse both sides.
	/// </summary>
	public virtual bool canActing(bool inServer, bool isHighestPriority = false)
	{	
		if (isDead)
			cantActReason += "isDead";
		if (isActing)
			cantActReason += "isActing";				
		if (isAttackBack)
			cantActReason += "isAttackBack";		
		if (buffSub.isFreeze)
			cantActReason += "isFreeze";			
		if (buffSub.isStun)
			cantActReason += "isStun";		
		if (isLockControl)
			cantActReason += "isLockControl";				
		if (isTeleportLock)
			cantActReason += "isTeleportLock";
		
		if (!inServer)
		{			
			if (isActing)
				return false;			
			if (isAttackBack)
				return false;
		}
		
		//伺服器永遠檢查
		if (isDead)
			return false;

		if (buffSub.isStun)
			return false;

		
		if (isRevivalProtect)
			return false;		
		
		if (isLockControl)
			return false;	
		
		if (isTeleportLock)
			return false;

		if (buffSub.isFreeze && !isHighestPriority)
			return false;

		return true;
	}	
	
	/// <summary>
	/// Checks run in order: silence for Skill-type, blunt for BaseSkill-type, ability to act,
	/// bullets, cooldown, then cost. The reason reported is the first one that fails.
	/// </summary>
	bool canUseSkill(UseSkillRequest request, bool showMsg, bool inServer, out NoSkillReason reason)
	{		
		if (buffSub.isSilence && request.skill.attackType == SkillAttackType.Skill)
		{
			reason = NoSkillReason.silence;
			return false;
		}
		
		if (buffSub.isBlunt && request.skill.attackType == SkillAttackType.BaseSkill)
		{
			reason = NoSkillReason.blunt;
			return false;
		}

		cantActReason = string.Empty;
		
		if (!canActing(inServer, request.skill.isHighestPriority))
		{
			reason = NoSkillReason.cantAct;
			return false;
		}
		
		if (request.isUseWeapon && !checkBulletCost())
		{
			reason = NoSkillReason.noBullet;
			return false;
		}

		SkillData skill = request.skill;
		if (skill != null)
		{			
			if (cdModule.isInCDTime(skill, inServer))
			{
				reason = NoSkillReason.inCD;
				return false;
			}
			
			if (!checkSkillCost(skill))
			{
				reason = NoSkillReason.noCost;
				return false;
			}
		}
		
		reason = NoSkillReason.none;
		return true;		
	}
	
	/// <summary>
	/// Only HP and MP costs are checked; other cost types always pass.
	/// </summary>
	virtual protected bool checkSkillCost(SkillData skill)
	{
		if (skill.costs == null)
			return true;

		foreach(SkillCostData sd in skill.costs)
		{			
			switch (sd.costType)
			{
			case SkillCostType.hp: if (hp < sd.value) return false; break;
			case SkillCostType.mp: if (mp < sd.value) return false; break;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// MP cost goes through the clamping setter, so it stops at 0.
	/// </summary>
	virtual protected void doSkillCost(SkillData skill)
	{
		if (skill.costs == null)
			return;

		foreach(SkillCostData sd in skill.costs)
		{
			switch (sd.costType)
			{
			case SkillCostType.hp: hp -= sd.value; break;
			case SkillCostType.mp: mp -= sd.value; break;
			}
		}
	}
	
	virtual protected bool checkBulletCost()
	{
		return true;
	}

	virtual protected void doBulletCost()
	{
	}	
	
	/// <summary>
	/// Only the owning instance reads input. isStopped is sent to the server only when it changes,
	/// not every frame.
	/// </summary>
	virtual protected void moving()
	{
		if (myGame.isLockControl)
			return;		
	
		if (isMine)
		{			
			if (canMove())
			{
				doMove();
				isStopped = (movingDir == Vector2.zero);
				
				if (lastIsStopped != isStopped)
				{					
					CallCmd_syncIsStopped(isStopped);
				}
				
				lastIsStopped = isStopped;
			}
		}
	}
	
	public void CallCmd_syncIsStopped(bool _isStopped) { Cmd_syncIsStopped(_isStopped); }
	/// <summary>
	/// Starting to move also notifies the buff system on the server.
	/// </summary>
	[Command]
	void Cmd_syncIsStopped(bool _isStopped)
	{
		CallRpc_syncIsStopped(_isStopped);

		if (!_isStopped)
			buffSub.onMove();	
	}
	
	public void CallRpc_syncIsStopped(bool _isStopped) { Rpc_syncIsStopped(_isStopped); }
	[ClientRpc]
	void Rpc_syncIsStopped(bool _isStopped)
	{
		// The owner already has its own value, so only remote copies take the replicated one.
		if (!isMine)
		{
			isStopped = _isStopped;
		}
	}
	
	/// <summary>
	/// Forward is compared as a quantized byte, so turns smaller than one byte step send nothing.
	/// It uses channel 1 rather than the default channel.
	/// </summary>
	void syncForward()
	{
		if(isMine)
		{			
			byte angle = MyUtility.v2ToAngleB(forward);	
			
			if (angle != lastForward)
			{
				CallCmd_syncForward(angle);
				lastForward = angle;
			}			
		}
	}
	
	public void CallCmd_syncForward(byte angle) { Cmd_syncForward(angle); }
	[Command(channel = 1)]
	void Cmd_syncForward(byte angle)
	{		
		CallRpc_syncForward(angle);
	}		
	
	public void CallRpc_syncForward(byte angle) { Rpc_syncForward(angle); }
	[ClientRpc(channel = 1)]
	void Rpc_syncForward(byte angle)
	{
		if (!isMine)
			forward = MyUtility.angleToV2B(angle);
	}
	
	public virtual bool isFreeze()
	{
		if (isDead) return true;
		if (buffSub.isFreeze) return true;
		if (isTeleportLock) return true;
		
		return false;
	}
		
	public virtual bool canMove()
	{
		if (isDead) return false;
		if (isActing) return false;		
		if (buffSub.isFreeze) return false;
		if (buffSub.isStun) return false;
		if (isTeleportLock) return false;
		if (isLockControl) return false;
		
		return true;
	}	
	
	public virtual bool canRotate()
	{
		if (isDead) return false;
		if (isActing) return false;		
		if (isBlocking) return false;
		if (buffSub.isFreeze) return false;
		if (buffSub.isStun) return false;
		if (isDashing) return false;
		if (isLockControl) return false;		
		if (hasBuff("engineer_sleep")) return false;
		
		return true;
	}	
	
	/// <summary>
	/// Returns a multiplier: 0 cancels the dash force when imprisoned, otherwise 1.
	/// </summary>
	public virtual int isImprisonment()
	{
		if (buffSub.isImprisonment) 
			return 0;
		return 1;
	}
	
	/// <summary>
	/// The direction is normalized, so diagonal input is not faster. With speed 3 and magnitude 1
	/// the force is 3 * 1 * 12 = 36, applied later in doMoveFixed.
	/// </summary>
	protected void doMove()
	{
		movingDir = movingDir.normalized;
		Vector2 moveVelocity = movingDir * currMovingSpeed;		

		if (moveVelocity != Vector2.zero)
		{
			isDoMove = true;
			
			moveForce = moveVelocity * moveForceMagni * MOVE_FORCE_MAGNI;
		}
	}

	protected float currMovingSpeed
	{
		// Additive buffs apply before the multiplier: (3 + 1) * 1.5 = 6.
		get { return (movingSpeed + buffSub.speedAdd) * buffSub.speedMagni; }
	}
	
	void doMoveFixed()
	{
		if (isDoMove)
		{
			//FIXED UPDATE在此位置
			myRigidbody2D.AddForce(moveForce);
		}
	}
	

	
	protected override void onDestroy()
	{
		base.onDestroy();
		soundMod.stopWalkSound(this);				
	}
	
	protected virtual void moveToDir(Vector2 dir)
	{
		movingDir = dir.normalized;
	}
	
	protected Vector2 getMovingDir()
	{
	 	return movingDir;
	}
	
	protected virtual void stopMoving()
	{
		movingDir = Vector2.zero;
		myRigidbody2D.velocity = Vector2.zero;
		isStopped = true;		
	}

	/// <summary>
	/// Updating freezePos during a teleport lock keeps updateFreezeState from snapping the creature
	/// back to where it was.
	/// </summary>
	protected override void onFlyTo(Vector2 targetPos, bool cameraFollow)
	{		
		base.onFlyTo(targetPos, cameraFollow);
		pos = targetPos;
		stopMoving();
		
		if (isTeleportLock)
			freezePos = targetPos;
	}

	public override void onSwitchScene()
	{
		base.onSwitchScene();	

		if (isServer)
			buffSub.onSwitchScene();
	}
	
	#region Interface

	public void wear(ItemInfo equip, int index = -1)
	{
		equipBody.wear(equip, index);
	}	
	
	public void strip(EquipPart type, int index)
	{
		equipBody.strip(type, index);
	}	
	
	public bool hasBuff(string buffName)
	{
		if (buffSub != null)
			return buffSub.hasBuff(buffName);
		return false;
	}
	
	/// <summary>
	/// Buff changes run only on the server; calls elsewhere do nothing.
	/// </summary>
	public void addBuff(Buff buff)
	{
		if (isNotServer)
			return;
		
		buffSub.addBuff(buff);
	}
	
	public void setBuff(string buffName, int acc)
	{
		if (isNotServer)
			return;
			
		buffSub.setBuffAcc(buffName, acc);
	}	
	
	public void removeBuff(string buffName)
	{
		if (isNotServer)
			return;
			
		buffSub.removeBuff(buffName);
	}			
	
	#endregion
	
	/// <summary>
	/// Only the owner, during knockback, and only on the first wall hit of that knockback sends the
	/// wall collision to the server.
	/// </summary>
	public void OnCollisionEnter2D(Collision2D coll)
	{
		if (isMine && isAttackBack && !hasCollideWall)
		{
			GameObject collObj = coll.gameObject;
			if (collObj.tag == "Wall")
			{
				hasCollideWall = true;
				CallCmd_onCollideWall();
			}
		}
	}
	
	public void CallCmd_onCollideWall() { Cmd_onCollideWall(); }
	[Command]
	void Cmd_onCollideWall()
	{
		onCollideWall();
	}
	
	/// <summary>
	/// The damage is (12 + collideWallAdd) * collideWallMagni. isCollideWall stops this hit from
	/// starting another knockback in onHurt.
	/// </summary>
	protected virtual void onCollideWall()
	{			
		AttackInfo attackInfo = new AttackInfo();
		attackInfo.damage = (COLLIDE_WALL_HURT + buffSub.collideWallAdd) * buffSub.collideWallMagni;
		attackInfo.isCollideWall = true;
		hurt(attackInfo);			
	}
	
	public List<BlackHoleForce> blackHoleList = new List<BlackHoleForce>();
	
	/// <summary>
	/// New pulls are refused once two are held. Only the owner stores them, and a target that is
	/// already pulling is not added twice.
	/// </summary>
	public void addBlackHoleForce(Entity ent, float force, bool isIgnoreMax = false)
	{		
		if (blackHoleList.Count > 1)
			return;

		if (isMine)
		{
			foreach(BlackHoleForce blackHole in blackHoleList)
			{
				if (blackHole.target == ent)
					return;
			}
			
			BlackHoleForce newForce = new BlackHoleForce();
			newForce.target = ent;
			newForce.force = force;
			newForce.ignoreMax = isIgnoreMax;
			blackHoleList.Add(newForce);
		}
	}		
	
	public void removeBlackHoleForce(Entity ent)
	{
		if (isMine)
		{	
			for(int i = blackHoleList.Count - 1; i >= 0; i--)
			{
				if (blackHoleList[i].target == ent)
				{
					blackHoleList.RemoveAt(i);
					return;
				}
			}
		}
	}
		
	/// <summary>
	/// Entries whose target is gone are dropped. Capped pulls are summed and limited to a magnitude
	/// of 16, while ignore-max pulls are added uncapped, and the total is doubled. For example two
	/// pulls of 10 in the same direction give 20, capped to 16, for 32. fixedUpdate applies the
	/// result each physics step.
	/// </summary>
	void updateBlackHoleForce()
	{		
		if (isMine)
		{
			Vector2 totalForce = Vector2.zero;
			Vector2 totalIgnoreMaxForce = Vector2.zero;

			for(int i = blackHoleList.Count - 1; i >= 0; i--)
			{
				BlackHoleForce blackHole = blackHoleList[i];
				if (blackHole.target == null)					
					blackHoleList.RemoveAt(i);
				else
				{
					Vector2 vector = blackHole.target.pos - pos;
					if (blackHole.ignoreMax)
						totalIgnoreMaxForce += vector.normalized * blackHole.force;
					else
						totalForce += vector.normalized * blackHole.force;
				}
			}
			
			float max = LINE_DRAG_MAGNI;
			if (totalForce.magnitude > max) 
			{		
				totalForce = totalForce.normalized * max;
				totalBlackHoleForce = (totalForce + totalIgnoreMaxForce) * BASE_ADJUST;
			} 
			else
				totalBlackHoleForce = (totalForce + totalIgnoreMaxForce) * BASE_ADJUST;				
		}
	}

	/// <summary>
	/// A one-off push toward the center at twice the given force, applied only by the owner.
	/// </summary>
	public void inBlackHole(Vector2 center, float force)
	{
		if (isMine)
		{
			Vector2 vector = center - pos;

			myRigidbody2D.AddForce(vector.normalized * force * 2f);
		}	
	}	
	
	void updateWalkSound()
	{
		if (!string.IsNullOrEmpty(walkSoundName))
		{
			// Pitch follows speed: at speed 4.5 with walkPitchValue 3 the pitch is 1.5. A
			// walkPitchValue of 0 keeps pitch at 1.
			if (!isStopped && canMove())
			{
				float pitchValue = 1;
				if (walkPitchValue != 0)
					pitchValue = currMovingSpeed / walkPitchValue;
					
				soundMod.playWalkSound(this, walkSoundName, pitchValue);
			}
			else
				soundMod.stopWalkSound(this);
		}
	}

	protected override void onRevival()
	{
		base.onRevival();
	}
	
	public void teleportHide(float time, bool showEffect)
	{
		CallRpc_teleportHide(time, showEffect);
	}
	
	public void CallRpc_teleportHide(float time, bool showEffect) { Rpc_teleportHide(time, showEffect); }
	/// <summary>
	/// Control is locked at once and hiding follows 0.2 s later. Any pending reveal is cancelled. A
	/// positive time schedules a new one, otherwise the creature stays hidden until
	/// removeTeleportHide is called.
	/// </summary>
	[ClientRpc]
	void Rpc_teleportHide(float time, bool showEffect)
	{
		showTeleportEffect = showEffect;
		
		if (showTeleportEffect)
		{
			GameObject teleportEff = Instantiate(data.teleportEffect, pos, Quaternion.identity) as GameObject;
			MyWorld.add(teleportEff);
		}
		
		invoke(delegate()
		{
			isTeleportHide = true;
		}, 0.2f);
		
		isTeleportLock = true;
		cancelInvoke(removeTeleportHide);
		
		if (time > 0)
			invoke(removeTeleportHide, time);
	}
	
	/// <summary>
	/// The creature becomes visible after 0.3 s and control is unlocked after 0.5 s.
	/// </summary>
	void removeTeleportHide()
	{				
		if (showTeleportEffect)
		{
			GameObject teleportEff = Instantiate(data.teleportEffect, pos, Quaternion.identity) as GameObject;
			MyWorld.add(teleportEff);
		}
		
		invoke(delegate()
		{
			isTeleportHide = false;
		}, 0.3f);
		
		invoke(delegate()
		{
			isTeleportLock = false;
		}, 0.5f);
	}		

	public void debug_setValue(byte type, float value)
	{
		CallCmd_debug_setValue(type, value);
	}
	
	public void CallCmd_debug_setValue(byte type, float value) { Cmd_debug_setValue(type, value); }
	[Command]
	void Cmd_debug_setValue(byte type, float value)
	{
		CallRpc_debug_setValue(type, value);
	}
	
	public void CallRpc_debug_setValue(byte type, float value) { Rpc_debug_setValue(type, value); }
	[ClientRpc]
	void Rpc_debug_setValue(byte type, float value)
	{
		if (type == 0)
			hp = value;
		else if (type == 1)
			mp =value;
		else
			sp = value;
	}	
}
