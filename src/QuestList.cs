/*
 * One swiper entry for a quest type. It shows the type's current quest (icon, title with level
 * number and progress text), grows while selected, and decides whether that quest can be claimed.
 * questType comes from the swiper index in Init, while questData arrives through UiUpdate from
 * QuestManager or MoveNextQuest. UiUpdate must therefore run before Select, IsCleared or the
 * content methods read questData. Progress is read from game state such as DataMap, DataChallenge,
 * PlayTypeQuestDataManager, the challenge rank and the ad show count.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestList : SwiperListBase
{
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text questContentsText;
    [SerializeField]
    private Image questIcon;
    [Space]
    [SerializeField]
    private Image rewardBtnImg;
    private Vector2 ov;
    private Vector2 tv;
    [SerializeField]
    private Color unableColor;
    [SerializeField]
    private Color ableColor;
    [SerializeField]
    private QuestInfo questInfo;
    [SerializeField]
    private int questType;

    public QuestData questData;

    private QuestDataManager qdm;

    void Awake()
    {
        qdm = QuestDataManager.Instance;
        ov = new Vector2(0.6f, 0.6f);
        tv = new Vector2(1f, 1f);

    }

    void Start()
    {
        questInfo = QuestManager.Instance.questInfo;
    }

    void Update()
    {
        // Closes 20% of the remaining gap each frame, e.g. 0.6 → 0.68 → 0.744 toward 1, so the
        // pace follows frame rate.
        if (mIsSelect)
        {
            transform.localScale =
                Vector2.Lerp(transform.localScale, tv, 0.2f);
        }
        else
        {
            transform.localScale =
                Vector2.Lerp(transform.localScale, ov, 0.2f);
        }
    }

    public override void Init(int index)
    {
        base.Init(index);
        // The swiper index doubles as the quest type, so entries must be ordered by type.
        questType = index;
    }

    public virtual void UiUpdate(QuestData questData)
    {
        this.questData = questData;
        questIcon.sprite = qdm.SpriteByQuestTypeList[questType];

        levelText.text = GetTitleString();
        questContentsText.text = GetQuestContentsString();
        UpdateRwdBtnColor();
    }

    string GetTitleString()
    {
        string titleFormStr =
            LocalizeManager.instance.GetString(434);

        int questTypeNow =
            Mathf.Clamp(qdm.LevelIndexByQuestTypeDic[questType],
                0, QuestDataManager.QuestDic[questType].Count - 1);

        string titleString =
            qdm.QuestTitleStringByQuestTypeDic[questType];

        return string.Format(titleFormStr, titleString, questTypeNow);
    }

    string GetQuestContentsString()
    {
        string text = string.Empty;

        switch (questType)
        {
            // Types 0, 1, 3 and 4 show current against needed, e.g. "49 / 100"; type 2 shows its
            // localized detail.
            case 0:
                text = string.Format("{0} / {1}", GetNowNumForNeedNum(),
                    questData.needNum);
                break;
            case 1:
                text = string.Format("{0} / {1}", GetNowNumForNeedNum(),
                    questData.needNum);
                break;
            case 2:
                text = GetQuestDetailString();
                break;
            case 3:
                text = string.Format("{0} / {1}", GetNowNumForNeedNum(),
                    questData.needNum);
                break;
            case 4:
                text = string.Format("{0} / {1}", GetNowNumForNeedNum(),
                    questData.needNum);
                break;

            default:
                break;
        }

        return text;
    }

    long GetNowNumForNeedNum()
    {
        long num = 0L;
        // The clamped level index also picks the map or play-type quest to read progress from. It
        // is keyed by questData.questType while the switch uses questType; these agree when
        // entries are ordered by type.
        int questTypeNow =
            Mathf.Clamp(qdm.LevelIndexByQuestTypeDic[questData.questType],
                0, QuestDataManager.QuestDic[questData.questType].Count - 1);

        switch (questType)
        {
            case 0:
                num = DataMap.GetAt(questTypeNow).ChallengeStageIndex;
                break;
            case 1:
                // Progress is the best level minus one, except at 300, where it is shown as is: 50
                // gives 49, 300 gives 300, and 0 gives Clamp(-1, 0, 0) = 0.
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

    string GetQuestDetailString()
    {
        if (questType.Equals(2))
        {
            return string.Format(questData.localizedQuestDetailDic
                [LocalizeManager.instance.currentLanguage], questData.needNum);
        }
        return string.Format(qdm.QuestStringFormByQuestTypeDic[questType],
            questData.localizedQuestDetailDic[LocalizeManager.instance.currentLanguage]);
    }

    bool IsMoreQuestByQuestData()
    {
        int type = questType;
        // True while the level index still points inside the list: with 5 quests, index 4 gives 4
        // >= 4, true, and index 5 gives false.
        return (QuestDataManager.QuestDic[type].Count - 1 >=
            QuestDataManager.Instance.LevelIndexByQuestTypeDic[type]);
    }

    public bool IsCleared()
    {
        if (!IsMoreQuestByQuestData())
        {
            return false;
        }

        // Type 3 is met when the rank number is at or below needNum. It only counts once there are
        // at least 10000 users and a best level of 1 or more.
        if (questType == 3)
        {
            if (GameManager.Instance.TotalUserNum < 10000f)
            {
                return false;
            }

            if (DataChallenge.BestLevel < 1)
            {
                return false;
            }

            return GetNowNumForNeedNum() <= questData.needNum;
        }

        return GetNowNumForNeedNum() >= questData.needNum;
    }

    public override void Select()
    {
        base.Select();
        // Refreshes with the quest already held, so texts and button color follow current
        // progress.
        UiUpdate(questData);
        UpdateRwdBtnColor();
    }

    public override void Unselect()
    {
        base.Unselect();
    }

    public override void Go()
    {
        Select(); //자기전용 Select
        QuestManager.Instance.Go(index);
    }

    public void UpdateRwdBtnColor()
    {
        rewardBtnImg.color =
            IsCleared() ? ableColor : unableColor;
    }

    public void MoveNextQuest()
    {
        // Reads the level index as it stands; if it has not advanced yet, the same quest is shown
        // again. For type 2, the play-type quest at the current index is started as well.
        int questTypeNow =
            Mathf.Clamp(qdm.LevelIndexByQuestTypeDic[questType],
                0, QuestDataManager.QuestDic[questType].Count - 1);
        UiUpdate(QuestDataManager.QuestDic[questType][questTypeNow]);
        if (questType == 2)
        {
            PlayTypeQuestDataManager.Instance.PlayCurrentIndexQuest();
        }
    }
}
