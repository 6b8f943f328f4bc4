using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One clan row: rank, name, message and members; its join button asks to join the clan.
/// </summary>
public class ClanList : MonoBehaviour
{
    public Text rankText;
    public Text nameText;
    public Text messageText;
    public Text memberText;
    public Button joinButton;
    public int clanId = -1;

    public void Init(JsonClan json)
    {
        clanId = json.clan_id;
        nameText.text = json.name;
        messageText.text = json.message;
        memberText.text = json.members == null ? string.Empty : json.members.Count + " / " + json.member_max_count;
        joinButton.onClick.RemoveAllListeners();
        joinButton.onClick.AddListener(() => NetworkingManager.Instance.ClanJoin(clanId));
    }

    public void Init(JsonClan json, int rank)
    {
        Init(json);
        rankText.text = rank.ToString();
        joinButton.gameObject.SetActive(false);
    }
}
