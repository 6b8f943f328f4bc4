using UnityEngine;

/// <summary>
/// The menu's pages: selecting one shows it and sends it OnSelectPage; the page left gets OnUnselectPage and is hidden.
/// </summary>
public class PageManager : MonoBehaviour
{
    private static PageManager instance;
    public static PageManager Instance { get { return instance; } }

    public GameObject[] pages;
    private GameObject current;

    void Awake()
    {
        instance = this;
    }

    public void Select(string pageName)
    {
        for (int i = 0; i < pages.Length; i++)
        {
            if (pages[i].name != pageName)
                continue;
            if (current != null && current != pages[i])
            {
                current.BroadcastMessage("OnUnselectPage", SendMessageOptions.DontRequireReceiver);
                current.SetActive(false);
            }
            current = pages[i];
            current.SetActive(true);
            current.BroadcastMessage("OnSelectPage", SendMessageOptions.DontRequireReceiver);
        }
    }
}
