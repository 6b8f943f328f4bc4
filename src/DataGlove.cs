/*
 * Loads a static table of glove kinds from tab-separated text, each with a sprite, and keeps a
 * static list of owned gloves with their rolled options, upgrade level, cost and per-deck equip
 * slots. DataGlove.Load must run before DataObtainGlove.Load or AddByGloveGrade, because owned
 * gloves look up their kind by index. Option values are rolled between bounds that scale with a
 * challenge level, and the value 1 marks an option as absent throughout. When loading, each owned
 * glove's level is worked back from its distinct value and compared with its stored challenge
 * level, and the glove is rerolled if they differ by more than 2. SaveData and the row constructor
 * use the same 13-column line format.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Immutable definition of one glove kind, created only by Load; the list and sprite pack are
/// static and shared with DataObtainGlove.
/// </summary>
public class DataGlove {
    public readonly int index;
    public readonly string name;
    public readonly string info;
    public readonly string skillname = string.Empty;
    /// <summary>
    /// Together with maxDistinctValue this spans the range that GetGloveLevel maps onto 0..300 and
    /// that new gloves place their distinct value in.
    /// </summary>
    public readonly float minDistinctValue;// 기본옵션 수치 (최소)
    public readonly float maxDistinctValue;// 기본옵션 수치 (최대)
    /// <summary>
    /// Taken from the sprite pack at the row's own index, so the pack needs more entries than the
    /// largest index in the table.
    /// </summary>
    public readonly Sprite sprite;

    private static List<DataGlove> _list;
    private static Sprite[] _sprites;

    /// <summary>
    /// Reads the last sprite of the pack assigned in Load, so it can only be used after Load.
    /// </summary>
    public static Sprite NormalSprite { get { return _sprites[_sprites.Length-1]; } }

    /// <summary>
    /// Base bounds for each option; every challenge-level function below moves between one min/max
    /// pair.
    /// </summary>
    public const float minDamage = 1.5f;
    public const float maxDamage = 45f;
    public const float minCriDamage = 1.5f;
    public const float maxCriDamage = 45f;
    public const float minCriRate = 0.05f;
    public const float maxCriRate = 0.5f;
    public const float minCoinRate = 1.2f;
    public const float maxCoinRate = 21f;
    public const float minExpRate = 1.2f;
    public const float maxExpRate = 21f;
    public const float minMoveSpeed = 1.4f;
    public const float maxMoveSpeed = 4f;
    /// <summary>
    /// Half-width of the roll window in challenge levels: lower bounds use lv-4 and upper bounds
    /// lv+6, so the window spans 10 levels.
    /// </summary>
    private const int RANGE = 5;

    /// <summary>
    /// Columns are index, name, info, skill name, min and max distinct value; the floats are parsed
    /// with the invariant culture, so the table must use '.' as the decimal point whatever the
    /// device locale.
    /// </summary>
    private DataGlove(string[] row) {
        index = int.Parse(row[0]);
        name = row[1];
        info = row[2];
        skillname = row[3];
        minDistinctValue = float.Parse(row[4], System.Globalization.CultureInfo.InvariantCulture);
        maxDistinctValue = float.Parse(row[5], System.Globalization.CultureInfo.InvariantCulture);
        sprite = _sprites[index];
    }

    public static int Count {
        get {
            return _list.Count;
        }
    }

    /// <summary>
    /// Replaces any earlier table; rows are split on '\n' and columns on tabs.
    /// </summary>
    public static void Load(string text) {
        string[] rows = text.Split('\n');

        _list = new List<DataGlove>();

        // Must be set before the loop, because each constructor call indexes this pack.
        _sprites = ResourceManager.Instance.glovePack;

        for (int i = 0; i < rows.Length; i++) {

            // Parsing ends at the first empty line, so a trailing newline is harmless but rows
            // after a blank line are never read.
            if (rows[i].Equals(string.Empty)) {

                break;
            }

            string[] row = rows[i].Split('\t');
            DataGlove data = new DataGlove(row);
            _list.Add(data);
        }
    }

    /// <summary>
    /// Lower roll bound for damage at challenge level lv, moved along the range in steps of
    /// range/DataChallenge.Count and never below minDamage. With 100 challenges, lv 50 gives 1.5 +
    /// 43.5*46/100 = 21.51, and lv 0 gives -0.24, which is raised to 1.5.
    /// </summary>
    public static float MinDamageByChallengeLevel(int lv) {
        float range = maxDamage - minDamage;
        return Mathf.Max(minDamage, minDamage + range * (lv - RANGE + 1) / DataChallenge.Count);
    }

    /// <summary>
    /// Upper bound of the same window, capped at maxDamage; with 100 challenges, lv 50 gives 1.5 +
    /// 43.5*56/100 = 25.86.
    /// </summary>
    public static float MaxDamageByChallengeLevel(int lv) {
        float range = maxDamage - minDamage;
        return Mathf.Min(maxDamage, minDamage + range * (lv + RANGE + 1) / DataChallenge.Count);
    }

    /// <summary>
    /// Same scheme as the damage pair, here over crit rate 0.05..0.5.
    /// </summary>
    public static float MinCriRateChallengeLevel(int lv) {
        float range = maxCriRate - minCriRate;
        return Mathf.Max(minCriRate, minCriRate + range * (lv - RANGE + 1) / DataChallenge.Count);
    }

    public static float MaxCriRateByChallengeLevel(int lv) {
        float range = maxCriRate - minCriRate;
        return Mathf.Min(maxCriRate, minCriRate + range * (lv + RANGE + 1) / DataChallenge.Count);
    }

    public static float MinCriDamageChallengeLevel(int lv) {
        float range = maxCriDamage - minCriDamage;
        return Mathf.Max(minCriDamage, minCriDamage + range * (lv - RANGE + 1) / DataChallenge.Count);
    }

    public static float MaxCriDamageByChallengeLevel(int lv) {
        float range = maxCriDamage - minCriDamage;
        return Mathf.Min(maxCriDamage, minCriDamage + range * (lv + RANGE + 1) / DataChallenge.Count);
    }

    /// <summary>
    /// Same scheme over coin rate; the lower bounds in these functions are floored only from below
    /// and the upper bounds capped only from above.
    /// </summary>
    public static float MinCoinRateChallengeLevel(int lv) {
        float range = maxCoinRate - minCoinRate;
        return Mathf.Max(minCoinRate, minCoinRate + range * (lv - RANGE + 1) / DataChallenge.Count);
    }

    public static float MaxCoinRateByChallengeLevel(int lv) {
        float range = maxCoinRate - minCoinRate;
        return Mathf.Min(maxCoinRate, minCoinRate + range * (lv + RANGE + 1) / DataChallenge.Count);
    }

    public static float MinExpRateChallengeLevel(int lv) {
        float range = maxExpRate - minExpRate;
        return Mathf.Max(minExpRate, minExpRate + range * (lv - RANGE + 1) / DataChallenge.Count);
    }

    public static float MaxExpRateByChallengeLevel(int lv) {
        float range = maxExpRate - minExpRate;
        return Mathf.Min(maxExpRate, minExpRate + range * (lv + RANGE + 1) / DataChallenge.Count);
    }

    public static float MinMoveSpeedChallengeLevel(int lv) {
        float range = maxMoveSpeed - minMoveSpeed;
        return Mathf.Max(minMoveSpeed, minMoveSpeed + range * (lv - RANGE + 1) / DataChallenge.Count);
    }

    public static float MaxMoveSpeedByChallengeLevel(int lv) {
        float range = maxMoveSpeed - minMoveSpeed;
        return Mathf.Min(maxMoveSpeed, minMoveSpeed + range * (lv + RANGE + 1) / DataChallenge.Count);
    }

    /// <summary>
    /// Draws a kind index that differs from excludeIndex by retrying, so when excludeIndex is a
    /// valid index it needs at least two loaded kinds to end.
    /// </summary>
    public static int GetRandomOptionForZ(int excludeIndex) {
        int index;
        do {
            // The integer Random.Range excludes its upper end, giving 0..Count-1.
            index = Random.Range(0, _list.Count);
        } while (excludeIndex == index);

        return index;
    }

    public static DataGlove GetAt(int index) {
        return _list[index];
    }

    /// <summary>
    /// Undoes lv upgrades by multiplying by 0.9523 (about 1/1.05, the upgrade factor) and then maps
    /// the base value linearly from min..max onto 0..300, truncating and clamping. A glove made at
    /// level L has base value min + (max-min)*(L+1)/300, so this returns about L+1, or L when float
    /// rounding falls just short.
    /// </summary>
    public int GetGloveLevel(float _distinctValue, int lv) {
        for (int i = 0; i < lv; i++) {
            _distinctValue *= 0.9523f;
        }

        return Mathf.Clamp(
            (int)(
                (_distinctValue - minDistinctValue) / (maxDistinctValue - minDistinctValue) * 300),0,300);
    }
}


/// <summary>
/// One owned glove. The static members hold the owned list and the equipped list position for each
/// deck, and grade (0..4) indexes the per-grade arrays.
/// </summary>
public class DataObtainGlove {
    private int _index;
    private int _indexForZ;
    private int _level = 0;
    private int _challengeLevel;
    private long _needCoin;

    private float _distinctValue;
    private float _damage;
    private float _criRate;
    private float _criDamage;
    private float _coinRate;
    private float _moveSpeed;
    private float _expRate;
    private readonly DataGlove _data;
    private DataGlove _dataForZ;
    private readonly int _grade;
    /// <summary>
    /// Starting upgrade cost per grade; Upgrade doubles it, so a grade 0 glove at level 3 costs
    /// 10000*8 = 80000.
    /// </summary>
    private static readonly int[] startNeedCoinByGrade = new int[] { 10000, 50000, 200000, 1000000, 1000000 };
    /// <summary>
    /// Only read through MaxLevel and isMaxLevel; Upgrade itself does not check it.
    /// </summary>
    private static readonly int[] maxLevelByGrade = new int[] { 20, 20, 20, 40, 40 };
    /// <summary>
    /// One list position per deck, -1 meaning nothing equipped; positions shift when RemoveAt
    /// removes an earlier glove.
    /// </summary>
    public static int[] UseIndexArray = new int[] { -1, -1, -1 };
    /// <summary>
    /// Set by CheckGloveAbility when a loaded glove is rerolled; nothing in this class clears it.
    /// </summary>
    public static bool isChangedGloveOption = false;

    private static List<DataObtainGlove> _list;
    private const int MAX_UPGRADE_LEVEL = 10;
    private const int DELTA_COIN = 2;
    /// <summary>
    /// Factor applied to every active value per upgrade; UpgradeHint shows it as 5%.
    /// </summary>
    private const float DELTA_VALUE = 1.05f;

    public int Level {
        get {
            return _level;
        }
    }

    public int MaxLevel {
        get {
            return maxLevelByGrade[_grade];
        }
    }

    public bool isMaxLevel {
        get {
            return _level == MaxLevel;
        }
    }

    public float Damage {
        get {
            return _damage;
        }
    }

    public long NeedCoin {
        get {
            return _needCoin;
        }
    }
    public float DistinctValue {
        get {
            return _distinctValue;
        }
    }
    public float CriRate {
        get {
            return _criRate;
        }
    }
    public float CriDamage {
        get {
            return _criDamage;
        }
    }
    public float CoinRate {
        get {
            return _coinRate;
        }
    }
    public float ExpRate {
        get {
            return _expRate;
        }
    }
    public float MoveSpeed {
        get {
            return _moveSpeed;
        }
    }

    public int Index {
        get {
            return _index;
        }
    }
    public int Grade {
        get {
            return _grade;
        }
    }

    public int ChallengeLevel {
        get {
            return _challengeLevel;
        }
    }

    public DataGlove Data {
        get {
            return _data;
        }
    }

    public DataGlove DataForZ {
        get {
            return _dataForZ;
        }
    }

    /// <summary>
    /// Grade 4 gloves carry a second kind in DataForZ, whose info Info shows first.
    /// </summary>
    public bool isZGlove {
        get {
            return Grade == 4;
        }
    }

    /// <summary>
    /// Used for freshly rolled gloves: level starts at 0, and etcValues is in the order damage,
    /// crit damage, crit rate, coin, exp, move speed, which is not the save column order. The
    /// second kind is looked up only for grade 4; other grades keep the index as given.
    /// </summary>
    private DataObtainGlove(int grade, int gloveIndex, int challengeLevel,float distinctValue, int gloveIndexForZ, float[] etcValues) {
        _index = gloveIndex;
        _needCoin = startNeedCoinByGrade[grade];
        _distinctValue = distinctValue;

        _indexForZ = gloveIndexForZ;

        _damage = etcValues[0];
        _criDamage = etcValues[1];
        _criRate = etcValues[2];
        _coinRate = etcValues[3];
        _expRate = etcValues[4];
        _moveSpeed = etcValues[5];
        _challengeLevel = challengeLevel;
        _grade = grade;
        _data = DataGlove.GetAt(_index);
        if (_grade == 4) {
            _dataForZ = DataGlove.GetAt(gloveIndexForZ);
        }
    }

    /// <summary>
    /// Parses a saved line: index, grade, level, cost, damage, distinct, crit rate, crit damage,
    /// coin, then optionally exp, move speed, challenge level and second kind index. Floats here
    /// and in ToString both go through the current culture.
    /// </summary>
    private DataObtainGlove(string row) {
        string[] cols = row.Split('\t');

        _index = int.Parse(cols[0]);
        _grade = int.Parse(cols[1]);
        _level = int.Parse(cols[2]);
        _needCoin = long.Parse(cols[3]);
        _damage = float.Parse(cols[4]);
        _distinctValue = float.Parse(cols[5]);
        _criRate = float.Parse(cols[6]);
        _criDamage = float.Parse(cols[7]);
        _coinRate = float.Parse(cols[8]);
        // Rows with 9 or fewer columns have no exp or move speed option, so both are set to 1, the
        // "absent" value. Rows with 11 columns or fewer have no challenge level, and -1 marks it as
        // unknown.
        if (cols.Length <=9) {
            //for save data before
            _expRate = 1f;
            _moveSpeed = 1f;
            _challengeLevel = -1;
        } else {
            _expRate = float.Parse(cols[9]);
            _moveSpeed = float.Parse(cols[10]);
            if (cols.Length <= 11) {
                _challengeLevel = -1;
            } else {
                _challengeLevel = int.Parse(cols[11]);
            }
        }
        _data = DataGlove.GetAt(_index);

        // A grade 4 row needs all 13 columns, since column 12 holds the second kind.
        if (_grade == 4) {
            _indexForZ = int.Parse(cols[12]);
            _dataForZ = DataGlove.GetAt(_indexForZ);
        } else {
            _indexForZ = -1;
        }
    }

    public static int Count {
        get {
            return _list.Count;
        }
    }

    /// <summary>
    /// Reads or writes the slot of the deck currently selected in DeckManager.
    /// </summary>
    public static int UseIndex
    {
        get
        {
            return UseIndexArray[DeckManager.deckIndex];
        }
        set
        {
            UseIndexArray[DeckManager.deckIndex] = value;
        }
    }

    public static int UseIndexByDeckIndex(int deckIndex)
    {
        return UseIndexArray[deckIndex];
    }

    /// <summary>
    /// One ToString line per glove in list order; the saved used indices refer to this order, so it
    /// must not change between save and load. Before Load it returns an empty string.
    /// </summary>
    public static string SaveData {
        get {
            StringBuilder builder = new StringBuilder();

            if(_list == null) {
                return string.Empty;
            }
            for (int i = 0; i < _list.Count; i++) {
                builder.Append(_list[i].ToString());
                builder.AppendLine();
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// True when any deck has this list position equipped.
    /// </summary>
    public static bool isMoutingAnyDeck(int index)
    {
        for (int i = 0; i < UseIndexArray.Length;i++) {
            if(UseIndexArray[i] == index)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Out-of-range positions give null instead of throwing, so UsedGlove returns null for a stale
    /// slot.
    /// </summary>
    public static DataObtainGlove Get(int index) {
        if(index < 0 || index >=_list.Count) {
            return null;
        }
        return _list[index];
    }

    /// <summary>
    /// Changes only the current deck and refreshes the main view when one exists; the two-argument
    /// overload sets a given deck without refreshing.
    /// </summary>
    public static void Use(int index) {
        UseIndex = index;

        if (MainManager.Instance) {
            MainManager.Instance.UpdateGlove();
        }
    }

    public static void Use(int index, int deckIndex)
    {
        UseIndexArray[deckIndex] = index;
    }

    public static DataObtainGlove UsedGlove() {
        int index = UseIndex;
        if(index == -1) {
            return null;
        }
        return Get(index);
    }

    /// <summary>
    /// Fixed capacity of 40 owned gloves.
    /// </summary>
    public static int MaxCount {
        get {
            return 40;
        }
    }

    public static void Release() {
        UseIndex = -1;

        if (MainManager.Instance) {
            MainManager.Instance.UpdateGlove();
        }
    }
    public static void Release(int deckIndex)
    {
        UseIndexArray[deckIndex] = -1;
    }
    /// <summary>
    /// Keeps deck slots aligned with the list: a slot on the removed glove becomes -1 and slots
    /// after it shift down by one, so {2, 5, -1} with position 2 removed becomes {-1, 4, -1}.
    /// </summary>
    public static void RemoveAt(int index) {
        for(int i=0; i<UseIndexArray.Length; i++) {
            if(UseIndexArray[i] == index) {
                UseIndexArray[i] = -1;
            }
            else if(index < UseIndexArray[i]) {
                UseIndexArray[i]--;
            }
        }

        _list.RemoveAt(index);
        if (MainManager.Instance) {
            MainManager.Instance.UpdateGlove();
        }
    }

    public static void InfoAt(int index) {
        _list[index].Info();
    }

    /// <summary>
    /// Rebuilds the owned list; on empty text it returns before touching UseIndexArray, which keeps
    /// its earlier values.
    /// </summary>
    public static void Load(string text,int[] usedIndex) {
        _list = new List<DataObtainGlove>();

        if (text.Equals(string.Empty)) {
            return;
        }
        string[] rows = text.Split('\n');

        for (int i = 0; i < rows.Length; i++) {
            if (rows[i].Equals(string.Empty)) {
                break;
            }
            DataObtainGlove tGlove = new DataObtainGlove(rows[i]);
            // Each loaded glove may be rerolled here before it joins the list.
            tGlove = CheckGloveAbility(tGlove);
            _list.Add(tGlove);
        }
        // usedIndex may hold at most three entries; Use and Release with a deck index write the
        // value just copied and do not refresh the main view.
        for(int i=0; i< usedIndex.Length; i++) {
            UseIndexArray[i] = usedIndex[i];
            if (UseIndexArray[i]!=-1) {
                Use(UseIndexArray[i],i);
            } else {
                Release(i);
            }
        }
    }

    /// <summary>
    /// A glove with challenge level 30 whose computed level is 31 is kept, while one computing to
    /// 40 is rebuilt at level 30. Gloves with challenge level -1 are never checked.
    /// </summary>
    private static DataObtainGlove CheckGloveAbility(DataObtainGlove tGlove) {
        int calcdLevel = tGlove.Data.GetGloveLevel(tGlove.DistinctValue, tGlove.Level);
        if (Mathf.Abs(calcdLevel - tGlove.ChallengeLevel) > 2 && tGlove.ChallengeLevel != -1) {
            //하한치 혹은 상한치 넘는 값의 글러브
            isChangedGloveOption = true;
            return ResetGlove(tGlove, tGlove.ChallengeLevel);
        }

        return tGlove;
    }

    /// <summary>
    /// Rebuilds the glove at challenge level cLv while keeping its kind, second kind, grade and
    /// which options are active (values still at 1 stay absent). The active values are rerolled and
    /// the distinct value reset, then Upgrade is replayed up to the old level, so a grade 1 glove
    /// at level 3 again costs 50000*8 = 400000.
    /// </summary>
    private static DataObtainGlove ResetGlove(DataObtainGlove tGlove, int cLv) {
        int originLv = tGlove.Level;
        DataGlove originData = DataGlove.GetAt(tGlove.Data.index);

        tGlove._needCoin = startNeedCoinByGrade[tGlove.Grade];
        tGlove._level = 0;
        tGlove._distinctValue = originData.minDistinctValue
            + (originData.maxDistinctValue - originData.minDistinctValue) * (cLv + 1) / 300f;
        if (tGlove._damage != 1f) {
            tGlove._damage = Random.Range(DataGlove.MinDamageByChallengeLevel(cLv),DataGlove.MaxDamageByChallengeLevel(cLv));
        }
        if(tGlove._criDamage != 1f) {
            tGlove._criDamage = Random.Range(DataGlove.MinCriDamageChallengeLevel(cLv), DataGlove.MaxCriDamageByChallengeLevel(cLv));
        }
        if(tGlove._criRate != 1f) {
            tGlove._criRate = Random.Range(DataGlove.MinCriRateChallengeLevel(cLv), DataGlove.MaxCriRateByChallengeLevel(cLv));
        }
        if (tGlove._coinRate != 1f) {
            tGlove._coinRate = Random.Range(DataGlove.MinCoinRateChallengeLevel(cLv), DataGlove.MaxCoinRateByChallengeLevel(cLv));
        }
        if (tGlove._expRate != 1f) {
            tGlove._expRate = Random.Range(DataGlove.MinExpRateChallengeLevel(cLv), DataGlove.MaxExpRateByChallengeLevel(cLv));
        }
        if (tGlove._moveSpeed != 1f) {
            tGlove._moveSpeed = Random.Range(DataGlove.MinMoveSpeedChallengeLevel(cLv), DataGlove.MaxMoveSpeedByChallengeLevel(cLv));
        }

        // Replaying through Upgrade restores level, cost and scaling together, including the crit
        // rate and move speed caps.
        while (tGlove._level < originLv) {
            tGlove.Upgrade();
        }

        return tGlove;
    }

    public static void UpgradeAt(int index) {
        _list[index].Upgrade();
    }

    public static void ChangeOptionAt(int index) {
        _list[index].Reset();
    }

    /// <summary>
    /// Picks a random kind, places its distinct value for the given level, rolls all six options
    /// and keeps min(grade, 3) of them at random, leaving the rest at 1. Grade 0 gets no options,
    /// grade 2 gets two, and grade 4 gets three plus a second kind that differs from the first.
    /// </summary>
    public static DataObtainGlove AddByGloveGrade(int grade,int level) {
        int gloveIndex = Random.Range(0,DataGlove.Count);
        int gloveIndexForZ = -1;
        DataGlove gData = DataGlove.GetAt(gloveIndex);
        // Inverse of GetGloveLevel at zero upgrades: level 49 gives min + range*50/300, which maps
        // back to about 50.
        float distinctValue = gData.minDistinctValue
            + (gData.maxDistinctValue - gData.minDistinctValue) * (level + 1) / 300f;

        if(grade == 4) {
            gloveIndexForZ = DataGlove.GetRandomOptionForZ(gloveIndex);
        }

        float[] newFloats = new float[]{
            Random.Range(DataGlove.MinDamageByChallengeLevel(level),DataGlove.MaxDamageByChallengeLevel(level)),//Damage
            Random.Range(DataGlove.MinCriDamageChallengeLevel(level),DataGlove.MaxCriDamageByChallengeLevel(level)),//CriDamage
            Random.Range(DataGlove.MinCriRateChallengeLevel(level),DataGlove.MaxCriRateByChallengeLevel(level)),//CriRate
            Random.Range(DataGlove.MinCoinRateChallengeLevel(level),DataGlove.MaxCoinRateByChallengeLevel(level)),//CoinRate
            Random.Range(DataGlove.MinExpRateChallengeLevel(level),DataGlove.MaxExpRateByChallengeLevel(level)),//ExpRate
            Random.Range(DataGlove.MinMoveSpeedChallengeLevel(level),DataGlove.MaxMoveSpeedByChallengeLevel(level))//MoveSpeed
        };

        // 등급에 해당하는 글러브 옵션 개수만큼 옵션 확률 랜덤 설정
        float[] posibilities = new float[] { 1, 1, 1, 1, 1, 1 };
        // Retries until it hits a slot still at 1, so the chosen slots are distinct; with at most
        // 3 of 6 taken a free slot always remains.
        for (int i = 0; i < Mathf.Min(grade, 3); i++) {
            int temp;
            do {
                temp = Random.Range(0, newFloats.Length);
            } while (posibilities[temp] != 1);
            posibilities[temp] = newFloats[temp];
        }

        // Appends to the owned list and then notifies GloveManager, so the new glove is last in
        // the list.
        DataObtainGlove newGlove = new DataObtainGlove(grade, gloveIndex, level, distinctValue,gloveIndexForZ, posibilities);

        _list.Add(newGlove);
        GloveManager.Instance.Add();
        return newGlove;
    }

    /// <summary>
    /// The kind's info text followed by the distinct value as a whole percent inside a white color
    /// tag, e.g. 0.25 shows as 25%.
    /// </summary>
    public string DistinceInfo() {
        StringBuilder builder = new StringBuilder(100);

        builder.Append(Data.info);
        builder.Append(" <color=#ffffff>");
        builder.Append(_distinctValue.ToString("P0"));
        builder.Append("</color>");
        builder.AppendLine();

        return builder.ToString();
    }

    /// <summary>
    /// Localized label, then the per-upgrade gain (1.05 - 1) formatted as a whole percent, i.e. 5%.
    /// </summary>
    public string UpgradeHint() {
        StringBuilder builder = new StringBuilder(100);
        builder.Append(LocalizeManager.instance.GetString(17));//17 강화 시
        builder.Append(" + ");
        builder.Append((DELTA_VALUE -1f).ToString("P0"));
        return builder.ToString();
    }

    /// <summary>
    /// For grade 4 the first line shows the second kind's info with the distinct value; after that
    /// there is one line per active option, so a damage of 1.5 shows as 150%.
    /// </summary>
    public string Info() {
        StringBuilder builder = new StringBuilder(400);

        if (Grade == 4) {
            builder.Append(DataForZ.info);
            builder.Append(" <color=#ffffff>");
            builder.Append(_distinctValue.ToString("P0"));
            builder.Append("</color>");
            builder.AppendLine();
        }

        if (_damage != 1f) {
            builder.Append(LocalizeManager.instance.GetString(26));//26 공격력
            builder.Append(" <color=#ffffff>");
            builder.Append(_damage.ToString("P0"));
            builder.Append("</color>");
            builder.AppendLine();
        }

        if (_criDamage != 1f) {
            builder.Append(LocalizeManager.instance.GetString(29));
            builder.Append(" <color=#ffffff>");
            builder.Append(_criDamage.ToString("P0"));
            builder.Append("</color>");
            builder.AppendLine();
        }

        if (_criRate != 1f) {
            builder.Append(LocalizeManager.instance.GetString(28));//28치명타 확률
            builder.Append(" <color=#ffffff>");
            builder.Append(_criRate.ToString("P0"));
            builder.Append("</color>");
            builder.AppendLine();
        }

        if (_coinRate != 1f) {
            builder.Append(LocalizeManager.instance.GetString(30));//30 코인 획득
            builder.Append(" <color=#ffffff>");
            builder.Append(_coinRate.ToString("P0"));
            builder.Append("</color>");
            builder.AppendLine();
        }

        if (_expRate != 1f) {
            builder.Append(LocalizeManager.instance.GetString(42));//42 경험치 획득
            builder.Append(" <color=#ffffff>");
            builder.Append(_expRate.ToString("P0"));
            builder.Append("</color>");
            builder.AppendLine();
        }

        if (_moveSpeed != 1f) {
            builder.Append(LocalizeManager.instance.GetString(43));//43 이동속도
            builder.Append(" <color=#ffffff>");
            builder.Append(_moveSpeed.ToString("P0"));
            builder.Append("</color>");
            builder.AppendLine();
        }

        return builder.ToString();
    }

    /// <summary>
    /// Raises the level by one, doubles the cost and scales every active value by 1.05, capping
    /// crit rate at 0.5 (0.48 becomes 0.504, then 0.5) and move speed at 4. At grade 4's 40 levels
    /// the cost reaches 1000000*2^40, about 1.1e18, which still fits in a long.
    /// </summary>
    public void Upgrade() {
        _level++;
        _needCoin *= DELTA_COIN;
        if (_distinctValue != 1f) {
            _distinctValue *= DELTA_VALUE;
        }
        if (_damage != 1f) {
            _damage *= DELTA_VALUE;
        }
        if (_criRate != 1f) {
            _criRate = Mathf.Min(_criRate * DELTA_VALUE, DataGlove.maxCriRate);
        }
        if (_criDamage != 1f) {
            _criDamage *= DELTA_VALUE;
        }
        if (_coinRate != 1f) {
            _coinRate *= DELTA_VALUE;
        }
        if (_expRate != 1f) {
            _expRate *= DELTA_VALUE;
        }
        if (_moveSpeed != 1f) {
            _moveSpeed = Mathf.Min(_moveSpeed * DELTA_VALUE, DataGlove.maxMoveSpeed);
        }
    }

    /// <summary>
    /// Rerolls the glove in place at its challenge level, or at the level worked out by
    /// GetGloveLevel when that is -1; the derived level is not stored, so it stays -1. Level and
    /// cost go back to the grade's start, and grade 4 also draws a new second kind.
    /// </summary>
    public void Reset() {
        DataGlove data = DataGlove.GetAt(Index);
        int lv = _challengeLevel;
        if(lv == -1) {
            lv = data.GetGloveLevel(_distinctValue, Level);
        }
        _level = 0;
        _needCoin = startNeedCoinByGrade[Grade];
        float newDistinctValue = data.minDistinctValue
            + (data.maxDistinctValue - data.minDistinctValue) * (lv + 1) / 300f;

        float[] newFloats = new float[]{
            Random.Range(DataGlove.MinDamageByChallengeLevel(lv),DataGlove.MaxDamageByChallengeLevel(lv)),//Damage
            Random.Range(DataGlove.MinCriDamageChallengeLevel(lv),DataGlove.MaxCriDamageByChallengeLevel(lv)),//CriDamage
            Random.Range(DataGlove.MinCriRateChallengeLevel(lv),DataGlove.MaxCriRateByChallengeLevel(lv)),//CriRate
            Random.Range(DataGlove.MinCoinRateChallengeLevel(lv),DataGlove.MaxCoinRateByChallengeLevel(lv)),//CoinRate
            Random.Range(DataGlove.MinExpRateChallengeLevel(lv),DataGlove.MaxExpRateByChallengeLevel(lv)),//ExpRate
            Random.Range(DataGlove.MinMoveSpeedChallengeLevel(lv),DataGlove.MaxMoveSpeedByChallengeLevel(lv))//MoveSpeed
        };


        // 등급에 해당하는 글러브 옵션 개수만큼 옵션 확률 랜덤 설정
        float[] posibilities = new float[] { 1, 1, 1, 1, 1, 1 };
        for (int i = 0; i < Mathf.Min(_grade, 3); i++) {
            int temp;
            do {
                temp = Random.Range(0, newFloats.Length);
            } while (posibilities[temp] != 1);
            posibilities[temp] = newFloats[temp];
        }

        if (Grade == 4) {
            _indexForZ = DataGlove.GetRandomOptionForZ(_index);
            _dataForZ = DataGlove.GetAt(_indexForZ);
        }

        _distinctValue = newDistinctValue;
        _damage = posibilities[0];
        _criDamage = posibilities[1];
        _criRate = posibilities[2];
        _coinRate = posibilities[3];
        _expRate = posibilities[4];
        _moveSpeed = posibilities[5];
    }

    /// <summary>
    /// Writes 13 tab-separated columns in the order the row constructor reads them, with a trailing
    /// tab, so splitting gives one extra empty column.
    /// </summary>
    public override string ToString() {
        StringBuilder builder = new StringBuilder();

        builder.Append(_data.index);builder.Append('\t');
        builder.Append(_grade); builder.Append('\t');
        builder.Append(_level); builder.Append('\t');
        builder.Append(_needCoin); builder.Append('\t');
        builder.Append(_damage); builder.Append('\t');
        builder.Append(_distinctValue); builder.Append('\t');
        builder.Append(_criRate); builder.Append('\t');
        builder.Append(_criDamage); builder.Append('\t');
        builder.Append(_coinRate); builder.Append('\t');
        builder.Append(_expRate); builder.Append('\t');
        builder.Append(_moveSpeed); builder.Append('\t');
        builder.Append(_challengeLevel); builder.Append('\t');
        builder.Append(_indexForZ); builder.Append('\t');

        return builder.ToString();
    }

    /// <summary>
    /// Grade text and color both come from DataBox for this glove's grade.
    /// </summary>
    public string GradeText() {
        return DataBox.GradeText(_grade);
    }

    public Color GradeColor() {
        return DataBox.GradeColor(_grade);
    }
}
