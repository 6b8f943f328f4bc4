/*
 * Drives the clan page: it polls the server for clan state, rebuilds the chat, member,
 * contribution and change-owner lists from each reply, and sends found, join, invite, donate,
 * setting and ownership actions to NetworkingManager. Load starts a delayed request whose reply
 * arrives in LoadCallback, which schedules Load(5) while the canvas is visible, so the page keeps
 * refreshing until it is unselected or the player has no clan. Clan id, position and raid and
 * contribute levels live in static fields that other classes read, and the clan level and bonus
 * multipliers are derived from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;

public class ClanManager : MonoBehaviour
{
    public Canvas canvas;

    public Image chatTab;
    public Image memberTab;

    public GameObject chatWrap;
    public GameObject memberWrap;

    public RectTransform chatContent;
    public RectTransform memberContent;
    public RectTransform memberContentForChangeOwner;

    public ChatList chatListPrefab;
    public Text chatNamePrefab;

    public ClanList clanListPrefab;

    public ClanMemberList clanMemberListPrefab;
    public ClanMemberList clanMemberListForChangeOwnerPrefab;

    public Canvas clanFound;
    public Canvas clanSetting;

    public InputField[] clanFoundInputFields;

    public Text clanSettingName;

    public InputField clanSettingMessage;

    public Text clanFoundMinChallengeLevel;
    public Text clanSettingMinChallengeLevel;

    public GameObject noClanWrap;
    public GameObject haveClanWrap;

    public Canvas findListCanvas;
    /// <summary>
    /// Set only by the first Awake; any later instance leaves it untouched and skips
    /// initialization.
    /// </summary>
    private static ClanManager instance = null;

    public GameObject findListLoadingPanel;
    public GameObject notJoinableClanText;

    /// <summary>
    /// Minimum challenge level being edited in the found or setting dialog; oriMinLevel holds the
    /// value from the last server reply, so SettingOpen can start from it.
    /// </summary>
    private int minLevel;
    private int oriMinLevel;

    public Canvas canvasManage;
    public Canvas canvasDonate;
    public Canvas canvasBuyRuneBox;
    public Canvas canvasChangeMark;

    public Text textPriceBuyRune;
    public Text textClanDia;
    public Text textClanDiaInManage;

    public Text textFoundDia;
    public Text textFoundToken;

    public Image textMark;
    public Text textName;
    public Text textMessage;
    public Text textMemberCount;
    public Text textRank;
    public Text textMinChallengeLevel;
    public Text textFlagDamage;
    public Text textCoinPlus;
    public Text textExpPlus;

    public Color tabSelectedColor;
    public Color tabOriColor;

    public Transform joinListTransform;

    public GameObject btnSetting;

    public Canvas inviteCanvas;

    public Canvas changeOwnerCanvas;
	public Canvas changeOwnerConfirmCanvas;

	public Text confirmChangeOwnerMsgText;

	public Button changeOwnerBtn;

	/// <summary>
	/// Chat rows in display order; Update positions them and NoClanUpdate destroys them.
	/// </summary>
	private List<ChatList> chatList = new List<ChatList>();

    private List<ClanMemberList> clanMemberList = new List<ClanMemberList>();
    /// <summary>
    /// Rows for the ownership-transfer list, which leaves out the local player.
    /// </summary>
    private List<ClanMemberList> clanMemberListForChangeOwner = new List<ClanMemberList>();
    private List<ClanMemberList> clanMemberListForJoinList = new List<ClanMemberList>();

    public static ClanManager Instance
    {
        get
        {
            return instance;
        }
    }

    public InputField chatInput;
    public ScrollRect chatScrollRect;

    public Transform contributeListTf;
    public ClanContributeList contributeListPrefab;

#pragma warning disable 0414
    /// <summary>
    /// Member number of the last chat row added, so consecutive messages from one member show the
    /// nickname only on the first; starts at -1, and NoClanUpdate resets it to 0.
    /// </summary>
    private int prevChatMbNo = -1;

    public int prevChatId;

    private List<ClanContributeList> clanContributeList = new List<ClanContributeList>();

    private float clanCurrentRaidDamage;

    private float clanRaidNextHp;

    List<ClanList> clanList = new List<ClanList>();

    public Text textContributeLevel;
    public Text textContributeLevelPoint;
    public Image gageContributeLevelPoint;

    public Text textRaidLevelHint;

    public Text textRaidHp;
    public Text textRaidHpRate;
    public Image gageRaidHp;

    /// <summary>
    /// Stored in PlayerPrefs so the tip is shown once per device; any assignment records it as
    /// seen, and the assigned value itself is not used.
    /// </summary>
    private bool isViewClanTip
    {
        get
        {
            return PlayerPrefs.GetInt(viewClanTip, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(viewClanTip, 1);
            PlayerPrefs.Save();
        }
    }

    public Text textRemainTimeToReset;
    public Text textRemainTimeToRaid;

    public Text textRemainDiaToRaid;

    public GameObject buttonGoRaid;
    public GameObject buttonGoRaidByDia;

    public GameObject clanLoadingPanel;

    public Sprite spriteNoClan;

    public Text textExpandPrice;

    /// <summary>
    /// Clan level is raid level plus contribute level; for example, current raid 3, previous raid 5
    /// and contribute 2 give 10.
    /// </summary>
    public static int clanLevel
    {
        get
        {
            return clanRaidLevel + clanContributeLevel;
        }
    }

    public static int clanRaidLevel
	{
		get{
			return clanCurrentRaidLevel + clanPrevRaidLevel;
		}
	}

	public static int clanId;
	public static int clanPosition;
	public static int clanCurrentRaidLevel;
	public static int clanPrevRaidLevel;
    public static int clanContributeLevel;

    private const int needTokenFoundClan = 2000;
    private const int needDiaFoundClan = 800;

    public ClanTip clanTip;

    private const string viewClanTip = "ClanTip";

    public Transform memberListForJoinListTransform;
    public Canvas memberListCanvasForJoinList;

    /// <summary>
    /// The bonus multipliers grow linearly with clan level; at level 10, flag damage is 2.3,
    /// experience 1.1 and coins 1.2.
    /// </summary>
    public static float flagDamage
    {
        get
        {
            return 2 + clanLevel * 0.03f;
        }
    }

    public static float expPlus
    {
        get
        {
            return 1 + clanLevel * 0.01f;
        }
    }

    public static float coinPlus
    {
        get
        {
            return 1 + clanLevel * 0.02f;
        }
    }

    /// <summary>
    /// Only the first instance initializes; the found prices come from the constants, and the
    /// starting view depends on the static clanId.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            textFoundToken.text = needTokenFoundClan.ToString("N0");
            textFoundDia.text = needDiaFoundClan.ToString("N0");

            if (clanId == -1)
            {
                NoClanUpdate();
            }
            else
            {
                Load(0);
            }

            // Scaling to zero hides the input field while keeping its object active.
            chatInput.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Shows the loading panel, which LoadCallback or NoClanUpdate hides once the clan state is
    /// known; the tip appears only the first time.
    /// </summary>
    private void OnSelectPage()
    {
        clanLoadingPanel.SetActive(true);

        if (!isViewClanTip)
        {
            clanTip.Init();
            isViewClanTip = true;
        }

        if (clanId == -1)
        {
            NoClanUpdate();
        }
        else
        {
            Load(0);

            ScrollBottom();
        }
    }

    /// <summary>
    /// Stops the pending load and every other coroutine here, which ends the polling and any held
    /// min-level button.
    /// </summary>
    private void OnUnselectPage()
    {
        StopRoutineLoad();
        StopAllCoroutines();
    }

    /// <summary>
    /// Compares the expansion price with the clan's diamonds, not the player's, before asking the
    /// server.
    /// </summary>
    public void Expand()
    {
        if (priceForExpandMember > clanJsonData.dia)
        {
            GameManager.Instance.audioCancel.Play();
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(33));
            return;
        }

        NetworkingManager.Instance.ClanExpand();
    }

    public Canvas fireCanvas;
    public Text fireHint;

    public void Fire()
    {
        NetworkingManager.Instance.ClanFire(fireMbNo);
    }

    int fireMbNo;

    /// <summary>
    /// Only records the target and opens the confirmation; Fire sends the stored member number once
    /// the player confirms.
    /// </summary>
    public void ConfirmFire(int mb_no, string nickname)
    {
        fireCanvas.enabled = true;
        fireHint.text = string.Format(LocalizeManager.instance.GetString(353), nickname);
        fireMbNo = mb_no;
    }

    public void OnClickTap(int tabIndex)
    {
        if (tabIndex == 0)
        {
            chatTab.color = tabSelectedColor;
            memberTab.color = tabOriColor;

            chatWrap.SetActive(true);
            memberWrap.SetActive(false);
        }
        else
        {
            memberTab.color = tabSelectedColor;
            chatTab.color = tabOriColor;

            memberWrap.SetActive(true);
            chatWrap.SetActive(false);
        }
    }

    /// <summary>
    /// Resets to the no-clan state: it clears chat tracking so a later clan starts fresh, sets id
    /// and position to -1, and destroys every chat row together with its separate name label when
    /// it has one.
    /// </summary>
    public void NoClanUpdate()
    {
        prevChatMbNo = 0;
        prevChatId = 0;
        prevChatListCount = 0;

        clanId = -1;
        clanPosition = -1;

        noClanWrap.SetActive(true);
        haveClanWrap.SetActive(false);

        // Iterates backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int i = chatList.Count - 1; i >= 0; i--)
        {
            if (chatList[i].nameText != null)
                Destroy(chatList[i].nameText.gameObject);

            Destroy(chatList[i].gameObject);
            chatList.RemoveAt(i);
        }

        clanLoadingPanel.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the member list shown for a clan picked from the search results and scrolls it to
    /// the top.
    /// </summary>
    public void SetClanMemberListForJoinList(List<JsonClanMember> memberDicList)
    {
        memberListCanvasForJoinList.enabled = true;
        memberListCanvasForJoinList.GetComponentInChildren<ScrollRect>().normalizedPosition = Vector2.one;

        for (int i = clanMemberListForJoinList.Count - 1; i >= 0; i--)
        {
            Destroy(clanMemberListForJoinList[i].gameObject);
            clanMemberListForJoinList.RemoveAt(i);
        }

        for (int i = 0; i < memberDicList.Count; i++)
        {
            var memberList = Instantiate(clanMemberListPrefab, memberListForJoinListTransform);

            memberList.Init(memberDicList[i]);

            clanMemberListForJoinList.Add(memberList);
        }
    }

    /// <summary>
    /// Row count at the last layout; Update compares against it, so layout runs only when rows were
    /// added or removed.
    /// </summary>
    private int prevChatListCount = 0;

    /// <summary>
    /// Stacks chat rows from the top: each row sits at -y, and y grows by the row's height plus a
    /// gap of 5, starting from a margin of 15. With heights 40 and 60, the rows sit at -15 and -60
    /// and the content becomes 125 tall.
    /// </summary>
    private void Update()
    {
        if (chatList.Count == 0)
        {
            return;
        }

        if (prevChatListCount == chatList.Count)
        {
            return;
        }

        var y = 15f;

        for (int i = 0; i < chatList.Count; i++)
        {
            chatList[i].Set(-y);

            y += chatList[i].GetHeight + 5;
        }

        chatContent.sizeDelta = new Vector2(chatContent.sizeDelta.x, y);

        // Auto-scrolls only on the first fill or when the newest row is the local player's own, so
        // a player reading older messages is not moved by other members' chat.
        if (canvas.enabled)
        {
            if (prevChatListCount == 0 || chatList[chatList.Count - 1].mb_no == GameManager.Instance.MemberNo)
            {
                ScrollBottom();
            }
        }

        prevChatListCount = chatList.Count;
    }

    public void DonateOpen()
    {
        canvasDonate.enabled = true;
    }

    /// <summary>
    /// Donation is a fixed 200 from the player's cash; both dialogs close before the request is
    /// sent.
    /// </summary>
    public void Donate()
    {
        var money = 200;

        if (GameManager.Instance.Cash < money)
        {
            GameManager.Instance.audioCancel.Play();
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(33));
            return;
        }

        canvasDonate.enabled = false;
        canvasManage.enabled = false;

        NetworkingManager.Instance.ClanDonate(money);
    }

    public void BuyRuneBoxOpen()
    {
        canvasBuyRuneBox.enabled = true;
    }

    /// <summary>
    /// The rune box price is checked against the clan's diamonds, unlike Donate, which uses the
    /// player's cash.
    /// </summary>
    public void BuyRuneBox()
    {
        var price = PriceRuneBox;

        if (clanJsonData.dia < price)
        {
            GameManager.Instance.audioCancel.Play();
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(359));
            return;
        }

        canvasBuyRuneBox.enabled = false;
        canvasManage.enabled = false;

        NetworkingManager.Instance.ClanBuyRune(price);
    }

    public void ChangeMarkOpen()
    {
        canvasChangeMark.enabled = true;
    }

    public void ChangeMark()
    {
        var price = 200;

        if (clanJsonData.dia < price)
        {
            GameManager.Instance.audioCancel.Play();
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(359));
            return;
        }

        canvasChangeMark.enabled = false;
        canvasManage.enabled = false;

        NetworkingManager.Instance.ClanMarkChange(price);
    }

    /// <summary>
    /// Empty submissions are ignored; the field is cleared before the request is sent.
    /// </summary>
    public void SubmitChat(string str)
    {
        if (str != null && str.Length > 0)
        {
            chatInput.text = string.Empty;

            NetworkingManager.Instance.ClanChatSubmit(str, BigInteger.nOne);
        }
    }

    /// <summary>
    /// Requires a player level above 100, so level 100 itself is refused. It clears the inputs,
    /// resets the minimum level to 0 and restarts the repeat coroutine, stopping any earlier one so
    /// two never run at once.
    /// </summary>
    public void FoundOpen()
    {
        if (GameManager.Instance.Level <= 100)
        {
            GameManager.Instance.Alert(string.Format(LocalizeManager.instance.GetString(360), 100));
            return;
        }

        clanFound.enabled = true;

        for (int i = 0; i < clanFoundInputFields.Length; i++)
        {
            clanFoundInputFields[i].text = string.Empty;
        }

        minLevel = 0;

        if (checkMinLevelPush != null)
            StopCoroutine(checkMinLevelPush);

        checkMinLevelPush = StartCoroutine(CheckMinLevelPush());
    }

    public void FoundClose()
    {
        clanFound.enabled = false;

        StopCoroutine(checkMinLevelPush);
    }

    public void FoundByDia()
    {
        Found(needDiaFoundClan, 0);
    }

    public void FoundByToken()
    {
        Found(0, needTokenFoundClan);
    }

    /// <summary>
    /// Each path passes zero for the other currency, so only the chosen currency's check can fail.
    /// The first two input fields are sent in order, together with the current minLevel.
    /// </summary>
    private void Found(int dia, int token)
    {
        if (GameManager.Instance.Cash < dia)
        {
            GameManager.Instance.audioCancel.Play();
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(33));
            return;
        }

        if (GameManager.Instance.TrollToken < token)
        {
            GameManager.Instance.audioCancel.Play();
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(55));
            return;
        }

        NetworkingManager.Instance.ClanFound(clanFoundInputFields[0].text, clanFoundInputFields[1].text, minLevel, token, dia);
    }

    private void StopRoutineLoad()
    {
        if (routineLoad != null)
            StopCoroutine(routineLoad);
    }

    /// <summary>
    /// Stops polling first, so the pending delayed request is not sent after the exit request.
    /// </summary>
    public void Exit()
    {
        StopRoutineLoad();

        NetworkingManager.Instance.ClanExit();
    }

    /// <summary>
    /// Clears the old results and shows the loading panel; FindOpenCallback fills the list.
    /// </summary>
    public void FindOpen()
    {
        findListLoadingPanel.SetActive(true);

        for (int i = clanList.Count - 1; i >= 0; i--)
        {
            Destroy(clanList[i].gameObject);
            clanList.RemoveAt(i);
        }

        NetworkingManager.Instance.FindClan();
    }

    /// <summary>
    /// Clears again before rebuilding so repeated replies do not duplicate rows; an empty result
    /// shows the not-joinable text, and the list scrolls to the top.
    /// </summary>
    public void FindOpenCallback(JsonClanList json)
    {
        for (int i = clanList.Count - 1; i >= 0; i--)
        {
            Destroy(clanList[i].gameObject);
            clanList.RemoveAt(i);
        }

        for (int i = 0; i < json.clans.Count; i++)
        {
            var newNode = Instantiate(clanListPrefab, joinListTransform);

            newNode.Init(json.clans[i]);

            clanList.Add(newNode);
        }

        notJoinableClanText.SetActive(clanList.Count == 0);
        findListCanvas.GetComponentInChildren<ScrollRect>().normalizedPosition = Vector2.one;
        findListLoadingPanel.SetActive(false);
    }

    public void SettingClose()
    {
        clanSetting.enabled = false;

        StopCoroutine(checkMinLevelPush);
    }

    /// <summary>
    /// Starts from the server value in oriMinLevel, so an edit that was not saved is discarded the
    /// next time the dialog opens.
    /// </summary>
    public void SettingOpen()
    {
        clanSetting.enabled = true;

        clanSettingMessage.text = textMessage.text;

        minLevel = oriMinLevel;

        if (checkMinLevelPush != null)
            StopCoroutine(checkMinLevelPush);

        checkMinLevelPush = StartCoroutine(CheckMinLevelPush());

        clanSettingMinChallengeLevel.text = minLevel.ToString();
    }

    /// <summary>
    /// Sends the edited message and the minLevel currently held by the repeat coroutine.
    /// </summary>
    public void Setting()
    {
        canvasManage.enabled = false;

        NetworkingManager.Instance.ClanSetting(clanSettingMessage.text, minLevel, false);
    }

    private Coroutine checkMinLevelPush;

    private int minLevelDelta = 0;

    /// <summary>
    /// Runs every 0.08 seconds while a dialog is open, adding minLevelDelta so a held button keeps
    /// counting. The value is clamped between 0 and the player's level rounded down to a multiple
    /// of 10: at level 137 the cap is 130. Both labels are updated, and 0 shows a localized text
    /// instead of a number. The player level is read once, when the coroutine starts.
    /// </summary>
    private IEnumerator CheckMinLevelPush()
    {
        var level = GameManager.Instance.Level;

        while (true)
        {
            minLevel += minLevelDelta;

            minLevel = Mathf.Clamp(minLevel, 0, (level / 10) * 10);

            clanFoundMinChallengeLevel.text = minLevel.ToString();
            clanSettingMinChallengeLevel.text = minLevel.ToString();

            if (minLevel == 0)
            {
                clanFoundMinChallengeLevel.text = LocalizeManager.instance.GetString(328);
                clanSettingMinChallengeLevel.text = LocalizeManager.instance.GetString(328);
            }

            yield return new WaitForSeconds(0.08f);
        }
    }

    /// <summary>
    /// Called on press and release of the step buttons; the coroutine applies the delta on each
    /// tick until release sets it back to 0.
    /// </summary>
    public void MinLevelPointerDown(int delta)
    {
        minLevelDelta = delta;
    }

    public void MinLevelPointerUp()
    {
        minLevelDelta = 0;
    }

    /// <summary>
    /// Switches to the clan page, closes the search list and requests the new clan state right
    /// away.
    /// </summary>
    public void JoinCallback()
    {
        PageManager.Instance.Select("Clan");

        findListCanvas.enabled = false;
        Load(0);
    }

    private Coroutine routineLoad;

    /// <summary>
    /// Cancels any pending request first, so at most one delayed load is scheduled; f is the delay
    /// in seconds.
    /// </summary>
    public void Load(float f = 0)
    {
        StopRoutineLoad();

        routineLoad = StartCoroutine(IeLoad(f));
    }

    private IEnumerator IeLoad(float f)
    {
        yield return new WaitForSeconds(f);

        NetworkingManager.Instance.LoadClan();
    }

    /// <summary>
    /// 140 per member; a clan of 10 members pays 1400.
    /// </summary>
    private int PriceRuneBox
    {
        get
        {
            return clanJsonData.members.Count * 140;
        }
    }

    /// <summary>
    /// Appends rows for new messages; a message from the same member as the previous row is created
    /// without a nickname. prevChatMbNo carries across calls, so grouping continues from one reply
    /// to the next.
    /// </summary>
    private void UpdateChat(List<JsonClanChat> list)
    {
        for (int i = 0; i < list.Count; i++)
		{
			string message = list [i].message;
			string nickname = list[i].nickname;
            float damage = list[i]._damage;
            int mb_no = list[i].mb_no;
            int donateCash = list[i].donate_cash;
			
			ChatList newNode = Instantiate (chatListPrefab, chatContent.transform);

            if (mb_no == prevChatMbNo)
            {
                newNode.Init(mb_no, message, damage, donateCash);
            }
            else
            {
                newNode.Init(mb_no, message, damage, donateCash, nickname);
            }

            chatList.Add(newNode);

            prevChatMbNo = mb_no;
		}
	}

    /// <summary>
    /// A normalized position of zero is the bottom of the scroll view.
    /// </summary>
    public void ScrollBottom()
    {
        chatScrollRect.normalizedPosition = Vector2.zero;
    }

    /// <summary>
    /// Expansion costs 100 per slot above 7, so a maximum of 10 members costs 300. Returns -1
    /// before any clan data has loaded, which LoadCallback shows as a dash.
    /// </summary>
    private int priceForExpandMember
    {
        get
        {
            if (clanJsonData == null)
            {
                return -1;
            }

            return (clanJsonData.member_max_count - 7) * 100;
        }
    }

    private JsonClan clanJsonData;

	/// <summary>
	/// Applies one server reply; a clan id of -1 stops polling and switches to the no-clan view.
	/// The static levels, clanId and clanPosition are stored before the member rows are built,
	/// because the level text, the bonus labels and ClanMemberList.Init read them.
	/// </summary>
	public void LoadCallback(JsonClan json)
	{
		if (json.clan_id == -1)
		{
            StopRoutineLoad();
            NoClanUpdate ();
            return;
		}

        clanJsonData = json;

        // Rank -1 shows a dash; within the top 10% the absolute rank is shown, otherwise the
        // percentile, so a rate of 0.35 shows 35.
        if (json.rank == -1)
        {
            textRank.text = "-";
        }
        else
        {
            if (textRank != null)
            {
                if (json.rank_rate <= 0.1f)
                {
                    textRank.text = string.Format(LocalizeManager.instance.GetString(201), json.rank);
                }
                else
                {
                    textRank.text = string.Format(LocalizeManager.instance.GetString(421), (json.rank_rate * 100).ToString("N0"));
                }
            }
        }

        textClanDia.text = json.dia.ToString("N0");
        textClanDiaInManage.text = json.dia.ToString("N0");

        clanPrevRaidLevel = json.prev_raid_level;
        clanCurrentRaidLevel = json.clan_current_raid_level;

        clanRaidNextHp = json.clan_raid_next_hp;

        clanCurrentRaidDamage = json._current_raid_damage;

        if (priceForExpandMember < 0)
        {
            textExpandPrice.text = "-";
        }
        else
        {
            textExpandPrice.text = priceForExpandMember.ToString("N0");
        }

        textRaidHp.text = LocalizeManager.GetNumText(clanCurrentRaidDamage) + " / " + LocalizeManager.GetNumText(clanRaidNextHp);

        // Fraction of the raid's next HP already dealt: 250 of 1000 gives 0.25, shown as 25.0% and
        // as a quarter-filled gauge.
        var hpRate = clanCurrentRaidDamage / clanRaidNextHp;

        textRaidHpRate.text = hpRate.ToString("P1");

        gageRaidHp.fillAmount = hpRate;

        textRaidLevelHint.text = string.Format(LocalizeManager.instance.GetString(322), clanCurrentRaidLevel);

        clanContributeLevel = json.clan_contribute_level;

        var secondToReset = json.remain_seconds_reset;

        // At or above RESET_TIMER, a fixed localized text replaces the countdown.
        if (secondToReset >= RESET_TIMER)
        {
            textRemainTimeToReset.text = LocalizeManager.instance.GetString(361);
        }
        else
        {
            textRemainTimeToReset.text = SecondToRemainStr(secondToReset);
        }

        var remainToRaid = json.my_remain_seconds_raid;

        var needDiaToRaid = json.my_need_dia_raid;

        // With no wait left, the free raid button shows; otherwise the diamond button shows the
        // cost and the remaining time.
        if (remainToRaid <= 0)
        {
            buttonGoRaid.SetActive(true);

            buttonGoRaidByDia.SetActive(false);
        }
        else
        {
            buttonGoRaid.SetActive(false);

            buttonGoRaidByDia.SetActive(true);

            textRemainDiaToRaid.text = needDiaToRaid.ToString("N0");

            textRemainTimeToRaid.text = SecondToRemainStr(remainToRaid);
        }

        // Contribution points are shown against a fixed maximum of 10, so 4 points fill the gauge
        // to 0.4.
        var maxContibautePoint = 10;

        var myContributePoint = json.my_remain_point;

        textContributeLevel.text = json.my_contribute_level.ToString();
        textContributeLevelPoint.text = string.Format(LocalizeManager.instance.GetString(362), myContributePoint, maxContibautePoint);

        gageContributeLevelPoint.fillAmount = (float)myContributePoint / maxContibautePoint;

        textPriceBuyRune.text = PriceRuneBox.ToString();

		clanId = json.clan_id;

        textMark.sprite = GameManager.Instance.clanMarkSprites[json.mark_index];

		clanPosition = json.clan_position;

        // Name with a level breakdown: raid 8 and contribute 2 show as Lv.10 ( 8 + 2 ).
        textName.text = json.name + " <size=30>Lv." + ClanManager.clanLevel + " ( " + ClanManager.clanRaidLevel + " + " + ClanManager.clanContributeLevel + " )</size>";

		clanSettingName.text = json.name;
		textMessage.text = json.message;

        if (json.min_level == 0)
        {
            textMinChallengeLevel.text = LocalizeManager.instance.GetString(328);
        }
        else
        {
            textMinChallengeLevel.text = "Lv." + json.min_level;
        }

        textFlagDamage.text = "x " + ClanManager.flagDamage.ToString("N2");
        textCoinPlus.text = "x " + ClanManager.coinPlus.ToString("N2");
        textExpPlus.text = "x " + ClanManager.expPlus.ToString("N2");

        // Kept so SettingOpen starts from the server's value.
        oriMinLevel = json.min_level;

        noClanWrap.SetActive(false);
        haveClanWrap.SetActive(true);

        textMemberCount.text = json.members.Count + "/" + json.member_max_count;

        for (int i = clanMemberList.Count - 1; i >= 0; i--)
        {
            Destroy(clanMemberList[i].gameObject);
            clanMemberList.RemoveAt(i);
        }

        for (int i = clanContributeList.Count - 1; i >= 0; i--)
        {
            Destroy(clanContributeList[i].gameObject);
            clanContributeList.RemoveAt(i);
        }

        // Summed while the member rows are built, so each contribution row can show its share.
        float totalContributionScore = 0;

        for (int i = 0; i < json.members.Count; i++)
		{
            var newNode = Instantiate(clanMemberListPrefab, memberContent);

            newNode.Init(json.members[i]);

            totalContributionScore += newNode.damage;

            clanMemberList.Add(newNode);
        }

        for (int i = clanMemberListForChangeOwner.Count - 1; i >= 0; i--)
        {
            Destroy(clanMemberListForChangeOwner[i].gameObject);
            clanMemberListForChangeOwner.RemoveAt(i);
        }

        // The change-owner list skips the local player.
        for (int i = 0; i < json.members.Count; i++)
        {
            if (json.members[i].mb_no == GameManager.Instance.MemberNo)
            {
                continue;
            }

            var newNode = Instantiate(clanMemberListForChangeOwnerPrefab, memberContentForChangeOwner);

            newNode.Init(json.members[i]);

            clanMemberListForChangeOwner.Add(newNode);
        }

        for (int i = 0; i < clanMemberList.Count; i++)
        {
            var node = Instantiate(contributeListPrefab, contributeListTf);

            clanContributeList.Add(node);

            // Rank follows the server's member order; share is each member's damage over the clan
            // total, and 0 while the clan has none.
            node.Init(i + 1, clanMemberList[i].nickname, clanMemberList[i].damage, totalContributionScore > 0 ? clanMemberList[i].damage / totalContributionScore : 0);
        }

        // -1 means the reply carries no chat id, so the previous one is kept.
        if (json.prev_chat_id != -1)
        {
            prevChatId = json.prev_chat_id;
        }

        // Only appends; rows already shown stay, and Update lays out the new ones because the
        // count changed.
        UpdateChat(json.chats);

        // The settings button is shown only to the clan owner.
        btnSetting.SetActive(clanPosition == (int)ClanPosition.ClanOwner);

        // Polls again in 5 seconds only while the page is visible; OnSelectPage starts loading
        // again later.
        if (canvas.enabled)
            Load(5);

        clanLoadingPanel.SetActive(false);
    }

    public void StartRaid()
    {
        NetworkingManager.Instance.ClanRaidStart();
    }

    private const int RESET_TIMER = 12524400;

    /// <summary>
    /// Seconds are dropped: 90061 gives 1 day 1 hour 1 minute, 3700 gives 1 hour 1 minute, and 59
    /// gives 0 minutes.
    /// </summary>
    private string SecondToRemainStr(int second)
    {
        int day = second / (60 * 60 * 24);
        int hour = (second / (60 * 60)) % 24;
        int minute = (second / (60)) % 60;

        if (day > 0)
            return string.Format(LocalizeManager.instance.GetString(381), day, hour, minute);

        else if (hour > 0)
            return string.Format(LocalizeManager.instance.GetString(382), hour, minute);
        else
            return string.Format(LocalizeManager.instance.GetString(383), minute);
    }

    public InputField inviteMbNoInput;

    /// <summary>
    /// Members invited successfully while this component exists; a repeat invite is refused
    /// locally.
    /// </summary>
    private List<int> inviteUser = new List<int>();

    /// <summary>
    /// Rejects text that is not an integer, and the value -1, then refuses members already in
    /// inviteUser before asking the server; InviteCallback records the member on success.
    /// </summary>
    public void Invite()
    {
        var recieverMbNo = -1;

        if (!int.TryParse(inviteMbNoInput.text, out recieverMbNo))
        {
            GameManager.Instance.audioCancel.Play();

            GameManager.Instance.Alert(LocalizeManager.instance.GetString(363));
            return;
        }

        if (recieverMbNo == -1)
        {
            GameManager.Instance.audioCancel.Play();

            GameManager.Instance.Alert(LocalizeManager.instance.GetString(363));
            return;
        }

        if (inviteUser.Contains(recieverMbNo))
        {
            GameManager.Instance.audioCancel.Play();

            GameManager.Instance.Alert(LocalizeManager.instance.GetString(364));
            return;
        }

        NetworkingManager.Instance.CheckInvite(recieverMbNo);
    }

    public void InviteCallback(int recieverMbNo)
    {
        inviteUser.Add(recieverMbNo);
        inviteCanvas.enabled = false;

        GameManager.Instance.Alert(LocalizeManager.instance.GetString(365));
    }

    public void ChangeOwnerOpen()
    {
        changeOwnerCanvas.enabled = true;
    }

    /// <summary>
    /// Listeners are cleared first, so the confirm button transfers only to the latest chosen
    /// member; without this, each opening would add another handler, and one click would send
    /// several transfers.
    /// </summary>
    public void OpenChangeOwnerConfirm(string toMemberName, int toMbNo)
    {
        changeOwnerConfirmCanvas.enabled = true;

		confirmChangeOwnerMsgText.text = string.Format(LocalizeManager.instance.GetString(499), toMemberName);

		changeOwnerBtn.onClick.RemoveAllListeners();

        changeOwnerBtn.onClick.AddListener(() =>
        {
            NetworkingManager.Instance.ClanChangeOwner(toMbNo);

            changeOwnerConfirmCanvas.enabled = false;
            changeOwnerCanvas.enabled = false;
            canvasManage.enabled = false;
        });
    }
}

/// <summary>
/// Reply for the clan search; FindOpenCallback reads only clans.
/// </summary>
[Serializable]
public class JsonClanList
{
	public int resultCode;
    public List<JsonClan> clans;
    public string error;
}

/// <summary>
/// Full clan state from the server; clan_id defaults to -1, which LoadCallback treats as having no
/// clan.
/// </summary>
[Serializable]
public class JsonClan : ISerializationCallbackReceiver
{
    public int resultCode;
    public int clan_id = -1;
    public int mark_index;
    public int rank = -1;
    public float rank_rate = -1;
    public int clan_position;
    public int prev_raid_level;
    public string current_raid_damage;
    public float _current_raid_damage;
    public List<JsonClanChat> chats;
    public List<JsonClanMember> members;
    public int clan_contribute_level;
    public int clan_current_raid_level;
    public float clan_raid_next_hp;
    public int remain_seconds_reset;
    public int my_contribute_level;
    public int my_remain_point;
    public int my_remain_seconds_raid;
    public int my_need_dia_raid;

    public int prev_chat_id = -1;
    public int dia;
    public string name;
    public string message;
    public int min_level;
    public int member_max_count;
    public float my_damage;

    public string error;

    public void OnBeforeSerialize()
    {

    }

	/// <summary>
	/// Raid damage arrives as a string and is parsed into _current_raid_damage only when a clan is
	/// present.
	/// </summary>
	public void OnAfterDeserialize()
	{
        if (clan_id != -1)
        {
            _current_raid_damage = float.Parse(current_raid_damage);
        }
    }
}

[Serializable]
public class JsonClanChat : ISerializationCallbackReceiver
{
    public int chat_id = -1;

    public string nickname;
    public int mb_no = -1;

    public string message;

    /// <summary>
    /// The damage string is parsed only for chat entries whose chat_id is not -1.
    /// </summary>
    public void OnAfterDeserialize()
    {
        if(chat_id != -1)
        {
            _damage = float.Parse(damage);
        }
    }


    public void OnBeforeSerialize()
    {

    }

    public float _damage;

    public int donate_cash;

    public string damage;
}

[Serializable]
public class JsonClanMember : ISerializationCallbackReceiver
{
    public int clan_id = -1;
    public int mb_no = -1;
    public int clan_position = -1;
    public int level;
    public string nickname;
    public string clan_damage;
    public float _clan_damage;
    public int clan_point;
    public int clan_remain_point;
    public int clan_contribute_level;
    public bool is_online;

    /// <summary>
    /// clan_damage is parsed into _clan_damage only when the member has a clan id.
    /// </summary>
    public void OnAfterDeserialize()
    {
        if(clan_id != -1)
        {
            _clan_damage = float.Parse(clan_damage);
        }
    }

    public void OnBeforeSerialize()
    {
        
    }
}
