using System.Collections.Generic;
using System.Text;

/// <summary>
/// An owned mask: its table row, grade, the challenge level it came from and, for the top grade, a
/// second mask (Z). One equipped mask per deck.
/// </summary>
public class DataObtainMask
{
    public readonly int index;
    public readonly int grade;
    public readonly int challengeLevel;
    public readonly int indexForZ;

    public static int[] UseIndexArray = new int[] { -1, -1, -1 };
    private static List<DataObtainMask> _list = new List<DataObtainMask>();

    private DataObtainMask(int index, int grade, int challengeLevel, int indexForZ)
    {
        this.index = index;
        this.grade = grade;
        this.challengeLevel = challengeLevel;
        this.indexForZ = indexForZ;
    }

    public DataMask Data { get { return DataMask.GetAt(index); } }
    public DataMask DataForZ { get { return isZMask ? DataMask.GetAt(indexForZ) : null; } }
    public bool isZMask { get { return indexForZ != -1; } }

    public static int Count { get { return _list.Count; } }
    public static DataObtainMask Get(int index) { return _list[index]; }

    /// <summary>
    /// A random mask of the grade; the top grade (4) also gets a second, different mask.
    /// </summary>
    public static DataObtainMask AddByGrade(int grade, int challengeLevel)
    {
        int index = UnityEngine.Random.Range(0, DataMask.Count);
        DataObtainMask mask = new DataObtainMask(index, grade, challengeLevel, grade == 4 ? DataMask.GetRandomOptionForZ(index) : -1);
        _list.Add(mask);
        return mask;
    }

    public static DataObtainMask UsedMask()
    {
        int used = UseIndexByDeckIndex(DeckManager.deckIndex);
        return used == -1 ? null : _list[used];
    }

    public static int UseIndexByDeckIndex(int deckIndex)
    {
        return UseIndexArray[deckIndex];
    }

    public static void Use(int index, int deckIndex)
    {
        UseIndexArray[deckIndex] = index;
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
        _list = new List<DataObtainMask>();
        foreach (string row in text.Split('\n'))
        {
            if (row.Equals(string.Empty)) continue;
            string[] c = row.Split(',');
            _list.Add(new DataObtainMask(int.Parse(c[0]), int.Parse(c[1]), int.Parse(c[2]), int.Parse(c[3])));
        }
    }
}
