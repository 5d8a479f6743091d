/*
 * Parses the tab-separated skill table into a SkillDataGroup per skill and a SkillData per level.
 * A "skill" row starts a group and sizes its level array. Each following "level" row becomes a
 * SkillData stored at dataArr[level] and appended to skillList, whose position becomes its index.
 * Lookups go by name and level through dic, or by index through skillList. SkillData forwards its
 * name, type, attack type, cast way and icon to its group, while costs, buffs, custom values and
 * tags are parsed from packed cells.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillDataContainer : DataContainer {


	/// <summary>
	/// Groups in table order; skillList holds every level of every group.
	/// </summary>
	public List<SkillDataGroup> list;
	public List<SkillData> skillList;


	Dictionary<string, SkillDataGroup> dic;
			

	/** server用。 */
	public SkillData getSkillData(string skillName, byte level=0) {
		if (String.IsNullOrEmpty(skillName)) {
			return null;
		}
		SkillDataGroup data;
		if (dic.TryGetValue(skillName, out data)) {
			return data.dataArr[level];
		}
		return null;
	}
   public SkillData getSkillData(UInt16 index) {
      return skillList[index];
   }


	public override void setup() {
		base.setup();
      setup(database.skillDataTable.text);
   }


   /// <summary>
   /// Rebuilds all collections, replacing earlier skills and indices. Reads follow the table's
   /// column order, so moving a statement shifts every later field.
   /// </summary>
   public void setup(string content) {
		list = new List<SkillDataGroup>();
      skillList = new List<SkillData>();
		dic = new Dictionary<string, SkillDataGroup>();
		List<TableReader.Line> lines = TableReader.read(content, '\t');

		SkillDataGroup sd = null;
		for (int i = 0; i < lines.Count; i++) {
			try{
				string[] strArr = lines[i].strArr;
				string status = strArr[0];
				setArgs(strArr);
				
				skip();//#
				if (status == "skill") {
					sd = new SkillDataGroup();
					
					skip();

					//對應表格中的欄位順子
					sd.kindID = arg;
					sd.type = toEnum(arg, SkillType.Hit);
					// Level count: 4 allows level rows 0 to 3 and gives levelMax 3.
					int levels = toInt(arg);
					sd.dataArr = new SkillData[levels];
					sd.tipDescribe = arg;
					sd.element = toEnum(arg, MagicElement.Null);
					string atkType = arg;
					// An empty cell gives SkillAttackType.Null without going through toEnum.
					if (String.IsNullOrEmpty(atkType)) {
						sd.attackType = SkillAttackType.Null;
					} else {
						sd.attackType = toEnum(atkType, SkillAttackType.ScrollSkill);
					}
					sd.iconName = arg;
               setupImage(sd);
					sd.isForSelf = toBool(arg);
					sd.isAttackShoot = toBool(arg);
					list.Add(sd);
					// A repeated kindID makes dic.Add throw after the group is already in list;
					// the catch logs the row.
					dic.Add(sd.kindID, sd);

				} else if (status == "level") {

					// Level rows belong to the most recent skill row; one placed before any skill
					// row fails on the null group and is logged.
					skip();//group name
					skip();//type
					skip();//max
					SkillData lsd = new SkillData();
				
					int lv = toInt(arg);
					lsd.level = lv;
					lsd.cdTime = toFloat(arg);
					lsd.actTimeArr = new float[3] {
						/* 前段 */ toFloat(arg), /* 中段 */ toFloat(arg), /* 後段 */ toFloat(arg)
					};
					lsd.hideDamageText = toBool(arg);
					lsd.countHurtDefend = toFloat(arg);
					lsd.hitEffectName = arg;
					
					//items 對應表格
					List<SkillCostData> costList = new List<SkillCostData>();
					int v = toInt(arg);
					if (v > 0) {
						var c = new SkillCostData();
						c.costType = SkillCostType.hp;
						c.value = v;
						costList.Add(c);
					}
					v = toInt(arg);
					if (v > 0) {
						var c = new SkillCostData();
						c.costType = SkillCostType.mp;
						c.value = v;
						costList.Add(c);
					}
					v = toInt(arg);
					if (v > 0) {
						var c = new SkillCostData();
						c.costType = SkillCostType.sp;
						c.value = v;
						costList.Add(c);
					}
					lsd.costs = costList.ToArray();
					//buffs
					List<SkillBuffData> buffList = new List<SkillBuffData>();
					// Entries split on ';' and fields on ',' as name, chances, acc and accLimit,
					// with missing fields defaulting to 0, 0 and 99. For example, X,0.5 gives
					// chances 0.5, acc 0 and accLimit 99. Fields past the fourth are ignored, and
					// a trailing ';' adds an entry with an empty name.
					string bf = arg;
					if (!String.IsNullOrEmpty(bf)) {
						trimDoubleQuotes(ref bf); //把雙引號拿掉
						string[] arr = bf.Split(';');
						for (int j = 0; j < arr.Length; j++) {
							string[] vs = new string[]{string.Empty, "0", "0", "99"};
							string[] sArr = arr[j].Split(',');
							for (int k = 0; k < vs.Length; k++) {
								if (k < sArr.Length) {
									vs[k] = sArr[k].Trim();
								}
							}

							if (sArr.Length == 0) {
								throw new Exception("buffs的參數不符");
							}
							SkillBuffData bfData = new SkillBuffData();
							bfData.name = vs[0];
							bfData.chances = toFloat(vs[1]);
							bfData.acc = toInt(vs[2]); //加幾個acc
							bfData.accLimit = toInt(vs[3]); 
							buffList.Add(bfData);
						}
					}
					lsd.buffs = buffList.ToArray();
					lsd.range = toFloat(arg);
					lsd.dis = toFloat(arg);
					lsd.speed = toFloat(arg);
					lsd.angleRange = toFloat(arg);
					lsd.angleOrigion = toFloat(arg);
					lsd.angleDis = toFloat(arg);
					lsd.damage = toFloat(arg);

					lsd.hurtTime = toFloat(arg);
					lsd.attackBackPower = toFloat(arg);
					lsd.isNotHurt = toBool(arg);
					lsd.dashPower = toFloat(arg);
					lsd.isAttackSkill = toBool(arg);
					lsd.doCheckPenetrate = toBool(arg);
					lsd.size = toFloat(arg);
					lsd.delayTime = toFloat(arg);
					lsd.lifeTime = toFloat(arg);
					lsd.isPenetrate = toBool(arg);
					lsd.ignoreSelf = toBool(arg);
					lsd.ignoreEnemy = toBool(arg);
					lsd.nextSkill = arg;
					lsd.nextSkillLevel = toInt(arg);
					lsd.deadExplode = toBool(arg);
					lsd.quickLoadCount = toInt(arg);
					lsd.count = toInt(arg);
					lsd.rotateBullet = toBool(arg);
					lsd.block = toBool(arg);
					lsd.str = arg;
					lsd.buildingName = arg;
					lsd.pattern = toInt(arg);
					lsd.isForSelf = toBool(arg);
					lsd.isBuffSelf = toBool(arg);
					lsd.roll = toFloat(arg);
					lsd.coverLevel = toInt(arg);
					lsd.f0 = toFloat(arg);
					lsd.f1 = toFloat(arg);
					lsd.f2 = toFloat(arg);
					lsd.isHighestPriority = toBool(arg);
					lsd.group = sd;
					// lv must be within the level count; an out-of-range lv throws here, before
					// the entry is indexed or listed. A repeated lv replaces the array slot, but
					// both entries stay in skillList.
					sd.dataArr[lv] = lsd;
					// The index is set before the prefab, sound and custom columns are read, so a
					// failure there leaves a listed entry with those fields at their defaults.
					lsd.index = (ushort)skillList.Count;
					skillList.Add(lsd);
					
					//item
					lsd.prefab = getEnt(arg);
					lsd.prefabOrigin = getEnt(arg);
					lsd.prefabTarget = getEnt(arg);
					lsd.dropItem = arg;
					getSoundAndVolume(arg, ref lsd.sound, ref lsd.soundVolume);
					lsd.soundPhase = toInt(arg);
					getSoundAndVolume(arg, ref lsd.explodeSound, ref lsd.explodeSoundVolume);
					getSoundAndVolume(arg, ref lsd.hurtSound, ref lsd.hurtSoundVolume);
					getSoundAndVolume(arg, ref lsd.loopSound, ref lsd.loopSoundVolume);
					string cuv = arg; //s;v,s;v...
					// Entries split on ';' as field:value, both trimmed, with blank entries
					// skipped, so a:1; b:2 gives two values. An entry without ':' throws, and the
					// row's later columns, including tags, are not read.
					if (!String.IsNullOrEmpty(cuv)) {
						List<CustomValue> cuvlist = new List<CustomValue>();
						string[] cuvArr = cuv.Split(';');
						for (int j = 0; j < cuvArr.Length; j++) {
							if (String.IsNullOrEmpty(cuvArr[j].Trim())) {
								continue;
							}
							string[] sArr = cuvArr[j].Split(':');
							CustomValue cuvData = new CustomValue();
							cuvData.fieldName = sArr[0].Trim();
							cuvData.valueStr = sArr[1].Trim();
							cuvlist.Add(cuvData);
						}
						lsd.customValues = cuvlist.ToArray();
					}
					string s1 = arg;//,分隔
					// Comma list, trimmed; hasTag matches these exactly.
					if (!String.IsNullOrEmpty(s1)) {
						lsd.tags = s1.Split(',');
						for (int j = 0; j < lsd.tags.Length; j++) {
							lsd.tags[j] = lsd.tags[j].Trim();
						}
					}
				}
			}catch(Exception ex){
				UnityEngine.Debug.LogError(String.Format("讀取Skill在第{0}行發生錯誤：{1}\n{2}",
					lines[i].lineNum, lines[i].str, ex));
			}
		}
   }

}


