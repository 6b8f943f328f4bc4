using UnityEngine;
using UnityEngine.UI;

public class QuestInfo : MonoBehaviour
{
    [SerializeField]
    private Image questMarkImg;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text questInfoText;
    [SerializeField]
    private Text questStatusText;
    [SerializeField]
    private Image questStatusBarImg;
    [SerializeField]
    private Text rewardCoinText;
    [SerializeField]
    private Text rewardDiaText;
    [SerializeField]
    private Text rewardMaskTokenText;
    [SerializeField]
    private Text rewardExpText;
    [SerializeField]
    private Image rewardBtnImg;
    [Space]
    [SerializeField]
    private Color ClearColor = Color.cyan;
    [Space]
    [SerializeField]
    private Color UnclearColor = Color.gray;

    private QuestData questData;
    private QuestDataManager qdm;

    void Awake()
    {
        qdm = QuestDataManager.Instance;
    }

    void UkLog(object obj)
    {
#if UNITY_EDITOR
        Debug.LogFormat("{0} : {1}", gameObject.name, obj);
#endif
    }

    public void Init(QuestList questList)
    {
        questData = questList.questData;
        questMarkImg.sprite =
            QuestDataManager.Instance.SpriteByQuestTypeList[questData.questType];

        titleText.text = GetTitleString();
        questInfoText.text = GetSubTitleString();
        questStatusText.text = GetStatusString();
        questStatusBarImg.fillAmount = GetNowStatusFloat();

        rewardCoinText.text = LocalizeManager.GetNumText(
            questData.rewardCoin);
        rewardDiaText.text = questData.rewardDia.ToString();
        rewardMaskTokenText.text = questData.rewardMaskToken.ToString();

        var gainEXP = questData.rewardExp;
        var oldLV = GameManager.Instance.Level;
        int newLV = GameManager.Instance.GetLevel(GameManager.Instance.GetExpByLevel(oldLV) + gainEXP);
        int newDiffLV = newLV - oldLV;

        if (newDiffLV >= 1)
        {
            rewardExpText.text = string.Format(LocalizeManager.instance.GetString(296), newDiffLV);
        }
        else
        {
            rewardExpText.text = string.Format("{0}", GameManager.Instance.GetExpRate(gainEXP, oldLV).ToString("P2"));
        }

        UpdateRwdBtnColorByClearedQuest(questList.IsCleared());
    }

    string GetTitleString()
    {
        string titleFormStr =
                    LocalizeManager.instance.GetString(434);

        int questTypeNow =
            Mathf.Clamp(qdm.LevelIndexByQuestTypeDic[questData.questType],
                0, QuestDataManager.QuestDic[questData.questType].Count - 1);

        string titleString =
            qdm.QuestTitleStringByQuestTypeDic[questData.questType];

        return string.Format(titleFormStr, titleString, questTypeNow);
    }

    string GetSubTitleString()
    {
        string detailStr = string.Empty;

        if (questData.questType == 2)
        {
            detailStr =
                string.Format(questData.localizedQuestDetailDic
                [LocalizeManager.instance.currentLanguage],
                questData.needNum);
        }
        else
        {
            detailStr =
                string.Format(qdm.QuestStringFormByQuestTypeDic[
                    questData.questType],
                    questData.localizedQuestDetailDic[LocalizeManager.instance.currentLanguage]);
        }

        return detailStr;
    }

    long GetNowNumForNeedNum()
    {
        long num = 0L;
        int questTypeNow =
            Mathf.Clamp(qdm.LevelIndexByQuestTypeDic[questData.questType],
                0, QuestDataManager.QuestDic[questData.questType].Count - 1);

        switch (questData.questType)
        {
            case 0:
                num = DataMap.GetAt(questTypeNow).ChallengeStageIndex;
                break;
            case 1:
                if (DataChallenge.BestLevel.Equals(300))
                {
                    num = Mathf.Clamp(DataChallenge.BestLevel,
                    0, DataChallenge.BestLevel);
                }
                else
                {
                    num = Mathf.Clamp(DataChallenge.BestLevel - 1,
                   0, DataChallenge.BestLevel);
                }
                break;
            case 2:
                if (questTypeNow >= PlayTypeQuestDataManager.Instance.playTypeQuestList.Count)
                {
                    questTypeNow--;
                }
                num = PlayTypeQuestDataManager.Instance.playTypeQuestList[questTypeNow].GetQuestNumForNeedNum();
                break;
            case 3:
                num = GameManager.Instance.ChallengeRank;
                break;
            case 4:
                num = UnityAdsController.showCount;
                break;
            default:
                num = 0;
                break;
        }

        return num;
    }

    string GetStatusString()
    {
        string formStr =
            LocalizeManager.instance.GetString(435);

        return string.Format(formStr,
            GetNowPercent().ToString("F1"),
            GetNowNumForNeedNum().ToString(),
            questData.needNum);
    }

    float GetNowPercent()
    {
        return GetNowStatusFloat() * 100f;
    }

    float GetNowStatusFloat()
    {
        long nowNum = GetNowNumForNeedNum();
        float value = (float)nowNum / (float)questData.needNum;

        if (questData.questType.Equals(3))
        {
            value = (float)questData.needNum / (float)nowNum;
        }

        if (questData.questType.Equals(1))
        {
            value = (float)nowNum / (float)questData.needNum;
        }

        return Mathf.Clamp(value, 0f, 1f);
    }

    private void UpdateRwdBtnColorByClearedQuest(bool isCleared)
    {
        rewardBtnImg.color =
            isCleared ? ClearColor : UnclearColor;
    }
}
