/*
 * Keeps six static box slots and their opening deadlines, which ObtainBox reads each second
 * through GetAt. Add draws a box type by rate into the first empty unlocked slot and stores its
 * deadline as needTime plus TimeCheckManager.realtimeSinceStartup; RemainTime subtracts the
 * current clock value, and State derives EMPTY, OPENING or OPENED from index and that difference.
 * Boxes from AddByFree and AddByCash carry order -1, so they have no slot, open at once and never
 * touch the deadline table. SaveData writes one "index,ChallengeLevel" line per unlocked slot, and
 * LoadMember rebuilds the slots from that text, or fills them with empty boxes when the text is
 * empty.
 */
using System.Text;
using UnityEngine;

public class DataObtainBox
{
    /// <summary>
    /// Slot objects indexed by order; entries stay null until LoadMember, Add or
    /// SetLocked6Slot(false) fills them.
    /// </summary>
    private static DataObtainBox[] _array = new DataObtainBox[6];
    /// <summary>
    /// Absolute deadlines per slot on the TimeCheckManager clock; -1 marks a slot with no deadline,
    /// which Remove restores.
    /// </summary>
    private static int[] boxRemainSeconds = new int[] { -1, -1, -1, -1, -1, -1 };

    public DataBox Data
    {
        get
        {
            if (isEmpty)
                return null;

            return DataBox.GetAt(index);
        }
    }

    /// <summary>
    /// Slot position in _array, or -1 for a box without a slot; RemainTime uses it to index
    /// boxRemainSeconds.
    /// </summary>
    public int order = -1;
    public int index = -1;
    public int ChallengeLevel = -1;
    /// <summary>
    /// Starts true, so the parameterless constructor leaves it true, while Add and LoadMember go
    /// through the other constructor, whose default sets false.
    /// </summary>
    public readonly bool IsFree = true;

    public bool isImmediatelyOpen
    {
        get
        {
            return order == -1;
        }
    }

    public bool isEmpty
    {
        get
        {
            return index == -1;
        }
    }

    public int needTime
    {
        get
        {
            if (isImmediatelyOpen)
                return 0;

            return Data.needTime;
        }
    }

    public int RemainTime
    {
        get
        {
            if (isImmediatelyOpen)
                return 0;

            // Example: deadline 1300 with the clock at 1240 gives 60; past the deadline the result
            // turns negative, which State reads as OPENED.
            return boxRemainSeconds[order] - TimeCheckManager.realtimeSinceStartup;
        }
    }

    public static void SetBoxRemainSecond(int order, int seconds)
    {
        // Stores the deadline rather than the duration: 300 seconds at clock 1000 stores 1300.
        boxRemainSeconds[order] = seconds + TimeCheckManager.realtimeSinceStartup;
    }

    /// <summary>
    /// On unlock the sixth slot always gets a fresh empty box, replacing whatever entry was there.
    /// </summary>
    public static void SetLocked6Slot(bool isLocked)
    {
        IsLocked6thSlot = isLocked;
        if (CheckLocked.Instance != null)
            CheckLocked.Instance.UpdateLock(0, IsLocked6thSlot);

        if (!isLocked)
            _array[5] = new DataObtainBox();
    }

    public static int CountOfBoxSlot
    {
        get
        {
            // Five slots while the sixth is locked, six otherwise.
            return 6 - (IsLocked6thSlot ? 1 : 0);
        }
    }

