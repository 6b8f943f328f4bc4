/// <summary>
/// An owned cape, with its row in DataCape.
/// </summary>
public class DataObtainCape : OwnedGear<DataObtainCape>
{
    public DataCape Data { get { return DataCape.GetAt(index); } }

    /// <summary>
    /// A random cape of the grade; the top grade (4) also gets a second, different cape.
    /// </summary>
    public static DataObtainCape AddByGrade(int grade, int challengeLevel)
    {
        int index = UnityEngine.Random.Range(0, DataCape.Count);
        return Add(index, grade, challengeLevel, grade == 4 ? DataCape.GetRandomOptionForZ(index) : -1);
    }
}
