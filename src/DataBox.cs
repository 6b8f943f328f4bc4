/*
 * Parses the tab-separated reward box table into a static list, one DataBox per line, and answers
 * per-box rewards that scale with challenge level. Load builds the list, then takes string
 * snapshots of the timing, price and roll columns and of the reward columns. CheckValidBox and
 * CheckValidCoinExp rebuild the same strings and hand them to the checkers made from those
 * snapshots. Count and GetAt need Load to have run first, because _list starts null.
 */
using System.Collections.Generic;
using System.Text;
using ScottGarland;
using UnityEngine;

/// <summary>
/// One reward box row: index, name, open time in seconds, drop rate, lowest grade, the grade rolls
/// (comma-separated), lowest and highest dia price, mask tokens, dia, coin and experience per
/// challenge level.
/// </summary>
public class DataBox
{
    public enum RewardType
    {
        MASK,
        GLOVE,
        CAPE
    }

    /// <summary>Grade names and colours, lowest grade first.</summary>
    private const int GradeStringId = 470;
    private static readonly string[] gradeColors = { "#9e9e9e", "#4caf50", "#2196f3", "#9c27b0", "#ff9800" };

    public readonly string name;
    public readonly int needTime;
    public readonly float rate;
    public readonly int minRewardGrade;
    public readonly float[] gradeRate;
    public readonly int minPriceCash;
    public readonly int maxPriceCash;
    public readonly int rewardToken;
    public readonly int rewardCash;
    public readonly Sprite sprite;
    private readonly long coinPerLevel;
    private readonly long expPerLevel;

    private static List<DataBox> _list;
    private static ValidCheck boxChecker;
    private static ValidCheck coinExpChecker;

    /// <summary>
    /// Columns are read in table order from row[1]; Load uses row[0] as the sprite index. Floats
    /// parse with the invariant culture, so a point is the decimal mark, and int.Parse and
    /// long.Parse throw FormatException on a bad cell.
    /// </summary>
    private DataBox(string[] row, Sprite sprite)
    {
        name = row[1];
        needTime = int.Parse(row[2]);
        rate = float.Parse(row[3], System.Globalization.CultureInfo.InvariantCulture);
        minRewardGrade = int.Parse(row[4]);
        // A cell of "0.6,0.3,0.1" gives three rolls, one per grade from minRewardGrade upward.
        string[] rates = row[5].Split(',');
        gradeRate = new float[rates.Length];
        for (int i = 0; i < rates.Length; i++)
            gradeRate[i] = float.Parse(rates[i], System.Globalization.CultureInfo.InvariantCulture);
        minPriceCash = int.Parse(row[6]);
        maxPriceCash = int.Parse(row[7]);
        rewardToken = int.Parse(row[8]);
        rewardCash = int.Parse(row[9]);
        coinPerLevel = long.Parse(row[10]);
        expPerLevel = long.Parse(row[11]);
        this.sprite = sprite;
    }

    public static int Count
    {
        get { return _list.Count; }
    }

    public static DataBox GetAt(int index)
    {
        return _list[index];
    }

    public long rewardCoin(int challengeLevel)
    {
        // Level 0 pays coinPerLevel once; with 100 per level, level 4 pays 100 × 5 = 500.
        return coinPerLevel * (challengeLevel + 1);
    }

    public BigInteger rewardExp(int challengeLevel)
    {
        // The product is formed as a long before it becomes a BigInteger, so it keeps long's
        // range; expPerLevel 50 at level 2 gives 150.
        return new BigInteger(expPerLevel * (challengeLevel + 1));
    }

    public string gradeRangeStr
    {
        // With minRewardGrade 1 and three rolls, this reads GradeText(1) + " ~ " + GradeText(3).
        get { return GradeText(minRewardGrade) + " ~ " + GradeText(minRewardGrade + gradeRate.Length - 1); }
    }

    public static string GradeText(int grade)
    {
        return LocalizeManager.instance.GetString(GradeStringId + grade);
    }

    public static Color GradeColor(int grade)
    {
        Color color;
        // Grades below 0 or above 4 are clamped, so grade 7 takes the last colour and -1 the
        // first.
        ColorUtility.TryParseHtmlString(gradeColors[Mathf.Clamp(grade, 0, gradeColors.Length - 1)], out color);
        return color;
    }

    /// <summary>
    /// Rows stop at the first empty line. The box sprites come from the daily reward pack, whose
    /// first entries are the boxes. Snapshots of the rolls and of the rewards are taken here.
    /// </summary>
    public static void Load(string text)
    {
        _list = new List<DataBox>();
        Sprite[] sprites = ResourceManager.Instance.dailyRewardPack;
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Equals(string.Empty)) break;
            string[] row = lines[i].Split('\t');
            // row[0] indexes dailyRewardPack, so the order of the DailyReward sprites decides each
            // box's picture; an index past the pack throws.
            _list.Add(new DataBox(row, sprites[int.Parse(row[0])]));
        }
        // The snapshots are taken only after every row is in, so later checks compare against the
        // whole table.
        boxChecker = new ValidCheck(GetBoxData());
        coinExpChecker = new ValidCheck(GetCoinExpData());
    }

    private static string GetBoxData()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < _list.Count; i++)
        {
            // The snapshot and the check use this same builder, so the floats are formatted alike
            // in both.
            sb.Append(_list[i].needTime).Append(',').Append(_list[i].rate).Append(',').Append(_list[i].minRewardGrade);
            for (int j = 0; j < _list[i].gradeRate.Length; j++)
                sb.Append(',').Append(_list[i].gradeRate[j]);
            sb.Append(',').Append(_list[i].minPriceCash).Append(',').Append(_list[i].maxPriceCash).Append(';');
        }
        return sb.ToString();
    }

    private static string GetCoinExpData()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < _list.Count; i++)
            sb.Append(_list[i].coinPerLevel).Append(',').Append(_list[i].expPerLevel).Append(',')
              .Append(_list[i].rewardToken).Append(',').Append(_list[i].rewardCash).Append(';');
        return sb.ToString();
    }

    public static bool CheckValidBox()
    {
        return boxChecker.CheckValid(GetBoxData(), () => { });
    }

    public static bool CheckValidCoinExp()
    {
        return coinExpChecker.CheckValid(GetCoinExpData(), () => { });
    }
}
