using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the server stand-in and the first scene, runs the start, then plays the first story stage
/// to its end, breaking each block with an attack, and prints what the screens show.
/// </summary>
public static class Program
{
    public static void Main()
    {
        using (var server = Scenes.StartServer())
        {
            GameManager gm = Scenes.First();
            // Nothing below reads the member or the tables until this condition holds; 10f is the
            // limit given to the host.
            Host.RunUntil(() => Host.ActiveScene == "NewMenu", 10f);
            Console.WriteLine($"Started: scene {Host.ActiveScene}, member {gm.MemberNo} ({gm.nickname}), level {gm.Level}");
            Console.WriteLine($"Goods: coin {gm.Coin}, dia {gm.Cash}, mask tokens {gm.TrollToken}, exp {gm.Exp}");
            Console.WriteLine($"Tables: skills {DataSkill.Count}, packages {DataPackage.Count}, maps {DataMap.Count}, challenge levels {DataChallenge.Count}, " +
                $"masks {DataMask.Count}, gloves {DataGlove.Count}, capes {DataCape.Count}, boxes {DataBox.Count}, runes {RuneManager.dataRuneList.Count}, quest types {QuestDataManager.QuestDic.Count}");

            // The map and stage index must be set before StartStory, because a clear pays from
            // DataMap.CurrentMap.CurrentStage.
            DataMap.SetCurrentMap(0);
            DataMap.CurrentMap.CurrentStageIndex = 0;
            gm.StartStory();
            Host.RunUntil(() => TimeattackManager.Instance != null && TimeattackManager.Instance.ingameState == IngameState.Play, 10f);
            TimeattackManager play = TimeattackManager.Instance;
            Console.WriteLine($"Playing: {play.titleText.text} ({play.infoText.text}), blocks {play.boxCount}");

            Attack attack = Scenes.MakeAttack("punch", 1000);
            foreach (Block block in UnityEngine.Object.FindObjectsOfType<Block>().ToArray())
                Host.Trigger(block.gameObject, attack.gameObject);
            // Five more seconds of host time pass before the clear screen and the saved goods are
            // read.
            Host.Run(5f);
            ClearCanvas clear = play.clearCanvas;
            Console.WriteLine($"Clear screen: \"{clear.uiTitle.text}\", coin {clear.textCoin.text}, dia {clear.textDia.text}, {clear.textLevel.text} {clear.textExpRate.text}");
            Console.WriteLine($"Goods after the save: coin {gm.Coin}, exp {gm.Exp}; next stage unlocked: {DataMap.CurrentMap.ChallengeStageIndex}");
        }
    }
}
