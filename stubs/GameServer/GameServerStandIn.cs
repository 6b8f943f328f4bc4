// Stands in for the game's server, which is not rebuilt: it listens on 127.0.0.1 and answers each path the
// client posts to with resultCode 200 and the keys the client reads, computed from the posted fields and a
// small in-memory state (members and their goods, packages, decks and ranks, migration passwords, coupons, the
// hot-time reward, clans). It refuses a spend past the member's goods, checks no checksum and keeps no game
// rules; an unknown path gets 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public sealed class GameServerStandIn : IDisposable
    {
        public sealed class Member
        {
            public int mbNo;
            public string token;
            public string nickname;
            public long coin;
            public int cash;
            public int maskToken;
            public BigInteger exp;
            public int level = 1;
            public int joinCount;
            public bool canDailyReward = true;
            public string password;
            public int clanId = -1;
            public long clanDamage;
            public int maxDeckIndex;
            public bool hotRewardTaken;
            public readonly HashSet<string> usedCoupons = new HashSet<string>();
            public readonly Dictionary<int, DateTime> packageBoughtAt = new Dictionary<int, DateTime>();
            public readonly Dictionary<string, string> saved = new Dictionary<string, string>();
            public readonly Dictionary<int, int> questLevels = new Dictionary<int, int>();
            public readonly Dictionary<int, DateTime> boxOpenAt = new Dictionary<int, DateTime>();
        }

        public sealed class Clan
        {
            public int id;
            public string name;
            public string message;
            public int minLevel;
            public int mark;
            public int dia;
            public int maxMembers = 20;
            public int ownerMbNo;
            public int raidLevel = 1;
            public long raidDamage;
            public readonly List<int> members = new List<int>();
            public readonly List<Dictionary<string, object>> chats = new List<Dictionary<string, object>>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly Dictionary<string, Member> byToken = new Dictionary<string, Member>();
        readonly Dictionary<int, Clan> clans = new Dictionary<int, Clan>();
        int nextChatId = 1;
        int? questLevelAnswer;

        /// <summary>For a test: the next quest claim is answered with this level, as a server with other records would.</summary>
        public void AnswerNextQuestLevel(int level) { questLevelAnswer = level; }
        /// <summary>For the host: the dia a hot-time check gives each member once, and the coupon codes the server knows.</summary>
        public int hotRewardCash;
        public readonly HashSet<string> coupons = new HashSet<string>();

        public readonly List<(string path, Dictionary<string, string> fields)> requests = new List<(string, Dictionary<string, string>)>();

        public string Url { get; }

        GameServerStandIn(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Starts listening on the port; 0 picks a free one.</summary>
        public static GameServerStandIn Start(int port = 0)
        {
            if (port != 0) return new GameServerStandIn(port);
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new GameServerStandIn(free);
        }

        public void Dispose() { listener.Close(); }

        /// <summary>The member a token belongs to, made on first sight.</summary>
        public Member MemberOf(string token)
        {
            lock (gate)
            {
                if (!byToken.TryGetValue(token, out Member m))
                {
                    m = new Member { mbNo = 1000 + byToken.Count + 1, token = token };
                    m.nickname = "Player" + m.mbNo;
                    byToken[token] = m;
                }
                return m;
            }
        }

        public Member MemberByNo(int mbNo) { lock (gate) return byToken.Values.FirstOrDefault(m => m.mbNo == mbNo); }

        /// <summary>What an account on the server holds: goods given to a player.</summary>
        public void Give(string token, long coin = 0, int cash = 0, int maskToken = 0, long exp = 0)
        {
            Member m = MemberOf(token);
            lock (gate) { m.coin += coin; m.cash += cash; m.maskToken += maskToken; m.exp += exp; }
        }

        public Clan ClanById(int id) { lock (gate) return clans.TryGetValue(id, out Clan c) ? c : null; }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    var fields = body.Split('&', StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split('=', 2))
                        .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
                    string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
                    object answer;
                    lock (gate)
                    {
                        requests.Add((path, fields));
                        answer = Answer(path, fields);
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "Not Found" : JsonSerializer.Serialize(answer));
                    ctx.Response.StatusCode = answer == null ? 404 : 200;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    ctx.Response.StatusCode = 500;
                    byte[] bytes = Encoding.UTF8.GetBytes(e.Message);
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                ctx.Response.Close();
            }
        }

        static int Int(Dictionary<string, string> f, string key) { return f.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0; }
        static long Long(Dictionary<string, string> f, string key) { return f.TryGetValue(key, out string v) && long.TryParse(v, out long l) ? l : 0; }

        /// <summary>Clan spending the clan's own dia pays, not the member.</summary>
        static readonly HashSet<string> clanSpending = new HashSet<string> { "clan/buy.rune.php", "clan/mark.change.php", "clan/expand.php" };

        static readonly HashSet<string> notSaved = new HashSet<string> { "TOKEN", "CHECKSUM", "needCoin", "needCash", "needToken", "rewardCoin", "rewardCash", "rewardToken", "rewardExp", "level", "message", "name", "mb_no", "password" };

        Dictionary<string, object> Goods(Member m, int code = 200)
        {
            return new Dictionary<string, object>
            {
                ["resultCode"] = code,
                ["REMAIN_COIN"] = m.coin,
                ["REMAIN_CASH"] = m.cash,
                ["REMAIN_MASKTOKEN"] = m.maskToken,
                ["REMAIN_EXP"] = m.exp.ToString(),
                ["story_rank"] = Rank(m, "STORY_SCORE"),
                ["challenge_rank"] = Rank(m, "CHALLENGE_BEST_LEVEL"),
                ["max_deck_index"] = m.maxDeckIndex,
            };
        }

        /// <summary>The member's place among all members by a saved number: 1 for the most.</summary>
        int Rank(Member m, string key)
        {
            Func<Member, long> value = x => x.saved.TryGetValue(key, out string v) && long.TryParse(v, out long l) ? l : 0;
            return byToken.Values.Distinct().Count(x => value(x) > value(m)) + 1;
        }

        static Dictionary<string, object> Error(string message)
        {
            return new Dictionary<string, object> { ["resultCode"] = 18101101, ["error"] = message };
        }

        object Answer(string path, Dictionary<string, string> f)
        {
            if (path == "rank/clan.php")
                return new Dictionary<string, object> { ["resultCode"] = 200, ["clans"] = clans.Values.OrderByDescending(c => c.raidDamage).Select(c => ClanJson(c, null, 0)).ToList() };

            Member m = MemberOf(f.TryGetValue("TOKEN", out string token) ? token : "");
            bool clanPays = clanSpending.Contains(path);
            int refused = m.coin < Long(f, "needCoin") ? 450 : !clanPays && m.cash < Int(f, "needCash") ? 451 : m.maskToken < Int(f, "needToken") ? 452 : 0;
            if (refused != 0) return new Dictionary<string, object> { ["resultCode"] = refused };
            m.coin += Long(f, "rewardCoin") - Long(f, "needCoin");
            m.cash += Int(f, "rewardCash") - (clanPays ? 0 : Int(f, "needCash"));
            m.maskToken += Int(f, "rewardToken") - Int(f, "needToken");
            if (f.TryGetValue("rewardExp", out string rewardExp) && BigInteger.TryParse(rewardExp, out BigInteger exp)) m.exp += exp;
            if (f.ContainsKey("level")) m.level = Int(f, "level");
            foreach (var pair in f)
                if (!notSaved.Contains(pair.Key)) m.saved[pair.Key] = pair.Value;

            if (f.ContainsKey("needSecond") && path == "stage/save.php")
                m.boxOpenAt[Int(f, "boxIndex")] = DateTime.UtcNow.AddSeconds(Int(f, "needSecond"));
            if (path == "box/open.php")
                m.boxOpenAt.Remove(Int(f, "boxIndex"));
            if (f.TryGetValue("PACKAGE_START_AT_INDEX", out string startAt) && startAt != "-1")
                m.packageBoughtAt[int.Parse(startAt)] = DateTime.UtcNow;
            if (path == "deck/buy.php")
                m.maxDeckIndex++;

            Dictionary<string, object> a = Goods(m);
            switch (path)
            {
                case "user/login.php":
                    if (m.joinCount == 0) m.joinCount = 1;
                    a["mb_no"] = m.mbNo;
                    a["nickname"] = m.nickname;
                    a["total_user_num"] = byToken.Count;
                    a["can_daily_reward"] = m.canDailyReward;
                    a["daily_reward_index"] = m.joinCount - 1;
                    a["saved"] = m.saved;
                    a["clan_id"] = m.clanId;
                    a["box_remain_seconds"] = m.boxOpenAt.ToDictionary(x => x.Key.ToString(), x => Math.Max(0, (int)(x.Value - DateTime.UtcNow).TotalSeconds));
                    a["quest_levels"] = m.questLevels;
                    a["package_elapsed_seconds"] = m.packageBoughtAt.ToDictionary(x => x.Key.ToString(), x => (int)(DateTime.UtcNow - x.Value).TotalSeconds);
                    return a;
                case "user/daily_reward.php":
                    m.canDailyReward = false;
                    return a;
                case "quest/complete.php":
                    m.questLevels[Int(f, "questType")] = Int(f, "questLevel") + 1;
                    a["QUEST_LEVEL"] = questLevelAnswer ?? Int(f, "questLevel") + 1;
                    questLevelAnswer = null;
                    return a;
                case "ad/show.php":
                    a["REMAIN_SECONDS"] = 600;
                    return a;
                case "event/check.hot.time.php":
                    {
                        int hot = m.hotRewardTaken ? 0 : hotRewardCash;
                        m.hotRewardTaken |= hot != 0;
                        m.cash += hot;
                        a["REMAIN_CASH"] = m.cash;
                        a["hotRewardCash"] = hot;
                        return a;
                    }
                case "user/nickname.php":
                    m.nickname = f["nickname"];
                    return a;
                case "migration/save.php":
                    m.password = new Random().Next(100000, 1000000).ToString();
                    a["password"] = m.password;
                    return a;
                case "migration/load.php":
                    {
                        Member other = MemberByNo(Int(f, "mb_no"));
                        if (other == null) return new Dictionary<string, object> { ["resultCode"] = 898 };
                        if (other.password == null || other.password != f["password"]) return new Dictionary<string, object> { ["resultCode"] = 899 };
                        byToken[m.token] = other;
                        return Goods(other);
                    }
                case "user/get.php":
                    {
                        Member other = MemberByNo(Int(f, "mb_no"));
                        if (other == null) return Error("No such member.");
                        Clan clan = ClanById(other.clanId);
                        return new Dictionary<string, object> { ["resultCode"] = 200, ["nickname"] = other.nickname, ["level"] = other.level, ["clan_name"] = clan?.name ?? "" };
                    }
                case "coupon/use.php":
                    if (!coupons.Contains(f["coupon"])) return Error("Unknown coupon.");
                    return m.usedCoupons.Add(f["coupon"]) ? a : Error("Coupon already used.");
                case "user/ban.php": case "user/good.save.php": case "user/sns.share.count.php":
                case "ad/show.boost.php": case "auto/save.php": case "billing/buy.inapp.php": case "box/open.php":
                case "box/start.php": case "cape/save.php": case "glove/save.php": case "mask/save.php": case "pet/save.php":
                case "rune/save.php": case "skill/save.php": case "stage/save.php": case "point/save.php": case "point/reset.php":
                case "mail/reward.php": case "deck/buy.php": case "deck/save.php": case "legacy/exp_to_float.php":
                    return a;
            }
            if (path.StartsWith("clan/")) return ClanAnswer(path.Substring(5), f, m, a);
            return null;
        }

        object ClanAnswer(string path, Dictionary<string, string> f, Member m, Dictionary<string, object> a)
        {
            Clan clan = ClanById(m.clanId);
            switch (path)
            {
                case "found.php":
                    clan = new Clan { id = clans.Count + 1, name = f["name"], message = f["message"], minLevel = Int(f, "min_level"), ownerMbNo = m.mbNo };
                    clans[clan.id] = clan;
                    Join(m, clan);
                    return a;
                case "join.list.php":
                    return new Dictionary<string, object> { ["resultCode"] = 200, ["clans"] = clans.Values.Where(c => c.members.Count < c.maxMembers).Select(c => ClanJson(c, null, 0)).ToList() };
                case "join.php":
                    {
                        Clan target = ClanById(Int(f, "clan_id"));
                        if (target == null) return Error("No such clan.");
                        if (m.level < target.minLevel) return Error("Level too low.");
                        Join(m, target);
                        return a;
                    }
            }
            if (clan == null)
            {
                if (path != "get.php") return Error("Not in a clan.");
                a["clan_id"] = -1;
                return a;
            }
            bool owner = clan.ownerMbNo == m.mbNo;
            switch (path)
            {
                case "get.php":
                    foreach (var pair in ClanJson(clan, m, Int(f, "prev_chat_id"))) a[pair.Key] = pair.Value;
                    return a;
                case "setting.php":
                    clan.message = f["message"];
                    clan.minLevel = Int(f, "min_level");
                    return a;
                case "chat.submit.php":
                    clan.chats.Add(Chat(m, f["message"], f.TryGetValue("damage", out string d) ? d : "0", 0));
                    return a;
                case "donate.php":
                    clan.dia += Int(f, "needCash");
                    clan.chats.Add(Chat(m, "", "0", Int(f, "needCash")));
                    return a;
                case "mark.change.php":
                    clan.dia -= Int(f, "needCash");
                    clan.mark = (clan.mark + 1) % 10;
                    return a;
                case "buy.rune.php":
                    clan.dia -= Int(f, "needCash");
                    return a;
                case "expand.php":
                    clan.dia -= (clan.maxMembers - 7) * 100;
                    clan.maxMembers += 5;
                    return a;
                case "fire.php":
                case "master.migration.php":
                    {
                        if (!owner) return Error("Only the owner can do that.");
                        Member other = MemberByNo(Int(f, path == "fire.php" ? "mb_no" : "to_mb_no"));
                        if (other == null || other.clanId != clan.id) return Error("No such member.");
                        if (path == "fire.php") { clan.members.Remove(other.mbNo); other.clanId = -1; }
                        else clan.ownerMbNo = other.mbNo;
                        return a;
                    }
                case "invite.php":
                    return MemberByNo(Int(f, "mb_no")) == null ? (object)Error("No such member.") : a;
                case "exit.php":
                    clan.members.Remove(m.mbNo);
                    m.clanId = -1;
                    if (clan.members.Count == 0) clans.Remove(clan.id);
                    else if (owner) clan.ownerMbNo = clan.members[0];
                    return a;
                case "raid.start.php":
                    return a;
                case "raid.end.php":
                    {
                        long damage = Long(f, "raid_damage");
                        m.clanDamage += damage;
                        clan.raidDamage += damage;
                        return a;
                    }
            }
            return null;
        }

        void Join(Member m, Clan clan)
        {
            m.clanId = clan.id;
            if (!clan.members.Contains(m.mbNo)) clan.members.Add(m.mbNo);
        }

        Dictionary<string, object> Chat(Member m, string message, string damage, int donate)
        {
            return new Dictionary<string, object> { ["chat_id"] = nextChatId++, ["nickname"] = m.nickname, ["mb_no"] = m.mbNo, ["message"] = message, ["damage"] = damage, ["donate_cash"] = donate };
        }

        /// <summary>A clan as the client reads it; for a member of it, also the chat lines after prevChatId.</summary>
        Dictionary<string, object> ClanJson(Clan c, Member me, int prevChatId)
        {
            var members = c.members.Select(MemberByNo).Where(x => x != null).ToList();
            var json = new Dictionary<string, object>
            {
                ["resultCode"] = 200,
                ["clan_id"] = c.id,
                ["name"] = c.name,
                ["message"] = c.message,
                ["min_level"] = c.minLevel,
                ["mark_index"] = c.mark,
                ["dia"] = c.dia,
                ["member_max_count"] = c.maxMembers,
                ["current_raid_damage"] = c.raidDamage.ToString(),
                ["clan_current_raid_level"] = c.raidLevel,
                ["clan_raid_next_hp"] = 1000f * c.raidLevel,
                ["rank"] = clans.Values.Count(x => x.raidDamage > c.raidDamage) + 1,
                ["rank_rate"] = (float)(clans.Values.Count(x => x.raidDamage > c.raidDamage) + 1) / clans.Count,
                ["members"] = members.Select(x => new Dictionary<string, object>
                {
                    ["clan_id"] = c.id, ["mb_no"] = x.mbNo, ["nickname"] = x.nickname, ["level"] = x.level,
                    ["clan_position"] = x.mbNo == c.ownerMbNo ? 1 : 0, ["clan_damage"] = x.clanDamage.ToString(), ["is_online"] = true,
                }).ToList(),
            };
            if (me != null)
            {
                json["clan_position"] = me.mbNo == c.ownerMbNo ? 1 : 0;
                json["my_damage"] = (float)me.clanDamage;
                json["chats"] = c.chats.Where(x => (int)x["chat_id"] > prevChatId).ToList();
                json["prev_chat_id"] = c.chats.Count == 0 ? -1 : (int)c.chats[c.chats.Count - 1]["chat_id"];
            }
            return json;
        }
    }
}
