/*
 * Displays one box slot, chosen by the object's sibling position, by showing the empty, opening or
 * opened child object that matches the slot's State. Start skips slots beyond CountOfSlotAbleSlot;
 * otherwise it draws the state and starts a coroutine that every real-time second refreshes the
 * remaining time and cash text and redraws when the state changes. Clicking passes the slot's data
 * to boxInfo.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ObtainBox : MonoBehaviour
{
    [SerializeField] private GameObject empty;

    [SerializeField] private GameObject opening;
    [SerializeField] private Image openingIcon;
    [SerializeField] private Text openingCash;
    [SerializeField] private Text openingTime;

    [SerializeField] private GameObject opened;
    [SerializeField] private Image openedIcon;

    /// <summary>
    /// Last drawn state; CountDown compares against it to redraw only on change.
    /// </summary>
    private BoxState currentState;

    private int order;
    
    private Coroutine RoutineCountDown;

    public BoxInfo boxInfo;

    public void OnClick()
    {
        boxInfo.SetForOther(DataObtainBox.GetAt(order));
    }

    void Start()
    {
        // The sibling order in the hierarchy must match the slot order in DataObtainBox.
        order = transform.GetSiblingIndex();
        if (order >= DataObtainBox.CountOfSlotAbleSlot)
            return;
        UpdateState();
        RoutineCountDown = StartCoroutine(CountDown());
    }

    public void UpdateState()
    {
        DataObtainBox box = DataObtainBox.GetAt(order);
        currentState = box.State;

        switch (box.State)
        {
            case BoxState.EMPTY:
                opening.SetActive(false);
                opened.SetActive(false);
                empty.SetActive(true);
                return;
            case BoxState.READY:
                // OpenStart calls UpdateState back on this view.
                box.OpenStart(this);
                return;
            case BoxState.OPENING:
                opening.SetActive(true);
                opened.SetActive(false);
                empty.SetActive(false);
                openingIcon.sprite = box.Data.sprite;
                return;
            case BoxState.OPENED:
                openedIcon.sprite = box.Data.sprite;
                opening.SetActive(false);
                opened.SetActive(true);
                empty.SetActive(false);
                return;
            default:
                return;
        }
    }

    private IEnumerator CountDown()
    {
        while(true)
        {
            DataObtainBox box = DataObtainBox.GetAt(order);
            if (box.index != -1)
            {
                openingTime.text = timeToString(box.RemainTime);
                openingCash.text = box.OpenNeedCash.ToString("N0");
            }

            if (box.State != currentState)
                UpdateState();

            // Real-time wait, so the countdown keeps running when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(1f);
        }
    }
    /// <summary>
    /// Shows the two largest units: 3725 gives 1 hour 2 minutes, 125 gives 2 minutes 5 seconds, and
    /// a negative time clamps to 0 seconds.
    /// </summary>
    public static string timeToString(int time)
    {
        int hours = Mathf.Clamp(time / 3600, 0, 10000);
        int minutes = Mathf.Clamp((time % 3600) / 60, 0, 60);
        int seconds = Mathf.Clamp(time % 60, 0, 60);

        StringBuilder sb = new StringBuilder(30);

        if (hours > 0)
        {
            sb.Append(hours);
            sb.Append(LocalizeManager.instance.GetString(45)+ " ");
            sb.Append(minutes);
            sb.Append(LocalizeManager.instance.GetString(46));
        }
        else if (minutes > 0)
        {
            sb.Append(minutes);
            sb.Append(LocalizeManager.instance.GetString(46) + " ");
            sb.Append(seconds);
            sb.Append(LocalizeManager.instance.GetString(23));
        }
        else
        {
            sb.Append(seconds);
            sb.Append(LocalizeManager.instance.GetString(23));
        }

        return sb.ToString();
    }
}
