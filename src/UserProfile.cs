/*
 * Get asks NetworkingManager for a member by number. GetCallback then fills the nickname, level
 * and clan texts before activating the panel; level 12 shows as Lv.12.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Another player's profile, fetched from the server.
/// </summary>
public class UserProfile : MonoBehaviour
{
    private static UserProfile instance;
    public static UserProfile Instance { get { return instance; } }

    public GameObject panel;
    public Text nicknameText;
    public Text levelText;
    public Text clanText;

    void Awake()
    {
        instance = this;
    }

    public void Get(int mb_no)
    {
        NetworkingManager.Instance.UserGet(mb_no);
    }

    public void GetCallback(JsonMember json)
    {
        nicknameText.text = json.nickname;
        levelText.text = "Lv." + json.level;
        clanText.text = json.clan_name;
        panel.SetActive(true);
    }
}
