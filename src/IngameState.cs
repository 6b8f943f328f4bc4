public enum IngameState
{
    Init,
    Ready,
    Play,
    Pause,
    Clear,
    Fail,
    End
}
