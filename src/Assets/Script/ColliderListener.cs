/*
 * Tracks what is currently touching this 2D collider or trigger and forwards contact events as
 * callbacks. When type is null, entries in list are GameObjects. When type is set, only objects
 * carrying a component of that type count, and the component itself is stored and passed. Enter
 * adds an entry once and fires onEnter, exit removes it and fires onExit, and stay fires onStay
 * without touching list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ColliderListener : MonoBehaviour {
	
	public Action<object> onEnter;
	public Action<object> onStay;
	public Action<object> onExit;
	
	Type _type;
	public Type type{
		get{return _type;}
		set{ 
			_type=value;
			// Changing type while list holds entries would mix GameObjects and components in one
			// list, so it is logged as an error.
			if(list.Count>0)Debug.LogError("ColliderListener設定type時不是空的！");
		}
	}
	
	public List<object> list=new List<object>();
	
	public float size{ set{
			if(_collider==null)_collider=GetComponent<Collider2D>();
			// For a box collider the value is halved per side: size 4 gives radius 4 on a circle
			// but a 2 by 2 box.
			if(_collider as CircleCollider2D){
				(_collider as CircleCollider2D).radius=value;
			}else if(_collider as BoxCollider2D){
				(_collider as BoxCollider2D).size=new Vector2(value*0.5f,value*0.5f);
			}
		}}
	
	[HideInInspector]
	public Collider2D _collider;
	
	void OnCollisionEnter2D(Collision2D coll){
		if(type==null){
			GameObject t=coll.gameObject;
			if(!list.Contains(t)){
				list.Add(t);
				if(onEnter!=null)onEnter(coll.gameObject);
			}
		}else{	
			//使用類別type
			var ta=coll.gameObject.GetComponent(type);
			if(ta!=null && !list.Contains(ta)){
				list.Add(ta);
				if(onEnter!=null)onEnter(ta);
			}
		}
	}
	
	void OnCollisionStay2D(Collision2D coll){
		if(type==null){
			if(onStay!=null)onStay(coll.gameObject);
		}else{
			var ta=coll.gameObject.GetComponent(type);
			
			if(ta!=null && onStay!=null)onStay(ta);
		}
	}
	
	void OnCollisionExit2D(Collision2D coll){
		if(type==null){
			var t=coll.gameObject;
			list.Remove(t);
			// onExit fires here even for an object that was never added to list.
			if(onExit!=null)onExit(coll.gameObject);
		}else{
			var ta=coll.gameObject.GetComponent(type);			
			if(ta!=null){
				list.Remove(ta);
				if(onExit!=null)onExit(ta);
			}
		}
	}
	
	void OnTriggerEnter2D(Collider2D coll){
		if(type==null){
			var t=coll.gameObject;
			if(!list.Contains(t)){
				list.Add(t);
				//用來註冊事件用
				if(onEnter!=null)onEnter((coll.gameObject));
			}
		}else{
			var ta=coll.gameObject.GetComponent(type);
			if(ta!=null && !list.Contains(ta)){
				list.Add(ta);
				if(onEnter!=null)onEnter(ta);
			}	
		}
	}
	
	void OnTriggerStay2D(Collider2D coll){
		if(type==null){
			if(onStay!=null)onStay(coll.gameObject);
		}else{
			var ta=coll.gameObject.GetComponent(type);
			if (ta != null && onStay!=null) {
				onStay(ta);
			}
		}
	}
	
	
	void OnTriggerExit2D(Collider2D coll){
		if(type==null){
			var t=coll.gameObject;
			list.Remove(t);
			if(onExit!=null)onExit(coll.gameObject);
		}else{
			var ta=coll.gameObject.GetComponent(type);			
			if(ta!=null){
				list.Remove(ta);
				if(onExit!=null)onExit(ta);
			}
		}
	}
	
	/// <summary>
	/// Replays onEnter for every tracked entry, skipping entries that are null or whose ToString
	/// gives "null".
	/// </summary>
	public void restart(){
		if(onEnter!=null)
			foreach(var v in list)
				if(v!=null && v.ToString()!="null"){
					onEnter(v);
				}
	}
}
