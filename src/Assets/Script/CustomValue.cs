/*
 * Assigns fields of an arbitrary object by name from designer-entered strings, using reflection.
 * For each CustomValue, setup looks up the field and takes a cached parsed value if one exists.
 * Otherwise it parses valueStr or valueStrArr according to the field's type and stores the result
 * in value or, for level values, in valueL at the level index. The field is then set, so later
 * calls for the same entry and level reuse the parsed object instead of parsing again.
 * stringToColor handles Color fields from comma-separated components.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 想要透過設計師輸入的字串自由設定成任何變數的物件
/// </summary>
public class CustomValue {
	
	public string fieldName;//物件的欄位名稱(field)
	
	public string valueStr;
	/// <summary>
	/// For array fields, each element is trimmed and parsed separately; for level values, the entry
	/// at the level index is the single string used.
	/// </summary>
	public string[] valueStrArr;//陣列物件會被切割成其陣列放入
	public object value;

	//會以階級來換不同值的物件可以額外設定該變數物件是Level物件
	public bool isLevelValue;
	/// <summary>
	/// Cache of parsed level values, created on first parse with the length of valueStrArr; e.g.
	/// valueStrArr {"1","2","3"} on an int field at level 1 parses "2" and stores 2 in valueL[1].
	/// </summary>
	public object[] valueL;
	
	public static void setup(object obj,CustomValue[] cvArr,int level=0){
		
		if(obj==null || cvArr==null)return;
		
		var t=obj.GetType();
		
		foreach(var cv in cvArr){

			var fi=t.GetField(cv.fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			object oo=null;

			//判斷是否為等級變數
			if(cv.isLevelValue){
				if(cv.valueL!=null){
					if(level<cv.valueL.Length)oo=cv.valueL[level];
					else Debug.LogError("CustomValue超出索引值:"+fi.Name+", index:"+level);
				}
			}else oo=cv.value;
			
			// A null result also covers an earlier failed parse, so failed entries are parsed
			// again on every call.
			if(oo==null){
				
				Type ft=null;
				try{
					
					//尋找欄位
					if(fi==null)throw new Exception("找不到欄位:"+cv.fieldName);
					
					ft=fi.FieldType;
					
					//判斷是否為陣列
					var isAr=ft.IsArray;
					
					Type elementType=null;
					Array arrObj=null;
					if(isAr){
						// An array field with no element strings is skipped and left untouched,
						// with nothing cached.
						if(cv.valueStrArr==null)continue;
						elementType=ft.GetElementType();//陣列物件
						//創造陣列容器物件
						arrObj=Array.CreateInstance(elementType,cv.valueStrArr.Length);
						
					}
					
					var cvValueStr=cv.valueStr;
					if(cv.isLevelValue){
						if(isAr)throw new Exception("valueL的欄位不能是Array");
						if(level>=cv.valueStrArr.Length){
							throw new Exception(string.Format("level:{0}超出valueL陣列長度{1}",level,cv.valueStrArr.Length));
						}
						cvValueStr=cv.valueStrArr[level];
					}
					
					if(ft==typeof(bool)){
						oo=bool.Parse(cvValueStr);
					}else if(ft==typeof(bool[])){
						for(int i=0;i<arrObj.Length;i++)
						{
							var cvalue=cv.valueStrArr[i].Trim();
							arrObj.SetValue(bool.Parse(cvalue), i);
						}
						oo=arrObj;
					}else if(ft==typeof(float)){
						oo=float.Parse(cvValueStr);
					}else if(ft==typeof(float[])){
						for(int i=0;i<arrObj.Length;i++)
						{
							var cvalue=cv.valueStrArr[i].Trim();
							arrObj.SetValue(float.Parse(cvalue), i);
						}
						oo=arrObj;
					}else if(ft==typeof(int)){
						oo=int.Parse(cvValueStr);
					}else if(ft==typeof(int[])){
						for(int i=0;i<arrObj.Length;i++)
						{
							var cvalue=cv.valueStrArr[i].Trim();
							arrObj.SetValue(int.Parse(cvalue), i);
						}
						oo=arrObj;
					}else if(ft==typeof(string)){
						oo=cvValueStr;
					}else if(ft==typeof(string[])){
						for(int i=0;i<arrObj.Length;i++)
						{
							var cvalue=cv.valueStrArr[i].Trim();
							arrObj.SetValue(cvalue, i);
						}
						oo=arrObj;
					}else if(ft==typeof(Color)){
						oo=stringToColor(cvValueStr);
					}else if(ft==typeof(Color[])){
						for(int i=0;i<arrObj.Length;i++)
						{
							var cvalue=cv.valueStrArr[i].Trim();
							arrObj.SetValue(stringToColor(cvalue), i);
						}
						oo=arrObj;
					}else if(ft.IsEnum){
						oo=Enum.Parse(ft,cvValueStr);
					}else if(elementType!=null && elementType.IsEnum){
						for(int i=0;i<arrObj.Length;i++)
						{
							var cvalue=cv.valueStrArr[i].Trim();
							arrObj.SetValue(Enum.Parse(elementType,cvalue), i);
						}
						oo=arrObj;
					}else{
						Debug.LogError(string.Format("CustomValue轉型失敗："+
						                             "{0}.{1}的欄位類別{2}無法轉型",t,fi.Name,ft));
					}
					
					
				}catch(Exception e){
					// A parse failure only logs; execution continues to the caching and assignment
					// below with oo still null.
					var ffName=fi!=null?fi.Name:null;
					Debug.LogError(string.Format("CustomValue轉型失敗："+
					                             "{0}.{1}無法把字串{2}轉換成{3}\n{4}", t,ffName,cv.valueStr,ft,e));
				}
				
				//放進快取
				if(cv.isLevelValue){
					if(cv.valueL==null && cv.valueStrArr!=null)cv.valueL=new object[cv.valueStrArr.Length];
					if(cv.valueL!=null && level<cv.valueL.Length)cv.valueL[level]=oo;
				}
				else cv.value=oo;
			}
			
			if(fi!=null)fi.SetValue(obj, oo);
		}
		
	}
	
	
	/// <summary>
	/// Reads "r,g,b" or "r,g,b,a" with components trimmed and alpha defaulting to 1: "1, 0.5, 0"
	/// gives (1, 0.5, 0, 1). Null or empty gives white, fewer than three parts throws, and with
	/// more than four parts alpha stays 1.
	/// </summary>
	private static Color stringToColor(string str){
		if(string.IsNullOrEmpty(str))return Color.white;
		var sa=str.Split(',');
		for(int i=0;i<sa.Length;i++)sa[i]=sa[i].Trim();
		var color=new Color();
		
		if(sa.Length>=3){
			color.r=float.Parse(sa[0]);
			color.g=float.Parse(sa[1]);
			color.b=float.Parse(sa[2]);
			color.a=1;
			if(sa.Length==4){
				color.a=float.Parse(sa[3]);
			}
		}else throw new Exception("顏色參數長度錯誤:"+sa.Length);
		
		return color;
	}
	
	
	
}
