/*
 * Holds the map and stage table parsed from tab-separated text, and in static state tracks the
 * current map, the furthest unlocked map, and each map's current and furthest unlocked stage. Load
 * must run first, since every static member reads the list it builds; LoadChallengeableMapStages
 * then restores saved progress. Play picks a map with SetCurrentMap and a stage through
 * CurrentStageIndex. ClearCurrentStage moves the unlock frontier forward only when the cleared
 * stage sits on that frontier, and SaveChallengeableMapStages writes each map's frontier back out
 * as one comma-separated row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ScottGarland;
using UnityEngine;

public class DataMap
{
    /// <summary>
    /// One stage row; every field is parsed in the constructor, so a malformed number throws here
    /// and aborts the whole Load.
    /// </summary>
    public class DataStage
    {
        public readonly int id;
        public readonly int index;

        public readonly BigInteger boxHp;
        /// <summary>
        /// Count of boxes per box kind, ten kinds in constructor order; the spawner uses the slot
        /// number as the object pool index.
        /// </summary>
        public readonly int[] boxNum = new int[10];
        public readonly long coin;

        public readonly string type;
        public readonly int cash;

        public readonly int time;

        public readonly BigInteger exp;

        public DataStage(string id, string index, string boxHp, string boxNum, string middleboxNum, string bigboxNum, string blackboxNum, string genboxNum, string ballboxNum, string redboxNum, string blueboxNum, string superbigboxNum, string bigblackboxNum, string coin, string type, string cash, string time, string exp)
        {
            this.id = int.Parse(id);
            this.index = int.Parse(index);

            this.boxHp = new BigInteger(boxHp);
            this.coin = long.Parse(coin);
            this.boxNum[0] = int.Parse(boxNum);
            this.boxNum[1] = int.Parse(middleboxNum);
            this.boxNum[2] = int.Parse(bigboxNum);
            this.boxNum[3] = int.Parse(blackboxNum);
            this.boxNum[4] = int.Parse(genboxNum);
            this.boxNum[5] = int.Parse(ballboxNum);
            this.boxNum[6] = int.Parse(redboxNum);
            this.boxNum[7] = int.Parse(blueboxNum);
            this.boxNum[8] = int.Parse(superbigboxNum);
            this.boxNum[9] = int.Parse(bigblackboxNum);
            this.type = type;
            this.cash = int.Parse(cash);
            this.time = int.Parse(time);
            this.exp = new BigInteger(exp);
        }

    }

    public readonly int index;
    public readonly string name;
    public readonly List<DataStage> stages;
    public readonly Color color;
    /// <summary>
    /// ChallengeStageIndex is the furthest stage unlocked on this map; CurrentStageIndex is the
    /// stage being played or picked.
    /// </summary>
    public int ChallengeStageIndex;
    public int CurrentStageIndex;

    static int challengeableMapIndex;
    static int curentMapIndex;

    static List<DataMap> _list = null;

    DataMap(int index, string name, string colorHex)
    {
        this.index = index;
        this.name = name;
        ColorUtility.TryParseHtmlString(colorHex, out color);

        stages = new List<DataStage>();
    }

    public DataStage CurrentStage
    {
        get
        {
            // Clamped to the last stage, so the index may run past the end after NextStage: with 5
            // stages and CurrentStageIndex 7 this returns stages[4].
            return stages[Mathf.Min(CurrentStageIndex, stages.Count - 1)];
        }
    }
    public DataStage ChallengeableStage
    {
        get
        {
            return stages[ChallengeStageIndex];
        }
    }


    public static int SumBestStageLevel
    {
        get
        {
            int level = 0;
            // Adds up every map's frontier stage index, e.g. frontiers 4, 2 and 0 give 6.
            for (int i = 0; i < _list.Count; i++)
            {
                level += GetAt(i).ChallengeStageIndex;

            }
            return level;
        }
    }

    /// <summary>
    /// Returns 다음맵 when the final stage of the frontier map is cleared, 다음스테이지 when an earlier
    /// frontier stage is cleared, and 깼던것 when a stage behind the frontier is replayed, changing
    /// nothing.
    /// </summary>
    public static ClearState ClearCurrentStage()
    {
        //처음 깬 스테이지 임
        if (isChallengeableStageEqualsCurrentStage)
        {
            //완료한 맵이 마지막이다.
            if (CurrentMap.stages.Count - 1 == CurrentMap.CurrentStageIndex)
            {
                // The setter clamps to the last map, so clearing the last map leaves the frontier
                // on it; this map's own ChallengeStageIndex is not raised here.
                ChallengeableMapIndex = CurrentMap.index + 1;
                return ClearState.다음맵;
            }
            else
            {
                CurrentMap.ChallengeStageIndex++;
                return ClearState.다음스테이지;
            }
        }
        else
        {
            return ClearState.깼던것;
        }
    }

    public static bool isLastMap
    {
        get
        {
            if (_list.Count - 1 == CurrentMap.index)
            {
                return true;
            }
            return false;
        }
    }

    public static bool isLastStage
    {
        get
        {
            if (CurrentMap.stages.Count - 1 == CurrentMap.CurrentStageIndex)
            {
                return true;
            }
            return false;
        }
    }

    public static bool isChallengeableGetMask
    {
        get
        {
            return (ChallengeableMap.index > 0);
        }
    }

    static bool isChallengeableStageEqualsCurrentStage
    {
        get
        {
            // Both checks are needed because stage indices are per map, so the same stage number
            // on another map is not the frontier.
            if (CurrentMap.index == ChallengeableMap.index && CurrentMap.CurrentStageIndex == CurrentMap.ChallengeStageIndex)
            {
                return true;
            }
            return false;
        }
    }

    public static int Count
    {
        get
        {
            return _list.Count;
        }
    }
    public static DataMap GetAt(int index)
    {
        if (index < 0)
            index = 0;
        return _list[index];
    }

    public static int ChallengeableMapIndex
    {
        get
        {
            return challengeableMapIndex;
        }
        set
        {
            challengeableMapIndex = Mathf.Min(value, _list.Count - 1);
        }
    }

    public static void LoadChallengeableMapStages(string row)
    {
        // An empty row, as for a new save, resets every map to stage 0.
        if (row.Equals(string.Empty))
        {
            for (int i = 0; i < _list.Count; i++)
            {
                GetAt(i).ChallengeStageIndex = 0;
            }
        }
        else
        {
            string[] column = row.Split(',');

            for (int i = 0; i < _list.Count; i++)
            {
                // Missing or non-numeric columns give 0 and extra columns are ignored, so the
                // empty column after the saver's trailing comma is never read.
                if (i < column.Length && int.TryParse(column[i], out int getValue))
                {
                    GetAt(i).ChallengeStageIndex = getValue;
                }
                else
                {
                    GetAt(i).ChallengeStageIndex = 0;
                }
            }
        }
    }

    public static string SaveChallengeableMapStages()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < _list.Count; i++)
        {
            // Every value is followed by a comma, so three maps at 4, 0 and 0 save as "4,0,0,".
            sb.Append(GetAt(i).ChallengeStageIndex);
            sb.Append(',');
        }
        return sb.ToString();
    }


    public static void SetCurrentMap(int index)
    {
        // Only the upper end is clamped; a negative index later falls back to map 0 through GetAt.
        curentMapIndex = Mathf.Min(index, _list.Count - 1);
    }
    public static DataMap CurrentMap
    {
        get
        {
            return GetAt(curentMapIndex);
        }
    }
    public static DataMap ChallengeableMap
    {
        get
        {
            return GetAt(challengeableMapIndex); ;
        }
    }

    public static void Load(string text)
    {
        // Parsing stops at the first empty line, and lines with fewer than two tab fields are
        // skipped.
        string[] lines = text.Split('\n');
        _list = new List<DataMap>();

        int mapIndex = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Equals(string.Empty)) break;
            string[] datas = lines[i].Split('\t');
            if (datas.Length < 2) continue;

            // A MAP line opens a new map from its name and color hex, numbering maps by their
            // order in the text.
            if (datas[0].Equals("MAP"))
            {
                DataMap map = new DataMap(mapIndex++, datas[1], datas[2]);
                _list.Add(map);
            }
            else
            {
                // Any other line is a stage row of at least 18 fields, appended to the most
                // recently opened map.
                DataStage stage = new DataStage(datas[0], datas[1], datas[2], datas[3], datas[4], datas[5], datas[6], datas[7], datas[8], datas[9], datas[10], datas[11], datas[12], datas[13], datas[14], datas[15], datas[16], datas[17]);
                _list[mapIndex - 1].stages.Add(stage);
            }
        }
    }
}
