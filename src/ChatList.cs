using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the clan chat; another member's line also carries a name label.
/// </summary>
public class ChatList : MonoBehaviour
{
    public Text messageText;
    public Text nameText;
    public int mb_no;

    public float GetHeight
    {
        get { return GetComponent<RectTransform>() != null ? GetComponent<RectTransform>().sizeDelta.y : 40f; }
    }

    public void Init(int mb_no, string message, float damage, int donateCash)
    {
        this.mb_no = mb_no;
        messageText.text = message;
    }

    public void Init(int mb_no, string message, float damage, int donateCash, string nickname)
    {
        Init(mb_no, message, damage, donateCash);
        nameText.text = nickname;
    }

    public void Set(float y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, y, 0);
    }
}