[Serializable]
public class SkillDataGroup : UsageData {


   public SkillType type;


	public SkillAttackType attackType;


   public MagicElement element;


   public bool isAttackShoot;

	public SkillData[] dataArr;


	public bool isForSelf;


	/// <summary>
	/// Highest level number, one less than the array length; 0 when there is no array or it is
	/// empty.
	/// </summary>
	public int levelMax {
		get {
			if (dataArr != null && dataArr.Length >= 1) {
				return dataArr.Length - 1;
			}
			return 0;
		}
	}


	public CastWay castWay {
		// Hit, Dash and Shoot aim by direction, and Flash, Thorn and Summon by position. AddBuff
		// and any other type give Self, the other types with a warning.
		get {
			switch(type) {
				case SkillType.Hit:
				case SkillType.Dash:
				case SkillType.Shoot: return CastWay.Dir;
				case SkillType.Flash:
				case SkillType.Thorn:
				case SkillType.Summon: return CastWay.Pos;
				case SkillType.AddBuff: return CastWay.Self;
				default: Debug.LogWarning(kindID+"未設定castWay"); return CastWay.Self;
			}
		}
	}
}
    

/** 技能相關資料 */
[Serializable]
public class SkillData {


   /** 所屬類別 */
   [NonSerialized]
   public SkillDataGroup group;


