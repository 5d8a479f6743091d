/*
 * Base ScriptableObject for data assets that resolve entities through database and read settings
 * from a string argument list. setArgs loads the arguments, arg reads them in order, and the to*
 * helpers convert each one. Other helpers look up entity prefabs, cut icon sprites from the atlas
 * and split sound strings.
 */
using UnityEngine;
using System;

/// <summary>
/// 所有的資料主物件
/// </summary>
public class DataContainer : ScriptableObject{
	
	//直接連資料庫，存取地方很多，遊戲運作中資料庫是不會換的，所以只有此一連結
	public Database database;//連結資料庫物件
	
	public virtual void setup(){}

	//取得角色的ent
	protected GameObject getEnt(string entName){
		if(!string.IsNullOrEmpty(entName)){
			var ed=database.getEntityData(entName);
			if(ed==null)throw new Exception("找不到ent："+entName);
			return ed.prefab;
		}
		return null;
	}

	protected T getEnt<T>(string entName)
		where T:Component{
		if(!string.IsNullOrEmpty(entName)){
			var go=getEnt(entName);
			var script=go.GetComponent<T>();
			if(script==null)throw new Exception(entName+"上找不到"+typeof(T));
			return script;
		}
		return null;
	}

	/// <summary>
	/// argsArr keeps the same array, so the quote stripping rewrites the caller's array in place; a
	/// quote at either end is removed even without a matching one.
	/// </summary>
	protected void setArgs(string[] args){
		argsArr=args;
		
		//把前後雙引號清掉
		for(int i=0;i<argsArr.Length;i++){
			var a=argsArr[i].StartsWith("\"");
			var b=argsArr[i].EndsWith("\"");
			if(a && b){
				argsArr[i]=argsArr[i].Substring(1,argsArr[i].Length-2);
			}else if(a){
				argsArr[i]=argsArr[i].Substring(1);
			}else if(b){
				argsArr[i]=argsArr[i].Substring(0,argsArr[i].Length-1);
			}
		}
		
		argsIndex=0;
	}

	protected string[] argsArr;

	protected int argsIndex=0;
	protected string arg{
		get{
			string str;
			// Reading past the end returns null and still advances, and the to* helpers turn null
			// into 0, false or the given default, so missing trailing arguments read as defaults.
			if(argsIndex<argsArr.Length){
				str=argsArr[argsIndex];
			}else str=null;
			argsIndex++;
			return str;
		}
	}
	protected void skip(){
		argsIndex++;
	}

	/// <summary>
	/// Enum names match case-insensitively, and any parse error is rethrown with the offending
	/// string in the message.
	/// </summary>
	protected T toEnum<T>(string str,T t=default(T)){
		if( string.IsNullOrEmpty(str))return t;

		try{
			return (T)Enum.Parse(typeof(T),str,true);
		}catch{
			throw new Exception(string.Format("參數{0}無法轉成{1}",str,typeof(T)));
		}
	}

	protected bool toBool(string str){
		if( string.IsNullOrEmpty(str))return false;
		try{
			return bool.Parse(str);
		}catch{
			throw new Exception(string.Format("參數{0}無法轉成boolean",str));
		}
	}

	protected float toFloat(string str){
		if(string.IsNullOrEmpty(str))return 0;
		try{
			return float.Parse(str);
		}catch{
			throw new Exception(string.Format("參數{0}無法轉成float",str));
		}
	}

	protected int toInt(string str){
		if(string.IsNullOrEmpty(str))return 0;
		try{
			return int.Parse(str);
		}catch{
			throw new Exception(string.Format("參數{0}無法轉成int",str));
		}
	}
	
	//判斷如果有雙引號就清掉
	protected void trimDoubleQuotes(ref string str){

		str=str.Trim();
		if(str.StartsWith("\"") && str.EndsWith("\"")){
			str=str.Substring(1,str.Length-2);
		}
	}

	protected void setupImage(EntityData d){
		if(database.iconAtlas!=null){
			string name=d.iconName;
			var sprite=database.iconAtlas.GetSprite(name);
			if(sprite!=null){
				var texture=((Texture2D)(database.iconAtlas.texture));
				var rect=sprite.outer;
				// Flips the atlas rect to bottom-up rows: in a 512-high texture, a 32-high sprite
				// at y 0 moves to y 480.
				rect.y=texture.height-rect.y-rect.height;
				//unity的sprite是右上基點的所一定要轉換不然等到顯示在畫布上會上下顛倒
				var spr=Sprite.Create(texture, rect, new Vector2(0.5f,0), 24);
				spr.name=name;
				d.iconSprite=spr;
				
				//讀取圖片到2d材質
				var tt=new Texture2D((int)rect.width,(int)rect.height);
				var pixels=texture.GetPixels((int)rect.x,(int)rect.y,(int)rect.width,(int)rect.height);
				tt.SetPixels(pixels);
				tt.Apply(false,true);
				d._debugTexture=tt;
			}
		}
	}

	//音效和音量
	protected void getSoundAndVolume(string str,ref string sound,ref float volume){
		// "a,0.5" sets sound to a and volume to 0.5; a single part sets only sound, and null or
		// empty leaves both unchanged.
		if(!string.IsNullOrEmpty(str)){
			var sa=str.Split(',');
			if(sa.Length==1){
				sound=sa[0];
			}else if(sa.Length>=2){
				sound=sa[0];
				volume=toFloat(sa[1]);
			}
		}
	}

}
