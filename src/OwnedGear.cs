using System.Collections.Generic;
using System.Text;

/// <summary>
/// Owned gear of one kind (masks, capes): each piece's table row, grade, the challenge level it
/// came from and, for the top grade, a second row (Z); the one equipped per deck; the save text.
/// </summary>
public abstract class OwnedGear<TSelf> where TSelf : OwnedGear<TSelf>, new()
{
    public int index { get; private set; }
    public int grade { get; private set; }
    public int challengeLevel { get; private set; }
    public int indexForZ { get; private set; }

    public static int[] UseIndexArray = new int[] { -1, -1, -1 };
    private static List<TSelf> _list = new List<TSelf>();

    public static int UseIndexByDeckIndex(int deckIndex)
    {
        return UseIndexArray[deckIndex];
    }

    /// <summary>
    /// The piece the current deck has equipped, or null.
    /// </summary>
    protected static TSelf Used()
    {
        int used = UseIndexByDeckIndex(DeckManager.deckIndex);
        return used == -1 ? null : _list[used];
    }

    protected static TSelf Add(int index, int grade, int challengeLevel, int indexForZ)
    {
        TSelf piece = new TSelf { index = index, grade = grade, challengeLevel = challengeLevel, indexForZ = indexForZ };
        _list.Add(piece);
        return piece;
    }

    public static string SaveData
    {
        get
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _list.Count; i++)
                sb.Append(_list[i].index).Append(',').Append(_list[i].grade).Append(',')
                  .Append(_list[i].challengeLevel).Append(',').Append(_list[i].indexForZ).Append('\n');
            return sb.ToString();
        }
    }

    /// <summary>
    /// The owned list from its save text, and the one equipped per deck.
    /// </summary>
    public static void Load(string text, int[] usedIndex)
    {
        UseIndexArray = usedIndex;
        _list = new List<TSelf>();
        foreach (string row in text.Split('\n'))
        {
            if (row.Equals(string.Empty)) continue;
            string[] c = row.Split(',');
            Add(int.Parse(c[0]), int.Parse(c[1]), int.Parse(c[2]), int.Parse(c[3]));
        }
    }
}
