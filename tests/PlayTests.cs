/*
 * Drives whole plays through the host. It covers the stage chooser, a story stage cleared by
 * breaking every block or failed when the timer runs out, and the challenge boss. It also covers
 * per-hit damage factors, the settings switches, and skill objects such as bullets, poison clouds,
 * rift follow-ups, combo runes, fragments and the launcher. Most tests start through
 * PlayTestsAccess.StartStage, which gives each run its own server member and rune save text. Scene
 * objects are then looked up with FindObjectsOfType once the play manager is in its Play state.
 */
using System.Linq;
using ScottGarland;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    static void BreakAll()
    {
        // One attack object of 100000 damage is reused against every block found.
        Attack attack = Scenes.MakeAttack("punch", 100000);
        foreach (Block block in Object.FindObjectsOfType<Block>().ToArray())
            Host.Trigger(block.gameObject, attack.gameObject);
    }

    [Fact]
    public void ChoosingAStageRefusesLockedOnesAndGoStartsTheStory()
    {
        TestGame.Start();
        // The template stays inactive so it never shows in the scene itself; only the entries
        // StageManager makes from it appear.
        var prefab = new GameObject("entry");
        prefab.SetActive(false);
        prefab.AddComponent<Text>();
        StageManager stages = Host.Create<StageManager>("Stages", null, s => s.listPrefab = Host.Prefab(prefab.AddComponent<StageList>()));
        stages.Setting();
        // The first map lists three stages. The third is not reachable yet and is drawn black at
        // 0.15 alpha.
        Assert.Equal(3, stages.swiperList.Count);
        Assert.Equal(new Color(0, 0, 0, 0.15f), stages.swiperList[2].GetComponent<Text>().color);

        // Scrolling to locked stage 2 leaves the first button, the start button, non-interactable.
        stages.Go(2);
        Host.Run(1f);
        Assert.False(stages.GetComponentsInChildren<Button>(true).First().interactable);

        // With ChallengeStageIndex raised to 1, btnGoLastLevel scrolls the list to stage 1.
        DataMap.CurrentMap.ChallengeStageIndex = 1;
        Host.Click(stages.GetComponentsInChildren<Button>(true).First(b => b.name == "btnGoLastLevel").gameObject);
        Host.Run(1f);
        Assert.Equal(1, stages.currentIndex);

        stages.Go(0);
        Host.Run(1f);
        Button go = stages.GetComponentsInChildren<Button>(true).First();
        Assert.True(go.interactable);
        Host.Click(go.gameObject);
        // One step lets the click load the Story scene.
        Host.Step();
        Assert.Equal("Story", Host.ActiveScene);
    }

    [Fact]
    public void BreakingEveryBlockClearsTheStageOnceAndSavesItsRewards()
    {
        TimeattackManager play = PlayTestsAccess.StartStage(0);
        // Stage 0 of the first map starts with three blocks.
        Assert.Equal(3, play.boxCount);
        Assert.Equal("Forest 0", play.titleText.text);
        BreakAll();
        Assert.Equal(IngameState.End, play.ingameState);
        // Calling Fail after the stage has already ended does not override the clear: the fail
        // canvas stays hidden below.
        play.Fail();
        Host.Run(3f);

        Assert.Equal("Forest 0 Clear!", play.clearCanvas.uiTitle.text);
        Assert.False(play.failCanvas.GetComponent<Canvas>().enabled);
        // The clear reward of 500 is both shown on the clear canvas and reflected in the coin
        // total.
        Assert.Equal("500", play.clearCanvas.textCoin.text);
        Assert.Equal(500, GameManager.Instance.Coin);
        // Clearing stage 0 opens stage 1 for challenge, and the last request sent is the stage
        // save.
        Assert.Equal(1, DataMap.CurrentMap.ChallengeStageIndex);
        Assert.Equal("stage/save.php", TestGame.Server.requests.Last().path);

        play.NextStage();
        // NextStage loads a new TimeattackManager. Waiting for an instance other than play, in
        // Play state, keeps the old one from being read.
        Assert.True(Host.RunUntil(() => TimeattackManager.Instance != play && TimeattackManager.Instance.ingameState == IngameState.Play, 5f));
        Assert.Equal("Forest 1", TimeattackManager.Instance.titleText.text);
        Assert.Equal(4, TimeattackManager.Instance.boxCount);
    }

    [Fact]
    public void TheTimerRunningOutFailsTheStageWithBeepsFromFiveSeconds()
    {
        TimeattackManager play = PlayTestsAccess.StartStage(0);
        // After 20 seconds the stage is still running and no beep has played.
        Host.Run(20f);
        Assert.Equal(IngameState.Play, play.ingameState);
        Assert.Equal(0, GameManager.Instance.audioTimer.playCount);
        Assert.True(Host.RunUntil(() => play.ingameState == IngameState.End, 30f));
        Assert.True(play.failCanvas.GetComponent<Canvas>().enabled);
        Assert.Equal("Forest 0 Failed", play.failCanvas.uiTitle.text);
        // Beeps come once a second from five seconds left, so five or six land depending on frame
        // timing. The time gauge ends empty.
        Assert.InRange(GameManager.Instance.audioTimer.playCount, 5, 6);
        Assert.Equal(0, play.timeGage.fillAmount);
    }

    [Fact]
    public void HitsOnTheBossLowerTheScoreAndPastItsHitPointsClearTheChallengeWithABox()
    {
        TestGame.Start();
        // Challenge level 1 shows a score of 1,000 and a block counter out of 21.
        DataChallenge.CurrentLevel = 1;
        PlayTestsAccess.Play(GameManager.Instance.StartChallenge);
        MainChallengeManager play = MainChallengeManager.Instance;
        Boss boss = Object.FindObjectsOfType<Boss>().Single();
        Host.Run(1f);
        Assert.InRange(play.boxCount, 5, 20);
        Assert.Equal(" " + play.boxCount + " / 21", play.GetComponentsInChildren<Text>(true).First(t => t.name == "counttext").text);
        Assert.Equal("1,000", play.scoretext.text);

        // A 400 hit lowers the score from 1000 to 600 and the hp bar to 600 / 1000 = 0.6.
        Host.Trigger(boss.gameObject, Scenes.MakeAttack("punch", 400).gameObject);
        Assert.Equal("600", play.scoretext.text);
        Assert.Equal(0.6f, play.hpFillImage.fillAmount, 3);
        // 601 more passes the remaining 600. The challenge ends, a box lands in slot 0, and
        // BestLevel becomes 1.
        Host.Trigger(boss.gameObject, Scenes.MakeAttack("punch", 601).gameObject);
        Host.Run(1f);

        Assert.Equal(IngameState.End, play.ingameState);
        Assert.False(DataObtainBox.GetAt(0).isEmpty);
        Assert.Equal(1, DataChallenge.BestLevel);
        Assert.True(play.clearCanvas.challengeBoxReward.activeSelf);
        Assert.False(play.clearCanvas.challengeNoneReward.activeSelf);
    }

    [Fact]
    public void AHitUsesTheMarkFactorAndABrokenBlockGoesBackToItsPool()
    {
        TimeattackManager play = PlayTestsAccess.StartStage(2);
        Block block = Object.FindObjectsOfType<Block>().First();
        // A deathmark at level 0, active on the block, is what the factor below comes from.
        DataSkill.GetById("deathmark").CurrentLevel = 0;
        block.GetComponentsInChildren<Deathmark>(true)[0].gameObject.SetActive(true);

        // The 100 punch shows 150, a factor of 1.5, and leaves the block at 150 hp. The third
        // AudioSource plays once.
        Host.Trigger(block.gameObject, Scenes.MakeAttack("punch", 100).gameObject);
        Assert.Equal("150", block.GetComponentInChildren<GenNumber>().numberText.text);
        Assert.Equal(new BigInteger(150), block.hp);
        Assert.Equal(1, block.GetComponentsInChildren<AudioSource>()[2].playCount);

        // A second hit of 150 breaks it. The block is deactivated, returning it to its pool,
        // rather than destroyed.
        Host.Trigger(block.gameObject, Scenes.MakeAttack("punch", 150).gameObject);
        Assert.False(block.gameObject.activeSelf);
        Assert.Equal(4, play.boxCount);
    }

    [Fact]
    public void TheSwitchesFlipAndKeepTheirChoice()
    {
        TimeattackManager play = PlayTestsAccess.StartStage(0);
        MainManager main = MainManager.Instance;
        // The switch gets an Image and a Button before its Start runs, which Host.Step then does.
        DamageEffectOnOffBtn button = Host.Create<DamageEffectOnOffBtn>("numbers", null, b => { b.gameObject.AddComponent<Image>(); b.gameObject.AddComponent<Button>(); });
        Host.Step();
        Assert.True(main.IsDamageNumberOn);
        Host.Click(button.gameObject);
        Assert.False(main.IsDamageNumberOn);
        Assert.False(button.Condition);
        // The choice is kept under DAMAGE_NUMBER in PlayerPrefs. 0 is off, and the 1 passed here
        // is only the default when the key is absent.
        Assert.Equal(0, PlayerPrefs.GetInt("DAMAGE_NUMBER", 1));

        // Camera shake is turned off through MainManager first, so the settings button must read
        // it as off and then flip it back on.
        main.ChangeShakeCameraActive();
        Assert.False(main.IsShakeCamera());

        ImageChangeByCondition shake = null;
        // The CameraShakeButton inside the settings object gets its Image and
        // ImageChangeByCondition before the settings start.
        Host.Create<SettingManager>("Settings", null, settings =>
        {
            Button button = settings.GetComponentsInChildren<Button>().First(b => b.name == "CameraShakeButton");
            button.gameObject.AddComponent<Image>();
            shake = Host.Add<ImageChangeByCondition>(button.gameObject);
        });
        Host.Step();
        Assert.False(shake.Condition);
        Host.Click(shake.gameObject);
        Assert.True(main.IsShakeCamera());
        Assert.True(shake.Condition);
    }
}

