/// <summary>
/// Daily reward states with explicit values 0 to 2.
/// </summary>
public enum EDailyRewardState
{
    Yet = 0,
    TodayButYet = 1,
    Gotten = 2
}
