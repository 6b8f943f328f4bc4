/*
 * Shows one clan member as a row: Init copies the name, contribution damage and level from a
 * JsonClanMember, and reads ClanManager's static clan id and position. Clicking opens the member's
 * profile, and the fire button hands the member to ClanManager for confirmation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClanMemberList : MonoBehaviour, IPointerClickHandler
{
    public Text textName;
    public Text textContributeLevel;

    public GameObject isOnline;

    public GameObject btnFire;
    public Image crown;

    public int mb_no;

    public float damage;



    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }

    protected virtual void OnClick()
    {
        UserProfile.Instance.Get(mb_no);
    }

    public string nickname;

    public virtual void Init(JsonClanMember json)
    {
        nickname = json.nickname;

        textName.text = nickname;
        crown.enabled = json.clan_position == (int)ClanPosition.ClanOwner;

        // Fire appears only for an owner viewing another member of the owner's own clan.
        btnFire.SetActive(ClanManager.clanPosition == (int)ClanPosition.ClanOwner && json.clan_id == ClanManager.clanId && json.mb_no != GameManager.Instance.MemberNo);

        damage = json._clan_damage;
        textContributeLevel.text = LocalizeManager.instance.GetString(366) + " : " + json.clan_contribute_level;

        mb_no = json.mb_no;

        isOnline.SetActive(json.is_online && json.clan_id == ClanManager.clanId);
    }

    public void OnClickFire()
    {
        ClanManager.Instance.ConfirmFire(mb_no, nickname);
    }
}
