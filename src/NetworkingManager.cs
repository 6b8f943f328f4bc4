/*
 * Sends every game-server call through a single first-in, first-out queue. Each public method
 * starts a coroutine that first yields to WatingOtherRequest. That coroutine hands out a ticket
 * and waits until no request is in flight and its ticket is next. Most calls then apply local
 * balance changes, build a checksummed NETForm, post it under Const.URL_BASE with WWW, and pass
 * the response text to RequestProcess. RequestProcess frees the queue slot, reads the result code
 * through a loose dictionary or through JsonIntegratedReturn (which also overwrites local
 * balances), and then runs the success callback or sends the failure to NetworkError. NetworkError
 * shows a timed alert, tears down every active object and loads an error scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GarvaDex;
using ScottGarland;
/// <summary>
/// Singleton that holds every request coroutine. Because all requests share the counters below, two
/// live copies would break the ordering, which is why Awake keeps only the first one.
/// </summary>
public class NetworkingManager : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake. Before that it is null, so Instance also returns null for callers
    /// that run earlier.
    /// </summary>
    private static NetworkingManager instance;
    public static NetworkingManager Instance { get { return instance; } }

    /// <summary>
    /// Shown only by IeNetworkError during its countdown and hidden again just before the scene is
    /// replaced.
    /// </summary>
    public GameObject errorAlert;
    /// <summary>
    /// Many public methods switch this on directly before they queue. RequestProcess switches it
    /// off once fewer than limitRequestCount requests remain, and WatingOtherRequest switches it on
    /// when a request starts with three or more pending.
    /// </summary>
    public GameObject loadingAlert;
    public GameObject daeriAlert;
    /// <summary>
    /// Label whose dots IeNetworkError cycles while the error alert is up.
    /// </summary>
    public Text errorAlertLoading;

    /// <summary>
    /// Number of requests queued or in flight. WatingOtherRequest raises it the moment a request is
    /// queued, and each RequestProcess call lowers it by one, so every queued request must reach
    /// exactly one RequestProcess call.
    /// </summary>
    private int requestCount;
    /// <summary>
    /// True from the moment a request leaves the queue until its RequestProcess call. While it is
    /// true, no other queued coroutine can start.
    /// </summary>
    private bool isRequesting;
    /// <summary>
    /// Threshold for the loading alert. The alert is shown when a request starts with three or more
    /// pending, and hidden when the count drops to two or fewer.
    /// </summary>
    private const int limitRequestCount = 3;
    /// <summary>
    /// Ticket dispenser. Each WatingOtherRequest pre-increments it, so the tickets run 1, 2, 3, and
    /// so on.
    /// </summary>
    private int requestOrder;
    /// <summary>
    /// Ticket allowed to start next. It begins at 1 to match the first ticket. Example: calls A, B
    /// and C get tickets 1, 2 and 3. B waits until A has started (processOrder becomes 2) and A's
    /// RequestProcess has cleared isRequesting.
    /// </summary>
    private int processOrder = 1;

    /// <summary>
    /// Keeps the first manager. Any later copy destroys its own GameObject and returns before
    /// touching instance.
    /// </summary>
    void Awake() {
        // Unity's bool conversion treats a destroyed object as false. A new manager can therefore
        // take over once the old one has been destroyed.
        if (instance) {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Frees the queue slot without reading a result. FindClan, LoadClan and UserGet call this form
    /// directly because they parse their own response types. Skipping it leaves isRequesting true,
    /// and every later request then waits forever.
    /// </summary>
    void RequestProcess() {
        isRequesting = false;
        requestCount--;
        // Hides the loading alert, including one a public method showed before queuing, once the
        // pending count falls below three. Example: the count goes from 3 to 2, so the alert is
        // hidden.
        if (requestCount < limitRequestCount) {
            loadingAlert.SetActive(false);
        }
    }

    /// <summary>
    /// Central response handler. With isDic true, only resultCode is read from a MiniJson
    /// dictionary. With isDic false, the text becomes a JsonIntegratedReturn whose balances are
    /// synced on success. The action runs only for codes 200 and 201 and receives the raw text.
    /// </summary>
    void RequestProcess(string result, bool isDic = true, UnityAction<string> action = null) {
        // The slot is freed before any parsing, so a response that throws below still lets the
        // next queued request run.
        RequestProcess();

        int i_resultCode;
        try {
            if (isDic) {
                // If the cast yields null or the key "resultCode" is missing, the indexer throws.
                // The catch below then logs the exception and starts NetworkError.
                var dic = MiniJson.Deserialize(result) as Dictionary<string, object>;
                if (!int.TryParse(dic["resultCode"].ToString(), out i_resultCode))
                    NetworkError();
            }
            else {
                // Typed path used by the save, clan and purchase calls. Its fields carry the
                // server's balances after the action.
                JsonIntegratedReturn json = JsonUtility.FromJson<JsonIntegratedReturn>(result);
                i_resultCode = json.resultCode;
                // Only success codes copy server values. A field equal to -1 is treated as not
                // sent, so the local value stays. Any other value replaces the local one,
                // overriding the deductions or rewards the caller applied before the request.
                if (i_resultCode == 200 || i_resultCode == 201) {
                    if (json.REMAIN_COIN != -1)
                        GameManager.Instance.Coin = json.REMAIN_COIN;
                    if (json.REMAIN_CASH != -1)
                        GameManager.Instance.Cash = json.REMAIN_CASH;
                    // Exp is held as a BigInteger, so its field arrives as a string and the
                    // not-sent marker is the string "-1".
                    if (json.REMAIN_EXP != "-1")
                        GameManager.Instance.Exp = new BigInteger(json.REMAIN_EXP);
                    if (json.REMAIN_MASKTOKEN != -1)
                        GameManager.Instance.TrollToken = json.REMAIN_MASKTOKEN;
                    if (json.story_rank != -1)
                        GameManager.Instance.StoryRank = json.story_rank;
                    if (json.challenge_rank != -1)
                        GameManager.Instance.ChallengeRank = json.challenge_rank;
                    if (json.max_deck_index != -1)
                        DeckManager.maxDeckIndex = json.max_deck_index;
                }
                else if (i_resultCode == 18101101) {
                    // Shows the server's own message. The switch below then does nothing for this
                    // code, so no error scene follows.
                    GameManager.Instance.Alert(json.error);
                }
            }
        }
        catch (Exception e) {
            // Any exception during parsing or syncing is logged. The request then ends in the
            // error scene, and neither the switch nor the action runs.
            Debug.Log(e.ToString());
            NetworkError();
            return;
        }

        // Routes the parsed code. Only 200 and 201 reach the caller's callback. Codes 898 and 899
        // keep the player in the current scene, and every other listed or unknown code goes to
        // NetworkError.
        switch (i_resultCode) {
            case 18101101: //OTHER
                break;
            case 200://success
            case 201://success
                // The callback gets the same text that was parsed above, so it can read extra keys
                // such as REMAIN_CASH or password itself.
                if(action != null)
                    action(result);
                break;
            // Codes 450 to 452 go to the generic error without a message, exactly like the default
            // branch.
            case 450://not enough coin
                NetworkError();
                break;
            case 451://not enough cash
                NetworkError();
                break;
            case 452://not enough token
                NetworkError();
                break;
            case 501://not enough cash - 변신
                // Unlike the previous cases, this passes localized text to NetworkError.
                NetworkError(LocalizeManager.instance.GetString(443));
                break;
            // 896 and 897 share the same localized string.
            case 896:
                NetworkError(LocalizeManager.instance.GetString(444));
                break;
            case 897:
                NetworkError(LocalizeManager.instance.GetString(444));
                break;
            // 898 and 899 clear the migration id and password inputs and show an alert instead of
            // leaving the scene, so the player can type them again.
            case 898:
                SettingManager.instance.input_load_id.text = string.Empty;
                SettingManager.instance.input_load_pw.text = string.Empty;
                GameManager.Instance.Alert(LocalizeManager.instance.GetString(424));
                break;
            case 899:
                SettingManager.instance.input_load_id.text = string.Empty;
                SettingManager.instance.input_load_pw.text = string.Empty;
                GameManager.Instance.Alert(LocalizeManager.instance.GetString(425));
                break;
            // 19052100 and 18101901 share localized string 442.
            case 19052100:
                NetworkError(LocalizeManager.instance.GetString(442));
                break;
            case 18101901:
                NetworkError(LocalizeManager.instance.GetString(442));
                break;
            default:
                // Any code without a case ends in the error scene.
                NetworkError();
                break;
        }
    }
    /// <summary>
    /// Public entry for the error flow. It runs as a coroutine so the alert can animate before the
    /// scene is replaced.
    /// </summary>
    public void NetworkError(string msg = "") {
        StartCoroutine(IeNetworkError(msg));
    }
    /// <summary>
    /// Hides the loading alert, shows the error alert, and cycles the dots ten times at 0.5 seconds
    /// each, about five seconds in total. It then destroys all active GameObjects, clears the
    /// static rune state that a scene load would keep, and loads "NetworkingError".
    /// </summary>
    IEnumerator IeNetworkError(string msg = "") {
        loadingAlert.SetActive(false);
        errorAlert.SetActive(true);
        // Indexed by i % 4. Over i = 0 to 9 the label shows ".", "..", "...", "", ".", "..",
        // "...", "", ".", "..".
        string[] LOADING_POINT = { ".", "..", "...", "" };
        for(int i = 0; i < 10; i++) {
            errorAlertLoading.text = LOADING_POINT[i % 4];
            yield return new WaitForSeconds(0.5f);
        }

        errorAlert.SetActive(false);
        // FindObjectsOfType returns only active objects, and this loop also destroys this
        // manager's own GameObject.
        foreach (GameObject gameObject in FindObjectsOfType<GameObject>())
            Destroy(gameObject);
        // Static fields survive LoadScene, so the rune counter and both rune lists are reset by
        // hand. MigrationLoad does the same.
        DataRune.indexCount = 0;//reset
        RuneManager.dataObtainRuneList.Clear();
        RuneManager.dataRuneList.Clear();
        
        SceneManager.LoadScene("NetworkingError");
    }

    /// <summary>
    /// Ticketed wait that every request coroutine yields to before doing its work. The count rises
    /// immediately, so requests still waiting already count toward the loading threshold.
    /// </summary>
    IEnumerator WatingOtherRequest() {
        ++requestCount;
        int myOrder = ++requestOrder;
        // Polled every frame. The ticket check keeps requests in call order, and isRequesting
        // keeps only one request in flight at a time.
        yield return new WaitUntil(() => !isRequesting && myOrder == processOrder);

        // Uses the count including requests still waiting. Example: with three calls queued, the
        // count is 3 when the first one starts, so the alert appears.
        if (requestCount >= limitRequestCount)
            loadingAlert.SetActive(true);
        // Claims the single slot, then advances processOrder so the next ticket can start as soon
        // as this slot is freed.
        isRequesting = true;
        ++processOrder;
    }

    #region CLAN

    /// <summary>
    /// Fetches the list of joinable clans. The response is read as JsonClanList rather than through
    /// RequestProcess, so codes other than 200 and 18101101 are neither shown nor sent to the error
    /// scene.
    /// </summary>
    public void FindClan() {
        StartCoroutine(IeFindClan());
    }
    IEnumerator IeFindClan() {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/join.list.php", form);
        yield return www;
        // Frees the slot before parsing, because this path never calls the parsing RequestProcess.
        RequestProcess();

        var json = JsonUtility.FromJson<JsonClanList>(www.text);
        // Logs both the response body and the WWW error string to the console.
        Debug.Log(www.text);
        Debug.Log(www.error);
        if (json.resultCode == 200)
            ClanManager.Instance.FindOpenCallback(json);
        else if (json.resultCode == 18101101)
            GameManager.Instance.Alert(json.error);
    }

    /// <summary>
    /// Loads the player's clan together with chat after ClanManager's prevChatId. On 18101101 the
    /// server message is shown and ClanManager switches to its no-clan state.
    /// </summary>
    public void LoadClan() {
        StartCoroutine(IeLoadClan());
    }
    IEnumerator IeLoadClan() {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("prev_chat_id", ClanManager.Instance.prevChatId);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/get.php", form);
        yield return www;
        // This path parses JsonClan itself, so only the slot is freed here.
        RequestProcess();//IS NOT DIC

        JsonClan json = JsonUtility.FromJson<JsonClan>(www.text);
        if (json.resultCode == 200)
            ClanManager.Instance.LoadCallback(json);
        else if (json.resultCode == 18101101) {
            GameManager.Instance.Alert(json.error);
            ClanManager.Instance.NoClanUpdate();
        }
    }


    /// <summary>
    /// Moves clan leadership to member toMbNo. It uses the dictionary path with no callback, so
    /// success changes nothing locally and failures follow the RequestProcess switch.
    /// </summary>
    public void ClanChangeOwner(int toMbNo) {
        StartCoroutine(IeClanChangeOwner(toMbNo));
    }
    IEnumerator IeClanChangeOwner(int toMbNo) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("to_mb_no", toMbNo);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/master.migration.php", form);
        yield return www;

        RequestProcess(www.text);
    }

    /// <summary>
    /// The loading alert is shown before queuing and hidden by RequestProcess once few enough
    /// requests remain.
    /// </summary>
    public void ClanDonate(int needCash) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanDonate(needCash));
    }
    IEnumerator IeClanDonate(int needCash) {
        yield return StartCoroutine(WatingOtherRequest());

        // Cash is lowered locally once the request starts. If the server then sends REMAIN_CASH,
        // that value replaces this one. Example: with Cash 500 and needCash 100, the player sees
        // 400 until the reply arrives.
        GameManager.Instance.Cash -= needCash;
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/donate.php", form);
        yield return www;
        // On success, shows localized string 426 and reloads the clan view.
        RequestProcess(www.text, false, (resultStr) => {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(426));
            ClanManager.Instance.Load();
        });
    }

    /// <summary>
    /// Changes the clan mark. There is no local deduction here, so the displayed Cash changes only
    /// through the server's REMAIN_CASH.
    /// </summary>
    public void ClanMarkChange(int needCash) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanMarkChange(needCash));
    }
    IEnumerator IeClanMarkChange(int needCash) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/mark.change.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(427));
            ClanManager.Instance.Load();
        });
    }

    /// <summary>
    /// Buys a clan rune, with the same flow as ClanMarkChange and success message 428.
    /// </summary>
    public void ClanBuyRune(int needCash) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanBuyRune(needCash));
    }
    IEnumerator IeClanBuyRune(int needCash) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/buy.rune.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(428));
            ClanManager.Instance.Load();
        });
    }

    #endregion

    #region SAVE 
    /// <summary>
    /// Saves a mask or box acquisition. The same flow is used by the glove, cape, rune and pet
    /// saves.
    /// </summary>
    public void SaveObtainMaskAndBox(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        StartCoroutine(IeSaveObtainMaskAndBox(rewardCoin, rewardToken, rewardCash, rewardExp, needCoin, needToken, needCash));
    }
    IEnumerator IeSaveObtainMaskAndBox(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        // Local balances change only after the request leaves the queue. Two saves queued back to
        // back are therefore applied in call order.
        yield return StartCoroutine(WatingOtherRequest());

        // Costs and rewards are applied as deltas. Example: Coin 1000, needCoin 300 and rewardCoin
        // 50 give 750. The typed reply may later replace the total.
        GameManager.Instance.Coin -= needCoin;
        GameManager.Instance.Coin += rewardCoin;
        GameManager.Instance.TrollToken -= needToken;
        GameManager.Instance.TrollToken += rewardToken;
        GameManager.Instance.Cash -= needCash;
        GameManager.Instance.Cash += rewardCash;
        // Exp is a BigInteger, so it is added with BigInteger.Add rather than +=.
        GameManager.Instance.Exp = BigInteger.Add(GameManager.Instance.Exp, rewardExp);

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        // REMAIN_POINT and level are read from GameManager when the form is built, after the
        // deltas above.
        form.AddFieldWithChecksum("REMAIN_POINT", GameManager.Instance.RemainPoint);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddFieldWithChecksum("needCoin", needCoin);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddFieldWithChecksum("needToken", needToken);
        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        // BigInteger values are sent as strings.
        form.AddFieldWithChecksum("rewardExp", rewardExp.ToString());
        // Sends full snapshots of the owned masks and boxes, not just the new item.
        form.AddFieldWithChecksum("OBTAIN_MASK", DataObtainMask.SaveData);
        form.AddFieldWithChecksum("OBTAIN_BOX", DataObtainBox.SaveData);
        // One use index for each of the deck indexes 0, 1 and 2.
        form.AddFieldWithChecksum("OBTAIN_MASK_USE_INDEX", DataObtainMask.UseIndexByDeckIndex(0));
        form.AddFieldWithChecksum("OBTAIN_MASK_USE_INDEX2", DataObtainMask.UseIndexByDeckIndex(1));
        form.AddFieldWithChecksum("OBTAIN_MASK_USE_INDEX3", DataObtainMask.UseIndexByDeckIndex(2));
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "mask/save.php", form);
        yield return www;
        // Typed path with no callback, so success only syncs balances and failure goes to the
        // error scene.
        RequestProcess(www.text, false);
    }

    /// <summary>
    /// Glove counterpart of SaveObtainMaskAndBox, sending glove data and glove use indexes with the
    /// box snapshot.
    /// </summary>
    public void SaveObtainGloveAndBox(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        StartCoroutine(IeSaveObtainGloveAndBox(rewardCoin, rewardToken, rewardCash, rewardExp, needCoin, needToken, needCash));
    }
    IEnumerator IeSaveObtainGloveAndBox(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        yield return StartCoroutine(WatingOtherRequest());

        GameManager.Instance.Coin -= needCoin;
        GameManager.Instance.Coin += rewardCoin;
        GameManager.Instance.TrollToken -= needToken;
        GameManager.Instance.TrollToken += rewardToken;
        GameManager.Instance.Cash -= needCash;
        GameManager.Instance.Cash += rewardCash;
        GameManager.Instance.Exp = BigInteger.Add(GameManager.Instance.Exp, rewardExp);

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("REMAIN_POINT", GameManager.Instance.RemainPoint);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddFieldWithChecksum("needCoin", needCoin);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddFieldWithChecksum("needToken", needToken);
        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        form.AddFieldWithChecksum("rewardExp", rewardExp.ToString());
        form.AddFieldWithChecksum("OBTAIN_GLOVE", DataObtainGlove.SaveData);
        form.AddFieldWithChecksum("OBTAIN_BOX", DataObtainBox.SaveData);
        form.AddFieldWithChecksum("OBTAIN_GLOVE_USE_INDEX", DataObtainGlove.UseIndexByDeckIndex(0));
        form.AddFieldWithChecksum("OBTAIN_GLOVE_USE_INDEX2", DataObtainGlove.UseIndexByDeckIndex(1));
        form.AddFieldWithChecksum("OBTAIN_GLOVE_USE_INDEX3", DataObtainGlove.UseIndexByDeckIndex(2));
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "glove/save.php", form);
        yield return www;
        RequestProcess(www.text, false);
    }

    /// <summary>
    /// Cape counterpart of SaveObtainMaskAndBox, sending cape data and cape use indexes with the
    /// box snapshot.
    /// </summary>
    public void SaveObtainCapeAndBox(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        StartCoroutine(IeSaveObtainCapeAndBox(rewardCoin, rewardToken, rewardCash, rewardExp, needCoin, needToken, needCash));
    }
    IEnumerator IeSaveObtainCapeAndBox(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        yield return StartCoroutine(WatingOtherRequest());

        GameManager.Instance.Coin -= needCoin;
        GameManager.Instance.Coin += rewardCoin;
        GameManager.Instance.TrollToken -= needToken;
        GameManager.Instance.TrollToken += rewardToken;
        GameManager.Instance.Cash -= needCash;
        GameManager.Instance.Cash += rewardCash;
        GameManager.Instance.Exp = BigInteger.Add(GameManager.Instance.Exp, rewardExp);

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("REMAIN_POINT", GameManager.Instance.RemainPoint);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddFieldWithChecksum("needCoin", needCoin);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddFieldWithChecksum("needToken", needToken);
        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        form.AddFieldWithChecksum("rewardExp", rewardExp.ToString());
        form.AddFieldWithChecksum("OBTAIN_CAPE", DataObtainCape.SaveData);
        form.AddFieldWithChecksum("OBTAIN_BOX", DataObtainBox.SaveData);
        form.AddFieldWithChecksum("OBTAIN_CAPE_USE_INDEX", DataObtainCape.UseIndexByDeckIndex(0));
        form.AddFieldWithChecksum("OBTAIN_CAPE_USE_INDEX2", DataObtainCape.UseIndexByDeckIndex(1));
        form.AddFieldWithChecksum("OBTAIN_CAPE_USE_INDEX3", DataObtainCape.UseIndexByDeckIndex(2));
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "cape/save.php", form);
        yield return www;
        RequestProcess(www.text, false);
    }

    /// <summary>
    /// Rune counterpart. No box snapshot and no use indexes are sent, only obtain_rune_data.
    /// </summary>
    public void SaveObtainRune(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        StartCoroutine(IeSaveObtainRune(rewardCoin, rewardToken, rewardCash, rewardExp, needCoin, needToken, needCash));
    }
    IEnumerator IeSaveObtainRune(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        yield return StartCoroutine(WatingOtherRequest());

        GameManager.Instance.Coin -= needCoin;
        GameManager.Instance.Coin += rewardCoin;
        GameManager.Instance.TrollToken -= needToken;
        GameManager.Instance.TrollToken += rewardToken;
        GameManager.Instance.Cash -= needCash;
        GameManager.Instance.Cash += rewardCash;
        GameManager.Instance.Exp = BigInteger.Add(GameManager.Instance.Exp, rewardExp);

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("REMAIN_POINT", GameManager.Instance.RemainPoint);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddFieldWithChecksum("needCoin", needCoin);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddFieldWithChecksum("needToken", needToken);
        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        form.AddFieldWithChecksum("rewardExp", rewardExp.ToString());
        // RuneManager.SaveData is read as a property, while the skill data further down comes from
        // method calls.
        form.AddFieldWithChecksum("obtain_rune_data", RuneManager.SaveData);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "rune/save.php", form);
        yield return www;
        RequestProcess(www.text, false);
    }

    /// <summary>
    /// Pet counterpart, sending PET_DATA and three pet use indexes.
    /// </summary>
    public void SaveObtainPet(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        StartCoroutine(IeSaveObtainPet(rewardCoin, rewardToken, rewardCash, rewardExp, needCoin, needToken, needCash));
    }
    IEnumerator IeSaveObtainPet(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, long needCoin, int needToken, int needCash) {
        yield return StartCoroutine(WatingOtherRequest());

        GameManager.Instance.Coin -= needCoin;
        GameManager.Instance.Coin += rewardCoin;
        GameManager.Instance.TrollToken -= needToken;
        GameManager.Instance.TrollToken += rewardToken;
        GameManager.Instance.Cash -= needCash;
        GameManager.Instance.Cash += rewardCash;
        GameManager.Instance.Exp = BigInteger.Add(GameManager.Instance.Exp, rewardExp);

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("REMAIN_POINT", GameManager.Instance.RemainPoint);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddFieldWithChecksum("needCoin", needCoin);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddFieldWithChecksum("needToken", needToken);
        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        form.AddFieldWithChecksum("rewardExp", rewardExp.ToString());
        form.AddFieldWithChecksum("PET_DATA", DataObtainPet.SaveData);
        form.AddFieldWithChecksum("PET_USE_INDEX", DataObtainPet.UseIndexByDeckIndex(0));
        form.AddFieldWithChecksum("PET_USE_INDEX2", DataObtainPet.UseIndexByDeckIndex(1));
        form.AddFieldWithChecksum("PET_USE_INDEX3", DataObtainPet.UseIndexByDeckIndex(2));
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "pet/save.php", form);
        yield return www;
        RequestProcess(www.text, false);
    }

    /// <summary>
    /// Claims a mail reward. packageId -1 means no package, and dataObtainBox null means no box;
    /// both may be present at once. The rewards are summed and sent, but no local balance changes
    /// before the request, so the displayed totals change only through the server's REMAIN_*
    /// values.
    /// </summary>
    public void StartSaveMailReward(int packageId, DataObtainBox dataObtainBox) {
        StartCoroutine(IeSaveMailReward(packageId, dataObtainBox));
    }
    IEnumerator IeSaveMailReward(int packageId, DataObtainBox dataObtainBox) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);

        long rewardCoin = 0;
        int rewardCash = 0;
        BigInteger rewardExp = BigInteger.zero;
        int rewardToken = 0;
        // The -1 values mean not set. The success callback checks startAtId and boxId against -1.
        int startAtId = -1;
        int seconds = -1;
        int boxId = -1;


        if (packageId != -1) {
            var dataPackage = DataPackage.GetAt(packageId);
            // Package and box rewards add up. Example: package coin 100 and box coin 50 send
            // rewardCoin 150.
            rewardCoin += dataPackage.rewardCoin;
            rewardCash += dataPackage.rewardCash;
            // A package adds no experience of its own. Only the box branch below adds rewardExp.
            rewardExp += BigInteger.zero;
            rewardToken += dataPackage.rewardToken;
            startAtId = dataPackage.startAtId;
            seconds = dataPackage.seconds;
        }
        if(dataObtainBox != null) {
            rewardCoin += dataObtainBox.RewardCoin;
            rewardCash += dataObtainBox.RewardCash;
            rewardToken += dataObtainBox.RewardToken;
            rewardExp += dataObtainBox.RewardExp;
            // boxId is used only as a flag in the callback. The box itself is sent only through
            // its reward fields.
            boxId = dataObtainBox.index;
        }


        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardExp", rewardExp.ToString());
        form.AddFieldWithChecksum("PACKAGE_INDEX", packageId);
        form.AddFieldWithChecksum("PACKAGE_START_AT_INDEX", startAtId);
        form.AddFieldWithChecksum("obtain_rune_data", RuneManager.SaveData);
        form.AddFieldWithChecksum("PET_DATA", DataObtainPet.SaveData);
        form.AddFieldWithChecksum("OBTAIN_MASK", DataObtainMask.SaveData);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "mail/reward.php", form);
        yield return www;
        // The lambda captures startAtId, seconds and boxId from this coroutine, so they keep the
        // values computed above.
        RequestProcess(www.text, false, (resultStr) => {
            if (startAtId != -1) {
                // Restarts the package countdown using the package's own seconds value.
                DataPackage.SetRemainPackageSeconds(startAtId, seconds);
            }
            if (boxId != -1) { //조건부
                ObtainMaskManager.Instance.OpenCallback();
            }
        });
    }

    
    /// <summary>
    /// Records an in-app purchase. Unlike the mail reward, packageId has no -1 branch here, so
    /// DataPackage.GetAt is always called with it. The loading alert is shown before queuing.
    /// </summary>
    public void StartSaveBuyInApp(int packageId, DataObtainBox dataObtainBox) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeBuyInApp(packageId, dataObtainBox));
    }
    IEnumerator IeBuyInApp(int packageId, DataObtainBox dataObtainBox) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);

        // Package rewards form the base, and the optional box adds to them in the block below.
        var dataPackage = DataPackage.GetAt(packageId);
        long rewardCoin = dataPackage.rewardCoin;
        int rewardCash = dataPackage.rewardCash;
        BigInteger rewardExp = BigInteger.zero;
        int rewardToken = dataPackage.rewardToken;

        if(dataObtainBox != null) {
            rewardCoin += dataObtainBox.RewardCoin;
            rewardCash += dataObtainBox.RewardCash;
            rewardToken += dataObtainBox.RewardToken;
            rewardExp += dataObtainBox.RewardExp;
        }

        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardExp", rewardExp.ToString());
        form.AddFieldWithChecksum("PACKAGE_INDEX", packageId);
        form.AddFieldWithChecksum("PACKAGE_START_AT_INDEX", dataPackage.startAtId);
        // Sends the package price as MONEY.
        form.AddFieldWithChecksum("MONEY", dataPackage.price);
        form.AddFieldWithChecksum("obtain_rune_data", RuneManager.SaveData);
        form.AddFieldWithChecksum("PET_DATA", DataObtainPet.SaveData);
        form.AddFieldWithChecksum("OBTAIN_MASK", DataObtainMask.SaveData);
        // Glove and cape snapshots are sent here but not in the mail reward path.
        form.AddFieldWithChecksum("OBTAIN_GLOVE", DataObtainGlove.SaveData);
        form.AddFieldWithChecksum("OBTAIN_CAPE", DataObtainCape.SaveData);
        form.AddChecksum();
        
        WWW www = new WWW(Const.URL_BASE + "billing/buy.inapp.php", form);
        yield return www;
        // Runs only for codes 200 and 201. It hides the purchase panel, adds the package's cash
        // (not the box's) to GoogleAdsManager.buyCash, restarts the package timer, and opens the
        // box result when the package defines a boxId.
        RequestProcess(www.text, false, (resultStr)=> {
            GameManager.Instance.purchaseLoadingPanelObj.SetActive(false); //holding loading panel UI disable
            GoogleAdsManager.buyCash += dataPackage.rewardCash;

            if (dataPackage.startAtId != -1) { //Set right time count down
                DataPackage.SetRemainPackageSeconds(dataPackage.startAtId, dataPackage.seconds);
            }
            // This checks the package's boxId, not the dataObtainBox argument.
            if (dataPackage.boxId != -1) {
                ObtainMaskManager.Instance.OpenCallback();
            }
            // IAPManager.Instance.buyIndex is read when the reply arrives, so it must still point
            // at the purchased product at that time.
            FbManager.Instance.InAppFaceBookTracking(IAPManager.productIds[IAPManager.Instance.buyIndex], (DataPackage.GetAt(packageId).price).ToString());
        });
    }

    /// <summary>
    /// Saves stage progress. boxOrder -1 means no box was earned. challengeClearCallback runs only
    /// on a success code.
    /// </summary>
    public void StartSaveStageClear(int boxOrder, long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, UnityAction challengeClearCallback = null) {
        StartCoroutine(IeSaveStageClear(boxOrder, rewardCoin, rewardToken, rewardCash, rewardExp, challengeClearCallback));
    }
    IEnumerator IeSaveStageClear(int boxOrder, long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp, UnityAction challengeClearCallback = null) {
        yield return StartCoroutine(WatingOtherRequest());

        // Rewards are added locally once dequeued. The typed reply can then replace these totals.
        GameManager.Instance.Coin += rewardCoin;
        GameManager.Instance.TrollToken += rewardToken;
        GameManager.Instance.Cash += rewardCash;
        GameManager.Instance.Exp = BigInteger.Add(GameManager.Instance.Exp, rewardExp);

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("REMAIN_POINT", GameManager.Instance.RemainPoint);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardExp", rewardExp.ToString());
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        form.AddFieldWithChecksum("OBTAIN_BOX", DataObtainBox.SaveData);
        // boxIndex is always sent, even when it is -1.
        form.AddFieldWithChecksum("boxIndex", boxOrder);
        if (boxOrder != -1)
            form.AddFieldWithChecksum("needSecond", DataObtainBox.GetAt(boxOrder).needTime);

        // Sends a full snapshot of the current map and stage indexes, the story score and the best
        // challenge level.
        form.AddFieldWithChecksum("CHALLENGEABLE_MAP_INDEX", DataMap.ChallengeableMap.index);
        form.AddFieldWithChecksum("CURRENT_MAP_INDEX", DataMap.CurrentMap.index);
        form.AddFieldWithChecksum("CHALLENGEABLE_STAGE_INDEX", DataMap.SaveChallengeableMapStages());
        form.AddFieldWithChecksum("CURRENT_STAGE_INDEX", DataMap.CurrentMap.CurrentStageIndex);
        form.AddFieldWithChecksum("STORY_SCORE", DataMap.SumBestStageLevel);
        form.AddFieldWithChecksum("CHALLENGE_BEST_LEVEL", DataChallenge.BestLevel);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "stage/save.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            if (challengeClearCallback != null)
                challengeClearCallback();
        } );
    }

    /// <summary>
    /// Saves only currency and experience rewards, with no item or progress data.
    /// </summary>
    public void StartAutoSave(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp) {
        StartCoroutine(IeAutoSave(rewardCoin, rewardToken, rewardCash, rewardExp));
    }
    /// <summary>
    /// Follows the same local-then-server order as the stage save: add the rewards, send them, and
    /// let the typed reply correct the totals.
    /// </summary>
    IEnumerator IeAutoSave(long rewardCoin, int rewardToken, int rewardCash, BigInteger rewardExp) {
        yield return StartCoroutine(WatingOtherRequest());

        GameManager.Instance.Coin += rewardCoin;
        GameManager.Instance.TrollToken += rewardToken;
        GameManager.Instance.Cash += rewardCash;
        GameManager.Instance.Exp = BigInteger.Add(GameManager.Instance.Exp, rewardExp);

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("REMAIN_POINT", GameManager.Instance.RemainPoint);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardExp", rewardExp.ToString());
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "auto/save.php", form);
        yield return www;
        RequestProcess(www.text, false);
    }

    /// <summary>
    /// Saves skill changes. Coin and token are deducted locally once dequeued, then the full skill,
    /// rating, unlock and per-deck use data are sent.
    /// </summary>
    public void StartSaveSkillData(long needCoin, int needToken) {
        StartCoroutine(IeSaveSkillData(needCoin, needToken));
    }
    IEnumerator IeSaveSkillData(long needCoin, int needToken) {
        yield return StartCoroutine(WatingOtherRequest());

        GameManager.Instance.Coin -= needCoin;
        GameManager.Instance.TrollToken -= needToken;

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddFieldWithChecksum("REMAIN_POINT", GameManager.Instance.RemainPoint);
        form.AddFieldWithChecksum("needCoin", needCoin);
        form.AddFieldWithChecksum("needToken", needToken);
        form.AddFieldWithChecksum("SKILL_DATA", DataSkill.SaveData());
        form.AddFieldWithChecksum("SKILL_RATING_DATA", DataSkill.ReinforceSaveData());
        form.AddFieldWithChecksum("SKILL_UNLOCK_LEVEL", DataSkill.UnlockLevel);
        // One use entry for each of the deck indexes 0, 1 and 2.
        form.AddFieldWithChecksum("USE_SKILL", DataSkill.UsedSaveData(0));
        form.AddFieldWithChecksum("USE_SKILL2", DataSkill.UsedSaveData(1));
        form.AddFieldWithChecksum("USE_SKILL3", DataSkill.UsedSaveData(2));
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "skill/save.php", form);
        yield return www;
        RequestProcess(www.text, false);
    }

    /// <summary>
    /// Saves stat point levels as absolute values together with REMAIN_POINT and level.
    /// </summary>
    public void StartSavePointData(int needPoint) {
        StartCoroutine(IeSavePointData(needPoint));
    }
    IEnumerator IeSavePointData(int needPoint) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddFieldWithChecksum("REMAIN_POINT", GameManager.Instance.RemainPoint);
        form.AddFieldWithChecksum("ATTACK_SPEED_LEVEL", DataPoint.AttackSpeedLevel);
        form.AddFieldWithChecksum("DAMAGE_LEVEL", DataPoint.DamageLevel);
        form.AddFieldWithChecksum("CRITICAL_RATE_LEVEL", DataPoint.CriRateLevel);
        form.AddFieldWithChecksum("CRITICAL_DAMAGE_LEVEL", DataPoint.CriDamageLevel);
        form.AddFieldWithChecksum("COIN_PLUS_LEVEL", DataPoint.CoinPlusLevel);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "point/save.php", form);
        yield return www;
        // Dictionary path, so only resultCode is checked and local balances are never overwritten
        // from this reply.
        RequestProcess(www.text);
    }

    /// <summary>
    /// Resets stat points. No local deduction happens, so Cash changes only through the typed
    /// reply's REMAIN_CASH.
    /// </summary>
    public void StartResetPointData(int needCash) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeResetPointData(needCash));
    }
    IEnumerator IeResetPointData(int needCash) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddFieldWithChecksum("level", GameManager.Instance.Level);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "point/reset.php", form);
        yield return www;
        RequestProcess(www.text, false);
    }

    /// <summary>
    /// Asks the server for migration credentials. The success callback passes the "password" value
    /// to SettingManager when that key is present.
    /// </summary>
    public void MigrationSave() {
        loadingAlert.SetActive(true);
        StartCoroutine(IeMigrationSave());
    }
    IEnumerator IeMigrationSave() {
        yield return StartCoroutine(WatingOtherRequest());
        
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "migration/save.php", form);
        yield return www;
        RequestProcess(www.text, true, (resultStr) => {
            var dic = MiniJson.Deserialize(resultStr) as Dictionary<string, object>;
            if (dic.ContainsKey("password")) {
                SettingManager.instance.ReceivePassword(dic["password"].ToString());
            }
        });
    }

    /// <summary>
    /// Loads another account using the id and password typed into SettingManager. On 898 or 899,
    /// RequestProcess clears both inputs and shows an alert.
    /// </summary>
    public void MigrationLoad() {
        loadingAlert.SetActive(true);
        StartCoroutine(IeMigrationLoad());
    }
    IEnumerator IeMigrationLoad() {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("mb_no", SettingManager.instance.input_load_id.text);
        form.AddFieldWithChecksum("password", SettingManager.instance.input_load_pw.text);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "migration/load.php", form);
        yield return www;
        // On success, all active objects and the static rune state are cleared and every
        // PlayerPrefs key is deleted before "MigrationLoad" is opened, so no local state from the
        // previous account remains.
        RequestProcess(www.text, true, (resultStr) => {

            foreach (GameObject gameObject in FindObjectsOfType<GameObject>())
                Destroy(gameObject);
            DataRune.indexCount = 0;
            RuneManager.dataObtainRuneList.Clear();
            RuneManager.dataRuneList.Clear();
            PlayerPrefs.DeleteAll();
            // Writes the deletion to disk immediately instead of waiting for the application to
            // quit.
            PlayerPrefs.Save();

            SceneManager.LoadScene("MigrationLoad");
        });
    }

    #region USER

    /// <summary>
    /// Raises GameManager's ban_code by one after the request leaves the queue and sends the new
    /// value.
    /// </summary>
    public void UserBanCodeUp() {
        loadingAlert.SetActive(true);
        StartCoroutine(IeBanCode());
    }
    IEnumerator IeBanCode() {
        yield return StartCoroutine(WatingOtherRequest());
        GameManager.Instance.ban_code++;
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("ban_code", GameManager.Instance.ban_code);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "user/ban.php", form);
        yield return www;
        RequestProcess(www.text);
    }

    /// <summary>
    /// Sends the given code as ban_code without changing GameManager's counter. BoxOpen,
    /// QuestComplete and its callback call this when their checks fail.
    /// </summary>
    public void UserImediateBan(int imediateBanCode) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeImediateBan(imediateBanCode));
    }
    IEnumerator IeImediateBan(int imediateBanCode) {
        yield return StartCoroutine(WatingOtherRequest());
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("ban_code", imediateBanCode);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "user/ban.php", form);
        yield return www;
        RequestProcess(www.text);
    }

    /// <summary>
    /// Asks for a hot-time reward. When the reply has a nonzero hotRewardCash, it is added to Cash
    /// locally and shown with localized string 413.
    /// </summary>
    public void CheckHotTime() {
        StartCoroutine(IeHotTime());
    }
    IEnumerator IeHotTime() {
        yield return StartCoroutine(WatingOtherRequest());
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "event/check.hot.time.php", form);
        yield return www;
        RequestProcess(www.text, true, (resultStr) => {
            var dic = MiniJson.Deserialize(resultStr) as Dictionary<string, object>;
            if (dic.ContainsKey("hotRewardCash")) {
                int hot = int.Parse(dic["hotRewardCash"].ToString());
                if (hot != 0) {
                    GameManager.Instance.Cash += hot;
                    GameManager.Instance.Alert(string.Format(LocalizeManager.instance.GetString(413), hot));
                }
            }
        });
    }

    /// <summary>
    /// Reports a share. The success callback replaces Cash with REMAIN_CASH when that key is
    /// present.
    /// </summary>
    public void StartSaveSnsSharedCount(int rewardCash) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeSnsShare(rewardCash));
    }
    IEnumerator IeSnsShare(int rewardCash) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "user/sns.share.count.php", form);
        yield return www;
        RequestProcess(www.text, true, (resultStr) => {
            var dic = MiniJson.Deserialize(resultStr) as Dictionary<string, object>;
            if (dic.ContainsKey("REMAIN_CASH"))
                GameManager.Instance.Cash = int.Parse(dic["REMAIN_CASH"].ToString());
        } );
    }

    /// <summary>
    /// Adds the rewards locally once dequeued, then sends them on the typed path so the server
    /// totals can replace them.
    /// </summary>
    public void StartSaveGood(long rewardCoin, int rewardToken, int rewardCash) {
        StartCoroutine(IeGoodSave(rewardCoin, rewardToken, rewardCash));
    }
    IEnumerator IeGoodSave(long rewardCoin, int rewardToken, int rewardCash) {
        yield return StartCoroutine(WatingOtherRequest());
        GameManager.Instance.Coin += rewardCoin;
        GameManager.Instance.Cash += rewardCash;
        GameManager.Instance.TrollToken += rewardToken;

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("rewardCoin", rewardCoin);
        form.AddFieldWithChecksum("rewardToken", rewardToken);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "user/good.save.php", form);
        yield return www;
        RequestProcess(www.text, false);
    }

    /// <summary>
    /// Reports a rewarded ad view. It sends the view count from before this view, and success
    /// increments it. Example: 2 is sent, and 3 is stored afterwards.
    /// </summary>
    public void SaveAds(int rewardCash) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeAdsShow(rewardCash));
    }
    IEnumerator IeAdsShow(int rewardCash) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("rewardCash", rewardCash);
        form.AddFieldWithChecksum("ads_today_show_count", UnityAdsController.showCount); 
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "ad/show.php", form);
        yield return www;
        // Both REMAIN_SECONDS and REMAIN_CASH are read with the indexer, so a reply missing either
        // one throws inside this callback.
        RequestProcess(www.text, true, (resultStr) => {
            var dic = MiniJson.Deserialize(resultStr) as Dictionary<string, object>;
            UnityAdsController.remainSecondsRewardDia = int.Parse(dic["REMAIN_SECONDS"].ToString());
            ++UnityAdsController.showCount;
            QuestManager.Instance.AdsUiUpdate();
            GameManager.Instance.Cash = int.Parse(dic["REMAIN_CASH"].ToString());
        });
    }

    /// <summary>
    /// Reports a boost ad. Success sets UnityAdsController.remainSecondsBoost to 600 on the client.
    /// </summary>
    public void SaveBoostAds() {
        loadingAlert.SetActive(true);
        StartCoroutine(IeBoostAdsShow());
    }
    IEnumerator IeBoostAdsShow() {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "ad/show.boost.php", form);
        yield return www;
        RequestProcess(www.text, true, (resultStr) => {
            UnityAdsController.remainSecondsBoost = 600;
        });
    }

    /// <summary>
    /// Changes the nickname. Success stores REMAIN_CASH and the new name, then reloads "NewMenu".
    /// The name is stored locally only after a success code.
    /// </summary>
    public void StartSaveNickName(string nickname, int needCash) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeChangeNickName(nickname, needCash));
    }
    //need cash
    IEnumerator IeChangeNickName(string nickname, int needCash) {
        yield return StartCoroutine(WatingOtherRequest());
        
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("nickname", nickname);
        form.AddFieldWithChecksum("needCash", needCash);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "user/nickname.php", form);
        yield return www;
        RequestProcess(www.text, true, (resultStr) => {
            var dic = MiniJson.Deserialize(resultStr) as Dictionary<string, object>;
            GameManager.Instance.Cash = int.Parse(dic["REMAIN_CASH"].ToString());
            GameManager.Instance.nickname = nickname;
            SceneManager.LoadScene("NewMenu");//refresh profile
        });

    }

    /// <summary>
    /// Requests a member profile. The reply is parsed as JsonMember without any resultCode check
    /// and always passed to UserProfile.Instance.GetCallback.
    /// </summary>
    public void UserGet(int mbNo) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeUserGet(mbNo));
    }
    IEnumerator IeUserGet(int mbNo) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("mb_no", mbNo);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "user/get.php", form);
        yield return www;
        // Frees the slot only, because this call parses the response itself.
        RequestProcess();//IS NOT DIC

        var json = JsonUtility.FromJson<JsonMember>(www.text);
        UserProfile.Instance.GetCallback(json);
    }

    /// <summary>
    /// Expands the clan. Success shows localized string 429 and reloads the clan view.
    /// </summary>
    public void ClanExpand() {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanExpand());
    }
    IEnumerator IeClanExpand() {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/expand.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(429));
            ClanManager.Instance.Load();
        });
    }

    /// <summary>
    /// Removes member mbNo from the clan. Success shows localized string 430 and reloads the clan
    /// view.
    /// </summary>
    public void ClanFire(int mbNo) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanFire(mbNo));
    }
    IEnumerator IeClanFire(int mbNo) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("mb_no", mbNo);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/fire.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(430));
            ClanManager.Instance.Load();
        });
    }

    /// <summary>
    /// Starts a clan raid. The "ClanAttack" scene is loaded only after a success code.
    /// </summary>
    public void ClanRaidStart() {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanRaidStart());
    }
    IEnumerator IeClanRaidStart() {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/raid.start.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            SceneManager.LoadScene("ClanAttack");
        });
    }

    

    /// <summary>
    /// Reports raid damage as a decimal string. The clan view reloads only when a ClanManager
    /// instance exists.
    /// </summary>
    public void ClanRaidEnd(BigInteger damage) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanRaidEnd(damage));
    }
    IEnumerator IeClanRaidEnd(BigInteger damage) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("raid_damage", damage.ToString());
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/raid.end.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            if (ClanManager.Instance != null)
                ClanManager.Instance.Load();
        });
    }

    /// <summary>
    /// Posts a chat message with a damage value. There is no loading alert, and on success the clan
    /// view reloads with Load(0f) when a ClanManager exists.
    /// </summary>
    public void ClanChatSubmit(string str, BigInteger damage) {
        StartCoroutine(IeClanChatSubmit(str, damage));
    }
    IEnumerator IeClanChatSubmit(string str, BigInteger damage) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("message", str);
        form.AddFieldWithChecksum("damage", damage.ToString());
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/chat.submit.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            if (ClanManager.Instance != null)
                ClanManager.Instance.Load(0f);
        });
    }

    /// <summary>
    /// Joins clan joinToClanId, with is_invite marking an invited join. Success shows localized
    /// string 431 and calls ClanManager.JoinCallback.
    /// </summary>
    public void ClanJoin(int joinToClanId, bool isInvite = false) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanJoin(joinToClanId, isInvite));
    }
    IEnumerator IeClanJoin(int joinToClanId, bool isInvite = false) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("clan_id", joinToClanId);
        form.AddFieldWithChecksum("is_invite", isInvite);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/join.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(431));
            ClanManager.Instance.JoinCallback();
        });
    }

    /// <summary>
    /// Buys a deck slot. Token and cash are deducted locally once dequeued, and needDia is sent as
    /// needCash. The reply can update maxDeckIndex.
    /// </summary>
    public void DeckBuy(int needToken, int needDia) {
        StartCoroutine(IeDecBuy(needToken, needDia));
    }
    IEnumerator IeDecBuy(int needToken, int needDia) {
        yield return StartCoroutine(WatingOtherRequest());

        GameManager.Instance.TrollToken -= needToken;
        GameManager.Instance.Cash -= needDia;

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("needCash", needDia);
        form.AddFieldWithChecksum("needToken", needToken);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "deck/buy.php", form);
        yield return www;
        RequestProcess(www.text, false);
    }


    /// <summary>
    /// Saves the selected deck index from DeckManager on the dictionary path, with no success
    /// callback.
    /// </summary>
    public void DeckSave() {
        StartCoroutine(IeDeckSave());
    }
    IEnumerator IeDeckSave() {
        yield return StartCoroutine(WatingOtherRequest());
        
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("deckIndex", DeckManager.deckIndex);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "deck/save.php", form);
        yield return www;
        RequestProcess(www.text, true, null);
    }

    /// <summary>
    /// Leaves the clan. Success sets the static clanId and clanPosition to -1 before the no-clan
    /// view is shown.
    /// </summary>
    public void ClanExit() {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanExit());
    }
    IEnumerator IeClanExit() {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/exit.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            ClanManager.clanId = -1;
            ClanManager.clanPosition = -1;
            ClanManager.Instance.NoClanUpdate();
        });
    }

    /// <summary>
    /// Invites member mb_no. ClanManager.InviteCallback receives the same id on success.
    /// </summary>
    public void CheckInvite(int mb_no) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanInviteCheck(mb_no));
    }
    IEnumerator IeClanInviteCheck(int mb_no) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("mb_no", mb_no);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/invite.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            ClanManager.Instance.InviteCallback(mb_no);
        });
    }

    /// <summary>
    /// Founds a clan. needDia is sent as needCash, and there is no local deduction, so balances
    /// follow the typed reply. Success closes the found panel and reloads the clan view.
    /// </summary>
    public void ClanFound(string name, string msg, int minLevel, int needToken, int needDia) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanFound(name, msg, minLevel, needToken, needDia));
    }
    IEnumerator IeClanFound(string name, string msg, int minLevel, int needToken, int needDia) {
        yield return StartCoroutine(WatingOtherRequest());

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("name", name);
        form.AddFieldWithChecksum("message", msg);
        form.AddFieldWithChecksum("min_level", minLevel);
        form.AddFieldWithChecksum("needToken", needToken);
        form.AddFieldWithChecksum("needCash", needDia);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/found.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            ClanManager.Instance.FoundClose();
            ClanManager.Instance.Load();
        });
    }

    /// <summary>
    /// Updates the clan message, minimum level and privacy. Success closes the settings panel and
    /// reloads the clan view.
    /// </summary>
    public void ClanSetting(string msg, int minLevel, bool isPrivate) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeClanSetting(msg, minLevel, isPrivate));
    }
    IEnumerator IeClanSetting(string msg, int minLevel, bool isPrivate) {
        yield return StartCoroutine(WatingOtherRequest());
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("message", msg);
        form.AddFieldWithChecksum("min_level", minLevel);
        form.AddFieldWithChecksum("is_private", isPrivate);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "clan/setting.php", form);
        yield return www;
        RequestProcess(www.text, false, (resultStr) => {
            ClanManager.Instance.SettingClose();
            ClanManager.Instance.Load();
        });
    }



    /// <summary>
    /// Claims the daily reward. The request carries only the token, and index picks the panel entry
    /// whose PushReward runs on success.
    /// </summary>
    public void SaveUserGetDailyReward(int index) {
        StartCoroutine(IeSaveUserGetDailyReward(index));
    }
    IEnumerator IeSaveUserGetDailyReward(int index) {
        yield return StartCoroutine(WatingOtherRequest());
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddChecksum();
        WWW www = new WWW(Const.URL_BASE + "user/daily_reward.php", form);
        yield return www;
        RequestProcess(www.text, true, (resultStr) => {
            DailyRewardManager.Instance.dailyRewardPanel.GetAt(index).PushReward();
        });
    }
    #endregion

    #region BOX
    /// <summary>
    /// Checks the box data and the coin and experience data before opening a box. If either check
    /// fails, it sends a ban code chosen by the current language instead of opening the box.
    /// Example: an English client sends 106.
    /// </summary>
    public void BoxOpen(DataObtainBox dataObtainBox) {
        if (!DataBox.CheckValidBox() || !DataBox.CheckValidCoinExp()) {
            // Every switch branch overwrites this initial value, and languages without a case get
            // 110.
            int code = 105;
            switch (LocalizeManager.instance.currentLanguage) {
                case SystemLanguage.Korean:
                    code = 105;
                    break;
                case SystemLanguage.English:
                    code = 106;
                    break;
                case SystemLanguage.Japanese:
                    code = 107;
                    break;
                case SystemLanguage.ChineseSimplified:
                    code = 108;
                    break;
                case SystemLanguage.ChineseTraditional:
                    code = 109;
                    break;
                default:
                    code = 110;
                    break;
            }
            UserImediateBan(code);
            return;
        }
        StartCoroutine(IeBoxOpen(dataObtainBox));
    }
    /// <summary>
    /// Opens a box once dequeued. It counts the opening for the quest, deducts both cash parts
    /// locally, and sends their sum. Example: OpenNeedCash 20 and PriceForCash 30 lower Cash by 50
    /// and send needCash 50.
    /// </summary>
    IEnumerator IeBoxOpen(DataObtainBox dataObtainBox) {
        yield return StartCoroutine(WatingOtherRequest());

        ++BoxOpenQuest.boxOpenedCount;
        GameManager.Instance.Cash -= (dataObtainBox.OpenNeedCash);
        GameManager.Instance.Cash -= (dataObtainBox.PriceForCash);

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("boxIndex", dataObtainBox.order);
        form.AddFieldWithChecksum("needCash", dataObtainBox.OpenNeedCash + dataObtainBox.PriceForCash);
        form.AddFieldWithChecksum("rewardCash", dataObtainBox.RewardCash);
        form.AddFieldWithChecksum("rewardCoin", dataObtainBox.RewardCoin);
        form.AddFieldWithChecksum("rewardExp", dataObtainBox.RewardExp.ToString());
        form.AddFieldWithChecksum("rewardToken", dataObtainBox.RewardToken);
        // The rewards are read above before the box is removed, and removal comes before
        // OBTAIN_BOX is serialized. The snapshot therefore no longer contains the opened box.
        dataObtainBox.Remove();
        form.AddFieldWithChecksum("OBTAIN_BOX", DataObtainBox.SaveData);
        form.AddFieldWithChecksum("obtain_rune_data", RuneManager.SaveData);
        form.AddFieldWithChecksum("PET_DATA", DataObtainPet.SaveData);
        form.AddFieldWithChecksum("OBTAIN_MASK", DataObtainMask.SaveData);
        form.AddFieldWithChecksum("OBTAIN_GLOVE", DataObtainGlove.SaveData);
        form.AddFieldWithChecksum("OBTAIN_CAPE", DataObtainCape.SaveData);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "box/open.php", form);
        yield return www;
        // ObtainMaskManager's open result is shown only on a success code.
        RequestProcess(www.text, false, (resultStr) => {
            ObtainMaskManager.Instance.OpenCallback();
        });
    }

    /// <summary>
    /// Starts a box timer and sends the current box snapshot on the dictionary path, with no
    /// callback.
    /// </summary>
    public void BoxStart(int boxOrder) {
        loadingAlert.SetActive(true);
        StartCoroutine(IeBoxStart(boxOrder));
    }
    IEnumerator IeBoxStart(int boxOrder) {
        yield return StartCoroutine(WatingOtherRequest());
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("boxIndex", boxOrder);
        form.AddFieldWithChecksum("OBTAIN_BOX", DataObtainBox.SaveData);
        form.AddChecksum();

        WWW www = new WWW(Const.URL_BASE + "box/start.php", form);
        yield return www;
        RequestProcess(www.text);
    }
    #endregion

    #region QUEST
    /// <summary>
    /// Checks the quest data first. If the check fails, it sends ban code 102 and does not complete
    /// the quest.
    /// </summary>
    public void QuestComplete(QuestData questData) {
        if (!QuestDataManager.CheckValidQuestData()) {
            UserImediateBan(102); //reserved
            return;
        }
        StartCoroutine(IeQuestComplete(questData));
    }
    IEnumerator IeQuestComplete(QuestData questData) {
        // The quest level and reward flag change immediately, before queuing, so the UI moves on
        // even while this request waits. updatedQuestLv keeps the new level for the check after
        // the reply.
        QuestDataManager.Instance.LevelIndexByQuestTypeDic[questData.questType] = questData.questLevel + 1;
        int updatedQuestLv = QuestDataManager.Instance.LevelIndexByQuestTypeDic[questData.questType];
        QuestManager.Instance.isRewardOnGoing = false;
        yield return StartCoroutine(WatingOtherRequest());

        // Rewards are applied locally only once the request leaves the queue.
        GameManager.Instance.Coin += questData.rewardCoin;
        GameManager.Instance.Cash += questData.rewardDia;
        GameManager.Instance.Exp = BigInteger.Add(GameManager.Instance.Exp, questData.rewardExp);
        GameManager.Instance.TrollToken += questData.rewardMaskToken;

        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddFieldWithChecksum("questType", questData.questType);
        // Sends the level that was completed, not the incremented one.
        form.AddFieldWithChecksum("questLevel", questData.questLevel);
        form.AddFieldWithChecksum("rewardCash", questData.rewardDia);
        form.AddFieldWithChecksum("rewardCoin", questData.rewardCoin);
        form.AddFieldWithChecksum("rewardExp", questData.rewardExp.ToString());
        form.AddFieldWithChecksum("rewardToken", questData.rewardMaskToken);
        form.AddChecksum();
        
        WWW www = new WWW(Const.URL_BASE + "quest/complete.php", form);
        yield return www;
        RequestProcess(www.text, true, (resultStr) => {
            var dic = MiniJson.Deserialize(resultStr) as Dictionary<string, object>;
            int checkLevelIndex = int.Parse(dic["QUEST_LEVEL"].ToString());
            // Compares the local new level with the server's QUEST_LEVEL. Example: local 7 and
            // server 2 differ by 5, so 103 is sent; local 3 and server 5 give -2, so 104 is sent;
            // local 4 and server 3 pass both checks.
            if (updatedQuestLv - checkLevelIndex > 4)
                UserImediateBan(103);
            if (updatedQuestLv - checkLevelIndex < 0)
                UserImediateBan(104);
        });
    }
    #endregion
    #region MIGRATION
    /// <summary>
    /// Posts only the token to the legacy experience conversion endpoint on the dictionary path,
    /// with no callback.
    /// </summary>
    public void PostOldUserNeedExpFloat() {
        StartCoroutine(IePostOldUserNeedExpFloat());
    }
    IEnumerator IePostOldUserNeedExpFloat() {
        yield return StartCoroutine(WatingOtherRequest());
        NETForm form = new NETForm();
        form.AddFieldWithChecksum("TOKEN", GameManager.Instance.Token);
        form.AddChecksum();

        string TOTAL_URL = Const.URL_BASE + "legacy/exp_to_float.php";

        WWW www = new WWW(TOTAL_URL, form);
        yield return www;
        // A success changes nothing locally. Any other code ends in the error scene through
        // RequestProcess.
        RequestProcess(www.text, true, null);
    }
    #endregion
    #endregion
}
