/*
 * Runs the settings panel. Start matches the sound, vibration and camera-shake buttons to
 * GameManager's flags and fills in the account text, and OnClick routes each button by an integer
 * index. A data reset wipes PlayerPrefs only after the player retypes a random code. Account
 * migration goes to NetworkingManager and Google Play sign-in goes to GooglePlayManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened panel.
    /// </summary>
    public static SettingManager instance;
    
    [SerializeField] Button CameraShakeButton;
    [SerializeField] Button DamageNumEffectButton;
    [SerializeField] Button GooglePlaySignButton;
    [SerializeField] Sprite soundOn, soundOff, vibrateOn, vibrateOff;
    [SerializeField] Image btnVibrate, btnSound;
    [SerializeField] GameObject alertObj;
    [SerializeField] GameObject alertObjBackUp;
    [SerializeField] Text leftText, rightText;

    /// <summary>
    /// Shown in leftText during a reset; Range with integer bounds excludes the top, so the code is
    /// 10000 to 99999.
    /// </summary>
    private int randomNumberToInitialize;    
    public const string MoreGamesURL = "https://play.google.com/store/apps/dev?id=YOUR_DEVELOPER_ID";
    public Text idText;
    public Text pwText;
    public Text nickNameText;
    public InputField input_load_id;
    public InputField input_load_pw;
    public GameObject getPwBtn;
    public GameObject loadAlertObj;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ToggleSoundUi();
        ToggleVibrateUi();
        ToggleDamageNumEffectUi();

        idText.text = $"<size=40>{LocalizeManager.instance.GetString(218)} :</size> {GameManager.Instance.MemberNo}";
        pwText.text = $"<size=40>{LocalizeManager.instance.GetString(219)} :</size> ******";
        nickNameText.text = GameManager.Instance.nickname;
    }

    /// <summary>
    /// Passes the camera shake button's ImageChangeByCondition to MainManager, and does nothing
    /// when no MainManager instance exists.
    /// </summary>
    void ToggleDamageNumEffectUi()
    {
        if (MainManager.Instance)
        {
            MainManager.Instance.InitShakeCameraSetting(CameraShakeButton.GetComponent<ImageChangeByCondition>());
        }
    }

    void ToggleSoundUi()
    {
        if (GameManager.Instance.isSoundOn)
        {
            // AudioListener.volume is global, so this mutes or unmutes every sound in the game.
            AudioListener.volume = 1.0f;
            btnSound.sprite = soundOn;
        }
        else
        {
            AudioListener.volume = 0.0f;
            btnSound.sprite = soundOff;
        }

    }

    void ToggleVibrateUi()
    {
        if (GameManager.Instance.isVibrateOn)
        {
            btnVibrate.sprite = vibrateOn;
        }
        else
        {
            btnVibrate.sprite = vibrateOff;
        }
    }

    public void OnClick(int index)
    {
        // Plays for every index, including ones with no case.
        GameManager.Instance.audioClick.Play();
        switch(index)
        {
            case 0:
                GameManager.Instance.isSoundOn = !GameManager.Instance.isSoundOn;
                ToggleSoundUi();
                break;
            case 1: // leaderboard
                GooglePlayManager.Instance.ShowLeaderboard();
                break;
            case 2: // Achivements
                GooglePlayManager.Instance.ShowAchievements();
                break;
            case 3: // Store
                Application.OpenURL("market://details?id=com.synorio.crashwall");
                break;
            case 4: // Facebook
                Application.OpenURL("https://www.facebook.com/SYNORIO");
                break;
            case 5: // Cafe
                Application.OpenURL(Const.CafeURL);
                break;
            case 6: // Vibration
                GameManager.Instance.isVibrateOn = !GameManager.Instance.isVibrateOn;
                ToggleVibrateUi();
                break;
            case 7: // Alert
                DataInitialize();
                break;
            case 8: // Alert
                alertObjBackUp.SetActive(true);
                break;
            case 9:
                break;
            case 10: // Google Play login
                OnClickGpgsBtn();
                break;
            case 11: // daily
                OnClickDailyCheck();
                break;
        }
    }
    public void Backup()
    {
        Application.Quit();

    }

    public void OnClickDailyCheck()
    {
        DailyRewardManager.Instance.SetActive(true);
    }

    private void DataInitialize()
    {
        randomNumberToInitialize = UnityEngine.Random.Range(10000, 100000);
        leftText.text = randomNumberToInitialize.ToString();
        alertObj.SetActive(true);
    }

    /// <summary>
    /// On an exact text match, such as 48213 against 48213, every PlayerPrefs key is deleted and
    /// saved before the application quits; any mismatch only closes the alert.
    /// </summary>
    public void DataInitializeOkBtn()
    {
        if(leftText.text.Equals(rightText.text))
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            Application.Quit();
        }
        else
        {
            alertObj.SetActive(false);
        }
    }

    public void MoreGamesBtn()
    {
        Application.OpenURL(MoreGamesURL);
    }

    public void ReceivePasswordBtn()
    {
        NetworkingManager.Instance.MigrationSave();
    }

    /// <summary>
    /// Replaces the masked password with the given one and hides the request button.
    /// </summary>
    public void ReceivePassword(string pwStr)
    {
        pwText.text = $"<size=40>{LocalizeManager.instance.GetString(219)} :</size> {pwStr}";
        getPwBtn.SetActive(false);
    }

    public void LoadBtn()
    {
        loadAlertObj.SetActive(false);
        NetworkingManager.Instance.MigrationLoad();
    }

    /////////////////////////////////////////
    ///////// 구글 플레이 로그인 ///////////
    ///////////////////////////////////////
    public bool IsGpgsLogined
    {
        get
        {
            return GooglePlayManager.Instance.IsUserAgreeGpgsLogin;
        }

        // Stores nothing and only relabels the button; the getter keeps reading
        // GooglePlayManager's flag.
        set
        {
            if(value)
            {
                GooglePlaySignButton.GetComponentInChildren<Text>().text = "GooglePlayGame\nLog Out";
            }
            else
            {
                GooglePlaySignButton.GetComponentInChildren<Text>().text = "GooglePlayGame\nLog In";
            }
        }
    }

    public void OnClickGpgsBtn()
    {
        if(IsGpgsLogined)
        {
            GooglePlayManager.Instance.GpgsLogOut();
        }
        else
        {
            GooglePlayManager.Instance.TryLoginFromSetting();
        }
    }
}
