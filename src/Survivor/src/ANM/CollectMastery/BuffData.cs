/*
 * Parses the tab-separated buff table into BuffData entries, each holding one BuffEffectDataArr
 * per stack level. Each row is handled by its first column: a "buff" row starts an entry, an "acc"
 * row selects which stack level of that entry the next rows fill, and each "effect" row adds a
 * BuffEffectData to that level. Entries are kept both in list, by index, and in dic, by name.
 * clone gives a copy whose effect arrays can be edited apart from the loaded table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/** BuffData是BuffEffectData的容器"
	例如：效果若是一次給予傷害，BuffData只會有一個; SU的中毒只會有一個，
	但經過重複中毒，SU的中毒DOT效果會一直添增，在BuffData中則會有好幾個BuffEffectData(一種acc只會有一個know time )
	
	BuffTest...

	BuffData可視為Buff的容器
	Buff可視為出現在ANMonster身上的buff
	BuffManager管理角色身上出現的Buff們 
	BuffEffect可視為每個BuffEffectData的實例					*/
public class BuffDataContainer : DataContainer {


	public List<BuffData> list;


	Dictionary<string, BuffData> dic;


	/** server使用。 */
	public BuffData getBuffData(string buffName) {
		// An empty name returns null silently; an unknown name logs an error and returns null.
		if (String.IsNullOrEmpty(buffName)) {
			return null;
		}
		BuffData data;
		if (dic.TryGetValue(buffName, out data)) {
			return data;
		}
		Debug.LogError(String.Format("找不到Buff:{0}", buffName));
		return null;
	}
   public BuffData getBuffData(UInt16 index) {
      return list[index];
   }


	public override void setup() {
		base.setup();
      setup(database.buffDataTable.text);
   }
   /// <summary>
   /// Rebuilds list and dic from scratch, so calling it again replaces all buffs and their indices.
   /// Statements follow the table's column order, so moving one shifts every later field.
   /// </summary>
   public void setup(string content) {
		dic = new Dictionary<string, BuffData>();
		list = new List<BuffData>();
		var lines = TableReader.read(content, '\t');

		BuffData buffData = null;
		BuffEffectDataArr effectsArr = null;
		List<BuffEffectData> bfList = new List<BuffEffectData>();

		for (int i = 0; i < lines.Count; i++) {
			try{
				string[] strArr = lines[i].strArr;
				string status = strArr[0];
				setArgs(strArr);

				//ROW2:內容物
				skip();//#
				if (status == "buff") {
					buffData = new BuffData();
					
					//以下依sheet欄位類別資訊
					skip();
					buffData.buffName = arg;
					// Number of stack levels. Each level starts with an empty effect array, so a
					// level with no rows yields no effects rather than null.
					int accVolume = toInt(arg);
					buffData.effects = new BuffEffectDataArr[accVolume];
               for (int j = 0; j < accVolume; j++) {
                  buffData.effects[j] = new BuffEffectDataArr();
                  buffData.effects[j].arr = new BuffEffectData[0];
               }
					buffData.tipDescribe = arg;
					buffData.imageName = arg;
					buffData.buffEffectHint = toEnum(arg, BuffEffectHint.Null);
					buffData.buffEffectElf = getEnt<ElfFollow>(arg);
					
					//是否顯示BUff時間
					buffData.showBuffTime = toBool(arg);
					buffData.buffTime = toFloat(arg);

					string excludes = arg;
					// A comma list with spaces trimmed, e.g. "a, b" becomes ["a", "b"]; an empty
					// cell leaves excludeBuffs null.
					if (!String.IsNullOrEmpty(excludes)) {
						buffData.excludeBuffs = excludes.Split(',');
						for (int j = 0; j < buffData.excludeBuffs.Length; j++) {
							buffData.excludeBuffs[j] = buffData.excludeBuffs[j].Trim();
						}
					}
					buffData.allowAcc = toBool(arg);
					buffData.headHintName = arg;
					buffData.removeWhenHurt = toBool(arg);
					buffData.removeWhenAttack = toBool(arg);
					buffData.removeWhenMove = toBool(arg);
					buffData.removeWhenDeath = toBool(arg);
					buffData.removeWhenSwitchScene = toBool(arg);
					buffData.removeWhenStopDamage = toBool(arg);
					// The index is taken before Add, so it equals the position in list, which
					// getBuffData(UInt16) and Buff rely on. A repeated name makes dic.Add throw
					// after the entry is already in list, and the catch logs it.
					buffData.index = (ushort)list.Count;
					list.Add(buffData);
					dic.Add(buffData.buffName, buffData);

            } else if (status == "acc") { //例如中名，中毒又註銷，再次中毒
					skip();
					int acc = toInt(arg);
					// Selects a stack level of the latest buff row; acc must be below that row's
					// level count.
					effectsArr = buffData.effects[acc];
					bfList.Clear();

				} else if (status == "effect") {
					BuffEffectData bdata = new BuffEffectData();

					skip();
					skip();
					bdata.data = buffData;
               bdata.buffType = toEnum(arg, BuffType.DOT);
					//基本想法：effect是統一給基本effect效果，然後在各自去串接，以此來減少系統功能
					bdata.power = toFloat(arg);
					bdata.rate = toFloat(arg);
					bdata.str = arg;
					bdata.b = toBool(arg);
					bdata.i = toInt(arg);
					bdata.i0 = toInt(arg);
					bdata.attackCondition = toInt(arg);//只對某一技能才有效果
					bdata.attackTypeCondition = toInt(arg);//只對某一技能才有效果，這是判斷範圍
					bdata.needBuff = arg; //必須先有xx的Buff，才能發揮此效果，例如恐懼1秒 1.3
					bdata.buffAccMagni = toFloat(arg);
					bdata.doRemoveBuff = toBool(arg);
					bdata.range = toFloat(arg); 
					bdata.hitEffectName = arg;
					bdata.isShow = toBool(arg);
					bdata.attackTargetCondeition = toInt(arg);
					bfList.Add(bdata);
					// The level's array is rebuilt after every effect row, so it always holds all
					// effect rows since the last acc row.
					effectsArr.arr = bfList.ToArray();
				}
			}catch(Exception ex){
				UnityEngine.Debug.LogError(String.Format("讀取Buff在第{0}行發生錯誤：{1}\n{2}",
					lines[i].lineNum, lines[i].str, ex));
			}
		} //loop
	}

	
}