   /** 等級 */
   public int level;


   UInt16 _index;


   /** skill 、 skill+'+' 、 UI的名稱 */
	public GameObject prefab;


   /** 發射時的特效 */
	public GameObject prefabOrigin;


   /** 擊中時的特效 */
	public GameObject prefabTarget;


   /** cd的名稱 */
	public string cdName;


   /** 此技能的冷卻時間 */
	public float cdTime;


   public bool hideDamageText;


   /** 防禦時的銀光 */
	public float countHurtDefend;


   public string hitEffectName;


	public SkillCostData[] costs;


   public SkillBuffData[] buffs;


	
	/** >> melee技能檢查**/ 
   /** 中心角 */
	public float angleRange;


   /** 偏移角 */
	public float angleOrigion;


   /** 距離 */
	public float angleDis;


   /** 原半徑 */
	public float range = 1;
	

	
	/** >> 傷害 **/ 
	public float dis;

   /** 被打到後的硬直 */
	public float hurtTime;


   /** 選人施放時，技能者对自己的反作用力 */
	public float attackBackPower = 0.15f;


   /** 沒有硬直 */
	public bool isNotHurt ;
	
	/** >> 初速度 **/ 
	public float speed = 6;


   /** 自體位移的大小 */
   public float dashPower;


   public float damage;


