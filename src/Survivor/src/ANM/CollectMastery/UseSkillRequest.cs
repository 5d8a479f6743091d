/*
 * Describes one skill use in compact fields. dir is packed into a ushort angle through MyUtility,
 * and the target and skill are kept as a GameObject and a table index.
 */
using UnityEngine;
using System;


/** 使用技能的請求 */
public class UseSkillRequest {

   //0.1
   public Vector2 pos; /** 座標 */


   public ushort _dir; 
   /*小數第二位*/
   public Vector2 dir {
      get { return MyUtility.angleToV2S(_dir); }
      set { _dir = MyUtility.v2ToAngleS(value); }
   }
   //0.1
   public GameObject _target;
   /*瞄準的目標*/
   public AssetsPoint target {
      get {
         if (_target == null) { return null; }
         else { return _target.GetComponent<AssetsPoint>(); }
      }
      set {
         if (value == null) { _target = null; }
         else { _target = value.gameObject; }
      }
   }

   //2
   public bool isUseWeapon; /** true：是無害的使用型道具，false：武器類型 */
   public UInt16 _skillIndex;
   /// <summary>
   /// The setter keeps only the index, and the getter looks the skill up again through
   /// Database.instance on each read.
   /// </summary>
   public SkillData skill {
      get { return Database.instance.getSkillData(_skillIndex); }
      set { _skillIndex = value.index; }
   }
   //1
   public byte skillPos; /** skillFunc的位數(哪一號技能) */


}
