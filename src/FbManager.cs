/*
 * Logs a purchase through the Facebook SDK, reading the price string with float.Parse in the
 * current culture and always in KRW.
 */
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Reports purchases to the analytics service.
/// </summary>
public class FbManager : MonoBehaviour
{
    private static FbManager instance;
    public static FbManager Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
    }

    public void InAppFaceBookTracking(string productId, string price)
    {
        FB.LogPurchase(float.Parse(price), "KRW", productId);
    }
}
