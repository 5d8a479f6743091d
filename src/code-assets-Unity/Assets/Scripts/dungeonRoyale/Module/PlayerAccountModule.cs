/*
 * Holds the local player's persistent profile: name, preferred hero, account experience and level,
 * experience and skin per hero, and medal counts, all loaded from the save module in start. Level
 * comes from subtracting the per-level caps in data.playerLevelExpMax. computePlayerExp is called
 * at game end: it records from/to values for display and writes the new totals back.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Security.Cryptography;
public class PlayerAccountModule:ModuleBase {
	public int playerLevel=0;
	public int playerExp=0;
	public int playerCurrExp=0;
	public string userName;
	public int heroIndex=-1;
	public int[] heroExpList;
	public int[] heroSkinArr;
	public int[] medalCount;
	public int playerExpFrom ;
	public int playerExpTo ;
	public int currHeroIndex;
	public int heroExpFrom ;
	public int heroExpTo ;
	protected override void start() {
		base.start();
		if(steam.isWork) {
			userName=steam.userInfo.getMyUsername();
		}else {
			// Outside Steam the name comes from the save; otherwise it comes from the Steam user.
			userName=save.read<string>("userName");
		}
		heroIndex=save.read("preferHeroIndex",0);
		
		playerExp=myApp.saveModule.read("playerExp",0);
		playerCurrExp=playerExp;
		playerLevel=getPlayerLevel(ref playerCurrExp);
		// At the last level the in-level experience is pinned to the second-to-last cap, whatever
		// is left over.
		if(playerLevel==data.playerLevelExpMax.Length-1) {
			playerCurrExp=data.playerLevelExpMax[data.playerLevelExpMax.Length-2];
		}
		HeroData[] heroDataArr=data.heroDataContainer.dataArr;
		heroExpList=new int[heroDataArr.Length];
		heroSkinArr=new int[heroDataArr.Length];
		for (int i = 0; i < heroDataArr.Length; i++) {
			heroExpList[i]=myApp.saveModule.read("heroExp_"+i,0);
			heroSkinArr[i]=myApp.saveModule.read("heroSkin_"+i,0);
		}


		string[] medalNames=Enum.GetNames(typeof(DungeonMedal));
		medalCount=new int[medalNames.Length];
		for (int i = 0; i < medalNames.Length; i++) {
			// Keys match those written by MedalModule, enum name plus "_count".
			medalCount[i]=myApp.saveModule.read(medalNames[i]+"_count",0);
		}
	}
	public void setSkinIndex(int heroIndex,int skinIndex){
		heroSkinArr[heroIndex]=skinIndex;
		myApp.saveModule.write("heroSkin_"+heroIndex,skinIndex);
	}
	public void setPreferHeroIndex(int index){
		heroIndex=index;
		myApp.saveModule.write("preferHeroIndex",index);
	}

	/// <summary>
	/// Subtracts each level's cap until the remainder goes negative, then restores it, so exp ends
	/// as experience within the returned level. Example: caps [100,200,300], exp 250 → 150, level
	/// 1; exp 700 → level 2.
	/// </summary>
	public int getPlayerLevel(ref int exp){
		for (int i = 0; i < data.playerLevelExpMax.Length; i++) {
			exp-=data.playerLevelExpMax[i];
			if(exp<0) {
				exp+=data.playerLevelExpMax[i];
				return i;
			}
		}
		return data.playerLevelExpMax.Length-1;
	}
	/// <summary>
	/// Sums the caps of all levels below level, stopping at the array end. Example: caps
	/// [100,200,300], level 2 → 300.
	/// </summary>
	public int getNeedPlayerExp(int level){
		int count=0;
		for (int i = 0; i < level; i++) {
			if(i>=data.playerLevelExpMax.Length) {break;}
			count+=data.playerLevelExpMax[i];
		}
		return count;
	}
	/// <summary>
	/// Clears account and hero experience in memory and in the save; skins and medal counts stay.
	/// </summary>
	public void resetPlayerExp(){
		setPlayerLevel(0,0);
		HeroData[] heroDataArr=data.heroDataContainer.dataArr;
		heroExpList=new int[heroDataArr.Length];
		for (int i = 0; i < heroDataArr.Length; i++) {
			myApp.saveModule.write("heroExp_"+i,(int)0);
		}
	}
	/// <summary>
	/// Total experience becomes the threshold for level plus exp; the store UI is then refreshed so
	/// it shows the new level.
	/// </summary>
	public void setPlayerLevel(int level,int exp){
		playerExp=getNeedPlayerExp(level);
		playerExp+=exp;
		playerCurrExp=playerExp;
		playerLevel=getPlayerLevel(ref playerCurrExp);
		if(playerLevel==data.playerLevelExpMax.Length-1) {
			playerCurrExp=data.playerLevelExpMax[data.playerLevelExpMax.Length-2];
		}
		myApp.saveModule.write("playerExp",playerExp);
		StoreUI storeUI=ui.getUI<StoreUI>();
		storeUI.refresh();
	}
	public void setHeroExp(int heroIndex,int exp){
		int oldExp=heroExpList[heroIndex];
		heroExpFrom=oldExp;
		int nExp=exp;
		// Clamped to data.heroExpMax; the save is only written when the value changes.
		if(nExp>data.heroExpMax) {nExp=data.heroExpMax;}
		heroExpTo=nExp;
		if(nExp!=heroExpList[heroIndex]) {
			heroExpList[heroIndex]=nExp;
			myApp.saveModule.write("heroExp_"+heroIndex,nExp);
		}
	}


	public void computePlayerExp(bool isChampion){
		playerExpFrom=playerExp;

		// Indexed by humanCount, so the code expects one to six human players.
		float[] scaleArr=new float[]{1f,1f,1.1f,1.2f,1.3f,1.4f};
		float[] scaleArr2=new float[]{1.05f,1.05f,1.1f,1.15f,1.15f,1.15f};
		int humanCount=myGame.humanPlayerCount-1;
		int playerCount=myGame.activePlayerCount;
		int addExp=0;
		float addExpScale=17.64f;
		// Short games scale the per-round gain down: with two players or fewer it is halved, and
		// with three it is multiplied by 0.66.
		if(playerCount<=2) {
			addExpScale*=0.5f;
		}else if(playerCount<=3) {
			addExpScale*=0.66f;
		}
		// Example: four players, three humans (index 2), three rounds → (30+2×17.64)×1.1 ≈ 71.8 →
		// 72; a champion gets 72×1.1 → 79.
		addExp=Mathf.RoundToInt((30+(myGame.ruleModule.roundCount-1)*addExpScale)*scaleArr[humanCount]);
		if(isChampion) {addExp=Mathf.RoundToInt(addExp*scaleArr2[humanCount]);}
		if(playerCount==1) {addExp=(int)(addExp*0.25f);}

		// Levels 0–1 and level 2 get a fixed 60 or 120, replacing everything computed above.
		if(playerLevel<=1) {
			addExp=60;
		}
		if(playerLevel==2) {
			addExp=120;
		}

		Debug.Log("addExp:"+addExp+"  allCount:"+playerCount);
		playerExp+=addExp;
		playerExpTo=playerExp;
		playerCurrExp=playerExp;
		playerLevel=getPlayerLevel(ref playerCurrExp);
		if(playerLevel==data.playerLevelExpMax.Length-1) {
			playerCurrExp=data.playerLevelExpMax[data.playerLevelExpMax.Length-2];
		}
		myApp.saveModule.write("playerExp",playerExp);


		currHeroIndex=myGame.player.heroData.index;
		int heroExp=heroExpList[currHeroIndex];
		heroExpFrom=heroExp;
		// The hero in use gains the same amount, capped at data.heroExpMax.
		heroExp+=addExp;
		if(heroExp>data.heroExpMax) {heroExp=data.heroExpMax;}
		heroExpTo=heroExp;
		if(heroExp!=heroExpList[currHeroIndex]) {
			heroExpList[currHeroIndex]=heroExp;
			myApp.saveModule.write("heroExp_"+currHeroIndex,heroExp);
		}
	}


}
