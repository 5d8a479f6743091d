/*
 * Drives a multiplayer match as a loop of rounds. Each round goes through a market, level setup
 * with an intro drama, a timed battle, and a round end with rank bonuses. A route phase follows,
 * where doors pick the next level element before play returns to the market. The server decides
 * schedules, spawns, winners and payouts, then sends results through the CallRpc_ wrappers; each
 * wrapper calls its [ClientRpc] Rpc_ counterpart directly, and the Rpc_ bodies update round state,
 * player locks and UI on every peer. Timed steps are chained with invoke and cancelInvoke, so many
 * transitions happen after fixed delays. rankList, roundIndex, roundCount, levelElement and the
 * three shuffled level schedules carry state between phases, and after the last round an ending
 * sequence sends the server to LobbyScene.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class RuleModule : NetModuleBase
{

	#region var

	/// <summary>
	/// Added to the last attacker's jellyMoney in onKillBoss.
	/// </summary>
	public const int KILL_BOSS_MONEY = 50;
	public const int KILL_HERO_MONEY = 0;
	/// <summary>
	/// Per-player share of the pool that coumputeRankBouns splits by rank; with 4 players the pool
	/// is 1400.
	/// </summary>
	public const int ROUND_MONEY = 350;
	public const int HURT_HERO_MONEY_LIMIT = 40;
	/// <summary>
	/// Given to every player by the server in onGameStart, outside tutor mode.
	/// </summary>
	public const int START_MONEY = 500;
	public const float HURT_HERO_MONEY = 0.22f;

	// roundState
	public const int ROUND_STATE_BATTLE = 0;
	public const int ROUND_STATE_ROUTE = 1;
	public const int ROUND_STATE_MARKET = 2;
	public const int ROUND_STATE_RESULT = 3;

	// drama index
	public const int DRAMA_NONE = 0;
	public const int DRAMA_NORMAL = 1;
	public const int DRAMA_GODDESS = 2;
	public const int DRAMA_BOSS = 3;

	// roundTime
	public const float ROUND_TIME_LMITE = 180F;
	/// <summary>
	/// Used as the last-round length in onSetLevel. ROUND_TIME_LMITE is the default round length,
	/// but it also serves as the elapsed-time base in updateLevel and as the spread value in
	/// placePlayers.
	/// </summary>
	public const float ROUNDFINAL_TIME_LMITE = 300F;

	/// <summary>
	/// Both the repeat period of updateLevel and the divisor that turns elapsed seconds into lava
	/// steps. The divisor alone sets the rise speed: 1 / 0.3 is about 3.3 steps per second of round
	/// time.
	/// </summary>
	private float lavaLevelRate = 0.3f;

	/// <summary>
	/// Sizes of jellyArr and mouseArr; the live caps actually checked are jellyCountLimit and
	/// mouseCountLimit, which roundStart lowers to 4 and 2.
	/// </summary>
	const int JELLY_MAX = 8;
	const int MOUSE_MAX = 8;

	/// <summary>
	/// onSetLevel sets this back to true for every level. When it is false, prepareRound gives no
	/// revival delay and onPlayerDead can end the round on the last survivor.
	/// </summary>
	public bool isReviveMode = true;

	#region mod/fac
	/// <summary>
	/// Base revival delay assigned in prepareRound; players holding the fireDragon award get 3
	/// seconds less, so 10.
	/// </summary>
	public const float HERO_REVIVE_TIME = 13f;
	public const int BOX_MAX = 4;

	/// <summary>
	/// roundTime is the full length chosen in onSetLevel. timeCount counts down from it during
	/// battle and is what the spawners and the lava updater compare against.
	/// </summary>
	public float roundTime;
    public float timeCount;
	/// <summary>
	/// lavaLevel is recomputed from lavaLevelBase and elapsed time by updateLevel; performRoute
	/// sets both to the upper cap.
	/// </summary>
	private int lavaLevel;
	private int lavaLevelBase;
	/// <summary>
	/// Set from the value passed to roundEnd: roundTimeOut and onPlayerDead pass 0, while
	/// onKillBoss and taskAchieved pass 1.
	/// </summary>
	public int endResult;          // 1:win 0:lose
    public bool isReviveTeleplot;
	/// <summary>
	/// Allows at most one gold mouse per round; roundStart re-arms it and createMouse clears it
	/// after a gold spawn.
	/// </summary>
	private bool canPickMouseGold;
	/// <summary>
	/// The server creates the boss in roundStart, every peer looks it up in Rpc_roundStart, and
	/// Rpc_roundEnd makes it exit.
	/// </summary>
	public Boss boss;
	public byte bossCamp;
	/// <summary>
	/// A challenger's bossScore must exceed this to share the boss-mode bonus pool.
	/// </summary>
	public float bossPassScore;
	public float gameTime;
	/// <summary>
	/// True outside battle; update only counts timeCount down while this is false and roundState is
	/// battle.
	/// </summary>
	public bool stopDamage;

	/// <summary>
	/// Moves from market (game start and Rpc_gotoMarket) to battle (Rpc_roundStart), then to route
	/// (performRoute) and back to market, or to result after the final round.
	/// </summary>
	public int roundState;
	/// <summary>
	/// Winner of the latest round end on this peer; the camera follows it, it receives the route
	/// key, and the ending shows its name.
	/// </summary>
	public Player tempVictory;
	
	public bool isTipJellyfish;
	public bool isTipIceLevel;
	public bool isTipIceFloor;
	public bool isTipFoodRestore;

	/// <summary>
	/// Zero-based round counter, incremented once per round in Rpc_roundEnd and compared with
	/// roundCount to detect the last round.
	/// </summary>
	public int roundIndex;
	/// <summary>
	/// Set to 1 when getNextMapLevel rolls a boss stage; routeOpenLevel then marks every door as
	/// leading to a boss stage, and the next boss pick resets it to 0.
	/// </summary>
	public int bossRate;
	public bool nextStasgeIsBoss;
	/// <summary>
	/// Allows the boss roll at most once per game; it is cleared when the roll succeeds.
	/// </summary>
	public bool onlyOnceBoss;
	/// <summary>
	/// Players in current rank order. update and onKillBoss sort it with sortRank, and clients
	/// rebuild it from the seat indices sent with roundEnd.
	/// </summary>
	public PlayerInfo[] rankList;
	public List<PlayerInfo[]> allRankList = new List<PlayerInfo[]>();
	public int roundCount;
	/// <summary>
	/// Written at index allRankList.Count before each Add, so it holds one level per finished
	/// round, up to ten per game; allRankList is cleared in onGameStart.
	/// </summary>
	public MapLevelData[] levelDataList = new MapLevelData[10];
	public byte[] levelSchedule;
	/// <summary>
	/// Shuffled level numbers per element, filled on the server and copied to every peer by
	/// Rpc_setupLevelSchedule.
	/// </summary>
	private byte[] levelScheduleForest;
	private byte[] levelScheduleIce;
	private byte[] levelScheduleRock;
	public LevelElement levelElement;
	public List<LevelElement> levelElementRecord = new List<LevelElement>();
	/// <summary>
	/// Next position to read in each schedule. getNextMapLevel sets it to -1 once the schedule is
	/// used up, which searchSurplusMap treats as unavailable. onGameStart starts forest at 1 and
	/// the others at 0.
	/// </summary>
	public int indexScheduleForest;
	public int indexScheduleIce;
	public int indexScheduleRock;
	public int currLevel;	
	/// <summary>
	/// When 0 or more, setupLevelSchedule puts this level first in the forest schedule and resets
	/// it to -1; the value 255 also cuts the game to one round.
	/// </summary>
	public int testLevel = -1;

	public bool isStopTimeCount;
	private CameraFollow camf;
	/// <summary>
	/// Fixed slots for spawned entities; each spawner counts non-null slots against its limit and
	/// fills the first null slot.
	/// </summary>
	private Entity[] jellyArr = new Entity[JELLY_MAX];
	private Entity[] mouseArr = new Entity[MOUSE_MAX];
	private int jellyCountLimit = JELLY_MAX;
	private int mouseCountLimit = MOUSE_MAX;
	private Entity[] boxes = new Entity[BOX_MAX];
	/// <summary>
	/// Pending box spawns: addBoxQueue adds one on its timer, and createBox spends one for each box
	/// it actually places.
	/// </summary>
	public int boxTempQueneNum;
	/// <summary>
	/// How many of the box slots createBox may use, at most BOX_MAX.
	/// </summary>
	public int boxLimit;
	/// <summary>
	/// Base periods in seconds, divided by the active player count in roundStart; 45 with 4 players
	/// queues a box every 11.25 seconds.
	/// </summary>
	public float boxCreateRate = 45f;
	public float creatJellyRate = 30f;
	public float creatMouseRate = 30f;
	// editer
	public MapLevelData levelData = new MapLevelData();
	// room
	private string trimObj;
	private PlayerInfo[] playerInfos;
	/// <summary>
	/// Money owed per player, indexed by PlayerInfo.index. It is filled at round end, then paid and
	/// zeroed in gotoMarket by position in playerInfos, so the index and the position must agree.
	/// </summary>
	private int[] rankBonus;
	// score
	public float scoreValueMax = 100f;
	private float[] prevScoreValue = new float[3];
	/// <summary>
	/// Cleared together with prevScoreValue in onGameEnd.
	/// </summary>
	public float[] scoreValue = new float[3];
	// monsterArea
	private List<Rect> monsterAreaList = new List<Rect>();
	// altar
	public Player altarAriaer;
	/// <summary>
	/// State 1 shows AltarUI for the activating player; any other value hides it.
	/// </summary>
	public int altarState;
	// template
	public bool randomFirstMap;
	public Altar altar;
	/// <summary>
	/// Keyed by fragment index: who holds that fragment and the compass point shown for it. Emptied
	/// in Rpc_roundEnd.
	/// </summary>
	public Dictionary<short, HeroFragmentInfo> heroFragmentDic = new Dictionary<short, HeroFragmentInfo>();
	/// <summary>
	/// Makes the first gotoMarket of a game fade out the black mask exactly once.
	/// </summary>
	private bool isFirstInGame;
    /// <summary>
    /// Level number for the coming stage, sent by the server from gotoMarket and read by
    /// prepareRound.
    /// </summary>
    public int nextLevelIndex;

	#endregion

	#endregion

	#region after

	public RuleModule()
	{
	}

	/// <summary>
	/// Binds AltarUI to the altar and the activating player only when state is 1; any other state
	/// hides the UI.
	/// </summary>
	public void setAltarState(Altar atlar, int state, Player ariaer)
	{
        this.altarState = state;
		this.altarAriaer = ariaer;
		AltarUI altarUI = ui.getUI<AltarUI>();
		if(this.altarState == 1)
		{
			altarUI.set(atlar, ariaer);
			altarUI.show();
		}
		else
		{
			altarUI.hide();
		}
	}

	/// <summary>
	/// camf is cached here because the Rpc_ handlers, dramas and endings all move or shake it.
	/// </summary>
	protected override void start()
	{
		base.start();

		camf = myGame.camf;
	}

	protected override void onGameEnd()
	{
		base.onGameEnd();

		// Cancels every pending invoke of this module, so no delayed round, drama or ending
		// callback fires after the game ends.
		cancelInvoke(this);

		// Only the server fills these slots, so only it clears them.
		if(isServer)
		{
			for(int i = 0; i < this.jellyArr.Length; i++)
			{
				jellyArr[i] = null;
			}
			for(int i = 0; i < this.boxes.Length; i++)
			{
				boxes[i] = null;
			}
		}
		// score
		for(int i = 0; i < this.scoreValue.Length; i++)
		{
			scoreValue[i] = prevScoreValue[i] = 0f;
		}
		ui.getUI<QuestTipUI>().hide();
        ui.getUI<TutorUI>().hide();
	}
	
	/// <summary>
	/// Resets per-game state. Outside tutor mode it gives players camps numbered from 1 and
	/// starting money, and the server builds the level schedule and opens the first market.
	/// </summary>
	protected override void onGameStart()
	{
		base.onGameStart();

		allRankList.Clear();

		InGameOptionUI ingameOptionUI = ui.getUI<InGameOptionUI>();

		playerInfos = myGame.playerInfos;
        ui.getUI<TutorBobTipUI>().clear();
		rankBonus = new int[playerInfos.Length];

        // Tutor mode skips the schedule and market and loads level 28 directly; roundEnd checks
        // the same number to end the game at once.
        if (myApp.gameMode == GameMode.tutor)
		{
			this.currLevel = 28;
			setupLevel();

			CallRpc_firstInGame();
		}
		else
		{
			for (int i = 0; i < playerInfos.Length; i++)
			{
				PlayerInfo playerInfo = playerInfos[i];
				if (isServer)
				{
					// Camps follow seat order: with three players they are 1, 2 and 3.
					playerInfo.ent.Networkcamp = (byte)(i + 1);
					playerInfo.ent.setMoney(START_MONEY);
				}
			}

			rankList = new PlayerInfo[myGame.playerInfos.Length];
			// 初始化
			for (int i = 0; i < rankList.Length; i++) 
			{
				// The initial rank order is simply seat order until the first sort.
				rankList [i] = myGame.playerInfos [i];
			}

			this.roundState = ROUND_STATE_MARKET;
			gameTime = 0f;

			// Only the server builds the schedule and opens the market; peers receive both through
			// the Rpc_ calls.
			if (isServer)
			{
				isFirstInGame = true;
				setupLevelSchedule();
				gotoMarket();
			}

			roundIndex = 0;
			levelElement = LevelElement.forest;
			// Forest reading starts at the second schedule entry.
			indexScheduleForest = 1;
			indexScheduleIce = 0;
			indexScheduleRock = 0;
			onlyOnceBoss = true;
			nextStasgeIsBoss = false;
			altarState = 0;
			// With randomFirstMap, the starting element is drawn from the three values; either way
			// it becomes the first entry of levelElementRecord.
			if(this.randomFirstMap){
				this.levelElement = (LevelElement)MyUtility.random(0, 3);
			}
			levelElementRecord.Add(levelElement);
		}
		ui.getUI<FinalResultUI>().hide();
		ui.getUI<AltarUI>().hide();
		// setup gamePlay
		ingameOptionUI.showContent(false);

		ui.getUI<TutorUI>().show();
		ui.switchPage(9);
		myGame.camf.stopMove();
		myGame.camf.resetMovingSpeed();
		isStopTimeCount = false;

		ControlSupportMain main = ui.getUI<ControlSupportMain>();
		main.activePoint(myGame.player);

		if (isServer)
		{
			// The lobby room number is the 1-based round number; Rpc_roundEnd moves it along and
			// sets 0 after the last round.
			myApp.lobbyModule.changeRoom(roundIndex + 1);
        }
		
		soundMod.play(new SoundRequest("object_door_open"));
		// The second sound plays one second after the door sound.
		invoke(delegate {
			soundMod.play(new SoundRequest("system_downstair"));
		}, 1f, 0f);

		ui.getUI<StoreUI>().reset();
	}

	private void startGame()
	{
	}

	/// <summary>
	/// Every frame of battle it re-sorts the ranking, copies each position into the player's rank,
	/// then runs the countdown. On the server, reaching zero ends the round through roundTimeOut.
	/// </summary>
	protected override void update()
	{
		base.update();
		if(roundState == ROUND_STATE_BATTLE && !stopDamage)
		{
			// A level without a timer, such as noob where onSetLevel sets -1, falls to the else
			// branch and is held at 0, so it never times out.
			if (timeCount > 0)
			{
                
				if (!isStopTimeCount)
				{
					if (rankList != null)
					{
                        System.Array.Sort(rankList, sortRank);
                        for (int i = 0; i < rankList.Length; i++)
                        {
							if(rankList[i].ent != null)
							{
                            	rankList[i].ent.rank = i;
							}
                        }						
					}

					timeCount -= Time.deltaTime;
                    
					// Clamped so the check below sees exactly 0 and no negative time is kept.
					if (timeCount < 0)
					{
						timeCount = 0;
                    }
                    
                    if(isServer && timeCount <= 0f)
					{
						roundTimeOut();
					}
				}


			}
            else
            {
                timeCount = 0f;
            }
        }
		// gameTime keeps running in every phase, not only in battle.
		gameTime += Time.deltaTime;


	}

	/// <summary>
	/// Server-only: decides how many rounds the game has, shuffles the per-element level lists and
	/// sends them to all peers.
	/// </summary>
	public void setupLevelSchedule()
	{

		// roundCount is the lobby value plus one, so lobby 3 gives 4 rounds. Exceptions: the
		// solo-robot tutor uses 2, and single mode uses 3 with four players, otherwise 4.
		roundCount = myApp.lobbyModule.roundCount + 1;
		// 单机死斗模式验证修正
		if(myApp.gameMode == GameMode.tutorSoloRobot)
		{
			roundCount = 2;
		}
		else if(myApp.gameMode == GameMode.single)
		{
			if(myApp.lobbyModule.singlePlayerCount == 4)
			{
				roundCount = 3;
			}
			else
			{
				roundCount = 4;
			}
		}

		// The per-element arrays made here are replaced by the shuffled list copies below, so each
		// schedule's length follows its MapLevel list, not roundCount.
		levelSchedule = new byte[roundCount];

		levelScheduleForest = new byte[roundCount];
		levelScheduleIce = new byte[roundCount];
		levelScheduleRock = new byte[roundCount];

		List<byte> listForest = new List<byte>(MapLevel.LEVEL_BOX_FOREST);
		List<byte> listIce = new List<byte>(MapLevel.LEVEL_BOX_ICE);
		List<byte> listRock = new List<byte>(MapLevel.LEVEL_BOX_ROCK);

		// More than four players switches to the _MULT lists.
		if(playerInfos.Length > 4)
		{
			listForest = new List<byte>(MapLevel.LEVEL_BOX_FOREST_MULT);
			listIce = new List<byte>(MapLevel.LEVEL_BOX_ICE_MULT);
			listRock = new List<byte>(MapLevel.LEVEL_BOX_ROCK_MULT);
		}

		// 从初始列表中随机安排出一个关卡顺序 environment maze blackHole lava
		MyUtility.shuffle(listForest);
		MyUtility.shuffle(listIce);
		MyUtility.shuffle(listRock);

		levelScheduleForest = listForest.ToArray();
		levelScheduleIce = listIce.ToArray();
		levelScheduleRock = listRock.ToArray();

		// A test level replaces the first forest entry; the value 255 there also makes isLastRound
		// true from the start.
		if (testLevel >= 0)
		{
			levelScheduleForest[0] = (byte)testLevel;

			if(testLevel == 255)
			{
				roundCount = 1;
			}

			testLevel = -1;
		}

		CallRpc_setupLevelSchedule((byte)roundCount, levelScheduleForest, levelScheduleIce, levelScheduleRock);
	}
    
	public void CallRpc_setupLevelSchedule(byte roundCount, byte[] levelScheduleForest, byte[] levelScheduleIce, byte[] levelScheduleRock) { Rpc_setupLevelSchedule(roundCount, levelScheduleForest, levelScheduleIce, levelScheduleRock); }
	[ClientRpc]
	private void Rpc_setupLevelSchedule(byte roundCount, byte[] levelScheduleForest, byte[] levelScheduleIce, byte[] levelScheduleRock)
	{

		// Overwrites each peer's copies, the server's included, and stores the round count in the
		// end-of-game record.
		this.roundCount = roundCount;
		this.levelScheduleForest = levelScheduleForest;
		this.levelScheduleIce = levelScheduleIce;
		this.levelScheduleRock = levelScheduleRock;

		myApp.endGameRecord.roundCount = roundCount;
	}

	// server
	public void gotoMarket()
	{

		// After 0.4 seconds the server flies each player to a random spot near the center offset
		// by (1, 9). On the first market of the game it also fades the black mask out on all
		// peers.
		if(isServer)
		{
			invoke(delegate {

				for (int i = 0; i < playerInfos.Length; i++)
				{

                    Vector2 pos = new Vector2(Map.CENTER.x + 1f, Map.CENTER.y + 9f) + MyUtility.getRandomVector2(1f);
                    playerInfos[i].ent.flyTo(pos, true);

				}

				if (isFirstInGame)
				{
					CallRpc_firstInGame();
					isFirstInGame = false;
				}
			}, 0.4f, 0f);
		}

		// Pays last round's rank bonus exactly once, because each entry is zeroed right after; on
		// the first market every entry is still 0.
		for (int i = 0; i < playerInfos.Length; i++)
		{
			playerInfos[i].ent.addMoney(rankBonus[i], true);
			rankBonus[i] = 0;
		}

		CallRpc_gotoMarket();

		// The next level is chosen before shopping starts, so prepareRound can later load
		// nextLevelIndex.
		myGame.mapLevel.gotoMarket();

		int index = getNextMapLevel();
		CallRpc_setNextMapLevel((byte)index);


	}

	public void setNextMapLevel(int index)
	{
		CallRpc_setNextMapLevel((byte)index);
	}

	public void CallRpc_setNextMapLevel(byte index) { Rpc_setNextMapLevel(index); }
	[ClientRpc]
	private void Rpc_setNextMapLevel(byte index)
	{
		nextLevelIndex = index;
	}

	public void CallRpc_firstInGame() { Rpc_firstInGame(); }
	[ClientRpc]
	private void Rpc_firstInGame()
	{
		BlackMask bm = ui.getUI<BlackMask>("BlackMask");
		bm.fadeOut(0.5f);
	}

	public void CallRpc_gotoMarket() { Rpc_gotoMarket(); }
	[ClientRpc]
	private void Rpc_gotoMarket()
	{

		// Resets per-round player stats on every peer. Scores and death counts clear, hp is
		// refilled, and sp is raised to at least 15 (8 becomes 15, 20 stays 20). Movement is
		// unlocked for shopping.
		this.roundState = ROUND_STATE_MARKET;

		RoundResultUI roundResultUI = ui.getUI<RoundResultUI>();
		roundResultUI.onBackMarket();
		camf.target = myGame.player;
	
		for (int i = 0; i < playerInfos.Length; i++)
		{
			playerInfos [i].ent.killScore = 0;
			playerInfos [i].ent.bossScore = 0;
			playerInfos [i].ent.soulAccLevel = -1;
			playerInfos [i].ent.roundDeadCount = 0;
			playerInfos [i].ent.isLockControl = false;
			playerInfos [i].ent.hp = playerInfos[i].ent.hpMax;

			if(playerInfos[i].ent.sp <= 15f)
			{
				playerInfos[i].ent.sp = 15f;
			}
		}

		myGame.isLockControl = false;
		// Damage stays off and the countdown paused for the whole market.
		stopDamage = true;
		boxTempQueneNum = 0;

		QuestTipUI questTipUI = ui.getUI<QuestTipUI>();
		questTipUI.clearTip();


		// fragmentUI
		FragmentTipUI fragmentTip = ui.getUI<FragmentTipUI>();
		ui.getUI<RankUI>().show();
		fragmentTip.hide();

		// Rank order resets to seat order for the coming round.
		rankList = new PlayerInfo[myGame.playerInfos.Length];
		// 初始化
		for (int i = 0; i < rankList.Length; i++) 
		{
			rankList [i] = myGame.playerInfos [i];
		}
		timeCount = 0;

		soundMod.playMusic("music_shop");

		RankUI rankUI = ui.getUI<RankUI>();
		rankUI.setTitle("state");
	}


	/// <summary>
	/// Ends shopping: every peer locks control and runs prepareRound two seconds later.
	/// </summary>
	public void onMarketDone()
	{
		CallRpc_onMarketDone();
	}

	public void CallRpc_onMarketDone() { Rpc_onMarketDone(); }
	[ClientRpc]
	private void Rpc_onMarketDone()
	{

		myGame.isLockControl = true;
		for (int i = 0; i < playerInfos.Length; i++)
		{
			playerInfos[i].ent.isLockControl = true;
		}
        ui.getUI<TutorBobTipUI>().clear();
            
		if (isServer)
		{
			for (int i = 0; i < playerInfos.Length; i++)
			{
				// Before a boss stage the server calls teleportHide with 7.5 seconds on each
				// player.
				if (nextStasgeIsBoss)
				{
					playerInfos[i].ent.teleportHide(7.5f, false);

				}                
			}

		}

		// prepareRound runs on every peer, not only the server.
		invoke(delegate
		{
			prepareRound();
		}, 2f, 0f);

	}

	/// <summary>
	/// Chooses the next level number. On the last round it returns 255, which setupLevel handles by
	/// picking one of three final levels. For a boss stage it maps the current element to 1, 2 or
	/// 3. Otherwise it reads the element's schedule at its index and advances the index, which
	/// becomes -1 after the last entry: with a forest schedule of length 3 read at 1, entry 1 is
	/// returned and the index moves to 2, and the next read sets it to -1.
	/// </summary>
	private int getNextMapLevel()
	{
		int index = 0;
		if (!isLastRound())
		{
			if (nextStasgeIsBoss)
			{
				switch (levelElement)
				{
					case LevelElement.forest:
                        index = 1;
						break;
					case LevelElement.ice:
                        index = 2;
						break;
					case LevelElement.rock:
                        index = 3;
						break;
				}
				bossRate = 0;
			}
			else
			{
				switch (levelElement)
				{
					case LevelElement.forest:
                        index = levelScheduleForest[indexScheduleForest];
						indexScheduleForest++;
						if (indexScheduleForest >= levelScheduleForest.Length)
						{
							indexScheduleForest = -1;
						}
						break;
					case LevelElement.ice:
                        index = levelScheduleIce[indexScheduleIce];
						indexScheduleIce++;
						if (indexScheduleIce >= levelScheduleIce.Length)
						{
							indexScheduleIce = -1;
						}
						break;
					case LevelElement.rock:
                        index = levelScheduleRock[indexScheduleRock];
						indexScheduleRock++;
						if (indexScheduleRock >= levelScheduleRock.Length)
						{
							indexScheduleRock = -1;
						}
						break;
				}

				playerInfos = myGame.playerInfos;

				// The boss roll needs more than three players, no disconnected or robot player, a
				// MyUtility.random(0, 100) result below 15, and no earlier boss roll this game.
				bool haveBotOrLeavePlayer = false;
				for (int i = 0; i < playerInfos.Length; i++)
				{
					if (playerInfos[i].isDisconnected || playerInfos[i].ent.isRobot)
					{
						haveBotOrLeavePlayer = true;
						break;
					}
				}

				// 掉线玩家或AI导致boss关超时禁止进入boss关
				if (playerInfos.Length > 3 && !haveBotOrLeavePlayer && MyUtility.random(0, 100) < 15 && onlyOnceBoss)
				{

				    // routeOpenLevel reads bossRate; nextStasgeIsBoss itself is only set later,
				    // when a door is taken.
				    bossRate = 1;
				    onlyOnceBoss = false;
				}

			}
		}
		else
		{
			index = 255;
		}
		
		return index;
	}

	// room/player
	public void prepareRound()
	{
		// Loads the level chosen at the previous market and revives everyone for the new round.
		currLevel = nextLevelIndex;

		// Revival delay is 13 seconds in revive mode and 0 otherwise; fireDragon holders get 3
		// seconds less.
		float revivalTime;
		if(isReviveMode)	// 复活模式
		{
			revivalTime = HERO_REVIVE_TIME;
		}
		else
		{
			revivalTime = 0;
		}

		for (int i = 0; i < playerInfos.Length; i++)
		{
			// 基础复活时间顺延火龙光环时间
			if(playerInfos[i].ent.hasBuff("bossAward_fireDragon"))
			{
				playerInfos[i].ent.revivalTime = revivalTime - 3f;
			}
			else
			{
				playerInfos[i].ent.revivalTime = revivalTime;
			}

			// Only the server revives players and resets their cooldowns.
			if (isServer)
			{
				playerInfos[i].ent.revival();
				playerInfos[i].ent.spSkillCDReset ();
				playerInfos[i].ent.scrollCDReset ();
			}
		}

		// Bodies stay kinematic until Rpc_roundStart makes them dynamic again.
		myGame.onSwtichScene();
		for (int i = 0; i < playerInfos.Length; i++)
		{
			playerInfos[i].ent.myRigidbody2D.isKinematic = true;	// Ground趴地后才起作用，防止在台子上就落地
        }
        
		myGame.isLockControl = true;
		for (int i = 0; i < playerInfos.Length; i++)
		{
			playerInfos[i].ent.isLockControl = true;
		}

		// setupLevel asks the map to load, then music is chosen. A boss stage plays dragon music.
		// Level 255 plays menu music with one active player and last-level music otherwise. Any
		// other level uses its element's music.
		setupLevel();

		if (nextStasgeIsBoss)
		{
			soundMod.playMusic("music_dragon");
		}
		else
		{
			if(currLevel == 255)
			{
				if(myGame.activePlayerCount == 1)
				{
					// 单机盒子最后一关
					soundMod.playMusic("music_menu", 1.2f);
				}
				else
				{
					soundMod.playMusic("music_lastLevel");
				}
				
			}
			else
			{
				switch (levelElement)
				{
					case LevelElement.forest:
						soundMod.playMusic("music_forestLevel");
						break;
					case LevelElement.ice:
						soundMod.playMusic("music_iceLevel");
						break;
					case LevelElement.rock:
						soundMod.playMusic("music_cellarLevel");
						break;
				}
			}
		}

		RankUI rankUI = ui.getUI<RankUI>();
		rankUI.setTitle("rank");
	}
    
	// room
	public void roundStart()
	{

		// Server-side battle start, reached through dramaEnd. It sets spawn limits, creates the
		// boss, starts the box and monster timers and hands out hero fragments on the last round,
		// then tells all peers the battle has begun.
		int length = myGame.activePlayerCount;
		// 刷新怪设置

		jellyCountLimit = 4;
		// Live caps are 4 jellyfish and 2 mice, below the 8-slot arrays. boxLimit below halves the
		// active count with integer division before rounding: 5 players give 2, and 1 player gives
		// 0, which leaves no usable box slot.
		mouseCountLimit = 2;

		// 刷新箱子设置
		boxLimit = Mathf.RoundToInt(myGame.activePlayerCount / 2);

		// 初始化青蛙金币随机判定为false
		canPickMouseGold = true;

		// Boss levels create the named boss at the map center in bossCamp; a level with no
		// bossName gets none.
		if (levelData.rankType == RankType.bossScore)
		{
			Vector2 pos = Map.CENTER;
			if (!string.IsNullOrEmpty(levelData.bossName))
            {
				boss = myGame.entityFactory.create(levelData.bossName, pos, 0, true) as Boss;
				boss.Networkcamp = bossCamp;
            }
		}

		if (levelData.autoCreateBox)
		{
			// The box queue grows every boxCreateRate / players seconds while createBox tries to
			// spend it every second, and one box is queued at once. With 2 players a box is queued
			// every 22.5 seconds.
			invoke(addBoxQueue, boxCreateRate / length, boxCreateRate / length);
			invoke(createBox, 1f, 1f);

			addBoxQueue();
		}

		if (levelData.autoCreateMonster)
		{
			// The first wave fills the caps immediately; after that one spawn is attempted every
			// rate / players seconds.
			for (int i = 0; i < jellyCountLimit; i++)
			{
				createJelly();
			}
			invoke(createJelly, creatJellyRate / length, creatJellyRate / length);
			for (int i = 0; i < mouseCountLimit; i++)
			{
				createMouse();
			}
			invoke(createMouse, creatMouseRate / length, creatMouseRate / length);
		}

		// 最后一关：创建英雄碎片
		if (levelData.rankType == RankType.lastRound)
		{
			// The last round allows all four box slots and gives every player the hero fragment
			// matching their own playerIndex.
			boxLimit = BOX_MAX;
			for (int i = 0; i < playerInfos.Length; i++)
			{
				PlayerInfo playerInfo = playerInfos[i];
				Player player = playerInfo.ent;

				short index = (short)player.playerIndex;
				ItemInfo itemInfo = myGame.itemModule.create("heroFragment", index);
				player.onGetHeroFragment(itemInfo);

			}
            
        }

        CallRpc_roundStart();
    }
    
	public void CallRpc_roundStart() { Rpc_roundStart(); }
	[ClientRpc]
	private void Rpc_roundStart()
	{

		// Every peer enters battle: damage on, controls unlocked, and below, bodies dynamic again.
		stopDamage = false;
		myGame.isLockControl = false;
		roundState = ROUND_STATE_BATTLE;
		for (int i = 0; i < playerInfos.Length; i++)
		{
			playerInfos[i].ent.isLockControl = false;
            playerInfos[i].ent.isLiftReady = false;

		}
		// The server records each player's money at battle start in playerResults.lastMoney.
		if (isServer)
		{
			for (int i = 0; i < playerInfos.Length; i++)
			{
				Player player = playerInfos[i].ent;
				player.playerResults.lastMoney = (ushort)player.money;
			}
		}
		// Each peer looks up the boss in its own world and shows BossUI.
		if (levelData.rankType == RankType.bossScore)
		{
			boss = myGame.world.getEntity<Boss>();
			ui.getUI<BossUI>().show();
		}

		for (int i = 0; i < playerInfos.Length; i++)
		{
			playerInfos[i].ent.myRigidbody2D.isKinematic = false;
		}
	
		TimeOutWarning timeOut = ui.getUI<TimeOutWarning>();
		timeOut.onRoundStart();
        
		AISubModule.staticSafePos.Clear();

        if (isServer)
        {

			QuestTipUI questTipUI = ui.getUI<QuestTipUI>();
			questTipUI.clearTip();

            // Solo-robot tutor tips appear from the second round on. Each one is guarded by its
            // own flag so it shows once, and a timed tip follows one second later.
            if (roundIndex > 0 && myApp.gameMode == GameMode.tutorSoloRobot && !questTipUI.isSoloRobot_battle)
            {
                questTipUI.isSoloRobot_battle = true;
                if (!questTipUI.isTipRevive)
                {
                    questTipUI.isTipRevive = true;
                    questTipUI.addQueueTimeStopTip("str_tip_revive01", "teachImage_exitGame");
                }
                if (!questTipUI.isTipHurtAward)
                {
                    questTipUI.isTipHurtAward = true;
                    questTipUI.addQueueTimeStopTip("str_tip_hurtHeroAward", "teachImage_hurtHeroAward");
                }
                if (!questTipUI.isTipWallHurt)
                {
                    questTipUI.isTipWallHurt = true;
                    questTipUI.addQueueTimeStopTip("str_tip_hurdedWall", "teachImage_hurdedWall");
                }

                invoke(delegate {
                    questTipUI.triggerUI("str_tip_gotoEatting", -1f, true, true, "teachImage_valueState");
                }, 1, 0);
            }

			if(levelData.rankType == RankType.lastRound && myApp.gameMode == GameMode.tutorSoloRobot && !questTipUI.isSoloRobot_finalround)
			{
				questTipUI.isSoloRobot_road = true;
				questTipUI.addQueueTimeStopTip("str_tip_spellingDeadDrop", "teachImage_spellingDeadDrop");
				questTipUI.addQueueTimeStopTip("str_tip_spellingDontDrop01", "teachImage_spellingDontDrop01");

				invoke(delegate {
					questTipUI.triggerUI("str_tip_revive02", -1f, true, true, "teachImage_revive02");
				}, 1, 0);

			}

        }

        // Outside tutor mode, while underTipLimitLevel holds, the first altar found gets its
        // inside tip and a bubble above it.
        if (levelData.rankType == RankType.lastRound){
            if(myApp.gameMode != GameMode.tutor){
                if(myApp.tutorModule.underTipLimitLevel())
                {
					foreach(Entity _entity in myGame.world.allEntList)
                    {
						string kind = _entity.kindID;
						if (kind == "altar")
                        {
							Altar altar = _entity as Altar;
							altar.onTipInsideAct.Invoke();
							ui.getUI<TutorBobTipUI>().createBobTip(new Vector2(0, 1.5f), altar, "ui_active_bobTip02", false, false);
                            break;
                        }
                    }

                }
            }
        }
        
	}

	// room
	private void roundTimeOut()
	{
		// Picks the timeout winner. By default it is the top of rankList. On boss levels it is the
		// first player in rank order with the summoner buff, if any. On the last round there is no
		// winner. The result is always 0.
		Player victory = null;
		if (rankList != null)
		{
			victory = rankList[0].ent;
		}
		if (levelData.rankType == RankType.bossScore)
		{
			for (int i = 0; i < playerInfos.Length; i++)
			{
				Player player = rankList[i].ent;
				if (player != null && player.hasBuff("bossAward_summoner"))
				{
					victory = player;
					break;
				}
			}
		}
		else if (levelData.rankType == RankType.lastRound)
		{
			victory = null; // final level
		}

		roundEnd(victory, 0);
	}

	// player/room
	public void onPlayerDead(Player p)
	{

		// Only applies without revive mode. When one or no players remain alive, the round ends
		// with that survivor, or with null when nobody is left.
		if (isServer && !isReviveMode && roundState == ROUND_STATE_BATTLE)
		{
			int aliveCount = 0;
			Player lastAlivePlayer = null;
			for(int i=0;i<playerInfos.Length;i++)
			{

				if(!playerInfos[i].ent.isDead)
				{
					lastAlivePlayer = playerInfos[i].ent;
					aliveCount++;
				}

			}


			if(aliveCount <= 1)
			{
				roundEnd(lastAlivePlayer, 0);
			}
		}

	}

	// playerInfos
	public void playerRemoveBossChallengeBuff()
	{
		for (int i = 0; i < playerInfos.Length; i++)
		{
			playerInfos[i].ent.removeBuff("bossAward_summoner");
			playerInfos[i].ent.removeBuff("bossAward_challenge");
			playerInfos[i].ent.removeBuff("bossAward_dragonKiller");
			playerInfos[i].ent.removeBuff("boss_summonWind");
			playerInfos[i].ent.removeBuff("boss_summonIce");
			playerInfos[i].ent.removeBuff("boss_summonFire");
		}
	}
	/// <summary>
	/// The keyman gets the summoner buff plus the summon buff of the given element; every other
	/// player gets the challenge buff.
	/// </summary>
	public void playerGetBossChallengeBuff(Player keyman, LevelElement levelElement)
	{
		for (int i = 0; i < playerInfos.Length; i++)
		{
			if (keyman == playerInfos[i].ent)
			{
				Buff buff = myGame.buffModule.createBuff("bossAward_summoner");
				playerInfos[i].ent.addBuff(buff);
				switch (levelElement)
				{
					case LevelElement.forest:
						buff = myGame.buffModule.createBuff("boss_summonWind");
						playerInfos[i].ent.addBuff(buff);
						break;
					case LevelElement.ice:
						buff = myGame.buffModule.createBuff("boss_summonIce");
						playerInfos[i].ent.addBuff(buff);
						break;
					case LevelElement.rock:
						buff = myGame.buffModule.createBuff("boss_summonFire");
						playerInfos[i].ent.addBuff(buff);
						break;
				}
			}
            else
            {
				Buff buff = myGame.buffModule.createBuff("bossAward_challenge");
				playerInfos[i].ent.addBuff(buff);
			}
		}
	}
	/// <summary>
	/// The server rewards the killer. A challenger who lands the last hit gets dragonKiller,
	/// summoner buffs are removed, and the kill is counted with KILL_BOSS_MONEY added. After 0.1
	/// seconds the ranks are re-sorted and the winner is chosen: that challenger, or else the
	/// top-ranked player. The winner also gets dragonKiller and the round ends with result 1.
	/// </summary>
	public void onKillBoss(Player lastAttacker)
	{

		if(isServer)
		{
			Player victory = null;

			if (lastAttacker.hasBuff("bossAward_challenge"))
			{
				Buff buff = myGame.buffModule.createBuff("bossAward_dragonKiller");
				lastAttacker.addBuff(buff);
			}

			for (int i = 0; i < playerInfos.Length; i++)
			{
				playerInfos[i].ent.removeBuff("bossAward_summoner");
			}

			lastAttacker.playerResults.killBossCount++;
			lastAttacker.playerResults.jellyMoney += KILL_BOSS_MONEY;

			invoke(delegate {

				if (rankList != null)
				{
					Array.Sort(rankList, sortRank);
					for (int i = 0; i < rankList.Length; i++)
					{
						if(rankList[i].ent != null)
						{
							rankList[i].ent.rank = i;
						}
					}


					if(lastAttacker != null)
					{
						if (lastAttacker.hasBuff("bossAward_challenge"))
						{
							victory = lastAttacker;
						}
						else
						{
							victory = rankList[0].ent;
						}
					}
                    else
                    {
						victory = rankList[0].ent;
					}

					if (victory != null)
					{
						Buff buff = myGame.buffModule.createBuff("bossAward_dragonKiller");
						victory.addBuff(buff);
					}

				}

				roundEnd(victory, 1);

			}, 0.1f, 0f);



		}
		// Damage stops on this peer right away, before the delayed roundEnd.
		stopDamage = true;
	}

	public void taskAchieved(Player victory)
	{
		roundEnd(victory, 1);
	}

	/// <summary>
	/// Stops the tutor time sync, then takes one of two paths. For level 28 it ends the game at
	/// once with the local player as winner. Otherwise it sends the rank order as seat indices plus
	/// the winner's GameObject, so every peer rebuilds the same result.
	/// </summary>
	public void roundEnd(Player victory, int _endResult)
	{
        cancelInvoke(invokeTimeCount);
		// 最后的赢家数据与玩家统一
		if (victory == null)
		{
			Debug.Log("victory is NULL!!");
		}

		if (levelData.index == 28) // 对应mapLevel teamplete文件编号
		{
			// end game soon
			tempVictory = myGame.player;

			performEnding(true);
		}
		else
		{
			byte[] rankIndexArr = new byte[rankList.Length];
			for (int i = 0; i < rankList.Length; i++)
			{
				rankIndexArr[i] = rankList[i].index;
			}

			// A null winner is sent as a null object and arrives as a null Player.
			GameObject victoryObj = victory != null ? victory.gameObject : null;

			roundEndInServer();
			CallRpc_roundEnd(rankIndexArr, victoryObj, (byte)_endResult);

		}

	}

	/// <summary>
	/// Stops all four spawn timers, clears entityBornModule and takes the hero fragments from every
	/// player.
	/// </summary>
	private void roundEndInServer()
	{
		cancelInvoke(createMouse);
		cancelInvoke(createJelly);
		cancelInvoke(addBoxQueue);
		cancelInvoke(createBox);

		// 清理bornModule
		myGame.entityBornModule.clear();

        for(int i=0; i<playerInfos.Length;i++)
        {
            playerInfos[i].ent.clearHeroFrag();
        }
    }
    
	public void CallRpc_roundEnd(byte[] rankIndexArr, GameObject victoryObj, byte _endResult) { Rpc_roundEnd(rankIndexArr, victoryObj, _endResult); }
	[ClientRpc]
	private void Rpc_roundEnd(byte[] rankIndexArr, GameObject victoryObj, byte _endResult)
	{
		// Runs on every peer. It records the round, computes bonuses on the server, handles
		// last-round messages and medals and advances roundIndex. It then starts either the route
		// phase or the ending.
		soundMod.stopMusic();

		Player victory = victoryObj ? victoryObj.GetComponent<Player>() : null;
        
		// invoke
		cancelInvoke(updateLevel);

		stopDamage = true;
		tempVictory = victory;
		if (victory != null)
		{
			camf.target = victory;
		}

		endResult = _endResult;

		// ui 
		ui.getUI<BossUI>().hide();
		ui.getUI<TutorBobTipUI>().clear();

		// The server's rankList is already in order. Clients map each received index back to
		// playerInfos, so [2, 0, 1] puts seat 2 first.
		if (!isServer)
		{
			for (int i = 0; i < rankIndexArr.Length; i++)
			{
				rankList[i] = playerInfos[rankIndexArr[i]];
			}
		}

		levelDataList[allRankList.Count] = levelData;
		allRankList.Add(rankList);
		ui.getUI<MoneyPerformUI>().clear();

		if(isServer)
		{
			// Boss levels always pay the boss-mode bonus. Other levels pay the rank bonus, except
			// the last round, which pays none.
			if (levelData.rankType == RankType.bossScore)
			{
				coumputeRankBounsBossMode();
			}
			else if (!isLastRound())
			{
				coumputeRankBouns();
			}


			for(int i = 0; i < playerInfos.Length; i++)
			{
				Player player = playerInfos[i].ent;
				player.playerResults.countEarnedMoney();
				player.playerResults.setEquips(player.equipBody);
			}
		}



		// result
		RoundResultUI rru = ui.getUI<RoundResultUI>();
		rru.showButtonCount = roundIndex + 1;
		if (isLastRound())
		{
			// final round result
			myGame.medalModule.hasEscaper = endResult == 1;
			myGame.medalModule.escaper = victory != null ? victory.playerIndex : -1;
			if (myGame.medalModule.hasEscaper && victory != null)
			{
				if(isServer)
				{
					// sayMessage
					string winMessage = getStr("str_message_someOneWin");
					myApp.lobbyModule.systemSay(string.Format(winMessage, victory.playerInfo.userName));
				}

			}
			else
			{
				if(isServer)
				{
					// sayMessage
					string loseMessage = getStr("str_message_everybodyDie");
					myApp.lobbyModule.systemSay(string.Format(loseMessage, string.Empty));
				}
			}

			// hideControlSupport
			ControlSupportMain controlSupport = ui.getUI<ControlSupportMain>();
			controlSupport.sleepPoint();

		}

		if(isServer)
		{
			myGame.medalModule.syncRoundInfo(roundIndex);
			if (isLastRound())
			{
				myGame.medalModule.computeFinalResults();
			}
		}

        // 删掉碎片指针
        CompassUI compassUI = ui.getUI<CompassUI>();
        foreach(var pair in heroFragmentDic)
        {
            HeroFragmentInfo info = pair.Value;
            if (info.point)
            {
                compassUI.removePoint(info.point);
            }
        }
        heroFragmentDic.Clear();
        ui.getUI<FragmentTipUI>().hide();
		// After this increment, roundIndex < roundCount means more rounds remain. With 4 rounds,
		// finishing index 3 makes it 4 and ends the game.
		roundIndex++;
		// change room
		if (isServer)
		{
			// The lobby room follows the next round's number and goes to 0 at game end.
			if (roundIndex < roundCount)
			{
				myApp.lobbyModule.changeRoom(roundIndex + 1);
			}
			else
			{
				myApp.lobbyModule.changeRoom(0);
			}
        }
        
		// game is not end yet
		if (roundIndex < roundCount)
		{

			QuestTipUI questTipUI = ui.getUI<QuestTipUI>();
			questTipUI.clearTip();
			if(myApp.gameMode == GameMode.tutorSoloRobot && !questTipUI.isSoloRobot_road)
            {
				questTipUI.isSoloRobot_road = true;
                questTipUI.addQueueTimeStopTip("str_tip_choseRoadAward", "teachImage_choseRoadAward");
                invoke(delegate {
                    questTipUI.triggerUI("str_tip_choseRoad", -1f, true, true, "teachImage_choseRoad");
				}, 1, 0);
			}

			// 门未出现寻路
			bool haveBotOrLeavePlayer = true;
			if (haveBotOrLeavePlayer)
			{
				// Non-winners are locked, and the server gives the winner the routeKey and
				// routeKeyAnim buffs. With no winner, everyone stays locked until allPlayerGotKey.
				for (int i = 0; i < playerInfos.Length; i++)
				{
					PlayerInfo playerInfo = playerInfos[i];
					if (tempVictory != playerInfo.ent)
					{
						playerInfo.ent.isLockControl = true;
					}
					else
					{
						if (isServer)
						{
							Buff buff = myGame.buffModule.createBuff(data.routeKey, null, 0, 99);
							playerInfo.ent.addBuff(buff);
							buff = myGame.buffModule.createBuff(data.routeKeyAnim, null, 0, 99);
							playerInfo.ent.addBuff(buff);
						}

					}
				}
                
				if (isServer)
				{
					// After 22 seconds everybody gets the key and control back, unless a door is
					// taken first, because Rpc_routeTeleplot cancels this.
					invoke(allPlayerGotKey, 22f, 0f);
				}

				if (boss != null)
				{
					// A lost boss round (result 0) calls bossExit(true); a won one calls
					// bossExit(false).
					if(endResult == 0)
					{
						boss.bossExit(true);

                    }
                    else
                    {
						boss.bossExit(false);

                    }
				}

				// route
				performRoute();
			}
		}
		else // end game
		{

			// After the final round everyone is locked, the state becomes result, and the ending
			// has an escaper only when endResult is 1.
			myGame.isLockControl = true;
			for (int i = 0; i < playerInfos.Length; i++)
			{
				playerInfos[i].ent.isLockControl = true;
			}


			roundState = ROUND_STATE_RESULT;

			if (endResult == 0)
			{
				performEnding(false);
			}
			else
			{
				performEnding(true);
			}
		}

	}

	private void allPlayerGotKey()
	{
		foreach (var playerInfo in playerInfos)
		{
			Buff buff = myGame.buffModule.createBuff(data.routeKey);
			playerInfo.ent.addBuff(buff);
		}

		CallRpc_allPlayerGotKey();
	}
	public void CallRpc_allPlayerGotKey() { Rpc_allPlayerGotKey(); }
	[ClientRpc]
	private void Rpc_allPlayerGotKey()
	{
		foreach (var playerInfo in playerInfos)
		{
			playerInfo.ent.isLockControl = false;
		}
		camf.target = myGame.player;

	}

	/// <summary>
	/// Splits ROUND_MONEY × players by rank, with each rank pulled halfway toward the middle rank.
	/// For 4 players the pool is 1400 and the middle rank is 2.5, so the adjusted ranks are 1.75,
	/// 2.25, 2.75 and 3.25. Each is subtracted from 5 and divided by 10 (1 + 2 + 3 + 4), giving
	/// 455, 385, 315 and 245, which sum to the pool.
	/// </summary>
	private void coumputeRankBouns()
	{
		int bonusLength = playerInfos.Length;
		int bonus = ROUND_MONEY * bonusLength;
		

		for (int i = 0; i < bonusLength; i++)
		{
			int rank = i + 1;

			float rankMiddle = (bonusLength - 1) / 2f + 1;

			float revRank = rank + (rankMiddle - rank) / 2f;

			int bonusValue = Mathf.FloorToInt((bonusLength - revRank + 1) / ((bonusLength + 1) * bonusLength / 2f) * bonus);

			var p = rankList[i].ent;
			
			// Stored by seat index for payment in gotoMarket, and in playerResults for the round
			// results.
			rankBonus[rankList[i].index] = bonusValue;
			p.playerResults.rankMoney = bonusValue;
		}
	}

	/// <summary>
	/// Boss-mode bonus. rank does not depend on i, so every non-challenger gets the same amount:
	/// loseBonusValue after result 1, winBonusValue after result 0. Challengers whose bossScore
	/// exceeds bossPassScore split (pool − loseBonusValue) × (1 − boss.hp / boss.hpMax) evenly.
	/// Other challengers get 0.
	/// </summary>
	private void coumputeRankBounsBossMode()
	{
		ui.getUI<MoneyPerformUI>().clear();
		int bonusLength = playerInfos.Length;
		int rankMax = bonusLength;

		int bonus = ROUND_MONEY * bonusLength;
		int challengePlayerCount = 0;

		Debug.Log("bossPassScore:" + bossPassScore);
		for(int i = 0; i  < bonusLength; i++)
		{
			if(rankList[i].ent.bossScore > bossPassScore && rankList[i].ent.hasBuff("bossAward_challenge"))
			{
				challengePlayerCount ++;
			}
		}
		for (int i = 0; i < bonusLength; i++)
		{
			// Worked example with 4 players. After result 1, rank 4 gives win 245 and lose 245,
			// since the adjusted rank is 4 − 0.75 = 3.25. After result 0, rank 1 gives win 455 and
			// lose 665, since the adjusted rank is 0.25. Non-challengers therefore get 245 after a
			// boss kill and 455 after a timeout.
			int rank = rankMax;
			if (endResult == 0)
			{
				rank = 1;
			}
			else
			{
				rank = rankMax;
			}

			// bonus value 逆序
			float rankMiddle = (bonusLength - 1) / 2f + 1;
			
			float revRank = rank + (rankMiddle - rank) / 2f;
			
			int winBonusValue = Mathf.FloorToInt((bonusLength - revRank + 1) / ((bonusLength + 1) * bonusLength / 2f) * bonus);

			// bonus value 顺序
			float revRank2 = rank + (rankMiddle - rankMax) / 2f;

			int loseBonusValue = Mathf.FloorToInt((bonusLength - revRank2 + 1) / ((bonusLength + 1) * bonusLength / 2f) * bonus);

			// 清零或结算
			int value = 0;

			Player player = rankList[i].ent;

			if (player.hasBuff("bossAward_challenge"))
			{
				if(player.bossScore > bossPassScore)
				{
					// With 4 players, result 1 and the boss at 0 hp, (1400 − 245) × 1 = 1155 is
					// shared among the qualifying challengers.
					int remainBonusValue = (int)((bonus - loseBonusValue) * (1 - boss.hp / boss.hpMax));
					value = remainBonusValue / challengePlayerCount;
                }
                else
                {
					value = 0;
                }

			}
			else if (endResult == 1)
			{
				value = loseBonusValue;
			}
			else
			{
				value = winBonusValue;
			}

			rankBonus[rankList[i].index] = value;
			player.playerResults.rankMoney = value;
			player.playerResults.bossScore = (ushort)Mathf.FloorToInt(player.bossScore);
            
            // 赠送火龙光环
			if (endResult == 0)
			{
				// After result 0 the summoner gets the dragon award buff matching the element; the
				// ice one is created first as the default and replaced by each case.
				if (player.hasBuff("bossAward_summoner"))
				{
					Buff buff = myGame.buffModule.createBuff("bossAward_iceDragon");
					switch (levelElement)
					{
						case LevelElement.forest:
							buff = myGame.buffModule.createBuff("bossAward_windDragon");
							break;
						case LevelElement.ice:
							buff = myGame.buffModule.createBuff("bossAward_iceDragon");
							break;
						case LevelElement.rock:
							buff = myGame.buffModule.createBuff("bossAward_fireDragon");
							break;

					}
					player.addBuff(buff);

				}
			}

		}
	}

	#region delegate
	/// <summary>
	/// Picks at random one of the element values other than the current levelElement, counting
	/// values by the enum's names; with three elements it chooses between the other two.
	/// </summary>
	public LevelElement searchSurplusMap()
	{

		int _length = System.Enum.GetNames(typeof(LevelElement)).Length;

		List<LevelElement> _levelElementList = new List<LevelElement>();
		for (int i = 0; i < _length; i++)
		{
			var _levelElement = (LevelElement)i;
			if(_levelElement == this.levelElement)
			{
				continue;
			}
			_levelElementList.Add(_levelElement);
		}

		int random = MyUtility.random(0, _levelElementList.Count);

		return _levelElementList[random];
	}
	/// <summary>
	/// Returns the asked element while its schedule index is still 0 or more. Otherwise it returns
	/// a random element other than the current levelElement.
	/// </summary>
	public LevelElement searchSurplusMap(LevelElement levelElement)
	{

		bool isAvailable = false;

		switch (levelElement)
		{
			case LevelElement.forest:
				if (myGame.ruleModule.indexScheduleForest >= 0)
				{
					isAvailable = true;
				}
				break;
			case LevelElement.ice:
				if (myGame.ruleModule.indexScheduleIce >= 0)
				{
					isAvailable = true;
				}
				break;
			case LevelElement.rock:
				if (myGame.ruleModule.indexScheduleRock >= 0)
				{
					isAvailable = true;
				}
				break;
		}

		if (isAvailable)
		{
			return levelElement;
		}
		else //选择其他地图元素类型
		{
			return searchSurplusMap();
		}
	}
	#endregion

	// room/trim/

	#region delegate room
	private void performRoute()
	{
		// With a trim object, up to four players and no maze, the lava is raised straight to 5296,
		// the same cap at which updateLevel stops itself.
		if (!string.IsNullOrEmpty(trimObj) && myGame.playerInfos.Length <= 4 && trimObj != "maze")
		{

			this.lavaLevel = this.lavaLevelBase = 5296;
			ushort fillWallTile = levelData != null ? levelData.fillWallTile : (ushort)1;
			myGame.mapLevel.updateLavaLevel(this.lavaLevel, trimObj == "lava", fillWallTile);

		}

		// Route timeline: the camera shakes for 4.5 seconds, the screen fades to black at 4.25,
		// and at 4.5 the server opens the route while every screen fades back.
		this.roundState = ROUND_STATE_ROUTE;
		BlackMask bs = ui.getUI<BlackMask>("BlackMask");
		camf.shake(4.5f, 20f, 0.0125f);

		invoke(delegate {
			bs.fadeIn(0.25f, Color.black);
		}, 4.25f, 0f);
		invoke(delegate {
			if (isServer)
			{
				routeOpenLevel();
			}
			bs.fadeOut(0.25f);
		}, 4.5f, 0f);
		
	}

	/// <summary>
	/// Skipped for level 255. The showRoute argument is 30 for a maze, 23 with five or more
	/// players, and 19 otherwise or without a trim object.
	/// </summary>
	public void routeOpenLevel()
	{
		
		if (currLevel != 255)
		{
			if (!string.IsNullOrEmpty(levelData.trimObj))
			{
				if(trimObj == "maze")
                {
					myGame.mapLevel.showRoute(30);
				}
                else if (myGame.playerInfos.Length >= 5)
				{
					myGame.mapLevel.showRoute(23);
				}
				else
				{
					myGame.mapLevel.showRoute(19);
				}
			}
			else
			{
				myGame.mapLevel.showRoute(19);
			}
		}

		if (!isLastRound())
		{

			// After 0.2 seconds each TeleportBackShop, in shuffled order, gets a stageDoor 3 units
			// below it showing the shop's element. All doors lead to a boss stage when bossRate is
			// nonzero.
			invoke(delegate {

				List<TeleportBackShop> _teleportBackShopList = new List<TeleportBackShop>();

				foreach (var _entity in myGame.world.allEntList)
				{
					if (_entity is TeleportBackShop)
					{
						_teleportBackShopList.Add(_entity as TeleportBackShop);
					}
				}

				MyUtility.shuffle(_teleportBackShopList);
				for (int i = 0; i < _teleportBackShopList.Count; i++)
				{
					TeleportBackShop _teleportBackShop = _teleportBackShopList[i];

					byte _levelElement = 0;
					if (bossRate != 0)
					{
						_teleportBackShop.nextStasgeIsBoss = true;
						_levelElement = (byte)_teleportBackShop.levelElement;
					}
					else
					{
						_teleportBackShop.nextStasgeIsBoss = false;
						_levelElement = (byte)_teleportBackShop.levelElement;
					}
					
					// 门 传送 
					Vector2 pos = _teleportBackShop.pos;
					pos.y -= 3;
					Entity doorEntity = myGame.entityFactory.create("stageDoor", pos, 0, true);
					if (doorEntity is Door)
					{
						Door doorView = doorEntity as Door;
						doorView.setViewSelect(_levelElement);
						doorView.onSetDoorElement(_levelElement);
					}
				}

			}, 0.2f, 0f);
		}

	}
	#endregion sup

	#region delegate
	public void routeTeleplot(LevelElement levelElement, bool nextStasgeIsBoss)
	{
		CallRpc_routeTeleplot(levelElement, nextStasgeIsBoss);
	}

	
	public void CallRpc_routeTeleplot(LevelElement levelElement, bool nextStasgeIsBoss) { Rpc_routeTeleplot(levelElement, nextStasgeIsBoss); }
	[ClientRpc]
	public void Rpc_routeTeleplot(LevelElement levelElement, bool nextStasgeIsBoss)
	{
		// On the server the 22-second key fallback is cancelled and the chosen element is appended
		// to levelElementRecord.
		if (isServer)
		{
			cancelInvoke(allPlayerGotKey);
			// memory levelElementRecord
			levelElementRecord.Add(levelElement);
		}

		this.levelElement = levelElement;
		this.nextStasgeIsBoss = nextStasgeIsBoss;
		// ui show
		RoundResultUI roundResultUI = ui.getUI<RoundResultUI>();
		// roundIndex was already advanced in Rpc_roundEnd, so roundIndex − 1 is the round just
		// played.
		roundResultUI.refreshRank(roundIndex - 1);
		roundResultUI.show();
		ui.showInGameUI(false);
		RankUI rankUI = ui.getUI<RankUI>();
		rankUI.hide();

		for (int i = 0; i < playerInfos.Length; i++)
		{
			PlayerInfo playerInfo = playerInfos[i];
			// The server calls teleportHide with 8 seconds on each player; every player is
			// unlocked and only the local player hears the stairs sound.
			if (isServer)
			{
				playerInfo.ent.teleportHide(8f, false);
			}
			playerInfo.ent.isLockControl = false;
			if(playerInfo.ent.isSelf)
			{
				SoundRequest req = new SoundRequest();
				req.name = "system_downstair";
				soundMod.play(req);
			}

		}
		
		myGame.onSwtichScene();

		performGotoMarket();
	}

	/// <summary>
	/// Fades to black after 3 seconds, with a roar before a boss stage. The server opens the market
	/// after 4 seconds, so the timeline runs on every peer but only the server moves on.
	/// </summary>
	private void performGotoMarket()
	{
		BlackMask bs = ui.getUI<BlackMask>("BlackMask");
		invoke(delegate {
			bs.fadeIn(0.5f, Color.black);

			if (nextStasgeIsBoss)
			{
				SoundRequest req = new SoundRequest();
				req.name = "char_dragon_roar02";
				soundMod.play(req);
			}
		}, 3f, 0f);
		if (isServer)
		{
			invoke(gotoMarket, 4f, 0f);
		}
	}

	#endregion

	#region end

	/// <summary>
	/// Both endings share a camera build-up: shakes of strength 10 to 16 every 0.5 seconds, then a
	/// strong shake at 2 seconds with a white flash for an escape or a black one otherwise. An
	/// escape shows the ending with tempVictory's name at 6 seconds. Otherwise, at 6 seconds every
	/// player is killed with no revival and flown near the center, the camera pans 6 units across,
	/// the screen turns black at 9.5, and the unnamed ending shows at 10. Both finish with endGame.
	/// </summary>
	private void performEnding(bool hasEscaper)
	{

		ui.getUI<QuestTipUI>().clearTip();
        ui.getUI<TutorBobTipUI>().clear();

		BlackMask bs = ui.getUI<BlackMask>("BlackMask");
		if (hasEscaper)
		{
            
			camf.shake(0.8f, 10f, 0.025f);
			invoke(delegate{
			    camf.shake(0.8f, 12f, 0.025f);
			}, 0.5f, 0f);
			invoke(delegate{
			    camf.shake(0.8f, 14f, 0.025f);
			}, 1f, 0f);
			invoke(delegate{
			    camf.shake(0.8f, 16f, 0.025f);
			}, 1.5f, 0);
			invoke(delegate{
		        camf.shake(2.5f, 25f, 0.025f);
		        bs.flickerIn(Color.white);
		    }, 2f, 0f);

			invoke(delegate
			{
				// the win player to news
				EndingCheck endingCheck = ui.getUI<EndingCheck>();
				endingCheck.show();

				bs.gradual(1f, Color.black);

				endingCheck.setText(endResult, tempVictory.playerInfo.userName);

				endGame();
			}, 6f, 0);
		}
		else
		{
			
			camf.shake(0.8f, 10f, 0.025f);
			invoke(delegate{
			    camf.shake(0.8f, 12f, 0.025f);
			}, 0.5f, 0f);
			invoke(delegate{
			    camf.shake(0.8f, 14f, 0.025f);
			}, 1f, 0f);
			invoke(delegate{
			    camf.shake(0.8f, 16f, 0.025f);
			}, 1.5f, 0);
			invoke(delegate{
		        camf.shake(2.5f, 25f, 0.025f);
		        bs.flickerIn(Color.black);
		    }, 2f, 0f);

			invoke(delegate
			{
				for (int i = 0; i < playerInfos.Length; i++)
				{
					playerInfos[i].ent.revivalTime = 0;

					// to die
					playerInfos[i].ent.hp = 0;
					if (isServer)
					{
						playerInfos[i].ent.dead();
					}

					// to negetive
					if (isServer)
					{
						Vector2 pos = new Vector2(Map.CENTER.x, Map.CENTER.y) + MyUtility.getRandomVector2(2);
						playerInfos[i].ent.flyTo(pos, true);
					}
				}

				Vector2 sPos = new Vector2(Map.CENTER.x, Map.CENTER.y) + new Vector2(-3f, 0);
				Vector2 fPos = new Vector2(Map.CENTER.x, Map.CENTER.y) + new Vector2(3f, 0);
				camf.moveTo(sPos, fPos, 0.3f);
				bs.gradual(3f, new Color(0.008F,0.02F,0.13f,0.78f));
			}, 6f, 0f);

			invoke(delegate {
		        
		        bs.gradual(1, Color.black);
		    }, 9.5f, 0f);

			invoke(delegate
			{
				// the win player to news
				EndingCheck endingCheck = ui.getUI<EndingCheck>();
				endingCheck.show();


				endingCheck.setText(endResult, string.Empty);

				endGame();
			}, 10f, 0);
		}


	}
	private void endGame()
	{

		// Only the server loads LobbyScene.
		if (isServer)
		{
			SceneManager.LoadScene("LobbyScene");
		}
	}

	/// <summary>
	/// True from the round whose index is roundCount − 1, such as index 3 of 4, or from the start
	/// when a 255 test level is first in the forest schedule.
	/// </summary>
	public bool isLastRound()
	{
		return roundIndex >= roundCount - 1 || levelScheduleForest[0] == 255;
	}

    /// <summary>
    /// Clears the in-game mask, fades the black mask out over 1 second and unlocks every player.
    /// </summary>
    public void onRankResultDone()
    {

        ui.showInGameUI(true);
        BlackMask blackMask = ui.getUI<BlackMask>("InGameMask");
        blackMask.setColor(new Color(0,0,0,0));

        BlackMask blackMaskA = ui.getUI<BlackMask>("BlackMask");
        blackMaskA.fadeOut(1f);

        myGame.isLockControl = false;
        for (int i = 0; i < playerInfos.Length; i++)
        {
            playerInfos[i].ent.isLockControl = false;
        }
    }

	#endregion

    #region setup

    /// <summary>
    /// Only the server loads the map. For 255 it picks one of three level names at random, and
    /// every peer clears trimObj.
    /// </summary>
    public void setupLevel()
	{
		if (currLevel == 255)
		{
			if (isServer)
			{
				int index = MyUtility.random(0, 3);
				if(index == 0)
				{
					myGame.mapLevel.setupLevel(MapLevel.levelName[30], true);
                }
                else if(index == 1)
                {
					myGame.mapLevel.setupLevel(MapLevel.levelName[35], true);
                }
                else
                {
					myGame.mapLevel.setupLevel(MapLevel.levelName[47], true);
				}
			}
			trimObj = null;
		}
		else
		{
			if (isServer)
			{
				myGame.mapLevel.setupLevel(MapLevel.levelName[currLevel], true);
			}
		}
		
	}

	/// <summary>
	/// Applies a loaded level on this peer: it picks the round length, places players, starts the
	/// intro drama, starts the lava updater and gathers spawn areas. Noob levels get −1 (no timer)
	/// and the last round 300. The solo-robot tutor gets 90. Other levels get 90 for up to two
	/// players, 118.8 for three and 180 for more.
	/// </summary>
	public void onSetLevel(MapLevelData levelData)
	{
		this.levelData = levelData;
		this.isReviveMode = true;
        this.isReviveTeleplot = true;

		// Seeds timeCount with the previous roundTime; every branch below overwrites both values.
		this.timeCount = roundTime;
		
		RankUI rankUI = ui.getUI<RankUI>();
		FragmentTipUI fragmentUI = ui.getUI<FragmentTipUI>();
		// 区别取值
		if (levelData.rankType == RankType.noob)
		{
			this.timeCount = roundTime = -1;
			rankUI.hide();
			fragmentUI.show();
		}
		else if (levelData.rankType == RankType.lastRound)
		{            
            timeCount = roundTime = ROUNDFINAL_TIME_LMITE;
			rankUI.hide();
			fragmentUI.show();
		}
		else if (myApp.gameMode == GameMode.tutorSoloRobot)
		{
			rankUI.show();
			fragmentUI.hide();
			this.timeCount = roundTime = 90;
		}
		else
		{
			rankUI.show();
			fragmentUI.hide();
			
			int length = playerInfos.Length;
			if (length <= 2)
			{
				this.timeCount = roundTime = 90;
			}
			else if (length <= 3)
			{
                this.timeCount = roundTime = 118.8f;
			}
			else
			{
				this.timeCount = roundTime = ROUND_TIME_LMITE;
			}
		}
		
		// Starting lava level; updateLevel adds one step for each 0.3 seconds of elapsed round
		// time.
		lavaLevelBase = 4876;

		placePlayers();
		startDrama(levelData.drama);

		this.trimObj = levelData.trimObj;
		// Lava rises only with a trim object, at most four players and no maze, the same test
		// performRoute uses.
		if (!string.IsNullOrEmpty(levelData.trimObj) && myGame.playerInfos.Length <= 4 && trimObj != "maze")
		{
			invoke(updateLevel, this.lavaLevelRate, this.lavaLevelRate);
		}


		// for autoCreate monster and box
		monsterAreaList.Clear();
        
		// On the last round, spawns are kept inside the rects named area0 to area9, and a missing
		// name (default Rect) is skipped. Other levels leave the list empty, so spawns use plain
		// safePos.
		if (levelData.rankType == RankType.lastRound)
		{
			for (int i = 0; i < 10; i++)
			{
				Rect area = levelData.getRect("area" + i);
				if (area != default(Rect))
				{
					monsterAreaList.Add(area);
				}
			}
		}

		myGame.tutorLevel.onSetLevel(levelData);

		// In tutor mode the server broadcasts its timeCount every 15 seconds; roundEnd cancels
		// this.
		if (isServer && myApp.gameMode == GameMode.tutor)
		{

			invoke(invokeTimeCount, 15, 15);
		}
	}

	/// <summary>
	/// Server-only. Shuffled startPoint entities are reused round-robin, so 5 players on 3 points
	/// use points 0, 1, 2, 0, 1.
	/// </summary>
	private void placePlayers()
	{

		if (isServer)
		{
			List<Entity> startPointList = myGame.world.getEntitys("startPoint");

			MyUtility.shuffle(startPointList);
			if (startPointList.Count > 0)
			{
                int index = 0;
				for (int i = 0; i < playerInfos.Length; i++)
				{

					Vector2 pos = startPointList[index].pos;
					playerInfos[i].ent.flyTo(pos, false);
					index++;
					if (index >= startPointList.Count)
					{
						index = 0;
                    }
                    
				}
			}
            else
            {
                // 获取玩家出生点

				if(levelData.rankType == RankType.bossScore)
                {
					// Boss levels without start points put the summoner 5 units above the center.
					// The others stand on the same circle from 90 + 180/n degrees on, so 4 active
					// players give 135, 180 and 225.
					Vector2 valVec = Vector2.up * 5f;
					float angle = ROUND_TIME_LMITE / myGame.activePlayerCount;
					int playerIdex = 0;
					for(int i = 0; i < playerInfos.Length; i++)
					{
						if(playerInfos[i].ent.hasBuff("bossAward_summoner"))
						{
							Vector2 partPos = Quaternion.Euler(0, 0, 0) * valVec;
							playerInfos[i].ent.flyTo(Map.CENTER + partPos, false);
						}
						else
                        {
							Vector2 partPos = Quaternion.Euler(0, 0, 90 + angle * (playerIdex + 1)) * valVec;
							playerInfos[i].ent.flyTo(Map.CENTER + partPos, false);
							playerIdex++;
						}
					}
                }
                else if(levelData.rankType == RankType.lastRound)
                {
					for(int i = 0; i < playerInfos.Length; i++)
					{
						Vector2 pos = new Vector2(Map.CENTER.x, Map.CENTER.y) + MyUtility.getRandomVector2(20);
						playerInfos[i].ent.flyTo(pos, false);
					}
                }
                else
                {
					// Default ring of radius 6 with players 360/n degrees apart, starting straight
					// up; 4 players stand at 0, 90, 180 and 270.
					Vector2 valVec = Vector2.up * 6f;
					float angle = 360f / myGame.activePlayerCount;
					int playerIdex = 0;
					for(int i = 0; i < playerInfos.Length; i++)
					{
						Vector2 partPos = Quaternion.Euler (0, 0, angle * playerIdex) * valVec;
						playerInfos[i].ent.flyTo(Map.CENTER + partPos, false);
						playerIdex++;
					}

                }

				
            }
		}
	}

	/// <summary>
	/// Every path ends in dramaEnd, which the server follows with roundStart. No drama ends at
	/// once. Normal ends after 1 second with the camera held at the center. Goddess ends after 6
	/// seconds, with a protection buff on the local player at 4.5. Boss ends after 5 seconds.
	/// </summary>
	public void startDrama(int dramaIndex)
	{
		
		BlackMask bs = ui.getUI<BlackMask>("BlackMask");
		bs.fadeOut(0.5f);

		if (dramaIndex == DRAMA_NONE)
		{
			dramaEnd();

		}
		else if (dramaIndex == DRAMA_NORMAL)
		{
			camf.jumpToPos(Map.CENTER);
			camf.enabled = false;
			invoke(dramaEnd, 1f);
		}
		else if (dramaIndex == DRAMA_GODDESS)
		{
			WaterWell ww = myGame.world.getEntity<WaterWell>();
			ww.onDramaStart();
			camf.jumpToPos(Map.CENTER);
			camf.enabled = false;
			invoke(delegate {
				camf.enabled = true;
				// set attack immunity !!
				Buff buff = myGame.buffModule.createBuff("drama_protectBuff");
				myGame.player.addBuff(buff);
			}, 4.5f, 0f);
			invoke(dramaEnd, 6f, 0f);
		}
		else if (dramaIndex == DRAMA_BOSS)
		{
			Entity dramaDragon = null;
			DramaHero dramaHero = null;
			byte heroIndex = 0;
            
			QuestTipUI questTipUI = ui.getUI<QuestTipUI>();
			// The server creates the drama hero and takes the hero index of the first summoner in
			// rank order, or 0 if there is none.
			if(isServer)
			{
				Vector2 pos = Map.CENTER + new Vector2(-0.3f, 3f);
				dramaHero = myGame.entityFactory.create("dramaHero", pos, 0, true) as DramaHero;
                // 寻找召唤了boss的玩家
				int length = playerInfos.Length;
				for (int i = 0; i < length; i++)
				{ 
					Player player =  rankList[i].ent;
					if (player != null && player.hasBuff("bossAward_summoner"))
					{
						heroIndex = (byte)player.heroData.index;
						break;
					}
				}
			}
			if(myApp.tutorModule.underBossTipLimitLevel())
			{
				questTipUI.clearTip();
				questTipUI.triggerUI("ui_loaddingTip_bossLevel_desc", -1, true, false);
			}

			camf.jumpToPos(Map.CENTER + new Vector2(0, 2));
			camf.enabled = false;
            // 创建并调整
			if(isServer)
			{
				// 创建角色
				
				invoke(delegate {
					// 0.1 seconds later the drama hero gets the summoner's hero index and the
					// summon buff of the element.
					Buff buff = null;
					dramaHero.setHeroIndex(heroIndex);
					switch (levelElement)
					{
						case LevelElement.forest:
							buff = myGame.buffModule.createBuff("boss_summonWind");
							break;
						case LevelElement.ice:
							buff = myGame.buffModule.createBuff("boss_summonIce");
							break;
						case LevelElement.rock:
							buff = myGame.buffModule.createBuff("boss_summonFire");
							break;
					}
					dramaHero.addBuff(buff);
				}, 0.1f, 0f);
			}
			// At 1.5 seconds the server spawns the element's dragon and points the camera at it;
			// every peer plays the roar.
			invoke(delegate {
				if(isServer)
				{
					string dramaEntityName = null;
					switch (levelElement)
					{
						case LevelElement.forest:
							dramaEntityName = "dramaWindDragon";
							break;
						case LevelElement.ice:
							dramaEntityName = "dramaIceDragon";
							break;
						case LevelElement.rock:
							dramaEntityName = "dramaDragon";
							break;
					}
					dramaDragon = myGame.entityFactory.create(dramaEntityName, Map.CENTER, 0, true);
					camf.enabled = true;
					camf.target = dramaDragon;
				}

				string str = "char_dragon_roar02";

				SoundRequest request = new SoundRequest();
				request.name = str;
				soundMod.play(request);
			}, 1.5f, 0f);
			invoke(delegate {
				bs.fadeIn(0.5f, UnityEngine.Color.black);
			}, 4.5f, 0f);
			// 在屏幕黑色盖面后销毁
			invoke(delegate {
				// The delegates capture the locals dramaDragon and dramaHero, so this 5-second
				// callback sees the objects assigned in the earlier ones. Both exist only on the
				// server, hence the check.
				if(isServer)
				{
					dramaDragon.destroy();
					dramaHero.destroy();
				}
				questTipUI.clearTip();
				dramaEnd();
			}, 5f, 0f);
			invoke(delegate {
				bs.fadeOut(0.5f);
			}, 5.5f, 0f);

		}
	}

	private void dramaEnd()
	{
		camf.target = myGame.player;
		camf.enabled = true;
		if (isServer)
		{
			invoke(delegate {
				roundStart();
			}, 1f, 0f);
		}
	}

	/// <summary>
	///  随着时间增加，加水面积
	/// </summary>
	private void updateLevel()
	{
		// Level = base + elapsed / 0.3, where elapsed is 180 − timeCount. A full 180-second round
		// starts at 4876 and reaches the 5296 cap after 126 seconds (420 steps), when the updater
		// cancels itself. A 90-second round starts at 5176.
		this.lavaLevel = this.lavaLevelBase + (int)((ROUND_TIME_LMITE - timeCount) / lavaLevelRate);
		// 小于熔炉最大值前一直刷新
		if (this.lavaLevel >= 5296)
		{
			cancelInvoke(updateLevel);
			return;
		}
		ushort fillWallTile = levelData != null ? levelData.fillWallTile : (ushort)1;
		myGame.mapLevel.updateLavaLevel(this.lavaLevel, trimObj == "lava", fillWallTile);
	}

	/// <summary>
	/// Descending comparer for Array.Sort. hpFactor ranks by hp fraction minus sortFloatValue,
	/// killScore by kills plus that same term, and bossScore by bossScore. Any other rank type
	/// compares equal.
	/// </summary>
	private int sortRank(PlayerInfo a, PlayerInfo b)
	{

		Player aEnt = a.ent;
		Player bEnt = b.ent;

		if (levelData.rankType == RankType.hpFactor)
		{
			float aScore = aEnt.hp / aEnt.hpMax - a.sortFloatValue;
			float bScore = bEnt.hp / bEnt.hpMax - b.sortFloatValue;
			return -aScore.CompareTo(bScore);
		}
		else if (levelData.rankType == RankType.killScore)
		{

			float aScore = aEnt.killScore + (aEnt.hp / aEnt.hpMax - a.sortFloatValue);
			float bScore = bEnt.killScore + (bEnt.hp / bEnt.hpMax - b.sortFloatValue);

			return -aScore.CompareTo(bScore);
		}
		else if (levelData.rankType == RankType.bossScore)
		{

			float aScore = aEnt.bossScore;
			float bScore = bEnt.bossScore;
			
			return -aScore.CompareTo(bScore);
		}

		return 0;
	}

	/// <summary>
	/// Spawns one jellyfish into the first empty slot when fewer than jellyCountLimit are live and
	/// more than a third of the round remains. In a 180-second round, spawning stops once timeCount
	/// reaches 60.
	/// </summary>
	private void createJelly()
	{
		int jellyNum = 0;	// 生成出的数量
 		int id = -1;
		float passTime = roundTime / 3;
		for (int i = 0; i < jellyArr.Length; i++)
		{
			if (jellyArr[i] != null)
			{
				jellyNum++;
			}
		}
		if (jellyNum < jellyCountLimit && timeCount > passTime)
        {
			for (int i = 0; i < jellyArr.Length; i++)
			{
				if (jellyArr[i] == null)
				{
					id = i;
					break;
				}
			}
			if (id < 0)
			{
				return;
			}

			Entity ent;
            Vector2 pos;
            Rect rect = default(Rect);
			// Without spawn areas any safePos point is used. With areas, one is chosen at random
			// and also becomes the jellyfish's move area.
			if (this.monsterAreaList.Count == 0)
			{
				pos = myGame.mapModule.safePos();	// 万不得已取防水面积
			}
            else
            {
                Rect area = this.monsterAreaList[MyUtility.random(0, this.monsterAreaList.Count)];
				pos = myGame.mapModule.safePos(default(Vector2), 0f, 0f, area);
                rect = area;
			}
			ent = myGame.entityFactory.create("jellyFish", pos, 0, true);
			if (rect != default(Rect) && ent is Jellyfish)
			{
				Jellyfish jellyfish = ent as Jellyfish;
				jellyfish.NetworkmoveArea = rect;
			}

			jellyArr[id] = ent;
		}
	}

	private void createMouse()
	{
		int id = -1;
		int mouseNum = 0;	// 生成出的数量
		float passTime = roundTime / 3;
		for (int i = 0; i < mouseArr.Length; i++)
		{
			if (mouseArr[i] != null)
			{
				mouseNum ++;
			}
		}
		if (mouseNum < mouseCountLimit && timeCount > passTime)
        {

			for (int i = 0; i < mouseArr.Length; i++)
			{
				if (mouseArr[i] == null)
				{
					id = i;
					break;
				}
			}

			if (id < 0)
			{
				return;
			}

			// 随机池中随机产生
			string mouseName = "mouse";
			// Once per round, a roll below 0.15 turns this spawn into a gold mouse.
			if (canPickMouseGold)
			{
				float value = MyUtility.random(0f, 1f);
				if (value < 0.15f)
				{
					mouseName = "mouseGold";
					canPickMouseGold = false;
				}
			}

			Entity ent;
            Vector2 pos;
            Rect rect = default(Rect);
			if (this.monsterAreaList.Count == 0)
			{
				pos = myGame.mapModule.safePos();
			}
            else
            {
                Rect area = this.monsterAreaList[MyUtility.random(0, this.monsterAreaList.Count)];
				pos = myGame.mapModule.safePos(default(Vector2), 0f, 0f, area);
				// 切换了areaRect
				rect = area;
			}

			ent = myGame.entityFactory.create(mouseName, pos, 0, true) as Jellyfish;
			// 加入弹跳区域
			if (rect != default(Rect) && ent is Jellyfish)
			{
				Jellyfish jellyfish = ent as Jellyfish;
				jellyfish.NetworkmoveArea = rect;
			}

			mouseArr[id] = ent;
		}
	}

	/// <summary>
	/// Builds box contents. First come four food items from MyUtility.random(0, 11): below 4 gives
	/// cheese, below 8 bread, otherwise meat. From six rounds on, three lottery items follow. Then
	/// come one random leaf and one red and one blue leaf.
	/// </summary>
	public ItemInfo[] createBoxInfo()
	{

		List<ItemInfo> _list = new List<ItemInfo>();
		ItemInfo item = null;

		int index = 0;
		for (int i = 0; i < 4; i++)
		{
			index = MyUtility.random(0, 11);
			if (index < 4)
			{
				item = myGame.itemModule.create("cheese");
			}
			else if (index < 8)
			{
				item = myGame.itemModule.create("bread");
			}
			else
			{
				item = myGame.itemModule.create("meat");
			}
			_list.Add(item);
		}
		// The table covers roundCount 6 to 10. Each of three lotteries adds cheese when its roll
		// is below table[roundCount − 6] × 0.5, which is 0.59 for six rounds; a failed lottery
		// adds the most recently created item again.
		if(this.roundCount >= 6){

			float[] cheesePlusValueArr = new float[]{ 1.18f, 1.88f, 2.36f, 2.69f, 2.95f };
			
			float lotteryRateMax = 1.5f;
			float value = cheesePlusValueArr[this.roundCount - 6] * lotteryRateMax / 3;
			for (int i = 0; i < 3; i++)
			{
				float lotteryValue = MyUtility.random(0f, 1f);
				if (lotteryValue < value)
				{
					item = myGame.itemModule.create("cheese");
				}
				_list.Add(item);
			}
		}


		for (int i = 0; i < 1; i++)
		{
			index = MyUtility.random(0, 2);
			string leafName = null;
			switch (index)
			{
				case 0:
					leafName = "redLeaf";
					break;
				case 1:
					leafName = "blueLeaf";
					break;
			}
			item = myGame.itemModule.create(leafName);
			_list.Add(item);
		}



		item = myGame.itemModule.create("redLeaf");
        _list.Add(item);

		item = myGame.itemModule.create("blueLeaf");
        _list.Add(item);

		return _list.ToArray();
	}

	private void addBoxQueue()
	{
		boxTempQueneNum++;
	}
    
	/// <summary>
	/// Places one queued box in the first free slot among the first boxLimit. The box goes at a
	/// rounded safePos point, inside a random spawn area when there are any, as an obstacle filled
	/// by createBoxInfo. Without a queued box or a free slot it waits for the next tick.
	/// </summary>
	private void createBox()
	{
        
		if (boxTempQueneNum <= 0)
		{
			return;
		}

		int idVal = -1;

		// 找id
		for (int i = 0; i < boxLimit; i++)
		{
			if (boxes[i] == null)
			{
				idVal = i;
				break;
			}
		}
        
		if (idVal < 0)
		{
			return;
		}
        
		Vector2 pos;
        
		if (this.monsterAreaList.Count == 0)
		{
			pos = myGame.mapModule.safePos(default(Vector2), 0f, 0f, default(Rect), true);	// 万不得已取防水面积
		}
		else
		{
			Rect area = this.monsterAreaList[MyUtility.random(0, this.monsterAreaList.Count)];
			pos = myGame.mapModule.safePos(default(Vector2), 0f, 0f, area, true);
            
		}
		pos = MyUtility.round(pos);
		StorageBox box = myGame.entityFactory.create("storageBox", pos, 0, true) as StorageBox;
		box.NetworkobsType = ObsType.obstacle;
		box.addItemInfos(createBoxInfo());

		boxes[idVal] = box;
		// queneNum--
		if (boxTempQueneNum > 0)
		{
			boxTempQueneNum--;
		}


	}

    
	#endregion

	#region heroFragment

	// server
	public void setHeroFragmentOwner(short index, Entity owner)
	{
		// Only the server reports owners, and only during battle.
		if (isNotServer)
		{
			return;
		}
		if (roundState == ROUND_STATE_BATTLE)
		{
			CallRpc_setHeroFragmentOwner(index, owner.gameObject);

		}

	}

	public void CallRpc_setHeroFragmentOwner(short index, GameObject ownerObj) { Rpc_setHeroFragmentOwner(index, ownerObj); }
	[ClientRpc]
	private void Rpc_setHeroFragmentOwner(short index, GameObject ownerObj)
	{

		Entity owner = ownerObj.GetComponent<Entity>();
		
		HeroFragmentInfo info;
		// The first report for a fragment creates its entry.
		if (!heroFragmentDic.TryGetValue(index, out info))
		{
			info = new HeroFragmentInfo();
			heroFragmentDic.Add(index, info);
		}

		if (info.owner != owner)
		{

			CompassUI compassUI = ui.getUI<CompassUI>();
			if (info.point)
			{
				compassUI.removePoint(info.point);
			}

			info.owner = owner;

			// A compass point is shown only for the local player's own fragment (index equals
			// playerIndex) while someone else holds it; getting it back removes the point.
			if(owner != myGame.player && index == myGame.player.playerIndex)
			{
				
				info.point = compassUI.addPoint(info.owner);

			}

		}
	}

	/// <summary>
	/// Owner and compass marker for one hero fragment, kept in heroFragmentDic.
	/// </summary>
	public class HeroFragmentInfo
	{
		public Entity owner;
		public CompassPoint point;

	}

	#endregion


	#region count invoke
	private void invokeTimeCount()
	{
		// Tutor-mode repeating sync that sends the server's countdown to all peers.
		CallRpc_synTimeCount(timeCount);
	}

	public void CallRpc_synTimeCount(float synTimeCount) { Rpc_synTimeCount(synTimeCount); }
	[ClientRpc]
	private void Rpc_synTimeCount(float synTimeCount)
	{
		// The server keeps its own countdown; only clients overwrite theirs.
		if (!isServer)
		{
			timeCount = synTimeCount;
		}
	}
	#endregion

	#region delegateTest

	private void ml()
	{
		soundMod.play(new SoundRequest("system_downstair"));
    }
	#endregion

	#endregion after
}
