using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the plays of each kind and the play-count quests that measure them.
/// </summary>
public class PlayTypeQuestDataManager : MonoBehaviour
{
    private static PlayTypeQuestDataManager instance;
    public static PlayTypeQuestDataManager Instance { get { return instance; } }

    public List<PlayTypeQuest> playTypeQuestList = new List<PlayTypeQuest>();
    private static readonly Dictionary<string, long> playCounts = new Dictionary<string, long>();

    void Awake()
    {
        instance = this;
    }

    public static long GetPlayCount(string detailType)
    {
        long count;
        return playCounts.TryGetValue(detailType, out count) ? count : 0;
    }

    public static void AddPlay(string detailType)
    {
        playCounts[detailType] = GetPlayCount(detailType) + 1;
    }

    public void PlayCurrentIndexQuest()
    {
    }
}
