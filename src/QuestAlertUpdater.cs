using System;
using UnityEngine;

/// <summary>
/// Tells the quest list that the quest page's button was tapped.
/// </summary>
public class QuestAlertUpdater : MonoBehaviour
{
    private static QuestAlertUpdater instance;
    public static QuestAlertUpdater Instance { get { return instance; } }

    public event Action OnClickQuestPageButton;

    void Awake()
    {
        instance = this;
    }

    public void ClickQuestPageButton()
    {
        if (OnClickQuestPageButton != null)
            OnClickQuestPageButton();
    }
}
