using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the plays of each kind ("story", "challenge") and keeps one play-count quest per level of
/// the play-type quest. The counts and where each level started counting are kept in PlayerPrefs.
/// </summary>
public class PlayTypeQuestDataManager : MonoBehaviour
{
    private static PlayTypeQuestDataManager instance;
    public static PlayTypeQuestDataManager Instance { get { return instance; } }

    public const int PlayQuestType = 2;
    private const string PlayCountKey = "PLAY_COUNT_";
    private const string StartCountKey = "PLAY_QUEST_START_";

    public List<PlayTypeQuest> playTypeQuestList = new List<PlayTypeQuest>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// One entry per level of the play-type quest; the current level counts from where it started,
    /// or from now when it never started on this device.
    /// </summary>
    public void Load()
    {
        playTypeQuestList = new List<PlayTypeQuest>();
        foreach (QuestData data in QuestDataManager.QuestDic[PlayQuestType])
            playTypeQuestList.Add(new PlayTypeQuest(data.detailNeedStr));
        int start = PlayerPrefs.GetInt(StartCountKey + CurrentLevel, -1);
        if (start == -1)
            PlayCurrentIndexQuest();
        else
            playTypeQuestList[CurrentLevel].startCount = start;
    }

    private int CurrentLevel
    {
        get { return Mathf.Clamp(QuestDataManager.Instance.LevelIndexByQuestTypeDic[PlayQuestType], 0, playTypeQuestList.Count - 1); }
    }

    public static long GetPlayCount(string detailNeedStr)
    {
        return PlayerPrefs.GetInt(PlayCountKey + detailNeedStr, 0);
    }

    /// <summary>
    /// A play of this kind was made.
    /// </summary>
    public static void AddPlay(string detailNeedStr)
    {
        PlayerPrefs.SetInt(PlayCountKey + detailNeedStr, (int)GetPlayCount(detailNeedStr) + 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The quest at the current level starts counting from here.
    /// </summary>
    public void PlayCurrentIndexQuest()
    {
        int level = CurrentLevel;
        playTypeQuestList[level].startCount = GetPlayCount(playTypeQuestList[level].detailNeedStr);
        PlayerPrefs.SetInt(StartCountKey + level, (int)playTypeQuestList[level].startCount);
        PlayerPrefs.Save();
    }
}
