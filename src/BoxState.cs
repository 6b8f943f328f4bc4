/// <summary>
/// A box's states, numbered 0 to 3 in declared order.
/// </summary>
public enum BoxState
{
    EMPTY,
    READY,
    OPENING,
    OPENED
}