public class SkillObjectTests
{
    /// <summary>
    /// A component added to this inactive object does not start before the object is used as a
    /// prefab.
    /// </summary>
    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    [Fact]
    public void BulletsComeTwentyAtATimeExplodeAtTheWallAndTheirPoisonCloudHitsBlocks()
    {
        TimeattackManager play = PlayTestsAccess.StartStage(0);
        // Popping one bullet makes a batch of twenty. FindObjectsOfType sees only active objects,
        // so exactly one ToxicBullet is active and the other 19 wait in the pool.
        IronBulletBase shot = IronBulletBase.PopBullet(0);
        Assert.Equal(20, Object.FindObjectsOfType<ToxicBullet>().Length + 19);
        // The shot is fired from the origin, and its x velocity equals the third argument, 3.
        shot.InitBulletAndShoot(Vector3.zero, 1f, 3f, 2f);
        Assert.Equal(3f, shot.GetComponent<Rigidbody2D>().velocity.x);

        GameObject wall = Object.FindObjectsOfType<Collider2D>().Single(c => c.CompareTag("wall")).gameObject;
        // Hitting the wall plays Explosion0 and leaves exactly one PosionCloud.
        Host.Trigger(shot.gameObject, wall);
        Assert.Equal("Explosion0", shot.GetComponent<Animator>().playedState);
        PosionCloud poison = Object.FindObjectsOfType<PosionCloud>().Single();
        Host.Run(1f);
        Assert.True(poison.Clouds[0].gameObject.activeSelf);
        Assert.Equal("Cloud", poison.Clouds[0].playedState);
        Block block = Object.FindObjectsOfType<Block>().First();
        // A cloud part breaks a block, leaving 2 of the stage's 3 boxes.
        Host.Trigger(block.gameObject, poison.Clouds[0].gameObject);
        Assert.False(block.gameObject.activeSelf);
        Assert.Equal(2, play.boxCount);
        // Each pass forces every cloud part to SetFalse. The Unity null check reports true once
        // the cloud object has been destroyed, which must happen within 20 seconds.
        Assert.True(Host.RunUntil(() =>
        {
            foreach (Animator part in poison.Clouds)
                part.gameObject.SendMessage("SetFalse");
            return poison == null;
        }, 20f), "the cloud never ended");

        // DestroyBullet returns the shot to its pool inactive. Twenty pops later the same instance
        // comes back, so bullets are reused and not recreated.
        shot.gameObject.SendMessage("DestroyBullet");
        Assert.False(shot.gameObject.activeSelf);
        IronBulletBase last = null;
        for (int i = 0; i < 20; i++)
            last = IronBulletBase.PopBullet(0);
        Assert.Same(shot, last);
    }

