/*
 * Runs the end-of-game medal flow. After each round, syncRoundInfo saves every player's round
 * result into their record and pushes it to clients. At the end, computeFinalResults sums the
 * rounds into final totals and syncs them. It then picks four medal/owner pairs with
 * coumputeMedalOwner and broadcasts them. Rpc_receiveMedalOwner runs on every client: it updates
 * the saved medal counts, grants experience through PlayerAccountModule and fills the result
 * screens. The escaper fields must be set before the final computation, because both the medal
 * choice and the champion check read them.
 */
using UnityEngine;
using UnityEngine.Networking ;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
public class MedalModule:NetModuleBase {
	public const int MEDAL_COUNT=4;
	/// <summary>
	/// Shuffled pool for the final selection; here only medals that fillMedal or the escaper step
	/// actually give to someone survive the filter.
	/// </summary>
	public static readonly DungeonMedal[] commonMedal=new DungeonMedal[]{DungeonMedal.veteran,DungeonMedal.kingOfBattle,DungeonMedal.soysauce,DungeonMedal.killStealer,DungeonMedal.volunteer,DungeonMedal.berserker,DungeonMedal.dieInAccident,DungeonMedal.lastLeg};
	public static readonly DungeonMedal[] specialMedal=new DungeonMedal[]{DungeonMedal.dragonKiller,DungeonMedal.richMan,DungeonMedal.glutton,DungeonMedal.complex,DungeonMedal.allDead} ;

	/// <summary>
	/// Player index of the escaper; it is only read when hasEscaper is true, and it must then be a
	/// valid index into myGame.playerInfos.
	/// </summary>
	public int escaper=-1;
	public bool hasEscaper;
	/// <summary>
	/// Medals the local player received in the last final result; it is cleared and refilled on
	/// each Rpc_receiveMedalOwner call.
	/// </summary>
	public List<DungeonMedal> addMedals=new List<DungeonMedal>() ;
	/// <summary>
	/// Scratch list reused by fillMedal, so its contents are only meaningful during one call.
	/// </summary>
	List<int> sameIndex=new List<int>();
	/// <summary>
	/// Per-player medal lists, indexed like myGame.playerInfos and rebuilt by each
	/// coumputeMedalOwner call; slots for players without a final result stay null.
	/// </summary>
	List<DungeonMedal>[] playerMedalList;
	/// <summary>
	/// Parallel to playerMedalList, but holds one entry per award, so it can hold duplicates and
	/// carries the type byte.
	/// </summary>
	List<MedalType>[] playerMedalTypeList;
	
	PlayerAccountModule playerAccount;
	protected override void start() {
		base.start();
		
		playerAccount=myApp.playerAccount;
	}

	/// <summary>
	/// Moves each player's running playerResults into slot roundIndex of their record, then gives
	/// the player a fresh RoundResult so the next round counts from zero.
	/// </summary>
	public void syncRoundInfo(int roundIndex){
		PlayerInfo[] playerInfoArr=myGame.playerInfos;
		RoundResult[] resultArr=new RoundResult[playerInfoArr.Length];
		for (int i = 0; i < playerInfoArr.Length; i++) {
			PlayerInfo info=playerInfoArr[i];
			Player player=playerInfoArr[i].ent;
			resultArr[i]=player.playerResults;
			info.record.roundResults[roundIndex]=player.playerResults;
			player.playerResults=new RoundResult();
		}

		// The index is narrowed to byte for the RPC, so round indices must stay within 0–255 to
		// reach clients unchanged.
		CallRpc_syncRoundInfo(resultArr,(byte)roundIndex);
	}

	public void CallRpc_syncRoundInfo(RoundResult[] resultArr,byte roundIndex) { Rpc_syncRoundInfo(resultArr, roundIndex); }
	[ClientRpc ]
	void Rpc_syncRoundInfo(RoundResult[] resultArr,byte roundIndex){
		// The host already wrote these slots in syncRoundInfo, so only pure clients copy them;
		// this relies on the array order being the same on every peer.
		if(!isServer ){
			PlayerInfo[] playerInfoArr=myGame.playerInfos;
			for (int i = 0; i < playerInfoArr.Length; i++) {
				PlayerInfo info=playerInfoArr[i];
				info.record.roundResults[roundIndex]=resultArr[i];
			}
		}
	}


