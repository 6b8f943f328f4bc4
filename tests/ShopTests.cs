/*
 * Covers obtained box slots, daily rewards and shop purchases, with each test starting a fresh
 * member on the fake server. StartWith seeds the member's dia and, optionally, a saved OBTAIN_BOX
 * string before start-up. It then fixes Host's random seed so that gear and grade rolls repeat
 * from run to run. Tests set remaining seconds or purchase results, advance simulated time, and
 * then check the client data classes, the views and the requests the server logged. Shared tables
 * that a test alters are restored in finally blocks.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class BoxTests
{
    /// <summary>
    /// The saved box string is written in the server setup callback, so the client loads those
    /// boxes while it starts. Seeding after start fixes the rolls the test itself makes.
    /// </summary>
    static GameManager StartWith(int dia = 0, string boxes = null)
    {
        string token = System.Guid.NewGuid().ToString("N");
        GameManager gm = TestGame.Start(token, s =>
        {
            s.Give(token, cash: dia);
            if (boxes != null)
                s.MemberOf(token).saved["OBTAIN_BOX"] = boxes;
        });
        Host.Seed(7);
        return gm;
    }

    /// <summary>
    /// The six slot views sit under one parent, and all share the same info panel, so clicking any
    /// slot fills that panel.
    /// </summary>
    static ObtainBox[] Slots(BoxInfo info)
    {
        var row = new GameObject("slots");
        return Enumerable.Range(0, 6).Select(i => Host.Create<ObtainBox>("slot" + i, row.transform, b => b.boxInfo = info)).ToArray();
    }

    /// <summary>
    /// Only for GameObject fields; any other field type makes the cast throw.
    /// </summary>
    static GameObject Field(Component c, string name)
    {
        return (GameObject)c.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c);
    }

    [Fact]
    public void SlotsShowEmptyOpeningAndOpenedAndTheSixthIsLocked()
    {
        // Two saved lines fill the first two slots, and the third stays empty. The first lock
        // object being active marks the sixth slot as locked.
        StartWith(boxes: "0,1\n1,2\n");
        CheckLocked locks = Host.Create<CheckLocked>("locks");
        Assert.True(locks.lockObjects[0].activeSelf);
        BoxInfo info = Host.Create<BoxInfo>("info", null, b => b.gameObject.SetActive(false));
        ObtainBox[] slots = Slots(info);
        // Zero seconds left shows slot 0 as opened. With 3000 seconds left, slot 1 shows as
        // opening and offers opening for 5 dia.
        DataObtainBox.SetBoxRemainSecond(0, 0);
        DataObtainBox.SetBoxRemainSecond(1, 3000);
        Host.Run(1.5f);

        Assert.True(Field(slots[0], "opened").activeSelf);
        Assert.True(Field(slots[1], "opening").activeSelf);
        Assert.True(Field(slots[2], "empty").activeSelf);
        Assert.Equal("5", ((Text)slots[1].GetType().GetField("openingCash", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(slots[1])).text);

        // Clicking the opening slot shows the hidden info panel with that box's name, open price
        // and grade range.
        slots[1].OnClick();
        Assert.True(info.gameObject.activeSelf);
        Assert.Equal("Silver box", info.nameText.text);
        Assert.Equal("5", info.priceText.text);
        Assert.Contains("Grade Rare ~ Legend", info.infoText.text);
    }

    [Fact]
    public void OpeningASlotBoxRollsGearChargesAndShowsIt()
    {
        // With 1200 seconds left, opening costs 2 dia, so the expected cash is 10 - 2 + 5 = 13.
        GameManager gm = StartWith(dia: 10, boxes: "1,2\n");
        DataObtainBox.SetBoxRemainSecond(0, 1200);
        BoxInfo info = Host.Create<BoxInfo>("info", null, b => b.gameObject.SetActive(false));
        info.SetForOther(DataObtainBox.GetAt(0));
        Host.Click(info.openButton.gameObject);
        Host.Run(0.5f);

        // Exactly one gear item was rolled: the glove count plus the non-empty lines of the mask
        // and cape save strings.
        Assert.Equal(1, DataObtainGlove.Count + (DataObtainMask.SaveData + DataObtainCape.SaveData).Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.Equal(10 - 2 + 5, gm.Cash);
        Assert.True(DataObtainBox.GetAt(0).isEmpty);
        Assert.True(ObtainMaskManager.Instance.resultPanel.activeSelf);
        Assert.NotEqual("", ObtainMaskManager.Instance.resultName.text);
        Assert.Equal("box/open.php", TestGame.Server.requests.Last().path);
    }

    [Fact]
    public void TheOpenPriceFallsAsTheTimeRunsAndTheRollsFollowTheTable()
    {
        StartWith();
        DataObtainBox box = DataObtainBox.Add(3);
        Assert.NotNull(box);
        // At 1201 seconds the open price is 3. Two seconds later, at 1199 seconds, it is 2, and
        // once the time runs out it is 0.
        DataObtainBox.SetBoxRemainSecond(box.order, 1201);
        Assert.Equal(3, box.OpenNeedCash);
        Host.Run(2f, 1f);
        Assert.Equal(2, box.OpenNeedCash);
        Host.Run(2500f, 10f);
        Assert.Equal(0, box.OpenNeedCash);
        // A box added by AddByFree costs nothing to open right away.
        Assert.Equal(0, DataObtainBox.AddByFree(0).OpenNeedCash);

        // Thirty rolls each check that the silver box grades stay in 1 to 3 and that index -1
        // always gives a mask.
        DataObtainBox silver = DataObtainBox.AddByFree(1);
        for (int i = 0; i < 30; i++)
            Assert.InRange(silver.GetRandomGrade(), 1, 3);
        for (int i = 0; i < 30; i++)
            Assert.Equal(DataBox.RewardType.MASK, ItemRateFromBox.GetRandomRewardTypeByBoxIndex(-1));
    }

    [Fact]
    public void AWonBoxKeepsItsSlotAndTimeAcrossAStart()
    {
        string token = System.Guid.NewGuid().ToString("N");
        TestGame.Start(token);
        Host.Seed(1);
        DataObtainBox box = DataObtainBox.Add(2);
        // The stage-clear save carries the box's order, so the server records the won box.
        NetworkingManager.Instance.StartSaveStageClear(box.order, 0, 0, 0, ScottGarland.BigInteger.zero);
        Host.Run(0.5f);

        // Restarting with the same token reloads the box into slot 0 with the same index, level
        // and opening state. Its remaining time is at most 3 seconds below needTime.
        TestGame.Start(token);
        DataObtainBox restored = DataObtainBox.GetAt(0);
        Assert.Equal(box.index, restored.index);
        Assert.Equal(2, restored.ChallengeLevel);
        Assert.Equal(BoxState.OPENING, restored.State);
        Assert.InRange(restored.RemainTime, box.needTime - 3, box.needTime);
    }

    [Fact]
    public void AChangedBoxTableIsRefusedWithABan()
    {
        StartWith(dia: 100);
        // A changed grade rate makes the open request report ban_code 106. The finally block
        // restores the shared table for later tests.
        DataBox.GetAt(0).gradeRate[0] = 0.5f;
        try
        {
            NetworkingManager.Instance.BoxOpen(DataObtainBox.AddByFree(0));
            Host.Run(0.5f);
            Assert.Equal("106", TestGame.Server.requests.Last().fields["ban_code"]);
        }
        finally
        {
            DataBox.GetAt(0).gradeRate[0] = 1f;
        }
    }
}

public class DailyRewardTests
{
    [Fact]
    public void TodaysSlotClaimsOnceAndTheOthersShowTheirState()
    {
        GameManager gm = TestGame.Start();
        // The panel starts hidden, so its becoming active proves settings button 11 opens it.
        DailyRewardManager manager = Host.Create<DailyRewardManager>("Daily", null, d =>
        {
            d.dailyRewardPanel.gameObject.SetActive(false);
        });
        SettingManager settings = Host.Create<SettingManager>("Settings");
        settings.OnClick(11);
        DailyRewardPanel panel = manager.dailyRewardPanel;
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(EDailyRewardState.TodayButYet, panel.GetAt(0).RewardState);
        Assert.Equal(EDailyRewardState.Yet, panel.GetAt(1).RewardState);

        // Tapping tomorrow's slot does nothing. Tapping today's slot claims the reward, closes the
        // panel and, after the reply, adds 1000 coin.
        panel.GetAt(1).OnClickRewardBtn();
        panel.GetAt(0).OnClickRewardBtn();
        Assert.False(panel.gameObject.activeSelf);
        Host.Run(0.5f);
        Assert.Equal(1000, gm.Coin);
        Assert.False(DataDailyCheck.IsAbleToGetTodayReward());

        // On reopening, today's slot shows as gotten, and a second tap leaves the coin at 1000.
        DailyRewardManager.Instance.SetActive(true);
        Assert.Equal(EDailyRewardState.Gotten, panel.GetAt(0).RewardState);
        panel.GetAt(0).OnClickRewardBtn();
        Host.Run(0.5f);
        Assert.Equal(1000, gm.Coin);
        panel.OnClickXBtn();
        Assert.False(panel.gameObject.activeSelf);
    }
}

public class ShopTests
{
    [Fact]
    public void TheCarouselSelectsTheTappedItemAndTheBadgesCountDown()
    {
        TestGame.Start();
        // The best challenge level set here is what the level label shows as "Lv.4".
        DataChallenge.BestLevel = 4;
        SwiperManagerBase shop = Host.Create<SwiperManagerBase>("Shop", null, s =>
        {
            for (int i = 0; i < 3; i++)
            {
                // Each carousel item gets a Button and a child icon Image before the shop
                // initialises.
                ShopList item = Host.Create<ShopList>("item" + i, s.transform, l =>
                {
                    l.gameObject.AddComponent<Button>();
                    new GameObject("icon").AddComponent<Image>().transform.SetParent(l.transform);
                });
                s.swiperList.Add(item);
            }
        });
        ShopBoxLv level = Host.Create<ShopBoxLv>("level", null, l => l.gameObject.AddComponent<Text>());
        BoostManager boosts = Host.Create<BoostManager>("boosts");
        // Package 4 with 7300 seconds left is 2.03 hours, shown as "2 hours" on the coin boost
        // badge.
        DataPackage.SetRemainPackageSeconds(4, 7300);
        shop.Init(-1);
        // Tapping item 2 selects it and makes its button non-interactable, while the other items
        // stay tappable.
        Host.Click(shop.swiperList[2].gameObject);
        Host.Run(1.5f);

        Assert.Equal(2, shop.currentIndex);
        Assert.False(shop.swiperList[2].GetComponent<Button>().interactable);
        Assert.True(shop.swiperList[0].GetComponent<Button>().interactable);
        Assert.Equal("Lv.4", level.GetComponent<Text>().text);
        Assert.True(boosts.coinBoostObj.activeSelf);
        Assert.Equal("2 hours", boosts.coinBoostText.text);
        Assert.False(boosts.expBoostObj.activeSelf);
        // Once the 7300 seconds have passed, the coin boost badge hides.
        Host.Run(7300f, 10f);
        Assert.False(boosts.coinBoostObj.activeSelf);
    }

    [Fact]
    public void AnUnpaidPurchaseGrantsNothingAndAPaidOneRecordsThePackage()
    {
        GameManager gm = TestGame.Start();
        FB.loggedEvents.Clear();
        // Without PayNextForTest the store does not pay. Nothing is granted, the loading panel
        // closes and no Facebook event is logged.
        IAPManager.Instance.Buy(4);
        Host.Run(0.5f);
        Assert.Equal(0, gm.Cash);
        Assert.False(DataPackage.isOnCoinBoost);
        Assert.False(gm.purchaseLoadingPanelObj.activeSelf);
        Assert.Empty(FB.loggedEvents);

        int bought = GoogleAdsManager.buyCash;
        // The paid purchase adds 500 dia plus box 2's rewardCash and turns on the coin boost. It
        // also raises buyCash by 500 and logs exactly one purchase event.
        Store.PayNextForTest();
        IAPManager.Instance.Buy(4);
        Host.Run(0.5f);
        Assert.Equal(500 + DataBox.GetAt(2).rewardCash, gm.Cash);
        Assert.True(DataPackage.isOnCoinBoost);
        Assert.Equal(bought + 500, GoogleAdsManager.buyCash);
        Assert.True(ObtainMaskManager.Instance.resultPanel.activeSelf);
        Assert.Equal("purchase package_1 5500 KRW", FB.loggedEvents.Single());
        Assert.Equal("billing/buy.inapp.php", TestGame.Server.requests.Last().path);
    }

    [Fact]
    public void AFinishedBoostAdStartsTheCooldownAndAFailedOneGrantsNothing()
    {
        TestGame.Start();
        // Clearing the cooldown first makes the ad button interactable.
        UnityAdsController.remainSecondsBoost = 0;
        AdsBoostIcon icon = Host.Create<AdsBoostIcon>("adIcon", null, a => a.gameObject.AddComponent<Button>());
        Host.Step();
        Assert.True(icon.btn.interactable);

        // Without a set ad result, the show starts no cooldown.
        icon.ShowAds();
        Host.Run(0.5f);
        Assert.Equal(0, UnityAdsController.remainSecondsBoost);

        // A finished ad starts a cooldown of up to 600 seconds, disables the button and shows a
        // countdown. The range 598 to 600 allows for the simulated run time.
        Advertisement.SetNextResultForTest(ShowResult.Finished);
        icon.ShowAds();
        Host.Run(1.5f);
        Assert.InRange(UnityAdsController.remainSecondsBoost, 598, 600);
        Assert.False(icon.btn.interactable);
        Assert.StartsWith("09:5", icon.text.text);
    }
}
