/*
 * Manages a player's rune collection. Static loaders fill rune definitions, maker settings and
 * saved owned runes, and Awake then builds one list entry per owned rune. The component switches
 * between four activities: browsing with per-type mounting, a clear mode that sells selected
 * runes, a mix mode that consumes selected runes of one grade for a random rune a grade higher,
 * and a two-panel make mode that consumes owned runes to copy a chosen sample. Each consuming
 * action removes entries and owned data at matching indices, adds results through AddRune,
 * refreshes RuneEffectManager and saves through NetworkingManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RuneManager : MonoBehaviour
{
    /// <summary>
    /// XOR of the hash codes of every rune built by LoadData and LoadObtainData; CheckHash
    /// recomputes the same XOR over the current lists and compares against it.
    /// </summary>
    private static int checksum = 0;
    private static RuneManager instance;

    /// <summary>
    /// Rune definitions in the order they were loaded; a definition's position is the id that saved
    /// lines and maker indices refer to.
    /// </summary>
    public static List<DataRune> dataRuneList = new List<DataRune>();
    /// <summary>
    /// Owned runes. After Awake, index i here and in runeList must refer to the same rune, because
    /// every consuming action calls RemoveAt(i) on both lists with the same index.
    /// </summary>
    public static List<DataObtainRune> dataObtainRuneList = new List<DataObtainRune>();
    /// <summary>
    /// Sample runes built for the make window, one per maker index per grade.
    /// </summary>
    public static List<DataObtainRune> dataShowWindowRuneList = new List<DataObtainRune>();

    public static Sprite[] sprites;

    public static RuneManager Instance { get => instance; }
    public static string SaveData
    {
        // Writes one line per owned rune from its ToString; a null list yields an empty string.
        get
        {
            StringBuilder builder = new StringBuilder();

            if (dataObtainRuneList == null)
                return string.Empty;

            for (int i = 0; i < dataObtainRuneList.Count; i++)
            {
                builder.Append(dataObtainRuneList[i].ToString());
                builder.AppendLine();
            }

            return builder.ToString();
        }
    }

    public Canvas canvasDisassemble;
    public Canvas canvasMix;
    public Canvas canvasMixConfirm;

    public Transform listRoot;
    public Transform listDisassembleRoot;
    public Transform listMixRoot;

    public RuneList runeListPrefab;

    public Button[] runeTabArray;
    public RuneMounting[] moutingArray;

    public Text priceText;
    public Text priceClearText;

    public Text runeTitleText;
    public Text runeDescText;
    public Text runeTypeText;

    public Button runeDisassembleBtn;
    public Button runeMoutingBtn;
    public Button runeMixBtn;

    public Text mixHint;
    public GameObject btnMix;
    public GameObject btnMixDia;
    public Text mixNeedMaskToken;
    public Text mixNeedDia;

    public Color selectTabColor;

    public GameObject mixAnim;
    public Image[] mixedRunes;
    public Image[] filterTabsForMix;

    #region mix & disassemble mode data
    /// <summary>
    /// Entry components shown in the UI, kept index-aligned with dataObtainRuneList.
    /// </summary>
    private List<RuneList> runeList = new List<RuneList>();

    /// <summary>
    /// Grade of the active mix or make filter tab, -1 until a filter is first applied, so the first
    /// filter call resets no tab color. Both the mix and make filters share it, and it prices both
    /// actions.
    /// </summary>
    private int currentFilterGrade = -1;

    private int _selectCountToMix = 0;
    /// <summary>
    /// Every assignment refreshes the pay buttons (mix buttons in mix mode, make buttons
    /// otherwise), so the reset to 0 in SelectClear also hides them.
    /// </summary>
    public int selectCountToMix
    {
        get => _selectCountToMix;
        set
        {
            _selectCountToMix = value;

            if (isMixMode)
            {
                UpdateMixBtn();
            }
            else
            {
                UpdateMakeBtn();
            }
        }
    }
    private int currentTabIndex = 0;
    private RuneList currentRuneList;
    #endregion

    #region is mode data
    public bool isClearMode;
    public bool isMixMode;
    #endregion

    public int priceSum = 0;

    public Image newRuneIcon;
    public Text newRuneName;
    public Text newRuneInfo;
    public Text newRuneGrade;
    public Text newRuneType;

    /// <summary>
    /// Pending payment: isDia picks Cash over TrollToken and needGood is the amount. Mix, Mix_Dia,
    /// MakeWithMaskToken or MakeWithDia set them before opening a confirm canvas, and MixRunes or
    /// DoMakeRune read them back.
    /// </summary>
    private bool isDia = false;
    private int needGood = 0;

    public ScrollRect contentsRtf;

    public Text[] totalInfoTextArray;

    /// <summary>
    /// Only the first instance becomes Instance. LoadData, LoadObtainData and LoadRuneMaker must
    /// have run first: the entry loop mirrors dataObtainRuneList to set up the index alignment, and
    /// InitRuneMaker reads runeIndexsForRuneMaker. SelectClear at the end resets the detail texts
    /// and price labels.
    /// </summary>
    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }

        foreach (var tab in runeTabArray)
        {
            // Each tab's listener resolves its index from its sibling position at click time
            // through OnClickTab(Button).
            tab.onClick.AddListener(() =>
            {
                OnClickTab(tab);
            });
        }

        for (int i = 0; i < dataObtainRuneList.Count; i++)
        {
            RuneList rune = Instantiate(runeListPrefab, listRoot);
            rune.Init(dataObtainRuneList[i]);
            runeList.Add(rune);
        }

        for (int i = 0; i < moutingArray.Length; i++)
        {
            moutingArray[i].UpdateUi();
        }

        runeMoutingBtn.onClick.AddListener(OnClickMounting);
        runeDisassembleBtn.onClick.AddListener(() => ToggleClean(true));
        runeMixBtn.onClick.AddListener(() => ToggleMix(true));
        runeMakeBtn.onClick.AddListener(() => ToggleMake(true));

        InitRuneMaker();
        UpdateTotalInfoPanel();
        SelectClear();

        RuneEffectManager.Instance.SettingMountingData(dataObtainRuneList);
    }

    /// <summary>
    /// Refreshes everything that depends on mount state: the mounting slots, each entry's used
    /// marker, the info panel, the mount button label and the effect data.
    /// </summary>
    public void UpdateDeck()
    {
        for (int i = 0; i < moutingArray.Length; i++)
        {
            moutingArray[i].UpdateUi();
        }

        for (int i = 0; i < runeList.Count; i++)
        {
            runeList[i].UpdateUsed();
        }

        UpdateTotalInfoPanel();
        UpdateMoutinnBtn();

        RuneEffectManager.Instance.SettingMountingData(dataObtainRuneList);
    }

    /// <summary>
    /// Appends to both lists together to keep them index-aligned. New entries start under listRoot
    /// and move to the mix or make root when that mode is on, so a fresh result appears in the list
    /// the user is looking at.
    /// </summary>
    public void AddRune(DataObtainRune rune)
    {
        RuneList obj = Instantiate(runeListPrefab, listRoot);
        obj.Init(rune);

        runeList.Add(obj);
        dataObtainRuneList.Add(rune);

        if (isMixMode)
        {
            obj.transform.SetParent(listMixRoot);
        }
        else if(isMakeMode)
        {
            obj.transform.SetParent(listMakeRoot);
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the index runs from 0 to Count-1; an
    /// empty definition list makes the access throw.
    /// </summary>
    public static DataRune GetRandomRune()
    {
        int index = UnityEngine.Random.Range(0, dataRuneList.Count);
        return dataRuneList[index];
    }

    #region Tab Click event
    /// <summary>
    /// Tab 0 shows every entry and every mounting slot at full alpha. Tab k shows only runes of
    /// type k-1 and dims every slot except slot k-1; for example, tab 2 shows type-1 runes and
    /// highlights moutingArray[1]. The selection is cleared first so a rune hidden by the tab
    /// cannot stay selected.
    /// </summary>
    public void OnClickTab(int index)
    {
        SelectClear();

        // The previous tab is dimmed before currentTabIndex moves to the new one.
        runeTabArray[currentTabIndex].GetComponent<CanvasGroup>().alpha = 0.5f;
        currentTabIndex = index;

        runeTabArray[currentTabIndex].GetComponent<CanvasGroup>().alpha = 1;

        if (currentTabIndex == 0)
        {
            for (int i = 0; i < runeList.Count; i++)
            {
                runeList[i].gameObject.SetActive(true);
            }

            for (int i = 0; i < moutingArray.Length; i++)
            {
                moutingArray[i].GetComponent<CanvasGroup>().alpha = 1;
            }
        }
        else
        {
            for (int i = 0; i < moutingArray.Length; i++)
            {
                if (i == currentTabIndex - 1)
                {
                    moutingArray[i].GetComponent<CanvasGroup>().alpha = 1;
                }
                else
                {
                    moutingArray[i].GetComponent<CanvasGroup>().alpha = 0.2f;
                }
            }

            for (int i = 0; i < runeList.Count; i++)
            {
                if (runeList[i].data.type == currentTabIndex - 1)
                {
                    runeList[i].gameObject.SetActive(true);
                }
                else
                {
                    runeList[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnClickTab(Button tab)
    {
        int index = tab.transform.GetSiblingIndex();
        OnClickTab(index);
    }
    #endregion

    #region button CallBack
    /// <summary>
    /// Works only on runes of the selected rune's type. The selected rune is mounted when its
    /// moutingIndex is -1 and unmounted otherwise, and every other rune of that type gets
    /// SetMountingIndex(false), with the release sound played once per such rune. UpdateDeck
    /// refreshes the UI before the save call.
    /// </summary>
    private void OnClickMounting()
    {
        if (currentRuneList == null)
        {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(256));
            return;
        }

        for (int i = 0; i < runeList.Count; i++)
        {
            if (runeList[i].data.type == currentRuneList.data.type)
            {
                if (runeList[i].data == currentRuneList.data)
                {
                    if (runeList[i].data.moutingIndex == -1)
                    {
                        currentRuneList.data.SetMountingIndex(true);
                        GameManager.Instance.audioUse.Play();
                        //등록하기
                    }
                    else
                    {
                        currentRuneList.data.SetMountingIndex(false);
                        GameManager.Instance.audioRelease.Play();
                        //해제 하기
                    }
                }
                else
                {
                    runeList[i].data.SetMountingIndex(false);
                    GameManager.Instance.audioRelease.Play();
                }
            }
        }

        UpdateDeck();

        NetworkingManager.Instance.SaveObtainRune(0, 0, 0, BigInteger.zero, 0, 0, 0);
    }

    /// <summary>
    /// OnClickTab(0) reactivates every entry first. In clear mode the loop then hides runes mounted
    /// on any deck, so they cannot be picked for selling, and it moves entries between the
    /// disassemble root and the main root.
    /// </summary>
    public void ToggleClean(bool flag)
    {
        SelectClear();

        isClearMode = flag;
        canvasDisassemble.enabled = flag;

        OnClickTab(0);

        for (int i = 0; i < runeList.Count; i++)
        {
            if (flag == true)
            {
                runeList[i].gameObject.SetActive(!runeList[i].data.isMoutingAnyDeck);
                runeList[i].transform.SetParent(listDisassembleRoot);
            }
            else
            {
                runeList[i].gameObject.SetActive(true);
                runeList[i].transform.SetParent(listRoot);
            }
        }
    }

    /// <summary>
    /// Confirm step for a mix. Funds are checked again against needGood because they may have
    /// changed since Mix or Mix_Dia opened the confirm canvas.
    /// </summary>
    public void MixRunes()
    {
        if (isDia == true)
        {
            if (GameManager.Instance.Cash < needGood)
            {
                GameManager.Instance.Alert(LocalizeManager.instance.GetString(33));
                return;
            }
            else
            {
                MixAction();
            }
        }
        else
        {
            if (GameManager.Instance.TrollToken < needGood)
            {
                //재화가 모자라 합성할 수 없습니다.
                GameManager.Instance.Alert(LocalizeManager.instance.GetString(55));
                return;
            }
            else
            {
                MixAction();
            }
        }
    }

    /// <summary>
    /// Stops when DataObtainRune.CheckValid fails. The loop runs backwards so RemoveAt(i) on both
    /// lists does not shift the indices still to visit, and each consumed rune's sprite goes into
    /// mixedRunes in that order for the result animation.
    /// </summary>
    private void MixAction()
    {
        if (!DataObtainRune.CheckValid())
        {
            return;
        }

        int count = 0;
        for (int i = runeList.Count - 1; i >= 0; i--)
        {
            if (runeList[i].selectImg.enabled == true)
            {
                mixedRunes[count++].sprite = runeList[i].data.sprite;
                dataObtainRuneList.RemoveAt(i);
                Destroy(runeList[i].gameObject);
                runeList.RemoveAt(i);
            }
        }

        // The result is one grade above the filter, capped at 3: filter 1 gives grade 2, and
        // filter 3 stays at 3.
        int grade = Mathf.Min(3, currentFilterGrade + 1);
        DataObtainRune data = new DataObtainRune(grade);

        newRuneGrade.text = data.GradeText();
        newRuneGrade.color = data.GradeColor();

        newRuneIcon.sprite = data.sprite;
        newRuneInfo.text = data.info;
        newRuneName.text = data.name;
        newRuneType.text = data.TypeText();

        // Because mix mode is on, AddRune places the new entry under listMixRoot.
        RuneManager.Instance.AddRune(data);

        mixAnim.SetActive(true);

        RuneEffectManager.Instance.SettingMountingData(dataObtainRuneList);

        // The cost goes into SaveObtainRune's sixth argument for TrollToken payments and its
        // seventh for Cash payments; the other arguments stay zero.
        if(isDia == true)
        {
            NetworkingManager.Instance.SaveObtainRune(0, 0, 0, BigInteger.zero, 0, 0, needGood);
        }
        else
        {
            NetworkingManager.Instance.SaveObtainRune(0, 0, 0, BigInteger.zero, 0, needGood, 0);
        }

        // Re-applying the same filter clears the selection and leaves the new rune visible only if
        // its grade matches the filter.
        SelectClear();
        FilterForMix(currentFilterGrade);
    }

    /// <summary>
    /// Prices the mix by the current filter grade. With enough TrollToken it records the payment as
    /// pending and opens the confirm canvas; nothing is spent here.
    /// </summary>
    public void Mix()
    {
        int needNum = DataObtainRune.MixNeedMaskTokenByGrade(currentFilterGrade);

        if(GameManager.Instance.TrollToken < needNum)
        {
            // 재화가 모자라 합성할 수 없습니다.
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(55));
            return;
        }
        else
        {
            isDia = false;
            needGood = needNum;

            canvasMixConfirm.enabled = true;
        }
    }

    /// <summary>
    /// Same flow as Mix, paid in Cash.
    /// </summary>
    public void Mix_Dia()
    {
        int needNum = DataObtainRune.MixNeedDiaByGrade(currentFilterGrade);

        if (GameManager.Instance.Cash < needNum)
        {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(33));
            return;
        }
        else
        {
            isDia = true;
            needGood = needNum;

            canvasMixConfirm.enabled = true;
        }
    }

    /// <summary>
    /// A mix needs at least three selected runes, a fixed count unlike make mode's
    /// needRuneForMakingRune. Below three, both pay buttons hide and the price labels keep their
    /// last values.
    /// </summary>
    private void UpdateMixBtn()
    {
        btnMix.SetActive(selectCountToMix >= 3);
        btnMixDia.SetActive(selectCountToMix >= 3);

        if(selectCountToMix >= 3)
        {
            mixNeedMaskToken.text = DataObtainRune.MixNeedMaskTokenByGrade(currentFilterGrade).ToString("N0");
            mixNeedDia.text = DataObtainRune.MixNeedDiaByGrade(currentFilterGrade).ToString("N0");
        }
    }

    /// <summary>
    /// Entering mix mode starts on the grade-3 filter, which hides mounted runes and every other
    /// grade.
    /// </summary>
    public void ToggleMix(bool flag)
    {
        SelectClear();

        isMixMode = flag;
        canvasMix.enabled = flag;
        
        OnClickTab(0);

        for (int i = 0; i < runeList.Count; i++)
        {
            if (flag == true)
            {
                runeList[i].transform.SetParent(listMixRoot);
            }
            else
            {
                runeList[i].transform.SetParent(listRoot);
            }
        }

        if(flag == true)
        {
            FilterForMix(3);
        }
    }
    #endregion

    public void MixAnimSkip()
    {
        mixAnim.GetComponent<Animator>().Play("skip");
    }

    /// <summary>
    /// XOR ignores order, so the same set of runes gives the same value whatever their list
    /// positions, and two runes with equal hash codes cancel out. For example, codes 5 and 3 give
    /// 6. A mismatch is only logged.
    /// </summary>
    public void CheckHash()
    {
        int hash = 0;

        for (int i = 0; i < dataRuneList.Count; i++)
        {
            hash ^= dataRuneList[i].GetHashCode();
        }

        for (int i = 0; i < dataObtainRuneList.Count; i++)
        {
            hash ^= dataObtainRuneList[i].GetHashCode();    
        }

        if(hash != checksum)
        {
            Debug.LogError("UNVALID CHECKSUM");
        }
    }

    /// <summary>
    /// Expects a JSON array. Entry i is paired with sprite i of runePack, so the pack needs at
    /// least as many sprites as entries. Each definition is appended and folded into checksum, so
    /// repeated calls extend both.
    /// </summary>
    public static void LoadData(string text)
    {
        sprites = ResourceManager.Instance.runePack;

        List<object> list = MiniJson.Deserialize(text) as List<object>;

        for (int i = 0; i < list.Count; i++)
        {
            DataRune data = new DataRune(list[i], sprites[i]);
            dataRuneList.Add(data);

            checksum ^= data.GetHashCode();
        }
    }

    #region for making rune
    [Space(20f)]
    public static int needRuneForMakingRune = 3;
    public static List<int> runeIndexsForRuneMaker;

    public bool isMakeMode = false;

    [SerializeField] private Button runeMakeBtn;
    [SerializeField] private Canvas canvasMake;
    [SerializeField] private Transform listShowWindowRoot;
    [SerializeField] private Transform listMakeRoot;

    [Space]
    [SerializeField] private RuneInfo runeInfo;
    [SerializeField] private GameObject[] btnsByModeIndex;
    [SerializeField] private GameObject[] scrollViewByModeIndex;
    [SerializeField] private GameObject gradeTapByModeIndex;

    public Text makeNeedMaskTokenText;
    public Text makeNeedDiaText;

    [SerializeField] private Text hintForMakingRune;

    [SerializeField] private Canvas canvasMakeConfirm;

    public Image[] filterTabsForMake;

    public int makeModeIndex = -1;

    private List<RuneList> showWindowRuneList = new List<RuneList>();

    /// <summary>
    /// The first line is the number of owned runes that making consumes; each later non-empty line
    /// is an index into dataRuneList. Lines are split on '\n' only.
    /// </summary>
    public static void LoadRuneMaker(string text)
    {
        var split = text.Split('\n');

        needRuneForMakingRune = int.Parse(split[0]);
        runeIndexsForRuneMaker = new List<int>();

        for (int i = 1; i < split.Length; i++)
        {
            if(split[i] == string.Empty)
            {
                continue;
            }

            runeIndexsForRuneMaker.Add(int.Parse(split[i]));
        }
    }

    /// <summary>
    /// Builds the show window once and wires the info panel's make button to OnClickRuneMake.
    /// </summary>
    private void InitRuneMaker()
    {
        SetRuneInShowWindow();

        runeInfo.makeBtn.onClick.AddListener(() =>
        {
            OnClickRuneMake();
        });
    }

    /// <summary>
    /// Returns the first selected sample in the show window, or null. Panel 1 clears only owned
    /// entries, so this choice survives there and DoMakeRuneAction can still read it after the
    /// owned runes are picked.
    /// </summary>
    private DataObtainRune GetSelectedRuneForMake()
    {
        DataObtainRune result = null;

        for (int i = 0; i < showWindowRuneList.Count; i++)
        {
            if(showWindowRuneList[i].IsSelected == true)
            {
                result = showWindowRuneList[i].data;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Builds grades 0 to 3 for each maker index, so three maker indices yield twelve samples.
    /// Every sample gets the same fixed 0.5 and -1 arguments.
    /// </summary>
    private void SetRuneInShowWindow()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < runeIndexsForRuneMaker.Count; j++)
            {
                DataObtainRune rune = new DataObtainRune(dataRuneList[runeIndexsForRuneMaker[j]], i, 0.5f, -1, -1, -1);
                dataShowWindowRuneList.Add(rune);

                CreateExampleRune(rune);
            }
        }
    }

    private void CreateExampleRune(DataObtainRune data)
    {
        RuneList rune = Instantiate(runeListPrefab, listShowWindowRoot);
        rune.Init(data);
        showWindowRuneList.Add(rune);
    }

    /// <summary>
    /// Moves all entries between the make root and the main root. It opens panel 0 on entry or sets
    /// the panel index to -1 on exit, then applies the grade-3 filter; with index -1 that filter
    /// covers both the samples and the owned entries.
    /// </summary>
    public void ToggleMake(bool flag)
    {
        isMakeMode = flag;
        canvasMake.enabled = flag;

        for (int i = 0; i < runeList.Count; i++)
        {
            if (flag == true)
            {
                runeList[i].transform.SetParent(listMakeRoot);
            }
            else
            {
                runeList[i].transform.SetParent(listRoot);
            }
        }

        if(flag == true)
        {
            SetActiveMakeRunePanelByIndex(0);
        }
        else
        {
            SetActiveMakeRunePanelByIndex(-1);
        }
        
        FilterForMake(3);
        OnClickTab(0);
    }

    /// <summary>
    /// Resets the previous tab to black, highlights the new grade, then filters by panel. Panel 0
    /// shows samples of that grade, panel 1 shows unmounted owned runes of that grade, and any
    /// other index filters both. Each branch clears the selection it filters, so hidden items
    /// cannot stay selected.
    /// </summary>
    public void FilterForMake(int grade)
    {
        if (currentFilterGrade >= 0)
        {
            filterTabsForMake[currentFilterGrade].color = Color.black;
        }

        currentFilterGrade = grade;
        filterTabsForMake[currentFilterGrade].color = selectTabColor;

        if (makeModeIndex == 0)
        {
            SelectClearForShowWindow();

            for (int i = 0; i < showWindowRuneList.Count; i++)
            {
                showWindowRuneList[i].gameObject.SetActive(showWindowRuneList[i].data.grade == grade);
            }
        }
        else if (makeModeIndex == 1)
        {
            SelectClear();

            for (int i = 0; i < runeList.Count; i++)
            {
                runeList[i].gameObject.SetActive(runeList[i].data.grade == grade && runeList[i].data.isMoutingAnyDeck == false);
            }
        }
        else
        {
            SelectClearForShowWindow();
            SelectClear();

            for (int i = 0; i < showWindowRuneList.Count; i++)
            {
                showWindowRuneList[i].gameObject.SetActive(showWindowRuneList[i].data.grade == grade);
            }

            for (int i = 0; i < runeList.Count; i++)
            {
                runeList[i].gameObject.SetActive(runeList[i].data.grade == grade && runeList[i].data.isMoutingAnyDeck == false);
            }
        }
    }

    /// <summary>
    /// Opens the info panel for the chosen sample, or alerts when none is selected.
    /// </summary>
    public void OnClickRuneInfo()
    {
        var rune = GetSelectedRuneForMake();

        if(rune == null)
        {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(479));
            return;
        }
        
        runeInfo.Open(rune);
    }

    /// <summary>
    /// Switches to panel 1 filtered to the sample's grade, then counts the visible owned runes. If
    /// fewer than needRuneForMakingRune are visible it calls the escape handler and alerts; for
    /// example, with three needed and only two unmounted runes of that grade, the user cannot
    /// proceed.
    /// </summary>
    public void OnClickRuneMake()
    {
        runeInfo.Quit();

        var rune = GetSelectedRuneForMake();

        if (rune == null)
        {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(479));
            return;
        }

        SetActiveMakeRunePanelByIndex(1);
        FilterForMake(rune.grade);

        int runeInListCount = 0;

        for (int i = 0; i < runeList.Count; i++)
        {
            if(runeList[i].gameObject.activeInHierarchy == true)
            {
                runeInListCount += 1;
            }
        }

        if(runeInListCount < needRuneForMakingRune)
        {
            OnClickEscapeFromRuneMaker();
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(489));
        }
    }

    /// <summary>
    /// Closes the innermost open layer first: the confirm canvas, then the info panel, then panel 1
    /// back to panel 0, and finally from panel 0 it leaves make mode.
    /// </summary>
    public void OnClickEscapeFromRuneMaker()
    {
        if(canvasMakeConfirm.enabled == true)
        {
            canvasMakeConfirm.enabled = false;
        }
        else if(runeInfo.runeInfoCanvas.enabled == true)
        {
            runeInfo.Quit();
        }
        else if (makeModeIndex == 0)
        {
            ToggleMake(false);
        }
        else if (makeModeIndex == 1)
        {
            SetActiveMakeRunePanelByIndex(0);
        }
    }

    /// <summary>
    /// Index -1 only clears the owned selection. Any other index activates just the scroll view at
    /// that position and shows the grade tabs only on panel 0. Entering panel 0 also clears the
    /// sample choice.
    /// </summary>
    private void SetActiveMakeRunePanelByIndex(int index)
    {
        makeModeIndex = index;

        SelectClear();

        if (makeModeIndex < 0)
        {
            return;
        }

        for (int i = 0; i < scrollViewByModeIndex.Length; i++)
        {
            scrollViewByModeIndex[i].SetActive(makeModeIndex == i);
        }

        gradeTapByModeIndex.SetActive(makeModeIndex == 0);

        UpdateMakeBtn();

        if(makeModeIndex == 0)
        {
            SelectClearForShowWindow();
            hintForMakingRune.text = LocalizeManager.instance.GetString(479);
        }
        else
        {
            // The panel-1 hint is formatted with the required number of owned runes.
            hintForMakingRune.text = string.Format(LocalizeManager.instance.GetString(480), needRuneForMakingRune);
        }
    }

    /// <summary>
    /// Priced by currentFilterGrade, which OnClickRuneMake set to the sample's grade. With enough
    /// TrollToken it records the payment and opens the make confirm canvas.
    /// </summary>
    public void MakeWithMaskToken()
    {
        int needNum = DataObtainRune.NeedMaskTokenForMakingRuneByGrade(currentFilterGrade);

        if (GameManager.Instance.TrollToken < needNum)
        {
            // 재화가 모자라 합성할 수 없습니다.
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(55));
            return;
        }
        else
        {
            isDia = false;
            needGood = needNum;

            canvasMakeConfirm.enabled = true;
        }
    }

    /// <summary>
    /// Same flow as MakeWithMaskToken, paid in Cash.
    /// </summary>
    public void MakeWithDia()
    {
        int needNum = DataObtainRune.NeedDiaForMakingRuneByGrade(currentFilterGrade);

        if (GameManager.Instance.Cash < needNum)
        {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(33));
            return;
        }
        else
        {
            isDia = true;
            needGood = needNum;

            canvasMakeConfirm.enabled = true;
        }
    }

    /// <summary>
    /// Does nothing outside make mode (index -1). Panel 0 shows button group 0 and hides group 1.
    /// In panel 1 the price labels refresh only while the pay buttons are shown.
    /// </summary>
    private void UpdateMakeBtn()
    {
        if(makeModeIndex < 0)
        {
            return;
        }

        if (makeModeIndex == 0)
        {
            btnsByModeIndex[0].SetActive(true);
            btnsByModeIndex[1].SetActive(false);
        }
        else
        {
            btnsByModeIndex[0].SetActive(false);
            // The pay buttons for panel 1 appear only once the runes that making needs are selected.
            btnsByModeIndex[makeModeIndex].SetActive(selectCountToMix >= needRuneForMakingRune);

            if (selectCountToMix >= needRuneForMakingRune)
            {
                makeNeedMaskTokenText.text = DataObtainRune.NeedMaskTokenForMakingRuneByGrade(currentFilterGrade).ToString("N0");
                makeNeedDiaText.text = DataObtainRune.NeedDiaForMakingRuneByGrade(currentFilterGrade).ToString("N0");
            }
        }
    }

    /// <summary>
    /// Counterpart of SelectClear for the samples. Resetting selectCountToMix here also refreshes
    /// the make buttons through its setter.
    /// </summary>
    private void SelectClearForShowWindow()
    {
        for (int i = 0; i < showWindowRuneList.Count; i++)
        {
            showWindowRuneList[i].ForceSelect(false);
        }

        currentRuneList = null;
        selectCountToMix = 0;

        runeTitleText.text = LocalizeManager.instance.GetString(256);
        runeDescText.text = string.Empty;
        runeTypeText.text = string.Empty;

        priceText.text = "0";
        priceClearText.text = "0";
    }

    /// <summary>
    /// Confirm step for making. Funds are re-checked against needGood just as in MixRunes.
    /// </summary>
    public void DoMakeRune()
    {
        if (isDia == true)
        {
            if (GameManager.Instance.Cash < needGood)
            {
                GameManager.Instance.Alert(LocalizeManager.instance.GetString(33));
                return;
            }
            else
            {
                DoMakeRuneAction();
            }
        }
        else
        {
            if (GameManager.Instance.TrollToken < needGood)
            {
                //재화가 모자라 합성할 수 없습니다.
                GameManager.Instance.Alert(LocalizeManager.instance.GetString(55));
                return;
            }
            else
            {
                DoMakeRuneAction();
            }
        }
    }

    /// <summary>
    /// Consumes the selected owned runes the same way MixAction does, then copies the chosen
    /// sample's definition and grade with a fresh random value between 0 and 1, both ends
    /// inclusive. It ends back on panel 0, which clears the sample choice, and re-filters at the
    /// same grade.
    /// </summary>
    private void DoMakeRuneAction()
    {
        if (!DataObtainRune.CheckValid())
        {
            return;
        }

        int count = 0;
        for (int i = runeList.Count - 1; i >= 0; i--)
        {
            if (runeList[i].selectImg.enabled == true)
            {
                mixedRunes[count++].sprite = runeList[i].data.sprite;
                dataObtainRuneList.RemoveAt(i);
                Destroy(runeList[i].gameObject);
                runeList.RemoveAt(i);
            }
        }

        // The sample must still be selected here; it is, because panel 1 never clears the show
        // window.
        var sourceRune = GetSelectedRuneForMake();
        DataObtainRune data = new DataObtainRune(sourceRune.runeData, sourceRune.grade, UnityEngine.Random.Range(0f, 1f), -1, -1, -1);

        newRuneGrade.text = data.GradeText();
        newRuneGrade.color = data.GradeColor();

        newRuneIcon.sprite = data.sprite;
        newRuneInfo.text = data.info;
        newRuneName.text = data.name;
        newRuneType.text = data.TypeText();

        RuneManager.Instance.AddRune(data);

        mixAnim.SetActive(true);

        RuneEffectManager.Instance.SettingMountingData(dataObtainRuneList);

        if (isDia == true)
        {
            NetworkingManager.Instance.SaveObtainRune(0, 0, 0, BigInteger.zero, 0, 0, needGood);
        }
        else
        {
            NetworkingManager.Instance.SaveObtainRune(0, 0, 0, BigInteger.zero, 0, needGood, 0);
        }

        SetActiveMakeRunePanelByIndex(0);
        FilterForMake(currentFilterGrade);
    }
    #endregion

    /// <summary>
    /// Each line is comma-separated: a definition id, then an int, a float and an int passed to
    /// DataObtainRune, then optionally two more ints. The first empty line ends parsing, so a
    /// trailing newline ends it cleanly and any lines after an empty one are ignored. Each rune is
    /// folded into checksum.
    /// </summary>
    public static void LoadObtainData(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        string[] split = text.Split('\n');
        for (int i = 0; i < split.Length; i++)
        {
            if (string.IsNullOrEmpty(split[i]))
            {
                return;
            }

            string[] split2 = split[i].Split(',');

            int lastId = int.Parse(split2[0]);
            // Ids past the definition count wrap by subtracting the count, at most 100 times: with
            // 20 definitions, id 45 becomes 25 and then 5.
            for (int j = 0; lastId >= dataRuneList.Count && j < 100; j++)
            {
                lastId -= dataRuneList.Count;
            }

            int from1 = -1; int from2 = -1;
            // A line with more than four fields must carry both extra fields, six in all.
            if (split2.Length > 4)
            {
                from1 = int.Parse(split2[4]);
                from2 = int.Parse(split2[5]);
            }

            DataObtainRune data = new DataObtainRune(dataRuneList[lastId], int.Parse(split2[1]), float.Parse(split2[2]), int.Parse(split2[3]), from1, from2);
            dataObtainRuneList.Add(data);

            checksum ^= data.GetHashCode();
        }
    }

    /// <summary>
    /// Shows label 15 when the selected rune is unmounted (index -1) and 18 otherwise; nothing
    /// changes when no rune is selected.
    /// </summary>
    private void UpdateMoutinnBtn()
    {
        if (currentRuneList == null)
        {
            return;
        }

        if (currentRuneList.data.moutingIndex == -1 || currentRuneList == null)
        {
            runeMoutingBtn.GetComponentInChildren<Text>().text = LocalizeManager.instance.GetString(15);
        }
        else
        {
            runeMoutingBtn.GetComponentInChildren<Text>().text = LocalizeManager.instance.GetString(18);
        }
    }

    /// <summary>
    /// Sums GradePrice over entries that are both selected and visible, so selections hidden by a
    /// filter are not priced. Both labels show the same sum with "N0" group separators.
    /// </summary>
    public void UpdateTotalPrice()
    {
        int count = 0;

        for (int i = 0; i < runeList.Count; i++)
        {
            if (runeList[i].gameObject.activeInHierarchy == true && runeList[i].selectImg.enabled == true)
            {
                count += runeList[i].data.GradePrice();
            }
        }

        priceText.text = count.ToString("N0");
        priceClearText.text = count.ToString("N0");
    }

    /// <summary>
    /// Outside clear mode, a current unmounted rune is required. In either mode, visible selected
    /// entries are removed backwards from both lists and their GradePrice summed; hidden selections
    /// remain. A zero sum alerts and stops before the effect refresh and the save. Otherwise the
    /// save receives the sum as its second argument, and clear mode then closes.
    /// </summary>
    public void Disassemble()
    {
        if (isClearMode == false && currentRuneList == null)
        {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(257));
            return;
        }

        if (isClearMode == false && currentRuneList.data.isMoutingAnyDeck == true)
        {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(258));
            return;
        }

        int count = 0;
        for (int i = runeList.Count - 1; i >= 0; i--)
        {
            if (runeList[i].selectImg.enabled == true)
            {
                if (runeList[i].gameObject.activeInHierarchy == false)
                {
                    continue;
                }

                count += runeList[i].data.GradePrice();
                dataObtainRuneList.RemoveAt(i);
                Destroy(runeList[i].gameObject);
                runeList.RemoveAt(i);
            }
        }

        if (count == 0)
        {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(257));
            return;
        }

        RuneEffectManager.Instance.SettingMountingData(dataObtainRuneList);

        NetworkingManager.Instance.SaveObtainRune(0, count, 0, BigInteger.zero, 0, 0, 0);

        SelectClear();
        ToggleClean(false);
    }

    /// <summary>
    /// Turns every mix tab black, clears the selection and highlights the tab for the grade. Grade
    /// 3 gets its own hint. Lower grades format hint 260 with the next grade's text first and the
    /// current grade's second; for example, grade 1 uses GradeText(2) and then GradeText(1). Only
    /// unmounted runes of that grade stay visible.
    /// </summary>
    public void FilterForMix(int grade)
    {
        for (int i = 0; i < filterTabsForMix.Length; i++)
        {
            filterTabsForMix[i].color = Color.black;
        }

        SelectClear();

        if (currentFilterGrade >= 0)
        {
            filterTabsForMix[currentFilterGrade].color = Color.black;
        }

        currentFilterGrade = grade;

        if (grade == 3)
        {
            mixHint.text = LocalizeManager.instance.GetString(259);
        }
        else
        {
            string next = DataBox.GradeText(grade + 1);
            mixHint.text = next;
            
            string now = DataBox.GradeText(grade);
            mixHint.text = string.Format(LocalizeManager.instance.GetString(260), next, now);
        }

        filterTabsForMix[currentFilterGrade].color = selectTabColor;


        for (int i = 0; i < runeList.Count; i++)
        {
            runeList[i].gameObject.SetActive(runeList[i].data.grade == grade && runeList[i].data.isMoutingAnyDeck == false);
        }
    }

    /// <summary>
    /// Adds to the selection without clearing it: -1 selects every unmounted rune, and any other
    /// value selects only unmounted runes of that grade. Hidden entries can be selected this way,
    /// but UpdateTotalPrice and Disassemble ignore them.
    /// </summary>
    public void Filter(int grade)
    {
        if (grade == -1)
        {
            for (int i = 0; i < runeList.Count; i++)
            {
                if (runeList[i].data.isMoutingAnyDeck == false)
                {
                    runeList[i].ForceSelect(true);
                }
            }
        }
        else
        {
            for (int i = 0; i < runeList.Count; i++)
            {
                if (runeList[i].data.isMoutingAnyDeck == false && runeList[i].data.grade == grade)
                {
                    runeList[i].ForceSelect(true);
                }
            }
        }

        UpdateTotalPrice();
    }

    /// <summary>
    /// Clears the owned selection and the shared detail texts. Setting selectCountToMix triggers
    /// the button refresh for the current mode.
    /// </summary>
    private void SelectClear()
    {
        for (int i = 0; i < runeList.Count; i++)
        {
            runeList[i].ForceSelect(false);
        }

        currentRuneList = null;
        selectCountToMix = 0;

        runeTitleText.text = LocalizeManager.instance.GetString(256);
        runeDescText.text = string.Empty;
        runeTypeText.text = string.Empty;

        priceText.text = "0";
        priceClearText.text = "0";
    }

    /// <summary>
    /// Selects the newest entry, the one AddRune appended last, and scrolls to normalized position
    /// zero, the bottom-left end of the scroll range. The list must not be empty.
    /// </summary>
    public void SelectLastRuneList()
    {
        SelectRuneList(runeList[runeList.Count - 1]);
        contentsRtf.normalizedPosition = Vector3.zero;
    }

    /// <summary>
    /// Only in browse mode (not clearing, not mixing, not on make panel 1) is the selection single
    /// and the detail texts filled. In the other modes Select(true) is called on the entry without
    /// touching currentRuneList or deselecting earlier picks.
    /// </summary>
    public void SelectRuneList(RuneList rl)
    {
        if (isClearMode == false && isMixMode == false && makeModeIndex != 1)
        {
            if (currentRuneList != null)
            {
                currentRuneList.Select(false);
            }

            currentRuneList = rl;
            currentRuneList.Select(true);

            runeTitleText.text = currentRuneList.data.name;
            runeDescText.text = currentRuneList.data.info;
            runeTypeText.text = currentRuneList.data.TypeText();

            UpdateMoutinnBtn();
        }
        else
        {
            rl.Select(true);
        }

        UpdateTotalPrice();
    }

    /// <summary>
    /// Empties every slot text, then writes each mounted rune's info into the slot at its
    /// moutingIndex. If two runes share an index, the later entry in the list wins.
    /// </summary>
    public void UpdateTotalInfoPanel()
    {
        for (int i = 0; i < totalInfoTextArray.Length; i++)
        {
            totalInfoTextArray[i].text = string.Empty;
        }

        for (int i = 0; i < runeList.Count; i++)
        {
            int index = runeList[i].data.moutingIndex;
            if (index >= 0)
            {
                totalInfoTextArray[index].text = runeList[i].data.info;
            }
        }
    }

    public void TEST_MakeRune()
    {
        
    }
}
