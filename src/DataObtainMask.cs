/// <summary>
/// An owned mask, with its row in DataMask.
/// </summary>
public class DataObtainMask : OwnedGear<DataObtainMask>
{
    public DataMask Data { get { return DataMask.GetAt(index); } }
    public DataMask DataForZ { get { return isZMask ? DataMask.GetAt(indexForZ) : null; } }
    public bool isZMask { get { return indexForZ != -1; } }

    /// <summary>
    /// A random mask of the grade; the top grade (4) also gets a second, different mask.
    /// </summary>
    public static DataObtainMask AddByGrade(int grade, int challengeLevel)
    {
        int index = UnityEngine.Random.Range(0, DataMask.Count);
        return Add(index, grade, challengeLevel, grade == 4 ? DataMask.GetRandomOptionForZ(index) : -1);
    }

    public static DataObtainMask UsedMask()
    {
        return Used();
    }
}
