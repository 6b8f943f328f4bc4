/*
 * Refreshes every day slot of the daily reward window each time it is enabled, deriving each
 * slot's state from today's index in DataDailyCheck.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardPanel : MonoBehaviour
{
    [SerializeField] private List<DailyRewardList> dailyRewardLists;
    private void OnEnable()
    {
        UpdateData();
    }

    public void UpdateData()
    {
        int cur_day = DataDailyCheck.GetTodayIndex();
        for (int i = 0; i < dailyRewardLists.Count; i++)
        {
            DailyRewardList daily = dailyRewardLists[i];
            // Slot i reads row i of the loaded table, so the table must have at least as many rows
            // as there are slots.
            DataDailyCheck data = DataDailyCheck.GetAt(i);
            daily.SetIndex(i);
            daily.SetDay(i + 1);


            EDailyRewardState state;
            // With today at index 2, slots 0 and 1 show Gotten, slot 2 shows the stored today
            // state, and slots 3 to 6 show Yet.
            if (cur_day == i)
                state = DataDailyCheck.GetTodayState();
            else if (cur_day < i)
                state = EDailyRewardState.Yet;
            else
                state = EDailyRewardState.Gotten;
            daily.SetRewardState(state);
            // Slots 5 and 6, the sixth and seventh days, get the emphasis image.
            bool IsNeedEmphasizeImg = (i == 5 || i == 6);
            daily.SetEmphasize(IsNeedEmphasizeImg);
            daily.SetReward(data.GetRewardString(), data.sprite);
        }
    }

    public void OnClickXBtn()
    {
        DailyRewardManager.Instance.SetActive(false);
    }

    public DailyRewardList GetAt(int index)
    {
        return dailyRewardLists[index];
    }
}
