/*
 * Holds two tab-separated data tables, packages and skills, each built by a Load method that
 * splits the text into lines and creates one entry per row. Each row's index also picks its sprite
 * from ResourceManager, so ResourceManager must be ready before loading. Package timers are stored
 * as expiry times on TimeCheckManager's clock. Skills carry a level, a reinforce level and a slot
 * in each deck, and these are read from and written back to comma-separated save strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using System.Linq;

public class DataPackage {
    /// <summary>
    /// Expiry time for each start id from 0 to 7 on TimeCheckManager.realtimeSinceStartup; the
    /// initial -1 makes remaining time negative, so an unset slot reads as expired.
    /// </summary>
    private static int[] remainPackageSeconds = { -1, -1, -1, -1, -1,-1,-1,-1};

    public enum Type {
        DIA,
        PACKAGE
    }

    public enum Booster {
        NONE,
        COIN3,
        EXP3,
        SLOT6
    }


    public readonly Type type;
    public readonly Booster booster;
    public readonly int index;
    public readonly string name;
    public readonly int seconds;
    public readonly long rewardCoin;
    public readonly int rewardCash;
    public readonly int rewardToken;
    public readonly int price;
    public readonly Sprite sprite;
    public readonly int boxId;

    public readonly int startAtId;     // 보너스 패키지의 아이템 시작 아이디

    private static Sprite[] _sprites;

	private static List<DataPackage> _list;
    /// <summary>
    /// Columns 0 to 10 are index, Type name, name, boxId, coin, cash, token, price, Booster name,
    /// seconds and startAtId. Enum.Parse needs the exact enum name, such as DIA or COIN3, and
    /// throws on anything else.
    /// </summary>
    private DataPackage(string row)
    {
        string[] split = row.Split('\t');
        index = int.Parse(split[0]);
        type = (Type)System.Enum.Parse(typeof(Type), split[1]);
        name = split[2];
        boxId = int.Parse(split[3]);
        rewardCoin = long.Parse(split[4]);
        rewardCash = int.Parse(split[5]);
        rewardToken = int.Parse(split[6]);
        price = int.Parse(split[7]);
        booster = (Booster)System.Enum.Parse(typeof(Booster), split[8]);
        seconds = int.Parse(split[9]);
        startAtId = int.Parse(split[10]);

        // _sprites must already be set by Load and must have more than index entries.
        sprite = _sprites[index];
    }

	/// <summary>
	/// Looks up by list position, which matches the index column only when rows are stored in index
	/// order.
	/// </summary>
	public static DataPackage GetAt(int index)
	{
		return _list[index];
	}

	public static int Count
	{
		get { return _list.Count; }
	}

	public static bool isOnCoinBoost
	{
		get
		{
			// Start id 4 serves as the coin boost timer and start id 6 as the experience boost
			// timer.
			return remainSecondsByStartId(4) > 0;
		}
	}
	public static bool isOnExpBoost
	{
		get
		{
			return remainSecondsByStartId(6) > 0;
		}
	}
	
	// startId 0~7 8개 배열
	public static void SetRemainPackageSeconds(int startId, int seconds)
    {
        // Stores an absolute expiry. If the clock reads 100 and seconds is 600, the slot holds
        // 700, and at clock 250 remainSecondsByStartId returns 450. A startId outside 0 to 7
        // throws IndexOutOfRangeException.
        remainPackageSeconds[startId] = seconds + TimeCheckManager.realtimeSinceStartup;
    }

	public static int remainSecondsByStartId(int startId)
    {
        return remainPackageSeconds[startId] - TimeCheckManager.realtimeSinceStartup;
    }

    public static string remainTimeStringByStartId(int startId)
    {
        // Only the largest nonzero unit is shown. 90000 s gives day 1 and displays 2 because day +
        // 1 is passed; 5400 s gives hour 1; 90 s gives minute 1; 45 s gives 45 seconds.
        if (remainSecondsByStartId(startId) <= 0)
            return LocalizeManager.instance.GetString(402);

        int day = remainSecondsByStartId(startId) / (3600 * 24);
        if (day > 0)
            return string.Format(LocalizeManager.instance.GetString(384), day + 1);

        int hour = (remainSecondsByStartId(startId) % (3600 * 24)) / 3600;
        if (hour > 0)
            return string.Format(LocalizeManager.instance.GetString(385), hour);

        int minute = ((remainSecondsByStartId(startId) % (3600 * 24)) % 3600) / 60;
        if (minute > 0)
            return string.Format(LocalizeManager.instance.GetString(386), minute);

        int seconds = ((remainSecondsByStartId(startId) % (3600 * 24)) % 3600) % 60;
        return string.Format(LocalizeManager.instance.GetString(387), seconds);

    }
    
    public static void Load(string text)
	{
		string[] lines = text.Split('\n');

		_list = new List<DataPackage>();

        // Sprites are fetched before any row is parsed because the constructor reads them.
        _sprites = ResourceManager.Instance.packagepack;

		for (int i = 0; i < lines.Length; i++)
		{
			// Skips blank lines and a lone carriage return left by CRLF text, so trailing line
			// breaks add no entry.
			if (lines[i].Length < 2)
				continue;
			
			_list.Add(new DataPackage(lines[i]));
		}
	}
}

/// <summary>
/// One row of the skill table together with the player's progress on it. Static members hold the
/// table, a grid of three decks by five slots, and the number of unlocked slots.
/// </summary>
public class DataSkill {
    private readonly long[] needCoin;
    private readonly float[] cooldown;
    private readonly float[] damage;

    public readonly int index;
    public readonly string name;
    public readonly string id;
    public readonly string info;
    public readonly int Length;

    public readonly Sprite sprite;
    public readonly Sprite reinforceSprite;
    public int ReinforceLevel;

    private static Sprite[] sprites;
    private static Sprite[] reinforceSprites;

    /// <summary>
    /// The slot this skill fills in each of the three decks, or -1 when it is not placed there; Use
    /// and Release keep it in step with usedArray.
    /// </summary>
    public int[] usedIndex = new int[] { -1, -1, -1 };
    public int CurrentLevel = -1; // -1 : 잠금
    /// <summary>
    /// Number of open deck slots. Slot searches look only at the first UnlockLevel columns, and the
    /// value also indexes skillUnlockNeedCoin, so it must stay between 0 and 4.
    /// </summary>
    public static int UnlockLevel = 1;

    private static readonly int[] skillUnlockNeedCoin = new int[] { 0, 500, 7000, 100000, 2400000};

    private static List<DataSkill> _list = null;
    /// <summary>
    /// Rows are decks 0 to 2 and columns are slots 0 to 4; each cell holds a skill's index field or
    /// -1. UsedSkillAt resolves that value with GetAt, so a skill's index must equal its list
    /// position.
    /// </summary>
    private static int[,] usedArray = new int[,] {
        { -1, -1, -1, -1 ,-1},
        { -1, -1, -1, -1, -1 },
        { -1, -1, -1, -1, -1 },
    };

    /// <summary>
    /// Keyed only by the id column, so CheckByName and GetByName match ids, not name text.
    /// </summary>
    private static Dictionary<string, DataSkill> _dictionary = null;
    
    /// <summary>
    /// The row is index, id, name, info and Length, followed by Length costs, Length cooldowns and
    /// Length damages. With Length 3, costs sit in columns 5 to 7, cooldowns in 8 to 10 and damages
    /// in 11 to 13.
    /// </summary>
    private DataSkill(string[] row)
	{
		index = int.Parse(row[0]);
		id = row[1];
		name = row[2];
		info = row[3];
		Length = int.Parse(row[4]);
		needCoin = new long[Length];
		cooldown = new float[Length];
		damage = new float[Length];

        for (int i = 0; i < Length; i++)
		{
			needCoin[i] = long.Parse(row[5 + i]);
			// Invariant culture makes a value such as 1.5 parse the same on any device locale.
			cooldown[i] = float.Parse(row[5 + Length + i], System.Globalization.CultureInfo.InvariantCulture);
            damage[i] = float.Parse(row[5 + Length * 2 + i], System.Globalization.CultureInfo.InvariantCulture);
        }
       
        

        sprite = sprites[index];
        reinforceSprite = reinforceSprites[index];
    }

    public static int CurrentUnlockNeedCoin
    {
        get
        {
            return skillUnlockNeedCoin[UnlockLevel];
        }
    }

    public static int CanUseIndex
    {
        get {
            return CanUseIndexByDeckIndex(DeckManager.deckIndex);
        } 
    }

    /// <summary>
    /// Returns the first empty slot among the first UnlockLevel columns, or -1 when all are full.
    /// With UnlockLevel 2 and a deck row of {3, -1, ...} it returns 1.
    /// </summary>
    public static int CanUseIndexByDeckIndex(int deckIndex) {
        for (int i = 0; i < UnlockLevel; i++)
        {
            if (usedArray[deckIndex, i] == -1)
            {
                return i;
            }
        }
        return -1;
    }
    
    public static int Count
	{
		get { return _list.Count; }
	}

	public static DataSkill GetAt(int index)
	{
		return _list[index];
	}

		// 0 ~ usedArray.GetLength(0) -1 
	public static DataSkill UsedSkillAt(int deckIndex, int index)
	{
        // Returns null for an empty slot. deckIndex must be 0 to 2 and index 0 to 4.
        int gi = usedArray[deckIndex, index];
		if (gi == -1)
		{
			return null;
		}

		return GetAt(gi);
    }

    public static DataSkill UsedSkillAt(int index)
    {
        int gi = usedArray[DeckManager.deckIndex, index];
        if (gi == -1)
        {
            return null;
        }

        return GetAt(gi);
    }

    public static bool CheckByName(string name)
	{
		return _dictionary.ContainsKey(name);
	}

	public static DataSkill GetByName(string name)
	{
		return _dictionary[name];
	}
	
	public static bool CheckById(string id)
	{
		return _dictionary.ContainsKey(id);
	}

	public static DataSkill GetById(string id)
	{
		return _dictionary[id];
	}

    /// <summary>
    /// Replaces both tables on every call. A duplicate id throws from Dictionary.Add, which leaves
    /// the tables partly filled.
    /// </summary>
    public static void Load(string text)
    {
        _list = new List<DataSkill>();
        _dictionary = new Dictionary<string, DataSkill>();
        sprites = ResourceManager.Instance.skillPack;
        reinforceSprites = ResourceManager.Instance.reinforceSkillPack;

       
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            // Reading stops at the first empty line, so any rows after a blank line are never
            // read.
            if (lines[i].Equals(string.Empty)) break;
            string[] row = lines[i].Split('\t');
            DataSkill instance = new DataSkill(row);
            _list.Add(instance);
            _dictionary.Add(instance.id, instance);
        }
        
        validChecker = new ValidCheck(GetStringData());

    }

    /// <summary>
    /// Joins values with no separators. For each skill it appends all five unlock costs, then that
    /// skill's damages, cooldowns and costs. Floats use the current culture's ToString, and an
    /// empty list yields an empty string.
    /// </summary>
    private static string GetStringData()
    {
        string retval = string.Empty;
        for (int i = 0; i < _list.Count; i++)
        {
            for (int t = 0; t < skillUnlockNeedCoin.Length; ++t)
            {
                retval += skillUnlockNeedCoin[t].ToString();
            }

            for (int t = 0; t < _list[i].damage.Length; ++t)
            {
                retval += _list[i].damage[t].ToString();
            }

            for (int t = 0; t < _list[i].cooldown.Length; ++t)
            {
                retval += _list[i].cooldown[t].ToString();
            }

            for (int t = 0; t < _list[i].needCoin.Length; ++t)
            {
                retval += _list[i].needCoin[t].ToString();
            }
        }

        return retval;
    }

    public static bool CheckValid()
    {

        // Rebuilds the string from current values and passes it together with a callback that,
        // when invoked, raises a ban code and shows network error string 442.
        return validChecker.CheckValid(GetStringData(), delegate ()
        {
            NetworkingManager.Instance.UserBanCodeUp();
            NetworkingManager.Instance.NetworkError(LocalizeManager.instance.GetString(442));
            return;
        });
    }

    /// <summary>
    /// Cost of the next level, or 0 at the last level. With Length 5, a locked skill (-1) returns
    /// needCoin[0], level 2 returns needCoin[3] and level 4 returns 0.
    /// </summary>
    public long CurrentNeedCoin
    {
        get
        {
            if (CurrentLevel + 1 >= Length)
                return 0;
            else
                return needCoin[CurrentLevel + 1];
        }
    }
    /// <summary>
    /// Needs a CurrentLevel of 0 or more, because -1 (locked) is not a valid array index;
    /// CurrentDamage has the same requirement.
    /// </summary>
    public float CurrentCooldown
    {
        get
        {
            return cooldown[CurrentLevel];
        }
    }
    public float CurrentDamage
    {
        get
        {
            return damage[CurrentLevel];
        }
    }
    
    /// <summary>
    /// Most cases have three branches: a locked skill shows level 0 values, the last level shows
    /// current values, and any other level shows current ▶ next. With Length 3, CurrentLevel 2
    /// counts as last because 2 &gt;= 3 - 1.
    /// </summary>
    public string CurrentDataString
    {
        get
        {
            StringBuilder stringBuilder = new StringBuilder(400);
            switch (index)
            {
                case 1: // fire
                    if (this.CurrentLevel == -1)
                    {
                        stringBuilder.Append(LocalizeManager.instance.GetString(22));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(cooldown[0].ToString("N1"));
                        stringBuilder.Append( LocalizeManager.instance.GetString(23));
                        stringBuilder.AppendLine();

                        stringBuilder.Append(LocalizeManager.instance.GetString(24) );
                        stringBuilder.Append(" ");
                        // P1 shows a fraction as a percentage, so 0.25 appears as 25.0 with the
                        // culture's percent sign.
                        stringBuilder.Append(damage[0].ToString("P1"));
                    }
                    else if (this.CurrentLevel >= this.cooldown.Length - 1)
                    {
                        stringBuilder.Append(LocalizeManager.instance.GetString(22));
                        stringBuilder.Append(" ");
                        stringBuilder.Append( cooldown[CurrentLevel].ToString("N1") );
                        stringBuilder.Append( LocalizeManager.instance.GetString(23));
                        stringBuilder.AppendLine();

                        stringBuilder.Append(LocalizeManager.instance.GetString(24));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(damage[CurrentLevel].ToString("P1"));
                    }
                    else
                    {
                        stringBuilder.Append(LocalizeManager.instance.GetString(22)); 
                        stringBuilder.Append(" ");
                        stringBuilder.Append( cooldown[CurrentLevel].ToString("N1") );
                        stringBuilder.Append(LocalizeManager.instance.GetString(23));
                        // Only the fire case shows the next cooldown; the poison and default cases
                        // put the arrow on damage alone.
                        stringBuilder.Append(" ▶ ");
                        stringBuilder.Append(cooldown[CurrentLevel + 1].ToString("N1"));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(LocalizeManager.instance.GetString(23));

                        stringBuilder.AppendLine();

                        stringBuilder.Append(LocalizeManager.instance.GetString(24));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(damage[CurrentLevel].ToString("P1"));
                        stringBuilder.Append(" ▶ ");
                        stringBuilder.Append(damage[CurrentLevel + 1].ToString("P1"));

                    }
                    break;


                case 3: // poison
                    if (this.CurrentLevel == -1)
                    {
                        stringBuilder.Append(LocalizeManager.instance.GetString(22));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(cooldown[0].ToString("N1"));
                        stringBuilder.Append(LocalizeManager.instance.GetString(23));

                        stringBuilder.AppendLine();

                        stringBuilder.Append(LocalizeManager.instance.GetString(25));
                        stringBuilder.Append(" x");
                        stringBuilder.Append(damage[0].ToString("N2"));
                    }
                    else if (this.CurrentLevel >= this.cooldown.Length - 1)
                    {
                        stringBuilder.Append(LocalizeManager.instance.GetString(22));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(cooldown[CurrentLevel].ToString("N1"));
                        stringBuilder.Append(LocalizeManager.instance.GetString(23));

                        stringBuilder.AppendLine();

                        stringBuilder.Append(LocalizeManager.instance.GetString(25));
                        stringBuilder.Append(" x");
                        stringBuilder.Append(damage[CurrentLevel].ToString("N2"));
                    }
                    else
                    {
                        stringBuilder.Append(LocalizeManager.instance.GetString(22));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(cooldown[CurrentLevel].ToString("N1"));
                        stringBuilder.Append(LocalizeManager.instance.GetString(23));

                        stringBuilder.AppendLine();

                        stringBuilder.Append(LocalizeManager.instance.GetString(25));
                        stringBuilder.Append(" x");
                        stringBuilder.Append(damage[CurrentLevel].ToString("N2"));
                        stringBuilder.Append(" ▶ x");
                        stringBuilder.Append(damage[CurrentLevel + 1].ToString("N2"));
                    }
                    break;

                // This case ignores CurrentLevel: the cooldown is always level 0 and the damage
                // comes from ClanManager.flagDamage.
                case 18: // Flag attack
                    stringBuilder.Append(LocalizeManager.instance.GetString(22));    // 재사용 대기시간
                    stringBuilder.Append(" ");
                    stringBuilder.Append(cooldown[0].ToString("N1")); //cooldown
                    stringBuilder.Append(LocalizeManager.instance.GetString(23));
                    stringBuilder.AppendLine();
                    stringBuilder.Append(LocalizeManager.instance.GetString(26));    // 속성 데미지
                    stringBuilder.Append(" x");
                    stringBuilder.Append(ClanManager.flagDamage.ToString("N2"));
                    

                    break;
                default:
                    if (this.CurrentLevel == -1)
                    {
                        stringBuilder.Append(LocalizeManager.instance.GetString(22));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(cooldown[0].ToString("N1"));
                        stringBuilder.Append(LocalizeManager.instance.GetString(23));

                        stringBuilder.AppendLine();

                        stringBuilder.Append(LocalizeManager.instance.GetString(26));
                        stringBuilder.Append(" x");
                        stringBuilder.Append(damage[0].ToString("N2"));
                    }
                    else if (this.CurrentLevel >= this.cooldown.Length - 1)
                    {
                        stringBuilder.Append(LocalizeManager.instance.GetString(22));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(cooldown[CurrentLevel].ToString("N1"));
                        stringBuilder.Append(LocalizeManager.instance.GetString(23));

                        stringBuilder.AppendLine();

                        stringBuilder.Append(LocalizeManager.instance.GetString(26));
                        stringBuilder.Append(" x");
                        stringBuilder.Append(damage[CurrentLevel].ToString("N2"));
                    }
                    else
                    {
                        stringBuilder.Append(LocalizeManager.instance.GetString(22));
                        stringBuilder.Append(" ");
                        stringBuilder.Append(cooldown[CurrentLevel].ToString("N1"));
                        stringBuilder.Append(LocalizeManager.instance.GetString(23));

                        stringBuilder.AppendLine();

                        stringBuilder.Append(LocalizeManager.instance.GetString(26));
                        stringBuilder.Append(" x");
                        stringBuilder.Append(damage[CurrentLevel].ToString("N2"));
                        stringBuilder.Append(" ▶ x");
                        stringBuilder.Append(damage[CurrentLevel + 1].ToString("N2"));
                    }
                    break;

            }

            stringBuilder.AppendLine();
            
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Fills the first free slot of the deck and records it in usedIndex. There must be a free
    /// slot, because -1 from CanUseIndexByDeckIndex is not a valid column.
    /// </summary>
    public void Use(int deckIndex)
    {
        int index = CanUseIndexByDeckIndex(deckIndex);
        usedIndex[deckIndex] = index;
        usedArray[deckIndex, index] = this.index;
    }

    /// <summary>
    /// The skill must currently be placed in this deck, because a usedIndex of -1 is not a valid
    /// column.
    /// </summary>
    public void Release(int deckIndex)
    {
        int index = usedIndex[deckIndex];
        usedArray[deckIndex, index] = -1;
        usedIndex[deckIndex] = -1;
    }

    public int UsedPos()
    {
        return usedIndex[DeckManager.deckIndex];
    }
    
    /// <summary>
    /// Applies comma-separated levels by list position, and a non-numeric entry sets level 0. Empty
    /// text leaves the levels unchanged. The text must have no more entries than there are skills.
    /// </summary>
    public static void LoadLevel(string text)
    {
        if (text.Equals(string.Empty)) return;

        string[] lines = text.Split(',');
        for (int i = 0; i < lines.Length; i++)
        {
            if (int.TryParse(lines[i], out int temp))
                GetAt(i).CurrentLevel = int.Parse(lines[i]);
            else
                GetAt(i).CurrentLevel = 0;

        }
    }

    /// <summary>
    /// Each entry is one deck's list as written by UsedSaveData, and loading stops at the first
    /// empty entry. Only the first UnlockLevel values are read, and Use fills the next free slot,
    /// so gaps close up: with UnlockLevel 2, "-1,4,-1,-1,-1" puts skill 4 in slot 0.
    /// </summary>
    public static void LoadUsedData(string[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            string text = array[i];
            if (text.Equals(string.Empty))
            {
                break;
            }

            string[] lines = text.Split(',');
            for (int j = 0; j < UnlockLevel; j++)
            {
                if (int.TryParse(lines[j], out int temp))    // ,가 0개
                {
                    int gi = int.Parse(lines[j]);
                    if (gi != -1)
                    {
                        GetAt(gi).Use(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Follows the same format and rules as LoadLevel, but fills ReinforceLevel.
    /// </summary>
    public static void LoadReinForceSkillData(string text)
    {
        if (text.Equals(string.Empty)) return;

        string[] lines = text.Split(',');
        for (int i = 0; i < lines.Length; i++)
        {
            if (int.TryParse(lines[i], out int temp))
                GetAt(i).ReinforceLevel = int.Parse(lines[i]);
            else
                GetAt(i).ReinforceLevel = 0;
        }
    }

    /// <summary>
    /// Writes each CurrentLevel in list order, for example "2,-1,0", in the form LoadLevel reads.
    /// </summary>
    public static string SaveData()
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < Count; i++)
        {
            builder.Append(GetAt(i).CurrentLevel);
            if (i < Count - 1)
            {
                builder.Append(',');
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Always writes five values, including locked slots, for example "3,-1,-1,-1,-1".
    /// </summary>
    public static string UsedSaveData(int deckIndex)
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < 5; i++)
		{
			DataSkill skill = UsedSkillAt(deckIndex, i);
			if (skill == null)
			{
				builder.Append(-1);
			}
			else
			{
				builder.Append(skill.index);
			}
			if (i < 4)
			{
				builder.Append(',');
			}
		}

		return builder.ToString();
	}
    
    public static string ReinforceSaveData()
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < Count; i++)
        {
            builder.Append(GetAt(i).ReinforceLevel);
            if (i < Count - 1)
            {
                builder.Append(',');
            }
        }

        return builder.ToString();
    }


    private static ValidCheck validChecker = null;

}
