using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the clan chat. The first line of a run by one member also gets a name label, its
/// own object above the line; the player's own lines carry a mark.
/// </summary>
public class ChatList : MonoBehaviour
{
    private const float NameHeight = 30f;
    private const float LineHeight = 40f;

    public Text messageText;
    public GameObject myLineMark;
    public Text nameText;
    public int mb_no;

    public float GetHeight
    {
        get { return LineHeight + (nameText != null ? NameHeight : 0f); }
    }

    public void Init(int mb_no, string message, float damage, int donateCash)
    {
        this.mb_no = mb_no;
        nameText = null;
        messageText.text = donateCash > 0 ? LocalizeManager.instance.GetString(426) + " " + donateCash.ToString("N0") : message;
        myLineMark.SetActive(mb_no == GameManager.Instance.MemberNo);
    }

    public void Init(int mb_no, string message, float damage, int donateCash, string nickname)
    {
        Init(mb_no, message, damage, donateCash);
        nameText = Instantiate(ClanManager.Instance.chatNamePrefab, transform.parent);
        nameText.text = nickname;
    }

    public void Set(float y)
    {
        if (nameText != null)
        {
            nameText.transform.localPosition = new Vector3(0, y, 0);
            y -= NameHeight;
        }
        transform.localPosition = new Vector3(0, y, 0);
    }
}
