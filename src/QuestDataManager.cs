/*
 * Holds the quest tables for the whole game. TryParseQuestData turns tab-separated text into
 * per-type lists of QuestData in the static QuestDic. LoadLevelIndexToDic records each type's
 * current level index, and Awake fills the per-type title and detail format strings from
 * LocalizeManager. Other quest classes read QuestDic[type][levelIndex] to find the quest to show.
 * After parsing, a digest of six fields of every entry is kept in hqd, and CheckValidQuestData
 * recomputes it to tell whether those values changed since.
 */
using System.Collections.Generic;
using GarvaDex;
using ScottGarland;
using UnityEngine;

public class QuestDataManager : MonoBehaviour
{
    /// <summary>
    /// Key is the quest type and value is the index of its current quest in QuestDic. Readers clamp
    /// it to the list's last index, and a value equal to Count means the type has no quests left.
    /// </summary>
    public Dictionary<int/*quest idx*/, int/*level idx*/> LevelIndexByQuestTypeDic =
        new Dictionary<int, int>();

    public Dictionary<int/*quest idx*/, string> QuestStringFormByQuestTypeDic =
        new Dictionary<int, string>();

    public Dictionary<int/*quest idx*/, string> QuestTitleStringByQuestTypeDic =
        new Dictionary<int, string>();

    /// <summary>
    /// Static, so it outlives any instance; a parse replaces a type's list rather than merging into
    /// it.
    /// </summary>
    public static Dictionary<int, List<QuestData>> QuestDic = new Dictionary<int, List<QuestData>>();

    public static string hqd = string.Empty;

    private static QuestDataManager instance;

    public int buyMoney;
    public GameObject BtnQuestClear;
    public List<Sprite> SpriteByQuestTypeList;
    public List<Sprite> NumberSpriteByNumber;
    public bool isAllLoad;

    public QuestDataManager()
    {
    }

    public static QuestDataManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        // A second copy destroys itself, so the first instance's dictionaries stay the only ones.
        // Init needs LocalizeManager.instance to exist already.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        InitQuestStringFormDic();
    }

    public void LoadLevelIndexToDic(int[] indexs)
    {
        int length = indexs.Length;
        for (int i = 0; i < length; ++i)
        {
            // Add throws on a repeated key, so a second call without clearing fails at index 0 and
            // does not set isAllLoad.
            LevelIndexByQuestTypeDic.Add(i, indexs[i]);
        }

        isAllLoad = true;
    }

    public bool TryParseQuestData(string dataStr)
    {
        // Each line is one quest in the column layout QuestData expects; an empty line, such as
        // one after a trailing newline, fails int.Parse and makes the result false.
        string[] lines = dataStr.Split('\n');
        // Starting at 0 lets leading type-0 lines fill the first list. A type change starts a new
        // list, so a type's lines must be contiguous; a later run of the same type replaces the
        // earlier one.
        int currentType = 0;

        bool result = true;

        List<QuestData> list = new List<QuestData>();
        try
        {
            foreach (var line in lines)
            {
                var words = line.Split('\t');
                int newQuestType = int.Parse(words[0]);

                if (!currentType.Equals(newQuestType))
                {
                    list = new List<QuestData>();
                    currentType = newQuestType;
                }

                list.Add(new QuestData(words));
                if (QuestDic.ContainsKey(newQuestType))
                {
                    QuestDic[newQuestType] = list;
                }
                else
                {
                    QuestDic.Add(newQuestType, list);
                }
            }
        }
        catch (System.Exception)
        {
            // Lines parsed before the failing one stay in QuestDic, so a false result can leave
            // partial tables.
            result = false;
        }

        // Runs even after a failure, over whatever was parsed.
        hqd = MD5.Get(GetQuestData());

        return result;
    }

    private void InitQuestStringFormDic()
    {
        QuestStringFormByQuestTypeDic[0] =
            LocalizeManager.instance.GetString(436);

        QuestStringFormByQuestTypeDic[1] =
            LocalizeManager.instance.GetString(437);

        QuestStringFormByQuestTypeDic[2] = "{0}";

        QuestStringFormByQuestTypeDic[3] =
            LocalizeManager.instance.GetString(438);

        QuestStringFormByQuestTypeDic[4] =
            LocalizeManager.instance.GetString(439);


        QuestTitleStringByQuestTypeDic[0] =
            LocalizeManager.instance.GetString(2);

        QuestTitleStringByQuestTypeDic[1] =
            LocalizeManager.instance.GetString(3);

        QuestTitleStringByQuestTypeDic[2] =
            LocalizeManager.instance.GetString(440);

        QuestTitleStringByQuestTypeDic[3] =
            LocalizeManager.instance.GetString(310);

        QuestTitleStringByQuestTypeDic[4] =
            LocalizeManager.instance.GetString(228);
    }

    public static string GetQuestData()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // Walks keys 0 to Count-1, so types must be numbered from 0 without gaps; otherwise this
        // throws KeyNotFoundException, which is not caught even when called from
        // TryParseQuestData.
        for (int i = QuestDic.Count, j = 0; j < i; j++)
        {
            List<QuestData> list = QuestDic[j];
            for (int k = 0; k < list.Count; k++)
            {
                QuestData questData = list[k];
                sb.Append(questData.questLevel.ToString());
                sb.Append(questData.needNum.ToString());
                sb.Append(questData.rewardCoin.ToString());
                sb.Append(questData.rewardDia.ToString());
                sb.Append(questData.rewardMaskToken.ToString());
                sb.Append(questData.rewardExp.ToString());
            }
        }

        return sb.ToString();
    }

    public static bool CheckValidQuestData()
    {
        // True only when the current fields of every entry give the same digest as at parse time.
        string currentHashValue = MD5.Get(GetQuestData());
        return string.Equals(hqd, currentHashValue);
    }
}

