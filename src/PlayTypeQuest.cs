/// <summary>
/// One level of the play-count quest: how many plays of the kind its detail names were made since
/// it started.
/// </summary>
public class PlayTypeQuest
{
    public readonly string detailNeedStr;
    public long startCount;

    public PlayTypeQuest(string detailNeedStr)
    {
        this.detailNeedStr = detailNeedStr;
    }

    public long GetQuestNumForNeedNum()
    {
        return PlayTypeQuestDataManager.GetPlayCount(detailNeedStr) - startCount;
    }
}
