using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One member's share of the clan's raid damage.
/// </summary>
public class ClanContributeList : MonoBehaviour
{
    public Text rankText;
    public Text nameText;
    public Text damageText;
    public Text rateText;

    public void Init(int rank, string nickname, float damage, float rate)
    {
        rankText.text = rank.ToString();
        nameText.text = nickname;
        damageText.text = LocalizeManager.GetNumText(damage);
        rateText.text = rate.ToString("P1");
    }
}
