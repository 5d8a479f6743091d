/*
 * Snapshots the finished game's results and reports a compact per-player summary over HTTP. setup
 * copies references from the medal and rule modules into fields, and clear drops them.
 * sendAnalysis reads myGame directly rather than those fields: for each human player it encodes
 * one hex digit per round and four hex digits per distinct purchase, joins them with '^' and
 * requests the analysis URL with the record appended.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EndGameRecord : ModuleBase
{
    public bool hasEscaper;
    public int escaper;
    public PlayerInfo[] playerInfos;
    public HeroData myHeroData;

    public List<DungeonMedal> addMedals = new List<DungeonMedal>();

    public int roundCount;
    public List<PlayerInfo[]> allRankList = new List<PlayerInfo[]>();
    public MapLevelData[] levelDataList = new MapLevelData[10];
    
    public float timeCount;

    public void clear()
    {
        playerInfos = null;
        myHeroData = null;
        hasEscaper = false;
        escaper = -1;

        addMedals = null;
        
        roundCount = 0;
        allRankList = null;
        levelDataList = null;
    }

    public void setup()
    {
        // These are reference assignments of arrays and lists, so later changes in the source
        // modules show through here.
        playerInfos = myGame.playerInfos;
        myHeroData = myGame.player.heroData;

        hasEscaper = myGame.medalModule.hasEscaper;
        escaper = myGame.medalModule.escaper;
        
        addMedals = myGame.medalModule.addMedals;

        roundCount = myGame.ruleModule.roundCount;
        allRankList = myGame.ruleModule.allRankList;
        levelDataList = myGame.ruleModule.levelDataList;
        
        timeCount = myGame.ruleModule.timeCount;
    }

    public void sendAnalysis()
    {
        try
        {
            // Robots are left out; cnt sizes the per-player string array.
            int cnt = 0;
            foreach (PlayerInfo pi in myGame.playerInfos)
            {
                if (pi.isRobot) { continue; }
                cnt += 1;
            }

            string[] playerStrs = new string[cnt];
            int idx = 0;
            for (int i = 0; i < myGame.playerInfos.Length; i += 1)
            {
                PlayerInfo pi = myGame.playerInfos[i];
                if (pi.isRobot) { continue; }

                string name = pi.userName;
                int level = pi.level;
                int heroIndex = pi.heroIndex;

                string roundStr = string.Empty;
                string useStr = string.Empty;

                int count = myGame.ruleModule.roundCount;

                // One hex digit per round: 8 if this player tops that round's ranking, 4 if the
                // round ranks by boss score, plus the recorded level, e.g. first place, boss round
                // and level 2 give 14, written as E; a sum of 16 or more takes two digits.
                for (int r = 0; r < count; r += 1)
                {
                    // -- is first
                    bool isFirst = (myGame.ruleModule.allRankList[r][0] == pi);

                    // -- is bossFirst
                    bool isBossFirst = myGame.ruleModule.levelDataList[r].rankType == RankType.bossScore;

                    // -- level
                    int lvl = (int)myGame.ruleModule.levelElementRecord[r];

                    int num = (isFirst ? 8 : 0) + (isBossFirst ? 4 : 0) + lvl;

                    string encryption = num.ToString("X");

                    roundStr += encryption;
                }
                
                // -- buy records

                List<StoreGood> records = new List<StoreGood>(pi.record.buyRecords);

                // Each pass takes the first remaining record, removes it and every record with the
                // same id, scanning from the back so removals don't shift unvisited items, and
                // emits one 4-digit group; at most 100 groups are written.
                for (int i2 = 0; i2 < 100; i2 += 1)
                {
                    // -- 已无更多
                    if (records.Count == 0) { break; }
                    
                    // -- 取第一条
                    StoreGood sg = records[0];

                    int sameCount = 0;
                    // -- 整理其他相同
                    for (int j = records.Count - 1; j >= 0; j -= 1)
                    {
                        if (sg.id == records[j].id)
                        {
                            records.RemoveAt(j);
                            sameCount += 1;
                        }
                    }
                    
                    // The count is capped at 15 to fit its 4 bits.
                    if (sameCount >= 16)
                    {
                        sameCount = 15;
                    }

                    // -- find userShowIndex
                    int typeFlag = 0;
                    int showIndex = 0;

                    if (sg.goodType == StoreGoodType.food || sg.goodType == StoreGoodType.drug)
                    {
                        typeFlag = 0;
                        EntityData ed = data.getEntityData(sg.id);

                        // -- showIndex
                        showIndex = ed.itemIndex;
                    }
                    else if (sg.goodType == StoreGoodType.equip)
                    {
                        typeFlag = 1;

                        // -- 是装备
                        EntityData ed = data.getEntityData(sg.id);

                        // -- showIndex
                        showIndex = ed.itemIndex;
                    }
                    else if (sg.goodType == StoreGoodType.scroll)
                    {
                        typeFlag = 2;
                        SkillData skill = data.getSkillData(sg.id);
                        showIndex = skill.index;
                    }

                    // Bits 14-15 hold the type, 10-13 the count, 0-9 the show index, e.g.
                    // equipment bought 3 times with index 5 gives 16384 + 3072 + 5 = 19461,
                    // written as 4C05. Goods of any other type encode as type 0 with index 0.
                    int enc = (typeFlag << 14) + (sameCount << 10) + showIndex;

                    string encryption = enc.ToString("X4");

                    useStr += encryption;
                }

                playerStrs[idx] = string.Format("{0}^{1}^{2}^{3}^{4}", name, level, heroIndex, roundStr, useStr);

                idx += 1;
            }

            // The record starts with the total player count including robots, followed by each
            // human's string and a trailing '^'.
            string record = myGame.playerInfos.Length + "^";

            // -- 玩家相关数据
            for (int i = 0; i < playerStrs.Length; i += 1)
            {
                record += playerStrs[i] + "^";
            }

            string url = myApp.versionCheck.analysisURL + record;
            Debug.Log(url);
            WWW www = new WWW(url);
        }
        catch (Exception e)
        {
            // Any failure is logged and swallowed, so no summary is sent and the caller sees no
            // exception.
            Debug.LogError("sendAnalysis erro :" + e);
        }
    }
    
    public void decompress(string str)
    {
        string[] sps = str.Split('\n');

        foreach (string sp in sps)
        {
            string[] pis = sp.Split('^');

            int pisIdx = int.Parse(pis[0]);
        }
    }
}
