using UnityEngine;

/// <summary>
/// The clan tips shown on the first visit to the clan page.
/// </summary>
public class ClanTip : MonoBehaviour
{
    public void Init()
    {
        gameObject.SetActive(true);
    }
}
