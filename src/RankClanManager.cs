using System.Collections.Generic;
using UnityEngine;
using GarvaDex;

/// <summary>
/// Reloads the clan ranking from the server each time the page is selected.
/// </summary>
public class RankClanManager : MonoBehaviour
{
    public ClanList prefabClanList;
    public Transform content;
    public GameObject loadingTextObj;
    private List<ClanList> list = new List<ClanList>();

    private void OnSelectPage()
    {
        // A load still waiting is dropped, so its rows are not added beside the new ones.
        StopAllCoroutines();
        StartCoroutine(IeLoadClans());
    }

    private System.Collections.IEnumerator IeLoadClans()
    {
        loadingTextObj.SetActive(true);

        NETForm form = new NETForm();
        form.AddChecksum();

        // Old rows are removed before the request, so stale entries do not show while loading.
        for (int i = content.childCount - 1; i >= 0; --i)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        list.Clear();

        WWW www = new WWW(Const.URL_BASE + "rank/clan.php", form);
        yield return www;

        // A failed request or an answer that is no list leaves the list empty.
        JsonClanList json = null;
        try
        {
            json = JsonUtility.FromJson<JsonClanList>(www.text);
        }
        catch (System.Exception)
        {
        }

        for (int i = 0; json != null && i < json.clans.Count; ++i)
        {
            var d = Instantiate(prefabClanList, content);
            // Ranks start at 1 and follow the order the server returns.
            d.Init(json.clans[i], i + 1);
            list.Add(d);
        }

        loadingTextObj.SetActive(false);
    }
}
