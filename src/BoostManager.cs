/*
 * Once per real-time second, checks package 4 for the coin boost display and package 6 for the exp
 * boost display. Each display is hidden when its time is up and otherwise shown with the remaining
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoostManager : MonoBehaviour
{
    public Text coinBoostText;
    public Text expBoostText;
    public GameObject coinBoostObj;
    public GameObject expBoostObj;

    IEnumerator Start()
    {
        while (true)
        {
            int totalSeconds = DataPackage.remainSecondsByStartId(4);
            if (totalSeconds <= 0)
            {
                coinBoostObj.SetActive(false);
            }
            else
            {
                coinBoostObj.SetActive(true);
                // The text changes only while the display is shown, so a hidden display keeps its
                // last string until it reappears.
                coinBoostText.text = DataPackage.remainTimeStringByStartId(4);
            }

            totalSeconds = DataPackage.remainSecondsByStartId(6);
            if (totalSeconds <= 0)
            {
                expBoostObj.SetActive(false);
            }
            else
            {
                expBoostObj.SetActive(true);
                expBoostText.text = DataPackage.remainTimeStringByStartId(6);
            }
            yield return new WaitForSecondsRealtime(1);
        }
    }
}
