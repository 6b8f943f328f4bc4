/// <summary>
/// Stage play states; Clear and Fail are alternatives between Play and End.
/// </summary>
public enum IngameState
{
    Init,
    Ready,
    Play,
    Clear,
    Fail,
    End
}
