/*
 * Keeps the boost cooldown, the reward-dia cooldown and the show count as statics, and shows the
 * rewarded video through Unity Ads. Only a Finished result saves the boost through
 * NetworkingManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows reward ads and keeps their cooldowns and today's count.
/// </summary>
public class UnityAdsController : MonoBehaviour
{
    private static UnityAdsController instance;
    public static UnityAdsController Instance { get { return instance; } }

    public static int remainSecondsBoost = 0;
    public static int remainSecondsRewardDia = 0;
    public static int showCount = 0;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The boost ad's cooldown counts down on real time.
    /// </summary>
    IEnumerator Start()
    {
        // One wait object is reused; the count stops at 0, and the loop runs as long as this
        // object's coroutines do.
        WaitForSecondsRealtime wait = new WaitForSecondsRealtime(1f);
        while (true)
        {
            yield return wait;
            if (remainSecondsBoost > 0)
                remainSecondsBoost--;
        }
    }

    public static string GetRemainTimeStr(int totalSeconds)
    {
        // Minutes are not wrapped into hours: 125 gives 02:05 and 3600 gives 60:00.
        return string.Format("{0:00}:{1:00}", totalSeconds / 60, totalSeconds % 60);
    }

    public void ShowRewarAds_Boost()
    {
        Advertisement.Show("rewardedVideo", new ShowOptions
        {
            resultCallback = result =>
            {
                if (result == ShowResult.Finished)
                    NetworkingManager.Instance.SaveBoostAds();
            }
        });
    }
}
