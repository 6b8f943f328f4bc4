/*
 * Boots the game once per run and holds the player's state. Awake keeps one instance alive across
 * scene loads, and Start loads every table from Resources before a coroutine posts the device
 * token to the login endpoint. On success the reply fills this object and the static data classes
 * (goods, ranks, package timers, saved member data, box timers and quest levels), and only then is
 * the menu scene loaded. Any failure is handed to NetworkingManager's error. It also derives the
 * level and its progress from experience, shows alerts, starts the play scenes and submits
 * coupons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarvaDex;
using ScottGarland;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Starts the game: loads the strings, the art and every table in the order the data classes need,
/// logs in, and opens the menu. It keeps the player's goods and plays the shared sounds.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first copy to wake; every later copy destroys itself in Awake.
    /// </summary>
    private static GameManager instance;
    public static GameManager Instance { get { return instance; } }

    /// <summary>
    /// PlayerPrefs keys for the two switches; a missing key reads as 1, so both start on.
    /// </summary>
    private const string SoundKey = "SOUND_ON";
    private const string VibrateKey = "VIBRATE_ON";
    /// <summary>Experience one level needs to reach the next is this times the level.</summary>
    private const int ExpPerLevel = 100;

    public string Token;
    public long Coin;
    public int Cash;
    public int TrollToken;
    public BigInteger Exp = BigInteger.zero;
    public int RemainPoint;
    public int StoryRank;
    public int ChallengeRank;
    public int MemberNo;
    public string nickname;
    public int TotalUserNum;
    public int ban_code;
    public long coinMaxValue = 1000000000000L;

    public AudioSource audioBeep;
    public AudioSource audioCancel;
    public AudioSource audioClick;
    public AudioSource audioLeveGauge;
    public AudioSource audioPoisonCloud;
    public AudioSource audioRelease;
    public AudioSource audioTimer;
    public AudioSource audioUse;

    public GameObject purchaseLoadingPanelObj;
    public Sprite[] clanMarkSprites;

    public AlertCanvas alertCanvas;
    public Text alertText;

    public int Level
    {
        get { return GetLevel(Exp); }
    }

    /// <summary>
    /// Start reads this once to set AudioListener.volume; the setter only saves the choice and does
    /// not change the volume here.
    /// </summary>
    public bool isSoundOn
    {
        get { return PlayerPrefs.GetInt(SoundKey, 1) == 1; }
        set { PlayerPrefs.SetInt(SoundKey, value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public bool isVibrateOn
    {
        get { return PlayerPrefs.GetInt(VibrateKey, 1) == 1; }
        set { PlayerPrefs.SetInt(VibrateKey, value ? 1 : 0); PlayerPrefs.Save(); }
    }

    void Awake()
    {
        // Unity's bool test on the instance: a second GameManager, as in Scenes when MigrationLoad
        // runs First again, destroys its whole object, the other managers on it included.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator Start()
    {
        AudioListener.volume = isSoundOn ? 1f : 0f;
        LoadTables();
        // Login runs after LoadTables because its reply is sized and checked against the loaded
        // tables: the quest count and DataPackage.Count.
        yield return StartCoroutine(Login());
    }

    /// <summary>
    /// The strings and the art were loaded by LocalizeManager and ResourceManager as they woke.
    /// Challenge before masks, gloves and capes; boxes before the daily reward.
    /// </summary>
    private void LoadTables()
    {
        DataSkill.Load(Table("Skill"));
        DataPackage.Load(Table("Package"));
        DataMap.Load(Table("Map"));
        DataChallenge.Load(Table("Challenge"));
        DataMask.Load(Table("Mask"));
        DataGlove.Load(Table("Glove"));
        DataCape.Load(Table("Cape"));
        DataBox.Load(Table("Box"));
        DataDailyCheck.Load(Table("DailyCheck"));
        ItemRateFromBox.Load(Table("ItemRateFromBox"));
        // Needs QuestDataManager.Instance to be set already, which is why that manager sits on
        // this same object.
        QuestDataManager.Instance.TryParseQuestData(Table("Quest"));
        RuneManager.LoadData(Table("Rune"));
        RuneManager.LoadRuneMaker(Table("RuneMaker"));
    }

    private static string Table(string name)
    {
        // A missing asset makes Load return null, and reading text then throws, so Start stops
        // before login.
        return Resources.Load<TextAsset>(name).text;
    }

    private IEnumerator Login()
    {
        // The device id is the login token, so one device always maps to the same member.
        Token = SystemInfo.deviceUniqueIdentifier;

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", Token);
        form.AddChecksum();
        WWW www = new WWW(Const.URL_BASE + "user/login.php", form);
        yield return www;

        // A transport error or a body that is not a JSON object gives null, and both take the
        // error path.
        Dictionary<string, object> dic = www.error == null ? MiniJson.Deserialize(www.text) as Dictionary<string, object> : null;
        if (dic == null || Convert.ToInt32(dic["resultCode"]) != 200)
        {
            NetworkingManager.Instance.NetworkError();
            yield break;
        }

        MemberNo = Convert.ToInt32(dic["mb_no"]);
        nickname = dic["nickname"].ToString();
        TotalUserNum = Convert.ToInt32(dic["total_user_num"]);
        ClanManager.clanId = Convert.ToInt32(dic["clan_id"]);
        Coin = Convert.ToInt64(dic["REMAIN_COIN"]);
        Cash = Convert.ToInt32(dic["REMAIN_CASH"]);
        TrollToken = Convert.ToInt32(dic["REMAIN_MASKTOKEN"]);
        Exp = new BigInteger(dic["REMAIN_EXP"].ToString());
        StoryRank = Convert.ToInt32(dic["story_rank"]);
        ChallengeRank = Convert.ToInt32(dic["challenge_rank"]);
        DeckManager.maxDeckIndex = Convert.ToInt32(dic["max_deck_index"]);

        // The same reply text is parsed a second time, by JsonUtility, just for the daily reward
        // fields.
        DailyRewardUserData daily = JsonUtility.FromJson<DailyRewardUserData>(www.text);
        DataDailyCheck.SetCurrentJoinCountWithState(daily.daily_reward_index, daily.can_daily_reward);

        // Each bought package's boost counts down from its purchase, the others are over; the SLOT6 package keeps the sixth slot open.
        Dictionary<string, object> packages = dic["package_elapsed_seconds"] as Dictionary<string, object>;
        bool boughtSlot6 = false;
        for (int i = 0; i < DataPackage.Count; i++)
        {
            DataPackage package = DataPackage.GetAt(i);
            // Packages with startAtId -1 are skipped, so their remaining seconds are left as they
            // are.
            if (package.startAtId == -1) continue;
            bool bought = packages.ContainsKey(package.startAtId.ToString());
            // For example, a 86400-second package bought 3600 seconds ago gets 82800 left; a
            // package that was not bought gets 0.
            DataPackage.SetRemainPackageSeconds(package.startAtId, bought ? package.seconds - Convert.ToInt32(packages[package.startAtId.ToString()]) : 0);
            // The |= keeps the flag true once any bought package has the SLOT6 booster.
            boughtSlot6 |= bought && package.booster == DataPackage.Booster.SLOT6;
        }

        Dictionary<string, object> saved = dic["saved"] as Dictionary<string, object>;
        // A key the server did not save reads as an empty string, which SavedInt turns into 0.
        LoadMemberData(key => saved.ContainsKey(key) ? saved[key].ToString() : string.Empty, boughtSlot6);

        Dictionary<string, object> boxSeconds = dic["box_remain_seconds"] as Dictionary<string, object>;
        // Keys are box slot indexes written as text.
        foreach (KeyValuePair<string, object> slot in boxSeconds)
            DataObtainBox.SetBoxRemainSecond(int.Parse(slot.Key), Convert.ToInt32(slot.Value));

        Dictionary<string, object> questLevels = dic["quest_levels"] as Dictionary<string, object>;
        // One level per loaded quest; a quest with no saved level starts at 0.
        int[] levels = new int[QuestDataManager.QuestDic.Count];
        for (int i = 0; i < levels.Length; i++)
            levels[i] = questLevels.ContainsKey(i.ToString()) ? Convert.ToInt32(questLevels[i.ToString()]) : 0;
        QuestDataManager.Instance.LoadLevelIndexToDic(levels);
        PlayTypeQuestDataManager.Instance.Load();

        // The menu opens only after every value above is set, so menu code sees complete data.
        SceneManager.LoadScene("NewMenu");
    }

    /// <summary>
    /// Restores what the server kept of this member; a new player gets every table's empty state.
    /// The skill unlock level comes before the used skills, and the sixth box slot before the boxes.
    /// </summary>
    private void LoadMemberData(Func<string, string> saved, bool boughtSlot6)
    {
        RemainPoint = SavedInt(saved("REMAIN_POINT"));
        ban_code = SavedInt(saved("ban_code"));
        DeckManager.deckIndex = SavedInt(saved("deckIndex"));
        DataPoint.AttackSpeedLevel = SavedInt(saved("ATTACK_SPEED_LEVEL"));
        DataPoint.DamageLevel = SavedInt(saved("DAMAGE_LEVEL"));
        DataPoint.CriRateLevel = SavedInt(saved("CRITICAL_RATE_LEVEL"));
        DataPoint.CriDamageLevel = SavedInt(saved("CRITICAL_DAMAGE_LEVEL"));
        DataPoint.CoinPlusLevel = SavedInt(saved("COIN_PLUS_LEVEL"));
        DataSkill.LoadLevel(saved("SKILL_DATA"));
        DataSkill.LoadReinForceSkillData(saved("SKILL_RATING_DATA"));
        // An empty value gives 1 here rather than the 0 that SavedInt would return.
        DataSkill.UnlockLevel = saved("SKILL_UNLOCK_LEVEL").Equals(string.Empty) ? 1 : SavedInt(saved("SKILL_UNLOCK_LEVEL"));
        DataSkill.LoadUsedData(new string[] { saved("USE_SKILL"), saved("USE_SKILL2"), saved("USE_SKILL3") });

        DataMap.LoadChallengeableMapStages(saved("CHALLENGEABLE_STAGE_INDEX"));
        DataMap.ChallengeableMapIndex = SavedInt(saved("CHALLENGEABLE_MAP_INDEX"));
        DataMap.SetCurrentMap(SavedInt(saved("CURRENT_MAP_INDEX")));
        DataMap.CurrentMap.CurrentStageIndex = SavedInt(saved("CURRENT_STAGE_INDEX"));
        DataChallenge.BestLevel = SavedInt(saved("CHALLENGE_BEST_LEVEL"));

        // The sixth slot stays locked unless a SLOT6 package was found among the bought ones.
        DataObtainBox.SetLocked6Slot(!boughtSlot6);
        DataObtainBox.LoadMember(saved("OBTAIN_BOX"));
        DataObtainGlove.Load(saved("OBTAIN_GLOVE"), UsedIndexes(saved, "OBTAIN_GLOVE_USE_INDEX"));
        DataObtainMask.Load(saved("OBTAIN_MASK"), UsedIndexes(saved, "OBTAIN_MASK_USE_INDEX"));
        DataObtainCape.Load(saved("OBTAIN_CAPE"), UsedIndexes(saved, "OBTAIN_CAPE_USE_INDEX"));
        DataObtainPet.Load(saved("PET_DATA"), UsedIndexes(saved, "PET_USE_INDEX"));
        RuneManager.LoadObtainData(saved("obtain_rune_data"));
        // Builds the rune effects from the runes just loaded, so it must come after
        // LoadObtainData.
        RuneEffectManager.Instance.SettingMountingData(RuneManager.dataObtainRuneList);
    }

    /// <summary>
    /// What each of the three decks has equipped, saved as KEY, KEY2 and KEY3; -1 for none.
    /// </summary>
    private static int[] UsedIndexes(Func<string, string> saved, string key)
    {
        // For example, OBTAIN_MASK_USE_INDEX yields the keys OBTAIN_MASK_USE_INDEX,
        // OBTAIN_MASK_USE_INDEX2 and OBTAIN_MASK_USE_INDEX3.
        string[] keys = { key, key + "2", key + "3" };
        int[] result = new int[3];
        for (int i = 0; i < 3; i++)
            result[i] = saved(keys[i]).Equals(string.Empty) ? -1 : SavedInt(saved(keys[i]));
        return result;
    }

    /// <summary>
    /// A saved number, or 0 when the member has none yet.
    /// </summary>
    private static int SavedInt(string text)
    {
        int value;
        // Empty or non-numeric text such as "12a" gives 0.
        return int.TryParse(text, out value) ? value : 0;
    }

    public int GetLevel(BigInteger exp)
    {
        int level = 1;
        // Climbs while the next level's starting experience is reached. For exp 250, level 2
        // starts at 100 (reached) and level 3 at 300 (not reached), so the result is 2. Zero or
        // negative exp stays at level 1.
        while (GetExpByLevel(level + 1).CompareTo(exp) <= 0)
            level++;
        return level;
    }

    /// <summary>
    /// Total experience at the start of the level: level 1 starts at 0, level 2 at 100, level 3 at 300.
    /// </summary>
    public BigInteger GetExpByLevel(int level)
    {
        // 100 × level × (level − 1) / 2, for example 100 × 3 × 2 / 2 = 300 for level 3. The long
        // cast keeps large levels from overflowing int.
        return new BigInteger((long)ExpPerLevel * level * (level - 1) / 2);
    }

    /// <summary>
    /// The part of the level's span that this much experience fills.
    /// </summary>
    public float GetExpRate(BigInteger exp, int level)
    {
        // Divides by the span of the level, 100 × level, which is the gap from this level's start
        // to the next one's.
        return (float)BigInteger.ToInt64(exp) / ((long)ExpPerLevel * level);
    }

    public float ExpRateByLevel(BigInteger exp, int level)
    {
        // Experience above the level's start over its span, clamped to 0..1. For exp 250 at level
        // 2: (250 − 100) / 200 = 0.75.
        return Mathf.Clamp(GetExpRate(BigInteger.Subtract(exp, GetExpByLevel(level)), level), 0f, 1f);
    }

    public float ExpRate(int level)
    {
        return ExpRateByLevel(Exp, level);
    }

    public void Alert(string message)
    {
        alertText.text = message;
        // Turning the canvas off first makes it go through enabling again even when it is already
        // shown.
        alertCanvas.gameObject.SetActive(false);
        alertCanvas.gameObject.SetActive(true);
    }

    public void StartStory()
    {
        SceneManager.LoadScene("Story");
    }

    public void StartChallenge()
    {
        SceneManager.LoadScene("Challenge");
    }

    public void CouponSubmit(string code)
    {
        StartCoroutine(IeCouponSubmit(code));
    }

    /// <summary>
    /// The server checks the code; its answer, or its refusal, is alerted.
    /// </summary>
    private IEnumerator IeCouponSubmit(string code)
    {
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", Token);
        form.AddFieldWithChecksum("coupon", code);
        form.AddChecksum();
        WWW www = new WWW(Const.URL_BASE + "coupon/use.php", form);
        yield return www;

        // Only a transport error goes to NetworkError; a refusal from the server is shown through
        // Alert below.
        if (www.error != null)
        {
            NetworkingManager.Instance.NetworkError();
            yield break;
        }
        JsonIntegratedReturn json = JsonUtility.FromJson<JsonIntegratedReturn>(www.text);
        // resultCode 200 shows localized string 448; any other code shows the server's own error
        // text.
        Alert(json.resultCode == 200 ? LocalizeManager.instance.GetString(448) : json.error);
    }
}
