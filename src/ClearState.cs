/// <summary>
/// Three clear outcomes, numbered 0 to 2 in declared order.
/// </summary>
public enum ClearState
{
    다음맵,
    다음스테이지,
    깼던것
}