	/// <summary>
	/// For each player, adds up all recorded rounds, skipping rounds that were never filled.
	/// Example: damage 40 and 25 in rounds 0 and 1, round 2 null → damageValue 65.
	/// </summary>
	public void computeFinalResults(){
		PlayerInfo[] playerInfoArr=myGame.playerInfos;
		RoundResult[] resultArr=new RoundResult[playerInfoArr.Length];
		for (int i = 0; i < playerInfoArr.Length; i++) {
			PlayerInfo info=playerInfoArr[i];
			RoundResult result=new RoundResult();
			for (int j = 0; j < info.record.roundResults.Length; j++) {
				RoundResult roundResult=info.record.roundResults[j];
				if(roundResult==null) {continue;}
				result.damageValue+=roundResult.damageValue;
				result.damageToBoss+=roundResult.damageToBoss;
				result.deathCount+=roundResult.deathCount;
				result.hurtValue+=roundResult.hurtValue;
				result.killCount+=roundResult.killCount;
				result.killBossCount+=roundResult.killBossCount;
				result.earnedMoney+=roundResult.earnedMoney;
				result.ateFood+=roundResult.ateFood;
				result.killJelly+=roundResult.killJelly;
				result.openBox+=roundResult.openBox;
				// Rank money goes into earnedMoney, so richMan is judged on collected money plus
				// rank money.
				result.earnedMoney+=roundResult.rankMoney;
			}
			info.record.finalResults=result;
			resultArr[i]=result;
		}
		// Final results must be stored in each record before coumputeMedalOwner runs, because that
		// method reads record.finalResults rather than a local array.
		CallRpc_syncFinalResult(resultArr);

		FinalMetalOwenr[] finalMetalOwners=coumputeMedalOwner();
		CallRpc_receiveMedalOwner(finalMetalOwners);

		myApp.endGameRecord.sendAnalysis();
	}
	public void CallRpc_syncFinalResult(RoundResult[] resultArr) { Rpc_syncFinalResult(resultArr); }
	[ClientRpc ]
	void Rpc_syncFinalResult(RoundResult[] resultArr){
		if(!isServer ){
			PlayerInfo[] playerInfoArr=myGame.playerInfos;
			for (int i = 0; i < playerInfoArr.Length; i++) {
				PlayerInfo info=playerInfoArr[i];
				info.record.finalResults=resultArr[i];
			}
		}
	}

	public void CallRpc_receiveMedalOwner(FinalMetalOwenr[] finalMetalOwners) { Rpc_receiveMedalOwner(finalMetalOwners); }
	[ClientRpc ]
	void Rpc_receiveMedalOwner(FinalMetalOwenr[] finalMetalOwners){
		// This RPC has no isServer check, so the host also runs it, and local counters and
		// experience update on every peer.
		RoundResultUI ui2=ui.getUI<RoundResultUI>();
		ui2.showFinalResults=true;
		ui2.showButton();
		ui2.refreshRank(-1,false);

		addMedals.Clear();

		for (int i = 0; i < finalMetalOwners.Length; i++) {
			// A player can match several entries and so receive several medals in one game.
			if(finalMetalOwners[i].playerIndex==myGame.player.playerIndex) {
				DungeonMedal medal=finalMetalOwners[i].medal;
				int medalIndex=(int)medal;
				playerAccount.medalCount[medalIndex]++;
				string key=Enum.GetName(typeof(DungeonMedal),medal);
				// The key is the enum name plus "_count", the same key PlayerAccountModule.start
				// reads, so the count survives restarts.
				myApp.saveModule.write(key+"_count",playerAccount.medalCount[medalIndex]);
				addMedals.Add(medal);
			}
		}
		bool isChampion=false;
		// Only the escaper, when one exists, counts as champion for the experience bonus.
		if(hasEscaper&&escaper>=0&&myGame.playerInfos[escaper].isSelf) {isChampion=true;}
		playerAccount.computePlayerExp(isChampion);
		myApp.lobbyModule.isInFinalPage=true;

		myApp.endGameRecord.setup();

		FinalResultUI finalResultUI=ui.getUI<FinalResultUI>();
		finalResultUI.set(finalMetalOwners);
	}



