using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a box: name, picture, grade range, contents by challenge level and price.
/// </summary>
public class BoxInfo : MonoBehaviour
{
    public Text nameText;
    public Image icon;
    public Text infoText;

    public void SetForOther(DataObtainBox box)
    {
        nameText.text = box.Data.name;
        icon.sprite = box.Data.sprite;
        infoText.text = DataObtainBox.InfoByLevel(box.index, box.ChallengeLevel);
        gameObject.SetActive(true);
    }
}
