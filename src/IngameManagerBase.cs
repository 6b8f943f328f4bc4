/*
 * A subclass supplies the On hooks. Start resets the state to Init and calls OnGameInit. Ready,
 * called from outside or by NextStage, moves the state to Ready and starts a coroutine that
 * switches to Play after readySeconds. Clear and Fail act only from Play, so each play ends once:
 * they stop coroutines, fill their canvas with the title set by SetStageInfo, and End leaves the
 * state at End.
 */
using System.Collections;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs one play of a stage: Init, Ready, PlayStart, then Clear or Fail, then End, each state once.
/// A cleared story stage pays its rewards and saves; a cleared challenge level gives a box.
/// </summary>
public abstract class IngameManagerBase : MonoBehaviour
{
    public static IngameManagerBase NowInstance;

    public IngameState ingameState = IngameState.Init;

    /// <summary>Seconds between Ready and the start of play.</summary>
    public float readySeconds = 1f;

    public Text titleText;
    public Text infoText;
    public ClearCanvas clearCanvas;
    public FailCanvas failCanvas;

    private string stageTitle = string.Empty;

    protected virtual void Start()
    {
        ingameState = IngameState.Init;
        OnGameInit();
    }

    protected abstract void OnGameInit();
    protected abstract void OnGameReady();
    protected abstract void OnGamePlayStart();
    protected abstract void OnGamePause();
    protected abstract void OnGameClear();
    protected abstract void OnGameFail();
    protected abstract void OnGameEnd();
    public abstract void Retry();

    public virtual void NextStage()
    {
        Ready();
    }

    public void SetStageInfo(string title, string info)
    {
        stageTitle = title;
        titleText.text = title;
        infoText.text = info;
    }

    public void Ready()
    {
        ingameState = IngameState.Ready;
        OnGameReady();
        StartCoroutine(RoutinePlayStart());
    }

    IEnumerator RoutinePlayStart()
    {
        yield return new WaitForSeconds(readySeconds);
        // If the state left Ready during the wait, for instance because an earlier routine already
        // set Play, this routine ends without starting play again.
        if (ingameState != IngameState.Ready)
            yield break;
        ingameState = IngameState.Play;
        // Counts one play for quests: challenge for MainChallengeManager, story for any other
        // subclass.
        PlayTypeQuestDataManager.AddPlay(this is MainChallengeManager ? "challenge" : "story");
        OnGamePlayStart();
    }

    public void Clear()
    {
        if (ingameState != IngameState.Play)
            return;
        ingameState = IngameState.Clear;
        StopAllCoroutines();
        OnGameClear();
        clearCanvas.Set(stageTitle);

        if (this is MainChallengeManager)
        {
            ClearChallenge();
        }
        else
        {
            ClearStory();
        }
        End();
    }

    private void ClearStory()
    {
        DataMap.DataStage stage = DataMap.CurrentMap.CurrentStage;
        // The stage is read before ClearCurrentStage, so the rewards shown and saved are those of
        // the stage just cleared.
        DataMap.ClearCurrentStage();
        clearCanvas.Open(stage.coin, stage.cash, 0, stage.exp);
        // -1 is passed as the box order, as ClearChallenge does when no box was added.
        NetworkingManager.Instance.StartSaveStageClear(-1, stage.coin, 0, stage.cash, stage.exp);
    }

    private void ClearChallenge()
    {
        if (DataChallenge.BestLevel < DataChallenge.CurrentLevel)
            DataChallenge.BestLevel = DataChallenge.CurrentLevel;

        DataObtainBox box = DataObtainBox.Add(DataChallenge.CurrentLevel);
        // The canvas opens from the save's callback, so it appears after End has already run; with
        // no box, Open is called without arguments.
        NetworkingManager.Instance.StartSaveStageClear(box == null ? -1 : box.order, 0, 0, 0, BigInteger.zero, () =>
        {
            if (box == null)
                clearCanvas.Open();
            else
                clearCanvas.Open(box);
        });
    }

    public void Fail()
    {
        if (ingameState != IngameState.Play)
            return;
        ingameState = IngameState.Fail;
        StopAllCoroutines();
        OnGameFail();
        failCanvas.Set(stageTitle);
        failCanvas.Open();
        End();
    }

    private void End()
    {
        ingameState = IngameState.End;
        OnGameEnd();
    }
}
