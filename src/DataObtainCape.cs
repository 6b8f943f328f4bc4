using System.Collections.Generic;
using System.Text;

/// <summary>
/// An owned cape: its table row, grade, the challenge level it came from and, for the top grade, a
/// second cape (Z). One equipped cape per deck.
/// </summary>
public class DataObtainCape
{
    public readonly int index;
    public readonly int grade;
    public readonly int challengeLevel;
    public readonly int indexForZ;

    public static int[] UseIndexArray = new int[] { -1, -1, -1 };
    private static List<DataObtainCape> _list = new List<DataObtainCape>();

    private DataObtainCape(int index, int grade, int challengeLevel, int indexForZ)
    {
        this.index = index;
        this.grade = grade;
        this.challengeLevel = challengeLevel;
        this.indexForZ = indexForZ;
    }

    public DataCape Data { get { return DataCape.GetAt(index); } }
    public DataCape DataForZ { get { return isZCape ? DataCape.GetAt(indexForZ) : null; } }
    public bool isZCape { get { return indexForZ != -1; } }

    public static int Count { get { return _list.Count; } }
    public static DataObtainCape Get(int index) { return _list[index]; }

    /// <summary>
    /// A random cape of the grade; the top grade (4) also gets a second, different cape.
    /// </summary>
    public static DataObtainCape AddByGrade(int grade, int challengeLevel)
    {
        int index = UnityEngine.Random.Range(0, DataCape.Count);
        DataObtainCape mask = new DataObtainCape(index, grade, challengeLevel, grade == 4 ? DataCape.GetRandomOptionForZ(index) : -1);
        _list.Add(mask);
        return mask;
    }

    public static DataObtainCape UsedCape()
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
        _list = new List<DataObtainCape>();
        foreach (string row in text.Split('\n'))
        {
            if (row.Equals(string.Empty)) continue;
            string[] c = row.Split(',');
            _list.Add(new DataObtainCape(int.Parse(c[0]), int.Parse(c[1]), int.Parse(c[2]), int.Parse(c[3])));
        }
    }
}
