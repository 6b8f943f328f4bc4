using System.Linq;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    static TimeattackManager StartStage(int stage)
    {
        TestGame.Start();
        DataMap.SetCurrentMap(0);
        DataMap.CurrentMap.CurrentStageIndex = stage;
        GameManager.Instance.StartStory();
        Assert.True(Host.RunUntil(() => TimeattackManager.Instance != null && TimeattackManager.Instance.ingameState == IngameState.Play, 5f));
        return TimeattackManager.Instance;
    }

    static void BreakAll()
    {
        Attack attack = Scenes.MakeAttack("punch", 100000);
        foreach (Block block in Object.FindObjectsOfType<Block>().ToArray())
            Host.Trigger(block.gameObject, attack.gameObject);
    }

    [Fact]
    public void ChoosingAStageRefusesLockedOnesAndGoStartsTheStory()
    {
        TestGame.Start();
        var prefab = new GameObject("entry");
        prefab.SetActive(false);
        prefab.AddComponent<Text>();
        StageManager stages = Host.Create<StageManager>("Stages", null, s => s.listPrefab = Host.Prefab(prefab.AddComponent<StageList>()));
        stages.Setting();
        Assert.Equal(3, stages.swiperList.Count);
        Assert.Equal(new Color(0, 0, 0, 0.15f), stages.swiperList[2].GetComponent<Text>().color);

        stages.Go(2);
        Host.Step();
        Assert.False(stages.GetComponentsInChildren<Button>(true).First().interactable);

        stages.Go(0);
        Host.Run(1f);
        Button go = stages.GetComponentsInChildren<Button>(true).First();
        Assert.True(go.interactable);
        Host.Click(go.gameObject);
        Host.Step();
        Assert.Equal("Story", Host.ActiveScene);
    }

    [Fact]
    public void BreakingEveryBlockClearsTheStageOnceAndSavesItsRewards()
    {
        TimeattackManager play = StartStage(0);
        Assert.Equal(3, play.boxCount);
        Assert.Equal("Forest 0", play.titleText.text);
        BreakAll();
        Assert.Equal(IngameState.End, play.ingameState);
        play.Fail();
        Host.Run(3f);

        Assert.Equal("Forest 0 Clear!", play.clearCanvas.uiTitle.text);
        Assert.False(play.failCanvas.GetComponent<Canvas>().enabled);
        Assert.Equal("500", play.clearCanvas.textCoin.text);
        Assert.Equal(500, GameManager.Instance.Coin);
        Assert.Equal(1, DataMap.CurrentMap.ChallengeStageIndex);
        Assert.Equal("stage/save.php", TestGame.Server.requests.Last().path);
    }

    [Fact]
    public void TheTimerRunningOutFailsTheStageWithBeepsFromFiveSeconds()
    {
        TimeattackManager play = StartStage(0);
        Host.Run(20f);
        Assert.Equal(IngameState.Play, play.ingameState);
        Assert.Equal(0, GameManager.Instance.audioTimer.playCount);
        Assert.True(Host.RunUntil(() => play.ingameState == IngameState.End, 30f));
        Assert.True(play.failCanvas.GetComponent<Canvas>().enabled);
        Assert.Equal("Forest 0 Failed", play.failCanvas.uiTitle.text);
        Assert.InRange(GameManager.Instance.audioTimer.playCount, 5, 6);
        Assert.Equal(0, play.timeGage.fillAmount);
    }

    [Fact]
    public void TheBossFallingBelowZeroClearsTheChallengeWithABox()
    {
        TestGame.Start();
        DataChallenge.CurrentLevel = 1;
        GameManager.Instance.StartChallenge();
        Assert.True(Host.RunUntil(() => MainChallengeManager.Instance != null && MainChallengeManager.Instance.ingameState == IngameState.Play, 5f));
        MainChallengeManager play = MainChallengeManager.Instance;
        Boss boss = Object.FindObjectsOfType<Boss>().Single(b => b.name.EndsWith("(Clone)"));
        Assert.Equal("1,000", play.scoretext.text);

        boss.OnDamaged(new BigInteger(400));
        Assert.Equal(0.6f, play.hpFillImage.fillAmount, 3);
        boss.OnDamaged(new BigInteger(601));
        Host.Run(1f);

        Assert.Equal(IngameState.End, play.ingameState);
        Assert.False(DataObtainBox.GetAt(0).isEmpty);
        Assert.Equal(1, DataChallenge.BestLevel);
        Assert.True(play.clearCanvas.challengeBoxReward.activeSelf);
    }

    [Fact]
    public void AHitUsesTheMarkFactorAndABrokenBlockGoesBackToItsPool()
    {
        TimeattackManager play = StartStage(2);
        Block block = Object.FindObjectsOfType<Block>().First();
        DataSkill.GetById("deathmark").CurrentLevel = 0;
        block.GetComponentsInChildren<Deathmark>(true)[0].gameObject.SetActive(true);

        Host.Trigger(block.gameObject, Scenes.MakeAttack("punch", 100).gameObject);
        Assert.Equal("150", block.GetComponentInChildren<GenNumber>().numberText.text);
        Assert.Equal(new BigInteger(150), block.hp);
        Assert.Equal(1, block.GetComponentsInChildren<AudioSource>()[2].playCount);

        Host.Trigger(block.gameObject, Scenes.MakeAttack("punch", 150).gameObject);
        Assert.False(block.gameObject.activeSelf);
        Assert.Equal(4, play.boxCount);
    }

    [Fact]
    public void TheSwitchesFlipAndKeepTheirChoice()
    {
        TimeattackManager play = StartStage(0);
        MainManager main = MainManager.Instance;
        DamageEffectOnOffBtn button = Host.Create<DamageEffectOnOffBtn>("numbers", null, b => { b.gameObject.AddComponent<Image>(); b.gameObject.AddComponent<Button>(); });
        Host.Step();
        Assert.True(main.IsDamageNumberOn);
        Host.Click(button.gameObject);
        Assert.False(main.IsDamageNumberOn);
        Assert.False(button.Condition);
        Assert.Equal(0, PlayerPrefs.GetInt("DAMAGE_NUMBER", 1));

        main.ChangeShakeCameraActive();
        Assert.False(main.IsShakeCamera());
    }
}
