/*
 * Publishes the last awakened manager through Instance and shows or hides its reward panel's
 * GameObject; the back button only hides it.
 */
using UnityEngine;

/// <summary>
/// Opens and closes the daily reward panel.
/// </summary>
public class DailyRewardManager : MonoBehaviour
{
    private static DailyRewardManager instance;
    public static DailyRewardManager Instance { get { return instance; } }

    public DailyRewardPanel dailyRewardPanel;

    void Awake()
    {
        instance = this;
    }

    public void SetActive(bool active)
    {
        dailyRewardPanel.gameObject.SetActive(active);
    }

    public void OnClickBackBtn()
    {
        SetActive(false);
    }
}
