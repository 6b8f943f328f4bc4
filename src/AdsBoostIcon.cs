/*
 * Polls the boost cooldown once per real-time second and shows the remaining time. The button is
 * enabled and enlarged only once the cooldown reaches zero. Pressing it asks the ads controller
 * for a rewarded ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdsBoostIcon : MonoBehaviour
{
    public Text text;
    public Button btn;
    public RectTransform rect;
    Vector2 big = new Vector2(120, 170);
    Vector2 small = new Vector2(90, 120);

    void Awake()
    {
        btn = GetComponent<Button>();
    }

    IEnumerator Start()
    {
        while (true)
        {
            int totalSeconds = UnityAdsController.remainSecondsBoost;
            text.text = UnityAdsController.GetRemainTimeStr(totalSeconds);
            if (totalSeconds <= 0)
            {
                btn.interactable = true;
                rect.sizeDelta = big;
            }
            else
            {
                btn.interactable = false;
                rect.sizeDelta = small;
            }

            // A realtime wait keeps the countdown updating even while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(1);
        }
    }

    public void ShowAds()
    {
        UnityAdsController.Instance.ShowRewarAds_Boost();
    }
}
