/*
 * Battle HUD panel that mirrors the player's bars, money, special skill, scroll and equipment
 * slots and buff icons, and shows hover tips for them. start builds a fixed pool of buff icons and
 * hooks hover handlers on the stat areas and portrait. onGameStart wires the skill, scroll and
 * equip slots, subscribes to equipment refreshes and key-binding changes, and fills the key labels
 * once. update pushes live values every frame, then calls updateBuffTip so an open tip follows the
 * data. The hover handlers record the tip kind and index in currBuffTipType and currBuffTipIndex
 * and set tipUI.targetObj, and updateBuffTip reads all three to build the text, caching formatted
 * skill and equipment texts in tipDic.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class StatusInfoUI : MyPanel
{

	/// <summary>
	/// Tip kinds stored in currBuffTipType; updateBuffTip branches on them.
	/// </summary>
	private const int TIP_BUFF = 0;
	private const int TIP_SCROLL = 1;
	private const int TIP_EQUIP = 2;
	private const int TIP_SKILL = 3;

	public UILabel spText;


	public CoinMoney coinMoney;

	public UILabel tempText;
	public ValueBar hpBar;
	public ValueBar mpBar;
	public ValueBar spBar;
	public ValueBar heroValueBar;
	public GameObject heroValueObj;
	public GameObject hpTipArea;
	public GameObject mpTipArea;
	public GameObject spTipArea;
	public GameObject moneyTipArea;

	public IconSlot skillSlot;
	public IconSlot[] scrollSlotArr;
	public IconSlot[] equipSlotArr;

	public BuffIcon buffIconPrefab;
	public UIGrid buffContainer;

	public UISprite portrait;
	/// <summary>
	/// Pool created in start; update assigns live buffs to it in order and hides unused icons by
	/// scaling them to zero.
	/// </summary>
	private BuffIcon[] buffIcons;
	public TipUI tipUI;
	/// <summary>
	/// For buffs this is an index into the buff list; for scrolls and equips it is the slot index.
	/// </summary>
	private int currBuffTipIndex;
	/// <summary>
	/// Formatted tip texts, keyed by skill name plus level or equip kindID plus value, added the
	/// first time each is built.
	/// </summary>
	private Dictionary<string, string> tipDic = new Dictionary<string, string>();
	/// <summary>
	/// Name of the buff whose tip text was last built; updateBuffTip compares against it so a
	/// hovered buff's text is not rebuilt every frame.
	/// </summary>
	private string currBuffTipName;
	private int currBuffTipType;

	public UISprite spWarningSprite;
	public TweenAlpha spWarningTween;
	protected override void awake() {
		base.awake();
		
	}
	protected override void start() {
		

		
		base.start();


		clearContainer(buffContainer);
		// Ten icons; update shows at most this many buffs.
		buffIcons=new BuffIcon[10];
		for(int i=0;i<buffIcons.Length;i++){
			BuffIcon icon=Instantiate(buffIconPrefab) as BuffIcon;
			icon.setParent(buffContainer);
			icon.index=i;
			getEvent(icon).onHover=onBuffHover;
			buffIcons[i]=icon;
		}

		// Lets the grid lay out the newly parented icons.
		buffContainer.repositionNow=true;
		tipUI=ui.getUI<TipUI>();

		
		
		getEvent(hpTipArea).onHover=onTipAreaHover;
		getEvent(mpTipArea).onHover=onTipAreaHover;
		getEvent(spTipArea).onHover=onTipAreaHover;
		getEvent(moneyTipArea).onHover=onTipAreaHover;

		getEvent(portrait.gameObject).onHover=onProtraitHover;
	}

	void onProtraitHover(GameObject obj,bool isOver){
		if(isOver){
			TipUI tip=ui.getUI<TipUI>();

			string text="headDescribe";
	
			// Tips are placed by moving to the target's world position, then nudging in local
			// space by fixed pixel offsets.
			tipUI.transform.position=obj.transform.position;
			Vector3 pos=tipUI.transform.localPosition;
			// Without a hero headDescribe, the literal text set above is shown.
			if(myGame && myGame.player && !string.IsNullOrEmpty(myGame.player.heroData.headDescribe)){
				text=getStr(myGame.player.heroData.headDescribe);
			}
			pos.x-=38;
			pos.y+=35;
			tipUI.transform.localPosition=pos;
			tip.showAndSetText(text);

		}else{
			TipUI tip=ui.getUI<TipUI>();
			tip.hide();
			
		}
	}
	void onTipAreaHover(GameObject obj,bool isOver){
		if(isOver){
			TipUI tip=ui.getUI<TipUI>();
			string text=string.Empty;
			tipUI.transform.position=obj.transform.position;
			Vector3 pos=tipUI.transform.localPosition;
			// Each stat area has its own text key; the money area is shifted 60 left instead of
			// 105.
			if(obj==hpTipArea){
				text=getStr("ui_stateInfo_hp");
				pos.x-=105;
				pos.y+=8;
			}else if(obj==mpTipArea){
				text=getStr("ui_stateInfo_mp");
				pos.x-=105;
				pos.y+=8;
			}else if(obj==spTipArea){
				text=getStr("ui_stateInfo_sp");
				pos.x-=105;
				pos.y+=8;
			}else if(obj==moneyTipArea){
				text=getStr("ui_stateInfo_money");
				pos.x-=60;
				pos.y+=8;
			}
			tipUI.transform.localPosition=pos;
			tip.showAndSetText(text);
		}else{
			TipUI tip=ui.getUI<TipUI>();
			tip.hide();
		}
	}


	private void refreshKeyName(){
		MyInput input=myApp.input;
		// Slot key labels come from consecutive bindings: skillKeyStart is the attack key, +1 the
		// skill slot, +2 to +4 the three scroll slots.
		skillSlot.setKey(input.getKeyName(MyInput.skillKeyStart+1));
		scrollSlotArr[0].setKey(input.getKeyName(MyInput.skillKeyStart+2));
		scrollSlotArr[1].setKey(input.getKeyName(MyInput.skillKeyStart+3));
		scrollSlotArr[2].setKey(input.getKeyName(MyInput.skillKeyStart+4));
		// The label lists the attack key and the trigger key.
		tempText.text=string.Format("攻擊:{0}\n啟動:{1}",input.getKeyName(MyInput.skillKeyStart),input.getKeyName(MyInput.triggerKey));
	}
	
	/// <summary>
	/// Places the tip above the icon using its widget bounds: a 32x32 icon moves the tip 16 left
	/// and 20 up.
	/// </summary>
	void onBuffHover(GameObject obj,bool isOver){
		if(!isOver){
			tipUI.hide();
		}else{
			tipUI.targetObj=obj;
			tipUI.show();
			tipUI.transform.position=obj.transform.position;
			Vector3 pos=tipUI.transform.localPosition;
			Bounds b=NGUIMath.CalculateRelativeWidgetBounds(obj.transform);
			pos.x-=b.size.x/2;
			pos.y+=b.size.y/2+4;
			tipUI.transform.localPosition=pos;
			BuffIcon buffIcon=obj.GetComponent<BuffIcon>();
			// buffIndex is the buff's position in the buff list (set in update), not the icon's
			// pool position.
			currBuffTipIndex=buffIcon.buffIndex;
			currBuffTipType=TIP_BUFF;
			updateBuffTip();
		}
	}
	/// <summary>
	/// There is only one skill slot, so no index is recorded.
	/// </summary>
	void onSkillHover(GameObject obj,bool isOver){
		if(!isOver){
			tipUI.hide();
		}else{
			tipUI.targetObj=obj;
			tipUI.show();

			tipUI.transform.position=obj.transform.position;
			Vector3 pos=tipUI.transform.localPosition;
			Bounds b=NGUIMath.CalculateRelativeWidgetBounds(obj.transform);
			pos.x-=b.size.x/2;
			pos.y+=b.size.y/2+8;


			tipUI.transform.localPosition=pos;
			currBuffTipType=TIP_SKILL;
			updateBuffTip();
		}
	}
	void onScrollHover(GameObject obj,bool isOver){
		if(!isOver){
			tipUI.hide();
		}else{
			tipUI.targetObj=obj;
			tipUI.show();

			tipUI.transform.position=obj.transform.position;
			Vector3 pos=tipUI.transform.localPosition;
			Bounds b=NGUIMath.CalculateRelativeWidgetBounds(obj.transform);
			pos.x-=b.size.x/2;
			pos.y+=b.size.y/2+8;
			tipUI.transform.localPosition=pos;
			IconSlot slot=obj.GetComponent<IconSlot>();
			currBuffTipIndex=slot.index;
			currBuffTipType=TIP_SCROLL;
			updateBuffTip();
		}
	}
	void onEquipHover(GameObject obj,bool isOver){
		if(!isOver){
			tipUI.hide();
		}else{
			tipUI.targetObj=obj;
			tipUI.show();
			tipUI.transform.position=obj.transform.position;

			Vector3 pos=tipUI.transform.localPosition;
			Bounds b=NGUIMath.CalculateRelativeWidgetBounds(obj.transform);
			pos.x-=b.size.x/2;
			pos.y+=b.size.y/2+12;
			tipUI.transform.localPosition=pos;

			IconSlot slot=obj.GetComponent<IconSlot>();
			currBuffTipIndex=slot.index;
			currBuffTipType=TIP_EQUIP;
			updateBuffTip();
		}
	}
	/// <summary>
	/// Returns unless the tip is visible and its target is this panel's skill slot, a scroll or
	/// equip slot, or a buff icon.
	/// </summary>
	void updateBuffTip(){
		
		if(!tipUI.isShow){
			return;
		}
		bool isValid=false;
		if(tipUI.targetObj==skillSlot.gameObject){
			isValid=true;
		}
		for(int i=0;i<scrollSlotArr.Length;i++){
			if(tipUI.targetObj==scrollSlotArr[i].gameObject){
				isValid=true;
			}
		}
		for(int i=0;i<equipSlotArr.Length;i++){
			if(tipUI.targetObj==equipSlotArr[i].gameObject){
				isValid=true;
			}
		}
		
		for(int i=0;i<buffIcons.Length;i++){
			if(tipUI.targetObj==buffIcons[i].gameObject){
				isValid=true;
			}
		}
		if(!isValid){
			return;
		}
		Player p=myGame.player;

		string text=string.Empty;
		if(currBuffTipType==TIP_BUFF){
			BuffSubModule module=p.buffSub;
			// The buff list may have shrunk since the hover; an out-of-range index leaves the text
			// as it was.
			if(currBuffTipIndex>=module.buffList.Count){
				return;
			}
			Buff buff=module.buffList[currBuffTipIndex];
			// Text is rebuilt only when the buff name changes, so a change in stack count alone
			// does not refresh it.
			if(buff.name!=currBuffTipName){
				currBuffTipName=buff.name;
				if(string.IsNullOrEmpty(buff.data.tipDescribe)){
					text=buff.data.buffName;
				}else{
					text=getStr(buff.data.tipDescribe,buff.acc);
				}
			}else{
				return;
			}
		}else if(currBuffTipType==TIP_SCROLL){
			ItemInfo scroll=p.equipBody.getEquip(EquipPart.Scroll,currBuffTipIndex);
			if(scroll!=null){
				// A scroll's value is its skill id.
				SkillData data=this.data.getSkillData((ushort)scroll.value);
				if(string.IsNullOrEmpty(data.group.tipDescribe)){
					// Cache key is name and level concatenated, e.g. "fire" and 2 give "fire2".
					string key=data.skillName+data.level;
					string tipStr;

					if(!tipDic.TryGetValue(key,out tipStr)){
						string skillName=getStr(data.skillName);
						// Description key is the skill name plus "_desc", formatted with the level
						// and recoloured by convertTipStr.
						string skillDesc=convertTipStr(getStr(data.skillName+"_desc",data.level));
						tipStr=string.Format(getStr("ui_tip_format"),skillName,skillDesc);
						tipDic.Add(key,tipStr);
					}



					text=tipStr;
				}else{
					text=getStr(data.group.tipDescribe,data.level);
				}
			}
		}else if(currBuffTipType==TIP_EQUIP){
			ItemInfo equip=p.equipBody.getEquip(EquipPart.Equip,currBuffTipIndex);
			if(equip!=null){
				EquipData equipData=equip.data as EquipData;
				if(equipData!=null){
					// Only the cached branch uses this key.
					string key=equipData.kindID+equip.value;
					if(string.IsNullOrEmpty(equipData.tipDescribe)){
						string tipStr;

						if(!tipDic.TryGetValue(key,out tipStr)){
							string equipName=getStr(equipData.kindID);
							string equipDesc=convertTipStr(getStr(equipData.kindID+"_desc",equip.value));
							tipStr=string.Format(getStr("ui_tip_format"),equipName,equipDesc);
							tipDic.Add(key,tipStr);
						}
						text=tipStr;
					}else{
						text=getStr(equipData.tipDescribe,equip.value);
					}
				}
			}
		}else if(currBuffTipType==TIP_SKILL){
			// The special skill's tip is built the same way as a scroll's, from spSkill.
			SkillData skill=myGame.player.spSkill;
			if(string.IsNullOrEmpty(skill.group.tipDescribe)){
				string key=skill.skillName+skill.level;
				string tipStr;

				if(!tipDic.TryGetValue(key,out tipStr)){
					string skillName=getStr(skill.skillName);
					string skillDesc=convertTipStr(getStr(skill.skillName+"_desc",skill.level));
					tipStr=string.Format(getStr("ui_tip_format"),skillName,skillDesc);
					tipDic.Add(key,tipStr);
				}
				
				
				text=tipStr;
				
			}else{
				text=getStr(skill.group.tipDescribe,skill.level);
			}
		}


		
		// Clearing the name makes the next buff hover rebuild its text even for the same buff.
		if(currBuffTipType!=TIP_BUFF){
			currBuffTipName=null;
		}
		tipUI.text=text;

		NGUITools.MakePixelPerfect(tipUI.transform);
	}
	/// <summary>
	/// Finds each '[' not followed by '-' and overwrites the six characters after it with "cdbb00",
	/// so colour tags take this colour while closing "[-]" tags are kept; "[ff0000]5[-]" becomes
	/// "[cdbb00]5[-]". Replacement is in place, so the length is unchanged.
	/// </summary>
	private string convertTipStr(string str){
		int last=-1;
		List<int> arr=new List<int>();
		for(int i=0;i<str.Length;i++){
			last=str.IndexOf("[",last+1);
			if(last<0){
				break;
			}
			if(str[last+1]=='-'){
				continue;
			}
			arr.Add(last);
		}

		StringBuilder builder=new StringBuilder();
		builder.Append(str);

		for(int i=0;i<arr.Count;i++){
			int index=arr[i];
			for(int j=0;j<"cdbb00".Length;j++){
				builder[index+j+1]="cdbb00"[j];
			}
		}


		return builder.ToString();
	}
	#region override
	protected override void onGameStart() {
		
		base.start();
		Player p=myGame.player;


		SkillData skill=p.spSkill;
		// Without a special skill, the skill slot gets no collider and no hover handler.
		if(skill!=null){
			skillSlot.spriteName=skill.imageName;
			skillSlot.setColliderEnable(true);
			getEvent(skillSlot).onHover=onSkillHover;
		}
		
		for(int i=0;i<scrollSlotArr.Length;i++){
			IconSlot slot=scrollSlotArr[i];
			slot.index=i;
			slot.canDrag=true;
			getEvent(slot).onClick=onScrollClick;
			getEvent(slot).onHover=onScrollHover;

			// Scroll slots are draggable within the "scroll" drag space under their index; equip
			// slots are not draggable.
			slot.setDragSpace("scroll",i);
			slot.clear();
		}
		for(int i=0;i<equipSlotArr.Length;i++){
			IconSlot slot=equipSlotArr[i];
			slot.index=i;
			slot.canDrag=false;
			getEvent(slot).onClick=onEquipClick;
			getEvent(slot).onHover=onEquipHover;
			slot.clear();
		}

		EquipBody body=p.equipBody;
		// Equipment changes reach the slots through onRefreshEquip rather than per-frame polling.
		body.onRefresh=onRefreshEquip;
		if(portrait){
			setSprite(portrait,p.heroData.headImg);
		}
		heroValueObj.SetActive(p.heroData.showHeroValue);
		

		myApp.input.onKeySetChange+=refreshKeyName;
		// Called once here so the labels are right before any binding change fires the event.
		refreshKeyName();

	}
	/// <summary>
	/// Opens the sell panel only in the BATTLE round state, for an occupied slot, and only if
	/// setItem accepts the item.
	/// </summary>
	private void onScrollClick(GameObject obj){

		IconSlot slot=obj.GetComponent<IconSlot>();
		if(!slot){
			return;
		}

		if(myGame.ruleModule.roundState==RoundState.BATTLE){
			SellUI sell=ui.getUI<SellUI>();
			
			ItemInfo info=myGame.player.equipBody.getEquip(EquipPart.Scroll,slot.index);
			if(info!=null){
				bool b=sell.setItem(info);
				if(b){
					sell.show();
				}
			}
		}
	}
	private void onEquipClick(GameObject obj){
		
		IconSlot slot=obj.GetComponent<IconSlot>();
		if(!slot){
			return;
		}
		
		if(myGame.ruleModule.roundState==RoundState.BATTLE){
			SellUI sell=ui.getUI<SellUI>();
			ItemInfo info=myGame.player.equipBody.getEquip(EquipPart.Equip,slot.index);
			
			
			if(info!=null){
				bool b=sell.setItem(info);
				if(b){
					sell.show();
				}
			}
		}
	}
	protected override void onGameEnd() {
		
		
		base.onGameEnd();

		// Empties all slots so the next game starts blank.
		for(int i=0;i<scrollSlotArr.Length;i++){
			IconSlot slot=scrollSlotArr[i];
			slot.clear();
		}
		for(int i=0;i<equipSlotArr.Length;i++){
			IconSlot slot=equipSlotArr[i];
			slot.clear();
		}
	}
	protected override void update() {
		base.update();
		if(myGame && myGame.player){
			Player p=myGame.player;

			if(hpBar!=null){
				hpBar.setValue(p.hp,p.hpMax);
			}
			if(mpBar!=null){
				mpBar.setValue(p.mp,p.mpMax);
			}
			if(spBar!=null){
				spBar.setValue(p.sp,p.spMax);
			}
			if(heroValueBar!=null){
				heroValueBar.setValue(p.heroValue,p.heroValueMax);
			}


			coinMoney.setMoney(p.money);


			if(skillSlot!=null){
				SkillData data=p.spSkill;
				CDTimer timer=p.cdModule.getCDTime(data);
				skillSlot.setCDTime(timer);
			}

			// Cooldowns are updated only when exactly three scroll slots exist.
			if(scrollSlotArr!=null && scrollSlotArr.Length==3){
				for(int i=0;i<3;i++){
					ItemInfo info=p.equipBody.getEquip(EquipPart.Scroll,i);
					if(info!=null){
						SkillData data=this.data.getSkillData((ushort)info.value);
						CDTimer timer=p.cdModule.getCDTime(data);
						if(scrollSlotArr[i]!=null){
							scrollSlotArr[i].setCDTime(timer);
						}
					}
				}
			}
			if(p.buffSub==null){
				return;
			}
			BuffSubModule module=p.buffSub;

			// j walks the buff list and index walks the icon pool; only live buffs with an image
			// take an icon.
			int j=0;
			int index=0;
			for(j=0;j<module.buffList.Count;j++){
				Buff buff=module.buffList[j];
				if(buff.dead==false && !string.IsNullOrEmpty(buff.data.imageName)){
					BuffIcon icon=buffIcons[index];
					icon.buffIndex=j;
					if(!icon.testIcon(buff.data.imageName)){
						Debug.LogError(string.Format("找不到{0}的圖示:{1}",buff.name,buff.data.imageName));
					}
					icon.icon=buff.data.imageName;
					// Stack 0 is sent as -1; otherwise the icon gets acc+1, so acc 2 gives 3.
					if(buff.acc==0){
						icon.acc=-1;
					}else{
						icon.acc=buff.acc+1;
					}
					if(buff.data.buffTime>0 && buff.data.showBuffTime){
						// Fraction of time remaining: lifeTime 3 of buffTime 10 gives 0.7. Untimed
						// or hidden-time buffs show full.
						icon.time=1-buff.lifeTime/buff.data.buffTime;
					}else{
						icon.time=1;
					}
					icon.gameObject.SetActive(true);
					index++;
					// Once all ten icons are used, remaining buffs get no icon.
					if(index>=buffIcons.Length){
						break;
					}
					
					icon.transform.localScale=Vector3.one;
				}else{
					// A skipped buff hides the icon at the current index; the next shown buff
					// reuses it and restores its scale.
					BuffIcon icon=buffIcons[index];
					icon.transform.localScale=Vector3.zero;
				}
			}
			
			for(;index<buffIcons.Length;index++){
				BuffIcon icon=buffIcons[index];
				icon.transform.localScale=Vector3.zero;
			}
			

			// Runs after icons are reassigned so an open buff tip matches the icon's new buff
			// index.
			updateBuffTip();

			// The light buff is checked first, so with both present the slower 0.35 blink is used.
			if(p.hasBuff("sys_hungryExhaustLight")){
				spWarningTween.enabled=true;
				spWarningTween.duration=0.35f;
			}else if(p.hasBuff("sys_hungryExhaustHeavy")){
				spWarningTween.enabled=true;
				spWarningTween.duration=0.2f;
			}else{
				spWarningTween.enabled=false;
				spWarningSprite.alpha=0;
			}
		}
	}
	#endregion

	/// <summary>
	/// Fills slots from the equipment body; a group is skipped unless there are exactly three
	/// scroll or two equip slots.
	/// </summary>
	private void onRefreshEquip(){
		EquipBody body=myGame.player.equipBody;
		if(scrollSlotArr!=null && scrollSlotArr.Length==3){
			for(int i=0;i<3;i++){
				ItemInfo info=body.getEquip(EquipPart.Scroll,i);
				scrollSlotArr[i].set(info);
			}
		}
		if(equipSlotArr!=null && equipSlotArr.Length==2){
			for(int i=0;i<2;i++){
				ItemInfo info=body.getEquip(EquipPart.Equip,i);
				equipSlotArr[i].set(info);
			}
		}
	}




}
