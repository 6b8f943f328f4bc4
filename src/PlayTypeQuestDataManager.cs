using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the plays of each kind ("story", "challenge") and keeps one play-count quest per level of
/// the play-type quest.
/// </summary>
public class PlayTypeQuestDataManager : MonoBehaviour
{
    private static PlayTypeQuestDataManager instance;
    public static PlayTypeQuestDataManager Instance { get { return instance; } }

    public const int PlayQuestType = 2;

    public List<PlayTypeQuest> playTypeQuestList = new List<PlayTypeQuest>();
    private static readonly Dictionary<string, long> playCounts = new Dictionary<string, long>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// One entry per level of the play-type quest; the current level's count starts now.
    /// </summary>
    public void Load()
    {
        playTypeQuestList = new List<PlayTypeQuest>();
        foreach (QuestData data in QuestDataManager.QuestDic[PlayQuestType])
            playTypeQuestList.Add(new PlayTypeQuest(data.detailNeedStr));
        PlayCurrentIndexQuest();
    }

    public static long GetPlayCount(string detailNeedStr)
    {
        long count;
        return playCounts.TryGetValue(detailNeedStr, out count) ? count : 0;
    }

    /// <summary>
    /// A play of this kind was made.
    /// </summary>
    public static void AddPlay(string detailNeedStr)
    {
        playCounts[detailNeedStr] = GetPlayCount(detailNeedStr) + 1;
    }

    /// <summary>
    /// The quest at the current level starts counting from here.
    /// </summary>
    public void PlayCurrentIndexQuest()
    {
        int level = Mathf.Clamp(QuestDataManager.Instance.LevelIndexByQuestTypeDic[PlayQuestType], 0, playTypeQuestList.Count - 1);
        playTypeQuestList[level].startCount = GetPlayCount(playTypeQuestList[level].detailNeedStr);
    }
}