    public static bool IsLocked6thSlot = true;
    /// <summary>
    /// Lowest unlocked slot whose box is empty, or -1 when all are filled; it calls isEmpty on each
    /// entry, so the slots must already be filled.
    /// </summary>
    public static int isCanAddIndex
    {
        get
        {
            int result = -1;
            for (int i = 0; i < 6 - (IsLocked6thSlot? 1 : 0); i++)
            {
                if (GetAt(i).isEmpty)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Builds a rich-text description for box type boxId at a challenge level: a header line, a
    /// grey block of DataMask min~max ranges two stats per line, then a red line with localized
    /// text 41 formatted with the box's gradeRangeStr. Multipliers print with two decimals (N2);
    /// critical rate prints as a percentage with one decimal (P1), so 0.125 shows as 12.5 with a
    /// percent sign.
    /// </summary>
    public static string InfoByLevel(int boxId, int level)
    {
        DataBox data = DataBox.GetAt(boxId);

        StringBuilder sb = new StringBuilder();
        sb.Append("[ " + LocalizeManager.instance.GetString(37) + " Lv.");
        sb.Append(level);
        sb.Append(" ], [ " + LocalizeManager.instance.GetString(38) + " ], [ " + LocalizeManager.instance.GetString(39) + " ]");
        sb.AppendLine();

        sb.Append("<color=#777>");
        sb.Append("+");
        sb.AppendLine();
        sb.Append("{ [" + LocalizeManager.instance.GetString(26) + " x");
        sb.Append(DataMask.MinDamageByChallengeLevel(level).ToString("N2"));
        sb.Append(" ~ ");
        sb.Append(DataMask.MaxDamageByChallengeLevel(level).ToString("N2"));
        sb.Append("], ");

        sb.Append("[" + LocalizeManager.instance.GetString(29) + " x");
        sb.Append(DataMask.MinCriDamageChallengeLevel(level).ToString("N2"));
        sb.Append(" ~ ");
        sb.Append(DataMask.MaxCriDamageByChallengeLevel(level).ToString("N2"));
        sb.Append("], ");

        sb.AppendLine();
        sb.Append("[" + LocalizeManager.instance.GetString(28) + " ");
        sb.Append(DataMask.MinCriRateChallengeLevel(level).ToString("P1"));
        sb.Append(" ~ ");
        sb.Append(DataMask.MaxCriRateByChallengeLevel(level).ToString("P1"));
        sb.Append("], ");

        sb.Append("[" + LocalizeManager.instance.GetString(30) + " x");
        sb.Append(DataMask.MinCoinRateChallengeLevel(level).ToString("N2"));
        sb.Append(" ~ ");
        sb.Append(DataMask.MaxCoinRateByChallengeLevel(level).ToString("N2"));
        sb.Append("], ");

        sb.AppendLine();
        sb.Append("[" + LocalizeManager.instance.GetString(42) + " x");
        sb.Append(DataMask.MinExpRateChallengeLevel(level).ToString("N2"));
        sb.Append(" ~ ");
        sb.Append(DataMask.MaxExpRateByChallengeLevel(level).ToString("N2"));
        sb.Append("], ");

        sb.Append("[" + LocalizeManager.instance.GetString(43) + " x");
        sb.Append(DataMask.MinMoveSpeedChallengeLevel(level).ToString("N2"));
        sb.Append(" ~ ");
        sb.Append(DataMask.MaxMoveSpeedByChallengeLevel(level).ToString("N2"));
        sb.Append("] }");

        sb.AppendLine();
        sb.Append("</color>");
        sb.Append("<color=#da3610> " + LocalizeManager.instance.GetString(40));
        sb.Append(string.Format(LocalizeManager.instance.GetString(41), data.gradeRangeStr) + "</color>");


        return sb.ToString();
    }

    private DataObtainBox(int order, int boxId, int level, bool isFree = false)
    {
        this.order = order;
        this.index = boxId;
        ChallengeLevel = level;
        IsFree = isFree;
    }

    /// <summary>
    /// order is already -1 here, so Remove only resets the fields and leaves the deadline table
    /// alone.
    /// </summary>
    private DataObtainBox()
    {
        Remove();
    }

    public void Remove()
    {
        // The deadline must be cleared before order is reset, because afterwards the slot position
        // is lost.
        if (order != -1)
            boxRemainSeconds[order] = -1;

        order = -1;
        index = -1;
        ChallengeLevel = -1;
    }

    public void OpenStart(ObtainBox box)
    {
        box.UpdateState();
        // Reports the box type index, not the slot position.
        NetworkingManager.Instance.BoxStart(index);
    }

    public BoxState State
    {
        get
        {
            // A slotless box has RemainTime 0, so it reads OPENED as soon as it holds a type.
            if(index == -1)
            {
                return BoxState.EMPTY;
            }
            else if(RemainTime > 0)
            {
                return BoxState.OPENING;
            }
            else
            {
                return BoxState.OPENED;
            }
        }
    }

    public override string ToString()
    {
        // This is the line format LoadMember parses; type 3 at level 12 gives "3,12" followed by a
        // newline.
        StringBuilder sb = new StringBuilder();
        sb.Append(index);
        sb.Append(",");
        sb.Append(ChallengeLevel);
        sb.AppendLine();

        return sb.ToString();
    }

    public static DataObtainBox AddByFree(int boxId, int challengeLevel = -1)
    {
        // -1 means the player's DataChallenge.BestLevel is used; the returned box is not stored in
        // _array.
        if (challengeLevel == -1)
        {
            return new DataObtainBox(-1, boxId, DataChallenge.BestLevel, true);
        }
        return new DataObtainBox(-1, boxId, challengeLevel, true);
    }

    public static DataObtainBox AddByCash(int boxId)
    {
        return new DataObtainBox(-1, boxId, DataChallenge.BestLevel, false);
    }

    public static DataObtainBox Add(int challengeLevel)
    {
        int index = isCanAddIndex;

        if (index == -1)
            return null;

        // Walks types from last to first and takes the first whose rate is at least the roll, so
        // rate acts as a threshold. Example: rates 1.0, 0.3, 0.1 with roll 0.25 skip type 2 and
        // pick type 1; a roll above every rate keeps type 0.
        float randomValue = Random.Range(0f, 1f);

        int result = 0;
        for(int i = DataBox.Count - 1; i >= 0; i--)
        {
            if(randomValue <= DataBox.GetAt(i).rate)
            {
                result = i;
                break;
            }
        }

        _array[index] = new DataObtainBox(index, result, challengeLevel);
        // needTime reads Data, so the box must exist in the slot before its deadline can be set.
        SetBoxRemainSecond(index, _array[index].needTime);
        return _array[index];
    }

    public int GetRandomGrade()
    {
        float randomValue = Random.Range(0f, 1f);
        // Same threshold walk as Add: the highest i whose gradeRate is at least the roll yields
        // minRewardGrade + i; a roll above all rates gives -1.
        for(int i = Data.gradeRate.Length -1; i>=0; i--)
        {
            if(randomValue <= Data.gradeRate[i])
            {
                return Data.minRewardGrade + i;
            }
        }

        return -1;
    }

    public static DataObtainBox GetAt(int order)
    {
        return _array[order];
    }

    public static int CountOfSlotAbleSlot
    {
        get
        {
            return _array.Length - (IsLocked6thSlot ? 1 : 0);
        }
    }

    public static string SaveData
    {
        get
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < CountOfBoxSlot; i++)
            {
                // One null unlocked slot makes the whole result empty, which LoadMember treats as
                // all slots empty.
                if (GetAt(i) == null)
                    return string.Empty;

                sb.Append(GetAt(i).ToString());
            }

            return sb.ToString();
        }
    }

    public int PriceForCash
    {
        get
        {
            if (!isImmediatelyOpen || IsFree)
                return 0;

            // Zero for slotted or free boxes. Example: minPriceCash 100, maxPriceCash 300,
            // BuyBoxLevel 50 gives 100 + 200 * 0.5 = 200; the cast truncates fractions.
            return (int)(Data.minPriceCash + (Data.maxPriceCash - Data.minPriceCash) * DataChallenge.BuyBoxLevel * 0.01f);
        }
    }

    public int RewardToken
    {
        get
        {
            return Data.rewardToken;
        }
    }

    public int RewardCash
    {
        get
        {
            return Data.rewardCash;
        }
    }

    public long RewardCoin
    {
        get
        {
            return Data.rewardCoin(ChallengeLevel);
        }
    }
    public ScottGarland.BigInteger RewardExp
    {
        get
        {
            return Data.rewardExp(ChallengeLevel);
        }
    }

    public int OpenNeedCash
    {
        get
        {
            if (isImmediatelyOpen)
                return 0;

            // Ceiling division gives one unit per started 600 seconds. For example, 600 gives 1,
            // 601 gives 2, and 0 or a passed deadline gives 0.
            return (Mathf.Max(RemainTime, 0) + 600 - 1) / 600;
        }
    }

    public static void LoadMember(string text)
    {
        if (text.Equals(string.Empty))
        {
            // Only unlocked slots are filled here; a locked sixth slot stays as it was.
            for (int i = 0; i < CountOfBoxSlot; i++)
            {
                _array[i] = new DataObtainBox();
            }
            return;
        }

        string[] boxInfos = text.Split('\n');
        for(int i = 0; i < boxInfos.Length; i++)
        {
            if (boxInfos[i].Equals(string.Empty))
                continue;

            string[] boxInfo = boxInfos[i].Split(',');

            // Line i becomes slot i, so the saved line order defines the slot order; empty lines
            // leave that slot unchanged.
            _array[i] = new DataObtainBox(i, int.Parse(boxInfo[0]), int.Parse(boxInfo[1]));
        }
    }
}
