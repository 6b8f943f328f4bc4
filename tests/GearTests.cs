/*
 * Exercises owned gloves and masks. A glove's upgrade raises its cost and value, and an option
 * reroll resets its level. Equipping it dresses the story character's renderer. Gear is saved to
 * the test server and restored on the next start of the same member, and an older nine-column
 * glove row loads unchanged.
 */
using ScottGarland;
using UnityEngine;
using Xunit;

public class GearTests
{
    [Fact]
    public void AGloveGrowsWithUpgradesRerollsItsOptionsAndDressesTheCharacter()
    {
        TestGame.Start();
        Host.Seed(3);
        DataObtainGlove glove = DataObtainGlove.AddByGloveGrade(3, 10);
        Assert.Equal("1 / 40", GloveManager.Instance.countText.text);
        long cost = glove.NeedCoin;
        float value = glove.DistinctValue;
        // One upgrade doubles NeedCoin and multiplies DistinctValue by 1.05. For example, a value
        // of 2 becomes 2.1, compared to three decimal places.
        glove.Upgrade();
        Assert.Equal(1, glove.Level);
        Assert.Equal(cost * 2, glove.NeedCoin);
        Assert.Equal(value * 1.05f, glove.DistinctValue, 3);

        DataObtainGlove.ChangeOptionAt(0);
        Assert.Equal(0, glove.Level);
        Assert.Equal(cost, glove.NeedCoin);
        // An option still at 1 counts as not rolled. A grade-3 glove under seed 3 ends with
        // exactly three rolled options.
        int options = 0;
        foreach (float option in new[] { glove.Damage, glove.CriDamage, glove.CriRate, glove.CoinRate, glove.ExpRate, glove.MoveSpeed })
            if (option != 1f) options++;
        Assert.Equal(3, options);

        GameManager.Instance.StartStory();
        Host.RunUntil(() => MainManager.Instance != null, 2f);
        DataObtainGlove.Use(0);
        Assert.Same(glove.Data.sprite, MainManager.Instance.gloveRenderer.sprite);
        DataObtainGlove.Release();
        Assert.Same(DataGlove.NormalSprite, MainManager.Instance.gloveRenderer.sprite);
    }

    [Fact]
    public void OwnedGearIsSavedAndRestoredAtTheNextStart()
    {
        // A fresh token gives this test its own server member, so the three starts below share
        // saved data only with each other.
        string token = System.Guid.NewGuid().ToString("N");
        TestGame.Start(token);
        DataObtainGlove.AddByGloveGrade(1, 0);
        DataObtainGlove.Use(0, 1);
        DataObtainMask mask = DataObtainMask.AddByGrade(4, 0);
        DataObtainMask.UseIndexArray[0] = 0;
        Assert.True(mask.isZMask);
        Assert.NotSame(mask.Data, mask.DataForZ);
        NetworkingManager.Instance.SaveObtainGloveAndBox(0, 0, 0, BigInteger.zero, 0, 0, 0);
        NetworkingManager.Instance.SaveObtainMaskAndBox(0, 0, 0, BigInteger.zero, 0, 0, 0);
        // Half a second lets both save calls run before the save texts are read for comparison.
        Host.Run(0.5f);
        string gloves = DataObtainGlove.SaveData;
        string masks = DataObtainMask.SaveData;

        TestGame.Start(token);
        Assert.Equal(gloves, DataObtainGlove.SaveData);
        Assert.Equal(masks, DataObtainMask.SaveData);
        // The glove was put on deck 1 only, so deck 0 reports -1.
        Assert.Equal(0, DataObtainGlove.UseIndexByDeckIndex(1));
        Assert.Equal(-1, DataObtainGlove.UseIndexByDeckIndex(0));
        Assert.Equal(0, DataObtainMask.UseIndexByDeckIndex(0));
        Assert.Equal(mask.Data.skillname, DataObtainMask.UsedMask().Data.skillname);

        // An older save row of nine columns holds no challenge level, so the glove is kept as it was.
        TestGame.Server.MemberOf(token).saved["OBTAIN_GLOVE"] = "0\t1\t0\t100\t1\t2.5\t1\t1\t1.5\n";
        TestGame.Start(token);
        Assert.Equal(2.5f, DataObtainGlove.Get(0).DistinctValue);
        Assert.Equal(1.5f, DataObtainGlove.Get(0).CoinRate);
    }
}
