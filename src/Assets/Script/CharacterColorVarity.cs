/*
 * Animates the HSV shader settings of every sprite listed on caa. Start switches each sprite to
 * the "Sprites/HSV Default" shader and applies a fixed hue and tint. Each frame, Update then moves
 * value and saturation according to mode and writes them to _Val and _Sat. The animation runs only
 * while isWork is true; while it is false, both numbers are reset to their minimums and the
 * rise/fall phases restart. setting changes the maxima and speed, and getColorVariety returns
 * those same three numbers.
 */
using UnityEngine;

public class CharacterColorVarity : MonoBehaviour {
	/// <summary>
	/// Both bounds start at 1, so the value branches in Update do nothing until setting raises
	/// maxValue; minValue is never changed here.
	/// </summary>
	float minValue=1f;
	float maxValue=1f;
	/// <summary>
	/// Units per second for both value and saturation: with feq 0.5 and maxValue 2, value takes 2
	/// seconds to climb from 1 to 2.
	/// </summary>
	float feq=0.5f;
	bool isIncrease=true;
	Material mat;
	
	
	public CharacterAnimAdapter caa;
	
	public float customColor=0f;
	
	public Color custonTexColor=new Color(1, 1, 1, 1);

	float minSaturation=1f;
	float maxSaturation=1f;
	float value=0f;
	float saturation=0f;
	
	public bool isAutoSetting;
	bool isSaturate=true;

	public float otherValue=1;
	public float otherSaturation=1;
	
	public int mode;

	// Use this for initialization
	void Start () {
		for(int i=0; i<caa.sprites.Length; i++)
		{
			caa.sprites[i].material.shader=Shader.Find("Sprites/HSV Default");
		}
		// With stopAutoIsWork set, the animation stays off until isWork is set from outside.
		isWork=!stopAutoIsWork;
		value=minValue;
		saturation=minSaturation;
		for(int i=0; i<caa.sprites.Length; i++)
		{
			caa.sprites[i].GetComponent<Renderer>().material.SetFloat("_Hue",customColor);
			caa.sprites[i].GetComponent<Renderer>().material.SetColor("_Color",custonTexColor);
			// isAutoSetting replaces the starting value and saturation with otherValue and
			// otherSaturation instead of the minimums.
			if(isAutoSetting)
			{
				value=otherValue;
				saturation=otherSaturation;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(isWork)
		{
			if(mode==0)//從大數到小數(1->0)-從小數到大數(0->1)
			{
				//明度
				if(maxValue!=minValue)
				{
					if(isIncrease)
					{
						value+=feq*Time.deltaTime;
						
						if(value>=maxValue)
						{
							value=maxValue;
							isIncrease=false;
						}
					}
					else
					{
						value-=feq*Time.deltaTime;
						if(value<=minValue)
						{
							isIncrease=true;
							value=minValue;
						}
					}
				}
				
				if(maxSaturation!=minSaturation)
				{
					//飽和
					if(isSaturate)
					{
						saturation+=feq*Time.deltaTime;
						
						if(saturation>=maxSaturation)
						{
							saturation=maxSaturation;
							isSaturate=false;
						}
					}
					else
					{
						saturation-=feq*Time.deltaTime;
						
						if(saturation<=minSaturation)
						{
							isSaturate=true;
							saturation=minSaturation;
						}
					}
				}
			}
			else if(mode==1)//啟動
			{
				// Mode 1 climbs once and then holds at the maximum, with no turnaround.
				if(maxValue!=minValue)
				{
					value+=feq*Time.deltaTime;
					
					if(value>=maxValue)
					{
						value=maxValue;
					}
				
				}
				
				if(maxSaturation!=minSaturation)
				{
					//飽和
					saturation+=feq*Time.deltaTime;
					
					if(saturation>=maxSaturation)
					{
						saturation=maxSaturation;
					}
				}
			}
			else if(mode==2)//從大數到小數(1->0)
			{
				
				
					if(maxValue!=minValue)
					{
						if(isIncrease)
						{
							value+=feq*Time.deltaTime;
						
							if(value>=maxValue)
							{
								value=maxValue;
								isIncrease=false;
							}
						}
						else
						{
							value-=feq*Time.deltaTime;
							if(value<=minValue)
							{
								isIncrease=true;
								value=minValue;
							}
						}
					}
				// Mode 2 animates value only and keeps saturation pinned at otherSaturation.
				saturation=otherSaturation;
				
			}
			
		}
		else
		{
			// Resetting the phase flags makes the next enabled frame start climbing from the
			// minimum again.
			isIncrease=true;
			isSaturate=true;
			value=minValue;
			saturation=minSaturation;
		}
		
		for(int i=0; i<caa.sprites.Length; i++)
		{
			
			caa.sprites[i].GetComponent<Renderer>().material.SetFloat("_Val",value);
			caa.sprites[i].GetComponent<Renderer>().material.SetFloat("_Sat",saturation);
		}
		
	}
	
	public void setting(float maxValue, float maxSaturation, float feq)
	{
		this.maxSaturation=maxSaturation;
		this.maxValue=maxValue;
		this.feq=feq;
		
	}
	
	[HideInInspector]
	public bool isWork=false;
	public bool stopAutoIsWork=false;
	
	public Vector3 getColorVariety()
	{
		return new Vector3(maxValue,maxSaturation,feq);
	}
}