	/// <summary>
	/// Chooses four medals and one owner for each. Every player who ties for a best stat holds the
	/// matching medal. Every 4-medal set from the pool is then tried with every way of picking
	/// owners among the holders, and the highest-scoring assignment is returned.
	/// </summary>
	FinalMetalOwenr[] coumputeMedalOwner(){
		RoundResult[] resultArr=new RoundResult[myGame.playerInfos.Length];
		for (int i = 0; i < myGame.playerInfos.Length; i++) {
			resultArr[i]=myGame.playerInfos[i].record.finalResults;
		}
		int len=resultArr.Length;
		// Maxima start at 0 (kills at 1) and minima at the type's largest value, so the first
		// non-null result always replaces a minimum.
		float maxDamage=0;
		int maxDeath=0;
		float maxHurt=0;
		int maxKill=1;
		int maxKillBoss=0;
		int maxEarnedMoney=0;
		float maxAteFood=0;
		float minDamage=float.PositiveInfinity;
		int minDeath=int.MaxValue;
		float minHurt=float.PositiveInfinity;
		int minKill=int.MaxValue;

		for (int i = 0; i < len; i++) {
			RoundResult result=resultArr[i];
			if(result==null) {continue;}
			if(result.damageValue>maxDamage) {maxDamage=result.damageValue;}
			if(result.deathCount>maxDeath) {maxDeath=result.deathCount;}
			if(result.hurtValue>maxHurt) {maxHurt=result.hurtValue;}
			if(result.killCount>maxKill) {maxKill=result.killCount;}
			if(result.killBossCount>maxKillBoss) {maxKillBoss=result.killBossCount;}
			if(result.earnedMoney>maxEarnedMoney) {maxEarnedMoney=result.earnedMoney;}
			if(result.ateFood>maxAteFood) {maxAteFood=result.ateFood;}
			if(result.damageValue<minDamage) {minDamage=result.damageValue;}
			if(result.deathCount<minDeath) {minDeath=result.deathCount;}
			if(result.hurtValue<minHurt) {minHurt=result.hurtValue;}
			if(result.killCount<minKill) {minKill=result.killCount;}
		}
		// Each list holds every player who ties the extreme. Example: damage [50, 80, 80] →
		// maxDamageIndexList [1, 2], so both get complex; if all damage is 0, everyone ties.
		List<int> maxDamageIndexList=new List<int>();
		List<int> maxDeathIndexList=new List<int>();
		List<int> maxHurtIndexList=new List<int>();
		List<int> maxKillIndexList=new List<int>();
		List<int> maxKillBossIndexList=new List<int>();
		List<int> maxEarnedMoneyIndexList=new List<int>();
		List<int> maxAteFoodIndexList=new List<int>();
		List<int> minDamageIndexList=new List<int>();
		List<int> minDeathIndexList=new List<int>();
		List<int> minHurtIndexList=new List<int>();
		List<int> minKillIndexList=new List<int>();
		for (int i = 0; i < len; i++) {
			RoundResult result=resultArr[i];
			if(result==null) {continue;}
			if(result.damageValue==maxDamage) {maxDamageIndexList.Add(i) ;}
			if(result.deathCount==maxDeath) {maxDeathIndexList.Add(i) ;}
			if(result.hurtValue==maxHurt) {maxHurtIndexList.Add(i) ;}
			if(result.killCount==maxKill) {maxKillIndexList.Add(i) ;}
			if(result.killBossCount==maxKillBoss) {maxKillBossIndexList.Add(i) ;}
			if(result.earnedMoney==maxEarnedMoney) {maxEarnedMoneyIndexList.Add(i) ;}
			if(result.ateFood==maxAteFood) {maxAteFoodIndexList.Add(i) ;}
			if(result.damageValue==minDamage) {minDamageIndexList.Add(i) ;}
			if(result.deathCount==minDeath) {minDeathIndexList.Add(i) ;}
			if(result.hurtValue==minHurt) {minHurtIndexList.Add(i) ;}
			if(result.killCount==minKill) {minKillIndexList.Add(i) ;}
		}
		playerMedalList=new List<DungeonMedal>[len];
		playerMedalTypeList=new List<MedalType>[len];
		for (int i = 0; i < len; i++) {
			RoundResult result=resultArr[i];
			if(result==null) {continue;}
			playerMedalList[i]=new List<DungeonMedal>();
			playerMedalTypeList[i]=new List<MedalType>();
		}

		// Without a boss kill nobody earns dragonKiller, since otherwise every player would tie at
		// zero.
		if(maxKillBoss>0) {
			fillMedal(DungeonMedal.dragonKiller,0,maxKillBossIndexList,null);
		}
		fillMedal(DungeonMedal.richMan,0,maxEarnedMoneyIndexList,null);
		fillMedal(DungeonMedal.glutton,0,maxAteFoodIndexList,null);
		fillMedal(DungeonMedal.complex,0,maxDamageIndexList,null);
		// allDead is only given when nobody escaped.
		if(!hasEscaper) {
			fillMedal(DungeonMedal.allDead,0,maxDeathIndexList,null);
		}

		List<DungeonMedal> needMedalList0=new List<DungeonMedal>();
		List<DungeonMedal> commonMedalList=new List<DungeonMedal>(commonMedal);
		List<DungeonMedal> specialMedalList=new List<DungeonMedal>(specialMedal);
		MyUtility.shuffle(commonMedalList);
		MyUtility.shuffle(specialMedalList);
		needMedalList0.AddRange(commonMedalList);
		needMedalList0.AddRange(specialMedalList);
		List<DungeonMedal> haveMedalList=new List<DungeonMedal>();
		for (int i = 0; i < len; i++) {
			RoundResult result=resultArr[i];
			if(result==null) {continue;}

			List<DungeonMedal> medalList=playerMedalList[i];
			for (int j = 0; j < medalList.Count; j++) {
				DungeonMedal medal=medalList[j];
				if(!haveMedalList.Contains(medal)) {haveMedalList.Add(medal);}
			}
		}
		// Walks backwards so RemoveAt does not skip entries; only medals that at least one player
		// holds remain, still in shuffled order.
		for (int i = needMedalList0.Count-1; i >=0; i--) {
			DungeonMedal medal=needMedalList0[i];
			if(!haveMedalList.Contains(medal)) {
				needMedalList0.RemoveAt(i) ;
			}
		}
		if(hasEscaper) {
			// Inserted at position 0, so the escaper medal can lead every 4-medal set built below.
			needMedalList0.Insert(0,DungeonMedal.escaper);
			playerMedalList[escaper].Add(DungeonMedal.escaper);
			MedalType type=new MedalType();
			type.medal=DungeonMedal.escaper;
			playerMedalTypeList[escaper].Add(type);
		}

		FinalMetalOwenr[] finalMetalOwnerList=null;
		// Fewer than four distinct medals cannot fill the four slots, so real medals fill the
		// first slots and soysauce for player 0 pads the rest; the owner loop keeps the last
		// matching player index.
		if(needMedalList0.Count<MEDAL_COUNT) {
			Debug.LogError("獎章不夠：needMedalList.Count < "+MEDAL_COUNT);
			finalMetalOwnerList=new FinalMetalOwenr[MEDAL_COUNT];

			for (int cnt = 0; cnt < MEDAL_COUNT; cnt++) {
				if(cnt<needMedalList0.Count) {
					DungeonMedal needMedal=needMedalList0[cnt];
					FinalMetalOwenr owner=new FinalMetalOwenr();
					byte playerIndex=0;
					for (int i = 0; i < playerMedalTypeList.Length; i++) {
						for (int j = 0; j < playerMedalTypeList[i].Count; j++) {
							if(playerMedalTypeList[i][j].medal==needMedal) {
								playerIndex=(byte)i;
							}
						}
					}
					owner.playerIndex=playerIndex;
					owner.medal=needMedal;
					owner.type=0;
					finalMetalOwnerList[cnt]=owner;
				}else {
					FinalMetalOwenr owner=new FinalMetalOwenr();
					owner.playerIndex=0;
					owner.medal=DungeonMedal.soysauce;
					owner.type=0;
					finalMetalOwnerList[cnt]=owner;
				}
			}
			return finalMetalOwnerList;
		}
		// The cast (DungeonMedal)i relies on the enum values running from 0 to the name count
		// minus 1, so the array can be indexed by (int)medal.
		int medalTypeCount=Enum.GetNames(typeof(DungeonMedal)).Length;
		List<int>[] playerMedalIndexListArr=new List<int>[medalTypeCount];
		for (int i = 0; i < medalTypeCount; i++) {
			DungeonMedal mdl=(DungeonMedal)i;
			List<int> cntList=new List<int>();
			for (int j = 0; j < len; j++) {
				if(playerMedalList[j].Contains(mdl)) {cntList.Add(j);}
			}
			playerMedalIndexListArr[i]=cntList;
		}
		List<DungeonMedal[]> medals=new List<DungeonMedal[]>();
		for (int i = 0; i < needMedalList0.Count; i++) {
			// With an escaper, only sets whose first medal is escaper are built, so the escaper
			// medal is always shown first.
			if(hasEscaper&&needMedalList0[i]!=DungeonMedal.escaper)
				continue;
			// Ordered index triples j<k<l after i build each 4-medal subset once: a pool of 5
			// without an escaper gives 5 sets.
			for (int j = i+1; j < needMedalList0.Count; j++) {
				for (int k = j+1; k < needMedalList0.Count; k++) {
					for (int l = k+1; l < needMedalList0.Count; l++) {
						DungeonMedal[] tMedals=new DungeonMedal[MEDAL_COUNT];
						tMedals[0]=needMedalList0[i];
						tMedals[1]=needMedalList0[j];
						tMedals[2]=needMedalList0[k];
						tMedals[3]=needMedalList0[l];
						medals.Add(tMedals);
					}
				}
			}
		}
		MyUtility.shuffle(medals);
		List<Combination> nchList=new List<Combination>();
		for (int i = 0; i < medals.Count; i++) {
			DungeonMedal[] medals0=medals[i];
			List<int>[] lists=new List<int>[medals0.Length];
			// maxCnt is the largest number of holders among the set's medals; it is the same for
			// every owner choice of that set.
			int maxCnt=0;
			for (int j = 0; j < medals0.Length; j++) {
				DungeonMedal medal=medals0[j];
				int index=(int)medal;
				lists[j]=playerMedalIndexListArr[index];
				if(lists[j].Count>maxCnt) {maxCnt=lists[j].Count;}
			}
			for (int j = 0; j < lists[0].Count; j++) {
				for (int k = 0; k < lists[1].Count; k++) {
					for (int l = 0; l < lists[2].Count; l++) {
						for (int m = 0; m < lists[3].Count; m++) {
							Combination combination=new Combination();
							combination.medals=medals0;
							combination.playerIndexArr=new int[4];
							combination.playerIndexArr[0]=lists[0][j];
							combination.playerIndexArr[1]=lists[1][k];
							combination.playerIndexArr[2]=lists[2][l];
							combination.playerIndexArr[3]=lists[3][m];

							List<int> cnt=new List<int>();
							for (int n = 0; n < combination.playerIndexArr.Length; n++) {
								if(!cnt.Contains(combination.playerIndexArr[n])) {cnt.Add(combination.playerIndexArr[n]);}
							}
							int continuousCount=0;
							// continuousCount is how many other slots share the most repeated
							// owner. Example: owners [2,2,0,1] → 1; [3,3,3,1] → 2.
							for (int n = 0; n < combination.playerIndexArr.Length; n++) {
								int tCnt=0;
								for (int m2 = 0; m2 < combination.playerIndexArr.Length; m2++) {
									if(n==m2) {continue;}
									if(combination.playerIndexArr[n]==combination.playerIndexArr[m2]) {tCnt++;} 
								}
								if(tCnt>continuousCount) {continuousCount=tCnt;}
							}
							combination.continuousCount=continuousCount;
							combination.finalistCount=cnt.Count;
							combination.sameMedalOwnerCount=maxCnt;

							combination.totalScore=0;
							for (int n = 0; n < medals0.Length; n++) {
								// getMedalScore returns 0 for every medal, so totalScore adds
								// nothing to compareValue.
								combination.totalScore+=getMedalScore(medals0[n]);

							}
							// More distinct owners weigh most. Example: owners [2,0,1,3], maxCnt 2
							// → 400−0−2 = 398; owners [2,2,0,1], maxCnt 2 → 300−10−2 = 288. The
							// random part, below 0.1, only breaks exact ties.
							combination.compareValue=((float)combination.finalistCount)*100
								-combination.continuousCount*10
								-((float)combination.sameMedalOwnerCount)*1
								+combination.totalScore*1+MyUtility.random(0f,1f)*0.1f;

							nchList.Add(combination);
						}
					}
				}
			}
		}
		// Combination.CompareTo reverses the comparison, so the sort is descending and index 0 has
		// the highest compareValue.
		nchList.Sort();
		finalMetalOwnerList=new FinalMetalOwenr[MEDAL_COUNT];
		Combination combination2=nchList[0];
		for (int i = 0; i < MEDAL_COUNT; i++) {
			FinalMetalOwenr owner=new FinalMetalOwenr();
			owner.playerIndex=(byte)combination2.playerIndexArr[i];
			owner.medal=combination2.medals[i];
		
			// Shuffling before the search picks a random type byte when the owner has several
			// entries for the same medal; type stays 0 if none match.
			List<MedalType> tList=playerMedalTypeList[owner.playerIndex];
			MyUtility.shuffle(tList);
			for (int j = 0; j < tList.Count; j++) {
				if(tList[j].medal==owner.medal) {
					owner.type=tList[j].type;
					break;
				}
			}
			finalMetalOwnerList[i]=owner;
		}
		return finalMetalOwnerList;
	}