    [Fact]
    public void ARiftHitWithTheRiftRuneMountedFollowsUpWithItsShare()
    {
        // The row mounts 균열해체, catalogue 4, in slot 0, and its effect for that rune reads 1.1.
        TimeattackManager play = PlayTestsAccess.StartStage(2, "4,0,1,0,-1,-1\n");
        Assert.Equal(1.1f, RuneEffectManager.Instance.GetRuneEff(0, "균열해체".GetHashCode()), 3);

        RiftAttack rift = Scenes.MakeAttack<RiftAttack>("rift", 100);
        GameObject follow = Inactive("follow");
        rift.skillRiftRune = Host.Prefab(follow.AddComponent<RiftRuneAttack>()).gameObject;
        Block block = Object.FindObjectsOfType<Block>().First();
        Host.Trigger(block.gameObject, rift.gameObject);
        // The rift's total damage is the 100 it dealt. The follow-up takes the 0.1 above 1.1 of
        // that total, giving 10.
        Assert.Equal(new BigInteger(100), rift.totalD);

        rift.MakeRuneEffect();
        RiftRuneAttack made = Object.FindObjectsOfType<RiftRuneAttack>().Single();
        Assert.Equal(new BigInteger(10), made.damage);
    }

    [Fact]
    public void AMountedMarkRuneKeepsTheMarkOnItsSkillsHitAndComboRunesRaiseAHitAfterABlackHoleOrARift()
    {
        // These rows mount hellhound, catalogue 5, in slot 3 and laser, catalogue 8, in slot 2.
        PlayTestsAccess.StartStage(2, "5,3,1,3,-1,-1\n8,0,1,2,-1,-1\n");
        DataSkill.GetById("deathmark").CurrentLevel = 0;
        Block[] blocks = Object.FindObjectsOfType<Block>();
        GameObject mark = blocks[0].GetComponentsInChildren<Deathmark>(true)[0].gameObject;
        mark.SetActive(true);
        // The seed makes the hits below repeat the same way on every run.
        Host.Seed(1);
        // A hellhound hit leaves the mark in place, while the plain punch after it removes the
        // mark.
        Host.Trigger(blocks[0].gameObject, Scenes.MakeAttack("hellhound", 10).gameObject);
        Assert.True(mark.activeSelf);
        Host.Trigger(blocks[0].gameObject, Scenes.MakeAttack("punch", 10).gameObject);
        Assert.False(mark.activeSelf);

        // After a 블랙홀 hit, a 100 laser shows 110. After a rift hit it shows 100, so with these
        // runes only the black hole raises the laser.
        Host.Trigger(blocks[1].gameObject, Scenes.MakeAttack("블랙홀", 10).gameObject);
        Host.Trigger(blocks[1].gameObject, Scenes.MakeAttack("laser", 100).gameObject);
        Assert.Equal("110", blocks[1].GetComponentInChildren<GenNumber>().numberText.text);
        Host.Trigger(blocks[2].gameObject, Scenes.MakeAttack("rift", 10).gameObject);
        Host.Trigger(blocks[2].gameObject, Scenes.MakeAttack("laser", 100).gameObject);
        Assert.Equal("100", blocks[2].GetComponentInChildren<GenNumber>().numberText.text);

        // A new play mounts catalogue 0 and 9. A laser after a rift then shows 121, which is 100
        // times 1.1 times 1.1.
        PlayTestsAccess.StartStage(2, "0,0,1,0,-1,-1\n9,0,1,2,-1,-1\n");
        blocks = Object.FindObjectsOfType<Block>();
        Host.Trigger(blocks[0].gameObject, Scenes.MakeAttack("rift", 10).gameObject);
        Host.Trigger(blocks[0].gameObject, Scenes.MakeAttack("laser", 100).gameObject);
        Assert.Equal("121", blocks[0].GetComponentInChildren<GenNumber>().numberText.text);
    }

