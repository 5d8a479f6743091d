/*
 * Holds a buff on an entity as its BuffData table index, caster GameObject, lifetime, elapsed
 * timer and stack count acc. Its data, effects and the caster's Entity are looked up anew on each
 * access.
 */
using UnityEngine;
using System;

/** 碰到效果時把效果寫到Buff中再去讀取 */
public class Buff {


	/** buffData索引 */
	public UInt16 _buffIndex;


   /** 施加者 */
   public GameObject _caster;

	/** 持續時間 */
	public float lifeTime;


	/** 已經存活的時間 */
	public float timer;

	/** 堆疊層數 */
	public int acc;
   
   public int accLimit;


	public bool dead;

	/** 此buff的內容 */
	public BuffData data {
      get { return Database.instance.getBuffData(_buffIndex); }
      set { _buffIndex = value.index; }
	}


	/** 內容物 */
	public BuffEffectData[] effects {
		// acc is a zero-based stack level, so it must stay below accMax. A null effects array, or
		// an acc at or past its length, is logged with the buff name before data.effects[acc] is
		// read.
		get {
			if (data.effects == null) {
            Debug.LogError(String.Format(
               "Buff.effects是null:{0}", data.buffName));
         } else if (data.effects.Length <= acc) {
            Debug.LogError(String.Format(
               "Buff超出層數: acc:{0} effects.lenght:{1} name:{2}", 
               acc, data.effects.Length, data.buffName));
			}
			return data.effects[acc].arr;
		}
	}


	public int accMax {
		get { return data.effects.Length; }
	}


	public string name {
		get { return data.buffName; }
	}
   

   public Entity caster {
      get { 
         if (_caster == null ) { return null; }
         else { return _caster.GetComponent<Entity>(); }
      }
      set {
         if (value == null) { _caster = null; }
         else { _caster = value.gameObject; }
      }
   }
}
