/// <summary>
/// A static dia count, starting at zero.
/// </summary>
public class GoogleAdsManager
{
    public static int buyCash = 0;
}
