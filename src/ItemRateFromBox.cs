/// <summary>
/// Parses a tab-separated rate table into a static list and picks a reward type for a box by
/// rolling against it. Load splits text on newlines, builds an entry from each row of two or more
/// characters and appends it, so the list grows across calls. Lookup is by list position, with a
/// 0–99 roll tested against mask, glove and cape ranges in turn.
/// </summary>
public class ItemRateFromBox
{
    private static System.Collections.Generic.List<ItemRateFromBox> itemRateList = new System.Collections.Generic.List<ItemRateFromBox>();
    public int boxIndex;

    public float minMaskRate;
    public float maxMaskRate;

    public float minGloveRate;
    public float maxGloveRate;

    public float minCapeRate;
    public float maxCapeRate;

    /// <summary>
    /// Columns are box index, then min/max pairs for mask, glove and cape; a row with fewer than
    /// seven fields throws, and Load does not catch it.
    /// </summary>
    public ItemRateFromBox(string row)
    {
        string[] stringArr = row.Split('\t');

        boxIndex = ToInt(stringArr[0]);

        minMaskRate = ToFloat(stringArr[1]);
        maxMaskRate = ToFloat(stringArr[2]);

        minGloveRate = ToFloat(stringArr[3]);
        maxGloveRate = ToFloat(stringArr[4]);

        minCapeRate = ToFloat(stringArr[5]);
        maxCapeRate = ToFloat(stringArr[6]);
    }

    private int ToInt(string stringNum)
    {
        int num = 0;
        if (int.TryParse(stringNum, out num))
        {
            return num;
        }

        return 0;
    }

    private float ToFloat(string stringNum)
    {
        float num = 0;
        // Invariant culture reads '.' as the decimal point on any device locale; unparsable text
        // becomes 0.
        if (float.TryParse(stringNum, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out num))
        {
            return num;
        }

        return 0;
    }

    public static void Load(string text)
    {
        string[] tableRows = text.Split('\n');
        
        for (int i = 0; i < tableRows.Length; ++i)
        {
            if (tableRows[i].Length < 2)
                continue;

            ItemRateFromBox itemRateBox = new ItemRateFromBox(tableRows[i]);

            if (!itemRateList.Contains(itemRateBox))
            {
                itemRateList.Add(itemRateBox);
            }
        }
    }

    public static DataBox.RewardType GetRandomRewardTypeByBoxIndex(int index)
    {
        // Int Range excludes the maximum, so rand is 0 to 99.
        int rand = UnityEngine.Random.Range(0, 100);

        try
        {
            // With mask 0–50, glove 50–80 and cape 80–100, a roll of 50 fails mask and returns
            // GLOVE; overlaps go to the earlier check.
            if (IsBetween(rand, itemRateList[index].minMaskRate, itemRateList[index].maxMaskRate))
            {
                return DataBox.RewardType.MASK;
            }
            if (IsBetween(rand, itemRateList[index].minGloveRate, itemRateList[index].maxGloveRate))
            {
                return DataBox.RewardType.GLOVE;
            }
            if (IsBetween(rand, itemRateList[index].minCapeRate, itemRateList[index].maxCapeRate))
            {
                return DataBox.RewardType.CAPE;
            }

            return DataBox.RewardType.MASK;

        }       
        catch (System.Exception)
        {
            // An index outside the list lands here and yields MASK, as does a roll that no range
            // covers.
            return DataBox.RewardType.MASK;
        }
    }

    private static bool IsBetween(int value, float min, float max)
    {
        // Min is inclusive and max exclusive, so adjacent ranges never both match a shared edge.
        if(value >= min && value < max)
        {
            return true;
        }

        return false;
    }
}
