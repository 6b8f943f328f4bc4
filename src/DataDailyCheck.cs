/*
 * Holds the daily check reward table parsed from tab-separated text, plus static state for today's
 * position in the seven-day cycle and whether today's reward was claimed. Load must run before any
 * other static member, since it builds the list, takes the sprites from ResourceManager and gives
 * the table's checksum string to a new checker. CheckValid recomputes that string and passes it to
 * the checker along with a callback that raises a ban code and a network error.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataDailyCheck
{
    public readonly int index;
    public readonly int rewardId;
    public readonly ERewardType rewardType;
    public readonly int rewardValue;
    public readonly Sprite sprite;

    private static List<DataDailyCheck> _list;
    private static Sprite[] _sprites = null;
    private const int WeekCount = 7;

    static int currentJoinCount;
    static bool isAlreadyGetReward;

    private const string rewardForm = "{0} {1}";

    private static ValidCheck validChecker;

    /// <summary>
    /// The columns are index, reward id, reward type name and reward value; the reward id also
    /// selects the sprite, so it must lie within dailyRewardPack.
    /// </summary>
    private DataDailyCheck(string row)
    {
        string[] result = row.Split('\t');

        index = int.Parse(result[0]);
        rewardId = int.Parse(result[1]);
        rewardType = (ERewardType)System.Enum.Parse(typeof(ERewardType), result[2]);
        rewardValue = int.Parse(result[3]);

        sprite = _sprites[rewardId];
    }

    public static DataDailyCheck GetAt(int index)
    {
        return _list[index];
    }

    public static bool IsNeedCheckFromFirstDay
    {
        get { return GetTodayIndex() == 0; }
    }

    public static void SetCurrentJoinCountWithState(int _currentJoinCount, bool _state)
    {
        currentJoinCount = _currentJoinCount;
        // The incoming flag is inverted here: true means today's reward can still be claimed.
        isAlreadyGetReward = !_state;
    }

    public static int GetTodayIndex()
    {
        // A join count of 9 gives index 2, so the cycle repeats every seven joins.
        return currentJoinCount % WeekCount;
    }

    public static EDailyRewardState GetTodayState()
    {
        return isAlreadyGetReward ? EDailyRewardState.Gotten : EDailyRewardState.TodayButYet;
    }

    public string GetRewardString()
    {
        switch (rewardType)
        {
            case ERewardType.COIN:
                return string.Format(rewardForm, rewardValue, LocalizeManager.instance.GetString(412));

            case ERewardType.DIA:
                return string.Format(rewardForm, rewardValue, LocalizeManager.instance.GetString(39));

            case ERewardType.BOX:
                // For boxes the value is a box id, not an amount.
                return DataBox.GetAt(rewardValue).name;
        }

        return string.Empty;
    }

    public static void SetState(bool _state)
    {
        isAlreadyGetReward = _state;
    }

    public static bool IsAbleToGetTodayReward()
    {
        return !isAlreadyGetReward;
    }

    private static string GetStringData()
    {
        var data = 0;

        for (var i = 0; i < _list.Count; i++)
        {
            var Object = _list[i];
            // The hashes of each row's fields are summed into one number, and the sum wraps on
            // overflow in the default unchecked context.
            data += Object.rewardId.GetHashCode() +
                Object.rewardType.GetHashCode() +
                Object.rewardValue.GetHashCode() +
                Object.index.GetHashCode();
        }

        return data.ToString();
    }

    public static bool CheckValid()
    {
        return validChecker.CheckValid(GetStringData(), () =>
        {
            NetworkingManager.Instance.UserBanCodeUp();
            NetworkingManager.Instance.NetworkError(LocalizeManager.instance.GetString(442));
        });
    }


    public static void Load(string text)
    {
        var rows = text.Split('\n');

        _list = new List<DataDailyCheck>();
        _sprites = ResourceManager.Instance.dailyRewardPack;

        for (var i = 0; i < rows.Length; i++)
        {
            // Skips empty lines and short fragments such as a lone carriage return.
            if (rows[i].Length < 2)
                continue;

            _list.Add(new DataDailyCheck(rows[i]));
        }

        validChecker = new ValidCheck(GetStringData());
    }
}
