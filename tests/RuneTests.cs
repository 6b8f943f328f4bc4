/*
 * Builds a rune screen over a save text and checks the list with its tab filters, the details of a
 * selected rune, and mounting one rune per type. It also checks disassembly into mask tokens,
 * mixing three runes into the next grade, making from a sample, and the save text round trip. The
 * tests read a row's fields as catalogue index, grade, value and mounted slot, with -1 for none.
 * dataObtainRuneList and SaveData are static on RuneManager.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuneTests
{
    // Catalogue: 0 대균열 (type 0), 1 전투태세1 (1), 2 전투태세2 (2), 3 완성된전투태세 (3), 4 균열해체 (0), 5 hellhound (3), 6 poisoncloud (0), 7 meteor (1), 8 laser (2).
    static RuneManager Screen(string runes, int maskTokens = 0, int dia = 0)
    {
        // A fresh member gets its rune text, dia and mask tokens before the game loads.
        string token = System.Guid.NewGuid().ToString("N");
        TestGame.Start(token, s =>
        {
            s.MemberOf(token).saved["obtain_rune_data"] = runes;
            s.Give(token, cash: dia, maskToken: maskTokens);
        });
        // The template is inactive so it is never listed as a rune itself.
        RuneList prefab = Host.Create<RuneList>("rune", null, r => r.gameObject.SetActive(false));
        Host.Prefab(prefab);
        return Host.Create<RuneManager>("Runes", null, m =>
        {
            m.runeListPrefab = prefab;
            var tabs = new GameObject("tabs");
            m.runeTabArray = Enumerable.Range(0, 6).Select(i =>
            {
                Button tab = new GameObject("tab" + i).AddComponent<Button>();
                tab.gameObject.AddComponent<CanvasGroup>();
                tab.transform.SetParent(tabs.transform);
                return tab;
            }).ToArray();
            // Every pop-up starts closed, so each test opens only the one it uses.
            foreach (Canvas closed in new[] { m.canvasDisassemble, m.canvasMix, m.canvasMixConfirm })
                closed.enabled = false;
            foreach (Canvas closed in m.GetComponentsInChildren<Canvas>(true).Where(c => c.name == "canvasMake" || c.name == "canvasMakeConfirm" || c.name == "runeInfoCanvas"))
                closed.enabled = false;
            // The mount button needs a Text child for its label.
            new GameObject("label").AddComponent<Text>().transform.SetParent(m.runeMoutingBtn.transform);
            // Only five mount slots are kept, and each is told its index.
            m.moutingArray = m.moutingArray.Take(5).ToArray();
            for (int i = 0; i < 5; i++)
            {
                m.moutingArray[i].slotIndex = i;
                m.moutingArray[i].gameObject.AddComponent<CanvasGroup>();
            }
        });
    }

    static RuneList[] Shown(RuneManager m)
    {
        // Only cards directly under the three list roots count. Mount slots and the make window's
        // samples are left out.
        return m.GetComponentsInChildren<RuneList>().Where(r => r.transform.parent == m.listRoot || r.transform.parent == m.listMixRoot || r.transform.parent == m.listDisassembleRoot).ToArray();
    }

    [Fact]
    public void TheScreenListsOwnedRunesAndTheTabsFilterByType()
    {
        RuneManager m = Screen("0,0,0.5,0,-1,-1\n1,1,0.5,-1,-1,-1\n2,2,0.5,-1,-1,-1\n");
        RuneList[] all = Shown(m);
        Assert.Equal(3, all.Length);
        Assert.Equal("Common", all[0].gradeText.text);
        Assert.Equal("Rare", all[1].gradeText.text);
        Assert.True(all[0].used.activeSelf);
        Assert.Equal("Great Rift", m.moutingArray[0].nameText.text);
        Assert.Equal("Rift combo damage +7.5%; no new marks", m.totalInfoTextArray[0].text);

        // Tab 2 shows type 1 only, Stance I, so tab n filters type n − 1, and tab 0 shows
        // everything.
        m.OnClickTab(2);
        Assert.Single(Shown(m));
        Assert.Equal("Stance I", Shown(m)[0].data.name);
        m.OnClickTab(0);
        Assert.Equal(3, Shown(m).Length);
    }

    [Fact]
    public void SelectingARuneShowsIt()
    {
        RuneManager m = Screen("3,2,1,-1,-1,-1\n");
        Host.Click(Shown(m)[0].gameObject);
        Assert.Equal("Perfect Stance", m.runeTitleText.text);
        Assert.Equal("Cooldown rate +30.0% with Stance I and Stance II mounted", m.runeDescText.text);
        Assert.Equal("Mark", m.runeTypeText.text);
        Assert.Equal("Mount", m.runeMoutingBtn.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void MountingKeepsOneRunePerTypeFeedsTheEffectsAndSaves()
    {
        RuneManager m = Screen("0,0,0.5,-1,-1,-1\n4,0,1,-1,-1,-1\n");
        RuneList[] runes = Shown(m);
        Host.Click(runes[0].gameObject);
        Host.Click(m.runeMoutingBtn.gameObject);
        Assert.Equal(0, runes[0].data.moutingIndex);
        Assert.Equal("대균열", RuneEffectManager.Instance.GetRuneName(0));
        Assert.Equal(1, GameManager.Instance.audioUse.playCount);

        // Mounting 균열해체 takes type 0's slot and unmounts 대균열. Only the mounted rune has an effect:
        // 1.1 for it and a neutral 1 for 대균열.
        Host.Click(runes[1].gameObject);
        Host.Click(m.runeMoutingBtn.gameObject);
        Assert.Equal(-1, runes[0].data.moutingIndex);
        Assert.Equal(0, runes[1].data.moutingIndex);
        Assert.Equal("Rift Break", RuneEffectManager.Instance.GetRuneRealName(0));
        Assert.Equal(1.1f, RuneEffectManager.Instance.GetRuneEff(0, "균열해체".GetHashCode()), 3);
        Assert.Equal(1f, RuneEffectManager.Instance.GetRuneEff(0, "대균열".GetHashCode()));
        Host.Run(0.5f);
        // The saved row now has 0 as its mounted slot.
        Assert.Contains("4,0,1,0,-1,-1", TestGame.Server.requests.Last(r => r.path == "rune/save.php").fields["obtain_rune_data"]);
    }

    [Fact]
    public void DisassemblingUnmountedRunesPaysMaskTokensByGrade()
    {
        RuneManager m = Screen("0,0,0.5,0,-1,-1\n1,1,0.5,-1,-1,-1\n2,2,0.5,-1,-1,-1\n");
        // In clean mode with every type shown, the two unmounted runes of grades 1 and 2 are
        // priced at 130. The mounted rune stays.
        m.ToggleClean(true);
        m.Filter(-1);
        Assert.Equal("130", m.priceText.text);
        m.Disassemble();
        Host.Run(0.5f);
        Assert.Single(RuneManager.dataObtainRuneList);
        Assert.Equal(130, GameManager.Instance.TrollToken);
    }

    [Fact]
    public void MixingThreeRunesGivesOneOfTheNextGradeAndRefusesWithoutGoods()
    {
        // With four grade-0 runes and 150 tokens, mixing three costs 100 tokens and leaves 50.
        // There is no dia, so Mix_Dia only alerts.
        RuneManager m = Screen("0,0,0.1,-1,-1,-1\n1,0,0.2,-1,-1,-1\n2,0,0.3,-1,-1,-1\n5,0,0.3,-1,-1,-1\n", maskTokens: 150);
        m.ToggleMix(true);
        m.FilterForMix(0);
        foreach (RuneList rune in Shown(m).Take(3))
            Host.Click(rune.gameObject);
        Assert.Equal(3, m.selectCountToMix);
        Assert.True(m.btnMix.activeSelf);
        Assert.Equal("100", m.mixNeedMaskToken.text);

        m.Mix_Dia();
        Assert.Equal("Not enough dia.", GameManager.Instance.alertText.text);
        m.Mix();
        Assert.True(m.canvasMixConfirm.enabled);
        m.MixRunes();
        Host.Run(0.5f);

        // Three runes are spent and one of grade 1 is added: 4 − 3 + 1 = 2.
        Assert.Equal(2, RuneManager.dataObtainRuneList.Count);
        Assert.Equal(1, RuneManager.dataObtainRuneList.Last().grade);
        Assert.Equal(50, GameManager.Instance.TrollToken);
    }

    [Fact]
    public void MakingUsesThreeRunesOfTheSamplesGrade()
    {
        RuneManager m = Screen("3,1,0.1,-1,-1,-1\n4,1,0.2,-1,-1,-1\n", dia: 500);
        m.ToggleMake(true);
        m.FilterForMake(1);
        // The sample is catalogue 0 at grade 1, taken from the make window.
        RuneList sample = m.GetComponentsInChildren<RuneList>().First(r => r.transform.parent == m.GetComponentsInChildren<Transform>(true).First(t => t.name == "listShowWindowRoot") && r.data.grade == 1 && r.data.runeData.index == 0);
        Host.Click(sample.gameObject);
        RuneInfo info = m.GetComponentsInChildren<RuneInfo>(true).First();
        Assert.True(info.runeInfoCanvas.enabled);
        // Only two grade-1 runes are owned, so making is refused and the screen stays in mode 0.
        Host.Click(info.makeBtn.gameObject);
        Assert.Equal("Not enough runes of this grade.", GameManager.Instance.alertText.text);
        Assert.Equal(0, m.makeModeIndex);

        // A third grade-1 rune lets making enter mode 1. All three are selected and dia pays.
        m.AddRune(new DataObtainRune(RuneManager.dataRuneList[5], 1, 0.5f, -1, -1, -1));
        m.FilterForMake(1);
        Host.Click(sample.gameObject);
        Host.Click(info.makeBtn.gameObject);
        Assert.Equal(1, m.makeModeIndex);
        foreach (RuneList rune in m.GetComponentsInChildren<RuneList>().Where(r => r.transform.parent != sample.transform.parent))
            Host.Click(rune.gameObject);
        m.MakeWithDia();
        m.DoMakeRune();
        Host.Run(0.5f);

        // The three are spent, leaving only the made 대균열 at grade 1. The 500 dia drops by 100.
        Assert.Single(RuneManager.dataObtainRuneList);
        Assert.Equal("대균열", RuneManager.dataObtainRuneList[0].runeData.id);
        Assert.Equal(1, RuneManager.dataObtainRuneList[0].grade);
        Assert.Equal(400, GameManager.Instance.Cash);
        // Two escapes back out of make mode entirely.
        m.OnClickEscapeFromRuneMaker();
        m.OnClickEscapeFromRuneMaker();
        Assert.False(m.isMakeMode);
    }

    [Fact]
    public void TheSaveTextReloadsToTheSameRunes()
    {
        RuneManager m = Screen("0,3,0.25,0,-1,-1\n5,2,0.75,-1,1,2\n");
        string saved = RuneManager.SaveData;
        RuneManager.dataObtainRuneList.Clear();
        RuneManager.LoadObtainData(saved);
        Assert.Equal(saved, RuneManager.SaveData);
        // For the grade-3 row with value 0.25, realValue is 0.3 + 0.2 × 0.25 = 0.35.
        Assert.Equal(0.3f + 0.2f * 0.25f, RuneManager.dataObtainRuneList[0].realValue, 4);
    }
}
