/*
 * Keeps the owned pet indexes as a static list, plus one pet index per deck, starting at -1.
 * SaveData writes each index followed by a newline, and Load reads that form back while skipping
 * empty lines, so [3, 5] round-trips.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The owned pets, by pet index, and the one each deck takes along.
/// </summary>
public class DataObtainPet
{
    public static int[] UseIndexArray = new int[] { -1, -1, -1 };
    private static List<int> _list = new List<int>();

    public static int UseIndexByDeckIndex(int deckIndex)
    {
        return UseIndexArray[deckIndex];
    }

    public static string SaveData
    {
        get
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _list.Count; i++)
                sb.Append(_list[i]).Append('\n');
            return sb.ToString();
        }
    }

    public static void Load(string text, int[] usedIndex)
    {
        // The caller's array is kept as given, so its length sets which deck indexes
        // UseIndexByDeckIndex can answer.
        UseIndexArray = usedIndex;
        _list = new List<int>();
        foreach (string row in text.Split('\n'))
        {
            if (!row.Equals(string.Empty))
                _list.Add(int.Parse(row));
        }
    }
}
