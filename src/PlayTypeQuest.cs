/// <summary>
/// One level of the play-count quest: how many plays of its kind were made since it started.
/// </summary>
public class PlayTypeQuest
{
    public string detailType;
    public int startCount;

    public PlayTypeQuest(string detailType)
    {
        this.detailType = detailType;
    }

    public long GetQuestNumForNeedNum()
    {
        return PlayTypeQuestDataManager.GetPlayCount(detailType) - startCount;
    }
}
