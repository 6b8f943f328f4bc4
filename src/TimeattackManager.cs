/*
 * Runs a timed stage. On init it shows the stage title and time limit, then drops the stage's
 * boxes from above the screen; once play starts, a coroutine counts down once per second. Reaching
 * zero time calls Fail, while boxCount reaching zero during play calls Clear. NextStage advances
 * the current map's stage index and restarts the story.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TimeattackManager : IngameManagerBase
{
    static TimeattackManager instance;
    int _boxCount;
    int timeCount;
    public int boxCount
    {
        get
        {
            return _boxCount;
        }
        set
        {
            // Negative values are held at 0, so extra decrements cannot drive the count below
            // zero.
            _boxCount = Mathf.Clamp(value, 0, Int32.MaxValue);

            if (ingameState == IngameState.Play && _boxCount == 0)
            {
                Clear();
            }
        }
    }
    public Canvas timeCanvas;
    public static TimeattackManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            NowInstance = this;
        }
    }

#region Retry NextStage
    public override void Retry()
    {
        Ready();
        GameManager.Instance.StartStory();
    }
    public override void NextStage()
    {
        base.NextStage();

        // CurrentStage clamps, so advancing past the last stage replays it.
        DataMap.CurrentMap.CurrentStageIndex++;
        GameManager.Instance.StartStory();
    }

    #endregion

    #region Game State



    protected override void OnGameInit()
    {
        SetStageInfo(DataMap.CurrentMap.name + " " + DataMap.CurrentMap.CurrentStage.index + LocalizeManager.instance.GetString(77), LocalizeManager.instance.GetString(80) + string.Format(LocalizeManager.instance.GetString(81), DataMap.CurrentMap.CurrentStage.time));
        counttext.SetText(DataMap.CurrentMap.CurrentStage.time);
        // timeCount must be set here before play starts, since OnGamePlayStart passes it to
        // RoutineTimer as the full time.
        timeCount = DataMap.CurrentMap.CurrentStage.time;
        StartCoroutine(RoutineReady());
    }

    protected override void OnGameReady()
    {

    }

    protected override void OnGamePlayStart()
    {

        StartCoroutine(RoutineTimer(timeCount));
    }

    protected override void OnGameEnd()
    {

    }
    protected override void OnGamePause()
    {

    }

    protected override void OnGameClear()
    {

    }
    protected override void OnGameFail()
    {

    }

#endregion


    #region State
    #endregion

    private void ChangeCount()
    {
        timeCount--;
        counttext.SetText(timeCount);
        // The timer sound plays on every tick from 5 down.
        if (timeCount <= 5)
        {
            GameManager.Instance.audioTimer.Play();
        }
        if (timeCount <= 0)
        {
            timeGage.fillAmount = 0;
            Fail();
        }
    }

    WaitForSeconds wait = new WaitForSeconds(0.05f);
    IEnumerator RoutineTimer(int max)
    {
        timeGage.fillAmount = 1;
        // The loop ends once Fail has set the gauge to 0.
        while (timeGage.fillAmount > 0)
        {
            for (int i = 0; i < 20; i++)
            {
                // Twenty 0.05-second steps make about one second per tick, each closing 20% of the
                // gauge's gap to timeCount / max; with max 30 and timeCount 29 the target is about
                // 0.967.
                timeGage.fillAmount = Mathf.Lerp(timeGage.fillAmount, (float)timeCount / (float)max, 0.2f);
                yield return wait;
            }
            ChangeCount();
        }
    }



    IEnumerator RoutineReady()
    {
        Ready();
        // Spawn points lie on a line just above the top of the viewport, between 10% and 90% of
        // its width, one unit in front of the camera.
        Vector3 leftTopsc = MainManager.Instance.mainCamera.ViewportToWorldPoint(new Vector3(0.1f, 1.1f, 1));
        Vector3 rightTopsc = MainManager.Instance.mainCamera.ViewportToWorldPoint(new Vector3(0.9f, 1.1f, 1));

        for (int boxIndex = 0; boxIndex < DataMap.CurrentMap.CurrentStage.boxNum.Length; boxIndex++)
        {
            for (int i = 0; i < DataMap.CurrentMap.CurrentStage.boxNum[boxIndex]; i++)
            {
                // The box kind's slot in boxNum selects the matching block pool.
                Block block = ObjectPoolManager.Instance.blockPoolList[boxIndex].PopObject() as Block;
                block.Gen(new Vector3(UnityEngine.Random.Range(leftTopsc.x, rightTopsc.x), leftTopsc.y, 0));
                yield return new WaitForSeconds(0.005f);
            }
        }
    }

public CountDownText counttext;
public Image timeGage;
}
