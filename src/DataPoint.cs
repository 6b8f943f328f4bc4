/// <summary>
/// Global upgrade levels for five stats, all starting at zero.
/// </summary>
public class DataPoint
{
    public static int AttackSpeedLevel = 0;
    public static int DamageLevel = 0;
    public static int CriRateLevel = 0;
    public static int CriDamageLevel = 0;
    public static int CoinPlusLevel = 0;
}
