using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens a box: rolls what comes out (the kind by the box's item rates, the grade by the box's
/// grade roll), adds it to the owned masks, gloves or capes, then charges and saves through
/// BoxOpen; OpenCallback shows what came out.
/// </summary>
public class ObtainMaskManager : MonoBehaviour
{
    private static ObtainMaskManager instance;
    public static ObtainMaskManager Instance { get { return instance; } }

    public GameObject resultPanel;
    public Image resultIcon;
    public Text resultName;
    public Text resultGrade;

    private string obtainedName;
    private Sprite obtainedSprite;
    private int obtainedGrade;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// checkCash: refuse when the player cannot pay the box's price and its open-now price.
    /// </summary>
    public void Open(DataObtainBox box, bool checkCash)
    {
        if (checkCash && GameManager.Instance.Cash < box.OpenNeedCash + box.PriceForCash)
        {
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(33));
            return;
        }
        Roll(box);
        NetworkingManager.Instance.BoxOpen(box);
    }

    /// <summary>
    /// Adds what the box gives to the owned gear, without saving.
    /// </summary>
    public void Roll(DataObtainBox box)
    {
        obtainedGrade = box.GetRandomGrade();
        switch (ItemRateFromBox.GetRandomRewardTypeByBoxIndex(box.index))
        {
            case DataBox.RewardType.GLOVE:
                DataObtainGlove glove = DataObtainGlove.AddByGloveGrade(obtainedGrade, box.ChallengeLevel);
                obtainedName = glove.Data.name;
                obtainedSprite = glove.Data.sprite;
                break;
            case DataBox.RewardType.CAPE:
                DataObtainCape cape = DataObtainCape.AddByGrade(obtainedGrade, box.ChallengeLevel);
                obtainedName = cape.Data.name;
                obtainedSprite = cape.Data.sprite;
                break;
            default:
                DataObtainMask mask = DataObtainMask.AddByGrade(obtainedGrade, box.ChallengeLevel);
                obtainedName = mask.Data.name;
                obtainedSprite = mask.Data.sprite;
                break;
        }
    }

    public void OpenCallback()
    {
        resultName.text = obtainedName;
        resultIcon.sprite = obtainedSprite;
        resultGrade.text = DataBox.GradeText(obtainedGrade);
        resultGrade.color = DataBox.GradeColor(obtainedGrade);
        resultPanel.SetActive(true);
    }
}
