/*
 * Drop entry: kind id, value, and the chance of it dropping.
 */
using System;
using UnityEngine;
using LitJson;


//用來定義一個道具項目的資料形態----> CardEntry比較習慣用這個(非猜拳道具系統)
[Serializable]
public class ItemEntry {
    public string kindID;
    public short value = -1;
    public float probability = 1;
}
