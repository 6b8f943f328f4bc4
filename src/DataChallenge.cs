using System.Collections.Generic;
using ScottGarland;

/// <summary>
/// The challenge levels, one row each: level, boss type, boss hit points, block hit points, box
/// limit, then the spawn interval in seconds of each block pool (0 leaves that pool off).
/// </summary>
public class DataChallenge
{
    public static int CurrentLevel = 1;
    public static int BestLevel = 0;
    /// <summary>The shop's boxes are made at the best level cleared, as DataObtainBox makes them.</summary>
    public static int BuyBoxLevel { get { return BestLevel; } }

    private readonly int type;
    private readonly BigInteger bossHp;
    private readonly BigInteger boxHp;
    private readonly int boxLimit;
    private readonly int[] boxNum;

    private static List<DataChallenge> _list = new List<DataChallenge>();

    private DataChallenge(string[] row)
    {
        type = int.Parse(row[1]);
        bossHp = new BigInteger(row[2]);
        boxHp = new BigInteger(row[3]);
        boxLimit = int.Parse(row[4]);
        boxNum = new int[row.Length - 5];
        for (int i = 0; i < boxNum.Length; i++)
            boxNum[i] = int.Parse(row[5 + i]);
    }

    public static int Count
    {
        get { return _list.Count; }
    }

    /// <summary>Levels count from 1; a level past the table plays the last row.</summary>
    private static DataChallenge Current
    {
        get { return _list[UnityEngine.Mathf.Clamp(CurrentLevel, 1, _list.Count) - 1]; }
    }

    public static int CurrentType { get { return Current.type; } }
    public static BigInteger CurrentBossHp { get { return Current.bossHp; } }
    public static BigInteger CurrentBoxHp { get { return Current.boxHp; } }
    public static int CurrentBoxLimit { get { return Current.boxLimit; } }
    public static int[] CurrentBoxNum { get { return Current.boxNum; } }

    public static void Load(string text)
    {
        _list = new List<DataChallenge>();
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Equals(string.Empty)) break;
            _list.Add(new DataChallenge(lines[i].Split('\t')));
        }
    }
}