[Serializable]
public class BuffData {


	public UInt16 index;

   /** 能力的名稱 */
	public string buffName;

   /** 提示對話裡寫的內容 */
	public string tipDescribe;

	/** 能力的小圖片 */
	public Sprite image;
	public string imageName;

	/** 當狀態有變更時顯示的提示效果 */
	public BuffEffectHint buffEffectHint;

	/** buffEffectHint為Elf時所顯示的圖檔 */
	public ElfFollow buffEffectElf;

	/** BUFF的時間顯示的圖或文字 */
	public bool showBuffTime;
	

   /** 堆疊技能的施行時間(常用的，例如恐懼) */
   public float buffTime;

	/** 效果﹨進行狀態的內容（每個ACC） */
	public BuffEffectDataArr[] effects;

	/** 是否可以累加 */
	public bool allowAcc;

	/** 不可與什麼buff並存 */
	public string[] excludeBuffs;

	/** Buff效果的圖示，當怪的Bar過小時抓不到圖，則改抓個圖示代表 */
	public string headHintName;

	public bool removeWhenHurt; /** 受傷時會消失 */
	public bool removeWhenAttack; /** 攻擊時會消失 */
	public bool removeWhenMove; /** 移動時會消失 */
	public bool removeWhenDeath; /** 死亡時會消失 */
	public bool removeWhenSwitchScene; /** 切換場景時會消失 ，如讀取、刨難易度、進入Finish、回到主選單 */
	public bool removeWhenStopDamage; /** StopDamage時會消失 */
   
   public override string ToString () {
      // For each stack level, lists the buffType of its first effect, or an empty string for a
      // null or empty level. For example, two DOT levels give the name, a tab and [DOT, DOT].
      string str = MyUtility.joinStr<BuffEffectDataArr>(effects, (o) => {
         if (o == null) {
            return string.Empty;
         }
         if (o.arr == null || o.arr.Length == 0) {
            return string.Empty;
         }
         return o.arr[0].buffType.ToString();
      }, ", ");
      return buffName + "\t[" + str + "]";
   }
   
   
	/// <summary>
	/// MemberwiseClone copies fields shallowly, so effects is rebuilt with one clone per level to
	/// keep edits off the loaded data. excludeBuffs, image and buffEffectElf stay shared.
	/// </summary>
	public BuffData clone() {
		var data = this.MemberwiseClone() as BuffData;
		if (this.effects != null) {
			data.effects = new BuffEffectDataArr[this.effects.Length];
			for (int i = 0; i < this.effects.Length; i++) {
				if (this.effects[i] != null) {
					data.effects[i] = this.effects[i].clone();
				}
			}
		}
		return data;
	}

}
