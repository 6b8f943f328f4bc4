/*
 * Drives the clan screens against the test game server. Other players' actions are posted straight
 * to the server as form requests, while the player's own client is built as a page tree and
 * stepped with Host.Run. Each WWW post blocks until its answer is in, so a Post has changed the
 * server before the next line runs. Client actions, by contrast, only show their results after
 * frames run. Page gives each test a fresh game on the clan page for one token, and Requests
 * counts what the server saw, which is how polling is checked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClanTests
{
    /// <summary>
    /// A new GUID in N format, 32 hex digits, so every player token differs.
    /// </summary>
    static string NewToken() { return System.Guid.NewGuid().ToString("N"); }

    /// <summary>Another player's request, as their own client would send it.</summary>
    static void Post(string token, string path, params string[] fields)
    {
        // The value is discarded, and the read is made only so the getter runs before the first
        // request goes out.
        _ = TestGame.Server;
        var form = new WWWForm();
        form.AddField("TOKEN", token);
        // Fields come as name and value pairs: Post(t, "clan/join.php", "clan_id", "7") sends
        // TOKEN and then clan_id=7. An odd count throws on fields[i + 1].
        for (int i = 0; i < fields.Length; i += 2)
            form.AddField(fields[i], fields[i + 1]);
        // The WWW constructor blocks until the server answers, so the change is in place when Post
        // returns.
        new WWW(Const.URL_BASE + path, form);
    }

    /// <summary>
    /// Gives -1 for a player in no clan, as the leave and fire tests expect.
    /// </summary>
    static int ClanOf(string token) { return TestGame.Server.MemberOf(token).clanId; }

    /// <summary>
    /// When account is given, it is passed on to TestGame.Start, and the tests use it to give cash
    /// or exp before the page is built.
    /// </summary>
    static ClanManager Page(string token, System.Action<GameServer.GameServerStandIn> account = null)
    {
        TestGame.Start(token, account);
        Host.Create<UserProfile>("Profile", null, u => u.panel.SetActive(false));
        PageManager pages = Host.Create<PageManager>("Pages", null, p =>
        {
            p.pages = new[] { new GameObject("Menu"), new GameObject("Clan") };
        });
        // Parented under the Clan page, so selecting Menu later deactivates the manager, as the
        // first test checks.
        ClanManager clan = Host.Create<ClanManager>("ClanManager", pages.pages[1].transform, c =>
        {
            c.clanTip.gameObject.SetActive(false);
            // Every pop-up starts closed, so a test can tell that an Open call worked by its
            // canvas becoming enabled.
            foreach (Canvas closed in new[] { c.findListCanvas, c.clanFound, c.clanSetting, c.fireCanvas, c.inviteCanvas, c.changeOwnerCanvas, c.changeOwnerConfirmCanvas })
                closed.enabled = false;
            c.findListCanvas.gameObject.AddComponent<ScrollRect>();
            c.clanMemberListForChangeOwnerPrefab = Host.Prefab(Host.Create<ClanMemberListForChangeOwner>("handoverRow", null, r => r.gameObject.SetActive(false)));
        });
        pages.Select("Clan");
        // Half a second of frames lets the first clan load finish, since the tests read the page
        // straight after.
        Host.Run(0.5f);
        return clan;
    }

    /// <summary>
    /// Counts every request the server recorded for the path, whoever sent it.
    /// </summary>
    static int Requests(string path) { return TestGame.Server.requests.Count(r => r.path == path); }

    [Fact]
    public void MyClanShowsItsMembersChatAndContributionsAndPollsOnlyWhileOpen()
    {
        string owner = NewToken(), member = NewToken();
        // Set up by other clients: two members, 300 raid damage dealt only by the member, and one
        // chat line from the member.
        Post(owner, "clan/found.php", "name", "Rockers", "message", "hello all", "min_level", "0");
        Post(member, "clan/join.php", "clan_id", ClanOf(owner).ToString());
        Post(member, "clan/raid.end.php", "raid_damage", "300");
        Post(member, "clan/chat.submit.php", "message", "hi there", "damage", "-1");

        ClanManager clan = Page(owner);
        Assert.True(clan.haveClanWrap.activeSelf);
        Assert.StartsWith("Rockers", clan.textName.text);
        Assert.Equal("hello all", clan.textMessage.text);
        Assert.Equal("2/20", clan.textMemberCount.text);
        Assert.Equal(2, clan.memberContent.GetComponentsInChildren<ClanMemberList>().Length);
        ClanContributeList[] shares = clan.contributeListTf.GetComponentsInChildren<ClanContributeList>();
        // The member dealt all 300 damage, so the second contribution row reads 100%; spaces are
        // stripped before comparing.
        Assert.Equal("100.0%", shares[1].rateText.text.Replace(" ", ""));
        ChatList line = clan.chatContent.GetComponentsInChildren<ChatList>().Single();
        Assert.Equal("hi there", line.messageText.text);
        // The line came from the member, so the owner's own-line mark stays off.
        Assert.False(line.myLineMark.activeSelf);
        Assert.True(clan.clanTip.gameObject.activeSelf);
        Assert.True(clan.btnSetting.activeSelf);

        // One more clan/get.php must arrive within 6 s while the page is open. After switching to
        // Menu, 11 s pass with no further request.
        int loads = Requests("clan/get.php");
        Assert.True(Host.RunUntil(() => Requests("clan/get.php") == loads + 1, 6f));
        PageManager.Instance.Select("Menu");
        Host.Run(11f);
        Assert.Equal(loads + 1, Requests("clan/get.php"));
        Assert.False(clan.gameObject.activeInHierarchy);
    }

    [Fact]
    public void WithoutAClanTheFindListJoinsAClan()
    {
        string owner = NewToken();
        Post(owner, "clan/found.php", "name", "Open club", "message", "join us", "min_level", "0");
        string me = NewToken();
        ClanManager clan = Page(me);
        Assert.True(clan.noClanWrap.activeSelf);

        // A list that could not be had leaves later requests free to go.
        TestGame.Offline(clan.FindOpen);
        clan.FindOpen();
        Host.Run(0.5f);
        // The row is picked by its name, not by its place in the list.
        ClanList row = clan.joinListTransform.GetComponentsInChildren<ClanList>().First(r => r.nameText.text == "Open club");
        Host.Click(row.joinButton.gameObject);
        Host.Run(1f);
        // The join is checked on the server: both tokens now report the same clan id.
        Assert.Equal(ClanOf(owner), ClanOf(me));
        Assert.True(clan.haveClanWrap.activeSelf);
        Assert.Equal("Joined the clan.", GameManager.Instance.alertText.text);
    }

    [Fact]
    public void FoundingNeedsALevelAboveOneHundredAndTheGoods()
    {
        string me = NewToken();
        ClanManager clan = Page(me);
        // A fresh player is refused before the form opens, so clanFound stays disabled.
        clan.FoundOpen();
        Assert.Equal("Reach a level above 100 to found a clan.", GameManager.Instance.alertText.text);
        Assert.False(clan.clanFound.enabled);

        string rich = NewToken();
        // The second player gets 800 cash and 50 * 101 * 100 = 505000 exp, which the test expects
        // to put them above level 100.
        clan = Page(rich, s => s.Give(rich, cash: 800, exp: 50L * 101 * 100));
        clan.FoundOpen();
        Assert.True(clan.clanFound.enabled);
        clan.clanFoundInputFields[0].text = "Founders";
        clan.clanFoundInputFields[1].text = "we found";
        // Holding the minimum level control for 0.2 s before release changes the minimum, so the
        // clan text no longer reads No minimum.
        clan.MinLevelPointerDown(10);
        Host.Run(0.2f);
        clan.MinLevelPointerUp();
        // Paying by token fails for lack of mask tokens. Paying by dia then succeeds and uses all
        // 800 cash.
        clan.FoundByToken();
        Assert.Equal("Not enough mask tokens.", GameManager.Instance.alertText.text);
        clan.FoundByDia();
        Host.Run(1f);

        Assert.False(clan.clanFound.enabled);
        Assert.Equal(0, GameManager.Instance.Cash);
        Assert.StartsWith("Founders", clan.textName.text);
        Assert.NotEqual("No minimum", clan.textMinChallengeLevel.text);
    }

    [Fact]
    public void TheOwnerChangesTheSettingsChatsAndSpends()
    {
        string owner = NewToken();
        Post(owner, "clan/found.php", "name", "Spenders", "message", "old", "min_level", "0");
        ClanManager clan = Page(owner, s => s.Give(owner, cash: 1000));

        clan.SettingOpen();
        clan.clanSettingMessage.text = "new message";
        clan.Setting();
        Host.Run(1f);
        Assert.Equal("new message", clan.textMessage.text);
        // The form carries is_private as 0 when the owner only changed the message.
        Assert.Equal("0", TestGame.Server.requests.Last(r => r.path == "clan/setting.php").fields["is_private"]);
        Assert.False(clan.clanSetting.enabled);

        clan.SubmitChat("my line");
        Host.Run(1f);
        ChatList mine = clan.chatContent.GetComponentsInChildren<ChatList>().Last();
        Assert.Equal("my line", mine.messageText.text);
        Assert.True(mine.myLineMark.activeSelf);

        // The rune box is refused while the clan has no dia. Donating takes 200 of the 1000 cash
        // (800 left, clan dia 200), and a box then costs 140, leaving 60.
        clan.BuyRuneBox();
        Assert.Equal("Not enough clan dia.", GameManager.Instance.alertText.text);
        clan.Donate();
        Host.Run(1f);
        Assert.Equal(800, GameManager.Instance.Cash);
        Assert.Equal("200", clan.textClanDia.text);
        clan.BuyRuneBox();
        Host.Run(1f);
        Assert.Equal("Rune box bought.", GameManager.Instance.alertText.text);
        Assert.Equal("60", clan.textClanDia.text);
        // Expand is refused even with 800 cash still held.
        clan.Expand();
        Assert.Equal("Not enough dia.", GameManager.Instance.alertText.text);
    }

    [Fact]
    public void OnlyTheOwnerFiresInvitesAndHandsOverAndARowOpensTheProfile()
    {
        string owner = NewToken(), member = NewToken(), other = NewToken();
        Post(owner, "clan/found.php", "name", "Leaders", "message", "m", "min_level", "0");
        Post(member, "clan/join.php", "clan_id", ClanOf(owner).ToString());
        Post(other, "clan/join.php", "clan_id", ClanOf(owner).ToString());
        int clanId = ClanOf(owner);

        ClanManager asMember = Page(member);
        // A plain member sees no fire buttons, and a fire request sent by the member leaves the
        // target in the clan.
        Assert.All(asMember.memberContent.GetComponentsInChildren<ClanMemberList>(), row => Assert.False(row.btnFire.activeSelf));
        Post(member, "clan/fire.php", "mb_no", TestGame.Server.MemberOf(other).mbNo.ToString());
        Assert.Equal(clanId, ClanOf(other));

        ClanManager clan = Page(owner);
        ClanMemberList otherRow = clan.memberContent.GetComponentsInChildren<ClanMemberList>().Single(r => r.mb_no == TestGame.Server.MemberOf(other).mbNo);
        // Clicking a member row opens that member's profile.
        Host.Click(otherRow.gameObject);
        Host.Run(0.5f);
        Assert.Equal(TestGame.Server.MemberOf(other).nickname, UserProfile.Instance.nicknameText.text);
        Assert.True(UserProfile.Instance.panel.activeSelf);

        Assert.True(otherRow.btnFire.activeSelf);
        otherRow.OnClickFire();
        Assert.True(clan.fireCanvas.enabled);
        Assert.Equal($"Fire {TestGame.Server.MemberOf(other).nickname} from the clan?", clan.fireHint.text);
        clan.Fire();
        Host.Run(1f);
        Assert.Equal(-1, ClanOf(other));
        // The owner and the member remain after other is fired.
        Assert.Equal(2, clan.memberContent.GetComponentsInChildren<ClanMemberList>().Length);

        // No frame runs before the checks on the non-number x and on the second invite, so those
        // alerts come from Invite itself, not from a server answer.
        clan.inviteMbNoInput.text = "x";
        clan.Invite();
        Assert.Equal("Enter a member number.", GameManager.Instance.alertText.text);
        clan.inviteMbNoInput.text = TestGame.Server.MemberOf(other).mbNo.ToString();
        clan.Invite();
        Host.Run(0.5f);
        Assert.Equal("Invitation sent.", GameManager.Instance.alertText.text);
        clan.Invite();
        Assert.Equal("Already invited.", GameManager.Instance.alertText.text);

        clan.ChangeOwnerOpen();
        // Only the member is offered, since other was fired and the owner is left out; the
        // handover row has no fire button.
        ClanMemberList handover = clan.memberContentForChangeOwner.GetComponentsInChildren<ClanMemberList>().Single();
        Assert.False(handover.btnFire.activeSelf);
        Host.Click(handover.gameObject);
        Assert.True(clan.changeOwnerConfirmCanvas.enabled);
        Host.Click(clan.changeOwnerBtn.gameObject);
        Host.Run(0.5f);
        Assert.Equal(TestGame.Server.MemberOf(member).mbNo, TestGame.Server.ClanById(clanId).ownerMbNo);
    }

    [Fact]
    public void LeavingShowsTheNoClanView()
    {
        string owner = NewToken(), member = NewToken();
        Post(owner, "clan/found.php", "name", "Leavers", "message", "m", "min_level", "0");
        Post(member, "clan/join.php", "clan_id", ClanOf(owner).ToString());
        ClanManager clan = Page(member);
        clan.Exit();
        Host.Run(1f);
        Assert.True(clan.noClanWrap.activeSelf);
        // Both the static client clan id and the server's record go to -1.
        Assert.Equal(-1, ClanManager.clanId);
        Assert.Equal(-1, ClanOf(member));
    }

    [Fact]
    public void ARaidStartsTheRaidSceneAndItsDamageIsRecorded()
    {
        string owner = NewToken();
        Post(owner, "clan/found.php", "name", "Raiders", "message", "m", "min_level", "0");
        ClanManager clan = Page(owner);
        // Starting a raid switches to the ClanAttack scene, and ending it with 1234 damage stores
        // that damage on the clan.
        clan.StartRaid();
        Host.Run(0.5f);
        Assert.Equal("ClanAttack", Host.ActiveScene);
        NetworkingManager.Instance.ClanRaidEnd(new ScottGarland.BigInteger(1234));
        Host.Run(0.5f);
        Assert.Equal(1234, TestGame.Server.ClanById(ClanOf(owner)).raidDamage);
    }

    [Fact]
    public void TheRankingListsClansByRaidDamage()
    {
        string a = NewToken(), b = NewToken();
        Post(a, "clan/found.php", "name", "Second", "message", "m", "min_level", "0");
        Post(b, "clan/found.php", "name", "First", "message", "m", "min_level", "0");
        // First was founded second but has 999999 raid damage, so it must rank first.
        Post(b, "clan/raid.end.php", "raid_damage", "999999");
        TestGame.Start();
        ClanList prefab = Host.Prefab(Host.Create<ClanList>("row", null, r => r.gameObject.SetActive(false)));
        RankClanManager rank = Host.Create<RankClanManager>("Rank", null, r => r.prefabClanList = prefab);
        // The rank page loads on OnSelectPage, sent here as a broadcast with no PageManager.
        rank.gameObject.BroadcastMessage("OnSelectPage");
        Host.Run(0.5f);
        ClanList[] rows = rank.content.GetComponentsInChildren<ClanList>();
        Assert.Equal("First", rows[0].nameText.text);
        Assert.Equal("1", rows[0].rankText.text);
        // Ranking rows hide their join button.
        Assert.False(rows[0].joinButton.gameObject.activeSelf);
        Assert.False(rank.loadingTextObj.activeSelf);

        // When the reload fails offline, the loading text is still hidden and the earlier rows are
        // gone.
        TestGame.Offline(() => rank.gameObject.BroadcastMessage("OnSelectPage"));
        Assert.False(rank.loadingTextObj.activeSelf);
        Assert.Empty(rank.content.GetComponentsInChildren<ClanList>());
    }
}
