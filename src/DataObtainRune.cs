using System.Text;
using UnityEngine;

/// <summary>
/// An owned rune: its catalogue entry, grade (0 to 3), a value from 0 to 1 placing it between the
/// grade's lowest and highest effect, and the slot it is mounted in (-1 when it is not).
/// </summary>
public class DataObtainRune
{
    private static readonly int[] gradePrice = { 10, 30, 100, 300 };
    private static readonly int[] mixNeedMaskToken = { 100, 300, 1000, 3000 };
    private static readonly int[] mixNeedDia = { 10, 30, 100, 300 };
    private static readonly int[] makeNeedMaskToken = { 300, 1000, 3000, 10000 };
    private static readonly int[] makeNeedDia = { 30, 100, 300, 1000 };
    private static readonly ValidCheck validChecker = new ValidCheck(GetCostData());

    public readonly DataRune runeData;
    public readonly int grade;
    public readonly float value;
    public int moutingIndex;
    public readonly int from1;
    public readonly int from2;

    public DataObtainRune(DataRune runeData, int grade, float value, int moutingIndex, int from1, int from2)
    {
        this.runeData = runeData;
        this.grade = grade;
        this.value = value;
        this.moutingIndex = moutingIndex;
        this.from1 = from1;
        this.from2 = from2;
    }

    /// <summary>
    /// A random catalogue rune of the grade with a random value.
    /// </summary>
    public DataObtainRune(int grade)
        : this(RuneManager.dataRuneList[Random.Range(0, RuneManager.dataRuneList.Count)], grade, Random.Range(0f, 1f), -1, -1, -1)
    {
    }

    public int type { get { return runeData.type; } }
    public string name { get { return runeData.name; } }
    public Sprite sprite { get { return runeData.sprite; } }

    public float realValue
    {
        get { return runeData.minValue[grade] + (runeData.maxValue[grade] - runeData.minValue[grade]) * value; }
    }

    public string info
    {
        get { return string.Format(runeData.info, Percent(realValue)); }
    }

    public string infoMinMaxValue
    {
        get { return string.Format(runeData.info, Percent(runeData.minValue[grade]) + " ~ " + Percent(runeData.maxValue[grade])); }
    }

    private static string Percent(float value)
    {
        return (value * 100f).ToString("0.0") + "%";
    }

    public bool isMoutingAnyDeck
    {
        get { return moutingIndex != -1; }
    }

    public void SetMountingIndex(bool mount)
    {
        moutingIndex = mount ? type : -1;
    }

    public string GradeText() { return DataBox.GradeText(grade); }
    public Color GradeColor() { return DataBox.GradeColor(grade); }
    public string TypeText() { return LocalizeManager.instance.GetString(TypeStringId + type); }
    public int GradePrice() { return gradePrice[grade]; }

    private const int TypeStringId = 465;

    public static int MixNeedMaskTokenByGrade(int grade) { return mixNeedMaskToken[Mathf.Clamp(grade, 0, 3)]; }
    public static int MixNeedDiaByGrade(int grade) { return mixNeedDia[Mathf.Clamp(grade, 0, 3)]; }
    public static int NeedMaskTokenForMakingRuneByGrade(int grade) { return makeNeedMaskToken[Mathf.Clamp(grade, 0, 3)]; }
    public static int NeedDiaForMakingRuneByGrade(int grade) { return makeNeedDia[Mathf.Clamp(grade, 0, 3)]; }

    private static string GetCostData()
    {
        StringBuilder sb = new StringBuilder();
        foreach (int[] table in new[] { gradePrice, mixNeedMaskToken, mixNeedDia, makeNeedMaskToken, makeNeedDia })
            sb.Append(string.Join(",", table)).Append(';');
        return sb.ToString();
    }

    /// <summary>
    /// Compares the costs with their snapshot; a change reports a ban code and shows an error.
    /// </summary>
    public static bool CheckValid()
    {
        return validChecker.CheckValid(GetCostData(), () =>
        {
            NetworkingManager.Instance.UserBanCodeUp();
            NetworkingManager.Instance.NetworkError(LocalizeManager.instance.GetString(442));
        });
    }

    /// <summary>
    /// id, grade, value, mounting slot, and the two runes it was made from, as LoadObtainData reads it.
    /// </summary>
    public override string ToString()
    {
        return runeData.index + "," + grade + "," + value + "," + moutingIndex + "," + from1 + "," + from2;
    }
}