   /** 需不需要花費攻擊cd的時間(第一下技能) */
   public bool isAttackSkill = true;


   /** 要檢查是否被穿透 */
   public bool doCheckPenetrate = true;


   
	/** >> 大小 **/ 
   /** 射彈的大小（scale) */
	public float size = 1;


	/** >> 延遲秒數 **/ 
   public float delayTime;


   /** 存活時間(如雷射的寬度時間 */
   public float lifeTime;


   public bool isPenetrate = false;


   /** 忽略使用者 */
   public bool ignoreSelf = false;


	/** 忽略敵人 */
   public bool ignoreEnemy = false;


   /** 在技能死亡時施展下一個技能？ */
   public string nextSkill;


   public int nextSkillLevel;


   public bool deadExplode;


   /** 當快速裝填。 */
   public int quickLoadCount;


   /** mirror 使用。 */
   public int count;


   /** 子彈依td移動的朝向而轉得方式 */
   public bool rotateBullet;

	
   /** 可以擋子彈 */
   public bool block;


	public string str;


	public string buildingName;


	public string dropItem;


   /** 玩家 施展的方式
      0 : click 
      1 : set
      2 : long press
      3 : double click
   */
   public int pattern;

	
   /** 對自己或者隊友發射 */
	public bool isForSelf;


   public bool isBuffSelf;


   public float roll;


   /** 品質(覆蓋技能不變favor用) */
   public int coverLevel;


   /// <summary>
   /// Phase times for the front, middle and back phases; setup replaces these defaults with the
   /// row's three values.
   /// </summary>
   public float[] actTimeArr = new float[]{0.16f, 0, 0.16f};


   public float f0, f1, f2;


   /** 是否是最高優先 */
   public bool isHighestPriority;


   /** 音效名稱 */
   public string sound;

   /** -1:按下發射鍵時播 0:發射 1:target damaged 2:rst triggered 3:dead */
   public int soundPhase = 0;

   /** 音量 */
   public float soundVolume = 1f;


   /** 必殺技的音效名稱 */
   public string explodeSound;


   /** 必殺技的音量 */
   public float explodeSoundVolume = 1f;


   /** 受擊者受到的音效 */
   public string hurtSound;


   /** 受擊者受到的音量 */
   public float hurtSoundVolume = 1f;


   /** 循環音效 */
   public string loopSound;


   public float loopSoundVolume = 1f;


   /** CustomFieldNames.xlsx */
   public CustomValue[] customValues;


   public string[] tags;


   public int levelMax {
      get { return group.levelMax; }
   }


   /** getSkillData產生的index，以方便以程式方式建立skill時使用此參數 */
   public UInt16 index {
      get { return _index; }
      set { _index = value; }
   }


   /// <summary>
   /// Properties that forward to group dereference it, and setup assigns it for each level. group
   /// is excluded from serialization, so a deserialized copy has none.
   /// </summary>
   public string skillName {
      get { return group.kindID; }
   }


   public SkillType type {
      get { return group.type; }
   }


	public bool isAttackShoot { get { return group.isAttackShoot; } }


   public SkillAttackType attackType {
      // The setter writes to the group, so it changes every level of the skill.
      get { return group.attackType; }
      set { group.attackType = value; }
   }


   public CastWay castWay {
      get { return group.castWay; }
   }


   public Sprite scrollImg {
      get { return group.iconSprite; }
   }


   public string imageName {
      get { return group.iconName; }
   }


   /// <summary>
   /// Exact, case-sensitive match; returns false when there are no tags.
   /// </summary>
   public bool hasTag(string str) {
      if (tags != null) {
         foreach (string tag in tags) {
            if (tag == str) {
               return true;
            }
         }
      }
      return false;
   }
};


[Serializable]
public class SkillCostData {
	public SkillCostType costType;
	public float value;
}


[Serializable]
public class SkillBuffData {
	/** buff名 */
   public string name;
   /** 機率 */
	public float chances;
   /** 層數 */
	public int acc; 
   /** 上限 */
	public int accLimit = 99;

} //class
