/*
 * Keeps one owner's cooldowns as a list of named countdown timers; skills and items are keyed by
 * cd name, so entries sharing a cdName share a timer. Changes start on the server, which applies
 * them and broadcasts a skill-or-item flag and table index by ClientRpc. Each client maps that
 * index back to the cd name. update counts timers down, drops expired ones with an onCDEnd report,
 * and closes idle quick-load sequences by starting the skill's cooldown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;


/** CD時間 */
public class CDTimeModule : SubModule {


   /** 進入冷卻時間扣的秒數(為了讓client判斷成要在冷卻時間而請求使用skill時，server也判定為在冷卻時間而不發射skill) */
   public const float SERVER_DIFF = 0.4f;

	/// <summary>
	/// Receives the cd name after an expired timer is removed.
	/// </summary>
	public System.Action<string> onCDEnd;


	private List<CDTimer> cdTimerList = new List<CDTimer>();


   /** 快速裝填 */
	List<QuickLoadEntry> quickLoadList = new List<QuickLoadEntry>(); 


   /// <summary>
   /// An empty cdName falls back to the skill name; giving several skills the same cdName makes
   /// them share one timer.
   /// </summary>
   public static string getCDName(SkillData skill) {
      return String.IsNullOrEmpty(skill.cdName) ? skill.skillName : skill.cdName;
   }


   public static string getCDName(ItemData item) {
      return String.IsNullOrEmpty(item.cdName) ? item.kindID : item.cdName;
   }


   /** @param skill 要檢查skill或item的CD時間 */
   public bool isInCDTime(SkillData skill, bool inServer=false) {
      var name = getCDName(skill);
		return isInCDTime(name, inServer);
   }


   public bool isInCDTime(ItemData item, bool inServer=false) {
      var name = getCDName(item);
		return isInCDTime(name, inServer);
   }


   public bool isInCDTime(string cdName, bool inServer=false) {
      var c = getCDTime(cdName);
      if (c != null) {
			if (inServer) {
				return c.time > SERVER_DIFF;
			} else {
				return c.time > 0;
			}
      }
      return false;
   }


   public void cancelCDTime(SkillData skill) {
      if (isNotServer) { return; }
      if (getCDTime(skill) != null) {
         var index = skill.index;
         // Clients zero the timer; the next update then removes it and fires onCDEnd.
         Rpc_cancelCDTime(true, index);
      }
   }
   public void cancelCDTime(ItemData item) {
      if (isNotServer) { return; }
      if (getCDTime(item) != null) {
         var index = item.index;
         Rpc_cancelCDTime(false, index);
      }
   }
   [ClientRpc]
   void Rpc_cancelCDTime(bool isSkill, UInt16 index) {
      var c = getCDTime(isSkill, index);
      if (c != null) {
         c.time = 0;
      }
   }


   /** 減少cd時間 */
   public void reduceCDTime(SkillData skill, float reduceValue, CDReduceMode mode=CDReduceMode.value) {
      if (isNotServer) { return; }
      var c = getCDTime(skill);
      if (c != null) {
         float cdTime = 0f;
         if (mode == CDReduceMode.value) {
            cdTime = c.time - reduceValue;
         } else if (mode == CDReduceMode.maxPercent) {
            cdTime = c.time - (c.timeMax * reduceValue);
         } else if (mode == CDReduceMode.nowPercent) {
            cdTime = (c.time * reduceValue);
         }
         setCDTime(true, skill.index, cdTime);
      }
   }


	/** 進入cd */
	public void setCDTimePercent(SkillData skill, float percent=1) {
      if (isNotServer) { return; }
		if (skill.cdTime > 0) {
         setCDTime(true, skill.index, skill.cdTime * percent);
		}
	}
	public void setCDTimePercent(ItemData item, float percent=1) {
      if (isNotServer) { return; }
		if (item.cdTime > 0) {
         setCDTime(false, item.index, item.cdTime * percent);
		}
	}
	public void setCDTime(SkillData skill, float cdTime) {
      if (isNotServer) { return; }
		setCDTime(true, skill.index, cdTime);
	}
	public void setCDTime(ItemData item, float cdTime) {
      if (isNotServer) { return; }
		setCDTime(false, item.index, cdTime);
	}


