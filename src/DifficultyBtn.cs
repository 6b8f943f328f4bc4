/*
 * Copies the background color and the mark sprite and color from a DifficultyList entry onto this
 * button, and shows the status text DifficultyManager returns for that entry's difficulty.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyBtn : MonoBehaviour
{
    [SerializeField] private Image markImg;
    [SerializeField] private Image selectedImg;
    [SerializeField] private Image backImg;
    [SerializeField] private Text difficultyText;

    public void Init(DifficultyList difficultyList)
    {
        backImg.color = difficultyList.backImg.color;
        difficultyText.text = DifficultyManager.Instance.GetStatusStringByDifficulty(difficultyList.Difficulty);
        markImg.sprite = difficultyList.markImg.sprite;
        markImg.color = difficultyList.markImg.color;
    }
}