    [Fact]
    public void FragmentsFlyOnlyWhileDamageNumbersAreOn()
    {
        PlayTestsAccess.StartStage(0);
        Block[] blocks = Object.FindObjectsOfType<Block>();
        // One broken block throws four fragments.
        Host.Trigger(blocks[0].gameObject, Scenes.MakeAttack("punch", 1000).gameObject);
        Host.Run(0.5f);
        Assert.Equal(4, Object.FindObjectsOfType<Fragment>().Length);

        // With damage numbers switched off, the second break adds no fragments, so the count stays
        // at 4 until the first ones are gone three seconds later.
        MainManager.Instance.ChangeDamageNumEffectActive();
        Host.Trigger(blocks[1].gameObject, Scenes.MakeAttack("punch", 1000).gameObject);
        Host.Run(0.5f);
        Assert.Equal(4, Object.FindObjectsOfType<Fragment>().Length);
        Host.Run(3f);
        Assert.Empty(Object.FindObjectsOfType<Fragment>());
    }

    [Fact]
    public void TheLauncherThrowsABlockWithTheHitPointsItIsGiven()
    {
        TimeattackManager play = PlayTestsAccess.StartStage(0);
        BlockMechanic launcher = Host.Create<BlockMechanic>("launcher");
        int before = play.boxCount;
        // GenBox adds one box and throws a block of 100000 hp at an x speed between 6 and 14.
        launcher.GenBox();
        Assert.Equal(before + 1, play.boxCount);
        Block thrown = Object.FindObjectsOfType<Block>().Single(b => b.hp.CompareTo(new BigInteger(100000)) == 0);
        Assert.InRange(thrown.GetComponent<Rigidbody2D>().velocity.x, 6f, 14f);
    }
}

/// <summary>
/// Shared setup for play, skill object and quest tests.
/// </summary>
static class PlayTestsAccess
{
    /// <summary>A story stage of the first map in play, for a player whose owned runes are the given save text.</summary>
    public static TimeattackManager StartStage(int stage, string runes = null)
    {
        string token = System.Guid.NewGuid().ToString("N");
        // The rune text is written to the member before the game loads it, and null becomes an
        // empty text.
        TestGame.Start(token, s => s.MemberOf(token).saved["obtain_rune_data"] = runes ?? "");
        // The map and stage must be chosen before StartStory, which plays the current one.
        DataMap.SetCurrentMap(0);
        DataMap.CurrentMap.CurrentStageIndex = stage;
        Play(GameManager.Instance.StartStory);
        return TimeattackManager.Instance;
    }

    /// <summary>One play: the play scene loaded and run until play starts.</summary>
    public static void Play(System.Action start)
    {
        // Keeping the previous manager lets the wait tell the new play from one left over from an
        // earlier play.
        IngameManagerBase before = IngameManagerBase.NowInstance;
        start();
        Assert.True(Host.RunUntil(() => IngameManagerBase.NowInstance != before && IngameManagerBase.NowInstance.ingameState == IngameState.Play, 5f));
    }
}