	void setCDTime(bool isSkill, UInt16 index, float cdTime) {
      var p = this.owner as Player;
      // Nothing is set or sent while the owner is a Player with ncnc set.
      if (p && p.ncnc) {
         return;
      }
		if (isServer) {
         _setCDTime(isSkill, index, cdTime);
      }
		Rpc_setCDTime(isSkill, index, cdTime);
	}
	[ClientRpc]
	void Rpc_setCDTime(bool isSkill, UInt16 index, float cdTime) {
      // Servers already applied the value in setCDTime, so a host does not apply it twice.
      if (!isServer) {	
         _setCDTime(isSkill, index, cdTime);
      }
	}
	void _setCDTime(bool isSkill, UInt16 index, float cdTime) {
      string name;
      if (isSkill) {
			var sd = data.getSkillData(index);
         name = getCDName(sd);
      } else {
			var id = data.getEntityData<ItemData>(index);
			name = getCDName(id);
      }
		var c = getCDTime(name);
		// timeMax is set only when a timer is created, so rewrites in the same cycle keep the
		// first length, which maxPercent reductions use.
		if (c == null) {
         c = new CDTimer();
         c.name = name;
         c.time = cdTime;
         c.timeMax = cdTime;
         cdTimerList.Add(c);
		} else {
         c.time = cdTime;
		}
	}


	protected override void update() {
		base.update();
		updateCDTime();
      updateQuickLoad();
	}


	void updateCDTime() {
		// Runs backwards so that RemoveAt skips nothing.
		for (int i = cdTimerList.Count - 1; i >= 0; --i) {
			var cdTimer = cdTimerList[i];
			cdTimer.time -= Time.deltaTime;
			if (cdTimer.time <= 0) {
                cdTimerList.RemoveAt(i);
                if (onCDEnd != null) {
                    onCDEnd(cdTimer.name);
                }
 			}	
		}
	}


	CDTimer getCDTime(bool isSkill, UInt16 index) {
      string name;
      if (isSkill) {
			var sd = data.getSkillData(index);
         name = getCDName(sd);
      } else {
			var id = data.getEntityData<ItemData>(index);
			name = getCDName(id);
      }
		return getCDTime(name);
	}
	public CDTimer getCDTime(SkillData skill) {
		string name = getCDName(skill);
		return getCDTime(name);
	}
	public CDTimer getCDTime(ItemData item) {
		string name = getCDName(item);
		return getCDTime(name);
	}
	public CDTimer getCDTime(string name) {
		for (int i = 0; i < cdTimerList.Count; i++) {
			var cdTimer = cdTimerList[i];
			if (cdTimer.name == name) {
				return cdTimer;
			}
		}
		return null;
	}


   /** quick load(如技能12345...，若間隔時間超過1秒，則前一個key數重啟) */
   public bool checkQuickLoad(SkillData skill) {
      // Trace with quickLoadCount 3: the first call adds an entry with count 1 and returns true,
      // and the second raises it to 2 and returns true. The third reaches 3, removes the entry and
      // returns false. Each press resets the idle time, and a skill with quickLoadCount 0 always
      // returns false.
      if (skill.quickLoadCount > 0) {
         bool isFound = false;
         for (int i = quickLoadList.Count -1; i >= 0; --i) {
            QuickLoadEntry e = quickLoadList[i];
            if (e.skillName == skill.skillName) {
               e.time = 0;
               e.count += 1;
               if (e.count >= skill.quickLoadCount) {    //按數完成
                  quickLoadList.RemoveAt(i);
                  return false;     
               }
               isFound = true;
            }
         }   //loop for
         if (!isFound) {
            QuickLoadEntry e = new QuickLoadEntry();
            e.skillName = skill.skillName;
            e.count = 1;
            quickLoadList.Add(e);
         }
         return true;
      }
      return false;
   }


   void updateQuickLoad() {
      for (int i = quickLoadList.Count - 1; i >= 0; --i) {
         QuickLoadEntry e = quickLoadList[i];
         e.time += Time.deltaTime;
         // One idle second ends the sequence and puts level 0 of the skill into full cooldown. Off
         // the server, setCDTimePercent returns early, but the entry is still removed.
         if (e.time >= 1f) {
            var skill = data.getSkillData(e.skillName, 0);
            setCDTimePercent(skill);
            quickLoadList.RemoveAt(i);
         }
      }
   }


   class QuickLoadEntry {
      public string skillName;
      public int count;
      public float time;
   }
}
