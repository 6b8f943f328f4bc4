/*
 * Builds the quest menu with five cards and checks how quests display, how a claim pays, and play
 * counts across a restart. It also checks the ad quest and the ban requests sent when the quest
 * table hash or the level answered by the server does not match. Card texts live in non-public
 * fields and are read by reflection. UnityAdsController.showCount is static and drives the ad
 * quest, so every menu resets it to 0.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestTests
{
    static QuestManager Menu(string token = null, bool restart = false)
    {
        TestGame.Start(token, null, restart);
        UnityAdsController.showCount = 0;
        Host.Create<QuestAlertUpdater>("QuestPage");
        // The five cards under content and the QuestInfo on questInfoCanvas must exist before
        // QuestManager starts. The half-second run lets it fill them.
        QuestManager quests = Host.Create<QuestManager>("Quests", null, q =>
        {
            for (int i = 0; i < 5; i++)
                Host.Create<QuestList>("card" + i, q.content);
            Host.Add<QuestInfo>(q.GetComponentsInChildren<Canvas>(true).First(c => c.name == "questInfoCanvas").gameObject);
        });
        Host.Run(0.5f);
        return quests;
    }

    static Text TextOf(Component c, string field)
    {
        // A wrong field name makes GetField return null, so the read throws instead of returning a
        // text.
        return (Text)c.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c);
    }

    static Color ButtonColor(QuestList card)
    {
        return ((Image)typeof(QuestList).GetField("rewardBtnImg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(card)).color;
    }

    [Fact]
    public void FiveCardsShowTheirQuestAndProgress()
    {
        QuestManager quests = Menu();
        // A card's index equals its quest type, 0 to 4.
        QuestList[] cards = Enumerable.Range(0, 5).Select(quests.GetQuestListByQuestType).ToArray();
        Assert.Equal("Story Lv.0", TextOf(cards[0], "levelText").text);
        Assert.Equal("0 / 2", TextOf(cards[0], "questContentsText").text);
        Assert.Equal("Play 3 story stages", TextOf(cards[2], "questContentsText").text);
        Assert.Equal("0 / 1", TextOf(cards[4], "questContentsText").text);
        Assert.False(cards[4].IsCleared());

        // Card 4 counts watched ads, so one showing clears its first level of 1.
        UnityAdsController.showCount = 1;
        Assert.True(cards[4].IsCleared());
        Assert.False(cards[3].IsCleared());
    }

    [Fact]
    public void ThePageButtonGoesToTheFirstClaimableCardAndTheBadgeShows()
    {
        QuestManager quests = Menu();
        // The badge is hidden first, so only the page button click can show it again.
        QuestDataManager.Instance.BtnQuestClear.SetActive(false);
        UnityAdsController.showCount = 1;
        Host.Click(QuestAlertUpdater.Instance.questPageButton.gameObject);
        Host.Run(1.5f);
        // Only the ad count changed, so the first claimable card is 4.
        Assert.Equal(4, quests.currentIndex);
        Assert.True(QuestDataManager.Instance.BtnQuestClear.activeSelf);
    }

    [Fact]
    public void DetailsShowForAnOpenQuestAndAlertForALockedOne()
    {
        QuestManager quests = Menu();
        // Quest 3 is locked, so asking for its details raises an alert instead.
        quests.Go(3);
        Host.Run(1f);
        quests.OnClickShowQuestInfo();
        Assert.Equal("Ranking opens at 10,000 players.", GameManager.Instance.alertText.text);

        quests.Go(1);
        Host.Run(1f);
        quests.OnClickShowQuestInfo();
        Assert.True(quests.GetComponentsInChildren<Canvas>(true).First(c => c.name == "questInfoCanvas").enabled);
        Assert.Equal("Challenge: Clear challenge level 2", TextOf(quests.questInfo, "questInfoText").text);
        // Zero of one is shown as a percentage with one decimal.
        Assert.Equal("0.0% (0 / 1)", TextOf(quests.questInfo, "questStatusText").text);
        Assert.Equal("+1 levels", TextOf(quests.questInfo, "rewardExpText").text);
    }

    [Fact]
    public void ClaimingPaysTheRewardAndMovesToTheNextLevel()
    {
        QuestManager quests = Menu();
        quests.Go(4);
        Host.Run(1f);
        // Claiming before the quest is done only alerts.
        quests.OnClickRewardBtn();
        Host.Step();
        Assert.Equal("This quest is not complete yet.", GameManager.Instance.alertText.text);

        UnityAdsController.showCount = 1;
        quests.OnClickRewardBtn();
        Host.Run(0.5f);
        // The claim moves quest 4 to level index 1, pays 500 coins and 5 Cash, shows the next
        // target of 3, and is sent as the last request.
        Assert.Equal(1, QuestDataManager.Instance.LevelIndexByQuestTypeDic[4]);
        Assert.Equal(500, GameManager.Instance.Coin);
        Assert.Equal(5, GameManager.Instance.Cash);
        Assert.Equal("1 / 3", TextOf(quests.GetQuestListByQuestType(4), "questContentsText").text);
        Assert.Equal("quest/complete.php", TestGame.Server.requests.Last().path);
    }

    [Fact]
    public void APlayCountQuestCountsPlaysSinceItsLevelStartedAcrossARestart()
    {
        string token = System.Guid.NewGuid().ToString("N");
        Menu(token);
        PlayTestsAccess.Play(GameManager.Instance.StartStory);
        // Each story play counts once for the first play-type quest.
        Assert.Equal(1, PlayTypeQuestDataManager.Instance.playTypeQuestList[0].GetQuestNumForNeedNum());
        PlayTestsAccess.Play(GameManager.Instance.StartStory);
        PlayTestsAccess.Play(GameManager.Instance.StartChallenge);
        PlayTestsAccess.Play(GameManager.Instance.StartStory);

        // Three story plays survive the restart, so the quest to play three story stages is
        // cleared.
        QuestManager quests = Menu(token, restart: true);
        Assert.True(quests.GetQuestListByQuestType(2).IsCleared());

        quests.Go(2);
        Host.Run(1f);
        quests.OnClickRewardBtn();
        Host.Run(0.5f);
        // After the claim, the next level counts from zero. Plays made before that level started
        // do not count.
        Assert.Equal(0, PlayTypeQuestDataManager.Instance.playTypeQuestList[1].GetQuestNumForNeedNum());
    }

    [Fact]
    public void AnAdWatchedRefreshesTheAdQuest()
    {
        QuestManager quests = Menu();
        // One ad save raises showCount to 1, starts a 600-second reward timer and adds 3 Cash. The
        // card shows it a second later.
        TestGame.Network.SaveAds(3);
        Host.Run(0.5f);
        Assert.Equal(1, UnityAdsController.showCount);
        Assert.InRange(UnityAdsController.remainSecondsRewardDia, 599, 600);
        Assert.Equal(3, GameManager.Instance.Cash);
        Host.Run(1f);
        Assert.Equal("1 / 1", TextOf(quests.GetQuestListByQuestType(4), "questContentsText").text);
    }

    [Fact]
    public void AChangedTableOrAnotherAnsweredLevelTakesTheBanPath()
    {
        QuestManager quests = Menu();
        UnityAdsController.showCount = 1;
        // hqd is static, and the finally block puts it back even if an assertion fails, so later
        // tests see the real hash.
        string hash = QuestDataManager.hqd;
        QuestDataManager.hqd = "changed";
        try
        {
            NetworkingManager.Instance.QuestComplete(quests.GetQuestListByQuestType(4).questData);
            Host.Run(0.5f);
            // A changed hash sends ban code 102, and the quest stays at level 0.
            Assert.Equal("102", TestGame.Server.requests.Last(r => r.path == "user/ban.php").fields["ban_code"]);
            Assert.Equal(0, QuestDataManager.Instance.LevelIndexByQuestTypeDic[4]);
        }
        finally
        {
            QuestDataManager.hqd = hash;
        }

        // A server answer of level 7, in place of the next level, sends ban code 104.
        TestGame.Server.AnswerNextQuestLevel(7);
        NetworkingManager.Instance.QuestComplete(quests.GetQuestListByQuestType(4).questData);
        Host.Run(0.5f);
        Assert.Equal("104", TestGame.Server.requests.Last(r => r.path == "user/ban.php").fields["ban_code"]);
    }
}
