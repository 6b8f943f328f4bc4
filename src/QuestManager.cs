/*
 * A swiper page holding one QuestList per quest type, found among its children in Awake, and the
 * entry point for the page's buttons. It pushes each type's current quest from QuestDataManager
 * into the lists and jumps to a claimable quest when the quest page button is clicked. It also
 * opens the detail panel and handles reward claims through NetworkingManager. Start waits for
 * Awake's setup before the first UiUpdate.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class QuestManager : SwiperManagerBase
{
    [SerializeField]
    private Canvas questInfoCanvas;
    [SerializeField]
    private List<QuestList> questLists =
        new List<QuestList>();
    [SerializeField]
    private GameObject clearAlertObj;

    public Canvas thisCanvas;
    public QuestInfo questInfo;

    private static QuestManager instance;
    private QuestDataManager qdm;

    public bool isAwakeDone;
    public bool isStartDone;
    public bool isRewardOnGoing;

    public QuestManager()
    {
    }

    public static QuestManager Instance
    {
        get { return instance; }
    }

    protected void Awake()
    {
        // A later copy skips setup instead of destroying itself. Its isAwakeDone stays false, so
        // its Start never gets past the wait.
        if (instance == null)
        {
            instance = this;

            qdm = QuestDataManager.Instance;
            thisCanvas = GetComponent<Canvas>();
            clearAlertObj = qdm.BtnQuestClear;

            foreach (var one in GetComponentsInChildren<SwiperListBase>())
            {
                var q = one.GetComponent<QuestList>();
                questLists.Add(q);
                swiperList.Add(one);
            }

            // Spacing is a sixth of screen width, with half of it as padding on each side: at 1080
            // px that is 180, -90 and 90.
            space = Screen.width / 6f;
            paddingLeft = (int)(-space * 0.5f);
            paddingRight = (int)(space * 0.5f);

            Init(-1);
            Go(0);

            questInfo = questInfoCanvas.GetComponent<QuestInfo>();

            isAwakeDone = true;
        }
    }

    protected void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled page does not react to the button.
        QuestAlertUpdater.Instance.OnClickQuestPageButton +=
            QuestUIUpdateByBtnClick;
    }

    protected void OnDisable()
    {
        QuestAlertUpdater.Instance.OnClickQuestPageButton -=
            QuestUIUpdateByBtnClick;
    }

    public void QuestUIUpdateByBtnClick()
    {
        int swiperIndex = Mathf.Clamp(currentIndex, 0, questLists.Count);
        int autoPlay = -1;
        // The lowest-index cleared quest wins; with none cleared, the current entry is reselected.
        for (int i = 0; i < questLists.Count; ++i)
        {
            if (questLists[i].IsCleared())
            {
                autoPlay = i;
                break;
            }
        }

        if (autoPlay != -1)
        {
            questLists[autoPlay].Go();
        }
        else
        {
            questLists[swiperIndex].Go();
        }
    }

    protected IEnumerator Start()
    {
        // UiUpdate needs qdm and questLists from Awake, and QuestDic and the level indexes already
        // loaded.
        yield return new WaitUntil(() => { return isAwakeDone; });
        UiUpdate();
        isStartDone = true;
    }

    protected override void SwiperListInit(SwiperListBase one, int index)
    {
        one.Init(index);
    }

    public void UpdateInit()
    {
        Go(currentIndex);
    }

    public void AdsUiUpdate()
    {
        // Entry 4 is the type whose progress is the ad show count.
        questLists[4].Go();
    }

    public void UiUpdate()
    {
        for (int i = 0; i < questLists.Count; ++i)
        {
            // Assumes list i shows quest type i; clamping keeps a type whose quests are all done
            // showing its last quest.
            int currentQType =
                Mathf.Clamp(qdm.LevelIndexByQuestTypeDic[i], 0,
                    QuestDataManager.QuestDic[i].Count - 1);
            questLists[i].UiUpdate(QuestDataManager.QuestDic[i][currentQType]);
        }
    }

    public void OnClickShowQuestInfo()
    {
        int index = Mathf.Clamp(currentIndex, 0, questLists.Count);
        var qList = questLists[index];

        // Type 3 needs at least 10000 users and a best level of 1 before its details open.
        if (qList.questData.questType == 3 &&
            GameManager.Instance.TotalUserNum < 10000f)
        {
            GameManager.Instance.Alert(
                LocalizeManager.instance.GetString(446));
            return;
        }

        if (qList.questData.questType == 3 &&
            DataChallenge.BestLevel < 1)
        {
            GameManager.Instance.Alert(
                LocalizeManager.instance.GetString(454));
            return;
        }

        if (IsMoreQuestByQuestData())
        {
            questInfoCanvas.enabled = true;
            questInfo.Init(questLists[index]);
        }
        else
        {
            GameManager.Instance.Alert(
                LocalizeManager.instance.GetString(433));
        }
    }

    public void OnClickRewardBtn()
    {
        // Only a claim that reaches QuestComplete sets the flag, and nothing in this class resets
        // it. After that, clicks here do nothing until other code clears it.
        if (!isRewardOnGoing)
        {
            StartCoroutine(IeOnClickRewardBtn());
        }
    }

    IEnumerator IeOnClickRewardBtn()
    {
        int index = Mathf.Clamp(currentIndex, 0, questLists.Count);
        var qList = questLists[index];

        if (qList.questData.questType == 3 &&
        GameManager.Instance.TotalUserNum < 10000f)
        {
            GameManager.Instance.Alert(
                LocalizeManager.instance.GetString(446));
        }
        else if (qList.questData.questType == 3 &&
            DataChallenge.BestLevel < 1)
        {
            GameManager.Instance.Alert(
                LocalizeManager.instance.GetString(454));
        }
        else
        {
            // The swiper index is used as the quest type here, as on the rest of the page.
            var dicCount = QuestDataManager.QuestDic[index].Count;
            if (dicCount - 1 >= qdm.LevelIndexByQuestTypeDic[index])
            {
                if (qList.IsCleared())
                {
                    isRewardOnGoing = true;
                    NetworkingManager.Instance.QuestComplete(
                        qList.questData);
                    qList.MoveNextQuest();
                }
                else
                {
                    GameManager.Instance.Alert(
                        LocalizeManager.instance.GetString(432));
                }
            }
            else
            {
                GameManager.Instance.Alert(
                    LocalizeManager.instance.GetString(433));
            }
        }
        // All the work runs before this single yield, in the frame of the click.
        yield return null;
    }

    private bool IsMoreQuestByQuestData()
    {
        int type = Mathf.Clamp(currentIndex, 0, questLists.Count);
        return (QuestDataManager.QuestDic[type].Count - 1 >=
            QuestDataManager.Instance.LevelIndexByQuestTypeDic[type]);
    }

    public void ShowAlertOfQuest()
    {
        int completeCount = 0;
        for (int i = 0; i < questLists.Count; ++i)
        {
            if (questLists[i].IsCleared())
            {
                ++completeCount;
            }
        }
        // Shown when any entry is claimable.
        clearAlertObj.SetActive(completeCount > 0);
    }

    public QuestList GetQuestListByQuestType(int questType)
    {
        return questLists[questType];
    }
}
