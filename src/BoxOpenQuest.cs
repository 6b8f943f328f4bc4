/// <summary>
/// Holds one global count of opened boxes, starting at zero.
/// </summary>
public class BoxOpenQuest
{
    public static int boxOpenedCount = 0;
}
