/*
 * Checks two static data stores outside any scene. Map progress clears stages, moves the challenge
 * point to the next stage and then to the next map, and is saved as text. A package boost counts
 * down on the host clock and switches itself off.
 */
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// Two maps, each a MAP header row followed by its stage rows. One has two stages and Two has
    /// one, so clearing stage 1 of One reaches the end of that map.
    /// </summary>
    const string Maps =
        "MAP\tOne\t#112233\n" +
        "0\t0\t10\t1\t0\t0\t0\t0\t0\t0\t0\t0\t0\t5\tnormal\t0\t30\t5\n" +
        "1\t1\t20\t1\t0\t0\t0\t0\t0\t0\t0\t0\t0\t5\tnormal\t0\t30\t5\n" +
        "MAP\tTwo\t#445566\n" +
        "2\t0\t30\t1\t0\t0\t0\t0\t0\t0\t0\t0\t0\t5\tnormal\t0\t30\t5\n";

    [Fact]
    public void ClearingStagesMovesToTheNextStageThenTheNextMap()
    {
        DataMap.Load(Maps);
        DataMap.LoadChallengeableMapStages(string.Empty);
        DataMap.ChallengeableMapIndex = 0;
        DataMap.SetCurrentMap(0);
        DataMap.CurrentMap.CurrentStageIndex = 0;

        Assert.Equal(2, DataMap.Count);
        Assert.Equal(ClearState.다음스테이지, DataMap.ClearCurrentStage());
        Assert.Equal(1, DataMap.CurrentMap.ChallengeStageIndex);

        // Stage 0 is now below the challenge stage, so clearing it again reports 깼던것 and does not
        // advance.
        Assert.Equal(ClearState.깼던것, DataMap.ClearCurrentStage());

        DataMap.CurrentMap.CurrentStageIndex = 1;
        Assert.Equal(ClearState.다음맵, DataMap.ClearCurrentStage());
        Assert.Equal(1, DataMap.ChallengeableMapIndex);
        Assert.Equal("1,0,", DataMap.SaveChallengeableMapStages());
    }

    [Fact]
    public void BoostCountsDownAndEnds()
    {
        Host.Reset();
        DataPackage.SetRemainPackageSeconds(4, 60);
        Assert.True(DataPackage.isOnCoinBoost);
        Assert.False(DataPackage.isOnExpBoost);
        Host.Run(30f, 1f);
        Assert.InRange(DataPackage.remainSecondsByStartId(4), 29, 31);
        Host.Run(31f, 1f);
        Assert.False(DataPackage.isOnCoinBoost);
    }
}
