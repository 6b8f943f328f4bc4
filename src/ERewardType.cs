/// <summary>
/// Three reward kinds, numbered 0 to 2 in declared order.
/// </summary>
public enum ERewardType
{
    COIN,
    DIA,
    BOX
}
