using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a box: name, picture, grade range and contents by challenge level, and the dia it takes
/// to open now; its open button opens it.
/// </summary>
public class BoxInfo : MonoBehaviour
{
    public Text nameText;
    public Image icon;
    public Text infoText;
    public Text priceText;
    public Button openButton;

    public void SetForOther(DataObtainBox box)
    {
        if (box.isEmpty)
            return;
        nameText.text = box.Data.name;
        icon.sprite = box.Data.sprite;
        infoText.text = DataObtainBox.InfoByLevel(box.index, box.ChallengeLevel);
        priceText.text = (box.OpenNeedCash + box.PriceForCash).ToString("N0");
        openButton.onClick.RemoveAllListeners();
        openButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            ObtainMaskManager.Instance.Open(box, true);
        });
        gameObject.SetActive(true);
    }
}