	/// <summary>
	/// One award record: which medal and the type byte given with it.
	/// </summary>
	private class MedalType {
		public DungeonMedal medal;
		public byte type;
	}



	/// <summary>
	/// Awards medal to every index in list0, or only to indices in both lists when list1 is given.
	/// The medal list keeps one copy per medal, while a MedalType entry is added on every call;
	/// indices must point at initialized slots.
	/// </summary>
	void fillMedal(DungeonMedal medal,byte type,List<int> list0,List<int> list1){
		sameIndex.Clear();
		if(list1==null) {
			sameIndex.AddRange(list0);
		}else {
			for (int i = 0; i < list0.Count; i++) {
				for (int j = 0; j < list1.Count; j++) {
					if(list0[i]==list1[j]) {
						sameIndex.Add(list0[i]);
					}
				}
			}
		}
		for (int i = 0; i < sameIndex.Count; i++) {
			int index=sameIndex[i];
			if(!playerMedalList[index].Contains(medal)) {playerMedalList[index].Add(medal);}
			MedalType type2=new MedalType();
			type2.medal=medal;
			type2.type=type;
			playerMedalTypeList[index].Add(type2);
		}
	}
	/// <summary>
	/// Builds a lookup key from the enum name, e.g. richMan → "medal_richMan".
	/// </summary>
	public static String getMedalStr(DungeonMedal medal){
		return "medal_"+medal;
	}
	/// <summary>
	/// Medals with no case here, such as escaper and allDead, return null.
	/// </summary>
	public String getSpriteName(DungeonMedal medal){
		switch(medal){
			case DungeonMedal.berserker:return"ui_flag_berserker" ;
			case DungeonMedal.complex:return"ui_flag_complex" ;
			case DungeonMedal.dieInAccident:return"ui_flag_dieInAccident" ;
			case DungeonMedal.dragonKiller:return"ui_flag_dragonKiller" ;
			case DungeonMedal.glutton:return"ui_flag_glutton" ;
			case DungeonMedal.killStealer:return"ui_flag_killStealer" ;
			case DungeonMedal.kingOfBattle:return"ui_flag_kingOfBattle" ;
			case DungeonMedal.lastLeg:return"ui_flag_lastLeg" ;
			case DungeonMedal.richMan:return"ui_flag_richMan" ;
			case DungeonMedal.soysauce:return"ui_flag_soysauce" ;
			case DungeonMedal.veteran:return"ui_flag_veteran" ;
			case DungeonMedal.volunteer:return"ui_flag_volunteer" ;
		}
		return null;
	}

	/// <summary>
	/// One candidate assignment: medals[i] goes to playerIndexArr[i]. The other fields hold the
	/// scoring inputs behind compareValue.
	/// </summary>
	class Combination :System.IComparable<Combination>{
		public DungeonMedal[] medals;
		public int[] playerIndexArr;
		public float compareValue;
		public int continuousCount;
		public int finalistCount;
		public int sameMedalOwnerCount;
		public float totalScore;
		public int CompareTo(Combination other) {
			return other.compareValue.CompareTo(compareValue);
		}
	}
	float getMedalScore(DungeonMedal medal){
		return 0;
	}
}