public class QuestData
{
    public readonly int questType;
    public readonly int questLevel;
    public readonly long needNum;
    public readonly long rewardCoin;
    public readonly int rewardDia;
    public readonly int rewardMaskToken;
    public readonly BigInteger rewardExp;

    public readonly int detailType;
    public readonly string detailNeedStr;
    public Dictionary<SystemLanguage, string> localizedQuestDetailDic;

    public QuestData(string[] words)
    {
        // Needs at least 14 columns: 0–6 numbers, 7–11 detail text in five languages, 12 detail
        // type and 13 a raw string. Fewer columns throw, which TryParseQuestData catches.
        questType = int.Parse(words[0]);              //0
        questLevel = int.Parse(words[1]);             //1
        needNum = long.Parse(words[2]);               //2
        rewardCoin = long.Parse(words[3]);            //3
        rewardDia = int.Parse(words[4]);              //4
        rewardMaskToken = int.Parse(words[5]);        //5
        rewardExp = new BigInteger(words[6]);         //6

        detailType = int.Parse(words[12]);            //12
        detailNeedStr = words[13];                    //13

        localizedQuestDetailDic =
        new Dictionary<SystemLanguage, string>();
        localizedQuestDetailDic.Add(SystemLanguage.Korean, words[7]);   //7
        localizedQuestDetailDic.Add(SystemLanguage.English, words[8]);  //8
        localizedQuestDetailDic.Add(SystemLanguage.Japanese, words[9]); //9
        localizedQuestDetailDic.Add(SystemLanguage.ChineseTraditional, words[10]);//10
        localizedQuestDetailDic.Add(SystemLanguage.ChineseSimplified, words[11]); //11
    }

    public override string ToString()
    {
        // Throws KeyNotFoundException if the current language is not one of the five stored.
        return string.Format(
            "questIndex : {0} / questKeyStr : {1} / needNum : {2} / rewardCoin : {3} / " +
            "rewardDia : {4} / rewardMaskToke : {5} / rewardExp : {6} / questDetail : {7} /",
            questType, questLevel, needNum, rewardCoin, rewardDia,
            rewardMaskToken, rewardExp, localizedQuestDetailDic[LocalizeManager.instance.currentLanguage]);
    }
}
