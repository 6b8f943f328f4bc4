/*
 * Serializable pair of fields holding whether the daily reward can be claimed and a reward index.
 */
using System;

[Serializable]
public class DailyRewardUserData
{       
    public bool can_daily_reward;
    public int daily_reward_index;
}
