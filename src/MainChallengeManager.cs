/*
 * Runs the challenge stage as a singleton. OnGameInit writes the stage text, spawns the boss
 * chosen by DataChallenge.CurrentType and fills its score before calling Ready. When play starts,
 * one coroutine drops bursts of blocks, and one more starts for each positive CurrentBoxNum entry
 * to drop that block type on a timer. The score setter drives the HP bar and calls Clear once the
 * score reaches zero. The boxCount setter keeps the counter text and the danger animation in step
 * with CurrentBoxLimit.
 */
using System.Collections;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;

public class MainChallengeManager : IngameManagerBase {

    static MainChallengeManager instance;
    public static MainChallengeManager Instance { get { return instance; } }
    
    Animator anim;

    int _boxCount;
    int mCreateBoxCount;
    public int boxCount {
        get { return _boxCount; }
        // The count is clamped to zero or more. Danger plays only at exactly the limit and Normal
        // only below it; above the limit neither plays, so the current animation stays.
        set {
            _boxCount = Mathf.Clamp(value, 0, int.MaxValue);
            counttext.text = " " + _boxCount + " / " + DataChallenge.CurrentBoxLimit;
            if (_boxCount == DataChallenge.CurrentBoxLimit) {
                anim.Play("Danger", 0, 0f);
            }
            else if (_boxCount < DataChallenge.CurrentBoxLimit) {
                anim.Play("Normal", 0, 0f);
            }
        }
    }
    public int createBoxCount {
        get { return mCreateBoxCount; }
    }

    [SerializeField] Boss[] bossArray;
    public List<Boss> bossList = new List<Boss>();

    private Boss boss;
    [SerializeField] Text counttext;
    [SerializeField] Animator countAnim;
    public Image hpFillImage;
    public Text scoretext;
    BigInteger mScore = BigInteger.zero;
    public BigInteger score {
        get { return mScore; }
        set {
            mScore = value;
            // Zero or below triggers Clear. The value is clamped to zero before the bar updates.
            if (mScore.CompareTo(BigInteger.zero) != 1) {
                mScore = BigInteger.zero;
                Clear();
            }
            // The bar fraction is a whole percent: a score of 450 out of MaxScore 1000 gives 45000
            // / 1000 = 45, then 0.45. boss must be set before the first assignment, as OnGameInit
            // does.
            float time = BigInteger.ToInt64(BigInteger.Divide(BigInteger.Multiply(score, BigInteger.hundred), boss.MaxScore)) / 100f;
            time = Mathf.Clamp(time, 0f, 1f);
            hpFillImage.fillAmount = time;
            scoretext.text = LocalizeManager.GetNumText(mScore);
            countAnim.Play("hit");
        }
    }

    private Coroutine routineGame;

    void Awake() {
        // Only the first instance registers itself and caches its Animator.
        if (instance == null) {
            instance = this;
            NowInstance = this;
            anim = GetComponent<Animator>();
        }
    }

    protected override void OnGameInit() {
        SetStageInfo(LocalizeManager.instance.GetString(3) + " " + DataChallenge.CurrentLevel + LocalizeManager.instance.GetString(77),
            LocalizeManager.instance.GetString(88) + " " + string.Format(LocalizeManager.instance.GetString(89), DataChallenge.CurrentBoxLimit));

        Vector3 bossGenPoint = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1.2f, 1));
        boss = Instantiate(bossArray[DataChallenge.CurrentType]);
        boss.Gen(bossGenPoint, DataChallenge.CurrentBossHp);
        // Setting the score to the maximum fills the bar completely.
        score = boss.MaxScore;

        Ready();
    }

    protected override void OnGameReady() {
    }

    protected override void OnGamePlayStart() {
        routineGame = StartCoroutine(IeBoxManyGen());
        // Each positive entry starts a spawner for the pool at that index, with the value as the
        // seconds between blocks. For example, [0, 5] spawns pool 1 blocks every 5 seconds.
        for (int i = 0; i < DataChallenge.CurrentBoxNum.Length; i++) {
            int delay = DataChallenge.CurrentBoxNum[i];
            if (delay > 0) {
                StartCoroutine(IeBoxGen(i, delay));
            }
        }
    }

    protected override void OnGameClear() {
    }

    protected override void OnGameFail() {
    }

    protected override void OnGameEnd() {
        for (int i = 0; i < bossList.Count; i++) {
            bossList[i].Push();
        }
    }

    protected override void OnGamePause() {
    }

    public override void Retry() {
        Ready();
        GameManager.Instance.StartChallenge();
    }

    public override void NextStage() {
        base.NextStage();
        // The level goes up before the restart so the next init reads the new value.
        DataChallenge.CurrentLevel++;
        GameManager.Instance.StartChallenge();
    }

    IEnumerator Game() {
        float genDelay = 1.2f;
        while (true) {
            Vector3 createPointA = Camera.main.ViewportToWorldPoint(new Vector3(0.1f, 1.1f, 1));
            Vector3 createPointB = Camera.main.ViewportToWorldPoint(new Vector3(0.9f, 1.1f, 1));
            // Every 20th block after the first comes from pool 1 at x zero; the rest come from
            // pool 0 at a random x.
            if (mCreateBoxCount % 20 == 0 && mCreateBoxCount > 0) {
                Block lb = (Block)ObjectPoolManager.Instance.blockPoolList[1].PopObject();
                lb.Gen(new Vector3(0f, createPointA.y, 0f));
            }
            else {
                Block fb = (Block)ObjectPoolManager.Instance.blockPoolList[0].PopObject();
                fb.Gen(new Vector3(Random.Range(createPointA.x, createPointB.x), createPointA.y, 0f));
            }
            mCreateBoxCount++;
            // The delay shrinks faster each time: 1.15, 1.05, 0.9, 0.7, 0.45, and then the 0.25
            // floor.
            genDelay = Mathf.Max(genDelay - mCreateBoxCount * 0.05f, 0.25f);
            yield return new WaitForSeconds(genDelay);
        }
    }

    IEnumerator IeBoxManyGen() {
        while (true) {
            // Spawn points sit just above the top of the view, between 10% and 90% of its width,
            // and are recomputed each cycle.
            Vector3 createPointA = Camera.main.ViewportToWorldPoint(new Vector3(0.1f, 1.1f, 1));
            Vector3 createPointB = Camera.main.ViewportToWorldPoint(new Vector3(0.9f, 1.1f, 1));
            for (int i = 0; i < 20; i++) {
                Block frb = (Block)ObjectPoolManager.Instance.blockPoolList[0].PopObject();
                frb.Gen(new Vector3(Random.Range(createPointA.x, createPointB.x), createPointA.y, 0f));
                mCreateBoxCount++;
                yield return new WaitForSeconds(0.1f);
            }
            // Each burst drops 20 blocks 0.1 seconds apart, then waits 10 seconds.
            yield return new WaitForSeconds(10f);
        }
    }

    IEnumerator IeBoxGen(int boxIndex, int delay) {
        while (true) {
            // Waiting first means no block of this type appears the moment play starts.
            yield return new WaitForSeconds(delay);
            Vector3 createPointA = Camera.main.ViewportToWorldPoint(new Vector3(0.1f, 1.1f, 1));
            Vector3 createPointB = Camera.main.ViewportToWorldPoint(new Vector3(0.9f, 1.1f, 1));
            Block frb = (Block)ObjectPoolManager.Instance.blockPoolList[boxIndex].PopObject();
            frb.Gen(new Vector3(Random.Range(createPointA.x, createPointB.x), createPointA.y, 0f));
            mCreateBoxCount++;
        }
    }

}
