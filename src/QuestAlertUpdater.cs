using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quest page's button: a tap tells the quest list, and the quest badge is kept up to date
/// once a second.
/// </summary>
public class QuestAlertUpdater : MonoBehaviour
{
    private static QuestAlertUpdater instance;
    public static QuestAlertUpdater Instance { get { return instance; } }

    public event Action OnClickQuestPageButton;

    public Button questPageButton;

    private readonly WaitForSeconds wait1000 = new WaitForSeconds(1f);

    void Awake()
    {
        instance = this;
        questPageButton.onClick.AddListener(() =>
        {
            if (OnClickQuestPageButton != null)
                OnClickQuestPageButton();
        });
    }

    IEnumerator Start()
    {
        while (true)
        {
            if (QuestManager.Instance != null && QuestManager.Instance.isStartDone)
                QuestManager.Instance.ShowAlertOfQuest();
            yield return wait1000;
        }
    }
}
