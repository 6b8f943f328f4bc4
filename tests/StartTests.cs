/*
 * Checks what TestGame.Start sets up: login with the member's goods, every data table, the box
 * slots and quests. It also checks that saves, failures and restarts keep the client in line with
 * the server. The server setup callback seeds goods before start-up, and several tests start again
 * with the same token to prove what the server keeps. Local values are cleared before such a
 * restart, so the restored values can only come from the server.
 */
using System.Linq;
using ScottGarland;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLoadsEveryTableLogsInAndOpensTheMenu()
    {
        // The server gives coin, dia and mask tokens before start-up. The mask tokens appear on
        // the client as TrollToken.
        GameManager gm = TestGame.Start("start-token", s => s.Give("start-token", coin: 1234, cash: 56, maskToken: 7));

        Assert.Equal(TestGame.Server.MemberOf("start-token").mbNo, gm.MemberNo);
        Assert.Equal(1234, gm.Coin);
        Assert.Equal(56, gm.Cash);
        Assert.Equal(7, gm.TrollToken);
        Assert.Equal(1, gm.Level);
        Assert.Equal(19, DataSkill.Count);
        Assert.Equal(2, DataMap.Count);
        Assert.Equal(3, DataBox.Count);
        Assert.Equal(3, DataChallenge.Count);
        Assert.Equal(10, RuneManager.dataRuneList.Count);
        Assert.Equal(5, QuestDataManager.QuestDic.Count);
        Assert.True(QuestDataManager.Instance.isAllLoad);
        Assert.Equal(5, DataObtainBox.CountOfBoxSlot);
        Assert.True(DataObtainBox.GetAt(0).isEmpty);
    }

    [Fact]
    public void TheTablesReadTheSameOnADeviceWithADecimalComma()
    {
        // The culture is switched to German, which uses a decimal comma, and restored in finally.
        // The tables must still read as 1.5, 1.1 and 0.3.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            TestGame.Start();
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
        DataSkill punch = DataSkill.GetAt(0);
        // Level 0 makes CurrentDamage the skill's base value.
        punch.CurrentLevel = 0;
        Assert.Equal(1.5f, punch.CurrentDamage);
        Assert.Equal(1.1f, DataGlove.GetAt(0).minDistinctValue);
        Assert.Equal(0.3f, DataBox.GetAt(0).gradeRate[1]);
    }

    [Fact]
    public void ASaveLeavesTheClientsGoodsEqualToTheServers()
    {
        GameManager gm = TestGame.Start("save-token", s => s.Give("save-token", coin: 100));
        // The server's 40 extra dia are unknown to the client until the save reply. That reply
        // sets coin 100 + 50 = 150, cash 40 + 3 = 43 and TrollToken 2.
        TestGame.Server.Give("save-token", cash: 40);
        TestGame.Network.StartSaveGood(50, 2, 3);
        Host.Run(0.5f);

        Assert.Equal(150, gm.Coin);
        Assert.Equal(43, gm.Cash);
        Assert.Equal(2, gm.TrollToken);
        Assert.Equal("user/good.save.php", TestGame.Server.requests.Last().path);
    }

    [Fact]
    public void AFailedRequestShowsTheNetworkError()
    {
        GameManager gm = TestGame.Start();
        // Offline makes the request fail, which shows the error alert at once. Six simulated
        // seconds later the game is in the NetworkingError scene.
        TestGame.Offline(() => TestGame.Network.StartSaveGood(1, 0, 0));
        Assert.True(TestGame.Network.errorAlert.activeSelf);
        Host.Run(6f);
        Assert.Equal("NetworkingError", Host.ActiveScene);
    }

    [Fact]
    public void ARestartBringsBackTheBoostTheSixthSlotPointsDeckRankAndBanCode()
    {
        string token = System.Guid.NewGuid().ToString("N");
        GameManager gm = TestGame.Start(token, s => s.Give(token, cash: 100));
        // Packages 7 and 4 are each bought with a paid purchase, and after the restart the coin
        // boost and a sixth box slot are expected.
        foreach (int package in new[] { 7, 4 })
        {
            Store.PayNextForTest();
            IAPManager.Instance.Buy(package);
            Host.Run(0.5f);
        }
        gm.RemainPoint = 3;
        DataPoint.DamageLevel = 2;
        TestGame.Network.StartSavePointData(0);
        TestGame.Network.DeckBuy(0, 50);
        DeckManager.deckIndex = 1;
        TestGame.Network.DeckSave();
        TestGame.Network.UserBanCodeUp();
        // Best level 1000 with a stage-clear save gives challenge rank 1.
        DataChallenge.BestLevel = 1000;
        TestGame.Network.StartSaveStageClear(-1, 0, 0, 0, BigInteger.zero);
        Host.Run(1f);
        Assert.Equal(1, DeckManager.maxDeckIndex);
        Assert.Equal(1, gm.ChallengeRank);

        // Clearing these locally means the values after restart can only come from the server.
        DataPackage.SetRemainPackageSeconds(4, 0);
        DataPoint.DamageLevel = DeckManager.deckIndex = DeckManager.maxDeckIndex = 0;
        gm = TestGame.Start(token);
        Assert.True(DataPackage.isOnCoinBoost);
        Assert.Equal(6, DataObtainBox.CountOfBoxSlot);
        Assert.Equal(3, gm.RemainPoint);
        Assert.Equal(2, DataPoint.DamageLevel);
        Assert.Equal(1, DeckManager.deckIndex);
        Assert.Equal(1, DeckManager.maxDeckIndex);
        Assert.Equal(1, gm.ChallengeRank);
        Assert.Equal(1, gm.ban_code);
    }

    [Fact]
    public void ASpendPastTheServersDiaIsRefusedWithTheNetworkError()
    {
        string token = System.Guid.NewGuid().ToString("N");
        TestGame.Start(token, s => s.Give(token, cash: 30));
        // The server's dia drop to 0 while the client still shows 30. The 30-dia deck buy is
        // therefore refused and leaves both server values at 0.
        TestGame.Server.Give(token, cash: -30);
        TestGame.Network.DeckBuy(0, 30);
        Host.Run(0.5f);
        Assert.True(TestGame.Network.errorAlert.activeSelf);
        Assert.Equal(0, TestGame.Server.MemberOf(token).cash);
        Assert.Equal(0, TestGame.Server.MemberOf(token).maxDeckIndex);
    }

    [Fact]
    public void AlertShowsItsMessageWithItsSound()
    {
        GameManager gm = TestGame.Start();
        // Each Alert call plays the alert canvas sound once more.
        gm.Alert("hello");
        Assert.Equal("hello", gm.alertText.text);
        Assert.True(gm.alertCanvas.gameObject.activeSelf);
        Assert.Equal(1, gm.alertCanvas.GetComponent<AudioSource>().playCount);
        gm.Alert("again");
        Assert.Equal(2, gm.alertCanvas.GetComponent<AudioSource>().playCount);
    }

    [Fact]
    public void LevelRulesAgree()
    {
        GameManager gm = TestGame.Start();
        // 99 exp is level 1 and 300 is level 3, and the exp for level 2 maps back to level 2. Both
        // rate checks compare to 3 decimal places.
        Assert.Equal(1, gm.GetLevel(new BigInteger(99)));
        Assert.Equal(2, gm.GetLevel(gm.GetExpByLevel(2)));
        Assert.Equal(3, gm.GetLevel(new BigInteger(300)));
        Assert.Equal(0.5f, gm.ExpRateByLevel(new BigInteger(200), 2), 3);
        Assert.Equal(0.25f, gm.GetExpRate(new BigInteger(50), 2), 3);
    }
}
