/*
 * Drives one day slot of the daily reward window. The panel fills it with an index, a day label,
 * the reward text and sprite, and a state that picks the header color and which state text object
 * is shown. A click on a slot in the TodayButYet state marks it Gotten and runs the stored
 * callback. If the slot is today's and the shared DataDailyCheck state still allows claiming, a
 * table check runs before the claim is saved over the network and the manager's back action is
 * called. PushReward grants the slot's coin, diamond or box reward and flags today as claimed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardList : MonoBehaviour
{
    private int index;

    /// <summary>
    /// topColor is indexed by the state's integer value, and any state past its end reuses the last
    /// color.
    /// </summary>
    [Header("0 : yet ,1 : todayButYet, 2 : gotten, 3 : missed")]
    [SerializeField] private Color[] topColor;

    [Space(5)]

    [SerializeField] private Image topDayPanelImg;
    [SerializeField] private Text topDayText;
    [SerializeField] private Image emphasizeImg;


    [SerializeField] private Image rewardImg;
    [SerializeField] private Text rewardNameText;

    [Header("0 : yet ,1 : todayButYet, 2 : gotten, 3 : missed")]
    [SerializeField] private GameObject[] stateTextObjs;


    public EDailyRewardState RewardState { get; set; }

    private UnityEngine.Events.UnityAction onClick;

    public void SetIndex(int index)
    {
        this.index = index;
    }

    public void SetDay(int day)
    {
        topDayText.text = string.Format(LocalizeManager.instance.GetString(497), day);
    }

    public void SetEmphasize(bool IsNeedEmphasize)
    {
        emphasizeImg.gameObject.SetActive(IsNeedEmphasize);
    }

    public void SetEmphaSizeColor(Color color)
    {
        emphasizeImg.color = color;
    }

    public void SetReward(string rewardName, Sprite rewardSprite)
    {
        rewardNameText.text = rewardName;
        rewardImg.sprite = rewardSprite;
    }

    public void SetRewardState(EDailyRewardState state)
    {
        RewardState = state;
        setStateText(state);
        // The index is clamped, so with four colors a state value of 4 gives topColor[3].
        topDayPanelImg.color = topColor[Mathf.Min((int)state, topColor.Length - 1)];
    }


    private void setStateText(EDailyRewardState state)
    {
        // Only the object whose position equals the state value stays active; if no position
        // matches, every object is hidden.
        for (int i = 0; i < stateTextObjs.Length; i++)
        {
            stateTextObjs[i].SetActive(i == (int)state);
        }
    }

    public void SetCallBack(UnityEngine.Events.UnityAction onClick)
    {
        this.onClick = onClick;
    }

    public void OnClickRewardBtn()
    {
        // Clicks on future days and on days already claimed are ignored.
        if (RewardState.Equals(EDailyRewardState.Gotten) || RewardState.Equals(EDailyRewardState.Yet))
            return;

        if (RewardState.Equals(EDailyRewardState.TodayButYet))
        {
            SetRewardState(EDailyRewardState.Gotten);
            onClick?.Invoke();
        }

        // Clicks that pass the early return reach this check, including right after the
        // TodayButYet branch above; it compares against DataDailyCheck's shared day index.
        if (DataDailyCheck.GetTodayIndex() == index)
        {
            if (DataDailyCheck.IsAbleToGetTodayReward())
            {
                // If the recomputed table checksum is rejected, the claim is not saved.
                if (!DataDailyCheck.CheckValid())
                    return;

                NetworkingManager.Instance.SaveUserGetDailyReward(index);
                DailyRewardManager.Instance.OnClickBackBtn();
            }
        }
    }

    public void PushReward()
    {
        // SetIndex must have been called with a row that exists in the loaded table.
        DataDailyCheck data = DataDailyCheck.GetAt(index);
        if (data.rewardType.Equals(ERewardType.BOX))
        {
            DataObtainBox obtainBox = null;

            // A box value of -1 grants nothing, but the day is still flagged as claimed below.
            if (data.rewardValue != -1)
            {
                obtainBox = DataObtainBox.AddByFree(data.rewardValue, -1);
                ObtainMaskManager.Instance.Open(obtainBox, false);
            }
        }
        else if (data.rewardType.Equals(ERewardType.DIA))
        {
            GameManager.Instance.Cash += data.rewardValue;
            // Diamonds go in the third argument of StartSaveGood and coins in the first.
            NetworkingManager.Instance.StartSaveGood(0L, 0, data.rewardValue);
        }
        else if (data.rewardType.Equals(ERewardType.COIN))
        {
            GameManager.Instance.Coin += data.rewardValue;
            NetworkingManager.Instance.StartSaveGood(data.rewardValue, 0, 0);
        }

        // Setting the shared flag makes GetTodayState report Gotten and IsAbleToGetTodayReward
        // return false.
        DataDailyCheck.SetState(true);
    }
}
