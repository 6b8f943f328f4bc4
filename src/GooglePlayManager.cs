/*
 * Keeps the player's consent to signing in as PlayerPrefs key GPGS_AGREE, with 1 for yes and an
 * unset key read as no. The leaderboard and achievements open only while the local user is
 * authenticated; otherwise an alert with localized string 447 is shown.
 */
using UnityEngine;

/// <summary>
/// Signs in to the game service, and shows its leaderboard and achievements.
/// </summary>
public class GooglePlayManager : MonoBehaviour
{
    private static GooglePlayManager instance;
    public static GooglePlayManager Instance { get { return instance; } }

    private const string AgreeKey = "GPGS_AGREE";

    public bool IsUserAgreeGpgsLogin
    {
        get { return PlayerPrefs.GetInt(AgreeKey, 0) == 1; }
    }

    void Awake()
    {
        instance = this;
    }

    public void TryLoginFromSetting()
    {
        // The flag is set before the result arrives, so IsUserAgreeGpgsLogin reads true until a
        // failed sign-in clears it.
        PlayerPrefs.SetInt(AgreeKey, 1);
        Social.localUser.Authenticate(success =>
        {
            if (!success)
                PlayerPrefs.SetInt(AgreeKey, 0);
        });
    }

    public void GpgsLogOut()
    {
        // Only the flag is cleared here; no Social call is made.
        PlayerPrefs.SetInt(AgreeKey, 0);
    }

    public void ShowLeaderboard()
    {
        if (Social.localUser.authenticated)
            Social.ShowLeaderboardUI();
        else
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(447));
    }

    public void ShowAchievements()
    {
        if (Social.localUser.authenticated)
            Social.ShowAchievementsUI();
        else
            GameManager.Instance.Alert(LocalizeManager.instance.GetString(447));
    }
}
